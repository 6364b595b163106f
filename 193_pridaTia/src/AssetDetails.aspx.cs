/*
 * Code-behind for an ASP.NET Web Forms page that shows, adds, updates and deletes one asset,
 * stored over the AssetMaster, AssetTransaction and AssetDetails tables through ODBC. Page_Load
 * first checks the user's control rights for the requested URL. On the first request it then binds
 * the lookup lists and, when the id query value is not empty, fills the controls and records each
 * loaded column in a DataTable kept in ViewState. btnAdd_Click validates, then inside one
 * transaction either inserts rows under an id of MAX(ID)+1 or writes only the columns whose
 * current text differs from the ViewState copy, taking classification rows from the session entry
 * dtCliassification. A committed save runs prPostAsset and writes scripts that refresh the opener
 * window and close this one; btnDelete_Click deletes the asset unless allocation-history rows
 * exist, and most actions add a row to a month-named audit table.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Net;
using System.IO;
using Utility;
using System.Data;
using System.Text;
using System.Data.Odbc;
using System.Collections.Generic;

namespace pridaTia
{
    /// <summary>
    /// Implementing IRequiresSessionState gives the handler read and write access to Session, which
    /// the page relies on for LoginId, IPAddress and the classification table.
    /// </summary>
    public class AssetDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region Controls
        protected UserControl_RedirectToLogin ucId;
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
        protected System.Web.UI.WebControls.Image imgQRcode;
        protected Button btnFormName;
        protected TextBox txtAreaID;
        protected ValidationSummary ValidationSummary1;
        protected ListBox lbNodes;
        protected HtmlForm Form1;
        #endregion

        #region DeClarations
        /// <summary>
        /// Helper used by BindDropdown for list data and by WriteToSelsalixAuditLog for scalar
        /// lookups and table creation; its methods take the connection string on every call.
        /// </summary>
        GenClass cmGen = new GenClass();
        protected CustomerClass cmCust = new CustomerClass();
        /// <summary>
        /// Every catch block in this class logs through WriteToLog on this instance, so failures
        /// reach that log rather than the user, apart from the messages set in lblErrorMsg.
        /// </summary>
        Export exp = new Export();
        protected string msg = "";
        string strLoginId = string.Empty;
        string strQuery = string.Empty;
        /// <summary>
        /// Read in Page_Load from the "connectionstring" app setting; AppSettings keys are looked
        /// up without regard to case, so this is the same entry as the "ConnectionString" used
        /// elsewhere. GetCount and BindDropdown connect with it.
        /// </summary>
        protected string strConn;
        protected string strSqlConn;
        protected string strImagesNames = string.Empty;
        /// <summary>
        /// Holds the asset id as text: the new MAX(ID)+1 value after an insert, or the Id query
        /// value during an update or delete. prPostAsset and the classification UPDATE take it from
        /// here.
        /// </summary>
        string strAssetId = string.Empty;
        DataTable dtAssetType = new DataTable();
        /// <summary>
        /// Opened only by Page_Load's first-request load of an existing asset and closed in that
        /// method's finally block.
        /// </summary>
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings.Get("ConnectionString"));
        /// <summary>
        /// Six text columns: TableName, ColumnName, GroupId, ControlName, OldValue and NewValue.
        /// Page_Load adds one row per loaded column with OldValue set and NewValue left empty. The
        /// table goes to ViewState so btnAdd_Click can compare the controls against those values on
        /// the postback.
        /// </summary>
        DataTable dtMasterInfo = new DataTable();
        /// <summary>
        /// Starts as an empty table on every request; btnAdd_Click replaces it with
        /// Session["dtCliassification"], which may be null.
        /// </summary>
        DataTable dtClassification = new DataTable();
        string strAssetType = string.Empty;
        string strAssetManufacturer = string.Empty;
        string strAssetOwnerShip = string.Empty;
        string strAssetStatus = string.Empty;
        string strVendorID = string.Empty;
        string strDepreciationType = string.Empty;
        /// <summary>
        /// Shared command used by Page_Load for the rights check and the asset load; btnAdd_Click
        /// declares its own local cm that hides this field.
        /// </summary>
        OdbcCommand cm;
        protected int id;
        /// <summary>
        /// Read once when the page object is created. An absent setting gives false through
        /// Convert.ToBoolean, while text other than true or false throws. Chooses the login page
        /// that Page_Load redirects to when the rights check throws.
        /// </summary>
        protected bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings.Get("IsOktaLogin"));

        protected bool loginStatus;
        /// <summary>
        /// Set by btnAdd_Click from prPostAsset's row count; the scripts at the end of that method
        /// read a local variable of the same name, not this field.
        /// </summary>
        protected bool postedValue;
        /// <summary>
        /// Set true after a commit in btnAdd_Click; it gates the prPostAsset call.
        /// </summary>
        private bool IsSaved;
        /// <summary>
        /// Rebuilt by btnAdd_Click for each UPDATE statement, so the parameters line up with that
        /// statement's placeholders.
        /// </summary>
        protected List<OdbcParameter> parameters = new List<OdbcParameter>();
        /// <summary>
        /// Replaced by btnDelete_Click for the allocation-history count.
        /// </summary>
        protected OdbcCommand cmd = new OdbcCommand();
        #endregion
        /// <summary>
        /// Runs ucId.Redirect during that control's Init event, ahead of Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Typed view of Context.Profile; the cast throws InvalidCastException if the profile is of
        /// another type.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }

        /// <summary>
        /// Same pattern for the application object, cast to the generated global_asax type.
        /// </summary>
        protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)Context.ApplicationInstance; }
        }

        #region Events
        /// <summary>
        /// This is a field, so it resets to 0 on each request. Only the add path of btnAdd_Click
        /// sets it, and a value above 0 later tells the QR-code step that a new asset was created.
        /// </summary>
        private int maxAssetID;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Set when the rights check fails. Response.Redirect with false and CompleteRequest do not
        /// stop the page lifecycle, so postback handlers still run; those that check this flag
        /// return at once.
        /// </summary>
        private bool isAccessDenied;
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // A connection separate from con is used for the rights check and is closed on
                // both outcomes.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings.Get("ConnectionString"));
                string sCurrentFileName;
                sCurrentFileName = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a CONTROLMASTER row only when UserId holds a rights entry for the
                // control whose Url equals the request path with every slash removed. For example,
                // /AssetDetails.aspx gives AssetDetails.aspx and /app/AssetDetails.aspx gives
                // appAssetDetails.aspx, so Url values must be stored in that form.
                string strLogin = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strLogin, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sCurrentFileName.Replace("/", "");
                // Second lookup, which only tells whether the URL is registered in CONTROLMASTER
                // at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sCurrentFileName.Replace("/", "");
                //check for login and url 
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    // Access is granted when the user has a rights entry or when the URL has no
                    // CONTROLMASTER entry; only a registered URL without a rights entry reaches
                    // the else branch.
                    exp.WriteToLog("AssetDetails.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
                }
                else
                {
                    exp.WriteToLog("AssetDetails.aspx.cs :Page Load ", "User do not have acces rights of DashBoardGraph.aspx.");

                    // Redirect with endResponse false avoids a ThreadAbortException.
                    // CompleteRequest skips the remaining pipeline events, and the return skips
                    // the loading below.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
            }
            catch (Exception Ex)
            {
                // Any exception in the check, such as a failed connection, sends the user to one
                // of two login pages, chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }

                exp.WriteToLog("AssetDetails.aspx.cs :Page Load ", Ex.ToString());
            }
            strConn = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
            strSqlConn= System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"];
            // LoginId is read on every request. CreatedByID and the audit rows take it from
            // strLoginId, and the update path converts it to an int.
            strLoginId = (string)Session["LoginId"];
            // Cleared on every request, postbacks included.
            Session["ColumnDetails"] = null;
            try
            {
                // The column set is rebuilt on every request because the field is a new table each
                // time; on a postback btnAdd_Click swaps in the ViewState copy instead of using
                // this one.
                dtMasterInfo.Columns.Add("TableName");
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("GroupId");
                dtMasterInfo.Columns.Add("ControlName");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");

                if (!this.Page.IsPostBack)
                {
                    // Dropping the session classification table on the first request keeps rows
                    // picked for an earlier asset from being written for this one when
                    // btnAdd_Click reads it.
                    Session["dtCliassification"] = null;
                    // The lists must be bound before the SelectedValue assignments below, because
                    // a value can only be selected among existing items.
                    BindDropdown();
                    // The load path runs whenever id is not exactly the empty string, which
                    // includes an absent key (null). The ?? "" fallback then searches for an empty
                    // id and the button still becomes Update. Only a request with an empty id=
                    // value gets Add mode.
                    if (Request.QueryString["id"] != "")
                    {
                        con.Open();
                        cm = new OdbcCommand();
                        cm.Connection = con;
                        cm.CommandText = "select * from AssetMaster Where Id = ?";
                        cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["id"] ?? "";
                        OdbcDataReader dr = cm.ExecuteReader();
                        // Only the first matching row is read; if none matches, the controls stay
                        // empty yet the page still switches to Update mode below.
                        if (dr.Read())
                        {
                            if (dr["AssetNo"] != DBNull.Value)
                            {
                                txtAssetNo.Text = dr["AssetNo"].ToString();
                            }
                            // A row is added for every AssetMaster column even when the value is
                            // null. DBNull.ToString() returns an empty string, so OldValue is ""
                            // in that case and an empty control counts as unchanged.
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetNo", "", "txtAssetNo", dr["AssetNo"].ToString(), "" });

                            if (dr["AssetName"] != DBNull.Value)
                            {
                                txtAssetName.Text = dr["AssetName"].ToString();
                            }

                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetName", "", "txtAssetName", dr["AssetName"].ToString(), "" });

                            if (dr["AssetAlias"] != DBNull.Value)
                            {
                                txtAssetAlias.Text = dr["AssetAlias"].ToString();
                            }

                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetAlias", "", "txtAssetAlias", dr["AssetAlias"].ToString(), "" });

                            if (dr["AssetType"] != DBNull.Value)
                            {
                                strAssetType = dr["AssetType"].ToString();
                                // Stored ids are padded to 15 characters with leading zeros so
                                // they match the list item values; for example, 42 becomes
                                // 000000000000042. Setting SelectedValue to a value that no item
                                // has throws ArgumentOutOfRangeException, which ends the load in
                                // the catch below and leaves the later fields blank.
                                strAssetType = strAssetType.PadLeft(15, '0');
                                ddlAssetType.SelectedValue = strAssetType;
                                // The classification link is shown only when the asset already has
                                // a type.
                                lbtnClassification.Visible = true;
                            }
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetType", "", "ddlAssetType", dr["AssetType"].ToString(), "" });

                            if (dr["AssetManufacturer"] != DBNull.Value)
                            {
                                strAssetManufacturer = dr["AssetManufacturer"].ToString();
                                strAssetManufacturer = strAssetManufacturer.PadLeft(15, '0');
                                ddlAssetManufacturer.SelectedValue = strAssetManufacturer;
                            }
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetManufacturer", "", "ddlAssetManufacturer", dr["AssetManufacturer"].ToString(), "" });

                            if (dr["AssetSerialNo"] != DBNull.Value)
                            {
                                txtAssetSerialNo.Text = dr["AssetSerialNo"].ToString();
                            }

                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetSerialNo", "", "txtAssetSerialNo", dr["AssetSerialNo"].ToString(), "" });

                            if (dr["AssetModelNo"] != DBNull.Value)
                            {
                                txtAssetModelNo.Text = dr["AssetModelNo"].ToString();
                            }

                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetModelNo", "", "txtAssetModelNo", dr["AssetModelNo"].ToString(), "" });

                            if (dr["AssetBarCodeNo"] != DBNull.Value)
                            {
                                txtAssetBarCode.Text = dr["AssetBarCodeNo"].ToString();
                            }

                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetBarCodeNo", "", "txtAssetBarCode", dr["AssetBarCodeNo"].ToString(), "" });

                            if (dr["AssetOwnerShip"] != DBNull.Value)
                            {
                                strAssetOwnerShip = dr["AssetOwnerShip"].ToString();
                                strAssetOwnerShip = strAssetOwnerShip.PadLeft(15, '0');
                                ddlAssetOwnerShip.SelectedValue = strAssetOwnerShip;
                            }
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetOwnerShip", "", "ddlAssetOwnerShip", dr["AssetOwnerShip"].ToString(), "" });

                            if (dr["AssetStatus"] != DBNull.Value)
                            {
                                strAssetStatus = dr["AssetStatus"].ToString();
                                strAssetStatus = strAssetStatus.PadLeft(15, '0');
                                ddlAssetStatus.SelectedValue = strAssetStatus;
                            }
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetStatus", "", "ddlAssetStatus", dr["AssetStatus"].ToString(), "" });
                            // These four audit columns get rows without a control name. The update
                            // switch in btnAdd_Click has no case for them, so they are never
                            // written back from this table.
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "CreationDate", "", "", dr["CreationDate"].ToString(), "" });
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "CreatedByID", "", "", dr["CreatedByID"].ToString(), "" });
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "UpdatedDate", "", "", dr["UpdatedDate"].ToString(), "" });
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "UpdatedByID", "", "", dr["UpdatedByID"].ToString(), "" });
                            if (dr["IsActive"] != DBNull.Value)
                            {
                                // Convert.ToBoolean accepts the reader's bool or a numeric value;
                                // the checkbox keeps its default when the column is null.
                                chkIsActive.Checked = Convert.ToBoolean(dr["IsActive"]);
                            }

                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "IsActive", "", "chkIsActive", dr["IsActive"].ToString(), "" });
                            if (dr["AssetLifeSpan"] != DBNull.Value)
                            {
                                txtAssetLifeSpan.Text = dr["AssetLifeSpan"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "AssetLifeSpan", "", "txtAssetLifeSpan", dr["AssetLifeSpan"].ToString(), "" });
                            if (dr["DepreciationType"] != DBNull.Value)
                            {
                                strDepreciationType = dr["DepreciationType"].ToString();
                                // Unlike the other lists, the depreciation type is matched without
                                // padding, against the Id column of DepreciationType.
                                ddlDepreciationType.SelectedValue = strDepreciationType;
                            }
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "DepreciationType", "", "ddlDepreciationType", dr["DepreciationType"].ToString(), "" });
                            if (dr["DepreciationValue"] != DBNull.Value)
                            {
                                txtDepreciationValue.Text = dr["DepreciationValue"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "AssetMaster", "DepreciationValue", "", "txtDepreciationValue", dr["DepreciationValue"].ToString(), "" });

                        }
                        // The reader must be closed before the same command and connection run the
                        // second query.
                        dr.Close();
                        // Reads the purchase details from AssetTransaction for the same id; only
                        // the first row is used.
                        cm.CommandText = "select VendorID,PurchasedDate,InvoiceNo,PurchasedValue,PurchasedLocation from AssetTransaction where AssetId= ?";
                        cm.Parameters.Clear();
                        cm.Parameters.Add(new OdbcParameter("AssetId", OdbcType.VarChar)).Value = Request.QueryString["id"] ?? "";
                        dr = cm.ExecuteReader();
                        if (dr.Read())
                        {
                            if (dr["VendorID"] != DBNull.Value)
                            {
                                strVendorID = dr["VendorID"].ToString();
                                ddlVendor.SelectedValue = strVendorID;
                                // Transaction fields get a row only when the column is not null,
                                // so the update in btnAdd_Click considers only the transaction
                                // columns that had a value at load time.
                                dtMasterInfo.Rows.Add(new object[] { "AssetTransaction", "VendorID", "", "ddlVendor", dr["VendorID"].ToString(), "" });
                            }
                            if (dr["PurchasedDate"] != DBNull.Value)
                            {
                                DateTime PurchasedDate = Convert.ToDateTime(dr["PurchasedDate"].ToString());
                                // The text box shows the dd-MMM-yyyy form, while OldValue keeps
                                // the reader value's default ToString text. btnAdd_Click compares
                                // the two as strings, so the date is rewritten unless both texts
                                // match.
                                string purchaseDate = PurchasedDate.ToString("dd-MMM-yyyy");
                                txtPurchasedDate.Text = purchaseDate;
                                dtMasterInfo.Rows.Add(new object[] { "AssetTransaction", "PurchasedDate", "", "txtPurchasedDate", dr["PurchasedDate"].ToString(), "" });
                            }
                            if (dr["InvoiceNo"] != DBNull.Value)
                            {
                                txtInvoiceNo.Text = dr["InvoiceNo"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "AssetTransaction", "InvoiceNo", "", "txtInvoiceNo", dr["InvoiceNo"].ToString(), "" });
                            }
                            if (dr["PurchasedValue"] != DBNull.Value)
                            {
                                // Shown as decimal text. btnAdd_Click compares PurchasedValue
                                // numerically through Convert.ToDecimal, so a difference only in
                                // format does not count as a change.
                                txtPurchasedValue.Text = Convert.ToDecimal(dr["PurchasedValue"]).ToString();
                                dtMasterInfo.Rows.Add(new object[] { "AssetTransaction", "PurchasedValue", "", "txtPurchasedValue", dr["PurchasedValue"].ToString(), "" });
                            }
                            if (dr["PurchasedLocation"] != DBNull.Value)
                            {
                                txtPurchasedLocation.Text = dr["PurchasedLocation"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "AssetTransaction", "PurchasedLocation", "", "txtPurchasedLocation", dr["PurchasedLocation"].ToString(), "" });
                            }
                        }
                        // Saved in ViewState, which DataTable supports through serialization, so
                        // the loaded values survive to the Update postback.
                        this.ViewState["dtMasterInfo"] = dtMasterInfo;
                        // btnAdd_Click chooses between insert and update by this button text, so
                        // the text "Update" is what puts the page in update mode.
                        lblMode.Text = "Update Asset :" + txtAssetNo.Text.ToString();
                        btnAdd.Text = "Update";

                    }
                    else
                    {
                        // In Add mode nothing exists to delete, so the Delete button is hidden,
                        // and the Add text sends btnAdd_Click down the insert path.
                        this.ViewState["dtMasterInfo"] = dtMasterInfo;

                        btnDelete.Visible = false;
                        lblMode.Text = "Add: New Asset";
                        btnAdd.Text = "Add";

                    }
                }

            }
            catch (Exception Ex)
            {
                exp.WriteToLog("AssetDetails.aspx.cs :PageLoad ", Ex.ToString());
            }
            finally
            {
                // con is closed here whether the load succeeded, failed or was skipped on a
                // postback.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Fills the six lookup lists and inserts a placeholder at index 0 of each bound list.
        /// Validation rejects index 0, so the user must pick a real entry. A failure in any query
        /// stops the bindings that follow it.
        /// </summary>
        private void BindDropdown()
        {
            try
            {
                // Status, ownership and manufacturer choices all come from subgroupmaster and are
                // told apart by the groupid value.
                strQuery = "select id,Name from subgroupmaster where groupid='AssetStatus'";
                ddlAssetStatus.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQuery);
                ddlAssetStatus.DataValueField = "id";
                ddlAssetStatus.DataTextField = "Name";
                ddlAssetStatus.DataBind();
                // Insert(0, string) makes the placeholder's text and value the same string.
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

                // Only asset types with at least one row in assettypeclassificationmapping are
                // listed; distinct removes the repeats the join produces, one per mapping. The
                // query runs once to test for rows and again through FillCombo to bind.
                strQuery = "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name";
                DataSet ds=cmGen.ExecuteSQL(strConn, strQuery);
                dtAssetType = ds.Tables[0];
                // With no mapped types, the list stays unbound and without a placeholder, and the
                // user sees a message to set up the mapping first.
                if (dtAssetType.Rows.Count>0)
                    {

                ddlAssetType.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQuery);
                ddlAssetType.DataValueField = "id";
                ddlAssetType.DataTextField = "Name";
                ddlAssetType.DataBind();
                ddlAssetType.Items.Insert(0, "Select Asset Type");
                    }
                    else
                      {
                     lblErrorMsg.Text = "Asset Type and Classification not mapped. Please do Mapping First";
                      }

                // Vendors come from AssetVendorMaster and show VendorName.
                strQuery = "select id,VendorName from AssetVendorMaster";
                ddlVendor.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQuery);
                ddlVendor.DataValueField = "id";
                ddlVendor.DataTextField = "VendorName";
                ddlVendor.DataBind();
                ddlVendor.Items.Insert(0, "Select Vendor Name");

                // Depreciation type ids are bound as stored, without the 15-character padding used
                // for the subgroupmaster lists.
                strQuery = "select Id,DepreciationType from DepreciationType";
                ddlDepreciationType.DataSource = cmGen.FillCombo(strConn, "DepreciationType", strQuery);
                ddlDepreciationType.DataValueField = "Id";
                ddlDepreciationType.DataTextField = "DepreciationType";
                ddlDepreciationType.DataBind();
                ddlDepreciationType.Items.Insert(0, "Select Depreciation Type");

            }
            catch (Exception Ex)
            {
                exp.WriteToLog("AssetDetails.aspx.cs :BindDropdown function ", Ex.ToString());
            }
        }

        /// <summary>
        /// Only writes a log line.
        /// </summary>
        protected void btnUpload_Click(object sender, EventArgs e)
        {
            exp.WriteToLog("AssetDetails.aspx.cs :btnUpload_Click function ", "");
        }
        #region Events Generated by ESpirit
        /// <summary>
        /// InitializeComponent runs before base.OnInit; it only writes a log line, so no event
        /// wiring happens there.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            exp.WriteToLog("AssetDetails.aspx.cs :InitializeComponent()", "");
        }
        #endregion

        /// <summary>
        /// Saves the form. After Validation passes, the Add text inserts master, transaction and
        /// classification rows in one transaction, while the Update text writes only changed
        /// columns. A committed save then calls prPostAsset, and a completed post leads to the
        /// QR-code, opener-refresh and close scripts.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Stops here when Page_Load found no access right for this page.
            if (isAccessDenied)
            {
                return;
            }
            OdbcCommand cm = new OdbcCommand();
            OdbcTransaction oTran = null;
            OdbcConnection conn = new OdbcConnection();
            conn.ConnectionString = ConfigurationManager.AppSettings.Get("ConnectionString");
            // This local hides the field of the same name; the scripts at the end of the method
            // read this local.
            bool postedValue = false;
            string strAssetTypeID = string.Empty;
            string strSPQuery = string.Empty;
            // When Validation fails it has already set lblErrorMsg. Nothing is saved, and the
            // closing block sees postedValue as false.
            if (Validation())
            {
                try
                {
                    //AssetTypeID
                    dtClassification = (DataTable)Session["dtCliassification"];
                    strAssetTypeID = ddlAssetType.SelectedValue.ToString();

                    // The button text set by Page_Load picks the mode.
                    if (btnAdd.Text.ToString() == "Add")
                    {
                        try
                        {
                            // The new id is MAX(ID)+1, read just before the insert: a highest id
                            // of 41 gives 42, and an empty table (MAX is NULL) gives 1. If this
                            // read throws, the catch logs it and the insert below still runs with
                            // maxAssetID at its per-request start value of 0.
                            strQuery = "select MAX(ID) As Id from ASSETMASTER";
                            cm = new OdbcCommand();
                            if (conn.State == ConnectionState.Open)
                            {
                                conn.Close();
                            }
                            conn.Open();
                            cm.Connection = conn;
                            cm.CommandText = strQuery;
                            OdbcDataReader dr = cm.ExecuteReader();
                            // A progress marker kept in the session under ErrorPosition.
                            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
                            if (dr.Read())
                            {
                                if (dr["Id"] != DBNull.Value)
                                {
                                    maxAssetID = Convert.ToInt32(dr[0].ToString())+1;
                                }
                                else
                                {
                                    maxAssetID = 1;
                                }
                            }
                            strAssetId = maxAssetID.ToString();
                            conn.Close();
                        }
                        catch (Exception Ex) { exp.WriteToLog("AssetDetails.aspx.cs :btnAdd_Click()", Ex.ToString()); }

                        // The three inserts share one transaction, so they are committed together
                        // or rolled back together in the catch below.
                        conn.Open();
                        oTran = conn.BeginTransaction(IsolationLevel.ReadUncommitted);

                        // ODBC binds ? placeholders by position and ignores parameter names, so
                        // the sixteen parameters added below must stay in the same order as the
                        // sixteen ? marks. The image, update and QR-code columns start as NULL,
                        // and CreationDate comes from the database clock.
                        strQuery = @"INSERT INTO AssetMaster 
                        (ID, AssetNo, AssetName, AssetAlias, AssetType, AssetManufacturer, AssetModelNo, AssetSerialNo, 
                        AssetBarCodeNo, AssetOwnerShip, AssetStatus, AssetImage, CreationDate, CreatedByID, 
                        UpdatedDate, UpdatedByID, IsActive, AssetLifeSpan, DepreciationType, DepreciationValue, 
                        QRCodeData, QRCodeGeneratedDate, QRCodeGeneratedById)
                        VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, NULL, getdate(), ?, NULL, NULL, ?, ?, ?, ?, NULL, NULL, NULL)";
                        cm = new OdbcCommand(strQuery, conn, oTran);
                        cm.Parameters.Add(new OdbcParameter("@ID", OdbcType.Int)).Value = maxAssetID;
                        cm.Parameters.Add(new OdbcParameter("@AssetNo", OdbcType.VarChar)).Value = txtAssetNo.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("@AssetName", OdbcType.VarChar)).Value = txtAssetName.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("@AssetAlias", OdbcType.VarChar)).Value = txtAssetAlias.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("@AssetType", OdbcType.VarChar)).Value = ddlAssetType.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("@AssetManufacturer", OdbcType.VarChar)).Value = ddlAssetManufacturer.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("@AssetModelNo", OdbcType.VarChar)).Value = txtAssetModelNo.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("@AssetSerialNo", OdbcType.VarChar)).Value = txtAssetSerialNo.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("@AssetBarCodeNo", OdbcType.VarChar)).Value = txtAssetBarCode.Text.Trim();
                        // These Int parameters receive the selected values as strings; Validation
                        // has already ruled out the placeholder at index 0.
                        cm.Parameters.Add(new OdbcParameter("@AssetOwnerShip", OdbcType.Int)).Value = ddlAssetOwnerShip.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("@AssetStatus", OdbcType.Int)).Value = ddlAssetStatus.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("@CreatedByID", OdbcType.VarChar)).Value = strLoginId;
                        cm.Parameters.Add(new OdbcParameter("@IsActive", OdbcType.Bit)).Value = chkIsActive.Checked;
                        cm.Parameters.Add(new OdbcParameter("@AssetLifeSpan", OdbcType.VarChar)).Value = txtAssetLifeSpan.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("@DepreciationType", OdbcType.Int)).Value = ddlDepreciationType.SelectedValue;
                        // An empty box stores NULL. Otherwise Convert.ToDecimal parses the text,
                        // so "12.5" becomes 12.5, and non-numeric text throws FormatException,
                        // which rolls the whole insert back. Validation does not check this field.
                        cm.Parameters.Add(new OdbcParameter("@DepreciationValue", OdbcType.Decimal)).Value = txtDepreciationValue.Text.Trim() == "" ? (object)DBNull.Value : Convert.ToDecimal(txtDepreciationValue.Text.Trim());
                        // A timeout of 0 makes the command wait without limit.
                        cm.CommandTimeout = 0;
                        cm.ExecuteNonQuery();

                        // PurchasedDate and PurchasedValue are sent as the raw text-box strings,
                        // so the database has to convert them; the vendor id is stored as
                        // selected.
                        strQuery = @"INSERT INTO AssetTransaction 
                        (AssetID, VendorID, PurchasedDate, InvoiceNo, PurchasedValue, PurchasedLocation) VALUES (?, ?, ?, ?, ?, ?)";
                        cm = new OdbcCommand(strQuery, conn, oTran);
                        cm.Parameters.Add(new OdbcParameter("@AssetID", OdbcType.Int)).Value = maxAssetID;
                        cm.Parameters.Add(new OdbcParameter("@VendorID", OdbcType.VarChar)).Value = ddlVendor.SelectedValue.ToString();
                        cm.Parameters.Add(new OdbcParameter("@PurchasedDate", OdbcType.VarChar)).Value = txtPurchasedDate.Text;
                        cm.Parameters.Add(new OdbcParameter("@InvoiceNo", OdbcType.VarChar)).Value = txtInvoiceNo.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("@PurchasedValue", OdbcType.VarChar)).Value = txtPurchasedValue.Text;
                        cm.Parameters.Add(new OdbcParameter("@PurchasedLocation", OdbcType.VarChar)).Value = txtPurchasedLocation.Text.Trim();
                        cm.CommandTimeout = 0;
                        cm.ExecuteNonQuery();

                        // One AssetDetails row is inserted per classification row, all under the
                        // new asset id. The classification Id is padded to 15 characters, while
                        // the asset type is sent as an int: 000000000000042 becomes 42 through
                        // Convert.ToInt32.
                        if (dtClassification != null)
                        foreach (DataRow dr in dtClassification.Rows)
                        {
                            string SubGroupID = dr["Id"].ToString();
                            SubGroupID = SubGroupID.PadLeft(15, '0');
                            strQuery = @"INSERT INTO AssetDetails 
                            (AssetTypeID, AssetID, ClassificationID, ClassificationValue, CreationDate, 
                            CreatedByID, UpdatedDate, UpdatedByID, IsActive) 
                            VALUES (?, ?, ?, ?, getdate(), ?, NULL, NULL, ?)";
                            cm = new OdbcCommand(strQuery, conn, oTran);
                            cm.Parameters.Add(new OdbcParameter("@AssetTypeID", OdbcType.Int)).Value = Convert.ToInt32(ddlAssetType.SelectedValue);
                            cm.Parameters.Add(new OdbcParameter("@AssetID", OdbcType.Int)).Value = maxAssetID;
                            cm.Parameters.Add(new OdbcParameter("@ClassificationID", OdbcType.VarChar)).Value = SubGroupID;
                            // The value entered for that classification comes from the NewValue
                            // column.
                            cm.Parameters.Add(new OdbcParameter("@ClassificationValue", OdbcType.VarChar)).Value = dr["NewValue"].ToString();
                            cm.Parameters.Add(new OdbcParameter("@CreatedByID", OdbcType.VarChar)).Value = strLoginId;
                            cm.Parameters.Add(new OdbcParameter("@IsActive", OdbcType.Bit)).Value = chkIsActive.Checked;
                            cm.CommandTimeout = 0;
                            cm.ExecuteNonQuery();
                        }
                        // Commits only after all the inserts succeed; an exception earlier goes to
                        // the catch, which rolls back.
                        oTran.Commit();
                        IsSaved = true;
                        // The form is emptied after the save.
                        ClearControls();
                        // The audit row uses its own connection after the commit, and
                        // WriteToSelsalixAuditLog catches its own errors, so a failed audit write
                        // cannot undo the save.
                        WriteToSelsalixAuditLog("Insert records successfully into " + "AssetMaster" + ",AssetTransaction,AssetDetails");

                    }
                    else
                    {
                        //UPDATE MASTER INFORMATION
                        conn.Open();
                        // The update path reuses the local command created at the top of the
                        // method and attaches it to this transaction; its parameters are replaced
                        // for each statement later.
                        oTran = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                        cm.Connection = conn;
                        cm.Transaction = oTran;
                        //when Edit Case
                        strAssetId = Request.QueryString["Id"].ToString();

                        // The ViewState table from the first request supplies the loaded values
                        // for comparison.
                        dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
                        StringBuilder sb = new StringBuilder("UPDATE AssetMaster SET ");
                        parameters = new List<OdbcParameter>();
                        int count = 0;
                        // For each loaded column, the switch picks the control's current value and
                        // type; a column without a case, such as the audit and AssetTransaction
                        // columns, keeps value null and is skipped. A column is written only when
                        // value.ToString() differs from OldValue: an AssetName loaded as Pump A
                        // and now Pump B appends "AssetName=?, " to the statement.
                        foreach (DataRow drMaster in dtMasterInfo.Rows)
                        {
                            string columnName = drMaster["ColumnName"].ToString();
                            string oldValue = drMaster["OldValue"].ToString();
                            string colName = "@p" + count;


                            object value = null;
                            OdbcType dbType = OdbcType.VarChar;
                            switch (columnName)
                            {
                                case "AssetNo": value = txtAssetNo.Text.Trim(); break;
                                case "AssetName": value = txtAssetName.Text.Trim(); break;
                                case "AssetAlias": value = txtAssetAlias.Text.Trim(); break;
                                // The list values are padded, while OldValue holds the stored
                                // text, so these four columns count as changed whenever the stored
                                // text lacks that padding.
                                case "AssetType": value = ddlAssetType.SelectedValue; break;
                                case "AssetManufacturer": value = ddlAssetManufacturer.SelectedValue; break;
                                case "AssetOwnerShip": value = ddlAssetOwnerShip.SelectedValue; break;
                                case "AssetStatus": value = ddlAssetStatus.SelectedValue; break;
                                case "DepreciationType": dbType = OdbcType.Int;
                                    value = ddlDepreciationType.SelectedValue; break;
                                case "AssetModelNo": value = txtAssetModelNo.Text.Trim(); break;
                                case "AssetSerialNo": value = txtAssetSerialNo.Text.Trim(); break;
                                case "AssetBarCodeNo": value = txtAssetBarCode.Text.Trim(); break;
                                // bool.ToString() gives True or False, which is compared as text
                                // with the loaded value.
                                case "IsActive": dbType = OdbcType.Bit; value = chkIsActive.Checked; break;
                                case "AssetLifeSpan": dbType = OdbcType.Int;
                                    // An empty box sends NULL, and DBNull's empty ToString()
                                    // matches an empty loaded value, so leaving an already empty
                                    // field empty changes nothing. Validation lets only digits
                                    // through, yet text past the int range still makes
                                    // Convert.ToInt32 throw and rolls back.
                                    value = txtAssetLifeSpan.Text.Trim() == "" ? (object)DBNull.Value : Convert.ToInt32(txtAssetLifeSpan.Text); break;
                                case "DepreciationValue":
                                    // Text that parses is sent as a decimal; anything else,
                                    // including an empty box, is sent as the trimmed text under
                                    // VarChar.
                                    if (decimal.TryParse(txtDepreciationValue.Text, out decimal depValue))
                                    {
                                        dbType = OdbcType.Decimal;
                                        value = depValue;
                                    }
                                    else
                                    {
                                        value = txtDepreciationValue.Text.Trim();
                                    }
                                    break;

                            }
                            if (value != null && oldValue != value.ToString())
                            {
                                sb.Append(columnName + "=?, ");
                                parameters.Add(new OdbcParameter(colName, dbType) { Value = value });
                                count++;

                            }
                        }
                        // At least one changed column is needed, since each appended column ends
                        // with ", " and the closing part completes it. With one change, the text
                        // becomes UPDATE AssetMaster SET AssetName=?, UpdatedDate=?, UpdatedByID=?
                        // WHERE ID=?, with parameters @p0 to @p3 in that order.
                        if (count > 0)
                        {
                            sb.Append("UpdatedDate=?, UpdatedByID=? WHERE ID=?");
                            parameters.Add(new OdbcParameter("@p" + count++, OdbcType.DateTime) { Value = DateTime.Now });
                            // Convert.ToInt32 throws FormatException for a non-numeric login id,
                            // which rolls back the whole update.
                            parameters.Add(new OdbcParameter("@p" + count++, OdbcType.Int) { Value = Convert.ToInt32(strLoginId) });
                            parameters.Add(new OdbcParameter("@p" + count, OdbcType.Int) { Value = Convert.ToInt32(Request.QueryString["Id"]) });

                            // The audit row receives the statement text with its ? markers, not
                            // the values, and is written before the statement runs.
                            WriteToSelsalixAuditLog(sb.ToString());

                            cm.CommandText = sb.ToString();
                            cm.CommandTimeout = 0;


                            // Added in the same order as the ? markers, because ODBC binds by
                            // position.
                            foreach (OdbcParameter parameter in parameters)
                            {
                                cm.Parameters.Add(parameter);
                            }

                            cm.ExecuteNonQuery();
                        }



                        // A second pass over the same rows, this time for AssetTransaction. Here
                        // each case appends its own clause only when the value changed and sets
                        // value only then, so a non-null value always matches one appended ?
                        // marker.
                        StringBuilder sb1 = new StringBuilder("UPDATE AssetTransaction SET ");
                        parameters = new List<OdbcParameter>();
                        count = 0;
                        foreach (DataRow drMaster in dtMasterInfo.Rows)
                        {
                            string columnName = drMaster["ColumnName"].ToString();
                            string oldValue = drMaster["OldValue"].ToString();
                            string colName = "@p" + count;


                            object value = null;
                            OdbcType dbType = OdbcType.VarChar;
                            switch (columnName)
                            {
                                case "VendorID":
                                    if (oldValue != ddlVendor.SelectedValue)
                                    {
                                        sb1.Append("VendorID=?, ");
                                        dbType = OdbcType.VarChar;
                                        value = ddlVendor.SelectedValue;
                                    }
                                    break;
                                case "PurchasedDate":
                                    if (oldValue != txtPurchasedDate.Text.Trim())
                                    {
                                        sb1.Append("PurchasedDate=?, ");
                                        dbType = OdbcType.DateTime;
                                        // Convert.ToDateTime parses the box text with the current
                                        // culture; text it cannot read throws and rolls everything
                                        // back.
                                        value = Convert.ToDateTime(txtPurchasedDate.Text.Trim());
                                    }
                                    break;
                                case "InvoiceNo":
                                    if (oldValue != txtInvoiceNo.Text.Trim())
                                    {
                                        sb1.Append("InvoiceNo=?, ");
                                        dbType = OdbcType.VarChar;
                                        value = txtInvoiceNo.Text.Trim();
                                    }
                                    break;
                                case "PurchasedValue":
                                    // OldValue is never empty here, because Page_Load adds this
                                    // row only for non-null values, so Convert.ToDecimal gets real
                                    // text. A box that does not parse as decimal leaves the column
                                    // unchanged. For example, a loaded 1500.00 and an entered 1500
                                    // are equal as decimals, so nothing is written.
                                    if (decimal.TryParse(txtPurchasedValue.Text.Trim(), out decimal val))
                                    {
                                        if (Convert.ToDecimal(oldValue) != val)
                                        {
                                            sb1.Append("PurchasedValue=?, ");
                                            dbType = OdbcType.Decimal;
                                            value = val;
                                        }
                                    }
                                    break;
                                case "PurchasedLocation":
                                    if (oldValue != txtPurchasedLocation.Text.Trim())
                                    {
                                        sb1.Append("PurchasedLocation=?, ");
                                        dbType = OdbcType.VarChar;
                                        value = txtPurchasedLocation.Text.Trim();
                                    }
                                    break;

                            }
                            if (value != null)
                            {
                                parameters.Add(new OdbcParameter(colName, dbType) { Value = value });
                                count++;

                            }
                        }
                        if (count > 0)
                        {
                            // Drops the ", " after the last clause before the WHERE is added; for
                            // example, "UPDATE AssetTransaction SET InvoiceNo=?, " becomes "UPDATE
                            // AssetTransaction SET InvoiceNo=? WHERE AssetID=?".
                            sb1.Length -= 2; // remove last comma 
                            sb1.Append(" WHERE AssetID=?");
                            parameters.Add(new OdbcParameter("@p" + count, OdbcType.Int) { Value = Convert.ToInt32(Request.QueryString["Id"]) });

                            WriteToSelsalixAuditLog(sb1.ToString());

                            cm.CommandText = sb1.ToString();
                            cm.CommandTimeout = 0;

                            // The command still holds the AssetMaster parameters added above, so
                            // they are cleared first; otherwise the positional binding would be
                            // shifted.
                            cm.Parameters.Clear();
                            foreach (OdbcParameter parameter in parameters)
                            {
                                cm.Parameters.Add(parameter);
                            }

                            cm.ExecuteNonQuery();
                        }
                        // Each classification with a non-empty NewValue gets its own UPDATE on the
                        // existing AssetDetails row, matched by asset id and padded classification
                        // id. A classification with no row there updates nothing, and no row is
                        // inserted for it.
                        if (dtClassification != null && dtClassification.Rows.Count > 0)
                        {
                            StringBuilder sb2 = new StringBuilder();
                            parameters = new List<OdbcParameter>();
                            int updatedRows = 0;

                            foreach (DataRow drClassification in dtClassification.Rows)
                            {
                                string newValue = drClassification["NewValue"].ToString();
                                string classificationID = drClassification["Id"].ToString().PadLeft(15, '0');

                                if (!string.IsNullOrEmpty(newValue))
                                {
                                    sb2.Clear();
                                    sb2.Append("UPDATE AssetDetails SET ClassificationValue=?, UpdatedDate=?, UpdatedByID=? WHERE AssetID=? AND ClassificationID=?");
                                    parameters = new List<OdbcParameter>
                                    {
                                        new OdbcParameter("@p1", OdbcType.VarChar) { Value = newValue },
                                        new OdbcParameter("@p2", OdbcType.DateTime) { Value = DateTime.Now },
                                        new OdbcParameter("@p3", OdbcType.Int) { Value = Convert.ToInt32(strLoginId) },
                                        new OdbcParameter("@p4", OdbcType.Int) { Value = Convert.ToInt32(strAssetId) },
                                        new OdbcParameter("@p5", OdbcType.VarChar) { Value = classificationID }
                                    };
                                    WriteToSelsalixAuditLog(sb2.ToString());
                                    cm.CommandText = sb2.ToString();
                                    cm.CommandTimeout = 0;

                                    cm.Parameters.Clear();
                                    foreach (var parameter in parameters)
                                    {
                                        cm.Parameters.Add(parameter);
                                    }

                                    cm.ExecuteNonQuery();
                                    updatedRows++;
                                }
                            }
                        }

                        // One commit covers the master, transaction and classification updates.
                        oTran.Commit();
                        IsSaved = true;
                        ClearControls();
                        WriteToSelsalixAuditLog("Update records successfully into " + "AssetMaster" + ",AssetTransaction where id=" + Request.QueryString["Id"]);
                    }

                    // prPostAsset runs only after a commit, on a new connection outside the
                    // transaction, with the selected asset type id and strAssetId as its two
                    // arguments.
                    if (IsSaved)
                    {
                        strSPQuery = "exec [prPostAsset] ?, ?";
                        conn = new OdbcConnection();
                        conn.ConnectionString = ConfigurationManager.AppSettings.Get("ConnectionString");
                        cm = new OdbcCommand(strSPQuery, conn);
                        cm.CommandType = CommandType.Text;
                        cm.Parameters.Add(new OdbcParameter("@p1", OdbcType.VarChar)).Value = strAssetTypeID;
                        cm.Parameters.Add(new OdbcParameter("@p2", OdbcType.VarChar)).Value = strAssetId;

                        conn.Open();
                        int rowcount = cm.ExecuteNonQuery();
                        // The field records whether any row was affected. The local postedValue,
                        // which drives the scripts below, turns true once the call returns and the
                        // connection is closed, whatever the count.
                        this.postedValue = rowcount > 0;
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                            postedValue = true;
                        }

                    }

                }
                catch (Exception Ex)
                {
                    // An exception thrown before BeginTransaction leaves oTran null, so there is
                    // nothing to roll back in that case.
                    if (oTran != null && oTran.Connection != null)
                    oTran.Rollback();
                    exp.WriteToLog("AssetDetails.aspx.cs :btnAdd_Click()", Ex.ToString());

                }
            }

            // The posted form field confirm_value carries the user's answer; only the exact text
            // Yes opens the QR-code window.
            string redirect_confirm_value = Request.Form["confirm_value"];
            if (postedValue)
            {
                if (redirect_confirm_value == "Yes")
                {
                    string paramURL = string.Empty;
                    // maxAssetID is above 0 only after an insert, so a new asset uses its new id
                    // and an update uses the Id query value. A new id of 42 gives
                    // QRCodeGenerate.aspx?&AssetId=42.
                    if (maxAssetID > 0)
                    {


                        paramURL = "QRCodeGenerate.aspx?&AssetId=" + maxAssetID;
                    }
                    else
                    {
                        paramURL = "QRCodeGenerate.aspx?&AssetId=" + Request.QueryString["Id"];
                    }

                    // JavaScriptStringEncode escapes quotes and other special characters in the
                    // URL before it is placed inside the single-quoted script string.
                    string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=400,height=270');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(paramURL) + "';mywin.focus()</script>";
                    Response.Write(s);
                }
                else
                {
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "alert", "alert('You clicked NO!')", true);

                }
            }

            if (postedValue)
            {

                // After a completed post, the opener page is refreshed by clicking its
                // btnSelectedRecord element, and then this window closes itself.
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");

                string s = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(s);
            }

        }

        /// <summary>
        /// Picking a real type shows the classification link and, when mappings exist for that
        /// type, opens AssetConfiguration in a popup with the type and asset id. Index 0 is the
        /// placeholder and hides the link.
        /// </summary>
        protected void ddlAssetType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Clears any message left by an earlier action.
                lblErrorMsg.Text = "";
                if (ddlAssetType.SelectedIndex > 0)
                {
                    lbtnClassification.Visible = true;
                    strQuery = "select count(id) from AssetTypeClassificationmapping where AssetTypeId=?";
                    // GetCount also returns 0 when the query fails, so a database error shows the
                    // no-mapping message.
                    int count = GetCount(strQuery, ddlAssetType.SelectedValue);
                    if (count > 0)
                    {
                        if(ddlAssetType.SelectedIndex>0)
                        {
                        // For a new asset, the id query value is empty or absent, so
                        // AssetConfiguration receives an empty AssetId.
                        string paramURL = "AssetConfiguration.aspx?AssetTypeId=" + ddlAssetType.SelectedValue + "&AssetId=" + Request.QueryString["id"];
                        string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=600,height=450');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(paramURL) + "';mywin.focus()</script>";
                        Response.Write(s);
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
            catch (Exception Ex)
            {
                exp.WriteToLog("AssetDetails.aspx.cs :ddlAssetType_SelectedIndexChanged ", Ex.ToString());
            }
        }
        /// <summary>
        /// Writes a script that opens AssetConfiguration for the current asset id, with AssetTypeId
        /// given as two quote characters, in a smaller window than the other handlers use.
        /// </summary>
        public void HyperlinkClick()
        {
            string paramURL = "AssetConfiguration.aspx?AssetTypeId=''" + "&AssetId=" + Request.QueryString["id"];
            string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=300,height=170');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(paramURL) + "';mywin.focus()</script>";
            Response.Write(s);
        }

        /// <summary>
        /// Opens AssetConfiguration with an empty AssetTypeId and the current asset id.
        /// </summary>
        protected void lbtnClassification_Click(object sender, EventArgs e)
        {
            string paramURL = "AssetConfiguration.aspx?AssetTypeId=" + "&AssetId=" + Request.QueryString["id"];
            string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=600,height=450');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(paramURL) + "';mywin.focus()</script>";
            Response.Write(s);

        }
        /// <summary>
        /// Opens AssetClassification and passes the session LoginId in the AssetTypeId parameter.
        /// </summary>
        protected void btnClassification_Click(object sender, EventArgs e)
        {
            string paramURL = "AssetClassification.aspx?AssetTypeId=" + (string)Session["LoginId"];
            string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=700,height=370');mywin.location.href='" + paramURL + "';mywin.focus()</script>";
            Response.Write(s);

            // In this handler dtClassification is still the empty table created with the page, so
            // the log line always runs.
            if (dtClassification != null)
            {
                exp.WriteToLog("AssetDetails.aspx.cs :btnClassification_Click()", "");
            }
        }

        /// <summary>
        /// Opens AssetType and passes the session LoginId as Id.
        /// </summary>
        protected void btnAssetTypeAdd_Click(object sender, EventArgs e)
        {
            string paramURL = "AssetType.aspx?Id=" + (string)Session["LoginId"];
            string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=500,height=270');mywin.location.href='" + paramURL + "';mywin.focus()</script>";
            Response.Write(s);


        }

        protected void btnAssetManufacturerAdd_Click(object sender, EventArgs e)
        {
            string paramURL = "AssetManufacturer.aspx?Id=" + (string)Session["LoginId"];
            string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=500,height=270');mywin.location.href='" + paramURL + "';mywin.focus()</script>";
            Response.Write(s);
        }

        /// <summary>
        /// Opens the same AssetManufacturer page as the manufacturer button, then logs.
        /// </summary>
        protected void btnAssetStatusAdd_Click(object sender, EventArgs e)
        {
            string paramURL = "AssetManufacturer.aspx?Id=" + (string)Session["LoginId"];
            string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=500,height=270');mywin.location.href='" + paramURL + "';mywin.focus()</script>";
            Response.Write(s);
            exp.WriteToLog("AssetDetails.aspx.cs :btnAssetStatusAdd_Click()", "");

        }

        /// <summary>
        /// Logs the close, refreshes the opener through its btnSelectedRecord element, closes this
        /// window, and drops valuesBeforeOperation from the session.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            WriteToSelsalixAuditLog("Close Asset Details page");
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            string s = "<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(s);
            Session.Remove("valuesBeforeOperation");

        }

        /// <summary>
        /// Deletes the asset named by the Id query value. Both counts use their own short-lived
        /// connections, and the delete batch runs on another separate connection. A refusal shows a
        /// message instead of closing the window.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strQuery = string.Empty;
            strAssetId = string.Empty;
            strAssetId = Request.QueryString["Id"].ToString();
            bool postedValue = false;
            int count = 0;
            bool boolRes = false;
            string cs = ConfigurationManager.AppSettings.Get("connectionstring");
            cmd = new OdbcCommand();
            OdbcConnection countConn;
            OdbcCommand command = new OdbcCommand();
            OdbcTransaction oTran = null;
            OdbcConnection conn = new OdbcConnection();
            conn.ConnectionString = ConfigurationManager.AppSettings.Get("ConnectionString");
            try
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                // oTran is begun on conn, but the counts and the delete below each open their own
                // connection, so none of those statements runs inside oTran.
                oTran = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                command.Connection = conn;
                command.Transaction = oTran;
                // The delete runs only while the button text is exactly Delete.
                if (btnDelete.Text == "Delete")
                {
                    // Counts the allocation rows for the asset on its own connection; a null
                    // scalar counts as 0.
                    strQuery = "SELECT COUNT(*) FROM assetallocation WHERE AssetId = ?";
                    using (countConn = new OdbcConnection(cs))
                    {
                        countConn.Open();
                        using (command = new OdbcCommand(strQuery, countConn))
                        {
                            command.CommandType = CommandType.Text;
                            command.CommandTimeout = 0;
                            command.CommandText = strQuery;
                            command.Parameters.Add(new OdbcParameter("@p1", OdbcType.VarChar)).Value = strAssetId;
                            object obj = command.ExecuteScalar();
                            count = obj != null ? Convert.ToInt32(obj) : 0;
                            countConn.Close();
                        }
                    }
                    // boolRes is already false at this point, so the allocation count leaves it as
                    // it is and only the history count below decides the outcome.
                    if (count == 0)
                    {
                        boolRes = false;
                    }
                    if (!boolRes)
                    {
                        // Any allocation-history row for the asset sets boolRes and blocks the
                        // delete.
                        strQuery = "SELECT COUNT(*) FROM assetallocationhistory WHERE AssetId = ?";
                        using (countConn = new OdbcConnection(cs))
                        {
                            countConn.Open();
                            using (cmd = new OdbcCommand(strQuery, countConn))
                            {
                                cmd.Parameters.Add(new OdbcParameter("@p1", OdbcType.VarChar) { Value = strAssetId });
                                object obj = cmd.ExecuteScalar();
                                count = obj != null ? Convert.ToInt32(obj) : 0;
                            }
                            countConn.Close();
                        }
                        if (count > 0)
                        {
                            boolRes = true;
                        }
                    }
                    if (!boolRes)
                    {
                        // One batch removes the asset's AssetDetails rows, then its
                        // AssetTransaction rows, then the AssetMaster row; the three ? markers
                        // bind, in order, to three copies of the same id.
                        strQuery = "DELETE FROM AssetDetails WHERE AssetId = ?; Delete from AssetTransaction where AssetId=?; Delete from Assetmaster where Id =?; ";
                        using (conn = new OdbcConnection(cs))
                        {
                            conn.Open();
                            using (command = new OdbcCommand(strQuery, conn))
                            {
                                command.CommandType = CommandType.Text;
                                command.CommandTimeout = 0;
                                command.Parameters.Add(new OdbcParameter("@p1", OdbcType.VarChar)).Value = strAssetId;
                                command.Parameters.Add(new OdbcParameter("@p2", OdbcType.VarChar)).Value = strAssetId;
                                command.Parameters.Add(new OdbcParameter("@p3", OdbcType.VarChar)).Value = strAssetId;
                                command.ExecuteNonQuery();
                            }

                        }
                        // postedValue becomes true only after the batch returns, so the close
                        // scripts run only after a completed delete.
                        postedValue = true;
                        oTran.Commit();
                    }
                    else
                    {
                        lblErrorMsg.Style.Add("color", "red");
                        lblErrorMsg.Text = "user can not delete asset ";
                    }
                    // Logged both after a delete and after a refusal.
                    WriteToSelsalixAuditLog("Logging out for Asset Delete");
                }
            }
            catch (Exception Ex)
            {
                if (oTran != null && oTran.Connection != null)
                oTran.Rollback();
                postedValue = false;
                lblErrorMsg.Style.Add("color", "red");
                lblErrorMsg.Text = "Error occurred while deleting records";
                // Only the innermost exception's message is logged, not the stack trace.
                exp.WriteToLog("AssetDetails.aspx.cs :btnDelete_Click()", (Ex.InnerException ?? Ex).Message.ToString());

            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }

            if (postedValue)
            {
                Response.Write("<script language='javascript type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                string s = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(s);
            }
          
        }

        /// <summary>
        /// Returns false at the first failed rule, with its message in lblErrorMsg. An id query
        /// value that is exactly empty means add mode; anything else, including an absent key,
        /// means update mode. The numeric and list checks shared by both modes follow the mode
        /// checks.
        /// </summary>
        private bool Validation()
        {
            bool chkValue = true;
            // Matches any run of characters other than 0-9. It is used below on the life span, so
            // "12" passes, "12 months" fails and an empty box passes.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("[^0-9]+");
            if (Request.QueryString["id"] == "")
            {
                //ADD
                //CHECK FOR UNIQUE ASSET SERIAL NO
                if (txtAssetSerialNo.Text != "")
                {
                    // In add mode, the serial, bar code and asset number must each not already be
                    // present in AssetMaster; each is checked only when its box is not empty.
                    strQuery = "select count(AssetSerialNo) from AssetMaster where AssetSerialNo=?";
                    int count = GetCount(strQuery, txtAssetSerialNo.Text.ToString());
                    if (count > 0)
                    {
                        lblErrorMsg.Text = "Asset Serial No is already present";
                        return chkValue = false;
                    }

                }
                if (txtAssetBarCode.Text != "")
                {
                    //CHECK FOR UNIQUE ASSET BARCODE NO
                    strQuery = "select count(AssetBarCodeNo) from AssetMaster where AssetBarCodeNo=?";
                    int count1 = GetCount(strQuery, txtAssetBarCode.Text.ToString());
                    if (count1 != 0)
                    {
                        lblErrorMsg.Text = "Asset Bar Code is already present";
                        return chkValue = false;
                    }
                }
                if (txtAssetNo.Text != "")
                {
                    //CHECK FOR UNIQUE ASSET NO
                    strQuery = "select count(AssetNo) from AssetMaster where AssetNo=?";
                    int count2 = GetCount(strQuery, txtAssetNo.Text.ToString());
                    if (count2 != 0)
                    {
                        lblErrorMsg.Text = "Asset No is already present";
                        return chkValue = false;
                    }
                }
            }
            else
            {
                //UPDATE
                if (txtAssetSerialNo.Text != "")
                {
                    // In update mode the serial is required and may not belong to any other row,
                    // since Id<>? excludes this asset.
                    strQuery = "select count(AssetSerialNo) from AssetMaster where AssetSerialNo=? and Id<>?";
                    int count = GetCount(strQuery, txtAssetSerialNo.Text.ToString(), Request.QueryString["id"]);
                    if (count > 0)
                    {
                        lblErrorMsg.Text = "Asset Serial No is already present";
                        return chkValue = false;
                    }

                }
                else
                {
                    lblErrorMsg.Text = "Enter Asset Serial No";
                    return chkValue = false;
                }
                if (txtAssetBarCode.Text != "")
                {
                    // Bar code and asset number are counted without excluding this asset, so its
                    // own row counts once and only a count above 1 is refused. A bar code used by
                    // this asset alone gives 1 and passes.
                    strQuery = "select count(AssetBarCodeNo) from AssetMaster where AssetBarCodeNo=?";
                    int count1 = GetCount(strQuery, txtAssetBarCode.Text.ToString());
                    if (count1 > 1)
                    {
                        lblErrorMsg.Text = "AssetBarCode is already present";
                        return chkValue = false;
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Enter Asset Bar Code No";
                    return chkValue = false;
                }
                if (txtAssetNo.Text != "")
                {
                    strQuery = "select count(AssetNo) from AssetMaster where AssetNo=?";
                    int count2 = GetCount(strQuery, txtAssetNo.Text.ToString());
                    if (count2 > 1)
                    {
                        lblErrorMsg.Text = "AssetNo is already present";
                        return chkValue = false;
                    }
                }

            }
            // An empty purchased value passes; otherwise it must parse as a double.
            if (txtPurchasedValue.Text != "")
            {
                double dbvalue;
                bool result = Double.TryParse(txtPurchasedValue.Text.ToString(), out dbvalue);
                if (result == false)
                {
                    lblErrorMsg.Text = "Purchased Value must be numeric";
                    return chkValue = false;

                }
            }
            // Index 0 is the placeholder inserted by BindDropdown, so each list needs a real pick.
            if (ddlAssetType.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Select Asset type";
                return chkValue = false;

            }
            if (ddlAssetManufacturer.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Select Asset manufacturer";
                return chkValue = false;
            }
            if (ddlAssetOwnerShip.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Select Asset Ownership";
                return chkValue = false;
            }
            if (ddlAssetStatus.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Select Asset status";
                return chkValue = false;
            }
            if (ddlVendor.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Select Asset vendor";
                return chkValue = false;
            }
            if (ddlDepreciationType.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Select Depreciation Type";
                return chkValue = false;

            }
            if (reg.IsMatch(txtAssetLifeSpan.Text.ToString()))
            {

                lblErrorMsg.Text = "Asset life spane should be numeric";
                return chkValue = false;

            }
            return chkValue;


        }
        #endregion
        #region Methods


        /// <summary>
        /// Opens its own connection, binds value as the first ? and, when given, id as the second,
        /// and returns the scalar as an int. Any exception is logged and returns 0, which callers
        /// read as no duplicate or no mapping.
        /// </summary>
        private int GetCount(string query, string value, string id = null)
        {
            try
            {
                using (OdbcConnection countConn = new OdbcConnection(strConn))
                using (OdbcCommand countCmd = new OdbcCommand(query, countConn))
                {
                    // A null value is bound as an empty string.
                    countCmd.Parameters.Add(new OdbcParameter("@p1", OdbcType.VarChar)).Value = value ?? "";
                    if (id != null) countCmd.Parameters.Add(new OdbcParameter("@p2", OdbcType.VarChar)).Value = id;
                    countConn.Open();
                    return Convert.ToInt32(countCmd.ExecuteScalar());
                }
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("AssetDetails.aspx.cs :GetCount ", Ex.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Appends one row to a month-named audit table, first creating that table through
        /// prCreateMonthWiseTables if it does not exist yet. Errors are logged and swallowed, so
        /// callers go on whether or not the row was written.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            // strQuery is a shared field, so any value a caller left in it is overwritten here.
            strQuery = string.Empty;
            try
            {

                // Builds the year and two-digit month from the database clock, the same clock that
                // fills ChangeDateTime. Month 7 becomes 07, so the table name ends in the
                // four-digit year followed by 07.
                string tableName = cmGen.ReturnScaler(ConfigurationManager.AppSettings.Get("ConnectionString"), "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                // Looks the table up by name in INFORMATION_SCHEMA.TABLES; a count of 0 triggers
                // creation.
                string TableCount = cmGen.ReturnScaler(ConfigurationManager.AppSettings.Get("ConnectionString"), "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + tableName + "'");

                if (TableCount == "0")
                {
                    strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings.Get("ConnectionString"), strQuery);

                }
                // OperationType, BeforeValue and AfterValue are always empty strings. The six ?
                // markers take, in order, the user, asset id, page name, description, IP address
                // and session id.
                strQuery = "insert into SelsalixAuditLog_" + tableName + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                    "values(?,?,getdate(),?,?,'','','',?,?)";
                using (OdbcConnection auditConn = new OdbcConnection(ConfigurationManager.AppSettings.Get("ConnectionString")))
                using (OdbcCommand auditCmd = new OdbcCommand(strQuery, auditConn))
                {
                    auditCmd.Parameters.Add(new OdbcParameter("@p1", OdbcType.VarChar)).Value = strLoginId ?? "";
                    auditCmd.Parameters.Add(new OdbcParameter("@p2", OdbcType.VarChar)).Value = Request.QueryString["Id"] ?? "";
                    // Path.GetFileName keeps only the page name from the request path, so
                    // /app/AssetDetails.aspx gives AssetDetails.aspx.
                    auditCmd.Parameters.Add(new OdbcParameter("@p3", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path) ?? "";
                    auditCmd.Parameters.Add(new OdbcParameter("@p4", OdbcType.VarChar)).Value = ChangeDescription ?? "";
                    auditCmd.Parameters.Add(new OdbcParameter("@p5", OdbcType.VarChar)).Value = (string)Session["IPAddress"] ?? "";
                    auditCmd.Parameters.Add(new OdbcParameter("@p6", OdbcType.VarChar)).Value = Session.SessionID ?? "";
                    auditConn.Open();
                    auditCmd.ExecuteNonQuery();
                }


            }
            catch (Exception Ex)
            {
                exp.WriteToLog("AssetDetails ASPX.CS, WriteToSelsalixAuditLog function", Ex.ToString());
            }
        }
        /// <summary>
        /// Resets the text boxes to empty, the five lookup lists to their placeholder and the
        /// active box to unchecked; the life span and both depreciation fields keep their values.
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
        /// <summary>
        /// Only writes a log line, after the access check.
        /// </summary>
        protected void ddlAssetOwnerShip_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            exp.WriteToLog("AssetDetails ASPX.CS, ddlAssetOwnerShip_SelectedIndexChanged function","");
        }
    }
    #endregion

}
