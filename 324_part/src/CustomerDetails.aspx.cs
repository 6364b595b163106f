/*
 * Runs the popup form that adds, edits or deletes one customer whose data is spread over
 * USERMASTER, CUSTOMERMASTER, CUSTOMERDETAILS, ROUTEOUTLETMASTER and related tables, plus one
 * flattened PCustomer row. On the first request Page_Load fills the lists through fillCombo, loads
 * the existing record when an id is in the query string, and records each field's starting value
 * in dtMasterInfo, which it keeps in ViewState. On save, btnUpdate_Click checks the ERP code and
 * calls UpdateMaster. UpdateMaster reads the current control values into the same table, writes
 * each table inside one ODBC transaction and then writes PCustomer on its own; LogEntry turns the
 * old and new pairs into an audit row. btnDelete_Click removes the customer from every table in a
 * transaction once a database function allows it, and a per-login role XML file decides which
 * buttons are switched on.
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
using System.Xml;
using System.IO;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Drawing;
using System.Text.RegularExpressions;

/// <summary>
/// Code-behind for the customer popup. Most handlers are attached in InitializeComponent, so a new
/// button or list needs its handler added there as well as in the markup.
/// </summary>
public class CustomerDetails : System.Web.UI.Page
{
    /// <summary>
    /// Shared data-access helper: scalar lookups, dataset fetches, label captions and statements
    /// run outside a transaction all go through it, each with its own connection string argument.
    /// </summary>
    private GenClass cmGen = new GenClass();
    private CustomerClass Cust = new CustomerClass();
    /// <summary>
    /// Used here only for AddToAuditLog, which writes free-text entries (session id, user id, text,
    /// formatted time) to the general audit log after saves and deletes.
    /// </summary>
    private AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Exception logger; handlers on this page log the exception and carry on, so a failure shows
    /// up as a message or an unchanged form, not as an error page.
    /// </summary>
    private Export exp = new Export();
    private string valuesBeforeOperation = "";
    /// <summary>
    /// Text of the latest entry passed to AddToAuditLog; it is rebuilt in each handler and does not
    /// survive between requests.
    /// </summary>
    private string valuesAfterOperation = "";
    /// <summary>
    /// Connection used by fillCombo, which opens and closes it on each call. AppSettings lookups
    /// ignore case, so "ConnectionString" and "connectionstring" elsewhere read the same setting.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Holds the MDMID query value on load; UpdateMaster overwrites it with the branch's default
    /// MDM id when it builds the MDM integration row.
    /// </summary>
    string MDMID = string.Empty;
    string MDMClassification = string.Empty;
    string strCustomerId = string.Empty;
    string MDMIDtxt = string.Empty;
    /// <summary>
    /// Change-tracking table with one row per saved field: target table, column, group code
    /// (CUSTOMERDETAILS rows only), control id, value at load and value at save. Page_Load fills
    /// OldValue, UpdateMaster fills NewValue, and LogEntry compares the two. It is rebuilt on every
    /// request and survives postbacks only through ViewState["dtMasterInfo"].
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Raw text of the ISMDMAPPLICABLE setting; isMDMAPPLICABLE holds the parsed flag.
    /// </summary>
    string strMDMAPPLICABLE = string.Empty;

    /// <summary>
    /// The control fields must match the markup ids. UpdateMaster also finds controls by the id
    /// strings stored in dtMasterInfo.ControlName, so renaming a control means changing those
    /// strings too.
    /// </summary>
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvName;
    protected System.Web.UI.WebControls.Label lblAddress;
    protected System.Web.UI.WebControls.TextBox txtAddress;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvAddress;
    protected System.Web.UI.WebControls.Label lblPin;
    protected System.Web.UI.WebControls.TextBox txtPin;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvPin;
    protected System.Web.UI.WebControls.CompareValidator Comparevalidator3;
    protected System.Web.UI.WebControls.Label lblPhone;
    protected System.Web.UI.WebControls.TextBox txtPhone;
    protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
    protected System.Web.UI.WebControls.Label lblFax;
    protected System.Web.UI.WebControls.TextBox txtFax;
    protected System.Web.UI.WebControls.Label lblEmail;
    protected System.Web.UI.WebControls.TextBox txtEmail;
    protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
    protected System.Web.UI.WebControls.Label lblConPer;
    protected System.Web.UI.WebControls.TextBox txtContactPerson;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvContactPerson;
    protected System.Web.UI.WebControls.Label lblBranch;
    protected System.Web.UI.WebControls.DropDownList ddlBranch;
    protected System.Web.UI.WebControls.Button btnAddBranch;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvBranch;
    protected System.Web.UI.WebControls.Label lblArea;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.WebControls.Button btnGetTree;
    protected System.Web.UI.WebControls.Button btnAddArea;
    protected System.Web.UI.WebControls.DropDownList ddlArea;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvArea;
    protected System.Web.UI.WebControls.Label lblCustClass;
    protected System.Web.UI.WebControls.DropDownList ddlCustClass;
    protected System.Web.UI.WebControls.Button btnAddCustomerClass;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvCustClass;
    protected System.Web.UI.WebControls.Label lblCustGrp;
    protected System.Web.UI.WebControls.DropDownList ddlCustGrp;
    protected System.Web.UI.WebControls.Button btnAddCustomerGroup;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvCustGroup;
    protected System.Web.UI.WebControls.Label lblCustClass2;
    protected System.Web.UI.WebControls.DropDownList ddlCustClass2;
    protected System.Web.UI.WebControls.Button btnAddCustClass2;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvCustClass2;
    protected System.Web.UI.WebControls.Label lblLicType;
    protected System.Web.UI.WebControls.DropDownList ddlLicType;
    protected System.Web.UI.WebControls.Button btnAddLicenseType;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvLicType;
    protected System.Web.UI.WebControls.Label lblLicenceNo;
    protected System.Web.UI.WebControls.TextBox txtLicNo;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvLicNo;
    protected System.Web.UI.WebControls.Label lblOctroiZone;
    protected System.Web.UI.WebControls.DropDownList ddlOctroiZone;
    protected System.Web.UI.WebControls.Button btnAddOctroi;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvOctroiZone;
    protected System.Web.UI.WebControls.Label lblDefaultDist;
    protected System.Web.UI.WebControls.DropDownList cmbDistributor;
    protected System.Web.UI.WebControls.Label lblSegment;
    protected System.Web.UI.WebControls.DropDownList ddlSegment;
    protected System.Web.UI.WebControls.Button btnAddSegment;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvSegment;
    protected System.Web.UI.WebControls.Label lblSubSegment;
    protected System.Web.UI.WebControls.DropDownList ddlSubSegment;
    protected System.Web.UI.WebControls.Button btnAddSubSegment;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvSubSegment;
    protected System.Web.UI.WebControls.Label lblFirmGroup;
    protected System.Web.UI.WebControls.DropDownList ddlFirmList;
    protected System.Web.UI.WebControls.Button btnAddGroupFirm;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.TextBox txtERPCode;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.DropDownList ddlRoute;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.TextBox txtVisitFrequency;
    protected System.Web.UI.WebControls.Label Label4;
    protected System.Web.UI.WebControls.TextBox txtGSTNumber;
    protected System.Web.UI.WebControls.Label lblMDM;
    protected System.Web.UI.WebControls.TextBox txtMDMID;
    protected System.Web.UI.WebControls.CheckBox chkActive;
    protected System.Web.UI.WebControls.CheckBox chkConSale;
    protected System.Web.UI.WebControls.CheckBox chkTransfer;
    protected System.Web.UI.WebControls.CheckBox chkClosed;
    protected System.Web.UI.WebControls.RangeValidator RV2;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Button btnFormName;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.WebControls.Button btnAlertDetails;
    /// <summary>
    /// Gets the text of every node in the login's role-access XML; Page_Load matches each item
    /// against fixed permission names to enable buttons.
    /// </summary>
    protected System.Web.UI.WebControls.ListBox lbNodes;
    /// <summary>
    /// Holds the id of the chosen area, while the read-only txtAreaName shows its name; the AREA
    /// row of dtMasterInfo points at this text box rather than at a list.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    bool loginStatus;
    string strConn;
    /// <summary>
    /// SQL Server client connection string, used only by the delete pre-check that calls the
    /// database function.
    /// </summary>
    string strSqlConn;
    /// <summary>
    /// Command used by the return-from-popup branch of Page_Load to look up the area name on the
    /// open page connection.
    /// </summary>
    OdbcCommand cm;
    string strLoginId;
    /// <summary>
    /// Mirrors of the checkbox states. Page_Load and btnUpdate_Click set them, but UpdateMaster
    /// reads the checkboxes themselves through dtMasterInfo, not these fields.
    /// </summary>
    bool IsActive;
    bool IsConSale;
    bool IsClosed;
    /// <summary>
    /// When true, a new customer also gets rows for the MDM integration table (MDMID and
    /// MDMLASTEDITDATE) in dtMasterInfo.
    /// </summary>
    bool isMDMAPPLICABLE;

    /// <summary>
    /// Runs on every request. On the first request it sets captions, popups and lists, then loads
    /// either the existing record or an empty add template into dtMasterInfo. On a postback with
    /// Session["Return"] set, it rebuilds the lists and re-reads the stored selections. After that
    /// it runs the optional auto-fills, then the role-access pass that enables buttons and the
    /// headers that turn off caching.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
        // Fields do not survive between requests, so both connection strings are re-read each time
        // before any handler uses them.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Local connection for the record read and the return branch; the finally block below
        // closes it whatever happens.
        OdbcConnection cnn = new OdbcConnection(strConn);

        // Update starts enabled on every request; Alert Details stays off until an existing record
        // is loaded or a new one is saved.
        btnUpdate.Enabled = true;
        btnAlertDetails.Enabled = false;

        // Only a value equal to "TRUE" in any letter case turns the MDM flag on: "True" gives
        // true, while "yes", "1", empty or a missing setting all give false.
        this.strMDMAPPLICABLE = this.cmGen.ReturnScaler(this.strConn, "select Name from settings where id ='ISMDMAPPLICABLE'");
        if (string.IsNullOrEmpty(this.strMDMAPPLICABLE))
        {
            this.isMDMAPPLICABLE = false;
        }
        else if (this.strMDMAPPLICABLE.ToUpper().Equals("TRUE"))
        {
            this.isMDMAPPLICABLE = true;
        }
        else
        {
            this.isMDMAPPLICABLE = false;
        }

        // Kept for AutoFillForm, which re-reads the same query value to fetch the MDM customer
        // record.
        if (!string.IsNullOrEmpty(Request.QueryString["MDMID"]))
        {
            MDMID = Convert.ToString(Request.QueryString["MDMID"]);
        }

        try
        {
            // The six columns are added fresh on each request; on postbacks UpdateMaster replaces
            // this empty table with the copy stored in ViewState.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            // A missing session value gives null, which later concatenates as an empty string, so
            // the role file path would fall back to "treeimgs\RoleAccess.XML".
            strLoginId = (string)Session["LoginId"];
            // Opened before the branches because both the record reader and the return-branch area
            // lookup run on it.
            cnn.Open();
            // Rendered read-only, so the browser will not let the user type an area name; it
            // changes only through code or client script.
            this.txtAreaName.Attributes.Add("readonly", "readonly");

            // Captions, popups, lists and the dtMasterInfo baseline are set up only on the first
            // request; ViewState carries them through later postbacks.
            if (!this.Page.IsPostBack)
            {

                #region Label Names
                // Captions come from configurable label names and must be set before fillCombo,
                // which builds each "Select ..." placeholder from these label texts.
                this.lblArea.Text = this.cmGen.getLabelName("AREA");
                this.lblBranch.Text = this.cmGen.getLabelName("BRANCH");
                this.lblCustClass.Text = this.cmGen.getLabelName("CUSTOMERCLASS");
                this.lblCustClass2.Text = this.cmGen.getLabelName("CUSTOMERCLASS2");
                this.lblFirmGroup.Text = this.cmGen.getLabelName("FIRMNAME");
                this.lblOctroiZone.Text = this.cmGen.getLabelName("OCTROIZONE");
                this.lblCustGrp.Text = this.cmGen.getLabelName("CUSTOMERGROUP");
                this.lblLicenceNo.Text = this.cmGen.getLabelName("LICENCENO");
                this.lblLicType.Text = this.cmGen.getLabelName("LICENCETYPE");
                this.lblSegment.Text = this.cmGen.getLabelName("CUSTOMERSEGMENT");
                this.lblSubSegment.Text = this.cmGen.getLabelName("CUSTOMERSUBSEGMENT");
                this.lblMDM.Text = this.cmGen.getLabelName("CUSTMDMID");
                // The distributor caption gets a fixed "Default " prefix and has no placeholder
                // validator, unlike the other lists.
                this.lblDefaultDist.Text = "Default " + this.cmGen.getLabelName("DISTRIBUTOR");
                #endregion

                this.txtName.Focus();

                //Area button
                String winAreaPath = "AddNewArea.aspx?Group=AREA&Form=CustomerDetails&ID=";
                // Each add button opens its popup on the client with the group code and this
                // form's name in the query string and an empty ID; no postback happens when it is
                // clicked.
                btnAddArea.Attributes.Add("onclick", "window.open(\"" + winAreaPath + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");

                // ADD BRANCH
                String winBranchPath = "AddNew.aspx?Group=BRANCH&Form=CustomerDetails&ID=";
                btnAddBranch.Attributes.Add("onclick", "window.open(\"" + winBranchPath + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");
                // ADD CUSTOMER CLASS
                String winClassPath = "AddNew.aspx?Group=CUSTOMERCLASS&Form=CustomerDetails&ID=";
                btnAddCustomerClass.Attributes.Add("onclick", "window.open(\"" + winClassPath + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");
                // ADD CUSTOMER CLASS 2 
                String winClass2Path = "AddNew.aspx?Group=CUSTOMERCLASS2&Form=CustomerDetails&ID=";
                btnAddCustClass2.Attributes.Add("onclick", "window.open(\"" + winClass2Path + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");
                // ADD LICENSE TYPE
                String winLicTypePath = "AddNew.aspx?Group=LICENCETYPE&Form=CustomerDetails&ID=";
                btnAddLicenseType.Attributes.Add("onclick", "window.open(\"" + winLicTypePath + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");
                // ADD CUSTOMER GROUP
                String winGroupPath = "AddNew.aspx?Group=CUSTOMERGROUP&Form=CustomerDetails&ID=";
                btnAddCustomerGroup.Attributes.Add("onclick", "window.open(\"" + winGroupPath + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");
                // ADD OCTROI
                String winOctroiPath = "AddNew.aspx?Group=OCTROIZONE&Form=CustomerDetails&ID=";
                btnAddOctroi.Attributes.Add("onclick", "window.open(\"" + winOctroiPath + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");
                //ADD Group Firm
                String strgpfirm = "AddGroupFirmMaster.aspx?Id=";
                // The group-firm popup uses its own page with only an Id parameter and a shorter
                // window than the other add popups.
                btnAddGroupFirm.Attributes.Add("onclick", "window.open(\"" + strgpfirm + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=125,top=220,left=270\")");

                //Add Customer Segment
                String strSegment = "AddNew.aspx?Group=CUSTOMERSEGMENT&Form=CustomerDetails&ID=";
                btnAddSegment.Attributes.Add("onclick", "window.open(\"" + strSegment + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");

                //Add CustomerSubSegment
                String winSubSegmentPath = "AddNew.aspx?Group=CUSTOMERSUBSEGMENT&Form=CustomerDetails&ID=";
                btnAddSubSegment.Attributes.Add("onclick", "window.open(\"" + winSubSegmentPath + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=180,top=220,left=270\")");

                // Must run before the existing record is loaded, because setting SelectedValue
                // only works once the lists hold their items.
                fillCombo();

                // A non-empty id means edit mode. The fields are filled from the database and each
                // current value is recorded as OldValue, so UpdateMaster can tell which fields
                // changed.
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    btnAlertDetails.Enabled = true;
                    try
                    {

                        // ErrorLocation and ErrorPosition are breadcrumbs in Session, overwritten
                        // at each step, so they show how far the load got before a failure.
                        Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, Page_load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection Open";
                        OdbcCommand cmd = new OdbcCommand();
                        cmd.Connection = cnn;
                        // Joins the customer to its details and user rows; DISTINCT folds the
                        // copies caused by several CUSTOMERDETAILS rows into one. A customer with
                        // no details row returns nothing. An inactive customer named ABC comes
                        // back as "ABC (CLOSED)", and this suffix is removed again on save.
                        cmd.CommandText = "SELECT DISTINCT CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + ' (CLOSED)' end as NAME, USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, CUSTOMERMASTER.ContactPerson, CUSTOMERMASTER.Transfer, CUSTOMERMASTER.LicenceNo, UserMaster.Address, USERMASTER.Fax, USERMASTER.Password,CUSTOMERMASTER.UserId, CUSTOMERMASTER.DefaultDistributorId, CUSTOMERMASTER.groupfirmid, USERMASTER.ERPCODE, USERMASTER.IsActive,CUSTOMERMASTER.OnConsignmentSale,CUSTOMERMASTER.VisitFrequency,GSTNumber,CUSTOMERMASTER.IsClosed FROM CUSTOMERMASTER INNER JOIN CUSTOMERDETAILS ON CUSTOMERMASTER.Id = CUSTOMERDETAILS.CustomerId INNER JOIN USERMASTER ON CUSTOMERMASTER.UserId = USERMASTER.Id Where CustomerMaster.Id = ?";
                        // ODBC parameters are matched by position to the "?" markers; the "@Id"
                        // name is only a label.
                        cmd.Parameters.AddWithValue("@Id", Request.QueryString["id"]);

                        // The reader stays open and on this row until the finally block closes
                        // cnn, because the distributor and group-firm values are read from it
                        // further down.
                        OdbcDataReader objDR = cmd.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader";
                        // Only the first row is used; if there is none, the fields stay blank and
                        // no baseline rows are added for the reader columns.
                        if (objDR.Read())
                        {
                            // Each text field follows the same pattern: copy the value into the
                            // control when it is not NULL, then record the row anyway.
                            // DBNull.ToString() gives "", so a NULL column becomes an empty
                            // OldValue.
                            if (objDR["Name"] != DBNull.Value)
                            {
                                this.txtName.Text = objDR["Name"].ToString();
                            }
                            // An empty GroupId marks a plain column of a master table; only
                            // CUSTOMERDETAILS rows carry a group code.
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", objDR["Name"].ToString(), "" });

                            if (objDR["Address"] != DBNull.Value)
                            {
                                this.txtAddress.Text = objDR["Address"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", objDR["Address"].ToString(), "" });

                            if (objDR["Pin"] != DBNull.Value)
                            {
                                this.txtPin.Text = objDR["Pin"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", objDR["Pin"].ToString(), "" });

                            if (objDR["TelePhone"] != DBNull.Value)
                            {
                                this.txtPhone.Text = objDR["TelePhone"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", objDR["TelePhone"].ToString(), "" });

                            if (objDR["Fax"] != DBNull.Value)
                            {
                                this.txtFax.Text = objDR["Fax"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", objDR["Fax"].ToString(), "" });

                            if (objDR["EmailId"] != DBNull.Value)
                            {
                                this.txtEmail.Text = objDR["EmailId"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", objDR["EmailId"].ToString(), "" });

                            if (objDR["ContactPerson"] != DBNull.Value)
                            {
                                this.txtContactPerson.Text = objDR["ContactPerson"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "ContactPerson", "", "txtContactPerson", objDR["ContactPerson"].ToString(), "" });

                            if (objDR["LicenceNo"] != DBNull.Value)
                            {
                                this.txtLicNo.Text = objDR["LicenceNo"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "LicenceNo", "", "txtLicNo", objDR["LicenceNo"].ToString(), "" });

                            if (objDR["VisitFrequency"] != DBNull.Value)
                            {
                                this.txtVisitFrequency.Text = objDR["VisitFrequency"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "VisitFrequency", "", "txtVisitFrequency", objDR["VisitFrequency"].ToString(), "" });

                            if (objDR["ERPCode"] != DBNull.Value)
                            {
                                this.txtERPCode.Text = objDR["ERPCode"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", objDR["ERPCode"].ToString(), "" });

                            // Any stored Transfer value other than "0" counts as set. When the
                            // column is NULL, no Transfer row is recorded at all, so the field is
                            // neither compared nor saved for this customer.
                            if (objDR["Transfer"] != DBNull.Value)
                            {
                                string strClaTran = objDR["Transfer"].ToString();
                                if (strClaTran != "0")
                                {
                                    this.chkTransfer.Checked = true;
                                    // Checkbox baselines are stored as "1" or "0", the same text
                                    // UpdateMaster writes into NewValue, so an unchanged box
                                    // compares equal.
                                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "Transfer", "", "chkTransfer", "1", "" });
                                }
                                else
                                {
                                    this.chkTransfer.Checked = false;
                                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "Transfer", "", "chkTransfer", "0", "" });
                                }
                            }

                            // A direct cast: IsActive must come back as a non-null bit, or the
                            // cast throws and the outer catch ends the load.
                            IsActive = ((bool)objDR["IsActive"]);
                            if (IsActive == true)
                            {
                                this.chkActive.Checked = true;
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "1", "" });
                            }
                            else
                            {
                                this.chkActive.Checked = false;
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "0", "" });
                            }

                            IsConSale = ((bool)objDR["OnConsignmentSale"]);
                            if (IsConSale == true)
                            {
                                this.chkConSale.Checked = true;
                                dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "OnConsignmentSale", "", "chkConSale", "1", "" });
                            }
                            else
                            {
                                this.chkConSale.Checked = false;
                                dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "OnConsignmentSale", "", "chkConSale", "0", "" });
                            }

                            // IsClosed is normalised through text: null or empty, "false" in any
                            // case, or "0" gives 0, and anything else gives 1. For example "True"
                            // gives 1, which ticks chkClosed.
                            string s = objDR["IsClosed"].ToString();
                            if (String.IsNullOrEmpty(s) || s.ToLower() == "false" || s == "0")
                            {
                                s = "0";
                            }
                            else
                            {
                                s = "1";
                            }
                            // Convert.ToUInt32 of "0" or "1" and then Convert.ToBoolean turn the
                            // normalised text into the flag.
                            IsClosed = Convert.ToBoolean(Convert.ToUInt32(s));
                            if (IsClosed == true)
                            {
                                this.chkClosed.Checked = true;
                                // A closed customer's Active box is greyed out, so its active
                                // state cannot be changed from this form while it is closed.
                                this.chkActive.Enabled = false;
                                dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "IsClosed", "", "chkClosed", "1", "" });
                            }
                            else
                            {
                                this.chkClosed.Checked = false;
                                dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "IsClosed", "", "chkClosed", "0", "" });
                            }
                            if (objDR["GSTNumber"] != DBNull.Value)
                            {
                                this.txtGSTNumber.Text = objDR["GSTNumber"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "GSTNumber", "", "txtGSTNumber", objDR["GSTNumber"].ToString(), "" });

                        }
                        // Delete is shown only in edit mode; whether it is enabled is decided
                        // later by the role-access pass.
                        btnDelete.Visible = true;
                        lblMode.Text = "Update : " + txtName.Text;

                        string viewId;

                        Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR BRANCH";
                        viewId = "";
                        // Each group's selection lives in CUSTOMERDETAILS as one SubGroupId per
                        // group code. The lookup gives an empty result when the customer has no
                        // row for that group, and the list then keeps its placeholder.
                        viewId = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='BRANCH' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        if (viewId != "" && viewId != null)
                        {
                            this.ddlBranch.SelectedValue = viewId;
                        }
                        // Recorded even when empty, so that UpdateMaster can later insert a
                        // details row for a group the customer did not have before.
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "BRANCH", "ddlBranch", viewId, "" });

                        Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR AREA";
                        // The area id comes from cmGen.AssignToDropDown, which gets only a
                        // FROM/WHERE tail, not a full query. The id is kept in
                        // Session["AreaViewId"] and mirrored into the hidden txtAreaID.
                        Session["AreaViewId"] = cmGen.AssignToDropDown(strConn, "CustomerDETAILS where groupID='AREA' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");

                        this.txtAreaID.Text = (String)Session["AreaViewId"];

                        //Assign Area Name from All Level Table
                        cmd = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", new OdbcConnection(strConn));
                        cmd.Parameters.AddWithValue("@Id", Convert.ToString(Session["AreaViewId"]));

                        object AreaName;
                        using (cmd.Connection)
                        {
                            cmd.Connection.Open();
                            AreaName = cmd.ExecuteScalar();
                        }
                        // The name is shown only when the id matches a SUBGROUPMASTER row;
                        // otherwise txtAreaName keeps whatever text it had.
                        if (AreaName != null && AreaName != DBNull.Value)
                        {
                            txtAreaName.Text = AreaName.ToString();
                        }
                        // The AREA baseline points at txtAreaID, so FindControl in UpdateMaster
                        // reads it as a TextBox and saves the id, not the displayed name.
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "AREA", "txtAreaID", txtAreaID.Text, "" });

                        Session["ErrorPosition"] = "If True Condition, Bedfore AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERCLASS";
                        viewId = "";
                        viewId = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='CUSTOMERCLASS' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        if (viewId != "" && viewId != null)
                        {
                            this.ddlCustClass.SelectedValue = viewId;
                        }
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS", "ddlCustClass", viewId, "" });

                        Session["ErrorPosition"] = "If True Condition, Bedfore AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERCLASS2";
                        viewId = "";
                        viewId = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='CUSTOMERCLASS2' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        if (viewId != "" && viewId != null)
                        {
                            this.ddlCustClass2.SelectedValue = viewId;
                        }
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS2", "ddlCustClass2", viewId, "" });

                        Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERGROUP";
                        viewId = "";
                        viewId = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='CUSTOMERGROUP' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        if (viewId != "" && viewId != null)
                        {
                            this.ddlCustGrp.SelectedValue = viewId;
                        }
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERGROUP", "ddlCustGrp", viewId, "" });

                        Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR LICENCETYPE";
                        viewId = "";
                        viewId = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='LICENCETYPE' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        if (viewId != "" && viewId != null)
                        {
                            this.ddlLicType.SelectedValue = viewId;
                        }
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "LICENCETYPE", "ddlLicType", viewId, "" });

                        Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR OCTROIZONE";
                        viewId = "";
                        viewId = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='OCTROIZONE' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        // From here the group lookups compare only with "" before setting the
                        // selection.
                        if (viewId != "")
                        {
                            this.ddlOctroiZone.SelectedValue = viewId;
                        }
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "OCTROIZONE", "ddlOctroiZone", viewId, "" });

                        Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERSEGMENT";
                        viewId = "";
                        viewId = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='CUSTOMERSEGMENT' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        if (viewId != "")
                        {
                            this.ddlSegment.SelectedValue = viewId;
                        }
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSEGMENT", "ddlSegment", viewId, "" });


                        Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERSUBSEGMENT";
                        viewId = "";
                        viewId = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='CUSTOMERSUBSEGMENT' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        if (viewId != "")
                        {
                            this.ddlSubSegment.SelectedValue = viewId;
                        }
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSUBSEGMENT", "ddlSubSegment", viewId, "" });

                        // Read from the reader still on the customer row; the same value becomes
                        // the OldValue of the distributor row.
                        this.cmbDistributor.SelectedValue = objDR["DefaultDistributorId"].ToString();
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "DefaultDistributorId", "", "cmbDistributor", objDR["DefaultDistributorId"].ToString(), "" });

                        this.ddlFirmList.SelectedValue = objDR["groupfirmid"].ToString();
                        dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "groupfirmid", "", "ddlFirmList", objDR["groupfirmid"].ToString(), "" });
                        // Snapshot of the main fields before editing, kept in Session;
                        // btnUpdate_Click appends the after values to it for the audit log, and
                        // save, cancel and delete remove it.
                        Session["valuesBeforeOperation"] = "BEFORE Record with Name=" + txtName.Text + ",Address" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",Email=" + txtEmail.Text + ",Contact Person=" + txtContactPerson.Text + ",ERPCode=" + txtERPCode.Text;

                        Session["ErrorPosition"] = "If True Condition, Before AssignToDropDown FOR ROUTE";
                        // The route is stored per outlet in RouteOutletMaster, keyed by the
                        // customer id, not in CUSTOMERDETAILS.
                        viewId = cmGen.ReturnScaler(strConn, "select RouteId from RouteOutletMaster where CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        if (viewId != "" && viewId != null)
                        {
                            this.ddlRoute.SelectedValue = viewId;
                        }

                        dtMasterInfo.Rows.Add(new object[] { "ROUTEOUTLETMASTER", "RouteId", "", "ddlRoute", viewId, "" });

                        // This stored table is the baseline for the whole save; without it
                        // UpdateMaster sets an error message and writes nothing.
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("CustomerDetails ASPX.CS Class, Page_load Event", ex.ToString());
                    }
                }
                else
                {
                    // Add mode: the button is relabelled, and every row's OldValue is empty, so
                    // every non-empty field counts as new on save.
                    btnDelete.Visible = false;
                    btnUpdate.Text = "Add";
                    lblMode.Text = "Add: New ";

                    // The add template must list every table and column the insert should fill. A
                    // table with no row here gets no statement from UpdateMaster.
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "ContactPerson", "", "txtContactPerson", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "LicenceNo", "", "txtLicNo", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "VisitFrequency", "", "txtVisitFrequency", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "Transfer", "", "chkTransfer", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "OnConsignmentSale", "", "chkConSale", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "GSTNumber", "", "txtGSTNumber", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "BRANCH", "ddlBranch", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "AREA", "txtAreaID", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS", "ddlCustClass", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS2", "ddlCustClass2", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERGROUP", "ddlCustGrp", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "LICENCETYPE", "ddlLicType", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "OCTROIZONE", "ddlOctroiZone", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSEGMENT", "ddlSegment", "", "" });

                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSUBSEGMENT", "ddlSubSegment", "", "" });

                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "DefaultDistributorId", "", "cmbDistributor", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "groupfirmid", "", "ddlFirmList", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ROUTEOUTLETMASTER", "RouteId", "", "ddlRoute", "", "" });
                    // These rows have no control, so their NewValue stays empty. They exist so
                    // that UpdateMaster treats CUSTOMERDIVISIONSALESMAN as a table to fill, and it
                    // then adds one row per division.
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDIVISIONSALESMAN", "DivisionId", "", "", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDIVISIONSALESMAN", "UserId", "", "", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDIVISIONSALESMAN", "ParentIdList", "", "", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDIVISIONSALESMAN", "Salesman", "", "", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDIVISIONSALESMAN", "FromDate", "", "", "", "" });

                    // MDM integration rows are added only when the setting is on; UpdateMaster
                    // fills MDMID from the branch default and MDMLASTEDITDATE with getdate().
                    if (this.isMDMAPPLICABLE)
                    {
                        dtMasterInfo.Rows.Add(new object[] { "ZYLEMCUSTOMERMDMINTEGRATION", "MDMID", "", "", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "ZYLEMCUSTOMERMDMINTEGRATION", "MDMLASTEDITDATE", "", "", "", "" });
                    }
                    dtMasterInfo.Rows.Add(new object[] { "CUSTOMERMASTER", "IsClosed", "", "chkClosed", "", "" });
                    // Stored so that the Add postback finds the template in ViewState.
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                }
            }
            else if (Session["Return"] != null && (bool)Session["Return"] == true)
            {
                fillCombo();
                // A missing id is null, which is not equal to "", so this block also runs in add
                // mode; with an empty id the lookups match no customer and return nothing.
                if (Request.QueryString["id"] != "")
                {
                    try
                    {
                        Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR BRANCH";
                        this.ddlBranch.SelectedValue = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='BRANCH' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR AREA";
                        Session["AreaViewId"] = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='AREA' and  CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        this.txtAreaID.Text = (String)Session["AreaViewId"];
                        // Uses the page connection cnn, which is already open; the first-load path
                        // used a separate connection instead.
                        cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", cnn);
                        cm.Parameters.AddWithValue("@Id", Convert.ToString(Session["AreaViewId"]));

                        object AreaName = cm.ExecuteScalar();
                        if (AreaName != null && AreaName != DBNull.Value)
                        {
                            txtAreaName.Text = AreaName.ToString();
                        }
                        Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERCLASS";
                        this.ddlCustClass.SelectedValue = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='CUSTOMERCLASS' and  CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERGROUP";
                        this.ddlCustGrp.SelectedValue = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='CUSTOMERGROUP' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR LICENCETYPE";
                        this.ddlLicType.SelectedValue = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='LICENCETYPE' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR OCTROIZONE";
                        this.ddlOctroiZone.SelectedValue = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='OCTROIZONE' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");
                        Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERSEGMENT";
                        this.ddlSegment.SelectedValue = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='CUSTOMERSEGMENT' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");

                        Session["ErrorPosition"] = "If False Condition, Before AssignToDropDown For CUSTOMERDETAILS Table FOR CUSTOMERSUBSEGMENT";
                        this.ddlSubSegment.SelectedValue = cmGen.ReturnScaler(strConn, "select subgroupid from CustomerDETAILS where groupID='CUSTOMERSUBSEGMENT' and CustomerId='" + SqlLiteral(Request.QueryString["id"]) + "'");

                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("CustomerDetails ASPX.CS Class, Page_load Event", ex.ToString());
                    }
                }
                Session["Return"] = null;
            }
            // Only an id present but empty copies the typed area id into Session; a missing id
            // (null) does not match "".
            if (Request.QueryString["id"] == "")
            {
                Session["AreaViewId"] = this.txtAreaID.Text;
            }

            // MDM auto-fill runs only on the first request and only when an MDMID is given.
            if (!Page.IsPostBack && !string.IsNullOrEmpty(Request.QueryString["MDMID"]))
            {
                AutoFillForm();
            }
            // Runs after the MDM fill, so when both query values are present, the party values
            // replace the name, phone, address and contact fields.
            if (!Page.IsPostBack && !string.IsNullOrEmpty(Request.QueryString["PartyId"]))
            {
                AutoFill();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            // Closing cnn also ends objDR, which is never closed on its own.
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
        }

        //Open your XML document

        XmlTextReader objXMLReader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // With no resolver set, the reader does not fetch external resources such as DTDs or
        // external entities while loading the file.
        objXMLReader.XmlResolver = null;
        // Whitespace is skipped, so indentation text never becomes a node and never reaches
        // lbNodes.
        objXMLReader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument objDoc = new XmlDocument();
        objDoc.Load(objXMLReader);
        objXMLReader.Close();

        XmlNode ParentNode = objDoc.DocumentElement;

        // Walks the whole document from the root element and adds every node value it finds to
        // lbNodes.
        AddWithChildren(ParentNode, 1);

        // ListItem.ToString() returns the item text, and the switch compares it exactly, case and
        // spacing included, with the permission names below.
        foreach (System.Web.UI.WebControls.ListItem TempNode in lbNodes.Items)
        {
            switch (TempNode.ToString())
            {
                case "Customer - AddBranch":
                    {
                        this.btnAddBranch.Enabled = true;
                        break;
                    }
                case "Customer - AddArea":
                    {
                        this.btnAddArea.Enabled = true;
                        break;
                    }
                case "Customer - Update":
                    {
                        // A missing id (null) also differs from "", so this case enables Update in
                        // add mode too.
                        if (Request.QueryString["id"] != "")
                        {
                            this.btnUpdate.Enabled = true;
                        }
                        break;
                    }
                case "Customer - Add":
                    {
                        // Add permission applies only when the id is present and exactly empty.
                        if (Request.QueryString["id"] == "")
                        {
                            this.btnUpdate.Enabled = true;
                        }
                        break;
                    }
                case "Customer - Delete":
                    {
                        this.btnDelete.Enabled = true;
                        break;
                    }
                case "Customer - AddCustomerClass":
                    {
                        this.btnAddCustomerClass.Enabled = true;
                        break;
                    }
                case "Customer - AddCustomerClass2":
                    {
                        this.btnAddCustClass2.Enabled = true;
                        break;
                    }
                case "Customer - AddLicenseType":
                    {
                        this.btnAddLicenseType.Enabled = true;
                        break;
                    }
                case "Customer - AddOctroi":
                    {
                        this.btnAddOctroi.Enabled = true;
                        break;
                    }
                case "Customer - AddCustomerGroup":
                    {
                        this.btnAddCustomerGroup.Enabled = true;
                        break;
                    }
                case "Customer - AddGroupFirm":
                    {
                        this.btnAddGroupFirm.Enabled = true;
                        break;
                    }
                case "Customer - AddSegment":
                    {
                        this.btnAddSegment.Enabled = true;
                        break;
                    }
                case "Customer - AddSubSegment":
                    {
                        this.btnAddSubSegment.Enabled = true;
                        break;
                    }
            }
        }
        // Sets the expiry in the past and sends no-cache, so the browser asks the server again
        // instead of showing a stored copy of the popup.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    #region Event Handler

    /// <summary>
    /// Pre-fills a new customer from the new-party table using the partyid request value.
    /// Request[...] looks in the query string first, then the form, cookies and server variables. A
    /// field is overwritten only when the party column has a non-empty value.
    /// </summary>
    private void AutoFill()
    {
        string strSQL = string.Empty;
        Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, AutoFill()";
        Session["ErrorPosition"] = "Before ExecuteSQL";

        DataSet dsResult = new DataSet();
        // The user id is formatted to fifteen zero-padded digits, the same shape as the ids
        // UpdateMaster builds with PadLeft(15, '0').
        strSQL = "select Id,partyid,outletName,contactNumber,ownersName,outletAddress, format(userid,'000000000000000') as userid,targetId from SelrarenNewParty where partyid = '" + SqlLiteral(Request["partyid"]) + "'";

        dsResult = cmGen.ExecuteSQL(strConn, strSQL);

        // No matching party leaves the form as it was; only the first matching row is used.
        if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
        {
            DataTable dtSelrarenNewParty = new DataTable();
            dtSelrarenNewParty = dsResult.Tables[0];

            if (dtSelrarenNewParty.Columns.Contains("outletName") && !string.IsNullOrEmpty(Convert.ToString(dtSelrarenNewParty.Rows[0]["outletName"])))
            {
                txtName.Text = Convert.ToString(dtSelrarenNewParty.Rows[0]["outletName"]);
            }
            if (dtSelrarenNewParty.Columns.Contains("contactNumber") && !string.IsNullOrEmpty(Convert.ToString(dtSelrarenNewParty.Rows[0]["contactNumber"])))
            {
                txtPhone.Text = Convert.ToString(dtSelrarenNewParty.Rows[0]["contactNumber"]);
            }
            if (dtSelrarenNewParty.Columns.Contains("outletAddress") && !string.IsNullOrEmpty(Convert.ToString(dtSelrarenNewParty.Rows[0]["outletAddress"])))
            {
                txtAddress.Text = Convert.ToString(dtSelrarenNewParty.Rows[0]["outletAddress"]);
            }
            if (dtSelrarenNewParty.Columns.Contains("ownersName") && !string.IsNullOrEmpty(Convert.ToString(dtSelrarenNewParty.Rows[0]["ownersName"])))
            {
                txtContactPerson.Text = Convert.ToString(dtSelrarenNewParty.Rows[0]["ownersName"]);
            }
        }
    }

    /// <summary>
    /// Pre-fills the form from the MDM customer record. It builds the select list from
    /// MDMColumnMapping, so each MDM column comes back under the name of the form field it fills.
    /// Any failure, such as a list item that cannot be found, is logged and leaves the fields
    /// filled so far.
    /// </summary>
    private void AutoFillForm()
    {
        try
        {
            string strSQL = string.Empty;
            Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, AutoFillForm()";
            Session["ErrorPosition"] = "Before ExecuteSQL";

            DataSet ds = new DataSet();

            DataSet dsColumnMapping = new DataSet();
            // Only CUSTOMER mappings with both column names filled are returned, so the loop below
            // never meets an empty pair.
            strSQL = "select MasterColName,MDMColumnName,CTYPE from dbo.MDMColumnMapping where CTYPE='CUSTOMER' and isnull(MasterColName,'')!='' and isnull(MDMColumnName,'')!=''";
            dsColumnMapping = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);

            string MDMColumnName = string.Empty;
            if (dsColumnMapping != null && dsColumnMapping.Tables.Count > 0 && dsColumnMapping.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsColumnMapping.Tables[0].Rows.Count; i++)
                {
                    // Each mapping becomes "MDMColumn as MasterColumn". For example, rows (X,
                    // FIRMNAME) and (Y, Address) give "X as FIRMNAME,Y as Address", and the checks
                    // below fill the matching fields.
                    MDMColumnName += Convert.ToString(dsColumnMapping.Tables[0].Rows[i]["MDMColumnName"]) + ' ' + "as" + ' ' + Convert.ToString(dsColumnMapping.Tables[0].Rows[i]["MasterColName"]);
                    // A comma goes after every row except the last, which leaves no trailing
                    // comma; the non-empty checks always pass because the query already filters
                    // empty names.
                    if (i < (dsColumnMapping.Tables[0].Rows.Count - 1) && !String.IsNullOrEmpty(Convert.ToString(dsColumnMapping.Tables[0].Rows[i]["MasterColName"]))
                        && !String.IsNullOrEmpty(Convert.ToString(dsColumnMapping.Tables[0].Rows[i]["MDMColumnName"])) && !String.IsNullOrEmpty(Convert.ToString(dsColumnMapping.Tables[0].Rows[i]["CTYPE"])))
                        MDMColumnName = MDMColumnName + ",";
                }
                if (!String.IsNullOrEmpty(MDMColumnName))
                {
                    // Looks up the MDM customer by the query-string id; the mapped list follows
                    // the ID column in the select.
                    strSQL = string.Format("select ID,{0} from dbo.MDMCustomer where ID='{1}'", MDMColumnName, SqlLiteral(Request.QueryString["MDMID"]));
                    ds = cmGen.ExecuteSQL(strConn, strSQL);
                }

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtdetails = new DataTable();
                    dtdetails = ds.Tables[0];

                    if (dtdetails.Columns.Contains("FIRMNAME") && !string.IsNullOrEmpty(Convert.ToString(dtdetails.Rows[0]["FIRMNAME"])))
                    {
                        txtName.Text = Convert.ToString(dtdetails.Rows[0]["FIRMNAME"]);
                    }
                    if (dtdetails.Columns.Contains("Address") && !string.IsNullOrEmpty(Convert.ToString(dtdetails.Rows[0]["Address"])))
                    {
                        txtAddress.Text = Convert.ToString(dtdetails.Rows[0]["Address"]);
                    }
                    if (dtdetails.Columns.Contains("PIN") && !string.IsNullOrEmpty(Convert.ToString(dtdetails.Rows[0]["PIN"])))
                    {
                        txtPin.Text = Convert.ToString(dtdetails.Rows[0]["PIN"]);
                    }
                    if (dtdetails.Columns.Contains("ContactPerson") && !string.IsNullOrEmpty(Convert.ToString(dtdetails.Rows[0]["ContactPerson"])))
                    {
                        txtContactPerson.Text = Convert.ToString(dtdetails.Rows[0]["ContactPerson"]);
                    }
                    if (dtdetails.Columns.Contains("CustomerClass2") && !string.IsNullOrEmpty(Convert.ToString(dtdetails.Rows[0]["CustomerClass2"])))
                    {
                        // Picks the list item whose display text equals the MDM value. FindByText
                        // returns null when no item matches, and the exception that follows is
                        // caught below and ends the auto-fill.
                        ddlCustClass2.Items.FindByText(Convert.ToString(dtdetails.Rows[0]["CustomerClass2"])).Selected = true;
                    }
                    if (dtdetails.Columns.Contains("Fax") && !string.IsNullOrEmpty(Convert.ToString(dtdetails.Rows[0]["Fax"])))
                    {
                        txtFax.Text = Convert.ToString(dtdetails.Rows[0]["Fax"]);
                    }
                    if (dtdetails.Columns.Contains("TelePhone") && !string.IsNullOrEmpty(Convert.ToString(dtdetails.Rows[0]["TelePhone"])))
                    {
                        txtPhone.Text = Convert.ToString(dtdetails.Rows[0]["TelePhone"]);
                    }
                    if (dtdetails.Columns.Contains("EmailId") && !string.IsNullOrEmpty(Convert.ToString(dtdetails.Rows[0]["EmailId"])))
                    {
                        txtEmail.Text = Convert.ToString(dtdetails.Rows[0]["EmailId"]);
                    }
                    // Only the exact text "Inactive" clears the Active box; any other value,
                    // including an empty one, ticks it, as long as the column exists.
                    if (dtdetails.Columns.Contains("IsActive"))
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(dtdetails.Rows[0]["IsActive"])) && (Convert.ToString(dtdetails.Rows[0]["IsActive"]).Equals("Inactive")))
                        {
                            chkActive.Checked = false;
                        }
                        else
                        {
                            chkActive.Checked = true;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AutoFillForm ASPX.CS Class, Page_load Event", ex.ToString());
        }
    }

    /// <summary>
    /// Depth-first walk: it adds the node's own value first and then visits each child in document
    /// order. Elements have a null Value and are only descended into, so the list ends up holding
    /// the text content. For example, &lt;r&gt;&lt;p&gt;Customer - Add&lt;/p&gt;&lt;/r&gt; adds
    /// "Customer - Add". intLevel is passed down but does not change the result.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        XmlNode objXmlNod;

        switch (xnod.Value)
        {
            case null:
                break;
            default:
                string strXmlVal1 = xnod.Value;
                this.lbNodes.Items.Add(strXmlVal1);
                break;
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                objXmlNod = xnod.FirstChild;
                while (objXmlNod != null)
                {
                    AddWithChildren(objXmlNod, intLevel + 1);
                    objXmlNod = objXmlNod.NextSibling;
                }
            }
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent must run before base.OnInit so that Page_Load and the control handlers
    /// are attached before their events fire.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN : This call is required by the ASP.NET Web Form Designer.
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
        this.ddlBranch.SelectedIndexChanged += new System.EventHandler(this.ddlBranch_SelectedIndexChanged);
        this.ddlCustClass.SelectedIndexChanged += new System.EventHandler(this.ddlCustClass_SelectedIndexChanged);
        this.ddlCustGrp.SelectedIndexChanged += new System.EventHandler(this.ddlCustGrp_SelectedIndexChanged);
        this.ddlLicType.SelectedIndexChanged += new System.EventHandler(this.ddlLicType_SelectedIndexChanged);
        this.ddlOctroiZone.SelectedIndexChanged += new System.EventHandler(this.ddlOctroiZone_SelectedIndexChanged);
        this.ddlSegment.SelectedIndexChanged += new System.EventHandler(this.ddlSegment_SelectedIndexChanged);
        this.ddlSubSegment.SelectedIndexChanged += new System.EventHandler(this.ddlSubSegment_SelectedIndexChanged);
        this.btnFormName.Click += new System.EventHandler(this.btnFormName_Click);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion



    /// <summary>
    /// This function fills the dropdown lists
    /// </summary>
    private void fillCombo()
    {
        // Fills every lookup list. Most lists join the names already used on PCustomer rows with
        // the SUBGROUPMASTER entries of that group not yet used, ordered by name, and add a
        // "Select ..." placeholder at index 0 that the matching validator treats as no choice.
        Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, FillCombo Function";
        Session["ErrorPosition"] = "Before FillDropDown For Octroi Zone";
        try
        {
            // Opens con for this method only; the finally block closes it whether or not a query
            // fails.
            con.Open();
            OdbcCommand cmd = new OdbcCommand("select AreaId from UserMaster where id=?", con);
            cmd.Parameters.AddWithValue("@Id", strLoginId ?? string.Empty);

            string Node = (string)cmd.ExecuteScalar();

            // The first half lists zones already on PCustomer rows, the second adds unused
            // OCTROIZONE entries; UNION also drops duplicate name and id pairs.
            this.ddlOctroiZone.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"],
                "select distinct OctroiZone as Name,OctroiZoneId as id from pcustomer union SELECT NAME,ID FROM SUBGROUPMASTER where id not in " +
               "(select distinct OctroiZoneId from pcustomer where OctroiZoneId is not null) and groupid='OCTROIZONE' ORDER BY NAME");
            this.ddlOctroiZone.DataTextField = "Name";
            this.ddlOctroiZone.DataValueField = "id";
            this.ddlOctroiZone.DataBind();
            // The placeholder is "Select " plus the label without its last two characters; a label
            // "Zone :" gives "Select Zone". Each label must be at least two characters long.
            this.ddlOctroiZone.Items.Insert(0, "Select " + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2));
            // InitialValue equals the placeholder text, so the required validator fails while the
            // placeholder is still selected and shows the same text as its message.
            this.rfvOctroiZone.InitialValue = "Select " + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2);
            this.rfvOctroiZone.ErrorMessage = "Select " + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2);

            Session["ErrorPosition"] = "Before FillDropDown For Branch";


            // Branches are limited to PCustomer rows in areas whose AreaParentId contains one of
            // the login's mapped area ids (a LIKE '%id%' match), plus unused BRANCH entries.
            this.ddlBranch.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct Branch as Name,BranchId as id from pcustomer " +
                "where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "') as a " +
                "where AreaParentId like ('%' + a.UserAreaId +'%')) union " +
                "SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct branchid from pcustomer  " +
                "where branchid is not null) and groupid='branch' ORDER BY NAME");
            this.ddlBranch.DataTextField = "Name";
            this.ddlBranch.DataValueField = "id";
            this.ddlBranch.DataBind();
            this.ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
            rfvBranch.InitialValue = "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2);
            rfvBranch.ErrorMessage = "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2);

            Session["ErrorPosition"] = "Before FillDropDown For Class";

            ddlCustClass.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerClass as Name,CustomerClassId as id from pcustomer union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct CustomerClassId from pcustomer  where CustomerClassId is not null) and groupid='CUSTOMERCLASS' ORDER BY NAME");
            ddlCustClass.DataTextField = "Name";
            ddlCustClass.DataValueField = "id";
            ddlCustClass.DataBind();
            ddlCustClass.Items.Insert(0, "Select " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2));
            rfvCustClass.InitialValue = "Select " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2);
            rfvCustClass.ErrorMessage = "Select " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2);

            Session["ErrorPosition"] = "Before FillDropDown For CustomerClass2";
            this.ddlCustClass2.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerClass2 as Name,CustomerClass2Id as id from pcustomer union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct CustomerClass2Id from pcustomer where CustomerClass2Id is not null) and groupid='CUSTOMERCLASS2' ORDER BY NAME");
            this.ddlCustClass2.DataTextField = "Name";
            this.ddlCustClass2.DataValueField = "id";
            this.ddlCustClass2.DataBind();
            this.ddlCustClass2.Items.Insert(0, "Select " + lblCustClass2.Text.Substring(0, lblCustClass2.Text.Length - 2));
            this.rfvCustClass2.InitialValue = "Select " + lblCustClass2.Text.Substring(0, lblCustClass2.Text.Length - 2);
            this.rfvCustClass2.ErrorMessage = "Select " + lblCustClass2.Text.Substring(0, lblCustClass2.Text.Length - 2);

            Session["ErrorPosition"] = "Before FillDropDown For Group";
            // Unlike the other lists, the second half joins the used group ids with <>, so an
            // entry is kept when it differs from at least one used id; UNION then drops exact
            // duplicates of the first half.
            ddlCustGrp.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerGroup as Name,customergroupid as id from pcustomer union SELECT NAME,ID FROM SUBGROUPMASTER, (select distinct customergroupid from pcustomer  where customergroupid is not null) as CustGroupID where SUBGROUPMASTER.Id <> CustGroupID.CUSTOMERGROUPID  and groupid='CUSTOMERGROUP' ORDER BY NAME");
            ddlCustGrp.DataTextField = "Name";
            ddlCustGrp.DataValueField = "id";
            ddlCustGrp.DataBind();
            ddlCustGrp.Items.Insert(0, "Select " + lblCustGrp.Text.Substring(0, lblCustGrp.Text.Length - 2));
            rfvCustGroup.InitialValue = "Select " + lblCustGrp.Text.Substring(0, lblCustGrp.Text.Length - 2);
            rfvCustGroup.ErrorMessage = "Select " + lblCustGrp.Text.Substring(0, lblCustGrp.Text.Length - 2);

            Session["ErrorPosition"] = "Before FillDropDown For Lic Type";
            // Same pattern for licence types; its placeholder and validator text come from
            // lblLicType.
            ddlLicType.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct licencetype as Name,licencetypeid as id from pcustomer union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct licencetypeid from pcustomer   where licencetypeid is not null) and groupid='LICENCETYPE' ORDER BY NAME");
            ddlLicType.DataTextField = "Name";
            ddlLicType.DataValueField = "id";
            ddlLicType.DataBind();
            ddlLicType.Items.Insert(0, "Select " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2));

            Session["ErrorPosition"] = "After FillDropDown For Lic Type";
            rfvLicType.InitialValue = "Select " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2);
            rfvLicType.ErrorMessage = "Select " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2);

            Session["ErrorPosition"] = "Before FillDropDown For Segment";
            // Both halves exclude a null segment id here, so a PCustomer row with no segment adds
            // no blank entry.
            ddlSegment.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerSegment as Name,CustomerSegmentId as id from pcustomer where CUSTOMERSEGMENTID is not null union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct CustomerSegmentId from pcustomer where CUSTOMERSEGMENTID is not null) and groupid='CUSTOMERSEGMENT'  ORDER BY NAME");
            ddlSegment.DataTextField = "Name";
            ddlSegment.DataValueField = "id";
            ddlSegment.DataBind();
            ddlSegment.Items.Insert(0, "Select " + lblSegment.Text.Substring(0, lblSegment.Text.Length - 2));
            rfvSegment.InitialValue = "Select " + lblSegment.Text.Substring(0, lblSegment.Text.Length - 2);
            rfvSegment.ErrorMessage = "Select " + lblSegment.Text.Substring(0, lblSegment.Text.Length - 2);


            Session["ErrorPosition"] = "Before FillDropDown For SubSegment";
            ddlSubSegment.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerSubSegment as Name,CustomerSubSegmentId as id from pcustomer where CustomerSubSegmentId is not null union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct CustomerSubSegmentId from pcustomer where CustomerSubSegmentId is not null) and groupid='CUSTOMERSUBSEGMENT' ORDER BY NAME");
            ddlSubSegment.DataTextField = "Name";
            ddlSubSegment.DataValueField = "id";
            ddlSubSegment.DataBind();
            ddlSubSegment.Items.Insert(0, "Select " + lblSubSegment.Text.Substring(0, lblSubSegment.Text.Length - 2));
            rfvSubSegment.InitialValue = "Select " + lblSubSegment.Text.Substring(0, lblSubSegment.Text.Length - 2);
            rfvSubSegment.ErrorMessage = "Select " + lblSubSegment.Text.Substring(0, lblSubSegment.Text.Length - 2);

            Session["ErrorPosition"] = "Before FillDropDown For Default Distributor";
            // Distributors are limited to the login's mapped areas the same way as branches, and
            // inactive ones get " (CLOSED)". A blank first item stands for no default distributor,
            // and no validator requires one.
            this.cmbDistributor.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as NAME,DISTRIBUTORID AS ID FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY DISTRIBUTOR");
            this.cmbDistributor.DataTextField = "Name";
            this.cmbDistributor.DataValueField = "id";
            this.cmbDistributor.DataBind();
            this.cmbDistributor.Items.Insert(0, " ");
            Session["ErrorPosition"] = "After FillDropDown For Default Distributor";

            Session["ErrorPosition"] = "Before FillDropDown For Firm List";
            // Index 0 is a blank item; btnUpdate_Click treats index 0 as no group firm.
            this.ddlFirmList.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct Name,id from GroupFirmMaster ORDER BY NAME");
            this.ddlFirmList.DataTextField = "Name";
            this.ddlFirmList.DataValueField = "id";
            this.ddlFirmList.DataBind();
            this.ddlFirmList.Items.Insert(0, " ");
            Session["ErrorPosition"] = "After FillDropDown For Firm List";


            Session["ErrorPosition"] = "Before FillDropDown For Route";
            // The route list has no placeholder, so when routes exist its first route is selected
            // by default and SelectedValue is not empty.
            ddlRoute.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Name,ID FROM RouteMaster");
            ddlRoute.DataTextField = "Name";
            ddlRoute.DataValueField = "id";
            ddlRoute.DataBind();           
            Session["ErrorPosition"] = "After FillDropDown For Route";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS Class, FillCombo Function", ex.ToString());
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
    ///  This is Saving Data function to save or edit.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param> 
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        // strId stays "0" in add mode and is used only in the audit text; ExistFlag '1' marks edit
        // mode.
        string strId = "0";
        char ExistFlag = '0';
        string strSQL = "";
        this.lblErrorMsg.Text = "";
        bool Someflag = true;

        try
        {
            if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
            {
                ExistFlag = '1';
                strId = Request.QueryString["Id"];
            }

            // In add mode any type-4 user with the same ERP code counts as a clash; in edit mode
            // the customer's own user row is left out. For example, editing customer C with code
            // E1 clashes only if another customer's user also has E1.
            if (ExistFlag == '0')
            {
                strSQL = "SELECT ID FROM USERMASTER WHERE ERPCODE='" + SqlLiteral(txtERPCode.Text.Trim()) + "' and type = '4'";
            }
            else
            {
                strSQL = "SELECT ID FROM USERMASTER WHERE ERPCODE='" + SqlLiteral(txtERPCode.Text.Trim()) + "' and type = '4' and id <> (select userid from CUSTOMERMASTER where id='" + SqlLiteral(strId) + "')";
            }
            bool erpExists = cmGen.ReturnScaler(strConn, strSQL) != "";
            // An empty ERP code never blocks saving, even when other users also have an empty
            // code.
            if (erpExists == true && txtERPCode.Text.Trim() != "")
            {
                lblErrorMsg.Text = "ERPCode Already Exist";
            }
            else
            {
                lblErrorMsg.Text = "";

                //Sets isActive Flag

                if (this.chkActive.Checked == true)
                {
                    IsActive = true;
                }
                else
                {
                    IsActive = false;
                }

                if (this.chkConSale.Checked == true)
                {
                    IsConSale = true;
                }
                else
                {
                    IsConSale = false;
                }

                string strGFirm;

                if (ddlFirmList.SelectedIndex == 0)
                {
                    strGFirm = txtName.Text;
                }
                else
                {
                    strGFirm = ddlFirmList.SelectedItem.ToString();
                }

                // Session must hold a bool under flagIsDiffImport; if it is missing, unboxing null
                // throws, and the catch below shows the error message without saving.
                bool flagIsDiffImport = (bool)Session["flagIsDiffImport"];

                if (ExistFlag == '0')
                {
                    // One audit-log row marks the start of the operation, and a matching one
                    // written after UpdateMaster marks its end.
                    WriteToSelsalixAuditLog("Logging in for Customer Add");
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging in for Customer Update");
                }

                // UpdateMaster returns false only when it caught an exception; other failures set
                // lblErrorMsg but still return true.
                Someflag = UpdateMaster();
                // Joins the stored before snapshot with the values after the save into one audit
                // text.
                valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER CustomerDetails CustomerId=" + strId + ",Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text.Trim() + ",Phone=" + txtPhone.Text.Trim() + ",Fax=" + txtFax.Text.Trim() + ",Email=" + txtEmail.Text.Trim() + ",Contact Person=" + txtContactPerson.Text.Trim() + ",Licence Type=" + txtLicNo.Text.Trim()  + ",ERPCode=" + txtERPCode.Text;
                if (Someflag == true)
                {
                    // The time is passed as text in month/day/year 12-hour form.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (ExistFlag == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Customer Add");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Customer Update");
                    }

                }
                else
                {
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of Customer master", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (ExistFlag == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Customer Add with Exception.");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Customer Update with Exception.");
                    }
                }
                // After any attempt that passed the ERP check, Update is switched off for this
                // response.
                this.btnUpdate.Enabled = false;
            }

            // The before snapshot belongs to a single edit, so it is dropped whatever the outcome.
            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails.aspx.cs:In btnUpdate_Click Function", ex.ToString());
            lblErrorMsg.Text = "Error while creating Party.";
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // Success is judged only by an empty lblErrorMsg. The opener is told to refresh by
            // clicking its btnSelectedRecord. An edit popup then closes, while an add popup stays
            // open so alert details can be filled.
            if (lblErrorMsg.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
                {
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
                else
                {
                    lblErrorMsg.Text = "Saved Successfully, Fill Alert Details";
                    lblErrorMsg.ForeColor = Color.Green;
                    this.btnAlertDetails.Enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// This will close the Pop Up Window
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        // The written script runs when the response loads in the popup and closes its window.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// This will delete the record from database
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnDelete_Click(object sender, EventArgs e)
    {
        // Deletes the customer from every table in one ODBC transaction, after a database function
        // on the SqlClient connection, outside that transaction, confirms the customer is not used
        // elsewhere.
        OdbcConnection cnnAutoDelMOT = null;
        OdbcCommand cmdAutoDelMOT = null;
        OdbcTransaction objTransAutoDelMOT = null;
        try
        {
            Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            cnnAutoDelMOT = new OdbcConnection();
            cnnAutoDelMOT.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            cnnAutoDelMOT.Open();
            Session["ErrorPosition"] = "After OdbcConnection";

            cmdAutoDelMOT = new OdbcCommand();
            objTransAutoDelMOT = cnnAutoDelMOT.BeginTransaction();

            Session["ErrorPosition"] = "After BeginTransaction";


            cmdAutoDelMOT.Connection = cnnAutoDelMOT;
            cmdAutoDelMOT.Transaction = objTransAutoDelMOT;

            string strSqlDel = "";
            SqlConnection sqlConnnCheck = new SqlConnection(strSqlConn);
            sqlConnnCheck.Open();
            SqlCommand sqlcmdCheck = new SqlCommand("select dbo.DELETECUSTOMERRECORD(@Id)", sqlConnnCheck);
            sqlcmdCheck.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? string.Empty);
            SqlDataReader sqldrCheck = sqlcmdCheck.ExecuteReader();
            // Defaults to 1, so when the function returns no row, the customer is treated as used
            // elsewhere and nothing is deleted. The last row read wins.
            int value = 1;
            while (sqldrCheck.Read())
            {
                value = int.Parse(sqldrCheck[0].ToString());
            }
            if (sqlConnnCheck.State == ConnectionState.Open)
            {
                sqlConnnCheck.Close();
            }
            // 1 means other tables still refer to the customer; any other value, such as 0, lets
            // the delete go ahead.
            if (value == 1)
            {
                lblErrorMsg.Text = "Customer Already Exist in Other Tables.";
            }
            else
            {
                WriteToSelsalixAuditLog("Logging in for Customer Delete");
                // One positional parameter is shared by every statement below. Its value is
                // switched to UId for the user tables and back to Id afterwards, so the order of
                // statements matters.
                cmdAutoDelMOT.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? string.Empty);
                strSqlDel = "DELETE FROM PCUSTOMER WHERE CUSTOMERID= ?";
                cmdAutoDelMOT.CommandText = strSqlDel;
                cmdAutoDelMOT.ExecuteNonQuery();


                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On CustomerDetails";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                strSqlDel = "DELETE FROM CustomerDetails WHERE CustomerId=?";
                valuesAfterOperation = "After Deleted Record From CustomerDetails with CustomerId " + Request.QueryString["Id"];
                cmdAutoDelMOT.CommandText = strSqlDel;
                cmdAutoDelMOT.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On CustomerMaster";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                strSqlDel = "DELETE FROM CustomerMaster WHERE Id=?";
                valuesAfterOperation = "After Deleted Record From CustomerMaster with Id " + Request.QueryString["Id"];
                cmdAutoDelMOT.CommandText = strSqlDel;
                cmdAutoDelMOT.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On UserMaster";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // UserMaster and UserAlertDetails are keyed by the user id passed as UId, not by
                // the customer id.
                cmdAutoDelMOT.Parameters[0].Value = Request.QueryString["UId"] ?? string.Empty;
                strSqlDel = "DELETE FROM UserMaster WHERE Id=?";
                valuesAfterOperation = "After Deleted Record From UserMaster with Id " + Request.QueryString["UId"];
                cmdAutoDelMOT.CommandText = strSqlDel;
                cmdAutoDelMOT.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On UserMaster";

                strSqlDel = "DELETE FROM UserAlertDetails WHERE UserId=?";
                valuesAfterOperation = "After Deleted Record From UserAlertDetails with UserId " + Request.QueryString["UId"];
                cmdAutoDelMOT.CommandText = strSqlDel;
                cmdAutoDelMOT.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On UserAlertDetails";
                // Restores the customer id for the link, log, salesman and MDM statements that
                // follow.
                cmdAutoDelMOT.Parameters[0].Value = Request.QueryString["Id"] ?? string.Empty;

                /***Customer ID in Link and Log ***/
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // Link rows that pointed at this customer are pointed at their distributor's
                // unknown-customer id and flagged islinkUpdated, instead of being deleted.
                strSqlDel = "Update customerlink  set TargetId = unkCustomerId,islinkUpdated='true' from Pdistributor,customerlink WHERE Pdistributor.DistributorId = customerlink.DistributorId and TargetId=?";
                valuesAfterOperation = "After Updated Record From customerlink with Id " + Request.QueryString["Id"];
                cmdAutoDelMOT.CommandText = strSqlDel;
                cmdAutoDelMOT.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Unknown customerid On customerlink";

                
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // Same repointing for the customer log rows.
                strSqlDel = "Update customerlog set TargetId = unkCustomerId,islinkUpdated='true' from Pdistributor,customerlog WHERE Pdistributor.DistributorId = customerlog.DistributorId and TargetId=?";
                valuesAfterOperation = "After Updated Record From customerlog with Id " + Request.QueryString["Id"];
                cmdAutoDelMOT.CommandText = strSqlDel;
                cmdAutoDelMOT.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Unknown customerid On customerlog";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                strSqlDel = "delete customerdivisionsalesman where customerid=?";
                valuesAfterOperation = "After Deleted Record From customerdivisionsalesman with Id " + Request.QueryString["Id"];
                cmdAutoDelMOT.CommandText = strSqlDel;
                cmdAutoDelMOT.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On customerdivisionsalesman";

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                strSqlDel = "delete ZYLEMCUSTOMERMDMINTEGRATION where customerid=?";
                valuesAfterOperation = "After Deleted Record From customerdivisionsalesman with Id " + Request.QueryString["Id"];
                cmdAutoDelMOT.CommandText = strSqlDel;
                cmdAutoDelMOT.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On ZYLEMCUSTOMERMDMINTEGRATION";

                // Only after the commit is the delete logged, using the load-time baseline from
                // ViewState.
                objTransAutoDelMOT.Commit();
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                LogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
                WriteToSelsalixAuditLog("Logging out for Customer Delete");
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors roll back and are reported; an error from the SqlClient check is
            // not handled here.
            exp.WriteToLog("CustomerDetails ASPX.CS Class, btnDelete_Click Event", ex.ToString());
            if (objTransAutoDelMOT != null) { objTransAutoDelMOT.Rollback(); }
            WriteToSelsalixAuditLog("Logging out for Customer Delete with Exception");
            Response.Write("Can't Delete Record !" + HttpUtility.HtmlEncode(ex.Message.ToString()));
        }
        finally
        {
            if (cnnAutoDelMOT.State == ConnectionState.Open)
            {
                cnnAutoDelMOT.Close();
            }
            Session.Remove("valuesBeforeOperation");
        }
        // After a successful delete the opener list is refreshed and the popup closes; when the
        // pre-check blocked the delete, the message stays visible instead.
        if (lblErrorMsg.Text == "")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();" +
                "self.window.close();} </script>");
        }
    }

    /// <summary>
    /// Restores each list's selected index from the values the change handlers saved in Session. A
    /// missing value converts to 0, which selects the placeholder.
    /// </summary>
    private void btnFormName_Click(object sender, System.EventArgs e)
    {
        ddlBranch.SelectedIndex = Convert.ToInt32(Session["Branch"]);
        ddlCustClass.SelectedIndex = Convert.ToInt32(Session["CustClass"]);
        ddlLicType.SelectedIndex = Convert.ToInt32(Session["LicenseType"]);
        ddlOctroiZone.SelectedIndex = Convert.ToInt32(Session["OctroiZone"]);
        ddlSegment.SelectedIndex = Convert.ToInt32(Session["Segment"]);
        ddlSubSegment.SelectedIndex = Convert.ToInt32(Session["SubSegment"]);
        ddlCustGrp.SelectedIndex = Convert.ToInt32(Session["CustGroup"]);
    }


    /// <summary>
    /// Saves the new index in Session so that btnFormName_Click can put the selection back after
    /// the page is rebuilt.
    /// </summary>
    private void ddlBranch_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["Branch"] = ddlBranch.SelectedIndex;
    }
    private void ddlCustClass_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["CustClass"] = ddlCustClass.SelectedIndex;
    }
    private void ddlLicType_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["LicenseType"] = ddlLicType.SelectedIndex;
    }
    private void ddlOctroiZone_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["OctroiZone"] = ddlOctroiZone.SelectedIndex;
    }
    private void ddlCustGrp_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["CustGroup"] = ddlCustGrp.SelectedIndex;
    }

    protected void ddlSegment_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["Segment"] = ddlSegment.SelectedIndex;
    }
    protected void ddlSubSegment_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["SubSegment"] = ddlSubSegment.SelectedIndex;
    }

    #endregion

    #region Helper Function

    /// <summary>
    /// Doubles single quotes so the text can sit inside a quoted SQL literal: O'Brien becomes
    /// O''Brien. Null becomes an empty string. It does nothing for values placed outside quotes.
    /// </summary>
    private static string SqlLiteral(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Writes a marker row to the month's audit table and creates the table first if it is missing.
    /// Errors are only logged, so audit failures never stop the save or delete.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSQL = string.Empty;
        try
        {            
            // The database builds the table suffix as the four-digit year followed by a two-digit
            // month: month 3 gives "03" and month 11 gives "11".
            string CurrentDate = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string TableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_"+CurrentDate+"'");
            // A count of "0" means this month's table does not exist yet, so the stored procedure
            // that creates month tables runs first.
            if (TableExists == "0")
            {
                strSQL = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
            }
            // MasterId is the Id query value, so it is empty in add mode; operation type and
            // before/after values are left blank for these marker rows.
            strSQL = "insert into SelsalixAuditLog_"+CurrentDate+"(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlLiteral((string)Session["UserId"]) + "','" + SqlLiteral(Request.QueryString["Id"]) + "',getdate(),'" + SqlLiteral(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlLiteral(ChangeDescription) + "','','','','" + SqlLiteral((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Same as the marker overload but with an explicit master id, operation type and before/after
    /// text; LogEntry uses it for the change record.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strSQL = string.Empty;
        try
        {

            string CurrentDate = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string TableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + CurrentDate + "'");
            if (TableExists == "0")
            {
                strSQL = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
            }

            strSQL = "insert into SelsalixAuditLog_" + CurrentDate + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlLiteral((string)Session["UserId"]) + "','" + SqlLiteral(MasterId) + "',getdate(),'" + SqlLiteral(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlLiteral(ChangeDescription) + "','" + SqlLiteral(OperationType) + "','" + SqlLiteral(OldValue) + "','" + SqlLiteral(NewValue) + "','" + SqlLiteral((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Saves the form. It first copies control values into dtMasterInfo's NewValue, then decides
    /// the user and customer ids. It builds one DataTable per target table, shaped by
    /// INFORMATION_SCHEMA, and a PCustomer row on the side. All tables are written in one
    /// transaction, after which LogEntry runs and PCustomer is inserted or updated separately. It
    /// returns false only when an exception was caught.
    /// </summary>
    private bool UpdateMaster()
    {
        string strPartyTargetId = string.Empty;
        bool UpdateMasterFlag = true;
        string Custok = string.Empty;
        string strPrimaryTable = string.Empty;
        string strSQL = string.Empty;
        DataSet dsPrimaryColumnDetails = new DataSet();
        DataTable dtPrimaryData = new DataTable();
        string columnName = string.Empty;
        string strColumnNames = string.Empty;
        string strColumnValues = string.Empty;
        string strColumnValuesWithColumnNames = string.Empty;
        string strPCustomerValues = string.Empty;
        string strAreaId = string.Empty;
        int intUsermaster = 0;
        int intAreamaster = 0;
        string strOldValues = string.Empty;
        string strCustomerMasterID = string.Empty;
        string strAuditColValue = string.Empty;
        string strEmasterVal = string.Empty;
        string strModuleParameter = string.Empty;
        string str = string.Empty;
        string strTitle = string.Empty;
        string strGroupFirst = string.Empty;
        string strValue = string.Empty;

        // status is the number of PCustomer rows for this customer. "0" means none exist yet,
        // which makes unchanged values be written too and turns the PCustomer update into an
        // insert.
        strSQL = "Select count(*) from PCustomer where CustomerId='" + SqlLiteral(Request.QueryString["Id"] ?? "") + "'";
        string status = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);

        OdbcConnection dataObj = new OdbcConnection();
        OdbcCommand MyCommand = new OdbcCommand();
        OdbcTransaction myTrans = null;



        dataObj.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        
        
        try
        {
            // Without the ViewState baseline nothing is written; an error message is set and the
            // method still returns true.
            if (this.ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                {
                    Custok = dtMasterInfo.Rows[i]["ControlName"].ToString();
                    // Rows with no control id (salesman and MDM rows) find nothing and keep an
                    // empty NewValue.
                    Control cnt = this.FindControl(Custok);
                    if (cnt != null)
                    {
                        if (cnt is TextBox)
                        {
                            TextBox txt = (TextBox)cnt;

                            dtMasterInfo.Rows[i]["NewValue"] = txt.Text;
                        }
                        else if (cnt is CheckBox)
                        {
                            CheckBox chk = (CheckBox)cnt;
                            if (chk.Checked == true)
                            {
                                // A ticked box stores '1' and a cleared one '0', which compare as
                                // text with the "1"/"0" baselines from Page_Load.
                                dtMasterInfo.Rows[i]["NewValue"] = '1';
                            }
                            else
                            {
                                dtMasterInfo.Rows[i]["NewValue"] = '0';
                            }
                        }
                        else if (cnt is DropDownList)
                        {
                            DropDownList ddl = (DropDownList)cnt;
                            dtMasterInfo.Rows[i]["NewValue"] = ddl.SelectedValue;
                        }
                    }
                }
                // Query-string keys ignore case, so "Id" and "id" read the same value here.
                if (Request.QueryString["Id"] != "" && Request.QueryString["id"] != null)
                {
                    // Edit mode keeps the existing ids; the customer's user id is read from
                    // CUSTOMERMASTER into strOldValues.
                    strCustomerMasterID = Request.QueryString["Id"].ToString();
                    strSQL = "select UserId from customermaster where id='" + SqlLiteral(strCustomerMasterID) + "'";
                    strOldValues = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                }
                else
                {
                    strSQL = "select MAX(ID) from USERMASTER";
                    intUsermaster = cmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSQL,false);
                    // For a new record the number from GetIntID for the MAX(ID) query is padded to
                    // fifteen digits, e.g. 42 becomes "000000000000042"; the customer id below is
                    // built the same way.
                    strOldValues = intUsermaster.ToString().Trim().PadLeft(15, '0');

                    strSQL = "select MAX(ID) from CUSTOMERMASTER";
                    intAreamaster = cmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSQL, false);
                    strCustomerMasterID = intAreamaster.ToString().Trim().PadLeft(15, '0');
                }

                //Checks The Columns in PCustomer Table
                strSQL = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'PCustomer'";
                // PCustomerDR gets one slot per PCustomer column. DataColumnCollection.Contains
                // ignores case, so later checks such as "FIRMNAME" match a FirmName column.
                DataSet pPartyCustDS = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSQL);
                DataTable PCustomerDT = new DataTable();
                PCustomerDT.TableName = "PCustomer";
                for (int j = 0; j < pPartyCustDS.Tables[0].Rows.Count; j++)
                {
                    PCustomerDT.Columns.Add(pPartyCustDS.Tables[0].Rows[j]["COLUMN_NAME"].ToString());
                }
                
                DataRow PCustomerDR = PCustomerDT.NewRow();
                bool Updateflag = false;

                DataView dtMasterView = dtMasterInfo.DefaultView;
                bool uniqueValues = true;
                string[] selectmasters = new string[1] { "TableName" };
                // One entry per distinct TableName; each table is then built from all of its
                // dtMasterInfo rows.
                DataTable distinctMasters = dtMasterView.ToTable(uniqueValues, selectmasters);

                for (int i = 0; i < distinctMasters.Rows.Count; i++)
                {
                    //TableName is Master Name which is common for all single rows
                    strPrimaryTable = distinctMasters.Rows[i][0].ToString().ToUpper();
                    // The filter works on upper-cased names because DataTable comparisons ignore
                    // case by default.
                    DataRow[] dr = dtMasterInfo.Select("TableName = '" + strPrimaryTable + "'");
                    // The working table copies the real table's columns, so any column not filled
                    // below stays blank and is left out when the SQL is built.
                    strSQL = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strPrimaryTable + "'";
                    DataSet dsColumnDetails = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSQL);
                    dtPrimaryData = new DataTable();
                    dtPrimaryData.TableName = strPrimaryTable;
                    for (int k = 0; k < dsColumnDetails.Tables[0].Rows.Count; k++)
                    {
                        dtPrimaryData.Columns.Add(dsColumnDetails.Tables[0].Rows[k]["COLUMN_NAME"].ToString());
                    }


                    if (dr.Length >= 1)
                    {
                        // Details tables get one row per group. A group is written when its value
                        // changed, or when no PCustomer row exists yet. For example, a branch
                        // changed from B1 to B2 gives a row with SubGroupId B2, GroupId BRANCH and
                        // the customer id.
                        if (strPrimaryTable.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow drPrimary in dr)
                            {
                                columnName = drPrimary["ColumnName"].ToString();
                                if (drPrimary["OldValue"].ToString().Trim() == drPrimary["NewValue"].ToString().Trim())
                                {
                                    if (int.Parse(status) == 0)
                                    {
                                        Updateflag = true;
                                    }
                                    else
                                    {
                                        Updateflag = false;
                                    }
                                }
                                else
                                {
                                    Updateflag = true;
                                }

                                if (Updateflag == true)
                                {
                                    DataRow drprimarynew = dtPrimaryData.NewRow();
                                    drprimarynew[columnName] = drPrimary["NewValue"].ToString();
                                    drprimarynew["GroupId"] = drPrimary["GroupId"].ToString();
                                    drprimarynew["CustomerId"] = strCustomerMasterID;
                                    dtPrimaryData.Rows.Add(drprimarynew);
                                    str = drPrimary["GroupId"].ToString();
                                    // The PCustomer id column is named from the group code plus
                                    // "Id", e.g. BRANCH gives BranchId; the name, alias and
                                    // sequence columns follow the same naming.
                                    if (PCustomerDR.Table.Columns.Contains(str + "Id"))
                                    {
                                        PCustomerDR[str + "Id"] = drPrimary["NewValue"].ToString();

                                        if (drPrimary["NewValue"].ToString() != "")
                                        {
                                            strSQL = "Select Name,Alias from subgroupmaster where id='" + SqlLiteral(drPrimary["NewValue"].ToString()) + "'";
                                            DataSet ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSQL);

                                            // The selected id must exist in subgroupmaster; if it
                                            // does not, Rows[0] throws, and the whole save rolls
                                            // back through the catch.
                                            if (PCustomerDR.Table.Columns.Contains(str))
                                            { PCustomerDR[str] = ds.Tables[0].Rows[0]["Name"].ToString(); }

                                            if (PCustomerDR.Table.Columns.Contains(str + "Alias"))
                                            { PCustomerDR[str + "Alias"] = ds.Tables[0].Rows[0]["Alias"].ToString(); }


                                            if (PCustomerDR.Table.Columns.Contains(str.ToUpper() + "ALIASSEQUENCE"))
                                            {
                                                // Builds "{" + two-digit display order + "}" +
                                                // alias: display order 3 with alias N gives "{03}N",
                                                // and order 12 gives "{12}N".
                                                strSQL = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + SqlLiteral(drPrimary["NewValue"].ToString()) + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = '" + SqlLiteral(str) + "'";
                                                strValue = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                                PCustomerDR[str.ToUpper() + "ALIASSEQUENCE"] = strValue;
                                            }

                                            if (PCustomerDR.Table.Columns.Contains(str.ToUpper() + "SEQUENCE"))
                                            {
                                                strSQL = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + SqlLiteral(drPrimary["NewValue"].ToString()) + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = '" + SqlLiteral(str) + "'";
                                                strValue = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                                PCustomerDR[str.ToUpper() + "SEQUENCE"] = strValue;
                                            }

                                            // ONOFF is OFF when the licence type id appears
                                            // anywhere in the OFFLICENCE setting text and ON
                                            // otherwise; with "L2,L5" stored, id L2 gives OFF.
                                            if ((str.ToUpper() == "LICENCETYPE") && (PCustomerDR.Table.Columns.Contains("ONOFF")))
                                            {
                                                strSQL = "SELECT NAME FROM SETTINGS WHERE ID='OFFLICENCE' AND NAME LIKE ('%" + SqlLiteral(drPrimary["NewValue"].ToString()) + "%')";
                                                strValue = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                                if (strValue.Trim() == "")
                                                { PCustomerDR["ONOFF"] = "ON"; }
                                                else
                                                { PCustomerDR["ONOFF"] = "OFF"; }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Master tables get a single row that gathers every column of that
                            // table.
                            DataRow drprimarynew = dtPrimaryData.NewRow();

                            if (strPrimaryTable.ToUpper() == "USERMASTER")
                            {
                                // USERMASTER takes its area and branch ids from the AREA and
                                // BRANCH rows of dtMasterInfo, and Type '4', the same type the
                                // ERP-code check searches.
                                DataRow[] drtest = dtMasterInfo.Select("GroupId = 'AREA'");
                                if (drtest.Length >= 1)
                                {
                                    drprimarynew["AreaId"] = drtest[0]["NewValue"].ToString();                                    
                                }

                                DataRow[] drBranch = dtMasterInfo.Select("GroupId = 'BRANCH'");
                                if (drtest.Length >= 1)
                                {
                                    drprimarynew["BranchId"] = drBranch[0]["NewValue"].ToString();
                                }

                                drprimarynew["Type"] = '4';
                                if (PCustomerDR.Table.Columns.Contains("Type"))
                                { 
                                    PCustomerDR["Type"] = '4';
                                }
                                
                            }

                            foreach (DataRow drPrimary in dr)
                            {
                                columnName = drPrimary["ColumnName"].ToString();
                                // Id and customer-id columns always take the ids chosen above,
                                // whatever the form shows.
                                if (strPrimaryTable.ToUpper() == "USERMASTER" && columnName.ToUpper() == "ID")
                                {
                                    drprimarynew[columnName] = strOldValues;
                                    if (PCustomerDR.Table.Columns.Contains("UserId"))
                                    { PCustomerDR["UserId"] = strOldValues; }
                                    Session["UserIdOfCustomer"] = strOldValues;
                                }
                                else if ((strPrimaryTable.ToUpper() == "CUSTOMERMASTER" && columnName.ToUpper() == "ID") || columnName.ToUpper() == "CUSTOMERID")
                                {
                                    drprimarynew[columnName] = strCustomerMasterID;
                                    if (PCustomerDR.Table.Columns.Contains("CustomerId"))
                                    { PCustomerDR["CustomerId"] = strCustomerMasterID; }
                                }
                                else if (strPrimaryTable.ToUpper() == "CUSTOMERMASTER" && columnName.ToUpper() == "VISITFREQUENCY")
                                {
                                    drprimarynew[columnName] = drPrimary["NewValue"].ToString();
                                    // An empty visit frequency is saved as 0, in the table row and
                                    // in PCustomer.
                                    if (string.IsNullOrEmpty(drprimarynew[columnName].ToString()))
                                    {
                                        drprimarynew[columnName] = '0';
                                        if (PCustomerDR.Table.Columns.Contains("VisitFrequency"))
                                        { PCustomerDR["VisitFrequency"] = '0'; }
                                    }

                                    else
                                    {
                                        drprimarynew[columnName] = drPrimary["NewValue"].ToString();
                                        if (PCustomerDR.Table.Columns.Contains("VisitFrequency"))
                                        { PCustomerDR["VisitFrequency"] = drPrimary["NewValue"].ToString(); }
                                    }
                                }
                                else if (strPrimaryTable.ToUpper() == "CUSTOMERMASTER" && columnName.ToUpper() == "GROUPFIRMID")
                                {
                                    // With no group firm selected, PCustomer's FIRMNAME falls back
                                    // to the customer name with "(CLOSED)" removed.
                                    if (drPrimary["NewValue"].ToString().Trim() == "")
                                    {
                                        if (PCustomerDR.Table.Columns.Contains("FIRMNAME"))
                                        {
                                            strGroupFirst = txtName.Text;

                                            if (strGroupFirst.Contains("(CLOSED)"))
                                            {
                                                // Removes the last eight characters, the length of
                                                // "(CLOSED)", so the suffix must end the name.
                                                strGroupFirst = strGroupFirst.Substring(0, strGroupFirst.Length - 8);

                                            }
                                            PCustomerDR["FIRMNAME"] = strGroupFirst;
                                        }
                                    }
                                    else
                                    {
                                        drprimarynew[columnName] = drPrimary["NewValue"].ToString();

                                        if (PCustomerDR.Table.Columns.Contains(columnName))
                                        { PCustomerDR[columnName] = drPrimary["NewValue"].ToString(); }

                                        if (PCustomerDR.Table.Columns.Contains("FIRMNAME"))
                                        {
                                            strGroupFirst = drPrimary["NewValue"].ToString().Trim();
                                            strSQL = "Select Name from GroupFirmMaster where id='" + SqlLiteral(strGroupFirst) + "'";
                                            // An id with no matching GroupFirmMaster name also
                                            // falls back to the customer name.
                                            strValue = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);

                                            if (strValue.Trim() == "")
                                            {
                                                strGroupFirst = txtName.Text;
                                                if (strGroupFirst.Contains("(CLOSED)"))
                                                {
                                                    strGroupFirst = strGroupFirst.Substring(0, strGroupFirst.Length - 8);
                                                }
                                                PCustomerDR["FIRMNAME"] = strGroupFirst;
                                            }
                                            else
                                            {
                                                PCustomerDR["FIRMNAME"] = strValue;
                                            }

                                        }
                                    }
                                }
                                else if (strPrimaryTable.ToUpper() == "USERMASTER" && columnName.ToUpper() == "NAME")
                                {
                                    strTitle = drPrimary["NewValue"].ToString();
                                    if (strTitle.Contains("(CLOSED)"))
                                    {
                                        // The stored name and PCustomer's Party column both get
                                        // the name without the "(CLOSED)" marker that Page_Load
                                        // adds for inactive customers.
                                        strTitle = strTitle.Substring(0, strTitle.Length - 8);

                                    }
                                    drprimarynew[columnName] = strTitle;
                                    if (PCustomerDR.Table.Columns.Contains("Party"))
                                    { PCustomerDR["Party"] = strTitle; }
                                }
                                else if (strPrimaryTable.ToUpper() == "ZYLEMCUSTOMERMDMINTEGRATION" && columnName.ToUpper() == "MDMID")
                                {

                                    // The MDM id is the default configured for the selected
                                    // branch, or empty when the branch has none; the MDMID query
                                    // value is not used here.
                                    strSQL = "Select MDMID from BranchDefaultMDMID where BranchId='"+SqlLiteral(ddlBranch.SelectedItem.Value)+"'";
                                    strValue=cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strSQL);
                                    if(! String.IsNullOrEmpty(strValue))
                                            MDMID = strValue;
                                    else
                                        MDMID = string.Empty;

                                    drprimarynew[columnName] = MDMID;
                                    if (PCustomerDR.Table.Columns.Contains("MDMID"))
                                    {
                                        PCustomerDR["MDMID"] = MDMID;
                                    }
                                }
                                
                                else if (int.Parse(status) == 0)
                                {
                                    drprimarynew[columnName] = drPrimary["NewValue"].ToString();
                                    if (PCustomerDR.Table.Columns.Contains(columnName))
                                    { PCustomerDR[columnName] = drPrimary["NewValue"].ToString(); }
                                }
                                else if (drPrimary["OldValue"].ToString().Trim() != drPrimary["NewValue"].ToString().Trim() )
                                {
                                    drprimarynew[columnName] = drPrimary["NewValue"].ToString();
                                    if (PCustomerDR.Table.Columns.Contains(columnName))
                                    { PCustomerDR[columnName] = drPrimary["NewValue"].ToString(); }
                                }
                            }

                            // Adds one salesman row for each Division subgroup, all using the
                            // default salesman from settings, that salesman's name, a comma-joined
                            // list of parent user codes, and a fixed early from-date.
                            if (strPrimaryTable.ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                            { 
                                strSQL = "select id from subgroupmaster where groupid='Division'";
                                DataSet dsDivision = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSQL);                                
                                for (int l = 0; l < dsDivision.Tables[0].Rows.Count; l++ )
                                {
                                    drprimarynew["DivisionId"] = dsDivision.Tables[0].Rows[l][0].ToString();
                                    drprimarynew["CustomerId"] = strCustomerMasterID;
                                    strSQL = "select Name from SETTINGS where id = 'DefaultSalesmanId'";
                                    string strUserid = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                    drprimarynew["UserId"] = strUserid;
                                    strSQL = "select Name from usermaster where id='" + strUserid + "'";
                                    string strDefaultSalesmanName = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                    drprimarynew["Salesman"] = strDefaultSalesmanName;
                                    strSQL = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + strUserid + "') FOR XML PATH('')),0,4000)";
                                    string strDefaultSalesmanPIdr = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);                                    
                                    drprimarynew["ParentIdList"] = strDefaultSalesmanPIdr;
                                    DateTime fromdate = new DateTime(1900, 01, 01);
                                    // Values are passed by position, so the table's columns must
                                    // come back from the schema query in the order CustomerId,
                                    // DivisionId, UserId, ParentIdList, Salesman, FromDate.
                                    dtPrimaryData.Rows.Add(strCustomerMasterID,dsDivision.Tables[0].Rows[l][0].ToString(),strUserid,strDefaultSalesmanPIdr,strDefaultSalesmanName, fromdate);                           
                                    dtPrimaryData.AcceptChanges();
                                }

                            }
                            if (strPrimaryTable.ToUpper() != "CUSTOMERDIVISIONSALESMAN")
                            {
                                // The salesman table's rows were added in the loop above; every
                                // other table adds its single gathered row here.
                                dtPrimaryData.Rows.Add(drprimarynew);
                            }

                        }

                    }
                    // Each table is added even when it has no rows; tables with no rows produce no
                    // statements below.
                    dsPrimaryColumnDetails.Tables.Add(dtPrimaryData);
                }
                PCustomerDT.Rows.Add(PCustomerDR);
                dataObj.Open();
                // One ReadUncommitted transaction covers every table statement and audit row
                // below; the PCustomer write and route setup queries run outside it.
                myTrans = dataObj.BeginTransaction(IsolationLevel.ReadUncommitted);
                MyCommand.Connection = dataObj;
                MyCommand.Transaction = myTrans;
                for (int k = 0; k < dsPrimaryColumnDetails.Tables.Count; k++)
                {
                    for (int l = 0; l < dsPrimaryColumnDetails.Tables[k].Rows.Count; l++)
                    {
                        strCustomerId = "";
                        strColumnNames = string.Empty;
                        strColumnValues = string.Empty;
                        strAuditColValue = string.Empty;
                        strAreaId = "";
                        strSQL = string.Empty;
                        for (int m = 0; m < dsPrimaryColumnDetails.Tables[k].Columns.Count; m++)
                        {
                            // && binds tighter than ||, so this matches USERMASTER.ID, or any
                            // UserId column outside CUSTOMERDIVISIONSALESMAN; both get the user id
                            // in strOldValues.
                            if (dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "USERMASTER" && dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "ID"
                                || dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "USERID" && !(dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN"))
                            {
                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValues = strColumnValues + "'" + strOldValues + "',";
                                // PCustomer columns are collected once: the Contains check on the
                                // comma list skips a name already added, and ID columns are never
                                // copied to PCustomer.
                                if (dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() != "ID" &&
                                    PCustomerDR.Table.Columns.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName) && !strColumnValuesWithColumnNames.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                    strPCustomerValues = strPCustomerValues + "'" + strOldValues + "',";
                                }
                                strAreaId = strAreaId + "UserId : " + strOldValues + ",";

                            }
                            else if ((dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "CUSTOMERMASTER" && dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "ID") || dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "CUSTOMERID")
                            {

                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() + ",";
                                strColumnValues = strColumnValues + "'" + SqlLiteral(strCustomerMasterID) + "',";
                                if (dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() != "ID" &&
                                    PCustomerDR.Table.Columns.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName) && !strColumnValuesWithColumnNames.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper()))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() + ",";
                                    strPCustomerValues = strPCustomerValues + "'" + SqlLiteral(strCustomerMasterID) + "',";
                                    // The new customer id is kept to link the new-party row after
                                    // the PCustomer insert.
                                    strPartyTargetId = strCustomerMasterID;
                                }
                                strAreaId = strAreaId + "CustomerId : " + strCustomerMasterID + ",";
                            }
                            else if (dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "LASTEDITDATE" ||
                                    dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "CREATIONDATE" ||
                                     dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "MDMLASTEDITDATE" ||
                                    dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "FromDate")
                            {
                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                // Audit date columns are set by the server with getdate() instead
                                // of a value from the form.
                                strColumnValues += "getdate(),";
                                strAuditColValue = strAuditColValue + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " = getdate(),";
                                if (PCustomerDR.Table.Columns.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName) && !strColumnValuesWithColumnNames.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                    strPCustomerValues += "getdate(),";
                                    strEmasterVal = strEmasterVal + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " = getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "EDITEDBY")
                            {
                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                // Who-did-it columns store "session id|user id" in the table,
                                // while PCustomer gets only the user id.
                                strColumnValues = strColumnValues + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                strAuditColValue = strAuditColValue + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " = '" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                if (PCustomerDR.Table.Columns.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName) && !strColumnValuesWithColumnNames.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                    strPCustomerValues = strPCustomerValues + (string)Session["UserId"] + ",";
                                    strEmasterVal = strEmasterVal + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " = '" + (string)Session["UserId"] + "',";
                                }

                            }
                            else if (Request.QueryString["Id"] == "" && dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "CREATEDBY")
                            {
                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValues = strColumnValues + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                if (PCustomerDR.Table.Columns.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName) && !strColumnValuesWithColumnNames.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                    strPCustomerValues = strPCustomerValues + (string)Session["UserId"] + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "CREATEDDATE")
                            {
                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValues += "getdate(),";
                                if (PCustomerDR.Table.Columns.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName) && !strColumnValuesWithColumnNames.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                    strPCustomerValues += "getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "DELETEDBY")
                            {
                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValues = strColumnValues + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                if (PCustomerDR.Table.Columns.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName) && !strColumnValuesWithColumnNames.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                    strPCustomerValues = strPCustomerValues + (string)Session["UserId"] + ",";
                                    strEmasterVal = strEmasterVal + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " = '" + (string)Session["UserId"] + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "DELETEDDATE")
                            {
                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValues += "getdate(),";
                                if (PCustomerDR.Table.Columns.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName) && !strColumnValuesWithColumnNames.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                    strPCustomerValues += "getdate(),";
                                    strEmasterVal = strEmasterVal + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " = getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "DELETEFLAG")
                            {
                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                // In edit mode a DELETEFLAG column, if the table has one, is set
                                // to '1'.
                                strColumnValues += "'1',";
                                if (PCustomerDR.Table.Columns.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName) && !strColumnValuesWithColumnNames.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                    strPCustomerValues += "'1',";
                                    strEmasterVal = strEmasterVal + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " = '1',";
                                }
                            }
                            else if ((dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "ROUTEOUTLETMASTER") && dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() == "ROUTEID")
                            {
                                string strRouteId = dsPrimaryColumnDetails.Tables[k].Rows[l][m].ToString();
                                string strRouteName = string.Empty;
                                string strValCount = string.Empty;
                                // An empty route falls back to the UNKROUTE setting. If that is
                                // also empty, an 'N/A' route is created if missing, its id is
                                // used, and the id is saved as UNKROUTE for next time.
                                if (strRouteId == "")
                                {
                                    strRouteId = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM SETTINGS WHERE ID ='UNKROUTE'");
                                }
                                if (strRouteId == "")
                                {
                                    strValCount = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM ROUTEMASTER WHERE Name ='N/A'");
                                    if (strValCount != null && strValCount != "")
                                    {
                                        int count = int.Parse(strValCount.ToString());
                                        if (count == 0)
                                        {
                                            strSQL = "Insert Into RouteMaster Values ('N/A','N/A','true')";
                                            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                        }
                                        strValCount = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Id FROM ROUTEMASTER WHERE Name ='N/A'");

                                        if (strValCount != null && strValCount != "")
                                        {
                                            strRouteId = strValCount.ToString();
                                        }
                                        strSQL = "Insert Into Settings Values ('UNKROUTE'," + strRouteId + ")";
                                        cmGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                    }
                                }
                                // The route row also gets OutletId set to the customer id, which
                                // is how RouteOutletMaster is keyed on later updates.
                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",OutletId,";
                                strColumnValues = strColumnValues + "'" + SqlLiteral(strRouteId) + "','" + SqlLiteral(strCustomerMasterID) + "',";
                                strAreaId = strAreaId + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " : " + strRouteId + ",";
                                strAuditColValue = strAuditColValue + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " = '" + SqlLiteral(strRouteId) + "',";
                                if (PCustomerDR.Table.Columns.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName) && !strColumnValuesWithColumnNames.Contains(dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                    strPCustomerValues = strPCustomerValues + "'" + SqlLiteral(strRouteId) + "',";
                                    strEmasterVal = strEmasterVal + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " = '" + SqlLiteral(strRouteId) + "',";
                                }
                                // PCustomer stores the route name as well as the id.
                                strSQL = "SELECT NAME FROM ROUTEMASTER WHERE ID='" + SqlLiteral(strRouteId) + "'";
                                strRouteName = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                if (PCustomerDR.Table.Columns.Contains("RouteName") && !strColumnValuesWithColumnNames.Contains("RouteName"))
                                {
                                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + "RouteName,";
                                    strPCustomerValues = strPCustomerValues + "'" + SqlLiteral(strRouteName) + "',";
                                    strEmasterVal = strEmasterVal + "RouteName = '" + SqlLiteral(strRouteName) + "',";
                                }
                               
                            }
                            else if (dsPrimaryColumnDetails.Tables[k].Rows[l][m].ToString() != "")
                            {
                                // Any other non-empty value goes into both the INSERT column list
                                // and the UPDATE set list; blank values are normally left out.
                                strTitle = dsPrimaryColumnDetails.Tables[k].Rows[l][m].ToString();
                                strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                strColumnValues = strColumnValues + "'" + SqlLiteral(strTitle) + "',";
                                strAreaId = strAreaId + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " : " + strTitle + ",";
                                strAuditColValue = strAuditColValue + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " = '" + SqlLiteral(strTitle) + "',";
                            
                            }
                            else
                            {
                                // A blank value is still written when its column is listed in the
                                // MasterColumnWithBlankValue setting. The list is wrapped in
                                // commas for exact matching, so "FAX,EMAILID" becomes
                                // ",FAX,EMAILID," and matches ",FAX," but not ",FAXNO,".
                                strSQL = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                string columnsWithBlankValueAllowedCommaSeperated = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                columnsWithBlankValueAllowedCommaSeperated = columnsWithBlankValueAllowedCommaSeperated.ToUpper();
                                if (!columnsWithBlankValueAllowedCommaSeperated.StartsWith(","))
                                {
                                    columnsWithBlankValueAllowedCommaSeperated = "," + columnsWithBlankValueAllowedCommaSeperated;
                                }
                                if (!columnsWithBlankValueAllowedCommaSeperated.EndsWith(","))
                                {
                                    columnsWithBlankValueAllowedCommaSeperated = columnsWithBlankValueAllowedCommaSeperated + ",";
                                }
                                if (columnsWithBlankValueAllowedCommaSeperated.Contains("," + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName.ToUpper() + ",")) {
                                    strTitle = dsPrimaryColumnDetails.Tables[k].Rows[l][m].ToString();
                                    strColumnNames = strColumnNames + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + ",";
                                    strColumnValues = strColumnValues + "'" + strTitle + "',";
                                    strAreaId = strAreaId + dsPrimaryColumnDetails.Tables[k].Columns[m].ColumnName + " : " + strTitle + ",";                                
                                }
                            }
                             
                        }
                        // Each list was built with a comma after every item, so the last character
                        // is removed.
                        if (strColumnNames.Length > 0)
                        {
                            strColumnNames = strColumnNames.Substring(0, strColumnNames.Length - 1);
                        }
                        if (strColumnValues.Length > 0)
                        {
                            strColumnValues = strColumnValues.Substring(0, strColumnValues.Length - 1);
                        }
                        if (strAuditColValue.Length > 0)
                        {
                            strAuditColValue = strAuditColValue.Substring(0, strAuditColValue.Length - 1);
                        }
                        if (strAreaId.Length > 0)
                        {
                            strAreaId = strAreaId.Substring(0, strAreaId.Length - 1);
                        }

                        strSQL = string.Empty;
                        // These tables are skipped when their key column is blank, by clearing
                        // both lists so that no statement is built.
                        if (dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "USERREPORTINGAREA" && dsPrimaryColumnDetails.Tables[k].Rows[0]["AreaId"].ToString() == "")
                        {
                            strColumnNames = "";
                            strAuditColValue = "";
                        }
                        if (dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "ORGANIZATIONTREE" && dsPrimaryColumnDetails.Tables[k].Rows[0]["ParentId"].ToString() == "")
                        {
                            strColumnNames = "";
                            strAuditColValue = "";
                        }
                        // Edit mode: details-like tables are inserted or updated depending on
                        // whether a row already exists, while master tables are only updated,
                        // keyed by Id.
                        if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
                        {
                            if (dsPrimaryColumnDetails.Tables[k].TableName.ToUpper().Contains("DETAILS")
                                || dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "USERREPORTINGAREA"
                                || dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "ORGANIZATIONTREE" || dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                            {
                                strModuleParameter = "";
                                if (dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "USERREPORTINGAREA" || dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "ORGANIZATIONTREE")
                                {
                                    strSQL = "select count(*) from " + dsPrimaryColumnDetails.Tables[k].TableName + " where userid ='" + strOldValues + "'";
                                }
                                else if (dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                {
                                    strSQL = "select count(*) from " + dsPrimaryColumnDetails.Tables[k].TableName + " where outletid ='" + SqlLiteral(Request.QueryString["Id"].ToString()) + "'";
                                }
                                else
                                {
                                    strSQL = "select count(*) from " + dsPrimaryColumnDetails.Tables[k].TableName + " where customerid ='" + SqlLiteral(Request.QueryString["Id"].ToString()) + "' and groupid = '" + SqlLiteral(dsPrimaryColumnDetails.Tables[k].Rows[l]["GroupId"].ToString()) + "'";
                                }
                                MyCommand.CommandText = strSQL;
                                MyCommand.CommandTimeout = 0;
                                // The existence count runs on the transaction's command so that it
                                // sees rows written earlier in the same save.
                                object obj = MyCommand.ExecuteScalar();
                                if (obj != null && obj != DBNull.Value)
                                {
                                    strModuleParameter = obj.ToString();
                                }
                                strSQL = string.Empty;
                                // No existing row means an INSERT with every gathered column;
                                // otherwise an UPDATE of only the changed columns, and none at all
                                // when nothing changed.
                                if (strModuleParameter == "0")
                                {
                                    if (strColumnNames != "")
                                    {
                                        strSQL = "Insert into " + dsPrimaryColumnDetails.Tables[k].TableName + " (" + strColumnNames + ") Values(" + strColumnValues + ") ";
                                    }
                                }
                                else
                                {
                                    if (strAuditColValue != "")
                                    {
                                        if (dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "USERREPORTINGAREA" || dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "ORGANIZATIONTREE")
                                        {
                                            strSQL = "Update " + dsPrimaryColumnDetails.Tables[k].TableName + " set " + strAuditColValue + " where UserId='" + SqlLiteral(Request.QueryString["Id"].ToString()) + "'";
                                        }
                                        else if (dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                        {
                                            strSQL = "Update " + dsPrimaryColumnDetails.Tables[k].TableName + " set " + strAuditColValue + " where outletid='" + SqlLiteral(Request.QueryString["Id"].ToString()) + "'";
                                        }
                                        else
                                        {
                                            strSQL = "Update " + dsPrimaryColumnDetails.Tables[k].TableName + " set " + strAuditColValue + " where CustomerId='" + SqlLiteral(Request.QueryString["Id"].ToString()) + "' and groupid = '" + SqlLiteral(dsPrimaryColumnDetails.Tables[k].Rows[l]["GroupId"].ToString()) + "'";
                                        }
                                    }
                                }
                            }
                            else if (strAuditColValue != "")
                            {
                                if (dsPrimaryColumnDetails.Tables[k].TableName.ToUpper() == "USERMASTER")
                                {
                                    // USERMASTER is keyed by the user id, not the customer id that
                                    // keys the other master tables.
                                    strSQL = "Update " + dsPrimaryColumnDetails.Tables[k].TableName + " set " + strAuditColValue + " where Id='" + strOldValues + "'";
                                }
                                else
                                {
                                    strSQL = "Update " + dsPrimaryColumnDetails.Tables[k].TableName + " set " + strAuditColValue + " where Id='" + SqlLiteral(Request.QueryString["Id"].ToString()) + "'";
                                }                                
                            }
                        }
                        else if (strColumnNames != "")
                        {
                            // Add mode inserts every table row that gathered at least one column.
                            strSQL = "Insert into " + dsPrimaryColumnDetails.Tables[k].TableName + " (" + strColumnNames + ") Values(" + strColumnValues + ") ";
                        }

                        if (strSQL != "")
                        {
                            MyCommand.CommandText = strSQL;
                            MyCommand.CommandTimeout = 0;
                            MyCommand.ExecuteNonQuery();
                            if (strAreaId != "")
                            {
                                // Each executed statement also writes an auditlog row listing the
                                // column values, worded as an insert even for updates, e.g.
                                // "Insert USERMASTER through CustomerDetails page with values,Name
                                // : ABC".
                                strAreaId = "Insert " + dsPrimaryColumnDetails.Tables[k].TableName + " through CustomerDetails page with values," + strAreaId;
                                strSQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + SqlLiteral((string)Session["UserId"]) + "','" + SqlLiteral(strAreaId) + "',convert(varchar,getdate(),120))";
                                MyCommand.CommandText = strSQL;
                                MyCommand.ExecuteNonQuery();
                            }
                            strSQL = string.Empty;
                        }
                    }
                }
                myTrans.Commit();
                // Set to null after the commit so the catch does not try to roll back a committed
                // transaction.
                myTrans = null;

                if (dataObj.State == ConnectionState.Open)
                {
                    dataObj.Close();
                }
                // An empty operation type lets LogEntry choose Update or Insert from the query
                // string.
                LogEntry(dtMasterInfo, strCustomerMasterID, "");
                strSQL = string.Empty;


                // Copies the values to PCustomer Directly.
                for (int l = 0; l < PCustomerDT.Columns.Count; l++)
                {
                    if (!strColumnValuesWithColumnNames.Contains(PCustomerDT.Columns[l].ColumnName + ","))
                    {
                        // PARTYHISTORY is built as name_area_licence type_licence number. Names
                        // over 25 characters keep the first 12 and last 10 around "...":
                        // "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234" becomes "ABCDEFGHIJKL...UVWXYZ1234".
                        if (PCustomerDT.Columns[l].ColumnName.ToUpper() == "PARTYHISTORY")
                        {
                            strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + PCustomerDT.Columns[l].ColumnName + ",";
                            int stringLength = 25;
                            string strPartyName = string.Empty;


                            strGroupFirst = txtName.Text;
        
                            if (strGroupFirst.Contains("(CLOSED)"))
                            {
                                strGroupFirst = strGroupFirst.Substring(0, strGroupFirst.Length - 8);

                            }                            
                            if (strGroupFirst.Length <= stringLength)
                            {
                                strPartyName = strGroupFirst.Trim() + "_" + txtAreaName.Text + "_" + ddlLicType.SelectedItem.Text + "_" + txtLicNo.Text + "";
                            }
                            else
                            {
                                strPartyName = strGroupFirst.Trim().Substring(0, stringLength - 13) + "..." + strGroupFirst.Trim().Substring((strGroupFirst.Trim().Length) - 10, 10) + "_" + txtAreaName.Text + "_" + ddlLicType.SelectedItem.Text + "_" + txtLicNo.Text + "";
                            }
                            strPCustomerValues = strPCustomerValues + "'" + SqlLiteral(strPartyName) + "',";
                        }

                        // Every PCustomer value gathered while building the tables and not yet
                        // listed is added to both the insert lists and the update set list.
                        if (PCustomerDT.Rows[0][l].ToString() != "")
                        {
                            strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + PCustomerDT.Columns[l].ColumnName + ",";
                            strPCustomerValues = strPCustomerValues + "'" + SqlLiteral(PCustomerDT.Rows[0][l].ToString()) + "',";
                            strEmasterVal = strEmasterVal + PCustomerDT.Columns[l].ColumnName + " = '" + SqlLiteral(PCustomerDT.Rows[0][l].ToString()) + "',";
                        }
                        else{
                            // Blank PCustomer values follow the same MasterColumnWithBlankValue
                            // rule as the table columns.
                            strSQL = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            string columnsWithBlankValueAllowedCommaSeperated = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                            columnsWithBlankValueAllowedCommaSeperated = columnsWithBlankValueAllowedCommaSeperated.ToUpper();
                            if (!columnsWithBlankValueAllowedCommaSeperated.StartsWith(","))
                            {
                                columnsWithBlankValueAllowedCommaSeperated = "," + columnsWithBlankValueAllowedCommaSeperated;
                            }
                            if (!columnsWithBlankValueAllowedCommaSeperated.EndsWith(","))
                            {
                                columnsWithBlankValueAllowedCommaSeperated = columnsWithBlankValueAllowedCommaSeperated + ",";
                            }
                            if (columnsWithBlankValueAllowedCommaSeperated.Contains("," + PCustomerDT.Columns[l].ColumnName.ToUpper() + ","))
                            {
                                strColumnValuesWithColumnNames = strColumnValuesWithColumnNames + PCustomerDT.Columns[l].ColumnName + ",";
                                strPCustomerValues = strPCustomerValues + "'" + PCustomerDT.Rows[0][l].ToString() + "',"; 
                            }
                        }
                    }
                }

                if (strColumnValuesWithColumnNames.Length > 0)
                {
                    strColumnValuesWithColumnNames = strColumnValuesWithColumnNames.Substring(0, strColumnValuesWithColumnNames.Length - 1);
                }
                if (strPCustomerValues.Length > 0)
                {
                    strPCustomerValues = strPCustomerValues.Substring(0, strPCustomerValues.Length - 1);
                }
                if (strEmasterVal.Length > 0)
                {
                    strEmasterVal = strEmasterVal.Substring(0, strEmasterVal.Length - 1);
                }
                if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
                {
                    if (strEmasterVal != "")
                    {
                        // An edited customer with no PCustomer row yet gets a full insert instead
                        // of an update.
                        if (int.Parse(status) == 0)
                        {
                            strSQL = "Insert into PCustomer (" + strColumnValuesWithColumnNames + ") Values(" + strPCustomerValues + ") ";
                            #region Code Block for CustomerClosed
                            // When the customer came from a new party, that party is linked to the
                            // new customer id, and the opener's cancel button is clicked to
                            // refresh it.
                            if (!String.IsNullOrEmpty(Request.QueryString["PartyId"]))
                            {
                                string strCust = "UPDATE SelrarenNewParty set targetId = '"+SqlLiteral(strPartyTargetId)+"' where partyid = '"+SqlLiteral(Request.QueryString["partyid"].ToString())+"'";
                                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strCust);

                                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnCancel').click();} </script>");
                            }
                            #endregion
                        }
                        else
                        {

                            strSQL = "Update PCustomer set " + strEmasterVal + " where CustomerId='" + SqlLiteral(Request.QueryString["Id"].ToString()) + "'";
                            
                        }
                    }
                }
                else if (strColumnValuesWithColumnNames != "")
                {
                    strSQL = "Insert into PCustomer (" + strColumnValuesWithColumnNames + ") Values(" + strPCustomerValues + ") ";
                    #region Code Block for CustomerClosed
                    if (!String.IsNullOrEmpty(Request.QueryString["PartyId"]))
                    {

                        string strCust = "UPDATE SelrarenNewParty set targetId = '" + SqlLiteral(strPartyTargetId) + "' where partyid = '" + SqlLiteral(Request.QueryString["partyid"].ToString()) + "'";
                        cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strCust);

                        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnCancel').click();} </script>");
                    }

                    #endregion
                }
                // The PCustomer statement runs outside the transaction; if it fails, the message
                // is set but the tables above stay committed and the method still returns true.
                if (strSQL != "")
                {
                    Updateflag = cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                    if (!Updateflag)
                    {
                        exp.WriteToLog("CustomerDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master puser.");
                        lblErrorMsg.Text = "Error while updating posted data,please contact admin.";
                    }
                }
            }
            else
            {
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
                exp.WriteToLog("CustomerDetails ASPX.CS, UpdateMaster function.", "Error while updating data.");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, UpdateMaster function", ex.ToString());
            // The last SQL text is logged too, to show which statement was being built or run.
            exp.WriteToLog("CustomerDetails ASPX.CS, UpdateMaster function", strSQL);
            UpdateMasterFlag = false;
            // Rolls back only while the transaction is still open; after the commit, myTrans is
            // null.
            if (myTrans != null) { myTrans.Rollback(); }
            lblErrorMsg.Text = "Error while updating data,please contact admin.";

        }
        return UpdateMasterFlag;
    }

    /// <summary>
    /// Builds the before and after text for the audit row from dtMasterInfo, sorted by table. Each
    /// changed field is written as Column:value, or Group:value for details rows, in per-table
    /// blocks separated by "&lt;&gt;". Nothing is written when both strings end up empty.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strControlDetails = string.Empty;
        string strTableData = string.Empty;
        try
        {
            DataView dv = MasterData.DefaultView;
            dv.Sort = "TableName asc";
            DataTable sortedDT = dv.ToTable();

            string strNewValues = "";
            string strOldTable = "";
            string strTableTable = "";
            string strOldValues = "";
            strControlDetails = "";
            strTableData = "";

            // Only an Id present and empty counts as an insert; a missing Id (null) also follows
            // the edit branch.
            if (!(Request.QueryString["Id"] == ""))
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";

                    // For CUSTOMERDETAILS B1→B2 and USERMASTER Name A→B, old becomes
                    // "CUSTOMERDETAILS_U_[BRANCH:B1]<>USERMASTER_I_[Name:A]" and new the same with
                    // B2 and B. Blocks closed on a table change are tagged _U_, and the last
                    // table's block _I_.
                    for (int i = 0; i < sortedDT.Rows.Count; i++)
                    {
                        strTableTable = sortedDT.Rows[i]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(strOldTable) && strOldTable.Trim().ToUpper() != strTableTable.Trim().ToUpper())
                        {
                            if (strControlDetails.Length > 0) { strControlDetails = strControlDetails.Substring(0, strControlDetails.Length - 1); strOldValues = strOldValues + strOldTable + "_U_[" + strControlDetails + "]<>"; strControlDetails = ""; }
                            if (strTableData.Length > 0) { strTableData = strTableData.Substring(0, strTableData.Length - 1); strNewValues = strNewValues + strOldTable + "_U_[" + strTableData + "]<>"; strTableData = ""; }
                        }
                        if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strControlDetails = strControlDetails + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strTableData = strTableData + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strControlDetails = strControlDetails + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strTableData = strTableData + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        strOldTable = strTableTable;
                    }
                    if (strControlDetails.Length > 0)
                    {
                        strControlDetails = strControlDetails.Substring(0, strControlDetails.Length - 1);
                        strOldValues = strOldValues + strOldTable + "_I_[" + strControlDetails + "]";
                    }
                    else { strOldValues = strOldValues.Substring(0, strOldValues.Length - 2); }
                    if (strTableData.Length > 0)
                    {
                        strTableData = strTableData.Substring(0, strTableData.Length - 1);
                        strNewValues = strNewValues + strOldTable + "_I_[" + strTableData + "]";
                    }
                    else { strNewValues = strNewValues.Substring(0, strNewValues.Length - 2); }
                }
                else
                {
                    // With an explicit operation type such as Delete, only old values are
                    // recorded, and every table gets a block, even an empty one.
                    strTableData = "";
                    for (int i = 0; i < sortedDT.Rows.Count; i++)
                    {
                        strTableTable = sortedDT.Rows[i]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(strOldTable) && strOldTable.Trim().ToUpper() != strTableTable.Trim().ToUpper())
                        {
                            if (strControlDetails.Length > 0) { strControlDetails = strControlDetails.Substring(0, strControlDetails.Length - 1); }
                            strOldValues = strOldValues + strOldTable + "_I_[" + strControlDetails + "]<>";
                            strControlDetails = "";
                        }
                        if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strControlDetails = strControlDetails + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else 
                            {
                                strControlDetails = strControlDetails + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                        strOldTable = strTableTable;
                    }
                    if (strControlDetails.Length > 0) { strControlDetails = strControlDetails.Substring(0, strControlDetails.Length - 1); }
                    strOldValues = strOldValues + strOldTable + "_I_[" + strControlDetails + "]";
                }
            }
            else
            {
                // For an insert only new values are recorded, one _I_ block per table, e.g.
                // "USERMASTER_I_[Name:ABC;Pin:123]".
                strOperationType = "Insert";
                strControlDetails = "";
                for (int i = 0; i < sortedDT.Rows.Count; i++)
                {
                    strTableTable = sortedDT.Rows[i]["TableName"].ToString().Trim();

                    if (!string.IsNullOrEmpty(strOldTable) && strOldTable.Trim().ToUpper() != strTableTable.Trim().ToUpper())
                    {
                        if (strTableData.Length > 0) { strTableData = strTableData.Substring(0, strTableData.Length - 1); }
                        strNewValues = strNewValues + strOldTable + "_I_[" + strTableData + "]<>";
                        strTableData = "";
                    } 
                    if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strTableData = strTableData + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strTableData = strTableData + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                    strOldTable = strTableTable;
                }
                if (strTableData.Length > 0) { strTableData = strTableData.Substring(0, strTableData.Length - 1); }
                strNewValues = strNewValues + strOldTable + "_I_[" + strTableData + "]";
            }

            if (!string.IsNullOrEmpty(strOldValues) || !string.IsNullOrEmpty(strNewValues))
            {
                WriteToSelsalixAuditLog("", MasterId, strOldValues, strNewValues, strOperationType);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Returns the changed new values as Table[Column:value;...] blocks joined with no separator; a
    /// table with no change still appears as "TABLE[]".
    /// </summary>
    public string GetLogValues(DataTable dt)
    {
        DataView dv = dt.DefaultView;
        dv.Sort = "TableName asc";
        DataTable sortedDT = dv.ToTable();


        string logValues = "";
        string strOldTable = "";
        string strTableName = "";
        string strTableData = "";
        for (int iDetail = 0; iDetail < sortedDT.Rows.Count; iDetail++)
        {
            strTableName = sortedDT.Rows[iDetail]["TableName"].ToString().Trim();
            if (!string.IsNullOrEmpty(strOldTable) && strOldTable.Trim().ToUpper() != strTableName.Trim().ToUpper())
            {
                logValues = logValues + strOldTable + "[" + strTableData + "]";
                strTableData = "";
            }
            if (sortedDT.Rows[iDetail]["OldValue"].ToString().Trim() != sortedDT.Rows[iDetail]["NewValue"].ToString().Trim())
            {
                if (sortedDT.Rows[iDetail]["GroupId"].ToString().Trim() != "")
                {
                    strTableData = strTableData + sortedDT.Rows[iDetail]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[iDetail]["NewValue"].ToString().Trim() + ";";
                }
                else
                {
                    strTableData = strTableData + sortedDT.Rows[iDetail]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[iDetail]["NewValue"].ToString().Trim() + ";";
                }
            }
            strOldTable = strTableName;
        }
        logValues = logValues + strOldTable + "[" + strTableData + "]";
        return logValues;
    }

    /// <summary>
    /// Opens the alert-details popup for the customer's user. In edit mode the user comes from the
    /// customer record, in add mode from the largest UserId. Zero-padding makes the text maximum
    /// match the numeric one, since "000000000000009" sorts before "000000000000010".
    /// </summary>
    protected void btnAlertDetails_Click(object sender, EventArgs e)
    {
        string strSQL = string.Empty;
        string strUserid = string.Empty;

        try
        {

            string strIdentity;
            if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
            {
                strIdentity = Request.QueryString["Id"].ToString();
                strSQL = "select UserId from CUSTOMERMASTER where id='" + SqlLiteral(strIdentity) + "'";
                strUserid = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
            }
            else
            {
                strSQL = "select max(UserId) from Customermaster";
                strUserid = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
            }
            string strValues = "UserAlertDetails.aspx?Id=" + strUserid + "&Page=Distributor";
            // The empty window is opened first and then pointed at the alert page, and the script
            // is written into this response.
            string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=450,height=250,left=200,top=100\");mywin.location.href=\"" + strValues + "\";mywin.focus();</script>";
            Response.Write(strScript);
            // Update is switched off once alert details are opened, so the record is not saved
            // again from this popup in the same response.
            btnUpdate.Enabled = false;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDetails ASPX.CS, btnAlertDetails_Click()", ex.ToString());
        }
    }

    #endregion
}
