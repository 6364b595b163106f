/*
 * Backs a popup page for adding, editing and deleting one item master record. Page_Load either
 * loads the item named by the id query value or seeds an empty form, and records each persisted
 * field in a change table (TableName, ColumnName, GroupId, ControlName, OldValue, NewValue) kept
 * in ViewState. On save, UpdateMaster fills NewValue from the controls, turns changed rows into
 * INSERT or UPDATE statements inside one ODBC transaction, then copies the values into a posted
 * item table chosen by the company's competitor flag and mirrors them into PItem tables. The
 * change table also feeds the audit-summary builders. Conversion-level text boxes are generated
 * from the UOM master and must be recreated on every request, from a DataSet kept in Session,
 * before the handlers read them.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public partial class ItemDetails : System.Web.UI.Page
{
    int no;
    /// <summary>
    /// Shared helper behind every scalar query, combo fill and statement execution below; each call
    /// is handed its own connection string, so helper calls do not share the page's connection or
    /// UpdateMaster's transaction.
    /// </summary>
    GenClass GetId = new GenClass();
    ItemClass ItemDtls = new ItemClass();
    Export exp = new Export();
    AreaTree auditTrail = new AreaTree();
    /// <summary>
    /// Resolved in Page_Load from the item's stored HierarchyID or from the HierarchyId query
    /// value, then placed as the NewValue of the HierarchyID change row, which has no control, so
    /// UpdateMaster writes it as it was at first load.
    /// </summary>
    string strHierarchyId = "";
    string mID, strLoginId, strSqlQuery;
    string strConn, strSqlConn;
    /// <summary>
    /// Page-level ODBC connection opened in Page_Load and closed in its finally block;
    /// btnUpdate_Click closes it again only if still open, while UpdateMaster and the delete
    /// handler open connections of their own.
    /// </summary>
    OdbcConnection con;
    /// <summary>
    /// These three flags mirror the Active, TSM relevance and dashboard check boxes; Page_Load sets
    /// them from the stored row and btnUpdate_Click resets them from the controls before building
    /// the after-change audit text.
    /// </summary>
    bool IsActive;
    bool IsRelevance;
    bool IsDashboard;
    OdbcCommand cmd1;
    /// <summary>
    /// Text summary of the loaded record. Fields are rebuilt empty on every request, so the value
    /// is copied into Session, and the save and delete handlers read the Session copy when writing
    /// the before-change audit entry.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Taken from the MDMID query value on every request, postbacks included; when present, first
    /// load prefills the form from the MDM item and UpdateMaster records the item-to-MDMID link.
    /// </summary>
    string MDMID = string.Empty;
    /// <summary>
    /// One row per persisted field. OldValue is captured at first load, NewValue is filled from the
    /// controls at save time, and GroupId distinguishes the ITEMDETAILS group rows. The table is
    /// stored in ViewState after first load and read back in UpdateMaster and the delete handler,
    /// so its rows and control names define what can be saved.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Runs on every request. It sets the group captions, opens the shared connection and resolves
    /// the hierarchy id; on first load it binds the drop-downs, builds the conversion boxes and
    /// either loads the item or seeds an empty change table; on postback it rebinds only when asked
    /// and rebuilds the dynamic boxes. Afterwards it reads the user's role XML to enable buttons
    /// and turns off browser caching.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        // ErrorLocation and ErrorPosition are breadcrumbs kept in Session and advanced as each
        // step passes, so an error report raised later can tell how far the request got.
        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before creating connectionstring";
        if (!string.IsNullOrEmpty(Request.QueryString["MDMID"]))
        {
            MDMID = Convert.ToString(Request.QueryString["MDMID"]);
        }
        try
        {
            // The columns must exist before any Rows.Add below, because Rows.Add fills them by
            // position in exactly this order: TableName, ColumnName, GroupId, ControlName,
            // OldValue, NewValue.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            // Captions come from the label table through GetId, so the group names shown are
            // configurable; fillCombo later derives each 'Select ...' prompt from these texts, so
            // they have to be set before it runs.
            lblBrand.Text = GetId.getLabelName("BRAND");
            lblFlavour.Text = GetId.getLabelName("FLAVOUR");
            lblItemClass.Text = GetId.getLabelName("ITEMCLASS");
            lblItemGroup.Text = GetId.getLabelName("ITEMGROUP");
            lblItemSize.Text = GetId.getLabelName("ITEMSIZE");
            lblItemType.Text = GetId.getLabelName("ITEMTYPE");
            lblItemSubGroup.Text = GetId.getLabelName("ITEMSUBGROUP");
            lblBotPCase.Text = GetId.getLabelName("BPC");
            lblMRP.Text = GetId.getLabelName("MRP").ToUpper();
            Label7.Text = GetId.getLabelName("NETRATE").ToString();
            Label5.Text = GetId.getLabelName("RATE").ToUpper();
            lblReportingUOM.Text = GetId.getLabelName("UOM");
            // Both connection strings come from appSettings: strConn serves the ODBC calls, and
            // strSqlConn is used only by the delete handler's SqlClient checks.
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(strConn);
            con.Open();
            // The page expects the id query value to be present; a non-empty id means edit mode
            // and the item's HierarchyID is looked up, with quotes in the id doubled by SqlText
            // before it is placed in the literal. An empty id means add mode.
            if (Request.QueryString["id"] != "")
            {
                strSqlQuery = "select HierarchyID from itemmaster where id='" + SqlText(Request.QueryString["id"]) + "'";
                strHierarchyId = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                // A blank or whitespace-only result is normalised to an empty string so later
                // comparisons against empty behave consistently.
                if (strHierarchyId.Trim() == "")
                {
                    strHierarchyId = "";
                }
            }
            else if (Request.QueryString["HierarchyId"] != null || Request.QueryString["HierarchyId"] != "")
            {
                // Without an item id, the hierarchy node comes straight from the HierarchyId query
                // value and is later written as the new item's HierarchyID.
                strHierarchyId = Request.QueryString["HierarchyId"];
            }
            else
            {
                strHierarchyId = "";
            }
            // The login id names the per-user role-access XML file read after the try block, so it
            // must be in Session before the page is shown.
            strLoginId = (string)Session["LoginId"];
            if (!Page.IsPostBack)
            {
                txtName.Focus();
                // fillCombo has to run before the stored values are assigned below, because
                // SelectedValue can only pick an item that is already bound to the list.
                fillCombo();
                // UOM rows without a formula decide the number of conversion levels: row 0 is the
                // base unit, row 1 is served by the fixed txtBPCase box, and rows 2 onwards get
                // generated text boxes.
                string strSql = "select * from UOMMaster where formula is null order by id";
                DataSet dsUOMMaster = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                // Kept in Session so postbacks can rebuild the same generated boxes and
                // btnUpdate_Click can count the levels without querying again.
                Session["dsUOMMaster"] = dsUOMMaster;
                CreateDynamicBPC(dsUOMMaster);
                if (Request.QueryString["id"] != "")
                {
                    OdbcCommand cmd = new OdbcCommand();
                    cmd.Connection = con;
                    // Inactive items come back with ' (CLOSED)' appended to Name, so the name box
                    // shows that suffix for them. The id is bound as a positional ODBC parameter
                    // rather than concatenated.
                    cmd.CommandText = "SELECT Id, CASE WHEN isActive = 1 then ITEMMASTER.Name when isActive = 0 then ITEMMASTER.Name + ' (CLOSED)' end as NAME, Volume, BottlePerCase, Alias,ExportCode,SchemeBPC,RateApplicability,IsActive,ErpCode,TSMRelevance,ReportingQuantity,StockNorm,MRP,PTS,PTR,Rate,WeightInGrams,ReorderLevel,IsDashboard,ReportingUOMID,NetRate,CompanyId " +
                        "FROM ITEMMASTER " +
                        "Where id=?";
                    cmd.Parameters.AddWithValue("@id", Convert.ToString(Request.QueryString["id"]));
                    OdbcDataReader dr = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    // For every field read, the control is filled and a change row records the
                    // control's text as OldValue. A NULL column leaves the control untouched, so
                    // the recorded OldValue is whatever the control already held, normally empty.
                    if (dr.Read())
                    {
                        if (dr["Name"] != DBNull.Value)
                            txtName.Text = dr["Name"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "Name", "", "txtName", txtName.Text, "");
                        if (dr["Volume"] != DBNull.Value)
                        {
                            txtVolume.Text = dr["Volume"].ToString();
                            // OldVolume and OldBPC are kept in Session for the stored procedure
                            // UpdateMaster runs after an edit, which receives both the old and the
                            // new volume and bottles-per-case.
                            Session["OldVolume"] = txtVolume.Text;

                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "Volume", "", "txtVolume", txtVolume.Text, "");
                        if (dr["BottlePerCase"] != DBNull.Value)
                        {
                            txtBPCase.Text = dr["BottlePerCase"].ToString();
                            Session["OldBPC"] = txtBPCase.Text;
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "BottlePerCase", "", "txtBPCase", txtBPCase.Text, "");
                        if (dr["Alias"] != DBNull.Value)
                            txtAlias.Text = dr["Alias"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "Alias", "", "txtAlias", txtAlias.Text, "");
                        if (dr["ExportCode"] != DBNull.Value)
                            txtBarcode.Text = dr["ExportCode"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "ExportCode", "", "txtBarcode", txtBarcode.Text, "");
                        if (dr["SchemeBPC"] != DBNull.Value)
                            txtshcemeBPC.Text = dr["SchemeBPC"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "SchemeBPC", "", "txtshcemeBPC", txtshcemeBPC.Text, "");
                        if (dr["ReportingQuantity"] != DBNull.Value)
                            txtReportingQuantity.Text = dr["ReportingQuantity"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "ReportingQuantity", "", "txtReportingQuantity", txtReportingQuantity.Text, "");
                        if (dr["ErpCode"] != DBNull.Value)
                            txtErpCode.Text = dr["ErpCode"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "ErpCode", "", "txtErpCode", txtErpCode.Text, "");
                        if (dr["RateApplicability"] != DBNull.Value)
                        {
                            // RateApplicability false selects the per-unit radio button and true
                            // the per-gram one; only the selected button gets a change row, and a
                            // NULL column records none. UpdateMaster re-derives this row's
                            // NewValue from rdBtnGram alone.
                            bool blnSetting = (Boolean)dr["RateApplicability"];
                            if (blnSetting == false)
                            {
                                rdBtnUnit.Checked = true;
                                dtMasterInfo.Rows.Add("ITEMMASTER", "RateApplicability", "", "rdBtnUnit", rdBtnUnit.Checked.ToString(), "");
                            }
                            else if (blnSetting == true)
                            {
                                rdBtnGram.Checked = true;
                                dtMasterInfo.Rows.Add("ITEMMASTER", "RateApplicability", "", "rdBtnGram", rdBtnGram.Checked.ToString(), "");
                            }
                        }
                        // IsActive, TSMRelevance and IsDashboard are cast straight to Boolean, so
                        // the query has to return non-NULL bit values; their OldValue is stored as
                        // '1' or '0', the same form UpdateMaster writes for check boxes, so an
                        // unchanged box compares equal.
                        IsActive = (Boolean)dr["IsActive"];
                        if (IsActive == true)
                        {
                            chkActive.Checked = true;
                            dtMasterInfo.Rows.Add("ITEMMASTER", "IsActive", "", "chkActive", "1", "");
                        }
                        else
                        {
                            chkActive.Checked = false;
                            dtMasterInfo.Rows.Add("ITEMMASTER", "IsActive", "", "chkActive", "0", "");
                        }
                        IsRelevance = (Boolean)dr["TSMRelevance"];
                        if (IsRelevance == true)
                        {
                            chkRelevance.Checked = true;
                            dtMasterInfo.Rows.Add("ITEMMASTER", "TSMRelevance", "", "chkRelevance", "1", "");
                        }
                        else
                        {
                            chkRelevance.Checked = false;
                            dtMasterInfo.Rows.Add("ITEMMASTER", "TSMRelevance", "", "chkRelevance", "0", "");
                        }
                        IsDashboard = (Boolean)dr["IsDashboard"];
                        if (IsDashboard == true)
                        {
                            chkDashboard.Checked = true;
                            dtMasterInfo.Rows.Add("ITEMMASTER", "IsDashboard", "", "chkDashboard", "1", "");
                        }
                        else
                        {
                            chkDashboard.Checked = false;
                            dtMasterInfo.Rows.Add("ITEMMASTER", "IsDashboard", "", "chkDashboard", "0", "");
                        }
                        if (dr["StockNorm"] != DBNull.Value)
                            txtStockNorm.Text = dr["StockNorm"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "StockNorm", "", "txtStockNorm", txtStockNorm.Text, "");
                       
                        if (dr["MRP"] != DBNull.Value)
                            txtMRP.Text = dr["MRP"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "MRP", "", "txtMRP", txtMRP.Text, "");
                        if (dr["PTS"] != DBNull.Value)
                            txtPriceToStockiest.Text = dr["PTS"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "PTS", "", "txtPriceToStockiest", txtPriceToStockiest.Text, "");
                        if (dr["PTR"] != DBNull.Value)
                            txtPriceToRetailer.Text = dr["PTR"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "PTR", "", "txtPriceToRetailer", txtPriceToRetailer.Text, "");
                        if (dr["Rate"] != DBNull.Value)
                            txtRate.Text = dr["Rate"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "Rate", "", "txtRate", txtRate.Text, "");
                        if (dr["WeightInGrams"] != DBNull.Value)
                            txtWeight.Text = dr["WeightInGrams"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "WeightInGrams", "", "txtWeight", txtWeight.Text, "");
                        if (dr["ReorderLevel"] != DBNull.Value)
                            txtReOrderLevel.Text = dr["ReorderLevel"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "ReorderLevel", "", "txtReOrderLevel", txtReOrderLevel.Text, "");

                        // A NULL ReportingUOMID keeps the base unit that fillCombo preselected,
                        // and that preselected value is what gets recorded as the old value.
                        if (dr["ReportingUOMID"] != DBNull.Value)
                            ddlUOM.SelectedValue = dr["ReportingUOMID"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "ReportingUOMID", "", "ddlUOM", ddlUOM.SelectedValue.ToString(), "");
                        if (dr["NetRate"] != DBNull.Value)
                            txtNetRate.Text = dr["NetRate"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "NetRate", "", "txtNetRate", txtNetRate.Text, "");
                        // The company decides which posted table holds the item; keeping its old
                        // value lets UpdateMaster detect a switch between a competitor and a
                        // non-competitor company.
                        if (dr["CompanyId"] != DBNull.Value)
                            ddlCompany.SelectedValue = dr["CompanyId"].ToString();
                        dtMasterInfo.Rows.Add("ITEMMASTER", "CompanyId", "", "ddlCompany", ddlCompany.SelectedValue.ToString(), "");
                    }
                    // The reader is closed here because con is reused for the distributor and
                    // settings queries further down.
                    dr.Close();
                    // Level rows are read in LevelId order. The first row feeds txtBPCase,
                    // replacing the ITEMMASTER BottlePerCase shown above, and the rest fill the
                    // generated boxes; column index 1 supplies the level suffix of the box id and
                    // index 2 the value.
                    strSql = "select * from ITEMBPC where Itemid='" + SqlText(Request.QueryString["id"]) + "' order by LevelId";
                    DataSet dsItemBPC = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                    if (dsItemBPC.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsItemBPC.Tables[0].Rows.Count; i++)
                        {
                            if (i == 0)
                            {
                                txtBPCase.Text = dsItemBPC.Tables[0].Rows[i][2].ToString();
                                dtMasterInfo.Rows.Add("ITEMBPC", "BPC", "", "txtBPCase", txtBPCase.Text, "");
                            }
                            else
                            {
                                // The generated boxes already exist because CreateDynamicBPC ran
                                // above; a level with no matching box is still recorded in the
                                // change table with its stored value.
                                TextBox txtBPC = (TextBox)tblBPC.FindControl("txtBPC_Level" + dsItemBPC.Tables[0].Rows[i][1].ToString());
                                if (txtBPC != null)
                                {
                                    txtBPC.Text = dsItemBPC.Tables[0].Rows[i][2].ToString();
                                }
                                dtMasterInfo.Rows.Add("ITEMBPC", "BPC", "", "txtBPC_Level" + dsItemBPC.Tables[0].Rows[i][1].ToString(), dsItemBPC.Tables[0].Rows[i][2].ToString(), "");
                            }
                        }
                    }
                    lblMode.Text = "Update : " + txtName.Text;
                    // Each group's current SubGroupId is read from ITEMDETAILS by groupID and
                    // item. The GroupId stored in the change row is upper-cased by UpdateMaster
                    // before it is written and matched, so 'Flavour' and 'FLAVOUR' end up the same
                    // there.
                    ddlBrand.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='BRAND' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "BRAND", "ddlBrand", ddlBrand.SelectedValue, "");
                    ddlFlavour.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='FLAVOUR' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "Flavour", "ddlFlavour", ddlFlavour.SelectedValue, "");
                    ddlItemSize.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMSIZE' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemSize", "ddlItemSize", ddlItemSize.SelectedValue, "");
                    ddlItemType.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMTYPE' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemType", "ddlItemType", ddlItemType.SelectedValue, "");
                    ddlItemClass.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMCLASS' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemClass", "ddlItemClass", ddlItemClass.SelectedValue, "");
                    ddlItemGroup.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMGROUP' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemGroup", "ddlItemGroup", ddlItemGroup.SelectedValue, "");
                    ddlItemSubGroup.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMSUBGROUP' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemSubGroup", "ddlItemSubGroup", ddlItemSubGroup.SelectedValue, "");
                    Session["ErrorPosition"] = "After AssignToDropDown() function for all dropdowns";
                    // Snapshot text of the loaded record, built only after all drop-downs have
                    // their stored values; it is kept in Session for the first audit entry written
                    // by the save or delete handler.
                    valuesBeforeOperation = "Before Changes In ItemDetails Record with Name=" + txtName.Text + ",Volume=" + txtVolume.Text + ",BottlePerCase=" + txtBPCase.Text +
                       ",Alias=" + txtAlias.Text + ",Brand=" + ddlBrand.SelectedItem.Text + ",Flavour=" + ddlFlavour.SelectedItem.Text +
                       ",ItemSize=" + ddlItemSize.SelectedItem.Text + ",ItemType=" + ddlItemType.SelectedItem.Text + ",ItemClass=" + ddlItemClass.SelectedItem.Text +
                       ",ItemGroup=" + ddlItemGroup.SelectedItem.Text + ",SchemeBPC=" + txtshcemeBPC.Text;
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;
                    // Volume editing is switched only when at least one distributor has
                    // UNITFROMVOLUME set; the AllowVolumeBPCEdit setting's name must then parse as
                    // a Boolean and decides whether txtVolume is enabled. With no such distributor
                    // the box keeps its current state.
                    cmd1 = new OdbcCommand("select count(*) from DistributorMaster where UNITFROMVOLUME='true'", con);
                    int cnt = int.Parse(cmd1.ExecuteScalar().ToString());
                    if (cnt > 0)
                    {
                        cmd1 = new OdbcCommand("select name from settings where id='AllowVolumeBPCEdit'", con);
                        bool setting = bool.Parse(cmd1.ExecuteScalar().ToString());
                        if (setting == true)
                        {
                            txtVolume.Enabled = true;
                        }
                        else
                        {
                            txtVolume.Enabled = false;
                        }
                    }
                    // HierarchyID has no control, so UpdateMaster never overwrites its NewValue;
                    // the row carries strHierarchyId, here the item's own value, into the
                    // ITEMMASTER write.
                    dtMasterInfo.Rows.Add("ITEMMASTER", "HierarchyID", "", "", "", strHierarchyId);
                    // Stored only on first load; postbacks read this copy, so OldValue always
                    // reflects the record as it was when the page opened, not as of the previous
                    // postback.
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                }
                else
                {
                    lblMode.Text = "Add: New ";
                    btnUpdate.Text = "Add";
                    // Add mode seeds the same rows with empty OldValue, so every filled control
                    // counts as a change. Control names must match the edit branch and the real
                    // control ids, because UpdateMaster finds each control by the name stored
                    // here.
                    dtMasterInfo.Rows.Add("ITEMMASTER", "Name", "", "txtName", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "Volume", "", "txtVolume", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "BottlePerCase", "", "txtBPCase", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "Alias", "", "txtAlias", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "ExportCode", "", "txtBarcode", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "SchemeBPC", "", "txtshcemeBPC", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "ReportingQuantity", "", "txtReportingQuantity", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "ErpCode", "", "txtErpCode", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "RateApplicability", "", "rdBtnUnit", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "IsActive", "", "chkActive", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "TSMRelevance", "", "chkRelevance", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "IsDashboard", "", "chkDashboard", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "StockNorm", "", "txtStockNorm", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "MRP", "", "txtMRP", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "PTS", "", "txtPriceToStockiest", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "PTR", "", "txtPriceToRetailer", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "Rate", "", "txtRate", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "WeightInGrams", "", "txtWeight", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "ReorderLevel", "", "txtReOrderLevel", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "ReportingUOMID", "", "ddlUOM", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "NetRate", "", "txtNetRate", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "CompanyId", "", "ddlCompany", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "HierarchyID", "", "", "", strHierarchyId);
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "BRAND", "ddlBrand", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "Flavour", "ddlFlavour", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemSize", "ddlItemSize", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemType", "ddlItemType", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemClass", "ddlItemClass", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemGroup", "ddlItemGroup", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemSubGroup", "ddlItemSubGroup", "", "");
                    // Conversion rows for a new item follow the same UOM list: with four rows, i
                    // runs from 1 to 3, giving txtBPCase, then txtBPC_Level2 and txtBPC_Level3,
                    // exactly the ids CreateDynamicBPC generated.
                    DataSet dsUOMValue = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");
                    if (dsUOMValue.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 1; i < dsUOMValue.Tables[0].Rows.Count; i++)
                        {
                            if (i == 1)
                            {
                                dtMasterInfo.Rows.Add("ITEMBPC", "BPC", "", "txtBPCase", "", "");
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add("ITEMBPC", "BPC", "", "txtBPC_Level" + i.ToString(), "", "");
                            }
                        }
                    }
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                }
                // The RATEAPPLICABLE setting must hold an integer; 1 shows the rate panel, and any
                // other number leaves the panel's visibility as it is.
                cmd1 = new OdbcCommand("select name from settings where id='RATEAPPLICABLE'", con);
                int setting1 = int.Parse(cmd1.ExecuteScalar().ToString());
                if (setting1 == 1)
                {
                    PanelRateApplicable.Visible = true;
                }
            }
            else
            {
                // On postback, a true Return flag in Session rebinds every drop-down and, in edit
                // mode, reselects each group's stored value from ITEMDETAILS. The flag is cleared
                // afterwards so this happens only once per request that sets it.
                if (Session["Return"] != null)
                {
                    if ((Boolean)Session["Return"])
                    {
                        fillCombo();
                        if (Request.QueryString["id"] != "")
                        {
                            ddlBrand.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='BRAND' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                            ddlFlavour.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='FLAVOUR' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                            ddlItemSize.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMSIZE' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                            ddlItemType.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMTYPE' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                            ddlItemClass.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMCLASS' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                            ddlItemGroup.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMGROUP' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                            ddlItemSubGroup.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMSUBGROUP' and ItemId='" + SqlText(Request.QueryString["id"]) + "'");
                            Session["ErrorPosition"] = "After AssignToDropDown() function for all dropdowns in else part";
                        }
                    }
                    Session["Return"] = null;
                }
                // The generated boxes are recreated on every postback from the Session copy;
                // ASP.NET restores posted values only into controls that exist again, so without
                // this step the level values would be gone before btnUpdate_Click and UpdateMaster
                // read them.
                if (Session["dsUOMMaster"] != null)
                {
                    DataSet dsUOMMaster = (DataSet)Session["dsUOMMaster"];
                    CreateDynamicBPC(dsUOMMaster);
                }
            }
            // MDM prefill runs after the edit or add load so its values override the loaded ones,
            // and only on first load so a user's edits are not replaced on postback.
            if (!Page.IsPostBack && !string.IsNullOrEmpty(Request.QueryString["MDMID"]))
            {
                AutoFillForm();
            }
        }
        catch (OdbcException Ex)
        {
            // Only ODBC errors are caught and logged here; the finally block closes the shared
            // connection either way.
            exp.WriteToLog("ItemDetails.aspx.cs:In Page_Load Function", Ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        // Permissions come from an XML file named after the login id under treeimgs. Setting
        // XmlResolver to null stops the reader from resolving external resources while the file is
        // loaded.
        System.Xml.XmlTextReader xmlr = new System.Xml.XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xmlr.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
        xmlr.XmlResolver = null;
        System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
        xd.Load(xmlr);
        xmlr.Close();
        System.Xml.XmlNode xnod = xd.DocumentElement;
        // Every text value in the document is flattened into lbNodes; the switch below enables one
        // button for each permission string it finds, and a missing string leaves that button as
        // it was.
        AddWithChildren(xnod, 1);
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                // Update and Add both act on btnUpdate: the Update permission enables it only for
                // an existing item (non-empty id), the Add permission only when the id is empty.
                case "Item - Update":
                    if (Request.QueryString["id"] != "")
                    {
                        btnUpdate.Enabled = true;
                    }
                    break;
                case "Item - Delete":
                    btnDelete.Enabled = true;
                    break;
                case "Item - Add":
                    if (Request.QueryString["id"] == "")
                    {
                        btnUpdate.Enabled = true;
                    }
                    break;
                case "Item - AddBrand":
                    btnAddBrand.Enabled = true;
                    break;
                case "Item - AddType":
                    btnAddItemType.Enabled = true;
                    break;
                case "Item - AddSize":
                    btnAddItemSize.Enabled = true;
                    break;
                case "Item - AddFlavour":
                    btnAddFlavor.Enabled = true;
                    break;
                case "Item - AddClass":
                    btnAddItemClass.Enabled = true;
                    break;
                case "Item - AddGroup":
                    btnAddItemGroup.Enabled = true;
                    break;
                case "Item - AddSubGroup":
                    btnAddItemSubGroup.Enabled = true;
                    break;
            }
        }
        // An expiry date in the past together with no-cache makes the browser request the form
        // again instead of showing a cached copy with stale values.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }
    /// <summary>
    /// Prefills name, volume and the active flag from the MDM item given by MDMID. A mapping table
    /// pairs MDM column names with master column names; they become an aliased select list, so the
    /// result can be read by master names. Any failure is logged and the form keeps its loaded
    /// values.
    /// </summary>
    private void AutoFillForm()
    {
        try
        {

            string strSql = string.Empty;
            Session["ErrorLocation"] = "ItemDetails ASPX.CS Class, AutoFillForm()";
            Session["ErrorPosition"] = "Before ExecuteSQL";
            DataSet dsLogin = new DataSet();
            DataTable dtItem;
            DataSet dsColumnMapping = new DataSet();
            strSql = "select MasterColName,MDMColumnName,CTYPE from dbo.MDMColumnMapping where CTYPE='ITEM'";
            dsColumnMapping = GetId.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            string strColumn = string.Empty;
            if (dsColumnMapping != null && dsColumnMapping.Tables.Count > 0 && dsColumnMapping.Tables[0].Rows.Count > 0)
            {
                // Each mapping becomes 'MDMColumnName as MasterColName', and a comma follows every
                // entry except the last and any entry with an empty field. Example: rows (Name,
                // ItemName) and (Volume, Vol) give 'ItemName as Name,Vol as Volume'.
                for (int i = 0; i < dsColumnMapping.Tables[0].Rows.Count; i++)
                {
                    strColumn = strColumn + Convert.ToString(dsColumnMapping.Tables[0].Rows[i]["MDMColumnName"]) + " as " + Convert.ToString(dsColumnMapping.Tables[0].Rows[i]["MasterColName"]);
                    if (i < dsColumnMapping.Tables[0].Rows.Count - 1 && !string.IsNullOrEmpty(Convert.ToString(dsColumnMapping.Tables[0].Rows[i]["MasterColName"])) && !string.IsNullOrEmpty(Convert.ToString(dsColumnMapping.Tables[0].Rows[i]["MDMColumnName"])) && !string.IsNullOrEmpty(Convert.ToString(dsColumnMapping.Tables[0].Rows[i]["CTYPE"])))
                    {
                        strColumn += ",";
                    }
                }
                if (!string.IsNullOrEmpty(strColumn))
                {
                    // The MDMID value has its quotes doubled before being placed in the literal;
                    // ID is selected alongside the mapped columns.
                    strSql = string.Format("select ID,{0} from dbo.MDMItem where ID='{1}'", strColumn, Convert.ToString(Request.QueryString["MDMID"]).Replace("'", "''"));
                    dsLogin = GetId.ExecuteSQL(strConn, strSql);
                    if (dsLogin != null && dsLogin.Tables.Count > 0 && dsLogin.Tables[0].Rows.Count > 0)
                    {
                        dtItem = new DataTable();
                        dtItem = dsLogin.Tables[0];
                        // Only columns supplied by the mapping are read, and an empty value leaves
                        // the control as it was loaded.
                        if (dtItem.Columns.Contains("Name"))
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(dtItem.Rows[0]["Name"])))
                            {
                                txtName.Text = Convert.ToString(dtItem.Rows[0]["Name"]);
                            }
                        }
                        if (dtItem.Columns.Contains("Volume"))
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(dtItem.Rows[0]["Volume"])))
                            {
                                txtVolume.Text = Convert.ToString(dtItem.Rows[0]["Volume"]);
                            }
                        }
                        if (dtItem.Columns.Contains("Active"))
                        {
                            // Text 'Inactive' clears the active box and 'Active' sets it; any
                            // other text, or an empty value, leaves it unchanged.
                            if (!string.IsNullOrEmpty(Convert.ToString(dtItem.Rows[0]["Active"])) && Convert.ToString(dtItem.Rows[0]["Active"]).Equals("Inactive"))
                            {
                                chkActive.Checked = false;
                            }
                            if (!string.IsNullOrEmpty(Convert.ToString(dtItem.Rows[0]["Active"])) && Convert.ToString(dtItem.Rows[0]["Active"]).Equals("Active"))
                            {
                                chkActive.Checked = true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("AutoFillForm ASPX.CS Class, Page_load Event", Ex.ToString());
        }
    }
    //For All SubNodes
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        string spc = new string(' ', 2 * intLevel);
        string xval = xnod.Value;
        if (xval != null)
        {
            lbNodes.Items.Add(xval);
        }
        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {
            System.Xml.XmlNamedNodeMap myAttributes = xnod.Attributes;
            foreach (System.Xml.XmlNode Attr in myAttributes)
            {
                string attholder = Attr.ToString();
            }
            if (xnod.HasChildNodes)
            {
                System.Xml.XmlNode xnodWorking;
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    #region Web Form Designer generated code
    /// <summary>
    /// Handlers are wired here, during Init, so Page_Load and the click and selection handlers are
    /// attached before the Load and postback events fire.
    /// </summary>
    override protected void OnInit(EventArgs e)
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
        this.ddlBrand.SelectedIndexChanged += new System.EventHandler(this.ddlBrand_SelectedIndexChanged);
        this.btnAddBrand.Click += new System.EventHandler(this.btnAddBrand_Click);
        this.ddlItemType.SelectedIndexChanged += new System.EventHandler(this.ddlItemType_SelectedIndexChanged);
        this.btnAddItemType.Click += new System.EventHandler(this.btnAddItemType_Click);
        this.ddlFlavour.SelectedIndexChanged += new System.EventHandler(this.ddlFlavour_SelectedIndexChanged);
        this.btnAddFlavor.Click += new System.EventHandler(this.btnAddFlavor_Click);
        this.ddlItemSize.SelectedIndexChanged += new System.EventHandler(this.ddlItemSize_SelectedIndexChanged);
        this.btnAddItemSize.Click += new System.EventHandler(this.btnAddItemSize_Click);
        this.ddlItemClass.SelectedIndexChanged += new System.EventHandler(this.ddlItemClass_SelectedIndexChanged);
        this.btnAddItemClass.Click += new System.EventHandler(this.btnAddItemClass_Click);
        this.ddlItemGroup.SelectedIndexChanged += new System.EventHandler(this.ddlItemGroup_SelectedIndexChanged);
        this.btnAddItemGroup.Click += new System.EventHandler(this.btnAddItemGroup_Click);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.btnFormName.Click += new System.EventHandler(this.btnFormName_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    /// <summary>
    /// Closes the popup through a written script and drops the before-change snapshot, so a later
    /// save or delete in the same session cannot log stale values.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }
    /// <summary>
    /// Save handler: fills defaults for blank numeric boxes, rejects a duplicate alias or ERP code
    /// and a missing company, chooses add or update from the Id query value, collects the level
    /// values, writes audit entries around UpdateMaster, and on success refreshes the opener and
    /// closes the popup.
    /// </summary>
    protected void btnUpdate_Click(object sender, System.EventArgs e)
    {
        ERRLABEL.Text = "";
        List<string> lstBPC = new List<string>();
        bool blnResult = true;
        if (rdBtnUnit.Checked == true)
        {
        }
        else
        {
            bool blntemp = rdBtnGram.Checked;
        }
        // Blank or zero scheme BPC and reporting quantity become 1; blank rate, MRP, prices,
        // weight and net rate become 0; blank stock norm and reorder level become 1. These texts
        // are what UpdateMaster later reads from the controls, so the defaults are what gets
        // saved.
        if (txtshcemeBPC.Text == "0" || txtshcemeBPC.Text == "")
        {
            txtshcemeBPC.Text = "1";
        }
        if (txtReportingQuantity.Text == "0" || txtReportingQuantity.Text == "")
        {
            txtReportingQuantity.Text = "1";
        }
        if (txtRate.Text.Trim() == "")
        {
            txtRate.Text = "0";
        }
        if (txtMRP.Text.Trim() == "")
        {
            txtMRP.Text = "0";
        }
        if (txtPriceToStockiest.Text.Trim() == "")
        {
            txtPriceToStockiest.Text = "0";
        }
        if (txtPriceToRetailer.Text.Trim() == "")
        {
            txtPriceToRetailer.Text = "0";
        }
        if (txtWeight.Text.Trim() == "")
        {
            txtWeight.Text = "0";
        }
        if (txtStockNorm.Text.Trim() == "")
        {
            txtStockNorm.Text = "1";
        }
        if (txtReOrderLevel.Text.Trim() == "")
        {
            txtReOrderLevel.Text = "1";
        }
        if (txtNetRate.Text == "")
        {
            txtNetRate.Text = "0";
        }
        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before Call to update";
        try
        {
            // Duplicate alias check; on edit the item itself is excluded with id <> Id. Quotes in
            // both the alias and the id are doubled before concatenation.
            if (Request.QueryString["Id"] == "" || Request.QueryString["Id"] == null)
            {
                strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ALIAS ='" + txtAlias.Text.Trim().Replace("'", "''") + "'";
            }
            else
            {
                strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ALIAS ='" + txtAlias.Text.Trim().Replace("'", "''") + "'" + " and id <> '" + Convert.ToString(Request.QueryString["Id"]).Replace("'", "''") + "'";
            }
            OdbcDataReader dr = GetId.SearchRecord(ConfigurationSettings.AppSettings["connectionstring"], strSqlQuery);
            // A given ERP code is checked the same way. When the code is blank, strSqlQuery still
            // holds the alias query, so the second reader repeats it and blnErpExists matches
            // blnAliasExists, which is reported first.
            if (txtErpCode.Text.Trim() != "")
            {
                if (Request.QueryString["Id"] == "")
                {
                    strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ERPCode ='" + txtErpCode.Text.Trim().Replace("'", "''") + "'";
                }
                else
                {
                    strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ERPCode ='" + txtErpCode.Text.Trim().Replace("'", "''") + "'" + " and id <> '" + Convert.ToString(Request.QueryString["Id"]).Replace("'", "''") + "'";
                }
            }
            OdbcDataReader dr1 = GetId.SearchRecord(ConfigurationSettings.AppSettings["connectionstring"], strSqlQuery);
            // HasRows is read before each reader is closed; both readers are closed before any
            // further work.
            bool blnAliasExists = dr.HasRows;
            bool blnErpExists = dr1.HasRows;
            dr.Close();
            dr1.Close();

            if (blnAliasExists)
            {
                ERRLABEL.Text = "Alias Already Exist";
            }
            else if (blnErpExists)
            {
                ERRLABEL.Text = "ERPCode Already Exist";
            }
            else
            {
                // The placeholder that fillCombo inserted at index 0 counts as no company chosen.
                if (ddlCompany.SelectedItem.ToString() == "Select Company")
                {
                    ERRLABEL.Text = "Please select Company";
                }
                else
                {
                    // Flag '1' marks an update of the given Id and '0' an add; for an add, the
                    // next id from GetNextID is passed through FillZero with width 15.
                    // UpdateMaster derives its own id separately.
                    char Flag;
                    if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
                    {
                        Flag = '1';
                        mID = Request.QueryString["Id"];
                    }
                    else
                    {
                        Flag = '0';
                        no = GetId.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], "ItemMaster", "Id");
                        Session["ErrorPosition"] = "After call to function GetNextID()";
                        mID = GetId.FillZero(no, 15);
                    }
                    if (chkActive.Checked == true)
                    {
                        IsActive = true;
                    }
                    else
                    {
                        IsActive = false;
                    }
                    if (chkRelevance.Checked == true)
                    {
                        IsRelevance = true;
                    }
                    else
                    {
                        IsRelevance = false;
                    }
                    if (chkDashboard.Checked == true)
                    {
                        IsDashboard = true;
                    }
                    else
                    {
                        IsDashboard = false;
                    }
                    // lstBPC holds 'level,value' pairs: level 1 from txtBPCase, then levels 2 up
                    // to one less than the UOM row count from the generated boxes, with blank or
                    // non-positive entries replaced by 1. Example: box txtBPC_Level2 holding '0'
                    // gives '2,1'. Non-numeric text makes Convert.ToDecimal throw, which the catch
                    // below reports.
                    DataSet dsUOMValue = (DataSet)Session["dsUOMMaster"];
                    string strBPC = "";
                    strBPC = "1" + "," + txtBPCase.Text;
                    lstBPC.Add(strBPC);
                    for (int i = 2; i < dsUOMValue.Tables[0].Rows.Count; i++)
                    {
                        TextBox txtBPC = (TextBox)tblBPC.FindControl("txtBPC_Level" + i.ToString());
                        if (txtBPC.Text.Trim() == "" || Convert.ToDecimal(txtBPC.Text) <= 0)
                        {
                            strBPC = i.ToString() + "," + "1";
                        }
                        else
                        {
                            strBPC = i.ToString() + "," + txtBPC.Text;
                        }
                        lstBPC.Add(strBPC);
                    }
                    Session["lstBPC"] = lstBPC;
                    // The before-change snapshot from Session goes to the audit trail first, then
                    // a start marker to the monthly audit table; both are written even if the save
                    // later fails.
                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (Flag == '0')
                    {
                        WriteToSelsalixAuditLog("Logging in for Item Add");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging in for Item Update");
                    }
                    // UpdateMaster returns false on any failure and sets ERRLABEL, which keeps the
                    // popup open in the finally block.
                    blnResult = UpdateMaster();
                    // The after-change text is built from the controls whatever the outcome; it is
                    // logged once right after, and on success a second time.
                    valuesAfterOperation = "After Update In ItemDetails Record with Id=" + mID + ",Name=" + txtName.Text + ",Volume=" + txtVolume.Text + ",BottlePerCase=" + txtBPCase.Text + ",Alias=" +
                        txtAlias.Text + ",Brand=" + ddlBrand.SelectedItem.Text + ",Flavour=" + ddlFlavour.SelectedItem.Text + ",ItemSize=" + ddlItemSize.SelectedItem.Text +
                        ",ItemType=" + ddlItemType.SelectedItem.Text + ",ItemClass=" + ddlItemClass.SelectedItem.Text + ",ItemGroup=" + ddlItemGroup.SelectedItem.Text + ",ItemSubGroup=" +
                        ddlItemSubGroup.SelectedItem.Text + ",IsActive=" + IsActive + ",TSMRelevenace=" + IsRelevance;
                    Session["ErrorPosition"] = "After call to function Update()";
                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (blnResult == true)
                    {
                        auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        if (Flag == '0')
                        {
                            WriteToSelsalixAuditLog("Logging out for Item Add");
                        }
                        else
                        {
                            WriteToSelsalixAuditLog("Logging out for Item Update");
                        }
                    }
                    else
                    {

                        auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of Item master", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        if (Flag == '0')
                        {
                            WriteToSelsalixAuditLog("Logging out for Item Add with Exception.");
                        }
                        else
                        {
                            WriteToSelsalixAuditLog("Logging out for Item Update with Exception.");
                        }
                    }
                }
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("ItemDetails.aspx.cs:In btnUpdate_Click Function", Ex.ToString());
            ERRLABEL.Text = "Error while creating Item.";
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // The snapshot is removed in every outcome. An empty ERRLABEL means success: the
            // opener's btnSelectedRecord is clicked so it refreshes, then the popup closes itself.
            Session.Remove("valuesBeforeOperation");
            if (ERRLABEL.Text == "")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();} </script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

            }
        }
    }
    /// <summary>
    /// Binds the seven group drop-downs from SubGroupMaster, the UOM list and the company list.
    /// Each group list gets a 'Select ...' placeholder at index 0, and its required-field
    /// validator's InitialValue and message are set to that text so leaving the placeholder
    /// selected fails validation. Only ODBC errors are caught.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In fillCombo()";
        Session["ErrorPosition"] = "Before Binding the dropdownlists";
        try
        {

            ddlBrand.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRAND' order by Name");
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "id";
            ddlBrand.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlBrand";
            // The prompt drops the label's last two characters, so a caption such as 'Brand :'
            // yields 'Select Brand'.
            ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
            rfvBrand.InitialValue = "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2);
            rfvBrand.ErrorMessage = "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2);
            ddlFlavour.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='FLAVOUR' order by Name");
            ddlFlavour.DataTextField = "Name";
            ddlFlavour.DataValueField = "id";
            ddlFlavour.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlFlavour";
            ddlFlavour.Items.Insert(0, "Select " + lblFlavour.Text.Substring(0, lblFlavour.Text.Length - 2));
            rfvFlavour.InitialValue = "Select " + lblFlavour.Text.Substring(0, lblFlavour.Text.Length - 2);
            rfvFlavour.ErrorMessage = "Select " + lblFlavour.Text.Substring(0, lblFlavour.Text.Length - 2);
            ddlItemSize.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMSIZE' order by Name");
            ddlItemSize.DataTextField = "Name";
            ddlItemSize.DataValueField = "id";
            ddlItemSize.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlItemSize";
            ddlItemSize.Items.Insert(0, "Select " + lblItemSize.Text.Substring(0, lblItemSize.Text.Length - 2));
            rfvItemSize.InitialValue = "Select " + lblItemSize.Text.Substring(0, lblItemSize.Text.Length - 2);
            rfvItemSize.ErrorMessage = "Select " + lblItemSize.Text.Substring(0, lblItemSize.Text.Length - 2);
            ddlItemType.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMTYPE' order by Name");
            ddlItemType.DataTextField = "Name";
            ddlItemType.DataValueField = "id";
            ddlItemType.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlItemType";
            ddlItemType.Items.Insert(0, "Select " + lblItemType.Text.Substring(0, lblItemType.Text.Length - 2));
            rfvItemType.InitialValue = "Select " + lblItemType.Text.Substring(0, lblItemType.Text.Length - 2);
            rfvItemType.ErrorMessage = "Select " + lblItemType.Text.Substring(0, lblItemType.Text.Length - 2);
            ddlItemClass.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMCLASS' order by Name");
            ddlItemClass.DataTextField = "Name";
            ddlItemClass.DataValueField = "id";
            ddlItemClass.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlItemClass";
            ddlItemClass.Items.Insert(0, "Select " + lblItemClass.Text.Substring(0, lblItemClass.Text.Length - 2));
            rfvItemClass.InitialValue = "Select " + lblItemClass.Text.Substring(0, lblItemClass.Text.Length - 2);
            rfvItemClass.ErrorMessage = "Select " + lblItemClass.Text.Substring(0, lblItemClass.Text.Length - 2);
            ddlItemGroup.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMGROUP' order by Name");
            ddlItemGroup.DataTextField = "Name";
            ddlItemGroup.DataValueField = "id";
            ddlItemGroup.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlItemGroup";
            ddlItemGroup.Items.Insert(0, "Select " + lblItemGroup.Text.Substring(0, lblItemGroup.Text.Length - 2));
            rfvItemGroup.InitialValue = "Select " + lblItemGroup.Text.Substring(0, lblItemGroup.Text.Length - 2);
            rfvItemGroup.ErrorMessage = "Select " + lblItemGroup.Text.Substring(0, lblItemGroup.Text.Length - 2);
            ddlItemSubGroup.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMSUBGROUP' order by Name");
            ddlItemSubGroup.DataTextField = "Name";
            ddlItemSubGroup.DataValueField = "id";
            ddlItemSubGroup.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlItemGroup";
            ddlItemSubGroup.Items.Insert(0, "Select " + lblItemSubGroup.Text.Substring(0, lblItemSubGroup.Text.Length - 2));
            rfvItemSubGroup.InitialValue = "Select " + lblItemSubGroup.Text.Substring(0, lblItemSubGroup.Text.Length - 2);
            rfvItemSubGroup.ErrorMessage = "Select " + lblItemSubGroup.Text.Substring(0, lblItemSubGroup.Text.Length - 2);
            // The UOM list gets no placeholder; the row whose ConvToBase is '1' is preselected,
            // and dr[0] is read directly, so such a row has to exist.
            DataSet dsReportinguom = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster order by ID");
            ddlUOM.DataSource = dsReportinguom;
            ddlUOM.DataTextField = "UOMDescription";
            ddlUOM.DataValueField = "ID";
            ddlUOM.DataBind();
            DataRow[] dr = dsReportinguom.Tables[0].Select("ConvToBase = '1'");
            ddlUOM.SelectedValue = dr[0][0].ToString();
            Session["ErrorPosition"] = "After Binding the ddlUOM";
            // The company list gets the 'Select Company' placeholder, which btnUpdate_Click and
            // the delete handler compare against by text.
            DataSet dsCompany = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "CompanyMaster order by Name");
            ddlCompany.DataSource = dsCompany;
            ddlCompany.DataTextField = "Name";
            ddlCompany.DataValueField = "ID";
            ddlCompany.DataBind();
            ddlCompany.Items.Insert(0, "Select Company");
            Session["ErrorPosition"] = "After Binding the ddlCompany";
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("ItemDetails.aspx.cs:In fillCombo() Function", Ex.ToString());
        }
    }
    /// <summary>
    /// Deletes the item only when the DELETEITEMRECORD function reports it unused. The checks run
    /// on two SqlClient connections; the deletes run in one ODBC transaction that removes posted
    /// rows, ITEMDETAILS and ITEMMASTER rows, repoints ITEMlink targets and removes branch-division
    /// links, logging each step.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In btnDelete_Click()";
        Session["ErrorPosition"] = "Before Call to Delete Query";
        OdbcConnection myConnection = new OdbcConnection();
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction myTransaction = null;
        string strQueryDel;
        bool isCompetitor = false;
        try
        {
            myConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            myConnection.Open();
            myTransaction = myConnection.BeginTransaction();
            myCommand.Connection = myConnection;
            myCommand.Transaction = myTransaction;
            // One parameter is added once and reused: each DELETE or UPDATE below has a single ?
            // placeholder, and ODBC binds parameters by position, so every statement receives the
            // item id.
            myCommand.Parameters.AddWithValue("@Id", Convert.ToString(Request.QueryString["Id"]));

            SqlConnection myConnection1 = new SqlConnection(strSqlConn);
            myConnection1.Open();

            SqlConnection myConnection2 = new SqlConnection(strSqlConn);
            myConnection2.Open();

            // DELETEITEMRECORD is called as a scalar function on the item id; the company's
            // IsCompetitor flag is read on a second connection to decide which posted table to
            // clean.
            SqlCommand cmd = new SqlCommand("select dbo.DELETEITEMRECORD(@Id)", myConnection1);
            cmd.Parameters.AddWithValue("@Id", Convert.ToString(Request.QueryString["Id"]));
            if (ddlCompany.SelectedItem.ToString() != "Select Company")
            {
                SqlCommand cmd2 = new SqlCommand("select IsCompetitor from CompanyMaster where ID = @CompanyId", myConnection2);
                cmd2.Parameters.AddWithValue("@CompanyId", ddlCompany.SelectedValue);
                SqlDataReader dr1 = cmd2.ExecuteReader();
                while (dr1.Read())
                {
                    isCompetitor = Convert.ToBoolean(dr1[0].ToString());
                }
                dr1.Close();

            }

            SqlDataReader dr = cmd.ExecuteReader();
            // intRetVal starts at 1, so if the function returns no row the item is treated as
            // referenced and nothing is deleted; only a result other than 1 lets the deletes run.
            int intRetVal = 1;
            while (dr.Read())
            {
                intRetVal = int.Parse(dr[0].ToString());
            }
            dr.Close();
            myConnection1.Close();
            myConnection2.Close();

            if (intRetVal == 1)
            {
                ERRLABEL.Text = "Item Already Exist in Other Tables.";
            }
            else
            {
                WriteToSelsalixAuditLog("Logging in for Item Delete");
                // Competitor items live in PItemMasterCompetition and others in PItemMaster,
                // matching how UpdateMaster chose the posted table.
                if (isCompetitor)
                {
                    strQueryDel = string.Empty;
                    strQueryDel = "DELETE FROM PItemMasterCompetition WHERE ITEMID= ?";
                    myCommand.CommandText = strQueryDel;
                    myCommand.ExecuteNonQuery();
                }
                else
                {
                    strQueryDel = string.Empty;
                    strQueryDel = "DELETE FROM PItemMaster WHERE ITEMID= ?";
                    myCommand.CommandText = strQueryDel;
                    myCommand.ExecuteNonQuery();
                }
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                strQueryDel = "DELETE FROM ItemDetails WHERE ItemId=?";
                valuesAfterOperation = "After Deleted Record From ItemDetails With ItemId" + Request.QueryString["Id"];
                myCommand.CommandText = strQueryDel;
                myCommand.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After DELETE FROM ItemDetails";
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                strQueryDel = "DELETE FROM ItemMaster WHERE Id=?";
                valuesAfterOperation = "After Deleted Record From ItemMster With Id" + Request.QueryString["Id"];
                myCommand.CommandText = strQueryDel;
                myCommand.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After DELETE FROM ItemMaster";
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // Links that targeted this item are pointed at the value held in the NEWPRODUCT
                // setting instead of being deleted.
                strQueryDel = "Update ITEMlink  set TargetId = (select name from settings where Id='NEWPRODUCT') WHERE TargetId=?";
                valuesAfterOperation = "After Updated Record From  ITEMlink with Id " + Request.QueryString["Id"];
                myCommand.CommandText = strQueryDel;
                myCommand.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Update On ITEMlink";
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                strQueryDel = "delete BRANCHDIVISIONITEM where itemid=?";
                valuesAfterOperation = "After Deleted Record From BRANCHDIVISIONITEM with Id " + Request.QueryString["Id"];
                myCommand.CommandText = strQueryDel;
                myCommand.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On BRANCHDIVISIONITEM";
                // The commit happens only after every statement succeeded; the change table saved
                // in ViewState at first load then supplies the old values for the delete audit
                // entry.
                myTransaction.Commit();
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
                WriteToSelsalixAuditLog("Logging out for Item Delete");
            }
        }
        catch (OdbcException errMySql)
        {
            // On an ODBC failure the transaction is rolled back and the message is written to the
            // response; ERRLABEL stays empty, so the refresh-and-close script after the finally
            // still runs.
            if (myTransaction != null)
            {
                myTransaction.Rollback();
            }
            WriteToSelsalixAuditLog("Logging out for Item Delete With Exception");
            Response.Write("Can't Delete Record !" + errMySql.Message.ToString());
        }
        finally
        {
            myConnection.Close();
            Session.Remove("valuesBeforeOperation");
        }
        if (ERRLABEL.Text == "")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
    }
    /// <summary>
    /// Writes a script that opens a small blank popup and navigates it to the given relative URL;
    /// the URL sits inside a single-quoted JavaScript string.
    /// </summary>
    private void GetScript(string contents)
    {
        string s = "<Script language=javascript>";
        s += "mywin=window.open('','_blank','status=no,scrollbars=1,width=380,height=180,left=270,top=220');";
        s += "mywin.location.href='" + contents + "';";
        s += "mywin.focus();</script>";
        Response.Write(s);
    }
    /// <summary>
    /// Doubles single quotes so a value can sit inside a SQL string literal, and turns null into an
    /// empty string. Example: O'Neil becomes O''Neil.
    /// </summary>
    private static string SqlText(string value)
    {
        return (value ?? string.Empty).Replace("'", "''");
    }
    /// <summary>
    /// Each Add button opens AddNew.aspx for its group with Form=ItemDetails and an empty ID, in
    /// the popup GetScript creates.
    /// </summary>
    private void btnAddBrand_Click(object sender, System.EventArgs e)
    {
        string strURL;
        strURL = "AddNew.aspx?Group=BRAND&Form=ItemDetails&ID=";
        GetScript(strURL);
    }
    private void btnAddFlavor_Click(object sender, System.EventArgs e)
    {
        string strURL;
        strURL = "AddNew.aspx?Group=FLAVOUR&Form=ItemDetails&ID=";
        GetScript(strURL);
    }
    private void btnAddItemClass_Click(object sender, System.EventArgs e)
    {
        string strURL;
        strURL = "AddNew.aspx?Group=ITEMCLASS&Form=ItemDetails&ID=";
        GetScript(strURL);
    }
    private void btnAddItemType_Click(object sender, System.EventArgs e)
    {
        string strURL;
        strURL = "AddNew.aspx?Group=ITEMTYPE&Form=ItemDetails&ID=";
        GetScript(strURL);
    }
    private void btnAddItemSize_Click(object sender, System.EventArgs e)
    {
        string strURL;
        strURL = "AddNew.aspx?Group=ITEMSIZE&Form=ItemDetails&ID=";
        GetScript(strURL);
    }
    private void btnAddItemGroup_Click(object sender, System.EventArgs e)
    {
        string strURL;
        strURL = "AddNew.aspx?Group=ITEMGROUP&Form=ItemDetails&ID=";
        GetScript(strURL);
    }
    /// <summary>
    /// Selection indexes are kept in Session so btnFormName_Click can put the same indexes back on
    /// the drop-downs.
    /// </summary>
    private void ddlBrand_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["Brand"] = ddlBrand.SelectedIndex;
    }
    private void ddlFlavour_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["Flavour"] = ddlFlavour.SelectedIndex;
    }
    private void ddlItemClass_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["ItemClass"] = ddlItemClass.SelectedIndex;
    }
    private void ddlItemType_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["ItemType"] = ddlItemType.SelectedIndex;
    }
    private void ddlItemSize_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["ItemSize"] = ddlItemSize.SelectedIndex;
    }
    private void ddlItemGroup_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["ItemGroup"] = ddlItemGroup.SelectedIndex;
    }
    /// <summary>
    /// Restores all seven selections from Session; a missing key converts to 0, which selects the
    /// placeholder.
    /// </summary>
    private void btnFormName_Click(object sender, System.EventArgs e)
    {
        ddlBrand.SelectedIndex = Convert.ToInt32(Session["Brand"]);
        ddlFlavour.SelectedIndex = Convert.ToInt32(Session["Flavour"]);
        ddlItemClass.SelectedIndex = Convert.ToInt32(Session["ItemClass"]);
        ddlItemType.SelectedIndex = Convert.ToInt32(Session["ItemType"]);
        ddlItemSize.SelectedIndex = Convert.ToInt32(Session["ItemSize"]);
        ddlItemGroup.SelectedIndex = Convert.ToInt32(Session["ItemGroup"]);
        ddlItemSubGroup.SelectedIndex = Convert.ToInt32(Session["ItemSubGroup"]);
    }
    protected void ddlItemSubGroup_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["ItemSubGroup"] = ddlItemSubGroup.SelectedIndex;
    }
    protected void btnAddItemSubGroup_Click(object sender, System.EventArgs e)
    {
        string strURL;
        strURL = "AddNew.aspx?Group=ITEMSUBGROUP&Form=ItemDetails&ID=";
        GetScript(strURL);
    }
    /// <summary>
    /// Builds one label and one digit-filtered text box per conversion level, from UOM row 2
    /// onwards, two levels per table row. With 5 UOM rows: level 2 starts a row (cnt 1 becomes 2),
    /// level 3 completes it (row added, cnt reset), and level 4 starts a new row that is added at
    /// once because i+1 equals 5. Fewer than two rows builds nothing and keeps lblBotPCase's
    /// caption.
    /// </summary>
    private void CreateDynamicBPC(DataSet dsUOMMaster)
    {
        HtmlTableRow tblNewRow = new HtmlTableRow();
        int cnt = 1;
        if (dsUOMMaster.Tables[0].Rows.Count > 1)
        {
            // The second column of UOM row 1 supplies the caption of the fixed txtBPCase field.
            lblBotPCase.Text = "Conversion To " + dsUOMMaster.Tables[0].Rows[1][1].ToString() + " :";
            for (int i = 2; i < dsUOMMaster.Tables[0].Rows.Count; i++)
            {
                if (cnt == 1)
                {
                    tblNewRow = new HtmlTableRow();
                    tblNewRow.EnableViewState = true;
                }
                HtmlTableCell tblTableCellSeprator = new HtmlTableCell();
                tblTableCellSeprator.Width = "9px";
                tblNewRow.Cells.Add(tblTableCellSeprator);
                HtmlTableCell tblTableCellDSEProgram = new HtmlTableCell();
                tblTableCellDSEProgram.Width = "120px";
                tblTableCellDSEProgram.Align = "Left";
                Label lbl = new Label();
                lbl.ID = "lbl_Level" + i.ToString();
                lbl.Text = "Conversion To " + dsUOMMaster.Tables[0].Rows[i][1].ToString() + " :";
                lbl.CssClass = "tblLabel";
                lbl.EnableViewState = true;
                lbl.Width = 110;
                lbl.Attributes.Add("runat", "server");
                tblTableCellDSEProgram.Controls.Add(lbl);
                tblNewRow.Cells.Add(tblTableCellDSEProgram);
                HtmlTableCell tblTableCell = new HtmlTableCell();
                tblTableCell.Width = "250px";
                tblTableCell.Align = "Left";
                TextBox txtBPC = new TextBox();
                // The id txtBPC_Level{i} is what Page_Load, btnUpdate_Click and UpdateMaster look
                // up, so it must stay in step with the UOM row index.
                txtBPC.ID = "txtBPC_Level" + i.ToString();
                txtBPC.CssClass = "txtbox";
                txtBPC.Width = 150;
                txtBPC.EnableViewState = true;
                txtBPC.Attributes.Add("runat", "server");
                tblTableCell.Controls.Add(txtBPC);
                tblNewRow.Cells.Add(tblTableCell);
                // The extender limits typing to digits and dots on the client.
                AjaxControlToolkit.FilteredTextBoxExtender FilteredTextBoxExtender1 = new AjaxControlToolkit.FilteredTextBoxExtender();
                FilteredTextBoxExtender1.ID = "ftetxt_Level" + i.ToString();
                FilteredTextBoxExtender1.TargetControlID = txtBPC.UniqueID;
                FilteredTextBoxExtender1.ValidChars = "0123456789.";
                FilteredTextBoxExtender1.Enabled = true;
                tblTableCell.Controls.Add(FilteredTextBoxExtender1);
                tblNewRow.Cells.Add(tblTableCell);
                HtmlTableCell tblTableCellSeprator2 = new HtmlTableCell();
                tblTableCellSeprator2.Width = "80px";
                tblNewRow.Cells.Add(tblTableCellSeprator2);
                if (cnt == 2 || (i + 1) == dsUOMMaster.Tables[0].Rows.Count)
                {
                    tblBPC.Rows.Add(tblNewRow);
                    cnt = 1;
                }
                else
                {
                    cnt++;
                }
            }
        }
    }

    /// <summary>
    /// Writes one marker row into the current month's audit table; if INFORMATION_SCHEMA lacks that
    /// table, prCreateMonthWiseTables is run first. Operation type and before and after values are
    /// left empty, and any error is only logged.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string sSqlQuery = string.Empty;
        try
        {

            // The suffix is a four-digit year followed by a two-digit month, a single-digit month
            // getting a leading zero, so month 3 gives '03'.
            string yearmonth = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            //Check for SelsalixAuditLog Table for Current Date Month
            string IsTableAvailable = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearmonth + "'");
            if (IsTableAvailable == "0")
            {
                sSqlQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sSqlQuery);
            }
            // ControlName receives the page's file name taken from Request.Path, such as
            // ItemDetails.aspx; the Id and description are quote-doubled.
            sSqlQuery = "insert into SelsalixAuditLog_" + yearmonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + (string)Session["UserId"] + "','" + SqlText(Request.QueryString["Id"]) + "',getdate(),'"
                 + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','','','','" + (string)Session["IPAddress"] + "','" + Session.SessionID + "')";
            GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sSqlQuery);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Persists the form in one ODBC transaction: fills NewValue in the change table from the
    /// controls, groups changed rows by table into rows to write, and turns each into an INSERT or
    /// UPDATE. After the commit it writes the posted item table and mirrors it into the PItem
    /// tables. Returns false, with ERRLABEL set, on failure or when the follow-up procedure rejects
    /// an edit.
    /// </summary>
    private bool UpdateMaster()
    {
        bool blnResult = true;
        string strControlName = string.Empty;
        string strColumn = string.Empty;
        string strVal = string.Empty;
        DataSet dsItem = new DataSet();
        DataTable dtItem = new DataTable();
        string strTableName = string.Empty;
        string strSql = string.Empty;
        string strColumnName = string.Empty;
        string strColumnValue = string.Empty;
        string strLogValue = string.Empty;
        string strLogValue1 = string.Empty;
        int MasterId = 0;
        string strPosted = string.Empty;
        string strPostedTableName = string.Empty;
        string strDelValue = string.Empty;
        string strReturnValue = string.Empty;
        DataSet ds = new DataSet();
        string strcol = string.Empty;
        string strGetId = string.Empty;
        string id = string.Empty;
        string pid = string.Empty;
        string jid = string.Empty;
        string MID = string.Empty;
        string strSGVal = string.Empty;
        bool ConvertPITableData = true;

        string strDisplayOrder;
        int intDisplayOrder = 1;
        OdbcCommand odcmd = new OdbcCommand();
        OdbcTransaction odTrans = null;
        OdbcConnection oDBConnection = new OdbcConnection();
        oDBConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // The trimmed new volume and bottles-per-case are captured now for the procedure run after
        // an edit.
        string BottlePerCaseEditVal = txtBPCase.Text.Trim();
        string VolumeEditVal = txtVolume.Text.Trim();
        string strDataVal;

        OdbcCommand cmdIntComp = new OdbcCommand();
        // Counts taken before any write; PItemKeys later decides whether the PItem copy is
        // inserted or updated.
        string strGetIdKey = "Select count(*) from PItem where ItemId='" + SqlText(Request.QueryString["Id"].ToString()) + "'";
        string PItemKeys = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strGetIdKey);
        strGetIdKey = "Select count(*) from PItemCompetition where ItemId='" + SqlText(Request.QueryString["Id"].ToString()) + "'";
        string PItemCompetetionKeys = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strGetIdKey);
        try
        {
            if (ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                // NewValue is refreshed from the current control state; rows without a control
                // name, such as HierarchyID, keep the value set at load.
                for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                {
                    strControlName = dtMasterInfo.Rows[i]["ControlName"].ToString();
                    if (strControlName != "")
                    {
                        Control ctrl = this.FindControl(strControlName);
                        if (ctrl != null)
                        {
                            // RadioButton derives from CheckBox, so the check-box branch excludes
                            // it and radio rows fall to the last branch, which stores '1' when
                            // rdBtnGram is checked and '0' otherwise. Check boxes store '1' or
                            // '0', the same form the load step used.
                            if (ctrl is TextBox)
                            {
                                TextBox txt = (TextBox)ctrl;
                                dtMasterInfo.Rows[i]["NewValue"] = txt.Text;
                            }
                            else if (ctrl is CheckBox && !(ctrl is RadioButton))
                            {
                                CheckBox chk = (CheckBox)ctrl;
                                if (chk.Checked == true)
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = '1';
                                }
                                else
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = '0';
                                }
                            }
                            else if (ctrl is DropDownList)
                            {
                                DropDownList ddl = (DropDownList)ctrl;
                                dtMasterInfo.Rows[i]["NewValue"] = ddl.SelectedValue;
                            }
                            else if (ctrl is RadioButton)
                            {
                                if (rdBtnGram.Checked == true)
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = '1';
                                }
                                else
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = '0';
                                }
                            }
                        }
                    }
                }
                // Edit keeps the query Id; add takes the value GetIntID returns for MAX(ID) and
                // left-pads it to 15 digits, so 42 becomes '000000000000042'.
                if (Request.QueryString["Id"] != "")
                {
                    id = Request.QueryString["Id"].ToString();
                }
                else
                {
                    strSql = "select MAX(ID) from ItemMASTER";
                    MasterId = GetId.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
                    id = MasterId.ToString().Trim().PadLeft(15, '0');
                }
                // LenValue is the digit count of the largest numeric item id (123 gives 3) and
                // sets the width of the '{nnn}' sequence prefixes built below; with no items it
                // stays 0.
                strSql = "select len(max(cast(id as int))) from itemmaster";
                string strLen = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                int LenValue = 0;
                if (strLen != "")
                {
                    LenValue = Convert.ToInt32(strLen);
                }
                // The next display order is one past the current maximum, or 1 for an empty table;
                // it is written to ITEMMASTER and used in the sequence prefixes.
                strSql = "SELECT MAX(DISPLAYORDER) FROM ITEMMASTER";
                strDisplayOrder = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                if (strDisplayOrder != "")
                {
                    intDisplayOrder = Convert.ToInt32(strDisplayOrder);
                    intDisplayOrder++;
                }
                else
                {
                    intDisplayOrder = 1;
                }
                // The selected company's IsCompetitor flag picks the posted table: 0 gives
                // PItemMaster, anything else PItemMasterCompetition. strDelValue names the other
                // table, where the item still sits after a company switch.
                strSql = "select case when IsCompetitor = 0 then 'PItemMaster' else 'PItemMasterCompetition' end from companymaster where id= '" + ddlCompany.SelectedValue + "'";
                strPostedTableName = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                if(strPostedTableName.ToUpper() == "PITEMMASTER")
                    strDelValue = "PItemMasterCompetition";
                else
                    strDelValue = "PItemMaster";
                // ConvertPITableData is true only when an old company exists and its IsCompetitor
                // flag differs from the new company's; adds and same-type switches leave the
                // posted row where it is.
                DataRow[] drStockNorm = dtMasterInfo.Select("ColumnName = 'CompanyId'");
                if (drStockNorm[0]["OldValue"].ToString().Trim() == "")
                {
                    ConvertPITableData = false;
                }
                else
                {
                    strSql = "select case when Old.IsCompetitor = new.IsCompetitor then '0' else '1' end from (select IsCompetitor from companymaster where id= '" + drStockNorm[0]["OldValue"].ToString().Trim() + "') as Old,(select IsCompetitor from companymaster where id= '" + ddlCompany.SelectedValue + "') as new";
                    string IntCompState = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                    if (IntCompState == "0")
                    {
                        ConvertPITableData = false;
                    }
                    else
                    {
                        ConvertPITableData = true;
                    }
                }

                // PITableRow is a one-row copy of the posted table's columns, so values land only
                // in columns that table has; the Contains checks below compare column names
                // without regard to case.
                strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strPostedTableName + "'";
                DataSet PITableColumns = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                DataTable PITableRow = new DataTable();
                PITableRow.TableName = strPostedTableName;
                for (int PI = 0; PI < PITableColumns.Tables[0].Rows.Count; PI++)
                {
                    PITableRow.Columns.Add(PITableColumns.Tables[0].Rows[PI]["COLUMN_NAME"].ToString());
                }
                DataRow PITableEachRow = PITableRow.NewRow();


                // Change rows are processed per distinct TableName; each table gets a DataTable
                // shaped like its real columns, filled with rows to write, and added to dsItem
                // even when it holds no rows.
                DataView dv = dtMasterInfo.DefaultView;
                DataTable distinctValues = dv.ToTable(true, new string[] { "TableName" });
                for (int j = 0; j < distinctValues.Rows.Count; j++)
                {
                    strTableName = distinctValues.Rows[j][0].ToString().ToUpper();
                    DataRow[] dRows = dtMasterInfo.Select("TableName = '" + strTableName + "'");
                    strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName + "'";
                    DataSet dsTableColumns = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                    dtItem = new DataTable();
                    dtItem.TableName = strTableName;
                    for (int k = 0; k < dsTableColumns.Tables[0].Rows.Count; k++)
                    {
                        dtItem.Columns.Add(dsTableColumns.Tables[0].Rows[k]["COLUMN_NAME"].ToString());
                    }
                    if (dRows.Length >= 1)
                    {
                        // Detail tables: each changed group becomes its own row with SubGroupId,
                        // upper-cased GroupId and ItemId. The posted row receives the group's id,
                        // name and alias in columns named {Group}Id, {Group} and {Group}Alias
                        // where they exist.
                        if (strTableName.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow dr in dRows)
                            {
                                strColumnName = dr["ColumnName"].ToString();
                                if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                {
                                    DataRow dt = dtItem.NewRow();
                                    dt[strColumnName] = dr["NewValue"].ToString();
                                    dt["GroupId"] = dr["GroupId"].ToString().ToUpper();
                                    dt["ItemId"] = id;
                                    dtItem.Rows.Add(dt);
                                    strGetId = dr["GroupId"].ToString();
                                    if (PITableEachRow.Table.Columns.Contains(strGetId + "Id"))
                                    {
                                        PITableEachRow[strGetId + "Id"] = dr["NewValue"].ToString();
                                        if (dr["NewValue"].ToString() != "")
                                        {
                                            // The chosen subgroup's Name and Alias are looked up
                                            // once and reused for the sequence strings below.
                                            strSql = "Select Name,Alias from subgroupmaster where id='" + dr["NewValue"].ToString() + "'";
                                            ds = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                                            if (PITableEachRow.Table.Columns.Contains(strGetId))
                                            {
                                                PITableEachRow[strGetId] = ds.Tables[0].Rows[0]["Name"].ToString();
                                            }
                                            if (PITableEachRow.Table.Columns.Contains(strGetId + "Alias"))
                                            {
                                                PITableEachRow[strGetId + "Alias"] = ds.Tables[0].Rows[0]["Alias"].ToString();
                                            }
                                            // Item-size sequences come from SIZESEQUENCE. Example
                                            // with sequence 7 and LenValue 3:
                                            // REPLICATE('000007',3) gives '000007000007000007',
                                            // RIGHT of 3 gives '007', so the result is '{007}'
                                            // followed by the alias or name.
                                            if (strGetId.ToUpper() == "ITEMSIZE")
                                            {
                                                if (PITableEachRow.Table.Columns.Contains("SIZESEQUENCE"))
                                                {
                                                    strSql = "SELECT A.SEQUENCE FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + dr["NewValue"].ToString() + "'";
                                                    strcol = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                    PITableEachRow["SIZESEQUENCE"] = strcol;
                                                }
                                                if (PITableEachRow.Table.Columns.Contains(strGetId.ToUpper() + "ALIASSEQUENCE"))
                                                {
                                                    strSql = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + LenValue + ") + '}' + '" + SqlText(ds.Tables[0].Rows[0]["Alias"].ToString()) + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + dr["NewValue"].ToString() + "'";
                                                    strcol = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                    PITableEachRow[strGetId.ToUpper() + "ALIASSEQUENCE"] = strcol;
                                                }
                                                if (PITableEachRow.Table.Columns.Contains(strGetId.ToUpper() + "SEQUENCE"))
                                                {
                                                    strSql = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + LenValue + ") + '}' + '" + SqlText(ds.Tables[0].Rows[0]["Name"].ToString()) + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + dr["NewValue"].ToString() + "'";
                                                    strcol = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                    PITableEachRow[strGetId.ToUpper() + "SEQUENCE"] = strcol;
                                                }
                                            }
                                            else
                                            {
                                                // Other groups reuse the sequence string already
                                                // stored for the same group value in the posted
                                                // table; if none exists, one is built from the
                                                // display order, so order 12 with LenValue 3 gives
                                                // '{012}' followed by the text.
                                                if (PITableEachRow.Table.Columns.Contains(strGetId.ToUpper() + "ALIASSEQUENCE"))
                                                {
                                                    strSql = "SELECT  TOP 1 " + strGetId.ToUpper() + "ALIASSEQUENCE FROM " + strPostedTableName + " WHERE " + strGetId.ToUpper() + "ID = '" + dr["NewValue"].ToString() + "'";
                                                    strcol = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                    if (strcol == "")
                                                    {
                                                        strSql = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + intDisplayOrder + " AS VARCHAR),3)," + LenValue + ") + '}' + '" + SqlText(ds.Tables[0].Rows[0]["Alias"].ToString()) + "'";
                                                        strcol = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                    }
                                                    PITableEachRow[strGetId.ToUpper() + "ALIASSEQUENCE"] = strcol;
                                                }
                                                if (PITableEachRow.Table.Columns.Contains(strGetId.ToUpper() + "SEQUENCE"))
                                                {
                                                    strSql = "SELECT  TOP 1 " + strGetId.ToUpper() + "SEQUENCE FROM " + strPostedTableName + " WHERE " + strGetId.ToUpper() + "ID = '" + dr["NewValue"].ToString() + "'";
                                                    strcol = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                    if (strcol == "")
                                                    {
                                                        strSql = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + intDisplayOrder + " AS VARCHAR),3)," + LenValue + ") + '}' + '" + SqlText(ds.Tables[0].Rows[0]["Name"].ToString()) + "'";
                                                        strcol = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                    }
                                                    PITableEachRow[strGetId.ToUpper() + "SEQUENCE"] = strcol;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (strTableName.ToUpper().Contains("ITEMBPC"))
                        {
                            // Level rows: txtBPCase maps to LevelId 1 and the posted BPC column;
                            // other boxes take the level from the last character of the control id
                            // (txtBPC_Level3 gives '3') and fill posted BPC1, BPC2 and so on in
                            // the order their changed rows are met.
                            int BPCCount = 1;
                            foreach (DataRow dr in dRows)
                            {
                                strColumnName = dr["ColumnName"].ToString();
                                if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                {
                                    DataRow dt = dtItem.NewRow();
                                    dt[strColumnName] = dr["NewValue"].ToString();
                                    if (dr["ControlName"].ToString() == "txtBPCase")
                                    {
                                        dt["LevelId"] = "1";
                                        if (PITableEachRow.Table.Columns.Contains("BPC"))
                                        {
                                            PITableEachRow["BPC"] = dr["NewValue"].ToString();
                                        }
                                    }
                                    else
                                    {
                                        dt["LevelId"] = dr["ControlName"].ToString().Substring(dr["ControlName"].ToString().Length - 1);
                                        if (PITableEachRow.Table.Columns.Contains("BPC" + BPCCount.ToString()))
                                        {
                                            PITableEachRow["BPC" + BPCCount.ToString()] = dr["NewValue"].ToString();
                                        }
                                        BPCCount = BPCCount + 1;
                                    }
                                    dt["ItemId"] = id;
                                    dtItem.Rows.Add(dt);
                                }
                            }
                        }
                        else
                        {
                            // Master table: one row for the item. DisplayOrder is always set;
                            // Id/ItemId, Name, HierarchyID, Alias, ReportingUOMID and CompanyId
                            // are written whether or not they changed, other columns only when
                            // their old and new values differ.
                            DataRow dt = dtItem.NewRow();
                            if (strTableName.ToUpper().Trim() == "ITEMMASTER")
                            {
                                dt["DisplayOrder"] = Convert.ToString(intDisplayOrder);
                            }
                            foreach (DataRow dr in dRows)
                            {
                                strColumnName = dr["ColumnName"].ToString();
                                if ((strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "ID") || strColumnName.ToUpper() == "ITEMID")
                                {
                                    dt[strColumnName] = id;
                                    if (PITableEachRow.Table.Columns.Contains("ITEMID"))
                                    {
                                        PITableEachRow["ITEMID"] = id;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "NAME")
                                {
                                    pid = dr["NewValue"].ToString();
                                    dt[strColumnName] = pid;
                                    if (PITableEachRow.Table.Columns.Contains("Item"))
                                    {
                                        PITableEachRow["Item"] = pid;
                                    }
                                    if (PITableEachRow.Table.Columns.Contains("ITEMSEQUENCE"))
                                    {
                                        // ITEMSEQUENCE is '{nnn}' from the display order followed
                                        // by the item name, assembled by the database through
                                        // ReturnScaler.
                                        strSql = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + intDisplayOrder + " AS VARCHAR),3)," + LenValue + ") + '}' + '" + SqlText(pid.ToString()) + "'";
                                        strcol = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                        PITableEachRow["ITEMSEQUENCE"] = strcol;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "HIERARCHYID")
                                {
                                    pid = dr["NewValue"].ToString();
                                    dt[strColumnName] = pid;
                                    if (PITableEachRow.Table.Columns.Contains(strColumnName))
                                    {
                                        PITableEachRow[strColumnName] = pid;
                                    }
                                    if (pid != "")
                                    {

                                        // A hierarchy node is expanded through fnGetProductParent;
                                        // each ancestor's level name selects posted columns
                                        // {Level}Id, {Level} and {Level}Alias, filled from
                                        // usercode, username and shortname.
                                        strSql = "select usercode,username,shortname,levelname from (select usercode,username,shortname from fnGetProductParent('" + SqlText(pid.ToString()) + "')) as A,(select levelname,childid,ProductHierarchy.LevelId from ProductLevelSequence,ProductHierarchy where ProductLevelSequence.LevelId = ProductHierarchy.LevelId) as B where A.USERCODE = b.ChildId";
                                        DataSet dsH = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                                        for (int H = 0; H < dsH.Tables[0].Rows.Count; H++)
                                        {
                                            strGetId = dsH.Tables[0].Rows[H][3].ToString();
                                            if (PITableEachRow.Table.Columns.Contains(strGetId + "Id"))
                                            {
                                                PITableEachRow[strGetId + "Id"] = dsH.Tables[0].Rows[H][0].ToString();
                                            }
                                            if (PITableEachRow.Table.Columns.Contains(strGetId))
                                            {
                                                PITableEachRow[strGetId] = dsH.Tables[0].Rows[H][1].ToString();
                                            }
                                            if (PITableEachRow.Table.Columns.Contains(strGetId + "Alias"))
                                            {
                                                PITableEachRow[strGetId + "Alias"] = dsH.Tables[0].Rows[H][2].ToString();
                                            }
                                        }
                                        strGetId = "";
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "ALIAS")
                                {
                                    pid = dr["NewValue"].ToString();
                                    dt[strColumnName] = pid;
                                    if (PITableEachRow.Table.Columns.Contains("ItemAlias"))
                                    {
                                        PITableEachRow["ItemAlias"] = pid;
                                    }
                                    if (PITableEachRow.Table.Columns.Contains("ITEMALIASSEQUENCE"))
                                    {
                                        strSql = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + intDisplayOrder + " AS VARCHAR),3)," + LenValue + ") + '}' + '" + SqlText(pid.ToString()) + "'";
                                        strcol = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                        PITableEachRow["ITEMALIASSEQUENCE"] = strcol;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "REPORTINGUOMID")
                                {
                                    pid = dr["NewValue"].ToString();
                                    dt[strColumnName] = pid;
                                    if (PITableEachRow.Table.Columns.Contains(strColumnName))
                                    {
                                        PITableEachRow[strColumnName] = pid;
                                    }
                                    if (PITableEachRow.Table.Columns.Contains("REPORTINGUOM"))
                                    {
                                        // The unit's description and the company's name are looked
                                        // up to fill the posted REPORTINGUOM and COMPANY columns
                                        // when those exist.
                                        strSql = "select UOMDescription from uommaster where id='" + SqlText(pid) + "'";
                                        MID = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                        PITableEachRow["REPORTINGUOM"] = MID;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "COMPANYID")
                                {
                                    pid = dr["NewValue"].ToString();
                                    dt[strColumnName] = pid;
                                    if (PITableEachRow.Table.Columns.Contains(strColumnName))
                                    {
                                        PITableEachRow[strColumnName] = pid;
                                    }
                                    if (PITableEachRow.Table.Columns.Contains("COMPANY"))
                                    {
                                        strSql = "select Name from CompanyMaster where id='" + SqlText(pid) + "'";
                                        jid = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                        PITableEachRow["COMPANY"] = jid;
                                    }
                                }
                                else if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                {
                                    dt[strColumnName] = dr["NewValue"].ToString();
                                    if (PITableEachRow.Table.Columns.Contains(strColumnName))
                                    {
                                        PITableEachRow[strColumnName] = dr["NewValue"].ToString();
                                    }
                                }
                            }
                            dtItem.Rows.Add(dt);
                        }
                    }
                    dsItem.Tables.Add(dtItem);
                }
                // The single posted row is attached only after all tables are scanned; later code
                // reads it through Rows[0].
                PITableRow.Rows.Add(PITableEachRow);




                // When the change table carried no ITEMBPC rows, default level rows are made:
                // level 1 takes BottlePerCase from the ITEMMASTER row built above, and later
                // levels get 1, up to one less than the UOM row count. This relies on ITEMMASTER
                // being among dsItem's tables.
                DataSet dsBPC = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");
                if (!dsItem.Tables.Contains("ITEMBPC"))
                {
                    strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'ITEMBPC'";
                    DataSet dsTBPC = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                    DataTable dtTBPC = new DataTable();
                    dtTBPC.TableName = "ITEMBPC";
                    for (int q = 0; q < dsTBPC.Tables[0].Rows.Count; q++)
                    {
                        dtTBPC.Columns.Add(dsTBPC.Tables[0].Rows[q]["COLUMN_NAME"].ToString());
                    }
                    for (int u = 1; u < dsBPC.Tables[0].Rows.Count; u++)
                    {
                        DataRow var = dtTBPC.NewRow();
                        var["LevelId"] = u.ToString();
                        var["ItemId"] = id;
                        if (u == 1)
                        {
                            var["BPC"] = dsItem.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                            if (PITableRow.Columns.Contains("BPC"))
                            {
                                PITableRow.Rows[0]["BPC"] = dsItem.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                            }
                        }
                        else
                        {
                            var["BPC"] = "1";
                            if (PITableRow.Columns.Contains("BPC" + (u - 1).ToString()))
                            {
                                PITableRow.Rows[0]["BPC" + (u - 1).ToString()] = "1";
                            }
                        }
                        dtTBPC.Rows.Add(var);
                    }
                    dsItem.Tables.Add(dtTBPC);
                }
                // All item-table writes run in one transaction on a fresh connection at
                // ReadUncommitted; odcmd is bound to it and reused for every statement.
                oDBConnection.Open();
                odTrans = oDBConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                odcmd.Connection = oDBConnection;
                odcmd.Transaction = odTrans;
                cmdIntComp.Connection = oDBConnection;
                for (int k = 0; k < dsItem.Tables.Count; k++)
                {
                    for (int l = 0; l < dsItem.Tables[k].Rows.Count; l++)
                    {
                        // Per row, the INSERT column and value lists, the UPDATE SET list, the log
                        // text and the SQL are reset. strPosted and strSGVal keep growing across
                        // all rows as the posted table's column and value lists, and strLogValue1
                        // as its SET list.
                        strColumnValue = string.Empty;
                        strColumn = string.Empty;
                        strLogValue = string.Empty;
                        strVal = string.Empty;
                        strSql = string.Empty;
                        for (int m = 0; m < dsItem.Tables[k].Columns.Count; m++)
                        {
                            // Id and ItemId always take the resolved id; a posted column of the
                            // same name is added only once, guarded by the strPosted.Contains
                            // check.
                            if ((dsItem.Tables[k].TableName.ToUpper() == "ITEMMASTER" && dsItem.Tables[k].Columns[m].ColumnName.ToUpper() == "ID") || dsItem.Tables[k].Columns[m].ColumnName.ToUpper() == "ITEMID")
                            {
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue = strColumnValue + "'" + SqlText(id) + "',";
                                if (dsItem.Tables[k].Columns[m].ColumnName.ToUpper() != "ID" && PITableEachRow.Table.Columns.Contains(dsItem.Tables[k].Columns[m].ColumnName) && !strPosted.Contains(dsItem.Tables[k].Columns[m].ColumnName))
                                {
                                    strPosted = strPosted + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                    strSGVal = strSGVal + "'" + SqlText(id) + "',";
                                }
                            }
                            else if (dsItem.Tables[k].Columns[m].ColumnName.ToUpper() == "ALIAS")
                            {
                                pid = dsItem.Tables[k].Rows[l][m].ToString();
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue = strColumnValue + "'" + SqlText(pid) + "',";
                                strLogValue = strLogValue + dsItem.Tables[k].Columns[m].ColumnName + " : " + pid + ",";
                                strVal = strVal + dsItem.Tables[k].Columns[m].ColumnName + " = '" + SqlText(pid) + "',";
                                if (PITableEachRow.Table.Columns.Contains("Item" + dsItem.Tables[k].Columns[m].ColumnName) && !strPosted.Contains("Item" + dsItem.Tables[k].Columns[m].ColumnName))
                                {
                                    strPosted = strPosted + "Item" + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                    strSGVal = strSGVal + "'" + SqlText(pid) + "',";
                                    strLogValue1 = strLogValue1 + "Item" + dsItem.Tables[k].Columns[m].ColumnName + " = '" + SqlText(pid) + "',";
                                }
                            }
                            else if (dsItem.Tables[k].Columns[m].ColumnName.ToUpper() == "LASTEDITDATE")
                            {
                                // Timestamps use the database's getdate() rather than a literal
                                // value.
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue += "getdate(),";
                                strVal = strVal + dsItem.Tables[k].Columns[m].ColumnName + " = getdate(),";
                                if (PITableEachRow.Table.Columns.Contains(dsItem.Tables[k].Columns[m].ColumnName) && !strPosted.Contains(dsItem.Tables[k].Columns[m].ColumnName))
                                {
                                    strPosted = strPosted + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                    strSGVal += "getdate()" + ",";
                                    strLogValue1 = strLogValue1 + dsItem.Tables[k].Columns[m].ColumnName + " = getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsItem.Tables[k].Columns[m].ColumnName.ToUpper() == "EDITEDBY")
                            {
                                // Edits stamp EditedBy as 'sessionId|userId' in both the INSERT
                                // and SET lists; the posted table receives only the user id.
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue = strColumnValue + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                strVal = strVal + dsItem.Tables[k].Columns[m].ColumnName + " = '" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                if (PITableEachRow.Table.Columns.Contains(dsItem.Tables[k].Columns[m].ColumnName) && !strPosted.Contains(dsItem.Tables[k].Columns[m].ColumnName))
                                {
                                    strPosted = strPosted + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                    strSGVal = strSGVal + "'" + (string)Session["UserId"] + "',";
                                    strLogValue1 = strLogValue1 + dsItem.Tables[k].Columns[m].ColumnName + " = '" + (string)Session["UserId"] + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsItem.Tables[k].Columns[m].ColumnName.ToUpper() == "CREATEDBY")
                            {
                                // New items stamp CreatedBy and CreatedDate in the INSERT list
                                // only, since adds never produce an UPDATE.
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue = strColumnValue + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                if (PITableEachRow.Table.Columns.Contains(dsItem.Tables[k].Columns[m].ColumnName) && !strPosted.Contains(dsItem.Tables[k].Columns[m].ColumnName))
                                {
                                    strPosted = strPosted + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                    strSGVal = strSGVal + "'" + (string)Session["UserId"] + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsItem.Tables[k].Columns[m].ColumnName.ToUpper() == "CREATEDDATE")
                            {
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue += "getdate()" + ",";
                                if (PITableEachRow.Table.Columns.Contains(dsItem.Tables[k].Columns[m].ColumnName) && !strPosted.Contains(dsItem.Tables[k].Columns[m].ColumnName))
                                {
                                    strPosted = strPosted + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                    strSGVal = strSGVal + "getdate()" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsItem.Tables[k].Columns[m].ColumnName.ToUpper() == "DELETEDBY")
                            {
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue = strColumnValue + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                if (PITableEachRow.Table.Columns.Contains(dsItem.Tables[k].Columns[m].ColumnName) && !strPosted.Contains(dsItem.Tables[k].Columns[m].ColumnName))
                                {
                                    strPosted = strPosted + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                    strSGVal = strSGVal + "'" + (string)Session["UserId"] + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsItem.Tables[k].Columns[m].ColumnName.ToUpper() == "DELETEDDATE")
                            {
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue += "getdate()" + ",";
                                if (PITableEachRow.Table.Columns.Contains(dsItem.Tables[k].Columns[m].ColumnName) && !strPosted.Contains(dsItem.Tables[k].Columns[m].ColumnName))
                                {
                                    strPosted = strPosted + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                    strSGVal = strSGVal + "getdate()" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsItem.Tables[k].Columns[m].ColumnName.ToUpper() == "DELETEFLAG")
                            {
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue += "'1'" + ",";
                                if (PITableEachRow.Table.Columns.Contains(dsItem.Tables[k].Columns[m].ColumnName) && !strPosted.Contains(dsItem.Tables[k].Columns[m].ColumnName))
                                {
                                    strPosted = strPosted + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                    strSGVal = strSGVal + "'1'" + ",";
                                }
                            }
                            else if (dsItem.Tables[k].TableName.ToUpper() == "ITEMBPC")
                            {
                                // Level rows include every column, blank or not, so each level row
                                // always has complete INSERT and SET lists.
                                strSql = string.Empty;
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue = strColumnValue + "'" + SqlText(dsItem.Tables[k].Rows[l][m].ToString()) + "',";
                                strLogValue = strLogValue + dsItem.Tables[k].Columns[m].ColumnName + " : " + dsItem.Tables[k].Rows[l][m].ToString() + ",";
                                strVal = strVal + dsItem.Tables[k].Columns[m].ColumnName + " = '" + SqlText(dsItem.Tables[k].Rows[l][m].ToString()) + "',";
                            }
                            else if (dsItem.Tables[k].Rows[l][m].ToString() != "")
                            {
                                // Other columns are written only when their value is non-empty.
                                pid = dsItem.Tables[k].Rows[l][m].ToString();
                                strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValue = strColumnValue + "'" + SqlText(pid) + "',";
                                strLogValue = strLogValue + dsItem.Tables[k].Columns[m].ColumnName + " : " + pid + ",";
                                strVal = strVal + dsItem.Tables[k].Columns[m].ColumnName + " = '" + SqlText(pid) + "',";
                            }
                            else
                            {
                                //Checking for those columns for which we need to update irrespective of whether the value is blank or not
                                strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                // Blank values are written only for columns named in the
                                // MasterColumnWithBlankValue setting. The list is upper-cased and
                                // wrapped in commas so only whole names match: 'mrp,ptr' becomes
                                // ',MRP,PTR,', which matches ',MRP,' but not ',MR,'. Such blanks
                                // go only into the INSERT lists, not the SET list.
                                string strBlankColumns = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                strBlankColumns = strBlankColumns.ToUpper();
                                if (!strBlankColumns.StartsWith(","))
                                {
                                    strBlankColumns = "," + strBlankColumns;
                                }
                                if (!strBlankColumns.EndsWith(","))
                                {
                                    strBlankColumns = strBlankColumns + ",";
                                }
                                if (strBlankColumns.Contains("," + dsItem.Tables[k].Columns[m].ColumnName.ToUpper() + ","))
                                {
                                    pid = dsItem.Tables[k].Rows[l][m].ToString();
                                    strColumn = strColumn + dsItem.Tables[k].Columns[m].ColumnName + ",";
                                    strColumnValue = strColumnValue + "'" + pid + "',";
                                    strLogValue = strLogValue + dsItem.Tables[k].Columns[m].ColumnName + " : " + pid + ",";
                                }
                            }
                        }
                        // Each list ends with a comma, so its last character is dropped.
                        if (strColumn.Length > 0)
                        {
                            strColumn = strColumn.Substring(0, strColumn.Length - 1);
                        }
                        if (strColumnValue.Length > 0)
                        {
                            strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                        }
                        if (strVal.Length > 0)
                        {
                            strVal = strVal.Substring(0, strVal.Length - 1);
                        }
                        if (strLogValue.Length > 0)
                        {
                            strLogValue = strLogValue.Substring(0, strLogValue.Length - 1);
                        }
                        strSql = string.Empty;
                        // Edit mode: detail and level rows are inserted when the transaction finds
                        // no row for that group or level, and updated with a matching where clause
                        // otherwise; ITEMMASTER is updated by Id. Add mode inserts every row.
                        if (Request.QueryString["Id"] != "")
                        {
                            if (dsItem.Tables[k].TableName.ToUpper().Contains("DETAILS") || dsItem.Tables[k].TableName.ToUpper() == "ITEMBPC")
                            {
                                strReturnValue = "";
                                if (dsItem.Tables[k].TableName.ToUpper().Contains("DETAILS"))
                                {
                                    strSql = "select count(*) from " + dsItem.Tables[k].TableName + " where Itemid ='" + SqlText(Request.QueryString["Id"].ToString()) + "' and groupid = '" + dsItem.Tables[k].Rows[l]["GroupId"].ToString() + "'";
                                    odcmd.CommandText = strSql;
                                    // A CommandTimeout of 0 removes the time limit for the
                                    // statement.
                                    odcmd.CommandTimeout = 0;
                                    object val = odcmd.ExecuteScalar();
                                    if (val != null && val != DBNull.Value)
                                    {
                                        strReturnValue = val.ToString();
                                    }
                                }
                                else if (dsItem.Tables[k].TableName.ToUpper().Contains("ITEMBPC"))
                                {
                                    strSql = "select count(*) from " + dsItem.Tables[k].TableName + " where Itemid ='" + SqlText(Request.QueryString["Id"].ToString()) + "' and LevelId = '" + dsItem.Tables[k].Rows[l]["LevelId"].ToString() + "'";
                                    odcmd.CommandText = strSql;
                                    odcmd.CommandTimeout = 0;
                                    object val = odcmd.ExecuteScalar();
                                    if (val != null && val != DBNull.Value)
                                    {
                                        strReturnValue = val.ToString();
                                    }
                                }
                                strSql = string.Empty;
                                if (strReturnValue == "0")
                                {
                                    if (strColumnValue != "")
                                    {
                                        strSql = "Insert into " + dsItem.Tables[k].TableName + " (" + strColumn + ") Values(" + strColumnValue + ") ";
                                    }
                                }
                                else
                                {
                                    if (strVal != "")
                                    {
                                        if (dsItem.Tables[k].TableName.ToUpper() == "ITEMBPC")
                                        {
                                            strSql = "Update " + dsItem.Tables[k].TableName + " set " + strVal + " where ItemId='" + SqlText(Request.QueryString["Id"].ToString()) + "' and levelid = '" + dsItem.Tables[k].Rows[l]["LevelId"].ToString() + "'";
                                        }
                                        else
                                        {
                                            strSql = "Update " + dsItem.Tables[k].TableName + " set " + strVal + " where ItemId='" + SqlText(Request.QueryString["Id"].ToString()) + "' and groupid = '" + dsItem.Tables[k].Rows[l]["GroupId"].ToString() + "'";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (strVal != "")
                                {
                                    strSql = "Update " + dsItem.Tables[k].TableName + " set " + strVal + " where Id='" + SqlText(Request.QueryString["Id"].ToString()) + "'";
                                }
                            }
                        }
                        else
                        {
                            if (strColumnValue != "")
                            {
                                strSql = "Insert into " + dsItem.Tables[k].TableName + " (" + strColumn + ") Values(" + strColumnValue + ") ";
                            }
                        }
                        if (strSql != "")
                        {
                            odcmd.CommandText = strSql;
                            odcmd.CommandTimeout = 0;
                            odcmd.ExecuteNonQuery();
                            // Each executed statement with loggable values adds an auditlog row
                            // inside the same transaction, so a rollback removes it together with
                            // the data.
                            if (strLogValue != "")
                            {
                                strLogValue = "Insert " + dsItem.Tables[k].TableName + " through ItemDetails page with values," + strLogValue;
                                strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + SqlText(strLogValue) + "',convert(varchar,getdate(),120))";
                                odcmd.CommandText = strSql;
                                odcmd.ExecuteNonQuery();
                            }
                            strSql = string.Empty;
                        }
                    }
                }
                // The MDM link is kept only when the integration table exists and an MDMID came
                // with the request; it is inserted or updated by ItemId with positional
                // parameters, cleared after each use because odcmd is shared.
                strSql = "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES  WHERE TABLE_NAME = 'SelsalixItemMDMIntegration'";
                strReturnValue = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                if (Convert.ToInt32(strReturnValue) > 0 && !string.IsNullOrEmpty(MDMID))
                {
                    strSql = "select count(*) from SelsalixItemMDMIntegration where ItemId = ? ";
                    odcmd.CommandText = strSql;
                    odcmd.CommandTimeout = 0;
                    odcmd.Parameters.AddWithValue("@ItemId", id);
                    object val = odcmd.ExecuteScalar();
                    odcmd.Parameters.Clear();
                    if (val != null && val != DBNull.Value)
                    {
                        strReturnValue = val.ToString();
                    }
                    strSql = string.Empty;
                    if (strReturnValue == "0")
                    {
                        strSql = "Insert into SelsalixItemMDMIntegration(ItemId,MDMId) values (?,?)";
                        odcmd.Parameters.AddWithValue("@ItemId", id);
                        odcmd.Parameters.AddWithValue("@MDMID", MDMID);
                    }
                    else
                    {
                        // Parameters are added in the order of the ? marks: MDMID first, then
                        // ItemId.
                        strSql = "Update SelsalixItemMDMIntegration set MDMID = ? where ItemId = ?";
                        odcmd.Parameters.AddWithValue("@MDMID", MDMID);
                        odcmd.Parameters.AddWithValue("@ItemId", id);
                    }
                    if (strSql != "")
                    {
                        odcmd.CommandText = strSql;
                        odcmd.CommandTimeout = 0;
                        odcmd.ExecuteNonQuery();
                    }
                    odcmd.Parameters.Clear();
                }
                // After an edit, the procedure receives id, old and new volume, and old and new
                // BPC (old values from Session, new from the trimmed boxes); only a first cell of
                // '1' commits, anything else rolls back and fails the save. Adds commit directly.
                if (Request.QueryString["Id"] != "")
                {
                    string OldBPC = Convert.ToString(Session["OldBPC"]);
                    string OldVolume = Convert.ToString(Session["OldVolume"]);
                    strSql = "exec prUpdateTransactionForItemBPCAndVolumnChange '" + SqlText(id) + "','" + SqlText(OldVolume) + "','" + SqlText(VolumeEditVal) + "','" + SqlText(OldBPC) + "','" + SqlText(BottlePerCaseEditVal) + "'";
                    DataSet ds1 = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                    if (ds1.Tables[0].Rows[0][0].ToString() == "1")
                    {
                        odTrans.Commit();
                    }
                    else
                    {
                        if (odTrans != null)
                        {
                            odTrans.Rollback();
                        }
                        blnResult = false;
                        ERRLABEL.Text = "Error while updating data,please contact admin.";
                    }
                }
                else
                {
                    odTrans.Commit();
                }
                if (oDBConnection.State == ConnectionState.Open)
                {
                    oDBConnection.Close();
                }
                // The audit entry is written after the connection closes, from the change table
                // with NewValue filled.
                SelsalixAuditLogEntry(dtMasterInfo, id, string.Empty);
                strSql = string.Empty;
                // Posted columns not yet listed take their PITableRow values: non-empty ones
                // always, blank ones only when named in the MasterColumnWithBlankValue setting.
                // The ',' suffix in the Contains check keeps 'BPC' from matching 'BPC1,'.
                for (int k = 0; k < PITableRow.Columns.Count; k++)
                {
                    if (!strPosted.Contains(PITableRow.Columns[k].ColumnName + ","))
                    {
                        if (PITableRow.Rows[0][k].ToString() != "")
                        {
                            strPosted = strPosted + PITableRow.Columns[k].ColumnName + ",";
                            strSGVal = strSGVal + "'" + SqlText(PITableRow.Rows[0][k].ToString()) + "',";
                            strLogValue1 = strLogValue1 + PITableRow.Columns[k].ColumnName + " = '" + SqlText(PITableRow.Rows[0][k].ToString()) + "',";
                        }
                        else
                        {
                            strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            strDataVal = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                            strDataVal = strDataVal.ToUpper();
                            if (!strDataVal.StartsWith(","))
                            {
                                strDataVal = "," + strDataVal;
                            }
                            if (!strDataVal.EndsWith(","))
                            {
                                strDataVal = strDataVal + ",";
                            }
                            if (strDataVal.Contains("," + PITableRow.Columns[k].ColumnName.ToUpper() + ","))
                            {
                                strPosted = strPosted + PITableRow.Columns[k].ColumnName + ",";
                                strSGVal = strSGVal + "'" + SqlText(PITableRow.Rows[0][k].ToString()) + "',";
                            }
                        }
                    }
                }
                if (strPosted.Length > 0)
                {
                    strPosted = strPosted.Substring(0, strPosted.Length - 1);
                }
                if (strSGVal.Length > 0)
                {
                    strSGVal = strSGVal.Substring(0, strSGVal.Length - 1);
                }
                if (strLogValue1.Length > 0)
                {
                    strLogValue1 = strLogValue1.Substring(0, strLogValue1.Length - 1);
                }
                // Edit updates the posted row by ItemId: in strPostedTableName when the company
                // type is unchanged, otherwise in strDelValue, where the row sits until the move
                // below. Add inserts a new posted row.
                if (Request.QueryString["Id"] != "")
                {
                    if (strLogValue1 != "")
                    {
                        if (!ConvertPITableData)
                        {
                            strSql = "Update " + strPostedTableName + " set " + strLogValue1 + " where ItemId='" + SqlText(Request.QueryString["Id"].ToString()) + "'";
                        }
                        else
                        {
                            strSql = "Update " + strDelValue + " set " + strLogValue1 + " where ItemId='" + SqlText(Request.QueryString["Id"].ToString()) + "'";
                        }
                    }
                }
                else
                {
                    if (strPosted != "")
                    {
                        strSql = "Insert into " + strPostedTableName + " (" + strPosted + ") Values(" + strSGVal + ") ";
                    }
                }
                // Skipped when the transaction was rolled back and blnResult is already false.
                if (strSql != "" && blnResult)
                {
                    blnResult = GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                    if (blnResult == false)
                    {
                        exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master.");
                        ERRLABEL.Text = "Error while updating posted data,please contact admin.";
                    }
                    else
                    {
                        //Posted Master Inserting or Updating
                        if (Int32.Parse(PItemKeys) == 0)
                        {
                            // If PItem had no row for this item before the save, one is copied
                            // from PItemMaster using every column except Id, read in ordinal order
                            // through FOR XML PATH as 'A,B,C,' with the trailing comma cut.
                            // Otherwise the posted statement is replayed against the PItem tables.
                            strSql = "SELECT SUBSTRING((SELECT COLUMN_NAME + ',' FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'pitemmaster' and COLUMN_NAME <> 'Id' ORDER BY ORDINAL_POSITION FOR XML PATH('')),0,200000)";
                            string MasterColumns = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                            strSql = "Insert into PItem select " + MasterColumns.Substring(0, MasterColumns.Length - 1) + " from PItemMaster where ItemId='" + SqlText(id) + "'";
                            blnResult = GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                        }
                        else
                        {
                            // The first Replace already turns PItemMasterCompetition into
                            // PItemCompetition, because that name begins with PItemMaster; the
                            // second Replace then finds nothing to change.
                            strSql = strSql.Replace("PItemMaster", "PItem");
                            strSql = strSql.Replace("PItemMasterCompetition", "PItemCompetition");
                            blnResult = GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                        }
                        // On a competitor-type switch the row is copied from strDelValue into the
                        // new posted table using PItemMaster's column list, removed from the old
                        // table, and for edits prPostTransactions is run for the item.
                        if (ConvertPITableData)
                        {
                            strSql = "SELECT SUBSTRING((SELECT COLUMN_NAME + ',' FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'PItemMaster' and COLUMN_NAME <> 'Id' ORDER BY ORDINAL_POSITION FOR XML PATH('')),0,200000)";
                            string MasterColumns = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                            MasterColumns = MasterColumns.Substring(0, MasterColumns.Length - 1);

                            strSql = "insert into " + strPostedTableName + " select " + MasterColumns + " FROM " + strDelValue + " WHERE ItemId='" + SqlText(id) + "'";
                            GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

                            strSql = "DELETE FROM " + strDelValue + " WHERE ItemId='" + SqlText(id) + "'";
                            GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

                            if (Request.QueryString["Id"] != "")
                            {
                                strSql = "exec prPostTransactions '" + SqlText(id) + "'";
                                blnResult = GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                if (blnResult == false)
                                {
                                    exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master.Query:" + strSql);
                                    ERRLABEL.Text = "Error while updating posted data,please contact admin.";
                                }
                            }

                        }
                    }

                }
            }
            else
            {
                ERRLABEL.Text = "Error while updating data,please contact admin.";
            }
        }
        catch (Exception Ex)
        {
            // Both the exception and the last SQL text are logged, and the transaction is rolled
            // back if one was started.
            exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function", Ex.ToString());
            exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function", strSql);
            blnResult = false;
            if (odTrans != null)
            {
                odTrans.Rollback();
            }
            ERRLABEL.Text = "Error while updating data,please contact admin.";
        }

        return blnResult;
    }
    /// <summary>
    /// Same month-table logic as the one-argument writer, but it also stores the master id,
    /// operation type and before and after values, all quote-doubled; the change-summary builders
    /// call it.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string sSqlQuery = string.Empty;
        try
        {

            string yearmonth = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            //Check for SelsalixAuditLog Table for Current Date Month
            string IsTableAvailable = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearmonth + "'");
            if (IsTableAvailable == "0")
            {
                sSqlQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sSqlQuery);
            }
            sSqlQuery = "insert into SelsalixAuditLog_" + yearmonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + (string)Session["UserId"] + "','" + SqlText(MasterId) + "',getdate(),'"
                + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','" + SqlText(OperationType) + "','" + SqlText(OldValue) + "','" + SqlText(NewValue) + "','" + (string)Session["IPAddress"] + "','" + Session.SessionID + "')";
            GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sSqlQuery);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Builds one before string and one after string from change rows whose trimmed old and new
    /// values differ, keyed by GroupId when set or ColumnName otherwise. Example: Name changed from
    /// A to B on edit gives 'ItemDetails_U_[Name:A]' and 'ItemDetails_U_[Name:B]'. Add builds only
    /// the after string with _I_, and a non-empty operation type on edit only the before string
    /// with _D_.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        try
        {
            strOldValue = "";
            strNewValue = "";
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {

                    strOperationType = "Update";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue = strOldValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue = strNewValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "ItemDetails_U_[" + strOldValue;
                    }
                    if (!string.IsNullOrEmpty(strNewValue))
                    {
                        strNewValue = "ItemDetails_U_[" + strNewValue;
                    }
                }
                else
                {
                    strNewValue = "";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue = strOldValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "ItemDetails_D_[" + strOldValue;
                    }
                }
            }
            else
            {
                strOperationType = "Insert";
                strOldValue = "";
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValue = strNewValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = "ItemDetails_I_[" + strNewValue;
                }
            }
            // The trailing ';' is dropped and ']' closes the bracket.
            if (strOldValue.Length > 0)
            {
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                strOldValue = strOldValue + "]";
            }

            if (strNewValue.Length > 0)
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewValue = strNewValue + "]";
            }
            if (!string.IsNullOrEmpty(strOldValue) || !string.IsNullOrEmpty(strNewValue))
            {
                WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, LogEntry function", Ex.ToString());
        }
    }
    /// <summary>
    /// Like LogEntry but sectioned per table: rows are sorted by TableName, and each table's
    /// changed entries form 'TABLE_X_[key:value;...]', joined with '&lt;&gt;'. An empty operation
    /// type on edit logs old and new values as an update, any other type on edit (the delete
    /// handler passes 'Delete') logs only old values, and add logs only new values.
    /// </summary>
    private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        try
        {
            DataView dv = MasterData.DefaultView;
            dv.Sort = "TableName asc";
            DataTable sortedDT = dv.ToTable();
            string logOld = "";
            string logNew = "";
            string prevTableName = "";
            string eachTableName = "";
            strOldValue = "";
            strNewValue = "";
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {

                    strOperationType = "Update";
                    for (int i = 0; i < sortedDT.Rows.Count; i++)
                    {
                        eachTableName = sortedDT.Rows[i]["TableName"].ToString().Trim();
                        // A change of table name flushes the previous table's buffer into the log
                        // string; the comparison ignores case.
                        if (!string.IsNullOrEmpty(prevTableName) && prevTableName.Trim().ToUpper() != eachTableName.Trim().ToUpper())
                        {
                            if (strOldValue.Length > 0)
                            {
                                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                                logOld = logOld + prevTableName + "_U_[" + strOldValue + "]<>";
                                strOldValue = "";
                            }
                            if (strNewValue.Length > 0)
                            {
                                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                                logNew = logNew + prevTableName + "_U_[" + strNewValue + "]<>";
                                strNewValue = "";
                            }
                        }
                        if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue = strOldValue + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue = strNewValue + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue = strOldValue + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue = strNewValue + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        prevTableName = eachTableName;
                    }

                    if (strOldValue.Length > 0)
                    {
                        strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                        logOld = logOld + prevTableName + "_I_[" + strOldValue + "]";
                    }
                    else
                    {
                        logOld = logOld.Substring(0, logOld.Length - 2);
                    }
                    if (strNewValue.Length > 0)
                    {
                        strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                        logNew = logNew + prevTableName + "_I_[" + strNewValue + "]";
                    }
                    else
                    {
                        logNew = logNew.Substring(0, logNew.Length - 2);
                    }
                }

                else
                {
                    strNewValue = "";
                    // Delete mode: NewValue is not filled on this path, so each loaded field with
                    // a value differs from its new value and is listed. Every table gets a
                    // section, even an empty one.
                    for (int i = 0; i < sortedDT.Rows.Count; i++)
                    {
                        eachTableName = sortedDT.Rows[i]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(prevTableName) && prevTableName.Trim().ToUpper() != eachTableName.Trim().ToUpper())
                        {
                            if (strOldValue.Length > 0)
                            {
                                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                            }
                            logOld = logOld + prevTableName + "_D_[" + strOldValue + "]<>";
                            strOldValue = "";
                        }
                        if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue = strOldValue + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue = strOldValue + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                        prevTableName = eachTableName;
                    }
                    if (strOldValue.Length > 0)
                    {
                        strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                    }
                    logOld = logOld + prevTableName + "_D_[" + strOldValue + "]";
                }
            }
            else
            {
                strOperationType = "Insert";
                strOldValue = "";
                // Insert example: a new item with BPC 12, brand 5 and name X gives
                // 'ITEMBPC_I_[BPC:12]<>ITEMDETAILS_I_[BRAND:5]<>ITEMMASTER_I_[Name:X]' when other
                // fields are left out, since the ascending sort puts ITEMBPC first.
                for (int i = 0; i < sortedDT.Rows.Count; i++)
                {
                    eachTableName = sortedDT.Rows[i]["TableName"].ToString().Trim();
                    if (!string.IsNullOrEmpty(prevTableName) && prevTableName.Trim().ToUpper() != eachTableName.Trim().ToUpper())
                    {
                        if (strNewValue.Length > 0)
                        {
                            strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                        }
                        logNew = logNew + prevTableName + "_I_[" + strNewValue + "]<>";
                        strNewValue = "";
                    }
                    if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValue = strNewValue + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strNewValue = strNewValue + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                    prevTableName = eachTableName;
                }
                if (strNewValue.Length > 0)
                {
                    strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                }
                logNew = logNew + prevTableName + "_I_[" + strNewValue + "]";
            }
            // Nothing is written when both strings are empty.
            if (!string.IsNullOrEmpty(logOld) || !string.IsNullOrEmpty(logNew))
            {
                WriteToSelsalixAuditLog("", MasterId, logOld, logNew, strOperationType);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, SelsalixAuditLogEntry function", Ex.ToString());
        }
    }
}
