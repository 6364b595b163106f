/*
 * Adds, edits and deletes one item master record in a popup page. On the first request Page_Load
 * binds the lookup lists, builds conversion-level boxes from the UOM rows, loads an existing item
 * and stores each tracked field's old value in dtMasterInfo, which is kept in ViewState. Saving
 * checks alias and ERP code uniqueness; UpdateMaster then reads the new values from the named
 * controls, writes ITEMMASTER, ITEMDETAILS and ITEMBPC rows in one ODBC transaction, and copies
 * the item into posted tables chosen by the company's competitor flag. Delete runs its own
 * transaction. Each path writes audit entries, and a per-login XML file enables the buttons.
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
using System.Data.SqlClient;
using System.Xml;
using System.Collections.Generic;

public partial class ItemDetails : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper that most reads and writes on this page go through: label captions, scalar
    /// queries, data-set fills, dropdown binding and id generation. Every call passes a connection
    /// string rather than the page's open connection.
    /// </summary>
    GenClass GetId = new GenClass();
    ItemClass ItemDtls = new ItemClass();
    /// <summary>
    /// Numeric id from GetNextID on an add; only used to build mID in btnUpdate_Click.
    /// </summary>
    private int no;
    /// <summary>
    /// Item id used in the after-values text of btnUpdate_Click. On an edit it is the query-string
    /// Id; on an add it is the FillZero result of the next id.
    /// </summary>
    string mID;
    /// <summary>
    /// Login id taken from Session. It names the role-access XML file read at the end of Page_Load,
    /// so it must be set in Session before this page is requested.
    /// </summary>
    string strLoginId;
    /// <summary>
    /// Scratch SQL text shared by Page_Load, btnUpdate_Click and UpdateMaster. UpdateMaster's catch
    /// logs whatever it holds, which is the last statement built before the failure.
    /// </summary>
    string strSqlQuery;
    /// <summary>
    /// ODBC connection string from the connectionstring app setting. Page_Load sets it on every
    /// request, and Page_Load runs before the button handlers, so AutoFillForm and the
    /// AssignToDropDown calls can rely on it.
    /// </summary>
    string strConn;
    /// <summary>
    /// SqlClient connection string, used only by btnDelete_Click for its dependency check and its
    /// competitor lookup.
    /// </summary>
    string strSqlConn;
    /// <summary>
    /// Product hierarchy id of the item. It becomes the NewValue of the HierarchyID row in
    /// dtMasterInfo, and UpdateMaster expands that row into hierarchy level columns of the posted
    /// row.
    /// </summary>
    string strHierarchyId = "";
    /// <summary>
    /// Page-level ODBC connection, opened in Page_Load and closed in its finally. UpdateMaster and
    /// btnDelete_Click open their own local connections instead.
    /// </summary>
    OdbcConnection con;
    /// <summary>
    /// Flags read from the stored record in Page_Load. btnUpdate_Click recomputes them from the
    /// check boxes, and there they feed the after-values text.
    /// </summary>
    bool IsActive;
    bool IsRelevance;
    bool IsDashboard;
    /// <summary>
    /// Command reused for the settings and distributor lookups on con in Page_Load.
    /// </summary>
    OdbcCommand cmd1;
    /// <summary>
    /// Log writer. Every catch on this page sends the exception text here and then carries on.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Writer for the text audit log. Every call passes the connection string, the session id, the
    /// user id, a message and a timestamp formatted as MM/dd/yyyy HH:mm:ss.
    /// </summary>
    AreaTree auditTrail = new AreaTree();
    /// <summary>
    /// Before-values text, built on the first load. It reaches later postbacks through Session,
    /// because each request gets a new page object and this field starts empty again.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Id from the MDMID query parameter. When it is present, the first load prefills the form from
    /// the MDM item row, and UpdateMaster stores the id against the saved item.
    /// </summary>
    string MDMID = string.Empty;

    /// <summary>
    /// Change-tracking table with one row per tracked field and the columns TableName, ColumnName,
    /// GroupId, ControlName, OldValue and NewValue. Page_Load fills OldValue on the first request
    /// and stores the table in ViewState. UpdateMaster reloads it, fills NewValue from the named
    /// controls and uses the differences to decide which columns to write and log. The delete
    /// handler reuses it for its audit entry.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// PageLoad Event Handler
    /// Description : This function fires the functions
    /// fillCombo and AutoFillForm when the page is loaded
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Page_Load(object sender, EventArgs e)
    {
        // Breadcrumbs in Session naming the method and the step. Later steps overwrite
        // ErrorPosition, so the last value shows how far the request got.
        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before creating connectionstring";
        // Read outside the try, so the MDMID is set for UpdateMaster on a postback even when the
        // database part below fails.
        if (!string.IsNullOrEmpty(Request.QueryString["MDMID"]))
        {
            MDMID = Convert.ToString(Request.QueryString["MDMID"]);
        }
        try
        {
            // The schema is added on every request because the field is created fresh each time.
            // The order of these six columns is the order of every object array added below, so a
            // new column must be appended to all of them.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            // Captions come from label settings keyed by group. fillCombo later cuts the last two
            // characters off several of these captions to build its placeholders, so each of those
            // captions must be at least two characters long.
            lblBrand.Text = GetId.getLabelName("BRAND");
            lblFlavour.Text = GetId.getLabelName("FLAVOUR");
            lblItemClass.Text = GetId.getLabelName("ITEMCLASS");
            lblItemGroup.Text = GetId.getLabelName("ITEMGROUP");
            lblItemSize.Text = GetId.getLabelName("ITEMSIZE");
            lblItemType.Text = GetId.getLabelName("ITEMTYPE");
            lblItemSubGroup.Text = GetId.getLabelName("ITEMSUBGROUP");
            lblBotPCase.Text = GetId.getLabelName("BPC");
            lblMRP.Text = GetId.getLabelName("MRP").ToString().ToUpper();
            Label7.Text = GetId.getLabelName("NETRATE").ToString();
            Label5.Text = GetId.getLabelName("RATE").ToString().ToUpper();
            lblReportingUOM.Text = GetId.getLabelName("UOM");

            // The connection is opened here and closed in the finally below, whatever path the
            // load takes.
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(strConn);
            con.Open();
            // When an id is given, the hierarchy comes from the stored item; otherwise it is taken
            // from the HierarchyId query parameter.
            if (Request.QueryString["id"] != "")
            {
                strSqlQuery = "select HierarchyID from itemmaster where id='" + SqlSafe(Request.QueryString["id"]) + "'";
                strHierarchyId = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                // A whitespace-only result is normalised to an empty string, so later empty checks
                // treat it as no hierarchy.
                if (strHierarchyId.Trim() == "")
                {
                    strHierarchyId = "";
                }
            }
            else if (Request.QueryString["HierarchyId"] != null || Request.QueryString["HierarchyId"] != "")
            {
                strHierarchyId = Request.QueryString["HierarchyId"];
            }
            else
            {
                strHierarchyId = "";
            }
            strLoginId = (string)Session["LoginId"];

            // First request: bind the lists, build the conversion boxes, then load the record or
            // prepare an empty one, and save the tracking table. Postbacks only rebuild what
            // ViewState cannot restore.
            if (!Page.IsPostBack)
            {
                txtName.Focus();
                // The lists are bound before the record is read, because setting SelectedValue
                // below needs the item's values to be in each list already.
                fillCombo();
                // UOM rows without a formula, ordered by id, define the conversion levels: row 1
                // captions txtBPCase, and rows 2 onward each get a dynamic text box. The set is
                // kept in Session so that postbacks rebuild the same boxes and btnUpdate_Click
                // loops over the same levels.
                string strQry = "select * from UOMMaster where formula is null order by id";
                DataSet dsUOMMaster = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);
                Session["dsUOMMaster"] = dsUOMMaster;
                // The dynamic boxes must exist before the ITEMBPC values below are placed into
                // them with FindControl.
                CreateDynamicBPC(dsUOMMaster);
                

                if (Request.QueryString["id"] != "")
                {
                    // Reads the stored item. An inactive item's name comes back with a ' (CLOSED)'
                    // suffix, and that suffixed text is what lands in txtName and in the Name
                    // row's OldValue.
                    OdbcDataReader dr = new OdbcCommand
                    {
                        Connection = con,
                        CommandText = "SELECT Id, CASE WHEN isActive = 1 then ITEMMASTER.Name when isActive = 0 then ITEMMASTER.Name + ' (CLOSED)' end as NAME, Volume, BottlePerCase, Alias,ExportCode,SchemeBPC,RateApplicability,IsActive,ErpCode,TSMRelevance,ReportingQuantity,StockNorm,MRP,PTS,PTR,Rate,WeightInGrams,ReorderLevel,IsDashboard,ReportingUOMID,NetRate,CompanyId FROM ITEMMASTER Where id='" + SqlSafe(Request.QueryString["id"]) + "'"
                    }.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";

                    if (dr.Read())
                    {
                        if (dr["Name"] != DBNull.Value)
                        {
                            txtName.Text = dr["Name"].ToString();
                        }
                        // Each field records its OldValue from the control after loading. A
                        // database null is therefore recorded as an empty string, and an unchanged
                        // empty box later compares equal to it.
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "Name","","txtName",txtName.Text,"" });
                        // The old volume and bottles-per-case are kept in Session because
                        // UpdateMaster, on a later request, passes them with the new values to the
                        // BPC and volume change procedure.
                        Session["OldVolume"] = "";
                        Session["OldBPC"] = "";
                        if (dr["Volume"] != DBNull.Value)
                        {
                            txtVolume.Text = dr["Volume"].ToString();
                            Session["OldVolume"] = txtVolume.Text;
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "Volume","","txtVolume",txtVolume.Text,"" });
                        if (dr["BottlePerCase"] != DBNull.Value)
                        {
                            txtBPCase.Text = dr["BottlePerCase"].ToString();
                            Session["OldBPC"] = txtBPCase.Text;
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "BottlePerCase","","txtBPCase",txtBPCase.Text,"" });
                        if (dr["Alias"] != DBNull.Value)
                        {
                            txtAlias.Text = dr["Alias"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "Alias","","txtAlias",txtAlias.Text,"" });
                        if (dr["ExportCode"] != DBNull.Value)
                        {
                            txtBarcode.Text = dr["ExportCode"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "ExportCode", "", "txtBarcode",txtBarcode.Text, "" });
                        if (dr["SchemeBPC"] != DBNull.Value)
                        {
                            txtshcemeBPC.Text = dr["SchemeBPC"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "SchemeBPC", "", "txtshcemeBPC",txtshcemeBPC.Text, "" });
                        if (dr["ReportingQuantity"] != DBNull.Value)
                        {
                            txtReportingQuantity.Text = dr["ReportingQuantity"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "ReportingQuantity", "", "txtReportingQuantity",txtReportingQuantity.Text, "" });

                        if (dr["ErpCode"] != DBNull.Value)
                        {
                            txtErpCode.Text = dr["ErpCode"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "ErpCode", "", "txtErpCode", txtErpCode.Text, "" });

                        // RateApplicability false selects the unit radio and true selects the gram
                        // radio, and the row names whichever radio was set. A null value adds no
                        // row, so the field is then not tracked.
                        if (dr["RateApplicability"] != DBNull.Value)
                        {
                            bool bRef = (bool)dr["RateApplicability"];
                            if (bRef == false)
                            {
                                rdBtnUnit.Checked = true;
                                dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "RateApplicability", "", "rdBtnUnit",rdBtnUnit.Checked.ToString(), "" });

                            }
                            else if (bRef == true)
                            {
                                rdBtnGram.Checked = true;
                                dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "RateApplicability", "", "rdBtnGram",rdBtnGram.Checked.ToString(), "" });
                            }
                        }

                        // The casts assume these bit columns are never null. OldValue is written
                        // as '1' or '0', the same text UpdateMaster produces for a check box, so
                        // an unchanged box is not seen as a change.
                        IsActive = (bool)dr["IsActive"];
                        if (IsActive == true)
                        {
                            chkActive.Checked = true;
                            dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "IsActive", "", "chkActive", "1", "" });
                        }
                        else
                        {
                            chkActive.Checked = false;
                            dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "IsActive", "", "chkActive", "0", "" });
                        }

                        IsRelevance = (bool)dr["TSMRelevance"];
                        if (IsRelevance == true)
                        {
                            chkRelevance.Checked = true;
                            dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "TSMRelevance", "", "chkRelevance", "1", "" });

                        }
                        else
                        {
                            chkRelevance.Checked = false;
                            dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "TSMRelevance", "", "chkRelevance","0", "" });

                        }

                        IsDashboard = (bool)dr["IsDashboard"];
                        if (IsDashboard == true)
                        {
                            chkDashboard.Checked = true;
                            dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "IsDashboard", "", "chkDashboard", "1", "" });

                        }
                        else
                        {
                            chkDashboard.Checked = false;
                            dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "IsDashboard", "", "chkDashboard", "0", "" });

                        }

                        if (dr["StockNorm"] != DBNull.Value)
                        {
                            txtStockNorm.Text = dr["StockNorm"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "StockNorm", "", "txtStockNorm",txtStockNorm.Text, "" });
                        if (dr["MRP"] != DBNull.Value)
                        {
                            txtMRP.Text = dr["MRP"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "MRP", "", "txtMRP", txtMRP.Text, "" });
                        if (dr["PTS"] != DBNull.Value)
                        {
                            txtPriceToStockiest.Text = dr["PTS"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "PTS", "", "txtPriceToStockiest", txtPriceToStockiest.Text, "" });
                        if (dr["PTR"] != DBNull.Value)
                        {
                            txtPriceToRetailer.Text = dr["PTR"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "PTR", "", "txtPriceToRetailer", txtPriceToRetailer.Text, "" });
                        if (dr["Rate"] != DBNull.Value)
                        {
                            txtRate.Text = dr["Rate"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "Rate", "", "txtRate", txtRate.Text, "" });
                        if (dr["WeightInGrams"] != DBNull.Value)
                        {
                            txtWeight.Text = dr["WeightInGrams"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "WeightInGrams", "", "txtWeight", txtWeight.Text, "" });
                        if (dr["ReorderLevel"] != DBNull.Value)
                        {
                            txtReOrderLevel.Text = dr["ReorderLevel"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "ReorderLevel", "", "txtReOrderLevel", txtReOrderLevel.Text, "" });
                        // fillCombo has already selected the base UOM. When the stored value is
                        // null, that base UOM stays selected and is recorded as the old value.
                        if (dr["ReportingUOMID"] != DBNull.Value)
                        {
                            ddlUOM.SelectedValue = dr["ReportingUOMID"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "ReportingUOMID", "", "ddlUOM", ddlUOM.SelectedValue.ToString(), "" });
                        if (dr["NetRate"] != DBNull.Value)
                        {
                            txtNetRate.Text = dr["NetRate"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "NetRate", "", "txtNetRate", txtNetRate.Text, "" });
                        if (dr["CompanyId"] != DBNull.Value)
                        {
                            ddlCompany.SelectedValue = dr["CompanyId"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "CompanyId", "", "ddlCompany", ddlCompany.SelectedValue.ToString(), "" });

                    }
                    // The reader is closed before cmd1 runs on the same connection further down.
                    dr.Close();

                    //FillBPCEntries
                    strQry = "select * from ITEMBPC where Itemid='" + SqlSafe(Request.QueryString["id"]) + "' order by LevelId";
                    // ITEMBPC rows are read in LevelId order; as used here, column 1 is the level
                    // and column 2 is the conversion value. The first row overwrites txtBPCase,
                    // replacing the BottlePerCase value read above. Later rows go to the box whose
                    // id ends in their level, for example LevelId 3 to txtBPC_Level3.
                    DataSet dsItemBPC = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);

                    if (dsItemBPC.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsItemBPC.Tables[0].Rows.Count; i++)
                        {
                            if (i == 0)
                            {
                                txtBPCase.Text = dsItemBPC.Tables[0].Rows[i][2].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "ITEMBPC", "BPC", "", "txtBPCase",txtBPCase.Text, "" });
                            }
                            else
                            {
                                TextBox txtBPC = (TextBox)tblBPC.FindControl("txtBPC_Level" + dsItemBPC.Tables[0].Rows[i][1].ToString());
                                // A level with no matching dynamic box shows nothing on screen,
                                // but its value is still recorded as an old value under that box's
                                // name.
                                if(txtBPC!=null)
                                txtBPC.Text = dsItemBPC.Tables[0].Rows[i][2].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "ITEMBPC", "BPC", "", "txtBPC_Level" + dsItemBPC.Tables[0].Rows[i][1].ToString(),dsItemBPC.Tables[0].Rows[i][2].ToString(), "" });
                            }
                        }

                    }



                    lblMode.Text = "Update : " + txtName.Text;
                    // Each group's stored subgroup id is selected in its list and recorded with a
                    // GroupId label. UpdateMaster upper-cases that label for ITEMDETAILS and uses
                    // it as a prefix for posted column names, so Flavour maps to FlavourId,
                    // Flavour and FlavourAlias.
                    ddlBrand.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='BRAND' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "BRAND", "ddlBrand",ddlBrand.SelectedValue, "" });
                    ddlFlavour.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='FLAVOUR' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "Flavour", "ddlFlavour",ddlFlavour.SelectedValue, "" });
                    ddlItemSize.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMSIZE' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemSize", "ddlItemSize",ddlItemSize.SelectedValue, "" });
                    ddlItemType.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMTYPE' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemType", "ddlItemType",ddlItemType.SelectedValue, "" });
                    ddlItemClass.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMCLASS' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemClass", "ddlItemClass",ddlItemClass.SelectedValue, "" });
                    ddlItemGroup.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMGROUP' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemGroup", "ddlItemGroup",ddlItemGroup.SelectedValue, "" });
                    ddlItemSubGroup.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMSUBGROUP' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemSubGroup", "ddlItemSubGroup",ddlItemSubGroup.SelectedValue, "" });
                    Session["ErrorPosition"] = "After AssignToDropDown() function for all dropdowns";
                    // Text form of the loaded values for the audit log. It reads SelectedItem of
                    // every group list; the placeholder item that fillCombo inserts into each list
                    // means there is always an item to select.
                    valuesBeforeOperation = "Before Changes In ItemDetails Record with Name=" + txtName.Text +
                        ",Volume=" + txtVolume.Text + ",BottlePerCase=" + txtBPCase.Text + ",Alias=" +
                        txtAlias.Text + ",Brand=" + ddlBrand.SelectedItem.Text + ",Flavour=" +
                        ddlFlavour.SelectedItem.Text + ",ItemSize=" + ddlItemSize.SelectedItem.Text + ",ItemType=" +
                        ddlItemType.SelectedItem.Text + ",ItemClass=" + ddlItemClass.SelectedItem.Text + ",ItemGroup=" +
                        ddlItemGroup.SelectedItem.Text+ ",SchemeBPC="+txtshcemeBPC.Text;
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;
                    //Start of Logic To allow only admin to Edit the Bottle Per Case
                    cmd1 = new OdbcCommand("select count(*) from DistributorMaster where UNITFROMVOLUME='true'", con);
                    // Volume editing is restricted only when at least one distributor has
                    // UNITFROMVOLUME set. In that case the AllowVolumeBPCEdit setting, parsed as
                    // true or false text, decides whether txtVolume accepts input.
                    int iCount = int.Parse(cmd1.ExecuteScalar().ToString());
                    if (iCount > 0)
                    {
                        cmd1 = new OdbcCommand("select name from settings where id='AllowVolumeBPCEdit'", con);
                        Boolean bEditAllowed = Boolean.Parse(cmd1.ExecuteScalar().ToString());
                        if (bEditAllowed == true)
                        {
                            txtVolume.Enabled = true;
                        }
                        else
                        {
                            txtVolume.Enabled = false;
                        }
                    }
                    //End of Logic To allow only admin to Edit the Bottle Per Case
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "HierarchyID", "", "", "", strHierarchyId });

                    // The HierarchyID row added just above has no control name, so UpdateMaster's
                    // control loop skips it and its NewValue set here is what gets saved. The
                    // table then goes to ViewState so UpdateMaster and the delete handler see
                    // these old values on the postback.
                    this.ViewState["dtMasterInfo"] = dtMasterInfo;
                }
                else
                {
                    // Add mode: every row gets an empty OldValue, so every field the user fills in
                    // counts as a change in UpdateMaster and in the audit text.
                    lblMode.Text = "Add: New ";
                    btnUpdate.Text = "Add";

                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "Name", "", "txtName", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "Volume", "", "txtVolume", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "BottlePerCase", "", "txtBPCase", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "Alias", "", "txtAlias", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "ExportCode", "", "txtBarcode", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "SchemeBPC", "", "txtshcemeBPC", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "ReportingQuantity", "", "txtReportingQuantity", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "ErpCode", "", "txtErpCode", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "RateApplicability", "", "rdBtnUnit", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "IsActive", "", "chkActive", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "TSMRelevance", "", "chkRelevance", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "IsDashboard", "", "chkDashboard", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "StockNorm", "", "txtStockNorm", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "MRP", "", "txtMRP", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "PTS", "", "txtPriceToStockiest", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "PTR", "", "txtPriceToRetailer", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "Rate", "", "txtRate", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "WeightInGrams", "", "txtWeight", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "ReorderLevel", "", "txtReOrderLevel", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "ReportingUOMID", "", "ddlUOM", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "NetRate", "", "txtNetRate", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "CompanyId", "", "ddlCompany", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMMASTER", "HierarchyID", "", "", "", strHierarchyId });

                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "BRAND", "ddlBrand", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "Flavour", "ddlFlavour", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemSize", "ddlItemSize", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemType", "ddlItemType", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemClass", "ddlItemClass", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemGroup", "ddlItemGroup", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemSubGroup", "ddlItemSubGroup", "", "" });


                    // Adds one ITEMBPC row per conversion level, skipping UOM row 0: level 1 is
                    // txtBPCase and level i is txtBPC_Level{i}. With four UOM rows the loop adds
                    // txtBPCase, txtBPC_Level2 and txtBPC_Level3, matching the boxes
                    // CreateDynamicBPC built.
                    DataSet dsUOMMasters = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");
                    if (dsUOMMasters.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 1; i < dsUOMMasters.Tables[0].Rows.Count; i++)
                        {
                            if (i == 1)
                                dtMasterInfo.Rows.Add(new object[] { "ITEMBPC", "BPC", "", "txtBPCase", "", "" });
                            else
                                dtMasterInfo.Rows.Add(new object[] { "ITEMBPC", "BPC", "", "txtBPC_Level" + i.ToString(), "", "" });

                        }
                    }

                    this.ViewState["dtMasterInfo"] = dtMasterInfo;
                }
                
                // The RATEAPPLICABLE setting is parsed as an integer. Only 1 shows the rate
                // applicability panel; any other number leaves the panel as the markup sets it.
                cmd1 = new OdbcCommand("select name from settings where id='RATEAPPLICABLE'", con);
                int countratecase = int.Parse(cmd1.ExecuteScalar().ToString());
                if (countratecase == 1)
                {
                    PanelRateApplicable.Visible = true;
                }
                
            }
            else
            {
                
                // On a postback with Session Return set to true, the group lists are rebound from
                // the database and, for an existing item, reset to its stored values. The flag is
                // then cleared, so this happens once each time the flag is set.
                if (Session["Return"] != null)
                {
                    if ((bool)Session["Return"] == true)
                    {
                        fillCombo();
                        if (Request.QueryString["id"] != "")
                        {
                            ddlBrand.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='BRAND' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                            ddlFlavour.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='FLAVOUR' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                            ddlItemSize.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMSIZE' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                            ddlItemType.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMTYPE' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                            ddlItemClass.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMCLASS' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                            ddlItemGroup.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMGROUP' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                            ddlItemSubGroup.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMSUBGROUP' and ItemId='" + SqlSafe(Request.QueryString["id"]) + "'");
                            Session["ErrorPosition"] = "After AssignToDropDown() function for all dropdowns in else part";

                        }
                    }
                    Session["Return"] = null;
                }

                // Dynamic controls are not kept by the page between requests, so the conversion
                // boxes are rebuilt on every postback from the cached UOM set. ASP.NET still loads
                // their posted text before the click handlers run.
                if (Session["dsUOMMaster"] != null)
                {
                    DataSet dsUOMMaster = (DataSet)Session["dsUOMMaster"];
                    CreateDynamicBPC(dsUOMMaster);
                }
            }

            // Runs after the record load, so MDM values overwrite loaded fields while dtMasterInfo
            // keeps the database values as OldValue. The overwritten fields therefore show up as
            // changes on save.
            if (!this.Page.IsPostBack && !string.IsNullOrEmpty(Request.QueryString["MDMID"]))
            {
                AutoFillForm();
            }
        }

        catch (OdbcException ex)
        {
            // Only ODBC errors are caught and logged. Any other exception leaves Page_Load after
            // the finally closes the connection.
            exp.WriteToLog("ItemDetails.aspx.cs:In Page_Load Function", ex.ToString());
        }

        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

        #region " Access Rights "
        // Reads the user's role XML outside the try, so a missing file throws out of Page_Load.
        // Every text value in the document is listed in lbNodes, and the switch below enables the
        // buttons whose right text matches exactly.
        XmlTextReader reader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        XmlNode node = doc.DocumentElement;
        AddWithChildren(node, 1);

        //To set the save Button should be activated based on     
        //the selected item and the access the user      
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                // Update and Add share btnUpdate: the Update right enables it only when an
                // existing id is being edited, and the Add right only when the id is empty. Delete
                // and the add-subgroup buttons depend only on the right being present.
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

        //--This is for the worning of back button.
        Response.Buffer = true;
        // An expiry in the past, Expires 0 and no-cache tell the browser not to reuse this page
        // from its cache when the user goes back.
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        #endregion
    }

    /// <summary>
    /// Prefills the form from the MDM item named by the MDMID parameter. The column mapping rows
    /// for CTYPE ITEM turn MDM column names into this page's field names, and only Name, Volume and
    /// Active are then applied to controls.
    /// </summary>
    private void AutoFillForm()
    {

        try
        {
            string strQuery = string.Empty;
            Session["ErrorLocation"] = "ItemDetails ASPX.CS Class, AutoFillForm()";
            Session["ErrorPosition"] = "Before ExecuteSQL";

            DataSet dSMDMItem = new DataSet();
            DataTable dtMDMItem;

            DataSet dsMDMMasterINFO = new DataSet();
            // Builds a select list of 'MDM column as master column' terms. A comma follows a term
            // only when it is not the last row and all three mapping fields are filled, so mapped
            // pairs X to Name and Y to Volume give 'X as Name,Y as Volume'.
            strQuery = "select MasterColName,MDMColumnName,CTYPE from dbo.MDMColumnMapping where CTYPE='ITEM'";
            dsMDMMasterINFO = GetId.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            string strMDMColumnName = string.Empty;

            if (dsMDMMasterINFO != null && dsMDMMasterINFO.Tables.Count > 0 && dsMDMMasterINFO.Tables[0].Rows.Count > 0)
            {
                for (int iTabcount = 0; iTabcount < dsMDMMasterINFO.Tables[0].Rows.Count; iTabcount++)
                {
                    strMDMColumnName = strMDMColumnName + Convert.ToString(dsMDMMasterINFO.Tables[0].Rows[iTabcount]["MDMColumnName"]) + " as " + Convert.ToString(dsMDMMasterINFO.Tables[0].Rows[iTabcount]["MasterColName"]);
                    if (iTabcount < dsMDMMasterINFO.Tables[0].Rows.Count - 1 &&
                        !string.IsNullOrEmpty(Convert.ToString(dsMDMMasterINFO.Tables[0].Rows[iTabcount]["MasterColName"])) &&
                        !string.IsNullOrEmpty(Convert.ToString(dsMDMMasterINFO.Tables[0].Rows[iTabcount]["MDMColumnName"])) &&
                        !string.IsNullOrEmpty(Convert.ToString(dsMDMMasterINFO.Tables[0].Rows[iTabcount]["CTYPE"])))
                    {
                        strMDMColumnName = strMDMColumnName + ",";
                    }
                }

                if (!string.IsNullOrEmpty(strMDMColumnName))
                {
                    // Uses strConn, which Page_Load set earlier in the same request.
                    strQuery = string.Format("select ID,{0} from dbo.MDMItem where ID='{1}'", strMDMColumnName, SqlSafe(Request.QueryString["MDMID"]));
                    dSMDMItem = GetId.ExecuteSQL(strConn, strQuery);
                }

                if (dSMDMItem != null && dSMDMItem.Tables.Count > 0 && dSMDMItem.Tables[0].Rows.Count > 0)
                {
                    dtMDMItem = new DataTable();
                    dtMDMItem = dSMDMItem.Tables[0];

                    // A field is applied only when the mapping produced its column and the value
                    // is not empty, so missing MDM data never blanks a loaded value.
                    if (dtMDMItem.Columns.Contains("Name") && !string.IsNullOrEmpty(Convert.ToString(dtMDMItem.Rows[0]["Name"])))
                    {
                        txtName.Text = Convert.ToString(dtMDMItem.Rows[0]["Name"]);
                    }
                    if (dtMDMItem.Columns.Contains("Volume") && !string.IsNullOrEmpty(Convert.ToString(dtMDMItem.Rows[0]["Volume"])))
                    {
                        txtVolume.Text = Convert.ToString(dtMDMItem.Rows[0]["Volume"]);
                    }
                    // Active must be exactly 'Active' or 'Inactive' (case-sensitive); any other
                    // text leaves the check box as it was.
                    if (dtMDMItem.Columns.Contains("Active"))
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(dtMDMItem.Rows[0]["Active"])) && Convert.ToString(dtMDMItem.Rows[0]["Active"]).Equals("Inactive"))
                        {
                            chkActive.Checked = false;
                        }

                        if (!string.IsNullOrEmpty(Convert.ToString(dtMDMItem.Rows[0]["Active"])) && Convert.ToString(dtMDMItem.Rows[0]["Active"]).Equals("Active"))
                        {
                            chkActive.Checked = true;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged, and the form keeps whatever the normal load put there.
            exp.WriteToLog("AutoFillForm ASPX.CS Class, Page_load Event", ex.ToString());
        }
    }

    /// <summary>
    /// AddWithChildren function
    /// Description : This function adds the 
    /// menu with sub menu if the sub menu
    /// is present. 
    /// This function Navigates to sub menu.
    /// 
    /// </summary>
    /// <param name="xnod"></param>
    /// <param name="intLevel"></param>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Depth-first walk. Each node's Value is added when it has one; an element's own Value is
        // null, so entries come from its text and similar child nodes. The reader dropped
        // whitespace nodes, so blank text does not reach the list.
        string s = xnod.Value;
        if (s != null)
        {
            lbNodes.Items.Add(s);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                // Children are visited in document order, so lbNodes lists the rights in the order
                // they appear in the file.
                for (XmlNode nodChild = xnod.FirstChild; nodChild != null; nodChild = nodChild.NextSibling)
                {
                    AddWithChildren(nodChild, intLevel + 1);
                }
            }
        }
    }

    #region "Page Designer Code's"
    /// <summary>
    /// OnInit Event Handler
    /// Description - This function
    /// loads the page components while the
    /// page is loaded
    /// </summary>
    /// <param name="e"></param>
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs first, so the handlers, Page_Load included, are attached during
        // Init, before the page raises Load or any control events.
        base.OnInit(e);
    }

    /// <summary>
    /// InitializeComponent Function - This function initializes
    /// the components while the pages is loaded and
    /// handles the PageLoad.
    /// </summary>
    private void InitializeComponent()
    {
        this.ddlBrand.SelectedIndexChanged += new EventHandler(ddlBrand_SelectedIndexChanged);
        this.btnAddBrand.Click += new EventHandler(btnAddBrand_Click);
        this.ddlItemType.SelectedIndexChanged += new EventHandler(ddlItemType_SelectedIndexChanged);
        this.btnAddItemType.Click += new EventHandler(btnAddItemType_Click);
        this.ddlFlavour.SelectedIndexChanged += new EventHandler(ddlFlavour_SelectedIndexChanged);
        this.btnAddFlavor.Click += new EventHandler(btnAddFlavor_Click);
        this.ddlItemSize.SelectedIndexChanged += new EventHandler(ddlItemSize_SelectedIndexChanged);
        this.btnAddItemSize.Click += new EventHandler(btnAddItemSize_Click);
        this.ddlItemClass.SelectedIndexChanged += new EventHandler(ddlItemClass_SelectedIndexChanged);
        this.btnAddItemClass.Click += new EventHandler(btnAddItemClass_Click);
        this.ddlItemGroup.SelectedIndexChanged += new EventHandler(ddlItemGroup_SelectedIndexChanged);
        this.btnAddItemGroup.Click += new EventHandler(btnAddItemGroup_Click);
        this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
        this.btnFormName.Click += new EventHandler(this.btnFormName_Click);
        this.Load += new EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// btnCancel_Click Event Handler - This function
    /// closes the window
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup by writing script into the response, then drops the saved before-values
        // so that a later save does not log them.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");

        Session.Remove("valuesBeforeOperation");
    }


    /// <summary>
    /// btnUpdate_Click Event Handler - This function
    /// inserts / Updates the newly created items to the database
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnUpdate_Click(object sender, System.EventArgs e)
    {
        // Cleared first, because the finally below closes the window only when this label is still
        // empty at the end.
        ERRLABEL.Text = "";
        List<string> lstBPC = new List<string>();
        bool bRet = true;

        // Defaults are written into the boxes themselves before anything else, and UpdateMaster
        // reads the boxes, so the defaults are stored. Scheme BPC and reporting quantity of 0 or
        // empty become 1; empty prices, weight and net rate become 0; empty stock norm and reorder
        // level become 1.
        if (txtshcemeBPC.Text == "0" ||  txtshcemeBPC.Text=="")
        {
            txtshcemeBPC.Text = "1";
        }

        if (txtReportingQuantity.Text == "0" || txtReportingQuantity.Text == "")
        {
            txtReportingQuantity.Text = "1";
        }
        if (txtRate.Text.Trim()=="")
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
            
            //CHeck aliasexists
            if (Request.QueryString["Id"] == "" || Request.QueryString["Id"] == null)
            {
                // An add checks the alias against every item. An edit excludes the item being
                // edited, so the item may keep its own alias.
                strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ALIAS ='" + SqlSafe(txtAlias.Text.Trim()) + "'";
            }
            else 
            {
                strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ALIAS ='" + SqlSafe(txtAlias.Text.Trim()) + "' and id <> '" + SqlSafe(Request.QueryString["Id"]) + "'";
            }

            OdbcDataReader objReader = GetId.SearchRecord(ConfigurationSettings.AppSettings["connectionstring"], strSqlQuery);

            // The ERP query is built only for a non-empty code. With an empty code strSqlQuery
            // still holds the alias query, so objReader1 repeats it and blnErpExists equals
            // blnAliasExists, a case the alias test below handles first.
            if (txtErpCode.Text.Trim() != "")
            {
                if (Request.QueryString["Id"] == "")
                {
                    strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ERPCode ='" + SqlSafe(txtErpCode.Text.Trim()) + "'";
                }
                else
                {
                    strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ERPCode ='" + SqlSafe(txtErpCode.Text.Trim()) + "' and id <> '" + SqlSafe(Request.QueryString["Id"]) + "'";
                }
            }

            OdbcDataReader objReader1 = GetId.SearchRecord(ConfigurationSettings.AppSettings["connectionstring"], strSqlQuery);
            // HasRows is read before the readers are closed.
            bool blnAliasExists = objReader.HasRows;
            bool blnErpExists = objReader1.HasRows;
            objReader.Close();
            objReader1.Close();

            // Checks run in the order alias, ERP code, company, and only the first failing one is
            // reported. Nothing is written unless all three pass.
            if (blnAliasExists)
            {
                ERRLABEL.Text = "Alias Already Exist";
            }
            else if (blnErpExists)
            {
                ERRLABEL.Text = "ERPCode Already Exist";
            }
            else if (ddlCompany.SelectedItem.ToString() == "Select Company")
            {
                ERRLABEL.Text = "Please select Company";
            }
            else
            {
                // cnt marks an edit as '1' and an add as '0' for the audit markers. mID only feeds
                // the after-values text; UpdateMaster works out the id it stores on its own.
                char cnt;
                if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
                {
                    cnt = '1';
                    mID = Request.QueryString["Id"];
                }
                else
                {
                    cnt = '0';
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

                // The cached UOM set from Page_Load drives the levels. Level 1 takes txtBPCase as
                // typed. Each later level gives 'level,value', with a blank or non-positive value
                // replaced by 1, so level 2 left at 0 becomes '2,1'. Convert.ToDecimal throws on
                // text that is not a number, and the catch below reports that.
                DataSet dsUOMMaster = (DataSet)Session["dsUOMMaster"];

                string strxml = "";

                strxml = "1" + "," + txtBPCase.Text;

                lstBPC.Add(strxml);
                for (int i = 2; i < dsUOMMaster.Tables[0].Rows.Count; i++)
                {
                    TextBox txtBPC = (TextBox)tblBPC.FindControl("txtBPC_Level" + i.ToString());
                    if (txtBPC.Text.Trim() == "" || Convert.ToDecimal(txtBPC.Text) <= 0)
                    {
                        strxml = i.ToString() + "," + "1";
                    }
                    else
                    {
                        strxml = i.ToString() + "," + txtBPC.Text;
                    }

                    lstBPC.Add(strxml);

                }
                Session["lstBPC"] = lstBPC;

                // The before-values saved on the first load are logged before the write.
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                    (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                //Start of ymlog logic
                if (cnt == '0')
                {
                    // A start marker goes to the month's audit table before the save and a
                    // matching end marker after it, with exception variants when UpdateMaster
                    // fails.
                    WriteToSelsalixAuditLog("Logging in for Item Add");
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging in for Item Update");
                }
                //End of ymlog logic
                bRet = UpdateMaster();

                valuesAfterOperation = "After Update In ItemDetails Record with Id=" + mID +
                        ",Name=" + txtName.Text +
                        ",Volume=" + txtVolume.Text + ",BottlePerCase=" + txtBPCase.Text + ",Alias=" +
                        txtAlias.Text + ",Brand=" + ddlBrand.SelectedItem.Text + ",Flavour=" +
                        ddlFlavour.SelectedItem.Text + ",ItemSize=" + ddlItemSize.SelectedItem.Text + ",ItemType=" +
                        ddlItemType.SelectedItem.Text + ",ItemClass=" + ddlItemClass.SelectedItem.Text + ",ItemGroup=" +
                        ddlItemGroup.SelectedItem.Text + ",ItemSubGroup=" + ddlItemSubGroup.SelectedItem.Text+
                        ",IsActive="+IsActive+",TSMRelevenace="+IsRelevance;
          
                Session["ErrorPosition"] = "After call to function Update()";

                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                    valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                // bRet is false when UpdateMaster caught an exception or the change procedure did
                // not report success. On success the after-values entry is written again with the
                // end marker; otherwise a fixed error entry is written.
                if (bRet)
                {
                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    //Start of ymlog logic
                    if (cnt == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Item Add");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Item Update");
                    }
                    //End of ymlog logic
                }
                else
                {
                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                "Error while inset/update of Item master", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    //Start of ymlog logic
                    if (cnt == '0')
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
        catch (Exception ex)
        {
            // Any exception is logged and reported in ERRLABEL, which also keeps the window open.
            exp.WriteToLog("ItemDetails.aspx.cs:In btnUpdate_Click Function", ex.ToString());
            ERRLABEL.Text = "Error while creating Item.";
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // The before-values are dropped whatever the outcome. With no message, script clicks
            // the opener's btnSelectedRecord button and closes this window. UpdateMaster can set
            // ERRLABEL even when it returns true, and that keeps the window open.
            Session.Remove("valuesBeforeOperation");
            if (ERRLABEL.Text == "" )
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();} </script>");

                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
            
        }
    }

    /// <summary>
    /// FillCombo function- This function fills     
    /// the dropdownlists with the retrived records from
    /// the database
    /// </summary>   
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In fillCombo()";
        Session["ErrorPosition"] = "Before Binding the dropdownlists";

        try
        {
            // Each group list is bound to the SubGroupMaster rows of its group, showing the name
            // with the id as value. A placeholder then goes to index 0 with the text 'Select '
            // plus the caption minus its last two characters, so a caption 'Brand :' gives 'Select
            // Brand'. The validator's InitialValue is set to the same text, so leaving the
            // placeholder selected fails validation.
            ddlBrand.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRAND' order by Name");
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "id";
            ddlBrand.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlBrand";
            ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
            rfvBrand.InitialValue = "Select " + (lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
            rfvBrand.ErrorMessage = "Select " + (lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

            ddlFlavour.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='FLAVOUR' order by Name");
            ddlFlavour.DataTextField = "Name";
            ddlFlavour.DataValueField = "id";
            ddlFlavour.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlFlavour";
            ddlFlavour.Items.Insert(0, "Select " + (lblFlavour.Text.Substring(0, lblFlavour.Text.Length - 2)));
            rfvFlavour.InitialValue = "Select " + (lblFlavour.Text.Substring(0, lblFlavour.Text.Length - 2));
            rfvFlavour.ErrorMessage = "Select " + (lblFlavour.Text.Substring(0, lblFlavour.Text.Length - 2));

            ddlItemSize.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMSIZE' order by Name");
            ddlItemSize.DataTextField = "Name";
            ddlItemSize.DataValueField = "id";
            ddlItemSize.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlItemSize";
            ddlItemSize.Items.Insert(0, "Select " + (lblItemSize.Text.Substring(0, lblItemSize.Text.Length - 2)));
            rfvItemSize.InitialValue = "Select " + (lblItemSize.Text.Substring(0, lblItemSize.Text.Length - 2));
            rfvItemSize.ErrorMessage = "Select " + (lblItemSize.Text.Substring(0, lblItemSize.Text.Length - 2));

            ddlItemType.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMTYPE' order by Name");
            ddlItemType.DataTextField = "Name";
            ddlItemType.DataValueField = "id";
            ddlItemType.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlItemType";
            ddlItemType.Items.Insert(0, "Select " +(lblItemType.Text.Substring(0, lblItemType.Text.Length - 2)));
            rfvItemType.InitialValue = "Select " + (lblItemType.Text.Substring(0, lblItemType.Text.Length - 2));
            rfvItemType.ErrorMessage = "Select " + (lblItemType.Text.Substring(0, lblItemType.Text.Length - 2));


            ddlItemClass.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMCLASS' order by Name");
            ddlItemClass.DataTextField = "Name";
            ddlItemClass.DataValueField = "id";
            ddlItemClass.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlItemClass";
            ddlItemClass.Items.Insert(0, "Select " + (lblItemClass.Text.Substring(0, lblItemClass.Text.Length - 2)));
            rfvItemClass.InitialValue = "Select " + (lblItemClass.Text.Substring(0, lblItemClass.Text.Length - 2));
            rfvItemClass.ErrorMessage = "Select " + (lblItemClass.Text.Substring(0, lblItemClass.Text.Length - 2));


            ddlItemGroup.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMGROUP' order by Name");
            ddlItemGroup.DataTextField = "Name";
            ddlItemGroup.DataValueField = "id";
            ddlItemGroup.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlItemGroup";
            ddlItemGroup.Items.Insert(0, "Select " + (lblItemGroup.Text.Substring(0, lblItemGroup.Text.Length - 2)));
            rfvItemGroup.InitialValue = "Select "+ (lblItemGroup.Text.Substring(0, lblItemGroup.Text.Length - 2));
            rfvItemGroup.ErrorMessage = "Select " + (lblItemGroup.Text.Substring(0, lblItemGroup.Text.Length - 2));

            ddlItemSubGroup.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMSUBGROUP' order by Name");
            ddlItemSubGroup.DataTextField = "Name";
            ddlItemSubGroup.DataValueField = "id";
            ddlItemSubGroup.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlItemGroup";
            ddlItemSubGroup.Items.Insert(0, "Select " + (lblItemSubGroup.Text.Substring(0, lblItemSubGroup.Text.Length - 2)));
            rfvItemSubGroup.InitialValue = "Select " + (lblItemSubGroup.Text.Substring(0, lblItemSubGroup.Text.Length - 2));
            rfvItemSubGroup.ErrorMessage = "Select " + (lblItemSubGroup.Text.Substring(0, lblItemSubGroup.Text.Length - 2));

            // The UOM list takes every UOMMaster row, including the formula rows that are left out
            // of the conversion levels. The row with ConvToBase '1' is preselected, so at least
            // one such row must exist or indexing foundBase fails.
            DataSet dsUOMMaster = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster order by ID");
            ddlUOM.DataSource = dsUOMMaster;
            ddlUOM.DataTextField = "UOMDescription";
            ddlUOM.DataValueField = "ID";
            ddlUOM.DataBind();
            DataRow[] foundBase = dsUOMMaster.Tables[0].Select("ConvToBase = '1'");
            ddlUOM.SelectedValue = foundBase[0][0].ToString();
            Session["ErrorPosition"] = "After Binding the ddlUOM";

            // btnUpdate_Click and btnDelete_Click compare the selected text against the literal
            // 'Select Company', so this placeholder must stay in step with those checks.
            DataSet dsCompany = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "CompanyMaster order by Name");
            ddlCompany.DataSource = dsCompany;
            ddlCompany.DataTextField = "Name";
            ddlCompany.DataValueField = "ID";
            ddlCompany.DataBind();
            ddlCompany.Items.Insert(0, "Select Company");

            Session["ErrorPosition"] = "After Binding the ddlCompany";
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged here. The lists after the one that failed are left
            // unbound.
            exp.WriteToLog("ItemDetails.aspx.cs:In fillCombo() Function", ex.ToString());
        }
    }


    /// <summary>
    /// btnDelete_Click Event Handler - This function
    /// deletes the record from the database
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In btnDelete_Click()";
        Session["ErrorPosition"] = "Before Call to Delete Query";
        // The local connection and command hide the page fields of the same name; all deletes run
        // on this one ODBC transaction.
        OdbcConnection con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction objTrans = null;
        string strQuery;
        bool competitor = false;
        SqlConnection cnpItem = null;
        SqlConnection cnpItem1 = null;

        try
        {
            con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            con.Open();
            objTrans = con.BeginTransaction();
            cmd.Connection = con;
            cmd.Transaction = objTrans;

            // The competitor reader is not closed before cmdItem runs its own reader, so the two
            // queries run on separate SqlClient connections.
            cnpItem = new SqlConnection(strSqlConn);

            cnpItem.Open();
            cnpItem1 = new SqlConnection(strSqlConn);

            cnpItem1.Open();
            // DELETEITEMRECORD reports whether the item is still in use. It runs on its own
            // connection, outside the ODBC transaction.
            SqlCommand cmdItem = new SqlCommand("select dbo.DELETEITEMRECORD('" + SqlSafe(Request.QueryString["Id"]) + "')", cnpItem);

            // The competitor flag is read only when a real company is selected. With several rows
            // the last one wins, and text other than true or false makes Convert.ToBoolean throw.
            if (ddlCompany.SelectedItem.ToString() != "Select Company")
            {
                SqlCommand cmdComp = new SqlCommand("select IsCompetitor from CompanyMaster where ID = @ID", cnpItem1);
                cmdComp.Parameters.AddWithValue("@ID", ddlCompany.SelectedValue);
                SqlDataReader reader = cmdComp.ExecuteReader();
                while (reader.Read())
                {
                    competitor = Convert.ToBoolean(reader[0].ToString());
                }
            }

            SqlDataReader dr = cmdItem.ExecuteReader();
            // iCnt starts at 1, so a function that returns no row blocks the delete. A result of 1
            // shows the in-use message and deletes nothing; any other number goes ahead.
            int iCnt = 1;

            while (dr.Read())
            {
                iCnt = int.Parse(dr[0].ToString());
            }

            if (iCnt == 1)
            {
                ERRLABEL.Text = "Item Already Exist in Other Tables.";
            }
            else
            {
                //Start of Logic
                WriteToSelsalixAuditLog("Logging in for Item Delete");

                // The posted copy is removed from the competitor or the regular posted table, to
                // match the company's flag.
                if (competitor == true)
                {
                    strQuery = String.Empty;
                    strQuery = "DELETE FROM PItemMasterCompetition WHERE ITEMID= '" + SqlSafe(Request.QueryString["Id"]) + "'";
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    strQuery = String.Empty;
                    strQuery = "DELETE FROM PItemMaster WHERE ITEMID= '" + SqlSafe(Request.QueryString["Id"]) + "'";
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();
                }

                // Audit calls take the connection string, not cmd, so they do not run as part of
                // objTrans.
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                // ItemDetails Table
                strQuery = "DELETE FROM ItemDetails" +
                    " WHERE ItemId='" + SqlSafe(Request.QueryString["Id"]) + "'";
                
                
                valuesAfterOperation = "After Deleted Record From ItemDetails With ItemId" + Request.QueryString["Id"];

                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Session["ErrorPosition"] = "After DELETE FROM ItemDetails";

                // ItemMaster Table
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                       (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                strQuery = "DELETE FROM ItemMaster" +
                    " WHERE Id='" + SqlSafe(Request.QueryString["Id"]) + "'";

                valuesAfterOperation = "After Deleted Record From ItemMster With Id" + Request.QueryString["Id"];

                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Session["ErrorPosition"] = "After DELETE FROM ItemMaster";

                //Update ITEMLINK table
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                strQuery = "Update ITEMlink  set TargetId = (select name from settings where Id='NEWPRODUCT')" +
                    " WHERE TargetId='" + SqlSafe(Request.QueryString["Id"]) + "'";

                valuesAfterOperation = "After Updated Record From  ITEMlink with Id " + Request.QueryString["Id"];

                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Update On ITEMlink";

                //ItemBranchMapping Table
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                strQuery = "delete BRANCHDIVISIONITEM" + " where itemid='" + SqlSafe(Request.QueryString["Id"]) + "'";
                valuesAfterOperation = "After Deleted Record From BRANCHDIVISIONITEM with Id " + Request.QueryString["Id"];
                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On BRANCHDIVISIONITEM";
                // The commit follows the last statement; the tracking-table audit and the end
                // marker are written only after it.
                objTrans.Commit();
                //End of the logic
                //------ Write to Selsalix Audit Log ---------//
                dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
                SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
                //-----------------------------------------//
                //Start of ymlog logic
                WriteToSelsalixAuditLog("Logging out for Item Delete");
                //End of ymlog logic
            }

        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are rolled back and reported in the response. ERRLABEL is not set
            // here, so whether the window closes below depends on what the label already holds.
            if (objTrans != null)
            {
                objTrans.Rollback();
            }
            //Start of ymlog logic
            WriteToSelsalixAuditLog("Logging out for Item Delete With Exception");
            //End of ymlog logic
            Response.Write("Can't Delete Record !" + ex.Message.ToString());
        }
        finally
        {
            // All three connections are closed whether or not the delete went through.
            con.Close();
            if (cnpItem != null)
            {
                cnpItem.Close();
            }
            if (cnpItem1 != null)
            {
                cnpItem1.Close();
            }
            Session.Remove("valuesBeforeOperation");
        }

        // With no message, the opener's record list is refreshed and this window closes.
        if (ERRLABEL.Text == "")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }

    }

    /// <summary>
    /// This function calls the script 
    /// for the child form
    /// </summary>
    /// <param name="contents"></param>
    private void GetScript(string contents)
    {
        // Opens a small popup at a fixed position and points it at the given page. The script is
        // written straight into the response, so it runs when this response reaches the browser.
        string strScript = "<Script language=javascript>"
        + "mywin=window.open('','_blank','status=no,scrollbars=1,width=380,height=180,left=270,top=220');"
        + "mywin.location.href='" + contents + "';mywin.focus();"
        + "</" + "script>";
        Response.Write(strScript);
    }



    /// <summary>
    /// btnAddBrand_Click Event Handler
    /// Description - This function calls the
    /// childform page to add new Brand.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnAddBrand_Click(object sender, System.EventArgs e)
    {
        // Opens the add page for the BRAND group, with this page as the caller and an empty id.
        string strLogIn = "AddNew.aspx" +
            "?Group=BRAND" +
            "&Form=ItemDetails" +
            "&ID=";

        GetScript(strLogIn);
    }

    /// <summary>
    /// btnAddFlavor_Click Event Handler
    /// Description - This function calls the
    /// childform page to add new Flavor.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnAddFlavor_Click(object sender, System.EventArgs e)
    {
        // Same as the brand button, with Group FLAVOUR.
        string strLogIn = "AddNew.aspx" +
            "?Group=FLAVOUR" +
            "&Form=ItemDetails" +
            "&ID=";

        GetScript(strLogIn);
    }

    /// <summary>
    /// btnAddItemClass_Click Event Handler
    /// Description - This function calls the
    /// childform page to add new ItemClass.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnAddItemClass_Click(object sender, System.EventArgs e)
    {
        // Same as the brand button, with Group ITEMCLASS.
        string strLogIn = "AddNew.aspx" +
            "?Group=ITEMCLASS" +
            "&Form=ItemDetails" +
            "&ID=";

        GetScript(strLogIn);
    }

    /// <summary>
    /// btnAddItemType_Click Event Handler
    /// Description - This function calls the
    /// childform page to add new ItemType.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnAddItemType_Click(object sender, System.EventArgs e)
    {
        // Same as the brand button, with Group ITEMTYPE.
        string strLogIn = "AddNew.aspx" +
            "?Group=ITEMTYPE" +
            "&Form=ItemDetails" +
            "&ID=";

        GetScript(strLogIn);
    }

    /// <summary>
    /// btnAddItemSize_Click Event Handler
    /// Description - This function calls the
    /// childform page to add new ItemSize.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnAddItemSize_Click(object sender, System.EventArgs e)
    {
        // Same as the brand button, with Group ITEMSIZE.
        string strLogIn = "AddNew.aspx" +
            "?Group=ITEMSIZE" +
            "&Form=ItemDetails" +
            "&ID=";

        GetScript(strLogIn);
    }

    /// <summary>
    /// btnAddItemGroup_Click Event Handler
    /// Description - This function calls the
    /// childform page to add new ItemGroup.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnAddItemGroup_Click(object sender, System.EventArgs e)
    {
        // Same as the brand button, with Group ITEMGROUP.
        string strLogIn = "AddNew.aspx" +
            "?Group=ITEMGROUP" +
            "&Form=ItemDetails" +
            "&ID=";

        GetScript(strLogIn);
    }

    private void ddlBrand_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Stores the chosen index in Session so that btnFormName_Click can restore it after the
        // lists are rebuilt; the other group handlers below do the same under their own keys.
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

    private void btnFormName_Click(object sender, System.EventArgs e)
    {

        // Restores each list's index from Session. Convert.ToInt32 turns a missing entry (null)
        // into 0, which selects the placeholder.
        ddlBrand.SelectedIndex = Convert.ToInt32(Session["Brand"]);
        ddlFlavour.SelectedIndex = Convert.ToInt32(Session["Flavour"]);
        ddlItemClass.SelectedIndex = Convert.ToInt32(Session["ItemClass"]);
        ddlItemType.SelectedIndex = Convert.ToInt32(Session["ItemType"]);
        ddlItemSize.SelectedIndex = Convert.ToInt32(Session["ItemSize"]);
        ddlItemGroup.SelectedIndex = Convert.ToInt32(Session["ItemGroup"]);
        ddlItemSubGroup.SelectedIndex = Convert.ToInt32(Session["ItemSubGroup"]);
    }

    protected void ddlItemSubGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["ItemSubGroup"] = ddlItemSubGroup.SelectedIndex;
    }

    protected void btnAddItemSubGroup_Click(object sender, EventArgs e)
    {
        // Same as the brand button, with Group ITEMSUBGROUP.
        string strLogIn = "AddNew.aspx" +
            "?Group=ITEMSUBGROUP" +
            "&Form=ItemDetails" +
            "&ID=";

        GetScript(strLogIn);
    }

    /// <summary>
    /// Builds a label and a text box for each conversion level from UOM row 2 onward, two levels
    /// per table row, inside tblBPC. It must run on every request that needs the boxes, because
    /// they exist only while this code adds them.
    /// </summary>
    private void CreateDynamicBPC(DataSet dsUOMMaster)
    {
       

            // Creating table row and cell for Visible tags  
            HtmlTableRow row = new HtmlTableRow();
           

            //create the rows.

            int iCount = 1;
            
            // Needs more than one UOM row. Row 1 captions the static txtBPCase, and column 1 of
            // each UOM row is the unit name used in the captions.
            if (dsUOMMaster.Tables[0].Rows.Count > 1)
            {
                lblBotPCase.Text = "Conversion To " + dsUOMMaster.Tables[0].Rows[1][1].ToString() + " :";
                // iCount is 1 for the first level in a table row and 2 for the second. A row is
                // added to tblBPC after its second level or at the last UOM row, so with five UOM
                // rows levels 2 and 3 share one row and level 4 sits alone in the next.
                for (int i = 2; i < dsUOMMaster.Tables[0].Rows.Count; i++)
                {
                    if (iCount == 1)
                    {
                        row = new HtmlTableRow();
                        row.EnableViewState = true;
                    }

                    // Each level takes four cells: a 9px spacer, the 120px label, the 250px box
                    // and an 80px spacer.
                    HtmlTableCell cell1 = new HtmlTableCell();
                    cell1.Width = "9px";
                    row.Cells.Add(cell1);

                    HtmlTableCell cell2 = new HtmlTableCell();
                    cell2.Width = "120px";
                    cell2.Align = "Left";

                    Label lbl = new Label();
                    lbl.ID = "lbl_Level" + i.ToString();
                    lbl.Text = "Conversion To " + dsUOMMaster.Tables[0].Rows[i][1].ToString() + " :";
                    lbl.CssClass = "tblLabel";
                    lbl.EnableViewState = true;
                    lbl.Width = 110;
                    lbl.Attributes.Add("runat", "server");

                    cell2.Controls.Add(lbl);
                    row.Cells.Add(cell2);

                    HtmlTableCell cell3 = new HtmlTableCell();
                    cell3.Width = "250px";
                    cell3.Align = "Left";
  

                    TextBox Txt = new TextBox();
                    // This id ties the box to Page_Load, btnUpdate_Click and dtMasterInfo, which
                    // all find it as txtBPC_Level plus the UOM row index.
                    Txt.ID = "txtBPC_Level" + i.ToString();
                    Txt.CssClass = "txtbox";
                    Txt.Width = 150;
                    Txt.EnableViewState = true;
                    Txt.Attributes.Add("runat", "server");

                    cell3.Controls.Add(Txt);
                    row.Cells.Add(cell3);

                    
                    // Client-side filter that lets only digits and dots be typed; text with
                    // several dots can still reach the server.
                    AjaxControlToolkit.FilteredTextBoxExtender textBoxEx = new AjaxControlToolkit.FilteredTextBoxExtender();
                    textBoxEx.ID = "ftetxt_Level" + i.ToString();
                    textBoxEx.TargetControlID = Txt.UniqueID;
                    textBoxEx.ValidChars = "0123456789.";
                    textBoxEx.Enabled = true;

                    cell3.Controls.Add(textBoxEx);
                    row.Cells.Add(cell3);

                    HtmlTableCell cell4 = new HtmlTableCell();
                    cell4.Width = "80px";
                    row.Cells.Add(cell4);



                    if (iCount == 2 || i + 1 == dsUOMMaster.Tables[0].Rows.Count)
                    {
                        tblBPC.Rows.Add(row);
                        iCount = 1;
                    }
                    else
                    {
                        iCount = iCount + 1;
                    }
                }
            }
        
    }

    /// <summary>
    /// Writes a marker row, carrying only a description, to the month's audit table. Failures are
    /// logged and swallowed, so auditing never stops a save or a delete.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = string.Empty;
        try
        {
            //Write Audit Logs into Monthly wise tabels
            String stre = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            // stre is a year-and-month suffix built in SQL, with a one-digit month padded by a
            // leading zero, so month 7 gives '07' after the four-digit year. The count here is '0'
            // when that month's table does not exist yet.
            String str = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + stre + "'");

            // A missing month table is created by prCreateMonthWiseTables before the insert.
            if (str == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }
            // The master id comes from the query string and the control name is the page file
            // name; operation, before and after values are left empty.
            strSql = "insert into SelsalixAuditLog_" + stre + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlSafe((string)Session["UserId"]) + "','" + SqlSafe(Request.QueryString["Id"]) + "',getdate(),'" + SqlSafe(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlSafe(ChangeDescription) + "','','','','" + SqlSafe((string)Session["IPAddress"]) + "','" + SqlSafe(Session.SessionID) + "')";
            GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Persists the form. It compares each tracked field's old value with the control's current
    /// value, builds ITEMMASTER, ITEMDETAILS and ITEMBPC rows, and writes them in one ODBC
    /// transaction. It then writes the posted copy of the item and its second-level posted row
    /// outside that transaction. Returns false on a caught exception or when the BPC and volume
    /// procedure does not report success; other problems only set ERRLABEL.
    /// </summary>
    private Boolean UpdateMaster()
    {
        Boolean ret = true;//To check the call to sp is proper or not
        string strControlName = string.Empty;
        string strTableName = string.Empty;
        DataSet dSMaster = new DataSet();
        DataTable dtMaster = new DataTable();
        string strColumnName = string.Empty;
        string strColumn = string.Empty;
        string strInsertCommonValue = string.Empty;
        string strUpdateCommonValue = string.Empty;
        string mItemColumn = string.Empty;
        string mItemDisplayColumn = string.Empty;
        string strItemAliasColumn = string.Empty;
        string strStringChange = string.Empty;
        int increment_Value = 0;
        string strMasterId = string.Empty;
        string strDynQuery = string.Empty;
        string strGroupId = string.Empty;
        string strControlValue = string.Empty;
        string strGroupName = string.Empty;
        string strGroupAlias = string.Empty;
        string strItemCode = string.Empty;
        int bpclength = 0;
        string strCompetitorChange = string.Empty;
        bool ret1 = true;
        string componyvalue = string.Empty;
        string competitoritem = string.Empty;
        string strDisplayOrder = string.Empty;
        int intDisOrder = 1;
        string strGroupValue = string.Empty;

        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction objTrans = null;

        // Local connection, separate from the page field, opened only once the statements are
        // ready.
        OdbcConnection con = new OdbcConnection();
        con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        // The new BPC and volume are captured here for the change procedure that runs after the
        // writes.
        string strBpc = txtBPCase.Text.Trim();
        string strVolume = txtVolume.Text.Trim();

        //used for checking the item is already posted
        OdbcCommand cmdc = new OdbcCommand();

        // Counts of existing rows in the two second-level posted tables, taken before any write;
        // they later decide whether the posted row is copied whole or updated. The Id parameter
        // must be present, even if empty, because ToString is called on it here outside the try.
        strSqlQuery = "Select count(*) from PItem where ItemId='" + SqlSafe(Request.QueryString["Id"].ToString()) + "'";
        string iCount = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

        strSqlQuery = "Select count(*) from PItemCompetition where ItemId='" + SqlSafe(Request.QueryString["Id"].ToString()) + "'";
        string iCompCount = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        //end of checking the item is already posted

        try
        {
            // Without the tracking table nothing is written, and only an error message is shown.
            if (ViewState["dtMasterInfo"]!=null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                // To Update the after values into the class
                for (int iCount1 = 0; iCount1 < dtMasterInfo.Rows.Count; iCount1++)
                {
                    // Fills NewValue from the control each row names. Rows without a control name,
                    // such as HierarchyID, keep the value set on load.
                    strControlName = dtMasterInfo.Rows[iCount1]["ControlName"].ToString();
                    if (strControlName != "")
                    {
                        Control ctrl = this.FindControl(strControlName);

                        if (ctrl != null)
                        {
                            // The control type decides the stored text: a text box gives its text,
                            // a check box '1' or '0', a list its selected value. RadioButton
                            // derives from CheckBox, so the check-box branch excludes radios and
                            // they reach their own branch.
                            if (ctrl is TextBox)
                            {
                                TextBox txt = (TextBox)ctrl;
                                dtMasterInfo.Rows[iCount1]["NewValue"] = txt.Text;
                            }
                            else if (ctrl is CheckBox && !(ctrl is RadioButton))
                            {
                                CheckBox chk = (CheckBox)ctrl;
                                if (chk.Checked == true)
                                {
                                    dtMasterInfo.Rows[iCount1]["NewValue"] = '1';
                                }
                                else
                                {
                                    dtMasterInfo.Rows[iCount1]["NewValue"] = '0';
                                }
                            }
                            else if (ctrl is DropDownList)
                            {
                                DropDownList ddl = (DropDownList)ctrl;
                                dtMasterInfo.Rows[iCount1]["NewValue"] = ddl.SelectedValue;
                            }
                            else if (ctrl is RadioButton)
                            {
                                // Both radio rows store '1' when gram is checked and '0'
                                // otherwise, matching the old values written on load.
                                if (rdBtnGram.Checked == true)
                                {
                                    dtMasterInfo.Rows[iCount1]["NewValue"] = '1';
                                }
                                else
                                {
                                    dtMasterInfo.Rows[iCount1]["NewValue"] = '0';
                                }
                            }
                        }
                    }
                }
                               
                // On an add, the new id is whatever GetIntID returns for MAX(ID), left-padded with
                // zeros to 15 characters, so 128 becomes '000000000000128'.
                if (Request.QueryString["Id"] != "")
                {
                    strMasterId = Request.QueryString["Id"].ToString();
                }
                else
                {                   
                    strSqlQuery = "select MAX(ID) from ItemMASTER";
                    increment_Value = GetId.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery, false);
                    strMasterId = increment_Value.ToString().Trim().PadLeft(15, '0');
                }

                // Digit count of the largest numeric id, used as the width of the sequence
                // prefixes below; a largest id of 128 gives 3.
                strSqlQuery = "select len(max(cast(id as int))) from itemmaster";
                strItemCode = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                if (strItemCode != "")
                {
                    bpclength = Convert.ToInt32(strItemCode);
                }
                // Next display order: one past the current maximum, or 1 for an empty table. It is
                // written to ITEMMASTER and used in the sequence prefixes.
                strSqlQuery = "SELECT MAX(DISPLAYORDER) FROM ITEMMASTER";
                strDisplayOrder = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                if (strDisplayOrder != "")
                {
                    intDisOrder = Convert.ToInt32(strDisplayOrder);
                    intDisOrder++;
                }
                else
                {
                    intDisOrder = 1;
                }
                                
                //To get the Competitor information.
                strSqlQuery = "select case when IsCompetitor = 0 then 'PItemMaster' else 'PItemMasterCompetition' end from companymaster where id= '" + SqlSafe(ddlCompany.SelectedValue) + "'";
                // The posted table for the selected company: PItemMaster for a regular company and
                // PItemMasterCompetition for a competitor. competitoritem is set to the other one.
                componyvalue = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                if (componyvalue.ToUpper() == "PITEMMASTER")
                {
                    competitoritem = "PItemMasterCompetition";
                }
                else
                {
                    competitoritem = "PItemMaster";
                }
                //End of Code

                #region Fetch the Old Company value.

                //To check whether the company change moves the item between regular and competitor items
                DataRow[] dr = dtMasterInfo.Select("ColumnName = 'CompanyId'");
                // ret1 is true only when an existing item's old and new companies differ in
                // IsCompetitor, which means the posted row must move tables. An add, or an empty
                // old company, gives false.
                if (dr[0]["OldValue"].ToString().Trim() == "")
                {
                    ret1 = false;
                }
                else
                {
                    strSqlQuery = "select case when Old.IsCompetitor = new.IsCompetitor then '0' else '1' end from "
                       + "(select IsCompetitor from companymaster where id= '" + SqlSafe(dr[0]["OldValue"].ToString().Trim()) + "') as Old,"
                           + "(select IsCompetitor from companymaster where id= '" + SqlSafe(ddlCompany.SelectedValue) + "') as new";
                    strCompetitorChange = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                    if (strCompetitorChange == "0")
                    {
                        ret1 = false;
                    }
                    else
                    {
                        ret1 = true;
                    }
                }
                //End of Code
                #endregion

                DataSet dsMaster = new DataSet();
                // Empty table shaped like the posted table, with all columns untyped text. Its one
                // row, drwItem, collects every posted value as the tables below are processed.
                DataTable dtItem = new DataTable();
                strSqlQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + componyvalue + "'";
                dsMaster = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);

                dtItem.TableName = componyvalue;

                for (int i = 0; i < dsMaster.Tables[0].Rows.Count; i++)
                {
                    dtItem.Columns.Add(dsMaster.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                }

                DataRow drwItem = dtItem.NewRow();
               
                // Distinct table names from the tracking table. Each gets a DataTable with its
                // real column list and is filled differently for the detail, BPC and master
                // tables.
                DataTable dtTableName = dtMasterInfo.DefaultView.ToTable(true, new string[] { "TableName" });

                for (int c = 0; c < dtTableName.Rows.Count; c++)
                {
                    strTableName = dtTableName.Rows[c][0].ToString().ToUpper();

                    DataRow[] dr1 = dtMasterInfo.Select("TableName = '" + strTableName + "'");

                    strSqlQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName + "'";
                    dsMaster = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);

                    dtMaster = new DataTable();

                    dtMaster.TableName = strTableName;

                    for (int i = 0; i < dsMaster.Tables[0].Rows.Count; i++)
                    {
                        dtMaster.Columns.Add(dsMaster.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                    }

                    if (dr1.Length >= 1)
                    {
                        if (strTableName.ToUpper().Contains("DETAILS"))
                        {
                            // One detail row per changed group, holding the new subgroup id, the
                            // upper-cased group id and the item id. The subgroup's name and alias
                            // then fill the posted columns named after the group; column lookups
                            // on a DataTable here ignore case.
                            foreach (DataRow dr12 in dr1)
                            {
                                strColumnName = dr12["ColumnName"].ToString();

                                if (dr12["OldValue"].ToString().Trim() != dr12["NewValue"].ToString().Trim())
                                {
                                    DataRow drw = dtMaster.NewRow();
                                    drw[strColumnName] = dr12["NewValue"].ToString();
                                    drw["GroupId"] = dr12["GroupId"].ToString().ToUpper();
                                    drw["ItemId"] = strMasterId;
                                    dtMaster.Rows.Add(drw);
                                    
                                    string grpname = dr12["GroupId"].ToString();
                                    if (drwItem.Table.Columns.Contains(grpname + "Id"))
                                    {
                                        drwItem[grpname + "Id"] = dr12["NewValue"].ToString();

                                        if (dr12["NewValue"].ToString() != "")
                                        {
                                            strSqlQuery = "Select Name,Alias from subgroupmaster where id='" + SqlSafe(dr12["NewValue"].ToString()) + "'";
                                            DataSet dssubgroup = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                                            if (drwItem.Table.Columns.Contains(grpname))
                                            {
                                                drwItem[grpname] = dssubgroup.Tables[0].Rows[0]["Name"].ToString();
                                            }

                                            if (drwItem.Table.Columns.Contains(grpname + "Alias"))
                                            {
                                                drwItem[grpname + "Alias"] = dssubgroup.Tables[0].Rows[0]["Alias"].ToString();
                                            }


                                            if (grpname.ToUpper() == "ITEMSIZE")
                                            {
                                                if (drwItem.Table.Columns.Contains("SIZESEQUENCE")) //added to get the display order
                                                {
                                                    // For item size the sequence number comes from
                                                    // SIZESEQUENCE.
                                                    strSqlQuery = "SELECT A.SEQUENCE FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) " +
                                                       "AS A WHERE A.SUBGROUPID = '" + SqlSafe(dr12["NewValue"].ToString()) + "'";
                                                    strGroupName = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                                                    drwItem["SIZESEQUENCE"] = strGroupName;
                                                }
                                                
                                                if (drwItem.Table.Columns.Contains(grpname.ToUpper() + "ALIASSEQUENCE"))
                                                {
                                                    // Prefix format: REPLICATE repeats '00000' plus the
                                                    // sequence three times, and RIGHT keeps bpclength
                                                    // characters. Sequence 7 with bpclength 3 gives
                                                    // '000007000007000007', then '007', so the result is
                                                    // '{007}' followed by the alias.
                                                    strSqlQuery = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + bpclength + ") + '}' + '" + SqlSafe(dssubgroup.Tables[0].Rows[0]["Alias"].ToString()) + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) " +
                                                       "AS A WHERE A.SUBGROUPID = '" + SqlSafe(dr12["NewValue"].ToString()) + "'";
                                                    strGroupAlias = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                                                    drwItem[grpname.ToUpper() + "ALIASSEQUENCE"] = strGroupAlias;
                                                }
                                                if (drwItem.Table.Columns.Contains(grpname.ToUpper() + "SEQUENCE"))
                                                {
                                                    strSqlQuery = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + bpclength + ") + '}' + '" + SqlSafe(dssubgroup.Tables[0].Rows[0]["Name"].ToString()) + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) " +
                                                       "AS A WHERE A.SUBGROUPID = '" + SqlSafe(dr12["NewValue"].ToString()) + "'";
                                                    strGroupName = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                                                    drwItem[grpname.ToUpper() + "SEQUENCE"] = strGroupName;
                                                }

                                            }
                                            else
                                            {
                                                //To check if already group(flavor,itemgroup,etc) with the same alias is present or not.
                                                if (drwItem.Table.Columns.Contains(grpname.ToUpper() + "ALIASSEQUENCE"))
                                                {
                                                    // Other groups reuse the sequence already stored for
                                                    // the same subgroup in the posted table, so items
                                                    // that share a group share its prefix.
                                                    strSqlQuery = "SELECT  TOP 1 " + grpname.ToUpper() + "ALIASSEQUENCE FROM " + componyvalue + " WHERE " + grpname.ToUpper() + "ID = '" + SqlSafe(dr12["NewValue"].ToString()) + "'";

                                                    strGroupAlias = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                                                    if (strGroupAlias == "")//if page is a add operation
                                                    {
                                                        // With no stored sequence, the prefix is built from
                                                        // the next display order instead: display order 42
                                                        // with bpclength 3 gives '{042}' plus the alias.
                                                        strSqlQuery = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + intDisOrder + " AS VARCHAR),3)," + bpclength + ") + '}' + '" + SqlSafe(dssubgroup.Tables[0].Rows[0]["Alias"].ToString()) + "'";
                                                        strGroupAlias = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                                                    }

                                                    drwItem[grpname.ToUpper() + "ALIASSEQUENCE"] = strGroupAlias;
                                                }
                                                if (drwItem.Table.Columns.Contains(grpname.ToUpper() + "SEQUENCE"))
                                                {
                                                    strSqlQuery = "SELECT  TOP 1 " + grpname.ToUpper() + "SEQUENCE FROM " + componyvalue + " WHERE " + grpname.ToUpper() + "ID = '" + SqlSafe(dr12["NewValue"].ToString()) + "'";

                                                    strGroupName = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                                                    if (strGroupName == "")//if page is a add operation
                                                    {
                                                        strSqlQuery = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + intDisOrder + " AS VARCHAR),3)," + bpclength + ") + '}' + '" + SqlSafe(dssubgroup.Tables[0].Rows[0]["Name"].ToString()) + "'";
                                                        strGroupName = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                                                    }

                                                    drwItem[grpname.ToUpper() + "SEQUENCE"] = strGroupName;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        else if (strTableName.ToUpper().Contains("ITEMBPC"))
                        {
                            // Changed BPC rows only. txtBPCase becomes LevelId 1 and the posted
                            // BPC. Other boxes take the last character of their name as LevelId,
                            // which covers levels 2 to 9, and fill posted BPC1, BPC2 and so on in
                            // the order the changed rows appear.
                            int iLevel = 1;
                            foreach (DataRow dr12 in dr1)
                            {
                                strColumnName = dr12["ColumnName"].ToString();

                                if (dr12["OldValue"].ToString().Trim() != dr12["NewValue"].ToString().Trim())
                                {
                                    DataRow drw = dtMaster.NewRow();
                                    drw[strColumnName] = dr12["NewValue"].ToString();

                                    if (dr12["ControlName"].ToString() == "txtBPCase")
                                    {
                                        drw["LevelId"] = "1";

                                        if (drwItem.Table.Columns.Contains("BPC"))
                                        {
                                            drwItem["BPC"] = dr12["NewValue"].ToString();
                                        }
                                    }
                                    else
                                    {
                                        drw["LevelId"] = dr12["ControlName"].ToString().Substring(dr12["ControlName"].ToString().Length - 1);
                                        if (drwItem.Table.Columns.Contains("BPC" + iLevel.ToString()))
                                        {
                                            drwItem["BPC" + iLevel.ToString()] = dr12["NewValue"].ToString();
                                        }
                                        iLevel = iLevel + 1;
                                    }
                                    
                                    drw["ItemId"] = strMasterId;
                                    dtMaster.Rows.Add(drw);

                                }
                            }
                        }
                        else
                        {
                            // ITEMMASTER gets one row. DisplayOrder, id, name, hierarchy, alias,
                            // reporting UOM and company are always written; any other column is
                            // written only when its value changed.
                            DataRow drw = dtMaster.NewRow();
                            if (strTableName.ToUpper().Trim() == "ITEMMASTER")
                            {
                                drw["DisplayOrder"] = Convert.ToString(intDisOrder);
                            }
                            foreach (DataRow dr12 in dr1)
                            {
                                
                                strColumnName = dr12["ColumnName"].ToString();

                                if ((strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "ID") || strColumnName.ToUpper() == "ITEMID") //To save the Id and the ItemId
                                {
                                    drw[strColumnName] = strMasterId;

                                    if (drwItem.Table.Columns.Contains("ITEMID"))
                                    {
                                        drwItem["ITEMID"] = strMasterId;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "NAME")
                                {
                                    
                                    // The name also fills the posted Item column and ITEMSEQUENCE,
                                    // the latter with the display-order prefix.
                                    strItemCode = dr12["NewValue"].ToString();
                                    drw[strColumnName] = strItemCode;
                                    if (drwItem.Table.Columns.Contains("Item"))
                                    {                                        
                                        drwItem["Item"] = strItemCode;
                                    }
                                    if (drwItem.Table.Columns.Contains("ITEMSEQUENCE"))
                                    {
                                        strSqlQuery = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + intDisOrder + " AS VARCHAR),3)," + bpclength + ") + '}' + '" + SqlSafe(strItemCode) + "'";
                                        strDisplayOrder = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                                        drwItem["ITEMSEQUENCE"] = strDisplayOrder;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "HIERARCHYID")
                                {
                                    strItemCode = dr12["NewValue"].ToString();
                                    drw[strColumnName] = strItemCode;

                                    if (drwItem.Table.Columns.Contains(strColumnName))
                                    {
                                        drwItem[strColumnName] = strItemCode;
                                    }
                                    
                                    // A non-empty hierarchy id is expanded through
                                    // fnGetProductParent joined with the level names. Each level
                                    // name L fills posted columns L+'Id', L and L+'Alias' from the
                                    // user code, user name and short name.
                                    if (strItemCode != "")
                                    {
                                        strSqlQuery = "select usercode,username,shortname,levelname from " +
                                                     "(select usercode,username,shortname from fnGetProductParent('" + SqlSafe(strItemCode) + "')) as A," +
                                                     "(select levelname,childid,ProductHierarchy.LevelId from ProductLevelSequence,ProductHierarchy where ProductLevelSequence.LevelId = ProductHierarchy.LevelId) as B " +
                                                     "where A.USERCODE = b.ChildId";
                                        DataSet dssubgroup = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                                        for (int j = 0; j < dssubgroup.Tables[0].Rows.Count; j++ )
                                        {
                                            strGroupId = dssubgroup.Tables[0].Rows[j][3].ToString();

                                            if (drwItem.Table.Columns.Contains(strGroupId + "Id"))
                                            {
                                                drwItem[strGroupId + "Id"] = dssubgroup.Tables[0].Rows[j][0].ToString();
                                            }
                                            if (drwItem.Table.Columns.Contains(strGroupId))
                                            {
                                                drwItem[strGroupId] = dssubgroup.Tables[0].Rows[j][1].ToString();
                                            }
                                            if (drwItem.Table.Columns.Contains(strGroupId + "Alias"))
                                            {
                                                drwItem[strGroupId + "Alias"] = dssubgroup.Tables[0].Rows[j][2].ToString();
                                            }
                                        }
                                        strGroupId = "";
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "ALIAS")
                                {
                                    strGroupAlias = dr12["NewValue"].ToString();
                                    drw[strColumnName] = strGroupAlias;
                                    if (drwItem.Table.Columns.Contains("ItemAlias"))
                                    {
                                        drwItem["ItemAlias"] = strGroupAlias;
                                    }
                                    if (drwItem.Table.Columns.Contains("ITEMALIASSEQUENCE"))
                                    {
                                        strSqlQuery = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + intDisOrder + " AS VARCHAR),3)," + bpclength + ") + '}' + '" + SqlSafe(strGroupAlias) + "'";
                                        strDisplayOrder = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                                        drwItem["ITEMALIASSEQUENCE"] = strDisplayOrder;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "REPORTINGUOMID")
                                {
                                    string rptUOMId = dr12["NewValue"].ToString();
                                    drw[strColumnName] = rptUOMId;

                                    if (drwItem.Table.Columns.Contains(strColumnName))
                                    {
                                        drwItem[strColumnName] = rptUOMId;
                                    }

                                    // The posted row also gets the unit's description here, and
                                    // the company's name in the branch below.
                                    if (drwItem.Table.Columns.Contains("REPORTINGUOM"))
                                    {
                                        strSqlQuery = "select UOMDescription from uommaster where id='" + SqlSafe(rptUOMId) + "'";
                                        strGroupName = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                                        drwItem["REPORTINGUOM"] = strGroupName;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strColumnName.ToUpper() == "COMPANYID")
                                {
                                    string company = dr12["NewValue"].ToString();
                                    drw[strColumnName] = company;

                                    if (drwItem.Table.Columns.Contains(strColumnName))
                                    {
                                        drwItem[strColumnName] = company;
                                    }

                                    if (drwItem.Table.Columns.Contains("COMPANY"))
                                    {
                                        strSqlQuery = "select Name from CompanyMaster where id='" + SqlSafe(company) + "'";
                                        strGroupName = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                                        drwItem["COMPANY"] = strGroupName;
                                    }
                                }
                                else if (dr12["OldValue"].ToString().Trim() != dr12["NewValue"].ToString().Trim())
                                {
                                    drw[strColumnName] = dr12["NewValue"].ToString();

                                    if (drwItem.Table.Columns.Contains(strColumnName))
                                    {
                                        drwItem[strColumnName] = dr12["NewValue"].ToString();
                                    }                                    
                                }
                            }

                            dtMaster.Rows.Add(drw);
                            
                        }
                    }
                    dSMaster.Tables.Add(dtMaster);
                }
                dtItem.Rows.Add(drwItem);

                DataSet dsUOMMaster = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");

                // When no ITEMBPC rows were tracked, a row is made here for every conversion
                // level: level 1 takes ITEMMASTER's BottlePerCase and the others 1, and the posted
                // BPC columns are set to match.
                if (dSMaster.Tables["ITEMBPC"] == null)
                {
                    strSqlQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'ITEMBPC'";
                    dsMaster = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                    DataTable dt = new DataTable();
                    dt.TableName = "ITEMBPC";
                    for (int i = 0; i < dsMaster.Tables[0].Rows.Count; i++)
                    {
                        dt.Columns.Add(dsMaster.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                    }

                    for (int i = 1; i < dsUOMMaster.Tables[0].Rows.Count; i++)
                    {
                        DataRow drw = dt.NewRow();
                        drw["LevelId"] = i.ToString();
                        drw["ItemId"] = strMasterId;

                        if (i == 1)
                        {
                            drw["BPC"] = dSMaster.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                            if (drwItem.Table.Columns.Contains("BPC"))
                            {
                                drwItem["BPC"] = dSMaster.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                            }
                        }
                        else
                        {
                            drw["BPC"] = "1";
                            if (drwItem.Table.Columns.Contains("BPC" + (i - 1).ToString()))
                            {
                                drwItem["BPC" + (i - 1).ToString()] = "1";
                            }
                        }


                        dt.Rows.Add(drw);
                    }
                    dSMaster.Tables.Add(dt);
                }

                con.Open();
                // Read-uncommitted transaction for the core writes. The posted-table writes later
                // go through GetId, not through this command.
                objTrans = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                cmd.Connection = con;
                cmd.Transaction = objTrans;
                cmdc.Connection = con;

                //Posting Master and Inserting Master and Details records.
                // All Masters and Detail tables are handled in the same loop
                for (int iTab = 0; iTab < dSMaster.Tables.Count; iTab++)
                {
                    // Every row of every prepared table becomes one SQL statement. For each column
                    // the value goes into up to four strings: the column list and values of an
                    // INSERT, the SET list of an UPDATE, and change text for the audit log.
                    // mItemColumn and mItemDisplayColumn collect the same values for the posted
                    // row.
                    for (int iRow = 0; iRow < dSMaster.Tables[iTab].Rows.Count; iRow++)
                    {
                        strColumn = "";
                        strInsertCommonValue = "";
                        strUpdateCommonValue = "";
                        strStringChange = "";
                        strSqlQuery = "";

                        for (int iCol = 0; iCol < dSMaster.Tables[iTab].Columns.Count; iCol++)
                        {
                            string strCol = dSMaster.Tables[iTab].Columns[iCol].ColumnName;

                            // Id and ItemId always take the master id and appear only in the
                            // INSERT strings, since an UPDATE finds its row by id instead.
                            if ((dSMaster.Tables[iTab].TableName.ToUpper() == "ITEMMASTER" && strCol.ToUpper() == "ID") || strCol.ToUpper() == "ITEMID") //To save the Id and the ItemId
                            {
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "'" + SqlSafe(strMasterId) + "',";

                                if (strCol.ToUpper() != "ID" && dtItem.Columns.Contains(strCol) && !mItemColumn.Contains(strCol))
                                {
                                    mItemColumn = mItemColumn + strCol + ",";
                                    mItemDisplayColumn = mItemDisplayColumn + "'" + SqlSafe(strMasterId) + "',";
                                }
                            }
                            else if (strCol.ToUpper() == "ALIAS") //Getting the alias value
                            {
                                strControlValue = dSMaster.Tables[iTab].Rows[iRow][iCol].ToString();
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "'" + SqlSafe(strControlValue) + "',";
                                strStringChange = strStringChange + strCol + " : " + strControlValue + ",";
                                strUpdateCommonValue = strUpdateCommonValue + strCol + " = '" + SqlSafe(strControlValue) + "',";

                                if (dtItem.Columns.Contains("Item" + strCol) && !mItemColumn.Contains("Item" + strCol))
                                {
                                    mItemColumn = mItemColumn + "Item" + strCol + ",";
                                    mItemDisplayColumn = mItemDisplayColumn + "'" + SqlSafe(strControlValue) + "',";
                                    strItemAliasColumn = strItemAliasColumn + "Item" + strCol + " = '" + SqlSafe(strControlValue) + "',";
                                }
                            }
                            else if (strCol.ToUpper() == "LASTEDITDATE")
                            {
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "getdate(),";
                                strUpdateCommonValue = strUpdateCommonValue + strCol + " = getdate(),";

                                if (dtItem.Columns.Contains(strCol) && !mItemColumn.Contains(strCol))
                                {
                                    mItemColumn = mItemColumn + strCol + ",";
                                    mItemDisplayColumn = mItemDisplayColumn + "getdate(),";
                                    strItemAliasColumn = strItemAliasColumn + strCol + " = getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && strCol.ToUpper() == "EDITEDBY")
                            {
                                // EditedBy is stamped on edits as the session id and user id
                                // joined by '|'; the posted copy gets only the user id.
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                strUpdateCommonValue = strUpdateCommonValue + strCol + " = '" + Session.SessionID + "|" + (string)Session["UserId"] + "',";

                                if (dtItem.Columns.Contains(strCol) && !mItemColumn.Contains(strCol))
                                {
                                    mItemColumn = mItemColumn + strCol + ",";
                                    mItemDisplayColumn = mItemDisplayColumn + "'" + (string)Session["UserId"] + "',";
                                    strItemAliasColumn = strItemAliasColumn + strCol + " = '" + (string)Session["UserId"] + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && strCol.ToUpper() == "CREATEDBY")
                            {
                                // The created and deleted stamps go only into INSERT strings. On
                                // an edit they therefore reach the database only through a detail
                                // or BPC row inserted during that edit.
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";

                                if (dtItem.Columns.Contains(strCol) && !mItemColumn.Contains(strCol))
                                {
                                    mItemColumn = mItemColumn + strCol + ",";
                                    mItemDisplayColumn = mItemDisplayColumn + "'" + (string)Session["UserId"] + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && strCol.ToUpper() == "CREATEDDATE")
                            {
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "getdate(),";

                                if (dtItem.Columns.Contains(strCol) && !mItemColumn.Contains(strCol))
                                {
                                    mItemColumn = mItemColumn + strCol + ",";
                                    mItemDisplayColumn = mItemDisplayColumn + "getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && strCol.ToUpper() == "DELETEDBY")
                            {
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";

                                if (dtItem.Columns.Contains(strCol) && !mItemColumn.Contains(strCol))
                                {
                                    mItemColumn = mItemColumn + strCol + ",";
                                    mItemDisplayColumn = mItemDisplayColumn + "'" + (string)Session["UserId"] + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && strCol.ToUpper() == "DELETEDDATE")
                            {
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "getdate(),";

                                if (dtItem.Columns.Contains(strCol) && !mItemColumn.Contains(strCol))
                                {
                                    mItemColumn = mItemColumn + strCol + ",";
                                    mItemDisplayColumn = mItemDisplayColumn + "getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && strCol.ToUpper() == "DELETEFLAG")
                            {
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "'1',";

                                if (dtItem.Columns.Contains(strCol) && !mItemColumn.Contains(strCol))
                                {
                                    mItemColumn = mItemColumn + strCol + ",";
                                    mItemDisplayColumn = mItemDisplayColumn + "'1',";
                                }
                            }
                            else if (dSMaster.Tables[iTab].TableName.ToUpper() == "ITEMBPC")
                            {
                                // BPC rows write every column, empty ones included.
                                strControlValue = dSMaster.Tables[iTab].Rows[iRow][iCol].ToString();
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "'" + SqlSafe(strControlValue) + "',";
                                strStringChange = strStringChange + strCol + " : " + strControlValue + ",";
                                strUpdateCommonValue = strUpdateCommonValue + strCol + " = '" + SqlSafe(strControlValue) + "',";
                            }
                            else if (dSMaster.Tables[iTab].Rows[iRow][iCol].ToString() != "")
                            {
                                strControlValue = dSMaster.Tables[iTab].Rows[iRow][iCol].ToString();
                                strColumn = strColumn + strCol + ",";
                                strInsertCommonValue = strInsertCommonValue + "'" + SqlSafe(strControlValue) + "',";
                                strStringChange = strStringChange + strCol + " : " + strControlValue + ",";
                                strUpdateCommonValue = strUpdateCommonValue + strCol + " = '" + SqlSafe(strControlValue) + "',";
                            }
                            else
                            {
                                // Empty values are skipped unless the column is listed in the
                                // MasterColumnWithBlankValue setting. The list is upper-cased and
                                // wrapped in commas so that only whole names match:
                                // 'ERPCODE,ALIAS' becomes ',ERPCODE,ALIAS,', and ErpCode matches
                                // ',ERPCODE,'. Such columns go only into the INSERT strings.
                                strSqlQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                strGroupValue = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                                strGroupValue = strGroupValue.ToUpper();
                                if (!strGroupValue.StartsWith(","))
                                {
                                    strGroupValue = "," + strGroupValue;
                                }
                                if (!strGroupValue.EndsWith(","))
                                {
                                    strGroupValue = strGroupValue + ",";
                                }
                                if (strGroupValue.Contains("," + strCol.ToUpper() + ","))
                                {
                                    strControlValue = dSMaster.Tables[iTab].Rows[iRow][iCol].ToString();
                                    strColumn = strColumn + strCol + ",";
                                    strInsertCommonValue = strInsertCommonValue + "'" + SqlSafe(strControlValue) + "',";
                                    strStringChange = strStringChange + strCol + " : " + strControlValue + ",";
                                }
                            }
                        }

                        // Each list was built with a trailing comma, which is removed here.
                        if (strColumn.Length > 0)
                        {
                            strColumn = strColumn.Substring(0, strColumn.Length - 1);
                        }
                        if (strInsertCommonValue.Length > 0)
                        {
                            strInsertCommonValue = strInsertCommonValue.Substring(0, strInsertCommonValue.Length - 1);
                        }
                        if (strUpdateCommonValue.Length > 0)
                        {
                            strUpdateCommonValue = strUpdateCommonValue.Substring(0, strUpdateCommonValue.Length - 1);
                        }
                        if (strStringChange.Length > 0)
                        {
                            strStringChange = strStringChange.Substring(0, strStringChange.Length - 1);
                        }

                        strSqlQuery = "";
                        // On an edit, a detail or BPC row is inserted when no row exists for that
                        // group or level and updated otherwise; the master row is updated by id.
                        // On an add every prepared row is inserted.
                        if (Request.QueryString["Id"] != "")//using update code
                        {
                            if (dSMaster.Tables[iTab].TableName.ToUpper().Contains("DETAILS") || dSMaster.Tables[iTab].TableName.ToUpper() == "ITEMBPC")
                            {
                                strDynQuery = "";
                                if (dSMaster.Tables[iTab].TableName.ToUpper().Contains("DETAILS"))
                                {
                                    strSqlQuery = "select count(*) from " + dSMaster.Tables[iTab].TableName + " where Itemid ='" + SqlSafe(Request.QueryString["Id"].ToString()) +
                                        "' and groupid = '" + SqlSafe(dSMaster.Tables[iTab].Rows[iRow]["GroupId"].ToString()) + "'";

                                    cmd.CommandText = strSqlQuery;
                                    cmd.CommandTimeout = 0;
                                    object value = cmd.ExecuteScalar();
                                    if (value != null && value != DBNull.Value)
                                        strDynQuery = value.ToString();
                                }
                                else if (dSMaster.Tables[iTab].TableName.ToUpper().Contains("ITEMBPC"))
                                {
                                    strSqlQuery = "select count(*) from " + dSMaster.Tables[iTab].TableName + " where Itemid ='" + SqlSafe(Request.QueryString["Id"].ToString()) +
                                        "' and LevelId = '" + SqlSafe(dSMaster.Tables[iTab].Rows[iRow]["LevelId"].ToString()) + "'";                                                

                                    cmd.CommandText = strSqlQuery;
                                    cmd.CommandTimeout = 0;
                                    object value = cmd.ExecuteScalar();
                                    if (value != null && value != DBNull.Value)
                                        strDynQuery = value.ToString();
                                }

                                strSqlQuery = "";
                                
                                if (strDynQuery == "0")//inserting new master
                                {
                                    if (strColumn != "")
                                    {
                                        strSqlQuery = "Insert into " + dSMaster.Tables[iTab].TableName + " (" + strColumn + ") Values(" + strInsertCommonValue + ") ";
                                    }
                                }
                                else if(strUpdateCommonValue!= "")
                                {
                                    if (dSMaster.Tables[iTab].TableName.ToUpper() == "ITEMBPC")
                                    {
                                        strSqlQuery = "Update " + dSMaster.Tables[iTab].TableName + " set " + strUpdateCommonValue + " where ItemId='" + SqlSafe(Request.QueryString["Id"].ToString()) + "' and levelid = '" + SqlSafe(dSMaster.Tables[iTab].Rows[iRow]["LevelId"].ToString()) + "'";
                                    }
                                    else
                                    {
                                        strSqlQuery = "Update " + dSMaster.Tables[iTab].TableName + " set " + strUpdateCommonValue + " where ItemId='" + SqlSafe(Request.QueryString["Id"].ToString()) + "' and groupid = '" + SqlSafe(dSMaster.Tables[iTab].Rows[iRow]["GroupId"].ToString()) + "'";
                                    }
                                }                                            
                                
                            }                                       
                            else if (strUpdateCommonValue != "")//update for master without detail
                            {
                                strSqlQuery = "Update " + dSMaster.Tables[iTab].TableName + " set " + strUpdateCommonValue + " where Id='" + SqlSafe(Request.QueryString["Id"].ToString()) + "'";
                            }
                        }
                        else if (strColumn != "")//add new master
                        {
                            strSqlQuery = "Insert into " + dSMaster.Tables[iTab].TableName + " (" + strColumn + ") Values(" + strInsertCommonValue + ") ";
                        }
                        if (strSqlQuery != "")
                        {
                            cmd.CommandText = strSqlQuery;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                            // Each executed statement is followed by an auditlog row whose text
                            // begins 'Insert', for updates as well as inserts.
                            if (strStringChange != "")
                            {
                                strStringChange = "Insert " + dSMaster.Tables[iTab].TableName + " through ItemDetails page with values," + strStringChange;
                                strSqlQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + SqlSafe(strStringChange) + "',convert(varchar,getdate(),120))";
                                cmd.CommandText = strSqlQuery;
                                cmd.ExecuteNonQuery();
                            }
                            strSqlQuery = "";
                        }
                    }
                }

                //START: To update item master with MDMID for MDM Integration.
                strSqlQuery = "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES  WHERE TABLE_NAME = 'SelsalixItemMDMIntegration'";
                // The MDM link is stored only when the link table exists and an MDMID came with
                // the request. An existing link for the item is updated; otherwise a link is
                // inserted.
                string strtblCount = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                if (Convert.ToInt32(strtblCount) > 0 && !string.IsNullOrEmpty(MDMID))
                {
                    strSqlQuery = "select count(*) from SelsalixItemMDMIntegration where ItemId ='" + SqlSafe(strMasterId) + "' ";

                    cmd.CommandText = strSqlQuery;
                    cmd.CommandTimeout = 0;
                    object value1 = cmd.ExecuteScalar();

                    if (value1 != null && value1 != DBNull.Value)
                        strDynQuery = value1.ToString();
                    strSqlQuery = "";
                    if (strDynQuery == "0")
                    {
                        strSqlQuery = "Insert into SelsalixItemMDMIntegration(ItemId,MDMId) values ('" + SqlSafe(strMasterId) + "','" + SqlSafe(MDMID) + "')";
                    }
                    else
                    {
                        strSqlQuery = "Update SelsalixItemMDMIntegration set MDMID = '" + SqlSafe(MDMID) + "' where ItemId = '" + SqlSafe(strMasterId) + "'";
                    }

                    if (strSqlQuery != "")
                    {
                        cmd.CommandText = strSqlQuery;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                    }
                }
                //END: To update item master with MDMID for MDM Integration.
                if (Request.QueryString["Id"] != "")
                {
                    // On an edit the change procedure receives the old values saved on load and
                    // the new ones. It runs through GetId, not on cmd; a first cell of '1' commits
                    // the transaction, and anything else rolls back and returns false.
                    string strOldBPC = Convert.ToString(Session["OldBPC"]);
                    string strOldVolume = Convert.ToString(Session["OldVolume"]);
                    
                    strSqlQuery = "exec prUpdateTransactionForItemBPCAndVolumnChange '" + SqlSafe(strMasterId) +
                        "','" + SqlSafe(strOldVolume) + "','" + SqlSafe(strVolume) + "','" + SqlSafe(strOldBPC) + "','" + SqlSafe(strBpc) + "'";

                    DataSet data = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);

                    if (data.Tables[0].Rows[0][0].ToString() == "1")
                    {
                        objTrans.Commit();
                    }
                    else
                    {
                        if (objTrans != null)
                        {
                            objTrans.Rollback();
                        }
                        con.Close();
                        ERRLABEL.Text = "Error while updating data,please contact admin.";
                        return false;
                    }
                }
                else
                {
                    // An add commits without running the procedure.
                    objTrans.Commit();
                }
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                // Audit entry after the commit, with an empty operation type, so the Id parameter
                // decides whether it is logged as an update or an insert.
                SelsalixAuditLogEntry(dtMasterInfo, strMasterId, "");
                
                strSqlQuery = "";

                #region To add columns to the insert/update string which are not changed.
                // Adds the remaining posted-row values. Non-empty ones go into both the insert and
                // update strings; empty ones go only into the insert, and only when listed in
                // MasterColumnWithBlankValue. The check looks for the column name followed by a
                // comma anywhere in the list.
                for (int iCol = 0; iCol < dtItem.Columns.Count; iCol++)
                {
                    if (!(mItemColumn.Contains(dtItem.Columns[iCol].ColumnName + ",")))
                    {
                        if (dtItem.Rows[0][iCol].ToString() != "")
                        {
                            mItemColumn = mItemColumn + dtItem.Columns[iCol].ColumnName + ",";
                            mItemDisplayColumn = mItemDisplayColumn + "'" + SqlSafe(dtItem.Rows[0][iCol].ToString()) + "',";
                            strItemAliasColumn = strItemAliasColumn + dtItem.Columns[iCol].ColumnName + " = '" + SqlSafe(dtItem.Rows[0][iCol].ToString()) + "',";
                        }
                        else
                        {
                            strSqlQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            strGroupValue = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                            strGroupValue = strGroupValue.ToUpper();
                            if (!strGroupValue.StartsWith(","))
                            {
                                strGroupValue = "," + strGroupValue;
                            }
                            if (!strGroupValue.EndsWith(","))
                            {
                                strGroupValue = strGroupValue + ",";
                            }
                            if (strGroupValue.Contains("," + dtItem.Columns[iCol].ColumnName.ToUpper() + ","))
                            {
                                mItemColumn = mItemColumn + dtItem.Columns[iCol].ColumnName + ",";
                                mItemDisplayColumn = mItemDisplayColumn + "'" + SqlSafe(dtItem.Rows[0][iCol].ToString()) + "',";
                            }                                    
                        }
                    }
                }
                #endregion
                if (mItemColumn.Length > 0)
                {
                    mItemColumn = mItemColumn.Substring(0, mItemColumn.Length - 1);
                }
                if (mItemDisplayColumn.Length > 0)
                {
                    mItemDisplayColumn = mItemDisplayColumn.Substring(0, mItemDisplayColumn.Length - 1);
                }
                if (strItemAliasColumn.Length > 0)
                {
                    strItemAliasColumn = strItemAliasColumn.Substring(0, strItemAliasColumn.Length - 1);
                }


                // An edit updates the posted row where it currently is: componyvalue when the
                // competitor flag did not change, competitoritem when it did. An add inserts into
                // componyvalue.
                if (Request.QueryString["Id"] != "")
                {
                    if (strItemAliasColumn != "")
                    {
                        if (ret1 == false)
                        {
                            strSqlQuery = "Update " + componyvalue + " set " + strItemAliasColumn + " where ItemId='" + SqlSafe(Request.QueryString["Id"].ToString()) + "'";
                        }
                        else
                        {
                            strSqlQuery = "Update " + competitoritem + " set " + strItemAliasColumn + " where ItemId='" + SqlSafe(Request.QueryString["Id"].ToString()) + "'";
                        }
                    }
                }
                else if (mItemColumn != "")//add new master
                {
                    strSqlQuery = "Insert into " + componyvalue + " (" + mItemColumn + ") Values(" + mItemDisplayColumn + ") ";
                }

                if (strSqlQuery != "")
                {
                    // A failed posted write is logged and shown, but the method still returns
                    // true.
                    bool bPosted = GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                    if (bPosted == false)
                    {
                        exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master.");
                        ERRLABEL.Text = "Error while updating posted data,please contact admin.";
                    }
                    else
                    {
                        // strPostedTable is the table just written. Its second-level table drops
                        // 'Master' from the name: PItemMaster becomes PItem and
                        // PItemMasterCompetition becomes PItemCompetition. When no second-level
                        // row was counted at the start, the whole row is copied using that table's
                        // column list without Id, built with FOR XML PATH, and the trailing comma
                        // is trimmed.
                        string strPostedTable = ret1 ? competitoritem : componyvalue;
                        if (int.Parse(strPostedTable.ToUpper() == "PITEMMASTER" ? iCount : iCompCount) == 0) // To check for posted exists or not
                        {
                            strSqlQuery = "SELECT SUBSTRING((SELECT COLUMN_NAME + ',' FROM INFORMATION_SCHEMA.COLUMNS WHERE " +
                                    "TABLE_NAME = '" + strPostedTable + "' and COLUMN_NAME <> 'Id' ORDER BY ORDINAL_POSITION FOR XML PATH('')),0,200000)";
                            string strmColumn = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                            strSqlQuery = "Insert into " + strPostedTable.Replace("PItemMaster", "PItem") + " select " + strmColumn.Substring(0, strmColumn.Length - 1) + " from " + strPostedTable + " where ItemId='" + SqlSafe(strMasterId) + "'";
                            GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                        }
                        else
                        {
                            // With an existing second-level row, the same statement is rerun
                            // against the second-level table. The first Replace already renames
                            // both tables, because PItemMaster is a prefix of
                            // PItemMasterCompetition.
                            strSqlQuery = strSqlQuery.Replace("PItemMaster", "PItem");
                            strSqlQuery = strSqlQuery.Replace("PItemMasterCompetition", "PItemCompetition");
                            GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                        }
                        // After a competitor-flag change, the posted row is copied from the old
                        // table into the new one using PItemMaster's column list, so both tables
                        // must share those columns, and is then deleted from the old table. An
                        // edit also runs prPostTransactions for the item.
                        if (ret1 == true)
                        {
                            //To Move the Item between Competitor and Regular
                            strSqlQuery = "SELECT SUBSTRING((SELECT COLUMN_NAME + ',' FROM INFORMATION_SCHEMA.COLUMNS WHERE " +
                                "TABLE_NAME = 'PItemMaster' and COLUMN_NAME <> 'Id' ORDER BY ORDINAL_POSITION FOR XML PATH('')),0,200000)";
                            string mItemcolumns = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                            mItemcolumns = mItemcolumns.Substring(0, mItemcolumns.Length - 1);

                            strSqlQuery = "insert into " + componyvalue + " select " + mItemcolumns + " FROM " + competitoritem + " WHERE ItemId='" + SqlSafe(strMasterId) + "'";
                            GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                            //To Delete from the old table
                            strSqlQuery = "DELETE FROM " + competitoritem + " WHERE ItemId='" + SqlSafe(strMasterId) + "'";
                            GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                            if (Request.QueryString["Id"] != "")
                            {
                                //To schedule price change for edition users
                                strSqlQuery = "exec prPostTransactions '" + SqlSafe(strMasterId) + "'";
                                bool bPostTrans = GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                                if (bPostTrans == false)
                                {
                                    exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master.Query:" + strSqlQuery);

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
        catch (Exception ex)
        {
            // Logs the exception and the last SQL built, rolls back when a transaction was opened,
            // and returns false.
            exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function", ex.ToString() );
            exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function", strSqlQuery);
            ret = false;
            if (objTrans != null)
            {
                objTrans.Rollback();
            }
            ERRLABEL.Text = "Error while updating data,please contact admin.";
        }
        return ret;
    }

    /// <summary>
    /// Same month-table audit insert as the one-argument overload, but with the caller's master id,
    /// operation type, and before and after values.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue ,string NewValue, string OperationType)
    {
        string strSql = string.Empty;

        try
        {
            //Write Audit Logs into Monthly wise tabels
            String stre = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            String str = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + stre + "'");

            if (str == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }
            strSql = "insert into SelsalixAuditLog_" + stre + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlSafe((string)Session["UserId"]) +"','" + SqlSafe(MasterId) + "',getdate(),'" + SqlSafe(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlSafe(ChangeDescription) + "','" + SqlSafe(OperationType) + "','" + SqlSafe(OldValue) + "','" + SqlSafe(NewValue) + "','" + SqlSafe((string)Session["IPAddress"]) + "','" + SqlSafe(Session.SessionID) + "')";
            GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Builds one-section before and after strings from the changed rows of a tracking table and
    /// passes them to the five-argument audit writer. An empty operation type on an existing id
    /// means update, any other type on an existing id means delete, and no id means insert.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strBeforeChanges = string.Empty;
        string strAfterChanges = string.Empty;

        try
        {
            strBeforeChanges = "";
            strAfterChanges = "";
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    //To get the Values for Log Entry
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        // Only rows whose trimmed old and new values differ are listed, keyed by
                        // GroupId when it is set and by column name otherwise.
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strBeforeChanges = strBeforeChanges + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strAfterChanges = strAfterChanges + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strBeforeChanges = strBeforeChanges + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strAfterChanges = strAfterChanges + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                    }

                    // Trace: changes of Alias a to b and BRAND x to y give 'Alias:a;BRAND:x;'. The
                    // prefix is added here, and below the last ';' is replaced by ']', ending as
                    // 'ItemDetails_U_[Alias:a;BRAND:x]'.
                    if (!string.IsNullOrEmpty(strBeforeChanges))
                    {
                        strBeforeChanges = "ItemDetails_U_[" + strBeforeChanges;
                    }
                    if (!string.IsNullOrEmpty(strAfterChanges))
                    {
                        strAfterChanges = "ItemDetails_U_[" + strAfterChanges;
                    }                    
                }
                else
                {
                    // Delete keeps only the old values, tagged _D_.
                    strAfterChanges = "";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strBeforeChanges = strBeforeChanges + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strBeforeChanges = strBeforeChanges + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(strBeforeChanges))
                    {
                        strBeforeChanges = "ItemDetails_D_[" + strBeforeChanges;
                    }
                }
            }
            else
            {
                // Insert keeps only the new values, tagged _I_.
                strOperationType = "Insert";
                strBeforeChanges = "";
                //To get the Values for Log Entry
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strAfterChanges = strAfterChanges + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strAfterChanges = strAfterChanges + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                }

                if (!string.IsNullOrEmpty(strAfterChanges))
                {
                    strAfterChanges = "ItemDetails_I_[" + strAfterChanges;
                }
            }

            //Removing the last character from the strings.
            if (strBeforeChanges.Length > 0)
            {
                strBeforeChanges = strBeforeChanges.Substring(0, strBeforeChanges.Length - 1);
                strBeforeChanges = strBeforeChanges + "]";
            }
            if (strAfterChanges.Length > 0)
            {
                strAfterChanges = strAfterChanges.Substring(0, strAfterChanges.Length - 1);
                strAfterChanges = strAfterChanges + "]";                
            }

            // Nothing is written when no field changed.
            if (!string.IsNullOrEmpty(strBeforeChanges) || !string.IsNullOrEmpty(strAfterChanges))
            {
                    WriteToSelsalixAuditLog("", MasterId, strBeforeChanges, strAfterChanges, strOperationType);
            }            
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Like LogEntry, but splits the changes into one bracketed segment per table, joined by
    /// '&lt;&gt;', with tables in ascending name order. The same rules pick update, delete or
    /// insert.
    /// </summary>
    private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strBeforeChanges = string.Empty;
        string strAfterChanges = string.Empty;

        try
        {
            DataView dv = MasterData.DefaultView;
            // Sorting by table name keeps each table's rows together, so a segment can be closed
            // whenever the name changes.
            dv.Sort = "TableName asc";
            DataTable sortedDT = dv.ToTable();

            string aSavevalue = "";
            string oTab = "";
            string TabName = "";
            string mSavevalue = "";

            strBeforeChanges = "";
            strAfterChanges = "";
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    //To get the Values for Log Entry
                    for (int i = 0; i < sortedDT.Rows.Count; i++)
                    {
                        TabName = sortedDT.Rows[i]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(oTab))
                        {
                            // When the table changes, the buffered changes of the previous table
                            // are closed as 'TABLE_U_[...]' followed by '<>'; a table with no
                            // changes adds no segment.
                            if (oTab.Trim().ToUpper() != TabName.Trim().ToUpper())
                            {
                                if (strBeforeChanges.Length > 0)
                                {
                                    strBeforeChanges = strBeforeChanges.Substring(0, strBeforeChanges.Length - 1);
                                    mSavevalue = mSavevalue + oTab + "_U_[" + strBeforeChanges + "]" + "<>";
                                    strBeforeChanges = "";
                                }
                                if (strAfterChanges.Length > 0)
                                {
                                    strAfterChanges = strAfterChanges.Substring(0, strAfterChanges.Length - 1);
                                    aSavevalue = aSavevalue + oTab + "_U_[" + strAfterChanges + "]" + "<>";
                                    strAfterChanges = "";
                                }
                            }
                        }
                        // Trace: if the only differing rows are BRAND 5 to 6 in ITEMDETAILS and
                        // Alias a to b in ITEMMASTER, the after text becomes
                        // 'ITEMDETAILS_U_[BRAND:6]<>ITEMMASTER_I_[Alias:b]' and the before text
                        // matches it with the old values.
                        if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strBeforeChanges = strBeforeChanges + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strAfterChanges = strAfterChanges + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strBeforeChanges = strBeforeChanges + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strAfterChanges = strAfterChanges + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        oTab = TabName;
                    }

                    // The final table's segment is tagged _I_. When that table had no changes, the
                    // '<>' left by the previous segment is cut instead. If no table changed at
                    // all, cutting two characters from an empty string throws and the catch logs
                    // it, so no entry is written.
                    if (strBeforeChanges.Length > 0)
                    {
                        strBeforeChanges = strBeforeChanges.Substring(0, strBeforeChanges.Length - 1);
                        mSavevalue = mSavevalue + oTab + "_I_[" + strBeforeChanges + "]";
                    }
                    else
                    {
                        mSavevalue = mSavevalue.Substring(0, mSavevalue.Length - 2);
                    }
                    if (strAfterChanges.Length > 0)
                    {
                        strAfterChanges = strAfterChanges.Substring(0, strAfterChanges.Length - 1);
                        aSavevalue = aSavevalue + oTab + "_I_[" + strAfterChanges + "]";
                    }
                    else
                    {
                        aSavevalue = aSavevalue.Substring(0, aSavevalue.Length - 2);
                    }
                }
                else
                {
                    strAfterChanges = "";
                    for (int i = 0; i < sortedDT.Rows.Count; i++)
                    {
                        TabName = sortedDT.Rows[i]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(oTab))
                        {
                            if (oTab.Trim().ToUpper() != TabName.Trim().ToUpper())
                            {
                                if (strBeforeChanges.Length > 0)
                                {
                                    strBeforeChanges = strBeforeChanges.Substring(0, strBeforeChanges.Length - 1);
                                }
                                // Delete writes a _D_ segment for every table after the first
                                // boundary, even one with no listed values, for example
                                // 'ITEMBPC_D_[BPC:4]<>ITEMDETAILS_D_[...]<>ITEMMASTER_D_[...]'.
                                mSavevalue = mSavevalue + oTab + "_D_[" + strBeforeChanges + "]" + "<>";

                                strBeforeChanges = "";
                            }
                        }
                        if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strBeforeChanges = strBeforeChanges + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strBeforeChanges = strBeforeChanges + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                        oTab = TabName;
                    }
                    if (strBeforeChanges.Length > 0)
                    {
                        strBeforeChanges = strBeforeChanges.Substring(0, strBeforeChanges.Length - 1);
                    }
                    mSavevalue = mSavevalue + oTab + "_D_[" + strBeforeChanges + "]";
                }
            }
            else
            {
                strOperationType = "Insert";
                strBeforeChanges = "";
                //To get the Values for Log Entry
                for (int i = 0; i < sortedDT.Rows.Count; i++)
                {
                    TabName = sortedDT.Rows[i]["TableName"].ToString().Trim();
                    if (!string.IsNullOrEmpty(oTab))
                    {
                        if (oTab.Trim().ToUpper() != TabName.Trim().ToUpper())
                        {
                            if (strAfterChanges.Length > 0)
                            {
                                strAfterChanges = strAfterChanges.Substring(0, strAfterChanges.Length - 1);
                            }
                            // Insert writes an _I_ segment of new values for every table in the
                            // same way.
                            aSavevalue = aSavevalue + oTab + "_I_[" + strAfterChanges + "]" + "<>";

                            strAfterChanges = "";
                        }
                    }
                    if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strAfterChanges = strAfterChanges + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strAfterChanges = strAfterChanges + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                    oTab = TabName;
                }
                if (strAfterChanges.Length > 0)
                {
                    strAfterChanges = strAfterChanges.Substring(0, strAfterChanges.Length - 1);
                }
                aSavevalue = aSavevalue + oTab + "_I_[" + strAfterChanges +"]";               
            }

            // The entry is written when either side has text.
            if (!string.IsNullOrEmpty(mSavevalue) || !string.IsNullOrEmpty(aSavevalue))
            {
                WriteToSelsalixAuditLog("", MasterId, mSavevalue, aSavevalue, strOperationType);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, SelsalixAuditLogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Doubles single quotes so that a value can be placed
    /// inside a quoted SQL literal.
    /// </summary>
    /// <param name="value"></param>
    private string SqlSafe(string value)
    {
        // A null input comes back as null, and string concatenation turns that into empty text, so
        // a missing query parameter ends up as '' inside the SQL literal.
        if (value == null)
        {
            return null;
        }
        return value.Replace("'", "''");
    }
}
