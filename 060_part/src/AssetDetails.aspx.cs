/*
 * Drives a pop-up page that adds, edits or deletes one asset across the AssetMaster,
 * AssetTransaction and AssetDetails tables, choosing its mode from the id query parameter. On
 * first load Page_Load fills the lookup lists through BindDropdown and, in edit mode, loads the
 * asset into the controls while keeping each loaded column's old value in a table saved to view
 * state. btnAdd_Click runs Validation, then either inserts new rows or builds UPDATE statements
 * holding only the columns whose control value differs from that snapshot, all inside one ODBC
 * transaction, and afterwards runs prPostAsset. Changes and closes are recorded through
 * WriteToSelsalixAuditLog in a month-named table, and finished actions write script that clicks
 * the opener's btnSelectedRecord and closes this window. User text placed inside SQL literals goes
 * through SqlText.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;

using System.Data.Odbc;
using System.Globalization;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text.RegularExpressions;

public partial class AssetDetails : System.Web.UI.Page
{
    #region Initialize Varibales
    /// <summary>
    /// Helper used for every lookup list fill, scalar count and statement that runs outside the
    /// page's own transactions; each call is handed a connection string rather than an open
    /// connection.
    /// </summary>
    GenClass cmGen = new GenClass();
    CustomerClass cmCust = new CustomerClass();
    /// <summary>
    /// Error log sink; the catch blocks write the exception text here instead of showing it to the
    /// user.
    /// </summary>
    private Export exp = new Export();
    string msg = "";
    string strLoginId = string.Empty;
    bool loginStatus;
    bool IsSaved;
    string strConn;
    string strSqlConn;
    OdbcCommand cm;
    int id;
    /// <summary>
    /// Next asset id in add mode, MAX(ID)+1. It stays 0 on a page instance that never took the add
    /// path, and btnAdd_Click relies on that to choose which id goes to the QR code pop-up.
    /// </summary>
    int maxAssetID;
    string strQuery = string.Empty;
    string strImagesNames = string.Empty;
    /// <summary>
    /// Id handed to prPostAsset after a save: the new maxAssetID in add mode, the query string Id
    /// in edit mode.
    /// </summary>
    string strAssetId = string.Empty;
    DataTable dtAssetType = new DataTable();
    /// <summary>
    /// Connection used only by Page_Load's load queries; opened there and closed in its finally
    /// block. Each request gets a new page instance, so this starts closed every time.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Snapshot of values read on first load, one row per column holding table name, column name,
    /// control name and old text; GroupId and NewValue are left empty. It survives postbacks only
    /// through ViewState["dtMasterInfo"].
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Classification rows taken from Session["dtCliassification"] at save time; rows are read for
    /// Id, NewValue and, in edit mode, AssetDetailsID.
    /// </summary>
    DataTable dtClassification = new DataTable();

    /// <summary>
    /// Padded lookup ids read from the loaded asset, used only to set the selected list items.
    /// </summary>
    string strAssetType = string.Empty;
    string strAssetManufacturer = string.Empty;
    string strAssetOwnerShip = string.Empty;
    string strAssetStatus = string.Empty;
    string strVendorID = string.Empty;
    string strDepreciationType = string.Empty;

    #endregion
    #region Control Events 
    #region Page Events
    private void Page_Load(object sender, EventArgs e)
    {
       
            // strConn is the connection string Validation and ddlAssetType_SelectedIndexChanged
            // use for their counts.
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
            // Login id kept in session; used as CreatedByID, UpdatedByID and the audit user. It is
            // null when the session holds no LoginId.
            strLoginId = (string)Session["LoginId"];
            // Cleared on every request, postbacks included.
            Session["ColumnDetails"] = null;
        try
        {
            // Columns are added on every request because this DataTable is a new, empty field on
            // each page instance; on postback btnAdd_Click uses the filled copy from view state
            // instead.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            if (!Page.IsPostBack)
            {
                // Clears classification rows left from an earlier use of the page in the same
                // session, so a later save only sees rows placed there after this load.
                Session["dtCliassification"] = null;
                // Lists are bound before any SelectedValue assignment below, since a selected
                // value is matched against the bound items.
                BindDropdown();
                // Only an id that is exactly the empty string selects add mode; a missing id
                // parameter gives null, which also differs from the empty string, so it takes this
                // edit branch like any real id.
                if (Request.QueryString["id"] != "")
                {
                    con.Open();
                    OdbcDataReader dr;
                    OdbcCommand cmd = new OdbcCommand();
                    cmd.Connection = con;
                    // The id is quoted as a string literal after SqlText doubles any single quote;
                    // only the first returned row is read.
                    cmd.CommandText = " select * from AssetMaster Where Id = '" + SqlText(Request.QueryString["id"]) + "' ";
                    dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        
                        if (dr["AssetNo"] != System.DBNull.Value)
                        {
                            txtAssetNo.Text = dr["AssetNo"].ToString();
                        }
                        // A snapshot row is added for every AssetMaster column even when the value
                        // is null, with OldValue then the empty string, so the update comparison
                        // in btnAdd_Click always finds a row for these columns.
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetNo", "", "txtAssetNo", dr["AssetNo"].ToString(), "");
                        if (dr["AssetName"] != System.DBNull.Value)
                        {
                            txtAssetName.Text = dr["AssetName"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetName", "", "txtAssetName", dr["AssetName"].ToString(), "");
                        if (dr["AssetAlias"] != System.DBNull.Value)
                        {
                            txtAssetAlias.Text =dr["AssetAlias"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetAlias", "", "txtAssetAlias", dr["AssetAlias"].ToString(), "");
                        if (dr["AssetType"] != System.DBNull.Value)
                        {
                            strAssetType = dr["AssetType"].ToString();
                            // SelectedValue must equal an item value exactly, so the stored id is
                            // left-padded with zeros to 15 characters first, e.g. 42 becomes
                            // 000000000000042. If no bound item matches, the list throws and the
                            // catch below logs it, leaving the later fields unloaded.
                            strAssetType = strAssetType.PadLeft(15, '0');
                            ddlAssetType.SelectedValue = strAssetType;
                            // The classification link is shown only when the asset already has a
                            // type.
                            lbtnClassification.Visible = true;
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetType", "", "ddlAssetType", dr["AssetType"].ToString(), "");
                        if (dr["AssetManufacturer"] != System.DBNull.Value)
                        {
                            strAssetManufacturer = dr["AssetManufacturer"].ToString();
                            strAssetManufacturer = strAssetManufacturer.PadLeft(15, '0');
                            ddlAssetManufacturer.SelectedValue = strAssetManufacturer;
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetManufacturer", "", "ddlAssetManufacturer", dr["AssetManufacturer"].ToString(), "");
                        if (dr["AssetSerialNo"] != System.DBNull.Value)
                        {
                            txtAssetSerialNo.Text = dr["AssetSerialNo"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetSerialNo", "", "txtAssetSerialNo", dr["AssetSerialNo"].ToString(), "");
                        if (dr["AssetModelNo"] != System.DBNull.Value)
                        {
                            txtAssetModelNo.Text = dr["AssetModelNo"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetModelNo", "", "txtAssetModelNo", dr["AssetModelNo"].ToString(), "");
                        if (dr["AssetBarCodeNo"] != System.DBNull.Value)
                        {
                            txtAssetBarCode.Text = dr["AssetBarCodeNo"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetBarCodeNo", "", "txtAssetBarCode", dr["AssetBarCodeNo"].ToString(), "");
                        if (dr["AssetOwnerShip"] != System.DBNull.Value)
                        {
                            strAssetOwnerShip = dr["AssetOwnerShip"].ToString();
                            strAssetOwnerShip = strAssetOwnerShip.PadLeft(15, '0');
                            ddlAssetOwnerShip.SelectedValue = strAssetOwnerShip;
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetOwnerShip", "", "ddlAssetOwnerShip", dr["AssetOwnerShip"].ToString(), "");
                        if (dr["AssetStatus"] != System.DBNull.Value)
                        {
                            strAssetStatus = dr["AssetStatus"].ToString();
                            strAssetStatus = strAssetStatus.PadLeft(15, '0');
                            ddlAssetStatus.SelectedValue = strAssetStatus;
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetStatus", "", "ddlAssetStatus", dr["AssetStatus"].ToString(), "");
                        // Audit columns with no control: ControlName is empty and the update loop
                        // never tests these names, so they are only kept as old values.
                        dtMasterInfo.Rows.Add("AssetMaster", "CreationDate", "", "", dr["CreationDate"].ToString(), "");
                        dtMasterInfo.Rows.Add("AssetMaster", "CreatedByID", "", "", dr["CreatedByID"].ToString(), "");
                        dtMasterInfo.Rows.Add("AssetMaster", "UpdatedDate", "", "", dr["UpdatedDate"].ToString(), "");
                        dtMasterInfo.Rows.Add("AssetMaster", "UpdatedByID", "", "", dr["UpdatedByID"].ToString(), "");
                        if (dr["IsActive"] != System.DBNull.Value)
                        {
                            // Convert.ToBoolean accepts a bool, the text True or False, or a
                            // number, where any nonzero number gives true.
                            chkIsActive.Checked = Convert.ToBoolean(dr["IsActive"]);
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "IsActive", "", "chkIsActive", dr["IsActive"].ToString(), "");
                        if (dr["AssetLifeSpan"] != System.DBNull.Value)
                        {
                            txtAssetLifeSpan.Text = dr["AssetLifeSpan"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetLifeSpan", "", "txtAssetLifeSpan", dr["AssetLifeSpan"].ToString(), "");
                        if (dr["DepreciationType"] != System.DBNull.Value)
                        {
                            strDepreciationType = dr["DepreciationType"].ToString();
                            // Unlike the other lookup ids, depreciation type is selected without
                            // padding.
                            ddlDepreciationType.SelectedValue = strDepreciationType;
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "DepreciationType", "", "ddlDepreciationType", dr["DepreciationType"].ToString(), "");
                        if (dr["DepreciationValue"] != System.DBNull.Value)
                        {
                            txtDepreciationValue.Text = dr["DepreciationValue"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "DepreciationValue", "", "txtDepreciationValue", dr["DepreciationValue"].ToString(), "");
                    }
                    // The reader is closed before the same command runs a second query; the
                    // connection cannot serve a new reader while this one is open.
                    dr.Close();
                    // Only the first AssetTransaction row for the asset is loaded, while the
                    // update in btnAdd_Click targets every row with this AssetId.
                    cmd.CommandText = "select VendorID,PurchasedDate,InvoiceNo,PurchasedValue,PurchasedLocation from AssetTransaction where AssetId= '" + SqlText(Request.QueryString["id"]) + "'";
                    dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        if (dr["VendorID"] != System.DBNull.Value)
                        {
                            strVendorID = dr["VendorID"].ToString();
                            ddlVendor.SelectedValue = strVendorID;
                            // Unlike AssetMaster, a transaction column gets a snapshot row only
                            // when it is not null, so a column that was null on load has no row
                            // and the update loop never writes a change to it.
                            dtMasterInfo.Rows.Add("AssetTransaction", "VendorID", "", "ddlVendor", dr["VendorID"].ToString(), "");
                        }
                        if (dr["PurchasedDate"] != System.DBNull.Value)
                        {
                            DateTime newdate= Convert.ToDateTime(dr["PurchasedDate"].ToString());
                            // Shown as day, month abbreviation and four-digit year, e.g. 05-Mar-
                            // followed by the year, while the snapshot keeps the reader's own
                            // ToString of the value.
                            string strNewDate = newdate.ToString("dd-MMM-yyyy");
                            txtPurchasedDate.Text = strNewDate;
                            dtMasterInfo.Rows.Add("AssetTransaction", "PurchasedDate", "", "txtPurchasedDate", dr["PurchasedDate"].ToString(), "");
                        }
                        if (dr["InvoiceNo"] != System.DBNull.Value)
                        {
                            txtInvoiceNo.Text = dr["InvoiceNo"].ToString();
                            dtMasterInfo.Rows.Add("AssetTransaction", "InvoiceNo", "", "txtInvoiceNo", dr["InvoiceNo"].ToString(), "");
                        }
                        if (dr["PurchasedValue"] != System.DBNull.Value)
                        {
                            // Shown through decimal ToString, which uses the current culture's
                            // decimal separator; the update path compares this field as decimals,
                            // not as text.
                            txtPurchasedValue.Text = Convert.ToDecimal(dr["PurchasedValue"]).ToString();
                            dtMasterInfo.Rows.Add("AssetTransaction", "PurchasedValue", "", "txtPurchasedValue", dr["PurchasedValue"].ToString(), "");
                        }
                        if (dr["PurchasedLocation"] != System.DBNull.Value)
                        {
                            txtPurchasedLocation.Text = dr["PurchasedLocation"].ToString();
                            dtMasterInfo.Rows.Add("AssetTransaction", "PurchasedLocation", "", "txtPurchasedLocation", dr["PurchasedLocation"].ToString(), "");
                        }
                    }
                    // Saved even when neither query returned a row; the snapshot then has columns
                    // but no rows, and an update posting back against it writes nothing to
                    // AssetMaster or AssetTransaction.
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                    // btnAdd_Click reads btnAdd.Text to choose insert or update, and the button
                    // keeps this text across postbacks through view state.
                    lblMode.Text = "Update Asset :" + txtAssetNo.Text.ToString();
                    btnAdd.Text = "Update";
                }
                else
                {
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                    // Delete is hidden in add mode since there is no stored asset to remove.
                    btnDelete.Visible = false;
                    lblMode.Text = "Add: New Asset";
                    btnAdd.Text = "Add";
                    
                }
            }
        }
        catch (Exception ex)
        {
            // Any load error is logged and swallowed; the page still renders with whatever
            // controls were filled before the failure.
            exp.WriteToLog("AssetDetails.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            // Runs whether or not loading succeeded, and also on postbacks where the connection
            // was never opened.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    //put some set of code together that manipulates the data in some specific way.
    private void BindDropdown()
    {
        //Asset types
        strQuery = "select id,Name from subgroupmaster where groupid='AssetStatus'";
        {
            // Each lookup list is bound from a subgroupmaster query by group id, with id as item
            // value and Name as text, then a prompt is inserted at index 0; Validation treats
            // index 0 as nothing chosen.
            ddlAssetStatus.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["connectionstring"], "subgroupmaster", strQuery);
            ddlAssetStatus.DataValueField = "id";
            ddlAssetStatus.DataTextField = "Name";
            ddlAssetStatus.DataBind();
            ddlAssetStatus.Items.Insert(0, "Select Asset status");

        }


        strQuery = "select id,Name from subgroupmaster where groupid='AssetOwnerShip'";
        {
            ddlAssetOwnerShip.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["connectionstring"], "subgroupmaster", strQuery);
            ddlAssetOwnerShip.DataValueField = "id";
            ddlAssetOwnerShip.DataTextField = "Name";
            ddlAssetOwnerShip.DataBind();
            ddlAssetOwnerShip.Items.Insert(0, "Select Asset OwnerShip");

        }

        {
            strQuery = "select id ,Name from subgroupmaster where groupid='AssetManufacturer'";
            ddlAssetManufacturer.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["connectionstring"], "subgroupmaster", strQuery);
            ddlAssetManufacturer.DataValueField = "id";
            ddlAssetManufacturer.DataTextField = "Name";
            ddlAssetManufacturer.DataBind();
            ddlAssetManufacturer.Items.Insert(0, "Select Asset Manufacturer");
        }
        // The join keeps only asset types with at least one row in assettypeclassificationmapping,
        // and distinct collapses a type mapped to several classifications into one item, e.g. a
        // type with three mappings still appears once.
        strQuery = "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType'"+
                   " and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name" ;
        // The same query runs once here only to count rows; the list is bound only when that count
        // is above zero.
        DataSet dsAssetType = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["connectionstring"], strQuery);
        dtAssetType = dsAssetType.Tables[0];
        if (dtAssetType.Rows.Count > 0)
        {

            ddlAssetType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["connectionstring"], "subgroupmaster", strQuery);
            ddlAssetType.DataValueField = "id";
            ddlAssetType.DataTextField = "Name";
            ddlAssetType.DataBind();
            ddlAssetType.Items.Insert(0, "Select Asset Type");
        }
        else
        {
            // With no mapped types the list is left unbound, without even its prompt item, and
            // this message is shown.
            lblErrorMsg.Text = "Asset Type and Classification not mapped. Please do Mapping First";
        }
        strQuery = "select id,VendorName from AssetVendorMaster";
        {
            // Vendor items come from AssetVendorMaster with VendorName as the item text.
            ddlVendor.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["connectionstring"], "subgroupmaster", strQuery);
            ddlVendor.DataValueField = "id";
            ddlVendor.DataTextField = "VendorName";
            ddlVendor.DataBind();
            ddlVendor.Items.Insert(0, "Select Vendor Name");
        }

        strQuery = "select Id,DepreciationType from DepreciationType";
       
        {
            // Depreciation types are bound the same way, using the capitalised Id column as the
            // item value.
            ddlDepreciationType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["connectionstring"], "DepreciationType", strQuery);
            ddlDepreciationType.DataValueField = "Id";
            ddlDepreciationType.DataTextField = "DepreciationType";
            ddlDepreciationType.DataBind();
            ddlDepreciationType.Items.Insert(0, "Select Depreciation Type");
        }

    }

    #endregion
#region Methods
    /// <summary>
    /// Handler with an empty body; clicking the upload button only causes a postback.
    /// </summary>
    protected void btnUpload_Click(object sender, EventArgs e)
    {

    }
    #endregion
    /// <summary>
    /// InitializeComponent runs before base.OnInit, so its setup is in place before the Init event
    /// is raised.
    /// </summary>
    protected override void OnInit(EventArgs e)
{
    //
    // CODEGEN: This call is required by the ASP.NET Web Form Designer.
    //
    InitializeComponent();
    base.OnInit(e);
}

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
private void InitializeComponent()
{    

}

    /// <summary>
    /// Saves the form: after Validation passes it inserts or updates inside one transaction, runs
    /// prPostAsset, then writes script for the QR code pop-up and for refreshing the opener and
    /// closing this window.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction trans = null;
        // Own connection, separate from the page's con field, opened and closed inside this
        // handler.
        OdbcConnection conn = new OdbcConnection();
        string strUpdate = string.Empty;
        string strUpdateTran = string.Empty;
        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // Becomes true only when the save reaches its end with the connection still open; it
        // decides whether the closing scripts below are written.
        bool isDataBaseSaved = false;
        string sAssetTypeID=string.Empty;

        // Nothing is saved when Validation fails; it has already set lblErrorMsg, and the script
        // section below still runs but writes nothing because isDataBaseSaved stays false.
        if (Validation())
        {
            try
            {
                // The session value may be null; every later use of the classification table
                // checks for null first.
                dtClassification = (DataTable)(dtClassification = (DataTable)Session["dtCliassification"]);
                sAssetTypeID = ddlAssetType.SelectedValue.ToString();
                // Mode comes from the button text set during first load: "Add" inserts, any other
                // text updates the asset named in the query string.
                if (btnAdd.Text.ToString() == "Add")
                {
                    try
                    {

                        // The next id is MAX(ID)+1, read before and outside the transaction; e.g.
                        // a largest id of 41 gives 42, and an empty table, where MAX returns NULL,
                        // gives 1.
                        strQuery = "select MAX(ID) As Id from ASSETMASTER";

                        OdbcCommand comm = new OdbcCommand();
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        conn.Open();
                        comm.Connection = conn;
                        comm.CommandText = strQuery;
                        OdbcDataReader dr = comm.ExecuteReader();
                        // Progress marker left in session, showing this step ran past the reader
                        // call.
                        Session["ErrorPosition"] = "After ExecuteReader";
                        if (dr.Read())
                        {
                            if (dr["Id"] != System.DBNull.Value)
                            {
                                // dr[0] is the same Id column, read by position.
                                maxAssetID = Convert.ToInt32(dr[0].ToString()) + 1;
                            }
                            else
                            {
                                maxAssetID = 1;
                            }
                        }
                        strAssetId = maxAssetID.ToString();
                        conn.Close();

                    }
                    catch (Exception ex)
                    {
                        // A failure here is only logged; the insert below still runs with
                        // maxAssetID at its current value, which is 0 on a fresh page instance.
                        exp.WriteToLog("AssetDetails.aspx.cs :btnAdd_Click()", ex.ToString());
                    }
                   
                    conn.Open();
                    // Opened here and committed only after the master, transaction and all
                    // classification inserts succeed; the outer catch rolls it back on any
                    // exception.
                    trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    cmd.Connection = conn;
                    cmd.Transaction = trans;
                    // Values go into the statement text: typed text through SqlText, list values
                    // as selected, the creation time formatted as text, the check box as True or
                    // False in quotes, and the QR code and update columns as null.
                    strQuery = " insert into AssetMaster(ID,AssetNo,AssetName,AssetAlias,AssetType,AssetManufacturer,AssetModelNo,AssetSerialNo,AssetBarCodeNo"
                                + ",AssetOwnerShip,AssetStatus,AssetImage,CreationDate,CreatedByID,UpdatedDate,UpdatedByID,IsActive,AssetLifeSpan,DepreciationType,"
                                + "DepreciationValue,QRCodeData,QRCodeGeneratedDate,QRCodeGeneratedById)" + 
                                "Values(" + maxAssetID + 
                    
                                ",'" + SqlText(txtAssetNo.Text.ToString()) + "'" + 
                                ",'" + SqlText(txtAssetName.Text.ToString()) + "'"+
                                ",'"+SqlText(txtAssetAlias.Text.ToString())+"'" +
                                ",'" + ddlAssetType.SelectedValue.ToString() + 
                                "','" + ddlAssetManufacturer.SelectedValue + 
                                "','" + SqlText(txtAssetModelNo.Text.ToString()) + 
                                "','" + SqlText(txtAssetSerialNo.Text.ToString()) +
                                "','" + SqlText(txtAssetBarCode.Text.ToString()) + 
                                "','" + ddlAssetOwnerShip.SelectedValue + 
                                "','" + ddlAssetStatus.SelectedValue +
                                "',null" +
                                ",'" + DateTime.Now.ToString("dd/MMM/yyyy hh:mm:ss") + //created on
                                "','" + strLoginId + //created By Id
                                "',null,null" +
                                ",'" + chkIsActive.Checked + "'" +
                                ",'" + SqlText(txtAssetLifeSpan.Text.ToString()) + "'" +
                                ",'" + ddlDepreciationType.SelectedValue.ToString() + "'" +
                                ",'" + SqlText(txtDepreciationValue.Text.ToString()) + "'" +
                                ",null" +//qrcodedata
                                ",null" +//qrcode genration date
                                ",null)";//qrcodegenerationby
                    cmd.CommandText = strQuery;
                    // A timeout of zero lets the command run with no time limit.
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();

                    // Purchase data goes to AssetTransaction under the same new id; the date,
                    // invoice, value and location are sent as the typed text.
                    strQuery = "insert into AssetTransaction(AssetID,VendorID,PurchasedDate,InvoiceNo,PurchasedValue,PurchasedLocation)" +
                                "values(" + maxAssetID +
                                ",'" + ddlVendor.SelectedValue +
                                "','" + SqlText(txtPurchasedDate.Text.ToString()) +
                                "','" + SqlText(txtInvoiceNo.Text.ToString()) +
                                "','" + SqlText(txtPurchasedValue.Text.ToString()) +
                                "','" + SqlText(txtPurchasedLocation.Text.ToString()) + "')";
                    cmd.CommandText = strQuery;
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                    // One AssetDetails row is inserted per row of the session table, all under the
                    // chosen asset type; none when the session holds no table.
                    if (dtClassification != null)
                    foreach (DataRow dr in dtClassification.Rows)
                    {
                        string strAssetClassification = dr["Id"].ToString();
                        // The classification id is padded to 15 digits before insert, e.g. 7
                        // becomes 000000000000007.
                        strAssetClassification = strAssetClassification.PadLeft(15, '0');

                        {
                            strQuery = "insert into AssetDetails(AssetTypeID,AssetID,ClassificationID,ClassificationValue,CreationDate,CreatedByID,UpdatedDate,UpdatedByID,IsActive)" +
                            "values('" + ddlAssetType.SelectedValue + "'," + maxAssetID +
                                                  ",'" + strAssetClassification +
                                                  "','" + SqlText(dr["NewValue"].ToString()) +
                                                  "','" + DateTime.Now.ToString("dd/MMM/yyyy hh:mm:ss") +
                                                  "','" + strLoginId +
                                                  "',null,null" +
                                                  ",'" + chkIsActive.Checked.ToString() + "')";
                            cmd.CommandText = strQuery;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                        }
                    }

                    // Committed before ClearControls and the audit entry, so both happen only
                    // after every insert succeeded.
                    trans.Commit();
                    IsSaved = true;
                    ClearControls();
                    // The audit write goes through cmGen with a connection string, so it is not
                    // part of the committed transaction.
                    WriteToSelsalixAuditLog("Insert records successfully into AssetMaster,AssetTransaction,AssetDetails");
                }
                else
                {
                    conn.Open();
                    trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    cmd.Connection = conn;
                    cmd.Transaction = trans;
                        // Edit mode takes the asset id straight from the query string; a missing
                        // Id makes ToString throw, and the catch rolls back and logs.
                        strAssetId  = Request.QueryString["Id"].ToString();
                        // The snapshot saved on first load is what each control is compared
                        // against; only columns whose current value differs from OldValue are
                        // added to the SET list.
                        dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                        strUpdate = "Update AssetMaster set ";
                        // Each pass checks one snapshot row, and its ColumnName matches at most
                        // one of these tests, so every changed column appears once, followed by a
                        // comma.
                        foreach (DataRow dr in dtMasterInfo.Rows)
                        {
                            if (dr["ColumnName"].ToString() == "AssetNo" && dr["OldValue"].ToString() != txtAssetNo.Text.ToString())
                            {
                                strUpdate += "AssetNo='" + SqlText(txtAssetNo.Text.ToString()) + "',";
                            }
                            if (dr["ColumnName"].ToString() == "AssetName" && dr["OldValue"].ToString() != txtAssetName.Text.ToString())
                            {
                                strUpdate += "AssetName='" + SqlText(txtAssetName.Text.ToString()) + "',";
                            }
                            if (dr["ColumnName"].ToString() == "AssetAlias" && dr["OldValue"].ToString() != txtAssetAlias.Text.ToString())
                            {
                                strUpdate += "AssetAlias='" + SqlText(txtAssetAlias.Text.ToString()) + "',";
                            }
                            if (dr["ColumnName"].ToString() == "AssetType" && dr["OldValue"].ToString() != ddlAssetType.SelectedValue)
                            {
                                // List-backed ids are written unquoted, while typed text is quoted
                                // and passed through SqlText.
                                strUpdate += "AssetType=" + ddlAssetType.SelectedValue + ",";
                            }
                            if (dr["ColumnName"].ToString() == "AssetManufacturer" && dr["OldValue"].ToString() != ddlAssetManufacturer.SelectedValue)
                            {
                                strUpdate += "AssetManufacturer=" + ddlAssetManufacturer.SelectedValue + ",";
                            }
                            if (dr["ColumnName"].ToString() == "AssetModelNo" && dr["OldValue"].ToString() != txtAssetModelNo.Text.ToString())
                            {
                                strUpdate += "AssetModelNo='" + SqlText(txtAssetModelNo.Text.ToString()) + "',";
                            }
                            if (dr["ColumnName"].ToString() == "AssetSerialNo" && dr["OldValue"].ToString() != txtAssetSerialNo.Text.ToString())
                            {
                                strUpdate += "AssetSerialNo='" + SqlText(txtAssetSerialNo.Text.ToString()) + "',";
                            }
                            if (dr["ColumnName"].ToString() == "AssetBarCodeNo" && dr["OldValue"].ToString() != txtAssetBarCode.Text.ToString())
                            {
                                strUpdate += "AssetBarCodeNo='" + SqlText(txtAssetBarCode.Text.ToString()) + "',";
                            }
                            if (dr["ColumnName"].ToString() == "AssetOwnerShip" && dr["OldValue"].ToString() != ddlAssetOwnerShip.SelectedValue)
                            {
                                strUpdate += "AssetOwnerShip=" + ddlAssetOwnerShip.SelectedValue + ",";
                            }
                            if (dr["ColumnName"].ToString() == "AssetStatus" && dr["OldValue"].ToString() != ddlAssetStatus.SelectedValue)
                            {
                                strUpdate += "AssetStatus="+ddlAssetStatus.SelectedValue+",";
                            }
                            // Compares string forms, so an old value of True with the box still
                            // ticked gives True against True and adds nothing.
                            if (dr["ColumnName"].ToString() == "IsActive")
                            {
                                if(dr["OldValue"].ToString() != chkIsActive.Checked.ToString())
                                {
                                strUpdate += "IsActive='"+chkIsActive.Checked + "',";
                                }
                            }
                            if (dr["ColumnName"].ToString() == "DepreciationType" && dr["OldValue"].ToString() != ddlDepreciationType.SelectedValue)
                            {
                                strUpdate += "DepreciationType=" + ddlDepreciationType.SelectedValue + ",";
                            }
                            if (dr["ColumnName"].ToString() == "AssetLifeSpan" && dr["OldValue"].ToString() != txtAssetLifeSpan.Text.ToString())
                            {
                                strUpdate += "AssetLifeSpan='" + SqlText(txtAssetLifeSpan.Text.ToString()) + "',";
                            }
                            if (dr["ColumnName"].ToString() == "DepreciationValue" && dr["OldValue"].ToString() != txtDepreciationValue.Text.ToString())
                            {
                                strUpdate += "DepreciationValue='" + SqlText(txtDepreciationValue.Text.ToString()) + "',";
                            }
                        }

                        // The statement is sent only when some column was added. The audit entry
                        // records the SET list as built so far, before the update stamp and WHERE
                        // clause are appended.
                        if (strUpdate != "Update AssetMaster set ")
                        {
                            WriteToSelsalixAuditLog(strUpdate);
                            // Appending UpdatedDate and UpdatedByID after the last comma completes
                            // the SET list, so unlike the AssetTransaction statement no trailing
                            // comma needs removing. The date is written without a time part.
                            strUpdate += "UpdatedDate='" + DateTime.Now.ToString("dd/MMM/yyyy") + "',UpdatedByID='" + strLoginId + "' Where id='" + SqlText(Request.QueryString["Id"]) + "'";
                            cmd.CommandText = strUpdate;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();

                        }

                    strUpdateTran = "Update AssetTransaction set ";
                    foreach (DataRow dr in dtMasterInfo.Rows)
                    {
                        if (dr["ColumnName"].ToString() == "VendorID" && dr["OldValue"].ToString() != ddlVendor.SelectedValue)
                        {
                            strUpdateTran += "VendorID=" + ddlVendor.SelectedValue + ",";
                        }
                        if (dr["ColumnName"].ToString() == "PurchasedDate" && dr["OldValue"].ToString() != txtPurchasedDate.Text.ToString())
                        {
                            strUpdateTran += "PurchasedDate='" + SqlText(txtPurchasedDate.Text.ToString()) + "',";
                        }
                        if (dr["ColumnName"].ToString() == "InvoiceNo" && dr["OldValue"].ToString() != txtInvoiceNo.Text.ToString())
                        {
                            strUpdateTran += "InvoiceNo='" + SqlText(txtInvoiceNo.Text.ToString()) + "',";
                        }
                        // Purchased value is compared as decimals, so 1500.00 and 1500 count as
                        // equal. An empty or non-numeric box makes Convert.ToDecimal throw on this
                        // row, and the catch rolls back the whole update.
                        if (dr["ColumnName"].ToString() == "PurchasedValue" && Convert.ToDecimal(dr["OldValue"]) != Convert.ToDecimal(txtPurchasedValue.Text.ToString()))
                        {
                            // Written with the invariant culture, so the decimal point is a dot
                            // whatever the server culture.
                            strUpdateTran += "PurchasedValue=" + Convert.ToDecimal(txtPurchasedValue.Text.ToString()).ToString(CultureInfo.InvariantCulture) + ",";
                        }
                        if (dr["ColumnName"].ToString() == "PurchasedLocation" && dr["OldValue"].ToString() != txtPurchasedLocation.Text.ToString())
                        {
                            strUpdateTran += "PurchasedLocation='" + SqlText(txtPurchasedLocation.Text.ToString()) + "',";
                        }
                    }
                    if (strUpdateTran != "Update AssetTransaction set ")
                    {
                        // Drops the comma left by the last added column, e.g. "...InvoiceNo='A1',"
                        // becomes "...InvoiceNo='A1'".
                        strUpdateTran = strUpdateTran.Substring(0, strUpdateTran.Length - 1);
                        // Every AssetTransaction row with this asset id receives the same values.
                        strUpdateTran = strUpdateTran + " where Assetid='" + SqlText(Request.QueryString["Id"]) + "'";
                        WriteToSelsalixAuditLog(strUpdateTran);
                        cmd.CommandText = strUpdateTran;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                    }

                    // Classification values are updated only when the session table exists and has
                    // rows.
                    if (dtClassification != null && dtClassification.Rows.Count > 0)
                    {
                            string strValue = string.Empty;
                            strValue = "Update AssetDetails set ";
                            foreach (DataRow dr in dtClassification.Rows)
                            {

                                string sClassificationValue = dr["NewValue"].ToString();
                                // Each row must carry an AssetDetailsID convertible to an integer,
                                // or Convert.ToInt32 throws and the whole update is rolled back.
                                int intASsetDetailsId = Convert.ToInt32(dr["AssetDetailsID"]);
                                string sLevel = dr["Id"].ToString().PadLeft(15, '0');
                                // Rows with an empty new value are skipped, so clearing a value
                                // never overwrites the stored one.
                                if (!string.IsNullOrEmpty(sClassificationValue))
                                {
                                    // UpdatedByID is written as a number, so a login id that is
                                    // not an integer throws here and rolls back the update. The
                                    // row is matched by asset id and padded classification id.
                                    strValue += "ClassificationValue='" + SqlText(dr["NewValue"].ToString()) + "'" +
                                               ",UpdatedDate='" + DateTime.Now.ToString("dd/MMM/yyyy") + "',UpdatedByID=" + Convert.ToInt32(strLoginId) +
                                               " where AssetID='" + SqlText(strAssetId) + "' and classificationid='" + sLevel + "' ";
                                }

                                if (strValue != "Update AssetDetails set ")
                                {
                                cmd.CommandText = strValue;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                                // The text is reset after each execution, so every classification
                                // gets its own statement.
                                strValue= "Update AssetDetails set ";
                                }

                                WriteToSelsalixAuditLog(strValue);
                            }

                     }

                    // One commit covers the changes to all three tables.
                    trans.Commit();
                    IsSaved = true;
                    ClearControls();
                    WriteToSelsalixAuditLog("Update records successfully into AssetMaster,AssetTransaction where id=" + Request.QueryString["Id"]);
                }

                if (IsSaved)
                {
                    // Runs only after a committed save, outside the transaction and through cmGen,
                    // with the selected asset type and the new or edited asset id.
                    strQuery = " exec [prPostAsset] '" + sAssetTypeID + "','" + SqlText(strAssetId) + "'";
                    cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                }
                // conn is still open after a successful commit, so reaching here sets
                // isDataBaseSaved; any exception above skips this.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                    isDataBaseSaved = true;
                }

            }
            catch (Exception ex)
            {
                // trans is null when the failure came before BeginTransaction, e.g. while opening
                // the connection.
                if (trans != null)
                {
                    trans.Rollback();
                }
                exp.WriteToLog("AssetDetails.aspx.cs :btnAdd_Click()", ex.ToString());
            }
        }
        // Read from the posted form whether or not the save ran; only "Yes" opens the QR code
        // page.
        string confirmValue = Request.Form["confirm_value"];
        {
            {


                if (isDataBaseSaved)
                {



                    if (confirmValue == "Yes")
                    {


                        string url = string.Empty;
                        // maxAssetID is above zero only after the add path, so an edit sends the
                        // query string id instead.
                        if (maxAssetID > 0)
                        {
                            url = "QRCodeGenerate.aspx?&AssetId=" + maxAssetID;
                        }
                        else
                        { url = "QRCodeGenerate.aspx?&AssetId=" + Request.QueryString["Id"]; }
                        // Written straight into the response, so the script comes ahead of the
                        // page markup and runs as the response loads.
                        string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=400,height=270');mywin.location.href='"
                        + url + "';mywin.focus()</script>";
                        Response.Write(s);

                    }
                    else
                    {
                        // Any other answer, including a missing field, shows this alert instead.
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "alert", "alert('You clicked NO!')", true);
                      
                    }

                }

                // After any successful save, the opener's btnSelectedRecord button is clicked and
                // this window closed.
                if (isDataBaseSaved)
                {
                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    string s = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                    Response.Write(s);


                }
            }
        }
    }
  
    /// <summary>
    /// Index 0 is the prompt, so only a real type shows the classification link and is checked for
    /// mappings.
    /// </summary>
    protected void ddlAssetType_SelectedIndexChanged(object sender, EventArgs e)
    {
       
        try
        {
            lblErrorMsg.Text = "";
            if (ddlAssetType.SelectedIndex > 0)
            {
                lbtnClassification.Visible = true;
                // Counts mapping rows for the chosen type; the selected id goes into the query
                // unquoted.
                strQuery = "select count(id) from AssetTypeClassificationmapping where AssetTypeId=" + ddlAssetType.SelectedValue;
                int count = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                if (count > 0)
                {
                    if (ddlAssetType.SelectedIndex > 0)
                    {
                        // Opens AssetConfiguration in a pop-up with the chosen type and the
                        // current asset id, which is empty or absent in add mode.
                        string s = "AssetConfiguration.aspx?AssetTypeId=" + ddlAssetType.SelectedValue + "&AssetId=" + Request.QueryString["id"];
                        string btn = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=600,height=450');mywin.location.href='" + s + "';mywin.focus()</script>";
                        Response.Write(btn);
                    }
                    else
                    {
                        lblErrorMsg.Text = "Asset type not selected";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "There is no mapping between Asset and it's Classification";
                }
            }
            else
            {
                // Choosing the prompt hides the classification link again.
                lbtnClassification.Visible = false;
            }

        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed; lblErrorMsg keeps the empty text set at the start.
            exp.WriteToLog("AssetDetails.aspx.cs :ddlAssetType_SelectedIndexChanged ", ex.ToString());
        }
          

    }
    /// <summary>
    /// Opens AssetConfiguration in a smaller pop-up, passing two quote characters as the type and
    /// the current asset id.
    /// </summary>
    public void HyperlinkClick()
    {
        string s = "AssetConfiguration.aspx?AssetTypeId=''&AssetId=" + Request.QueryString["id"];
        string btn = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=300,height=170');mywin.location.href='" + s + "';mywin.focus()</script>";
        Response.Write(btn);
    }
    //Click Classification 
    protected void lbtnClassification_Click(object sender, EventArgs e)
    {
        // Passes an empty AssetTypeId along with the current asset id.
        string s = "AssetConfiguration.aspx?AssetTypeId=" + "&AssetId=" + Request.QueryString["id"];
        string btn = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=600,height=450');mywin.location.href='" + s + "';mywin.focus()</script>";
        Response.Write(btn);
    }

    protected void btnClassification_Click(object sender, EventArgs e)
    {
        // Sends the session login id in the AssetTypeId parameter of the pop-up.
        string s = "AssetClassification.aspx?AssetTypeId=" + (string)Session["LoginId"];
        string btn = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=700,height=370');mywin.location.href='" + s + "';mywin.focus()</script>";
        Response.Write(btn);
    }

    protected void btnAssetTypeAdd_Click(object sender, EventArgs e)
    {
        // Opens AssetType in a pop-up, passing the session login id as Id.
        string s = "AssetType.aspx?Id=" + (string)Session["LoginId"];
        string btn = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=500,height=270');mywin.location.href='" + s + "';mywin.focus()</script>";
        Response.Write(btn);
    }
    protected void btnAssetManufacturerAdd_Click(object sender, EventArgs e)
    {
        // Opens AssetManufacturer in a pop-up, passing the session login id as Id.
        string s = "AssetManufacturer.aspx?Id=" + (string)Session["LoginId"];
        string btn = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=500,height=270');mywin.location.href='" + s + "';mywin.focus()</script>";
        Response.Write(btn);
    }
    protected void btnAssetStatusAdd_Click(object sender, EventArgs e)
    {
        string s = "AssetManufacturer.aspx?Id=" + (string)Session["LoginId"];
        string btn = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=500,height=270');mywin.location.href='" + s + "';mywin.focus()</script>";
        Response.Write(btn);
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {

        // Logs the close first; then the opener's btnSelectedRecord is clicked and this window
        // closed without saving anything.
        WriteToSelsalixAuditLog("Close Asset Details page");
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        string s = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(s);
        // Removes the before-operation values kept in session for the audit trail.
        Session.Remove("valuesBeforeOperation");//For Audit trail
    }
    /// <summary>
    /// Deletes the asset only when it has no rows in assetallocation or assetallocationhistory; the
    /// checks run through cmGen outside the transaction, the deletes inside it.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {


        string strQuery = string.Empty;
        string assetId = string.Empty;
        // Delete is hidden when id is empty, so this normally runs for a loaded asset.
        assetId = Request.QueryString["Id"].ToString();
        bool isDataBaseSaved = false;
        int count = 0;
        bool Recordlinked = false;
        string constring = ConfigurationSettings.AppSettings["connectionstring"];
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction trans = null;
        OdbcConnection conn = new OdbcConnection();
        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            // The transaction is opened before the checks but committed only on the path that
            // deletes.
            trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
            cmd.Connection = conn;
            cmd.Transaction = trans;
         
            // Works only while the button text is exactly Delete.
            if (btnDelete.Text == "Delete")
            {
               
                    strQuery = "select count(*) from assetallocation where AssetId='" + SqlText(assetId) + "'";
                    count = Convert.ToInt32(cmGen.ReturnScaler(constring, strQuery));
                    if (count > 0)
                    {
                        Recordlinked = true;
                    }

                    // History is checked only when no current allocation was found; e.g. 0
                    // allocations but 2 history rows still blocks the delete.
                    if (!Recordlinked)
                    {
                    strQuery = "select count(*) from assetallocationhistory where AssetId='" + SqlText(assetId) + "'";
                    count = Convert.ToInt32(cmGen.ReturnScaler(constring, strQuery));
                    if (count > 0)
                    {
                        Recordlinked = true;
                    }
                }

                    if (!Recordlinked)
                    {
                        // AssetDetails and AssetTransaction rows go before the AssetMaster row, so
                        // no row is left referring to a removed master id.
                        strQuery = "Delete from AssetDetails where AssetId='" + SqlText(assetId) + "'";
                        cmd.CommandText = strQuery;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                        strQuery = "Delete from AssetTransaction where AssetId='" + SqlText(assetId) + "'";
                        cmd.CommandText = strQuery;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                        strQuery = "Delete from Assetmaster where Id='" + SqlText(assetId) + "'";
                        cmd.CommandText = strQuery;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                        isDataBaseSaved = true;
                        trans.Commit();
                    }
                    else
                    {
                        // When linked, nothing is deleted and the transaction is neither committed
                        // nor rolled back here; the finally block closes the connection.
                        lblErrorMsg.Style.Add("color", "red");
                        lblErrorMsg.Text = "user can not delete asset ";
                    }

                
                    // Written after either outcome of the link check.
                    WriteToSelsalixAuditLog("Logging out for Asset Delete");
            }
        }
        catch (Exception ex)
        {
            if (trans != null)
            {
                trans.Rollback();
            }
            isDataBaseSaved = false;
            lblErrorMsg.Style.Add("color", "red");
            lblErrorMsg.Text = "Error occurred while deleting records";
            // Logs only the inner exception's message when there is one, otherwise the exception's
            // message, without a stack trace.
            exp.WriteToLog("AssetDetails.aspx.cs :btnDelete_Click()", (ex.InnerException != null ? ex.InnerException.Message : ex.Message).ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        // The window is refreshed and closed only after a committed delete; otherwise it stays
        // open showing lblErrorMsg.
        if (isDataBaseSaved)   
        {
            Response.Write("<script language='javascript type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            string s = "<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(s);
        }
    }

    //conditions for validation after click button
    private bool Validation()
    {
        
        // Checks run in order and return at the first failure, leaving its message in lblErrorMsg;
        // later checks are skipped.
        bool retValue = true;
        // Matches any run of non-digits, so IsMatch is true when the text holds anything but 0 to
        // 9; e.g. 12 passes, 12a and 1.5 fail, and an empty box passes.
        Regex ContainsOnlyNumbers = new Regex("[^0-9]+");
        
                // Add mode, id exactly empty: any existing serial, bar code or asset number fails,
                // and none of the three is required.
                if (Request.QueryString["id"] == "")
                {
                    if (txtAssetSerialNo.Text != "")
                    {
                        strQuery = "select count(AssetSerialNo) from AssetMaster where AssetSerialNo='" + SqlText(txtAssetSerialNo.Text.ToString()) + "'";
                        int count = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                        if (count > 0)
                        {
                            lblErrorMsg.Text = "Asset Serial No is already present";
                            return retValue = false;
                        }

                    }
                    if (txtAssetBarCode.Text != "")
                    {
                        strQuery = "select count(AssetBarCodeNo) from AssetMaster where AssetBarCodeNo='" + SqlText(txtAssetBarCode.Text.ToString()) + "'";
                        int count = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                        if (count != 0)
                        {
                            lblErrorMsg.Text = "Asset Bar Code is already present";
                            return retValue = false;
                        }
                    }

                    if (txtAssetNo.Text != "")
                    {
                        strQuery = "select count(AssetNo) from AssetMaster where AssetNo='" + SqlText(txtAssetNo.Text.ToString()) + "'";
                        int count = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                        if (count != 0)
                        {
                            lblErrorMsg.Text = "Asset No is already present";
                            return retValue = false;
                        }
                    }
                }
                else
                {
                    // Edit mode requires both a serial and a bar code.
                    if (txtAssetSerialNo.Text != "")
                    {
                        // The ? placeholders are bound by position in ODBC, and Id<>? leaves out
                        // the asset's own row, so any count above zero means another asset holds
                        // this serial.
                        strQuery = "select count(AssetSerialNo) from AssetMaster where AssetSerialNo=? and Id<>?";
                        int count;
                        using (OdbcConnection countConn = new OdbcConnection(strConn))
                        using (OdbcCommand countCmd = new OdbcCommand(strQuery, countConn))
                        {
                            countCmd.Parameters.AddWithValue("@p1", txtAssetSerialNo.Text);
                            countCmd.Parameters.AddWithValue("@p2", Request.QueryString["Id"]);
                            countConn.Open();
                            count = Convert.ToInt32(countCmd.ExecuteScalar());
                        }
                        if (count > 0)
                        {
                            lblErrorMsg.Text = "Asset Serial No is already present";
                            return retValue = false;
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = "Enter Asset Serial No";
                        return retValue = false;
                    }
                    if (txtAssetBarCode.Text != "")
                    {
                        strQuery = "select count(AssetBarCodeNo) from AssetMaster where AssetBarCodeNo='" + SqlText(txtAssetBarCode.Text.ToString()) + "'";
                        int count = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                        // This count includes the asset's own row, so more than one means another
                        // asset shares the code: an unchanged code counts 1 and passes, a code
                        // also held by one other asset counts 2 and fails.
                        if (count >1)
                        {
                            lblErrorMsg.Text = "AssetBarCode is already present";
                            return retValue = false;
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = "Enter Asset Bar Code No";
                        return retValue = false;
                    }
                    if (txtAssetNo.Text != "")
                    {
                        // Asset number uses the same more-than-one rule, and an empty asset number
                        // is allowed in edit mode.
                        strQuery = "select count(AssetNo) from AssetMaster where AssetNo='" + SqlText(txtAssetNo.Text.ToString()) + "'";
                        int count = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                        if (count > 1)
                        {
                            lblErrorMsg.Text = "AssetNo is already present";
                            return retValue = false;
                        }
                    }
                }

        
        //data in purched value should be numeric or not
        double number;
        // An empty purchase value is allowed; otherwise it must parse as a double, e.g. 1500
        // passes and abc fails.
        if (txtPurchasedValue.Text != "" && !double.TryParse(txtPurchasedValue.Text.ToString(), out number))
        {
            lblErrorMsg.Text = "Purchased Value must be numeric";
            return retValue = false;
        }
        // Each lookup list still on its index 0 prompt fails with its own message.
        if (ddlAssetType.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Asset type";
            return retValue = false;
        }
        if (ddlAssetManufacturer.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Asset manufacturer";
            return retValue = false;
        }
        if (ddlAssetOwnerShip.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Asset Ownership";
            return retValue = false;
        }
        if (ddlAssetStatus.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Asset status";
            return retValue = false;
        }
        if (ddlVendor.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Asset vendor";
            return retValue = false;
        }
        if (ddlDepreciationType.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Depreciation Type";
            return retValue = false;
        }

        if (ContainsOnlyNumbers.IsMatch(txtAssetLifeSpan.Text.ToString()))
        {
            lblErrorMsg.Text = "Asset life spane should be numeric";
            return retValue = false;
        }

        return retValue;
    }
    /// <summary>
    /// Records one change description in the current month's audit table, creating that table first
    /// when needed; any failure is logged and swallowed, so callers carry on.
    /// </summary>
    private void WriteToSelsalixAuditLog(String ChangeDescription)
    {
        string strQuery = string.Empty;
        try
        {
            // The database server builds the table suffix as four-digit year plus two-digit month,
            // e.g. month 3 gives 03 and month 11 gives 11, so each month writes to its own table.
            string strYYYYMM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end"); ;
            string strCount = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYYYYMM + "'");
           
            // The count comes back as text; exactly "0" means this month's table is absent and
            // prCreateMonthWiseTables is run.
            if (strCount == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            //insert data into audit log
            strQuery = "insert into SelsalixAuditLog_" + strYYYYMM + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + strLoginId + "','" + SqlText(Request.QueryString["Id"]) + "',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','','','','" + SqlText((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            // Each entry stores user, query string Id, server time, page file name, description,
            // session IP address and session id; operation, before and after columns are left
            // empty.
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }

    }
    //doubles single quotes so that a value can be placed inside a SQL string literal
    private static string SqlText(string value)
    {
        // Null stays null; otherwise each quote is doubled, e.g. it's becomes it''s.
        return value == null ? null : value.Replace("'", "''");
    }
    //Make fields empty if Add button clicked after Update records in mater details or To perform 2nd Insert operation
    private void ClearControls()
    {

        // Typed fields are emptied and the lists return to the prompt at index 0, while life span,
        // depreciation value and depreciation type keep their values.
        txtAssetAlias.Text = "";
        txtAssetBarCode.Text = "";
        txtAssetModelNo.Text = "";
        txtAssetName.Text = "";
        txtAssetNo.Text = "";
        txtAssetSerialNo.Text = "";
        txtInvoiceNo.Text = "";
        txtPurchasedDate.Text = "";
        txtPurchasedLocation.Text = "";
        txtPurchasedValue.Text = "";
        ddlAssetManufacturer.SelectedIndex = 0;
        ddlAssetOwnerShip.SelectedIndex = 0;
        ddlAssetStatus.SelectedIndex = 0;
        ddlAssetType.SelectedIndex = 0;
        ddlVendor.SelectedIndex = 0;
        
        // The active box is left unticked for the next entry.
        chkIsActive.Checked = false;
    }
    /// <summary>
    /// Empty handler; changing ownership only posts back.
    /// </summary>
    protected void ddlAssetOwnerShip_SelectedIndexChanged(object sender, EventArgs e)
    {


    }
    #endregion
}
