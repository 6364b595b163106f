/*
 * Lets a user add, edit or delete one asset whose data is spread over the AssetMaster,
 * AssetTransaction and AssetDetails tables, reached over ODBC. On the first request it fills the
 * lookup drop-downs and, when the query string carries an id, loads that asset into the controls
 * while recording every loaded column and its old text in a table kept in ViewState. On submit,
 * btnAdd_Click runs Validation and then either inserts new rows under a freshly computed ID or
 * builds UPDATE statements that set only the columns whose control text differs from the recorded
 * old text, all inside one transaction. After a successful save it runs the prPostAsset procedure,
 * writes audit rows to a month-named table, and writes script into the response to refresh the
 * opener window and close this one. Classification values are read from the session key
 * dtCliassification, which Page_Load clears on the first request.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using System.Net.Mail;
using System.IO;
using System.Text.RegularExpressions;

public class AssetDetails : System.Web.UI.Page
{
    protected ScriptManager ScriptManager1;
    protected Label lblMode;
    protected Label lblAssetDetails;
    protected Label lblAssetName;
    protected TextBox txtAssetName;
    protected RequiredFieldValidator RequiredFieldValidator3;
    protected Label lblAssetNo;
    protected TextBox txtAssetNo;
    protected Label lblAssetAlias;
    protected TextBox txtAssetAlias;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected Label lblAssetModelNo;
    protected TextBox txtAssetModelNo;
    protected Label lblAssetType;
    protected DropDownList ddlAssetType;
    protected LinkButton lbtnClassification;
    protected Label lblAssetSerialNo;
    protected TextBox txtAssetSerialNo;
    protected Label lblAssetManufacturer;
    protected DropDownList ddlAssetManufacturer;
    protected Label lblAssetBarCode;
    protected TextBox txtAssetBarCode;
    protected Label lblAssetOwnerShip;
    protected DropDownList ddlAssetOwnerShip;
    protected Label lblAssetStatus;
    protected DropDownList ddlAssetStatus;
    protected Label lblAssetLifeSpan;
    protected TextBox txtAssetLifeSpan;
    protected Label lblDepreciationType;
    protected DropDownList ddlDepreciationType;
    protected CheckBox chkIsActive;
    protected Label lblDepreciationValue;
    protected TextBox txtDepreciationValue;
    protected Label lblTransaction;
    protected Label lblVendor;
    protected DropDownList ddlVendor;
    protected Label lblPurchasedDate;
    protected TextBox txtPurchasedDate;
    protected AjaxControlToolkit.CalendarExtender CE1;
    protected Label lblInvoiceNo;
    protected TextBox txtInvoiceNo;
    protected Label lblPurchasedValue;
    protected TextBox txtPurchasedValue;
    protected Label lblPurchasedLocation;
    protected TextBox txtPurchasedLocation;
    protected Label lblErrorMsg;
    protected Label Label2;
    protected Button btnAdd;
    protected Button btnDelete;
    protected Button btnCancel;
    protected Image imgQRcode;
    protected Button btnFormName;
    protected TextBox txtAreaID;
    protected ValidationSummary ValidationSummary1;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    /// <summary>
    /// Shared helper object used for binding lookups (FillCombo), single values (ReturnScaler) and
    /// ad hoc statements (ExecuteSQL, ExecuteSQLQuery); every call passes its own connection
    /// string.
    /// </summary>
    GenClass cmGen = new GenClass();
    CustomerClass cmCust = new CustomerClass();
    /// <summary>
    /// Error sink: each catch block in this page hands a location label and the exception text to
    /// exp.WriteToLog and then carries on.
    /// </summary>
    Export exp = new Export();
    string msg = "";
    string strLoginId = string.Empty;
    string strQuery = string.Empty;
    string strImagesNames = string.Empty;
    /// <summary>
    /// Key of the asset being saved: in add mode the computed next ID, in update mode the
    /// query-string Id. It is passed to prPostAsset and is used as the AssetID for AssetDetails
    /// updates.
    /// </summary>
    string strAssetId = string.Empty;
    bool loginStatus = false;
    DataTable dtAssetType = new DataTable();
    /// <summary>
    /// Becomes true only right after a transaction commit in btnAdd_Click, and gates the
    /// prPostAsset call.
    /// </summary>
    bool IsSaved = false;
    /// <summary>
    /// Page-level connection that only Page_Load uses for its two reads; the finally block in
    /// Page_Load closes it.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Snapshot of loaded values, one row per column with TableName, ColumnName, ControlName and
    /// OldValue. GroupId and NewValue are always written as empty text. The update branch matches
    /// rows by ColumnName and compares OldValue with the current control text.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Classification rows taken from Session in btnAdd_Click. The insert path reads the Id and
    /// NewValue columns of each row, and the update path also reads AssetDetailsID.
    /// </summary>
    DataTable dtClassification = new DataTable();
    string strConn = string.Empty;
    string strSqlConn = string.Empty;
    OdbcCommand cm;
    int id;
    /// <summary>
    /// Next AssetMaster ID, filled only in add mode. It stays 0 on update, and the QR popup code
    /// relies on that to choose the query-string Id instead.
    /// </summary>
    int maxAssetID;
    string strAssetType = string.Empty;
    string strAssetManufacturer = string.Empty;
    string strAssetOwnerShip = string.Empty;
    string strAssetStatus = string.Empty;
    string strVendorID = string.Empty;
    string strDepreciationType = string.Empty;

    void Page_Load(object sender, System.EventArgs e)
    {
        // strConn is read again on every request because the page instance, and with it every
        // field, is new each time. BindDropdown and Validation both use it.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Cleared on every request, postbacks included.
        Session["ColumnDetails"] = null;
        try
        {
            // The columns must be added on each request because dtMasterInfo starts empty in every
            // new page instance. Rows are only added on the first request, and postbacks read the
            // copy saved in ViewState instead.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            // strLoginId is null when the session has no LoginId. The insert path replaces null
            // with an empty string, while the update path passes it as it is.
            strLoginId = (string)Session["LoginId"];
            if (!Page.IsPostBack)
            {
                // Clearing the classification table on first load keeps values left in the session
                // by an earlier asset from being written for this one.
                Session["dtCliassification"] = null;
                // The lists must be bound before the SelectedValue assignments below. Once a list
                // has items, setting SelectedValue to a value it lacks throws
                // ArgumentOutOfRangeException, which the catch logs, and the rest of the load is
                // skipped.
                BindDropdown();
                // Only an id that is present and empty selects add mode. When the key is absent
                // entirely the value is null, which is not equal to "", so the code takes this
                // update branch.
                if (Request.QueryString["id"] != "")
                {
                    con.Open();
                    OdbcDataReader dr;
                    OdbcCommand cmAssetMaster = new OdbcCommand();
                    cmAssetMaster.Connection = con;
                    // ODBC binds parameters by position to each ?, so the name given to
                    // AddWithValue does not affect binding.
                    cmAssetMaster.CommandText = "select * from AssetMaster Where Id = ? ";
                    cmAssetMaster.Parameters.AddWithValue("@Id", Request.QueryString["id"]);

                    dr = cmAssetMaster.ExecuteReader();
                    // Only the first matching row is read. If no row is found, the snapshot stays
                    // empty and no master column can be detected as changed later.
                    if (dr.Read())
                    {
                        if (dr["AssetNo"] != DBNull.Value)
                        {
                            txtAssetNo.Text = dr["AssetNo"].ToString();
                        }
                        // The snapshot row is added even when the column is null.
                        // DBNull.ToString() gives "", so an empty text box matches it and triggers
                        // no update.
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetNo", "", "txtAssetNo", dr["AssetNo"].ToString(), "");
                        if (dr["AssetName"] != DBNull.Value)
                        {
                            txtAssetName.Text = dr["AssetName"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetName", "", "txtAssetName", dr["AssetName"].ToString(), "");
                        if (dr["AssetAlias"] != DBNull.Value)
                        {
                            txtAssetAlias.Text = dr["AssetAlias"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetAlias", "", "txtAssetAlias", dr["AssetAlias"].ToString(), "");
                        if (dr["AssetType"] != DBNull.Value)
                        {
                            strAssetType = dr["AssetType"].ToString();
                            // The value is padded to 15 characters, so "42" becomes
                            // "000000000000042"; the selection succeeds only if the list's id
                            // values have that form. OldValue is recorded unpadded, and the update
                            // branch compares it with the padded SelectedValue, so the two match
                            // only when the stored text is already 15 characters long.
                            strAssetType = strAssetType.PadLeft(15, '0');
                            ddlAssetType.SelectedValue = strAssetType;
                            // The classification link is shown only when the loaded asset has a
                            // type.
                            lbtnClassification.Visible = true;
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetType", "", "ddlAssetType", dr["AssetType"].ToString(), "");
                        if (dr["AssetManufacturer"] != DBNull.Value)
                        {
                            strAssetManufacturer = dr["AssetManufacturer"].ToString();
                            strAssetManufacturer = strAssetManufacturer.PadLeft(15, '0');
                            ddlAssetManufacturer.SelectedValue = strAssetManufacturer;
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetManufacturer", "", "ddlAssetManufacturer", dr["AssetManufacturer"].ToString(), "");
                        if (dr["AssetSerialNo"] != DBNull.Value)
                        {
                            txtAssetSerialNo.Text = dr["AssetSerialNo"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetSerialNo", "", "txtAssetSerialNo", dr["AssetSerialNo"].ToString(), "");
                        if (dr["AssetModelNo"] != DBNull.Value)
                        {
                            txtAssetModelNo.Text = dr["AssetModelNo"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetModelNo", "", "txtAssetModelNo", dr["AssetModelNo"].ToString(), "");

                        if (dr["AssetBarCodeNo"] != DBNull.Value)
                        {
                            txtAssetBarCode.Text = dr["AssetBarCodeNo"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetBarCodeNo", "", "txtAssetBarCode", dr["AssetBarCodeNo"].ToString(), "");
                        if (dr["AssetOwnerShip"] != DBNull.Value)
                        {
                            strAssetOwnerShip = dr["AssetOwnerShip"].ToString();
                            strAssetOwnerShip = strAssetOwnerShip.PadLeft(15, '0');
                            ddlAssetOwnerShip.SelectedValue = strAssetOwnerShip;
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetOwnerShip", "", "ddlAssetOwnerShip", dr["AssetOwnerShip"].ToString(), "");
                        if (dr["AssetStatus"] != DBNull.Value)
                        {

                            strAssetStatus = dr["AssetStatus"].ToString();
                            strAssetStatus = strAssetStatus.PadLeft(15, '0');
                            ddlAssetStatus.SelectedValue = strAssetStatus;
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetStatus", "", "ddlAssetStatus", dr["AssetStatus"].ToString(), "");
                        // The audit columns are recorded with no control name. The update loops
                        // never test these column names, so these rows never take part in a
                        // comparison.
                        dtMasterInfo.Rows.Add("AssetMaster", "CreationDate", "", "", dr["CreationDate"].ToString(), "");
                        dtMasterInfo.Rows.Add("AssetMaster", "CreatedByID", "", "", dr["CreatedByID"].ToString(), "");
                        dtMasterInfo.Rows.Add("AssetMaster", "UpdatedDate", "", "", dr["UpdatedDate"].ToString(), "");
                        dtMasterInfo.Rows.Add("AssetMaster", "UpdatedByID", "", "", dr["UpdatedByID"].ToString(), "");

                        if (dr["IsActive"] != DBNull.Value)
                        {
                            // The update branch compares this snapshot's OldValue with
                            // chkIsActive.Checked.ToString(), which is "True" or "False".
                            chkIsActive.Checked = Convert.ToBoolean(dr["IsActive"]);
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "IsActive", "", "chkIsActive", dr["IsActive"].ToString(), "");
                        if (dr["AssetLifeSpan"] != DBNull.Value)
                        {
                            txtAssetLifeSpan.Text = dr["AssetLifeSpan"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "AssetLifeSpan", "", "txtAssetLifeSpan", dr["AssetLifeSpan"].ToString(), "");
                        if (dr["DepreciationType"] != DBNull.Value)
                        {
                            strDepreciationType = dr["DepreciationType"].ToString();
                            // Unlike the other lookups, DepreciationType is not padded before it
                            // is selected.
                            ddlDepreciationType.SelectedValue = strDepreciationType;
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "DepreciationType", "", "ddlDepreciationType", dr["DepreciationType"].ToString(), "");
                        if (dr["DepreciationValue"] != DBNull.Value)
                        {
                            txtDepreciationValue.Text = dr["DepreciationValue"].ToString();
                        }
                        dtMasterInfo.Rows.Add("AssetMaster", "DepreciationValue", "", "txtDepreciationValue", dr["DepreciationValue"].ToString(), "");
                    }
                    dr.Close();
                    // The command and its single parameter are reused, so the lone ? here binds
                    // the same query-string id, now matched against AssetId.
                    cmAssetMaster.CommandText = "select VendorID,PurchasedDate,InvoiceNo,PurchasedValue,PurchasedLocation from AssetTransaction where AssetId= ?";
                    dr = cmAssetMaster.ExecuteReader();
                    if (dr.Read())
                    {
                        // Transaction columns get a snapshot row only when they are not null. A
                        // column that was null has no row, so the update loop cannot detect a
                        // change made to it.
                        if (dr["VendorID"] != DBNull.Value)
                        {
                            strVendorID = dr["VendorID"].ToString();
                            ddlVendor.SelectedValue = strVendorID;
                            dtMasterInfo.Rows.Add("AssetTransaction", "VendorID", "", "ddlVendor", dr["VendorID"].ToString(), "");
                        }
                        if (dr["PurchasedDate"] != DBNull.Value)
                        {
                            DateTime date = Convert.ToDateTime(dr["PurchasedDate"].ToString());
                            // The date is shown as day, abbreviated month name and four-digit
                            // year. OldValue keeps the reader's full DateTime text, which differs
                            // from this display text, so the update loop treats PurchasedDate as
                            // changed on every save.
                            string pdate = date.ToString("dd-MMM-yyyy");
                            txtPurchasedDate.Text = pdate;
                            dtMasterInfo.Rows.Add("AssetTransaction", "PurchasedDate", "", "txtPurchasedDate", dr["PurchasedDate"].ToString(), "");
                        }
                        if (dr["InvoiceNo"] != DBNull.Value)
                        {
                            txtInvoiceNo.Text = dr["InvoiceNo"].ToString();
                            dtMasterInfo.Rows.Add("AssetTransaction", "InvoiceNo", "", "txtInvoiceNo", dr["InvoiceNo"].ToString(), "");
                        }
                        if (dr["PurchasedValue"] != DBNull.Value)
                        {
                            // OldValue keeps the raw text. The update branch compares both sides
                            // as decimals, so "10.50" against "10.5" does not count as a change.
                            txtPurchasedValue.Text = Convert.ToDecimal(dr["PurchasedValue"]).ToString();
                            dtMasterInfo.Rows.Add("AssetTransaction", "PurchasedValue", "", "txtPurchasedValue", dr["PurchasedValue"].ToString(), "");
                        }
                        if (dr["PurchasedLocation"] != DBNull.Value)
                        {
                            txtPurchasedLocation.Text = dr["PurchasedLocation"].ToString();
                            dtMasterInfo.Rows.Add("AssetTransaction", "PurchasedLocation", "", "txtPurchasedLocation", dr["PurchasedLocation"].ToString(), "");

                        }

                    }
                    // The snapshot is kept in ViewState so that the update postback can compare
                    // old and new values without reading the database again.
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                    lblMode.Text = "Update Asset :" + txtAssetNo.Text.ToString();
                    btnAdd.Text = "Update";
                }
                else
                {
                    // In add mode the snapshot is stored empty and Delete is hidden, because there
                    // is no row to remove yet.
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                    btnDelete.Visible = false;
                    lblMode.Text = "Add: New Asset";
                    btnAdd.Text = "Add";
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged and swallowed, and the page renders with whatever controls
            // were filled before the failure.
            exp.WriteToLog("AssetDetails.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

        }
    }

    /// <summary>
    /// Binds six lookup lists and inserts a prompt item at index 0 of each one after binding.
    /// Validation depends on this: SelectedIndex 0 means nothing was chosen, and ClearControls
    /// resets the lists to that index.
    /// </summary>
    private void BindDropdown()
    {
        strQuery = "select id,Name from subgroupmaster where groupid='AssetStatus'";
        ddlAssetStatus.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQuery);

        ddlAssetStatus.DataValueField = "id";
        ddlAssetStatus.DataTextField = "Name";
        ddlAssetStatus.DataBind();

        ddlAssetStatus.Items.Insert(0, "Select Asset status");
        strQuery = "select id,Name from subgroupmaster where groupid='AssetOwnerShip'";
        ddlAssetOwnerShip.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQuery);
        ddlAssetOwnerShip.DataValueField = "id";
        ddlAssetOwnerShip.DataTextField = "Name";
        ddlAssetOwnerShip.DataBind();
        ddlAssetOwnerShip.Items.Insert(0, "Select Asset OwnerShip");
        strQuery = "select id ,Name from subgroupmaster where groupid='AssetManufacturer'";
        ddlAssetManufacturer.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQuery);
        ddlAssetManufacturer.DataValueField = "id";
        ddlAssetManufacturer.DataTextField = "Name";
        ddlAssetManufacturer.DataBind();
        ddlAssetManufacturer.Items.Insert(0, "Select Asset Manufacturer");
        // The join keeps only asset types with at least one classification mapping. DISTINCT
        // removes the duplicates that several mappings would otherwise produce, and the results
        // are ordered by name.
        strQuery = "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name";
        // The same query runs twice: once here to count the rows, and once through FillCombo to
        // bind the list.
        DataSet DS = cmGen.ExecuteSQL(strConn, strQuery);
        dtAssetType = DS.Tables[0];
        if (dtAssetType.Rows.Count > 0)
        {
            ddlAssetType.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQuery);
            ddlAssetType.DataValueField = "id";
            ddlAssetType.DataTextField = "Name";
            ddlAssetType.DataBind();
            ddlAssetType.Items.Insert(0, "Select Asset Type");
        }
        else
        {
            // With no mapped types the list is left with no items, not even a prompt, and this
            // message is shown instead.
            lblErrorMsg.Text = "Asset Type and Classification not mapped. Please do Mapping First";
        }
        strQuery = "select id,VendorName from AssetVendorMaster";
        ddlVendor.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQuery);
        ddlVendor.DataValueField = "id";
        ddlVendor.DataTextField = "VendorName";
        ddlVendor.DataBind();
        ddlVendor.Items.Insert(0, "Select Vendor Name");

        // Depreciation types come from their own table and use the Id and DepreciationType columns
        // as value and text.
        strQuery = "select Id,DepreciationType from DepreciationType";
        ddlDepreciationType.DataSource = cmGen.FillCombo(strConn, "DepreciationType", strQuery);
        ddlDepreciationType.DataValueField = "Id";
        ddlDepreciationType.DataTextField = "DepreciationType";
        ddlDepreciationType.DataBind();
        ddlDepreciationType.Items.Insert(0, "Select Depreciation Type");
    }
    protected void btnUpload_Click(object sender, EventArgs e)
    {
    }


    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {

    }

    /// <summary>
    /// Saves the form in add or update mode inside one ODBC transaction, runs prPostAsset after a
    /// commit, and writes browser script afterwards. A failure at any point leaves IsAdd false, so
    /// no script is written and the window stays open.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction Tr = null;
        OdbcConnection conn = new OdbcConnection();
        string strQuery = string.Empty;
        string strQuery1 = string.Empty;
        // This handler uses its own connection, separate from the con field that Page_Load uses.
        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        bool IsAdd = false;
        string AssetTypeId = string.Empty;
        // When Validation fails, nothing is saved and IsAdd stays false; lblErrorMsg already holds
        // the reason.
        if (Validation())
        {
            try
            {

                // The session table is null when no classification values were set. The insert
                // loop checks for null, and the update branch checks for null and for at least one
                // row.
                dtClassification = (DataTable)Session["dtCliassification"];
                AssetTypeId = ddlAssetType.SelectedValue.ToString();
                // The mode comes from the button text that Page_Load set to "Add" or "Update"; the
                // text survives postbacks through ViewState.
                if (btnAdd.Text.ToString() == "Add")
                {

                    try
                    {
                        //Get the max asset ID and store the next one in maxAssetID
                        strQuery = "select MAX(ID) As Id from ASSETMASTER";
                        OdbcCommand myCommands;
                        OdbcDataReader myReaders;
                        myCommands = new OdbcCommand();
                        if (conn.State == System.Data.ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        conn.Open();
                        myCommands.Connection = conn;
                        myCommands.CommandText = strQuery;
                        myReaders = myCommands.ExecuteReader();
                        // Stores a progress marker in the session under ErrorPosition.
                        HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
                        // MAX over an empty table returns one row holding NULL, which gives the
                        // first ID of 1; otherwise a maximum of 57 gives 58.
                        if (myReaders.Read())
                        {
                            if (myReaders["Id"] != DBNull.Value)
                            {
                                maxAssetID = Convert.ToInt32(myReaders[0].ToString()) + 1;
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
                        exp.WriteToLog("AssetDetails.aspx.cs :btnAdd_Click()", ex.ToString());
                    }

                    // All three inserts run under one transaction, so a failure in any of them
                    // lets the catch roll back the whole set.
                    conn.Open();
                    Tr = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    myCommand.Connection = conn;
                    myCommand.Transaction = Tr;
                    //Inserting data into master table
                    strQuery = " insert into AssetMaster(ID,AssetNo,AssetName,AssetAlias,AssetType,AssetManufacturer,AssetModelNo,AssetSerialNo,AssetBarCodeNo,AssetOwnerShip,AssetStatus,AssetImage,CreationDate,CreatedByID,UpdatedDate,UpdatedByID,IsActive,AssetLifeSpan,DepreciationType,DepreciationValue,QRCodeData,QRCodeGeneratedDate,QRCodeGeneratedById)" +
                         "Values(?,?,?,?,?,?,?,?,?,?,?,null,?,?,null,null,?,?,?,?,null,null,null)";
                    // The command is reused for every statement, so its parameters must be cleared
                    // first. The AddWithValue calls must follow the order of the ? marks, because
                    // ODBC binds them by position.
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("@ID", maxAssetID);
                    myCommand.Parameters.AddWithValue("@AssetNo", txtAssetNo.Text.ToString());
                    myCommand.Parameters.AddWithValue("@AssetName", txtAssetName.Text.ToString());
                    myCommand.Parameters.AddWithValue("@AssetAlias", txtAssetAlias.Text.ToString());
                    myCommand.Parameters.AddWithValue("@AssetType", ddlAssetType.SelectedValue.ToString());
                    myCommand.Parameters.AddWithValue("@AssetManufacturer", ddlAssetManufacturer.SelectedValue);
                    myCommand.Parameters.AddWithValue("@AssetModelNo", txtAssetModelNo.Text.ToString());
                    myCommand.Parameters.AddWithValue("@AssetSerialNo", txtAssetSerialNo.Text.ToString());
                    myCommand.Parameters.AddWithValue("@AssetBarCodeNo", txtAssetBarCode.Text.ToString());
                    myCommand.Parameters.AddWithValue("@AssetOwnerShip", ddlAssetOwnerShip.SelectedValue);
                    myCommand.Parameters.AddWithValue("@AssetStatus", ddlAssetStatus.SelectedValue);
                    myCommand.Parameters.AddWithValue("@CreationDate", System.DateTime.Now.ToString("dd/MMM/yyyy hh:mm:ss"));
                    myCommand.Parameters.AddWithValue("@CreatedByID", strLoginId ?? string.Empty);
                    // IsActive is sent as the text "True" or "False".
                    myCommand.Parameters.AddWithValue("@IsActive", chkIsActive.Checked.ToString());
                    myCommand.Parameters.AddWithValue("@AssetLifeSpan", txtAssetLifeSpan.Text.ToString());
                    myCommand.Parameters.AddWithValue("@DepreciationType", ddlDepreciationType.SelectedValue.ToString());
                    myCommand.Parameters.AddWithValue("@DepreciationValue", txtDepreciationValue.Text.ToString());
                    myCommand.CommandText = strQuery;
                    // A CommandTimeout of 0 means the command waits without a time limit.
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();

                    //Inserting data into Transaction table
                    strQuery = "insert into AssetTransaction(AssetID,VendorID,PurchasedDate,InvoiceNo,PurchasedValue,PurchasedLocation)" +
                              "values(?,?,?,?,?,?)";
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("@AssetID", maxAssetID);
                    myCommand.Parameters.AddWithValue("@VendorID", ddlVendor.SelectedValue);
                    myCommand.Parameters.AddWithValue("@PurchasedDate", txtPurchasedDate.Text.ToString());
                    myCommand.Parameters.AddWithValue("@InvoiceNo", txtInvoiceNo.Text.ToString());
                    myCommand.Parameters.AddWithValue("@PurchasedValue", txtPurchasedValue.Text.ToString());
                    myCommand.Parameters.AddWithValue("@PurchasedLocation", txtPurchasedLocation.Text.ToString());
                    myCommand.CommandText = strQuery;
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();

                    //Inserting records into AssetDetails
                    if (dtClassification != null)
                    foreach (DataRow dr in dtClassification.Rows)
                    {
                                string sClassificationID = dr["Id"].ToString();
                                sClassificationID = sClassificationID.PadLeft(15, '0');
                                strQuery = "insert into AssetDetails(AssetTypeID,AssetID,ClassificationID,ClassificationValue,CreationDate,CreatedByID,UpdatedDate,UpdatedByID,IsActive)" +
                                           "values(?,?,?,?,?,?,null,null,?)";
                                myCommand.Parameters.Clear();
                                myCommand.Parameters.AddWithValue("@AssetTypeID", ddlAssetType.SelectedValue);
                                myCommand.Parameters.AddWithValue("@AssetID", maxAssetID);
                                myCommand.Parameters.AddWithValue("@ClassificationID", sClassificationID);
                                myCommand.Parameters.AddWithValue("@ClassificationValue", dr["NewValue"].ToString());
                                myCommand.Parameters.AddWithValue("@CreationDate", System.DateTime.Now.ToString("dd/MMM/yyyy hh:mm:ss"));
                                myCommand.Parameters.AddWithValue("@CreatedByID", strLoginId ?? string.Empty);
                                myCommand.Parameters.AddWithValue("@IsActive", chkIsActive.Checked.ToString());
                                myCommand.CommandText = strQuery;
                                myCommand.CommandTimeout = 0;
                                myCommand.ExecuteNonQuery();
                    }

                    // The audit entry is written after the commit, outside the transaction.
                    // WriteToSelsalixAuditLog catches its own errors, so a failure there cannot
                    // undo the save.
                    Tr.Commit();
                    IsSaved = true;
                    ClearControls();
                    WriteToSelsalixAuditLog("Insert records successfully into AssetMaster,AssetTransaction,AssetDetails");
                }
                else
                {
                    conn.Open();
                    Tr = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    myCommand.Connection = conn;
                    myCommand.Transaction = Tr;
                    // Query-string keys are matched without regard to case, so "Id" here reads the
                    // same value as "id" in Page_Load.
                    strAssetId = Request.QueryString["Id"].ToString();
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    // Two texts are built side by side. strQuery embeds the literal values and is
                    // used only for the audit log, while strUpdateMaster holds ? marks and is the
                    // statement that runs. Each AddSetColumn call appends a parameter in the same
                    // order as its ? mark.
                    strQuery = "Update AssetMaster set ";
                    string strUpdateMaster = "Update AssetMaster set ";
                    myCommand.Parameters.Clear();
                    // Each snapshot row is checked once against every column name, and a column is
                    // added only when its old text differs from the control's current text. For
                    // example, OldValue "Pump A" with a text box holding "Pump B" adds
                    // "AssetName='Pump B'," to the audit text and "AssetName=?," to the statement,
                    // with @AssetName bound to "Pump B".
                    foreach (DataRow drRow in dtMasterInfo.Rows)
                    {
                        if (drRow["ColumnName"].ToString() == "AssetNo")
                        {
                            if (drRow["OldValue"].ToString() != txtAssetNo.Text.ToString())
                            {
                                strQuery = strQuery + "AssetNo='" + EscapeSql(txtAssetNo.Text.ToString()) + "',";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetNo", txtAssetNo.Text.ToString());
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "AssetName")
                        {
                            if (drRow["OldValue"].ToString() != txtAssetName.Text.ToString())
                            {
                                strQuery = strQuery + "AssetName='" + EscapeSql(txtAssetName.Text.ToString()) + "',";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetName", txtAssetName.Text.ToString());
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "AssetAlias")
                        {
                            if (drRow["OldValue"].ToString() != txtAssetAlias.Text.ToString())
                            {
                                strQuery = strQuery + "AssetAlias='" + EscapeSql(txtAssetAlias.Text.ToString()) + "',";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetAlias", txtAssetAlias.Text.ToString());
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "AssetType")
                        {
                            if (drRow["OldValue"].ToString() != ddlAssetType.SelectedValue)
                            {
                                // Drop-down values go into the audit text without quotes.
                                strQuery = strQuery + "AssetType=" + ddlAssetType.SelectedValue + ",";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetType", ddlAssetType.SelectedValue);
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "AssetManufacturer")
                        {
                            if (drRow["OldValue"].ToString() != ddlAssetManufacturer.SelectedValue)
                            {
                                strQuery = strQuery + "AssetManufacturer=" + ddlAssetManufacturer.SelectedValue + ",";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetManufacturer", ddlAssetManufacturer.SelectedValue);
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "AssetModelNo")
                        {
                            if (drRow["OldValue"].ToString() != txtAssetModelNo.Text.ToString())
                            {
                                strQuery = strQuery + "AssetModelNo='" + EscapeSql(txtAssetModelNo.Text.ToString()) + "',";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetModelNo", txtAssetModelNo.Text.ToString());
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "AssetSerialNo")
                        {
                            if (drRow["OldValue"].ToString() != txtAssetSerialNo.Text.ToString())
                            {
                                strQuery = strQuery + "AssetSerialNo='" + EscapeSql(txtAssetSerialNo.Text.ToString()) + "',";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetSerialNo", txtAssetSerialNo.Text.ToString());
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "AssetBarCodeNo")
                        {
                            if (drRow["OldValue"].ToString() != txtAssetBarCode.Text.ToString())
                            {
                                strQuery = strQuery + "AssetBarCodeNo='" + EscapeSql(txtAssetBarCode.Text.ToString()) + "',";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetBarCodeNo", txtAssetBarCode.Text.ToString());
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "AssetOwnerShip")
                        {
                            if (drRow["OldValue"].ToString() != ddlAssetOwnerShip.SelectedValue)
                            {
                                strQuery = strQuery + "AssetOwnerShip=" + ddlAssetOwnerShip.SelectedValue + ",";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetOwnerShip", ddlAssetOwnerShip.SelectedValue);
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "AssetStatus")
                        {
                            if (drRow["OldValue"].ToString() != ddlAssetStatus.SelectedValue)
                            {
                                strQuery = strQuery + "AssetStatus=" + ddlAssetStatus.SelectedValue + ",";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetStatus", ddlAssetStatus.SelectedValue);
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "IsActive")
                        {
                            if (drRow["OldValue"].ToString() != chkIsActive.Checked.ToString())
                            {
                                // Concatenating the bool writes "True" or "False" into the audit
                                // text.
                                strQuery = strQuery + "IsActive='" + chkIsActive.Checked + "',";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "IsActive", chkIsActive.Checked.ToString());

                            }
                        }
                        if (drRow["ColumnName"].ToString() == "DepreciationType")
                        {
                            if (drRow["OldValue"].ToString() != ddlDepreciationType.SelectedValue)
                            {
                                strQuery = strQuery + "DepreciationType=" + ddlDepreciationType.SelectedValue + ",";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "DepreciationType", ddlDepreciationType.SelectedValue);
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "AssetLifeSpan")
                        {
                            if (drRow["OldValue"].ToString() != txtAssetLifeSpan.Text.ToString())
                            {
                                strQuery = strQuery + "AssetLifeSpan='" + EscapeSql(txtAssetLifeSpan.Text.ToString()) + "',";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "AssetLifeSpan", txtAssetLifeSpan.Text.ToString());
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "DepreciationValue")
                        {
                            if (drRow["OldValue"].ToString() != txtDepreciationValue.Text.ToString())
                            {
                                strQuery = strQuery + "DepreciationValue='" + EscapeSql(txtDepreciationValue.Text.ToString()) + "',";
                                strUpdateMaster = strUpdateMaster + AddSetColumn(myCommand, "DepreciationValue", txtDepreciationValue.Text.ToString());
                            }
                        }
                    }
                    // The audit text differs from its prefix only if some column changed. Every
                    // SET piece ends in a comma, so appending the two update columns closes the
                    // list with no trimming, for example "Update AssetMaster set
                    // AssetName=?,UpdatedDate=?,UpdatedByID=? Where id=?".
                    if (strQuery != "Update AssetMaster set ")
                    {
                        WriteToSelsalixAuditLog(strQuery);
                        strUpdateMaster = strUpdateMaster + "UpdatedDate=?,UpdatedByID=? Where id=?";
                        // These three parameters come after the changed-column parameters,
                        // matching the order of the trailing ? marks. UpdatedDate holds only the
                        // date part.
                        myCommand.Parameters.AddWithValue("@UpdatedDate", System.DateTime.Now.ToString("dd/MMM/yyyy"));
                        myCommand.Parameters.AddWithValue("@UpdatedByID", strLoginId);
                        myCommand.Parameters.AddWithValue("@Id", Request.QueryString["Id"]);
                        myCommand.CommandText = strUpdateMaster;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                    }

                    //Updating records into Asset transaction
                    strQuery1 = "Update AssetTransaction set ";
                    string strUpdateTransaction = "Update AssetTransaction set ";
                    // Parameters are cleared so that the transaction statement starts with its own
                    // positional list.
                    myCommand.Parameters.Clear();
                    foreach (DataRow drRow in dtMasterInfo.Rows)
                    {
                        if (drRow["ColumnName"].ToString() == "VendorID")
                        {
                            if (drRow["OldValue"].ToString() != ddlVendor.SelectedValue)
                            {
                                strQuery1 = strQuery1 + "VendorID=" + ddlVendor.SelectedValue + ",";
                                strUpdateTransaction = strUpdateTransaction + AddSetColumn(myCommand, "VendorID", ddlVendor.SelectedValue);
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "PurchasedDate")
                        {
                            if (drRow["OldValue"].ToString() != txtPurchasedDate.Text.ToString())
                            {
                                strQuery1 = strQuery1 + "PurchasedDate='" + EscapeSql(txtPurchasedDate.Text.ToString()) + "',";
                                strUpdateTransaction = strUpdateTransaction + AddSetColumn(myCommand, "PurchasedDate", txtPurchasedDate.Text.ToString());
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "InvoiceNo")
                        {
                            if (drRow["OldValue"].ToString() != txtInvoiceNo.Text.ToString())
                            {
                                strQuery1 = strQuery1 + "InvoiceNo='" + EscapeSql(txtInvoiceNo.Text.ToString()) + "',";
                                strUpdateTransaction = strUpdateTransaction + AddSetColumn(myCommand, "InvoiceNo", txtInvoiceNo.Text.ToString());
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "PurchasedValue")
                        {
                            // Values are compared as decimals. An empty or non-numeric old or new
                            // value makes Convert.ToDecimal throw, and the outer catch then rolls
                            // back the whole update.
                            if (Convert.ToDecimal(drRow["OldValue"]) != Convert.ToDecimal(txtPurchasedValue.Text.ToString()))
                            {
                                strQuery1 = strQuery1 + "PurchasedValue=" + txtPurchasedValue.Text.ToString() + ",";
                                strUpdateTransaction = strUpdateTransaction + AddSetColumn(myCommand, "PurchasedValue", txtPurchasedValue.Text.ToString());
                            }
                        }
                        if (drRow["ColumnName"].ToString() == "PurchasedLocation")
                        {
                            if (drRow["OldValue"].ToString() != txtPurchasedLocation.Text.ToString())
                            {
                                strQuery1 = strQuery1 + "PurchasedLocation='" + EscapeSql(txtPurchasedLocation.Text.ToString()) + "',";
                                strUpdateTransaction = strUpdateTransaction + AddSetColumn(myCommand, "PurchasedLocation", txtPurchasedLocation.Text.ToString());
                            }
                        }
                    }
                    // The trailing comma is removed here, so "Update AssetTransaction set
                    // InvoiceNo=?," becomes "Update AssetTransaction set InvoiceNo=?" before "
                    // where Assetid=?" is appended.
                    if (strQuery1 != "Update AssetTransaction set ")
                    {
                        strQuery1 = strQuery1.Substring(0, strQuery1.Length - 1);
                        strQuery1 = strQuery1 + " where Assetid='" + EscapeSql(Request.QueryString["Id"]) + "'";
                        WriteToSelsalixAuditLog(strQuery1);
                        strUpdateTransaction = strUpdateTransaction.Substring(0, strUpdateTransaction.Length - 1) + " where Assetid=?";
                        myCommand.Parameters.AddWithValue("@AssetId", Request.QueryString["Id"]);
                        myCommand.CommandText = strUpdateTransaction;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                    }

                    //Update Records into AssetDetails
                    if (dtClassification != null && dtClassification.Rows.Count > 0)
                    {
                    string strQueryDetails = string.Empty;
                     strQueryDetails = "Update AssetDetails set ";
                        // Each classification row runs its own UPDATE, keyed by asset and padded
                        // classification id. Every row must carry an AssetDetailsID that can be
                        // converted to int, or the conversion throws and the whole save is rolled
                        // back.
                        foreach (DataRow dr in dtClassification.Rows)
                        {
                            string strValue = dr["NewValue"].ToString();
                            int intAssetDetailId = Convert.ToInt32(dr["AssetDetailsID"]);
                            string strId = dr["Id"].ToString().PadLeft(15, '0');
                            // A row with an empty NewValue adds nothing to the text, so the check
                            // below skips running any statement for it.
                            if (!string.IsNullOrEmpty(strValue))
                            {
                                strQueryDetails += "ClassificationValue=?,UpdatedDate=?,UpdatedByID=? where AssetID=? and classificationid=? ";
                                myCommand.Parameters.Clear();
                                myCommand.Parameters.AddWithValue("@ClassificationValue", dr["NewValue"].ToString());
                                myCommand.Parameters.AddWithValue("@UpdatedDate", System.DateTime.Now.ToString("dd/MMM/yyyy"));
                                // UpdatedByID is converted to int here. A null login id becomes 0,
                                // and non-numeric text throws.
                                myCommand.Parameters.AddWithValue("@UpdatedByID", System.Convert.ToInt32(strLoginId));
                                myCommand.Parameters.AddWithValue("@AssetID", strAssetId);
                                myCommand.Parameters.AddWithValue("@ClassificationID", strId);
                            }
                            if (strQueryDetails != "Update AssetDetails set ")
                            {
                                myCommand.CommandText = strQueryDetails;
                                myCommand.CommandTimeout = 0;
                                myCommand.ExecuteNonQuery();
                                // The text is reset after each run so that the next row starts
                                // from the bare prefix.
                                strQueryDetails = "Update AssetDetails set ";
                            }
                            WriteToSelsalixAuditLog(strQueryDetails);
                        }
                    }
                    Tr.Commit();
                    IsSaved = true;
                    ClearControls();
                    WriteToSelsalixAuditLog("Update records successfully into AssetMaster,AssetTransaction where id=" + Request.QueryString["Id"]);
                }
                if (IsSaved)
                {

                    // The procedure runs after the commit through cmGen, outside the transaction.
                    // Both arguments are quoted literals with any single quotes doubled.
                    strQuery = "exec [prPostAsset] '" + EscapeSql(AssetTypeId) + "','" + EscapeSql(strAssetId) + "'";
                    cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                }

                // Nothing closes conn before this point on the success paths, so reaching here
                // with it open means the save completed; that is what sets IsAdd.
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                    IsAdd = true;
                }
            }
            catch (Exception ex)
            {
                // An OdbcTransaction's Connection becomes null after commit or rollback, so this
                // check skips Rollback for a transaction that has already finished.
                if (Tr != null && Tr.Connection != null)
                Tr.Rollback();
                exp.WriteToLog("AssetDetails.aspx.cs :btnAdd_Click()", ex.ToString());
            }
        }
        // Only the exact posted value "Yes" in confirm_value opens the QR code window.
        string storeValue = Request.Form["confirm_value"];
        {
            {
                if (IsAdd)
                {
                    if (storeValue == "Yes")
                    {
                        string strFile = string.Empty;
                        // maxAssetID is above 0 only after an add, so an update falls back to the
                        // query-string Id.
                        if (maxAssetID > 0)
                        {
                            strFile = "QRCodeGenerate.aspx?&AssetId=" + maxAssetID;
                        }
                        else
                        {
                            strFile = "QRCodeGenerate.aspx?&AssetId=" + Request.QueryString["Id"];
                        }
                        // The script is written straight into the response output, and the browser
                        // runs it as the page loads.
                        string Confirm = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=400,height=270');mywin.location.href='" + strFile + "';mywin.focus()</script>";
                        Response.Write(Confirm);
                    }
                    else
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "alert", "alert('You clicked NO!')", true);
                    }
                }
            }
                // After a save, the opener's btnSelectedRecord button is clicked and this window
                // closes. This relies on the page having been opened with window.open, so that
                // window.opener exists.
                if (IsAdd)
                {
                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    string strscript2 = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                    Response.Write(strscript2);
                }
        }
    }


    /// <summary>
    /// When a real type is chosen, shows the classification link and counts that type's mapping
    /// rows. With at least one mapping it opens AssetConfiguration.aspx with the type and the
    /// current asset id; otherwise it shows a message. Choosing the prompt item hides the link.
    /// </summary>
    protected void ddlAssetType_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblErrorMsg.Text = "";
            if (ddlAssetType.SelectedIndex > 0)
            {
                lbtnClassification.Visible = true;
                // The selected value is embedded as a quoted literal with any single quotes
                // doubled.
                strQuery = "select count(id) from AssetTypeClassificationmapping where AssetTypeId='" + EscapeSql(ddlAssetType.SelectedValue) + "'";
                int RecordCount = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                if (RecordCount > 0)
                {
                    if (ddlAssetType.SelectedIndex > 0)
                    {
                        string strFile = "AssetConfiguration.aspx?AssetTypeId=" + ddlAssetType.SelectedValue + "&AssetId=" + Request.QueryString["id"];
                        string strscript = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=600,height=450');mywin.location.href='" + strFile + "';mywin.focus()</script>";
                        Response.Write(strscript);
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
                lbtnClassification.Visible = false;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetDetails.aspx.cs :ddlAssetType_SelectedIndexChanged ", ex.ToString());
        }
    }

    /// <summary>
    /// Opens AssetConfiguration.aspx in a small popup, passing the two-quote text '' as AssetTypeId
    /// along with the current id.
    /// </summary>
    public void HyperlinkClick()
    {
        string strFile = "AssetConfiguration.aspx?AssetTypeId=''&AssetId=" + Request.QueryString["id"];
        string strscript = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=300,height=170');mywin.location.href='" + strFile + "';mywin.focus()</script>";
        Response.Write(strscript);
    }


    /// <summary>
    /// Opens AssetConfiguration.aspx with an empty AssetTypeId and the current asset id.
    /// </summary>
    protected void lbtnClassification_Click(object sender, EventArgs e)
    {
        string strFile = "AssetConfiguration.aspx?AssetTypeId=" + "&AssetId=" + Request.QueryString["id"];
        string strscript = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=600,height=450');mywin.location.href='" + strFile + "';mywin.focus()</script>";
        Response.Write(strscript);
    }
    /// <summary>
    /// Passes the session LoginId as the AssetTypeId parameter of the classification page.
    /// </summary>
    protected void btnClassification_Click(object sender, EventArgs e)
    {
        string strFile = "AssetClassification.aspx?AssetTypeId=" + Session["LoginId"];
        string strscript = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=700,height=370');mywin.location.href='" + strFile + "';mywin.focus()</script>";
        Response.Write(strscript);
    }
    /// <summary>
    /// Opens a maintenance page in a popup and passes the session LoginId as its Id parameter.
    /// </summary>
    protected void btnAssetTypeAdd_Click(object sender, EventArgs e)
    {
        string strFile = "AssetType.aspx?Id=" + Session["LoginId"];
        string strscript = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=500,height=270');mywin.location.href='" + strFile + "';mywin.focus()</script>";
        Response.Write(strscript);
    }
    protected void btnAssetManufacturerAdd_Click(object sender, EventArgs e)
    {
        string strFile = "AssetManufacturer.aspx?Id=" + Session["LoginId"];
        string strscript = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=500,height=270');mywin.location.href='" + strFile + "';mywin.focus()</script>";
        Response.Write(strscript);
    }
    protected void btnAssetStatusAdd_Click(object sender, EventArgs e)
    {
        string strFile = "AssetManufacturer.aspx?Id=" + Session["LoginId"];
        string strscript = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=500,height=270');mywin.location.href='" + strFile + "';mywin.focus()</script>";
        Response.Write(strscript);
    }
    /// <summary>
    /// Logs the close, refreshes the opener through its btnSelectedRecord button, closes this
    /// window and removes valuesBeforeOperation from the session.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        WriteToSelsalixAuditLog("Close Asset Details page");
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        string strscript2 = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strscript2);
        Session.Remove("valuesBeforeOperation");


    }

    /// <summary>
    /// Deletes an asset only when neither assetallocation nor assetallocationhistory references it.
    /// The three deletes share one transaction, and the window is closed only after a successful
    /// commit.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        string strQuery = string.Empty;
        string strId = string.Empty;
        // The Id is read before the try block, so a missing Id throws here and this handler does
        // not catch it.
        strId = Request.QueryString["Id"].ToString();

        bool IsDeleted = false;
        
        int intFinalCount;
        bool IsExists = false;

        string strConn = ConfigurationSettings.AppSettings["connectionstring"];

        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction Tr = null;
        OdbcConnection conn = new OdbcConnection();
        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {

            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            Tr = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
            myCommand.Connection = conn;
            myCommand.Transaction = Tr;
            {
                if (btnDelete.Text == "Delete")
                {
                    // These counts run through cmGen on their own connection, outside the
                    // transaction opened above.
                    strQuery = "select count(*) from assetallocation where AssetId='" + EscapeSql(strId) + "'";
                    intFinalCount = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                    if (intFinalCount > 0)
                    {
                        IsExists = true;
                    }
                    // The history table is checked only when the allocation table has no rows for
                    // the asset.
                    if (IsExists == false)
                    {
                        strQuery = "select count(*) from assetallocationhistory where AssetId='" + EscapeSql(strId) + "'";
                        intFinalCount = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                        if (intFinalCount > 0)
                        {
                            IsExists = true;
                        }
                    }

                    if (IsExists == false)
                    {
                        // The single parameter is added once, and all three deletes reuse it
                        // because each text has exactly one ?.
                        myCommand.Parameters.AddWithValue("@AssetId", strId);
                        // Rows that point to the asset by AssetId are removed before the
                        // AssetMaster row itself.
                        strQuery = "Delete from AssetDetails where AssetId=?";
                        myCommand.CommandText = strQuery;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                        strQuery = "Delete from AssetTransaction where AssetId=?";
                        myCommand.CommandText = strQuery;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                        strQuery = "Delete from Assetmaster where Id=?";
                        myCommand.CommandText = strQuery;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                        IsDeleted = true;
                        Tr.Commit();
                    }
                    else
                    {
                        // When the asset is blocked, no delete statement has run under the
                        // transaction. It is not committed, and the finally block closes the
                        // connection.
                        lblErrorMsg.Style.Add("color", "red");
                        lblErrorMsg.Text = "user can not delete asset ";
                    }
                    // This audit entry is written whether or not the delete ran.
                    WriteToSelsalixAuditLog("Logging out for Asset Delete");
                }
            }

        }
        catch (Exception ex)
        {
            if (Tr != null && Tr.Connection != null)
            Tr.Rollback();
            IsDeleted = false;
            lblErrorMsg.Style.Add("color", "red");
            lblErrorMsg.Text = "Error occurred while deleting records";
            // Logs the inner exception's message when there is one, and the outer exception's
            // message otherwise.
            exp.WriteToLog("AssetDetails.aspx.cs :btnDelete_Click()", (ex.InnerException ?? ex).Message.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        // The opener is refreshed and the window closed only after a commit; otherwise the page
        // stays open showing the red message.
        if (IsDeleted)
        {
            Response.Write("<script language='javascript type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            string strscript2 = "<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(strscript2);
        }
    }

    /// <summary>
    /// Checks rules in a fixed order and returns false at the first failure, after putting its
    /// message in lblErrorMsg; only one message is shown per submit. Add mode checks that the
    /// serial, barcode and asset number are unique, while edit mode also requires the serial and
    /// barcode.
    /// </summary>
    private bool Validation()
    {
        bool flag = true;// retrun false if condition fails
        // Matches any run of non-digit characters, so IsMatch being true means some non-digit is
        // present. "12" passes, while "1.5" and "12a" fail; empty text has no match and passes.
        Regex regexnumber = new Regex("[^0-9]+"); //regex that allows only numbers
        int SerialCount, BarCodeCount, AssetNoCount;
        // Add mode is chosen the same way as in Page_Load: the id must be present and empty.
        if (Request.QueryString["id"] == "")
        {
            //Check for Asset Serial No
            if (txtAssetSerialNo.Text != "")
            {
                // In add mode, any existing row with the same serial rejects the entry. An empty
                // serial skips the check.
                strQuery = "select count(AssetSerialNo) from AssetMaster where AssetSerialNo='" + EscapeSql(txtAssetSerialNo.Text.ToString()) + "'";
                SerialCount = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                if (SerialCount > 0)
                {
                    lblErrorMsg.Text = "Asset Serial No is already present";
                    return flag = false;
                }
            }
            //Check for Asset BarCode
            if (txtAssetBarCode.Text != "")
            {
                strQuery = "select count(AssetBarCodeNo) from AssetMaster where AssetBarCodeNo='" + EscapeSql(txtAssetBarCode.Text.ToString()) + "'";
                BarCodeCount = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                if (BarCodeCount != 0)
                {
                    lblErrorMsg.Text = "Asset Bar Code is already present";
                    return flag = false;
                }
            }
            //Check for Asset No
            if(txtAssetNo.Text!="")
            {
                strQuery = "select count(AssetNo) from AssetMaster where AssetNo='" + EscapeSql(txtAssetNo.Text.ToString()) + "'";
                AssetNoCount = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                if (AssetNoCount != 0)
                {
                    lblErrorMsg.Text = "Asset No is already present";
                    return flag = false;
                }
            }
        }
        else
        {
            //Check for Asset Serial No
            if (txtAssetSerialNo.Text != "")
            {
                // In edit mode the current row is excluded with Id<>?, so any count above 0 means
                // another asset already has this serial.
                strQuery = "select count(AssetSerialNo) from AssetMaster where AssetSerialNo=? and Id<>?";
                using (OdbcConnection countConn = new OdbcConnection(strConn))
                using (OdbcCommand countCmd = new OdbcCommand(strQuery, countConn))
                {
                    countCmd.Parameters.AddWithValue("@p1", txtAssetSerialNo.Text);
                    countCmd.Parameters.AddWithValue("@p2", Request.QueryString["Id"]);
                    countConn.Open();
                    SerialCount = Convert.ToInt32(countCmd.ExecuteScalar());
                }
                if (SerialCount > 0)
                {
                    lblErrorMsg.Text = "Asset Serial No is already present";
                    return flag = false;
                }
            }
            else
            {
                lblErrorMsg.Text = "Enter Asset Serial No";
                return flag = false;
            }
            //Check for Asset BarCode
            if (txtAssetBarCode.Text != "")
            {
                // This count includes the asset's own row, so it rejects only when more than one
                // row has the barcode; the asset's own row alone gives 1 and passes.
                strQuery = "select count(AssetBarCodeNo) from AssetMaster where AssetBarCodeNo='" + EscapeSql(txtAssetBarCode.Text.ToString()) + "'";
                BarCodeCount = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                if (BarCodeCount > 1)
                {
                    lblErrorMsg.Text = "AssetBarCode is already present";
                    return flag = false;
                }
            }
            else
            {
                lblErrorMsg.Text = "Enter Asset Bar Code No";
                return flag = false;
            }
            //Check for Asset No
            if (txtAssetNo.Text != "")
            {
                // The same more-than-one threshold applies to AssetNo, and the count includes the
                // row being edited.
                strQuery = "select count(AssetNo) from AssetMaster where AssetNo='" + EscapeSql(txtAssetNo.Text.ToString()) + "'";
                AssetNoCount = Convert.ToInt32(cmGen.ReturnScaler(strConn, strQuery));
                if (AssetNoCount > 1)
                {
                    lblErrorMsg.Text = "AssetNo is already present";
                    return flag = false;
                }
            }
        }
        //Check for Purchase Value
        double result;
        // An empty purchased value is allowed. Any other text must parse as a double under the
        // current culture, so "abc" fails.
        if(txtPurchasedValue.Text!="")
        {
            bool isNumeric = double.TryParse(txtPurchasedValue.Text.ToString(), out result);
            if (!isNumeric)
            {
                lblErrorMsg.Text = "Purchased Value must be numeric";
                return flag = false;
            }
        }
        // Index 0 is the prompt item that BindDropdown inserts, so selecting it counts as no
        // choice.
        if (ddlAssetType.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Asset type";
            return flag = false;
        }
        if (ddlAssetManufacturer.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Asset manufacturer";
            return flag = false;
        }
        if (ddlAssetOwnerShip.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Asset Ownership";
            return flag = false;
        }
        if (ddlAssetStatus.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Asset status";
            return flag = false;
        }
        if(ddlVendor.SelectedIndex==0)
        {
            lblErrorMsg.Text = "Select Asset vendor";
            return flag = false;
        }
        if (ddlDepreciationType.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Select Depreciation Type";
            return flag = false;
        }
        if(regexnumber.IsMatch(txtAssetLifeSpan.Text.ToString()))
        {
            lblErrorMsg.Text = "Asset life spane should be numeric";
            return flag = false;
        }
        return flag;
    }
    /// <summary>
    /// Writes one audit row to a table named for the current month, creating that table through
    /// prCreateMonthWiseTables when it does not exist yet. Any exception is logged here and not
    /// passed on to the caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strqry = string.Empty;
        try
        {
            // The server builds the suffix as the year followed by a two-digit month: month 3
            // gives LEFT('03',2) = "03", and month 11 is kept as "11".
            string strCurrentTableName = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strTableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strCurrentTableName + "'");
            // ReturnScaler's result is compared as text, so only the exact string "0" triggers
            // table creation.
            if (strTableExists == "0")
            {
                strqry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strqry);
            }


            // Values are embedded as quoted literals with single quotes doubled. ControlName holds
            // the page's file name, OperationType and both value columns are empty strings, and
            // ChangeDateTime is taken from the server's getdate().
            strqry = "insert into SelsalixAuditLog_" + strCurrentTableName + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + EscapeSql(strLoginId) + "','" + EscapeSql(Request.QueryString["Id"]) + "',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','','','','" + EscapeSql((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strqry);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    private string AddSetColumn(OdbcCommand command, string column, object value)
    {
        command.Parameters.AddWithValue("@" + column, value);
        return column + "=?,";
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, turning it's
    /// into it''s. Null is returned unchanged and concatenates as empty text.
    /// </summary>
    private string EscapeSql(string value)
    {
        if (value == null)
        {
            return value;
        }
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Resets the text boxes and the five lookups shown to their prompt items and clears the active
    /// box. Life span, depreciation value and depreciation type are left as they are.
    /// </summary>
    private void ClearControls()
    {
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
        chkIsActive.Checked = false;
        
    }

    protected void ddlAssetOwnerShip_SelectedIndexChanged(object sender, EventArgs e)
    {
        
    }
}
