/*
 * Lets an operator add, view, edit and delete one user. Page_Load first checks the caller's right
 * to the page. It then reads settings and, on the first request, fills the controls from
 * USERMASTER and related tables, recording each mapped column's old value in dtMasterInfo, which
 * is kept in ViewState. On a later postback, btnUpdate_Click and AddUpadteUser check the parent
 * and the login, and UpdateMaster copies the control values in as new values and writes each table
 * inside one transaction, then the Puser row. btnDelete_Click removes the user's rows in a
 * transaction, and both paths write month-based audit rows.
 */
namespace pridaTia
{
    using System;
    using System.Data;
    using System.Configuration;
    using System.Xml;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Data.Odbc;
    using System.Text;
    using System.IO;
    using System.Security.Cryptography;
    using System.Data.SqlClient;
    using CLImport;
    using PasswordPolicyCL;

    /// <summary>
    /// Page for adding, updating and deleting a user.
    /// </summary>
    public class UserDetails : System.Web.UI.Page
    {
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager Scriptmanager1;
        protected Label lblMode;
        protected Label lblName;
        protected TextBox txtName;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected RequiredFieldValidator RequiredFieldValidator8;
        protected Label lblAddress;
        protected TextBox txtAddress;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected RequiredFieldValidator RequiredFieldValidator10;
        protected Label lblPin;
        protected TextBox txtPin;
        protected RegularExpressionValidator RegularExpressionValidator4;
        protected RequiredFieldValidator RequiredFieldValidator9;
        protected Label lblPhone;
        protected TextBox txtPhone;
        protected RegularExpressionValidator RegularExpressionValidator8;
        protected CompareValidator Comparevalidator3;
        protected Label lblFax;
        protected TextBox txtFax;
        protected CompareValidator Comparevalidator2;
        protected Label lblLogin;
        protected TextBox txtLogin;
        protected RegularExpressionValidator RegularExpressionValidator3;
        protected RequiredFieldValidator Requiredfieldvalidator12;
        protected Label lblClientId;
        protected DropDownList ddlClientId;
        protected Label lblEmail;
        protected TextBox txtEmail;
        protected RegularExpressionValidator revEmail;
        protected Label lblBranch;
        protected DropDownList ddlBranch;
        protected RequiredFieldValidator rfvBranch;
        protected Label lblUserType;
        protected DropDownList ddlUserType;
        protected RequiredFieldValidator RequiredFieldValidator7;
        protected Label lblDBSR;
        protected TextBox txtDBSR;
        protected AjaxControlToolkit.AutoCompleteExtender aceCname;
        /// <summary>
        /// Its Value is sent as the DistributorId when UpdateMaster inserts the
        /// DistributorSalesRepresentativeMaster row for the user type value "9".
        /// </summary>
        protected HiddenField hdfid;
        protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
        protected Label lblArea;
        protected TextBox txtAreaName;
        protected Button btnGetAreaTree;
        protected RequiredFieldValidator ReqUserArea;
        protected Label lblParrent;
        /// <summary>
        /// Parent choice that is shown instead of txtParent for some user types. VisibleControl
        /// swaps the two, and btnUpdate_Click copies the selection here into txtParent and
        /// txtUserID before saving.
        /// </summary>
        protected DropDownList ddlOtherType;
        protected TextBox txtParent;
        protected Button btnGetUserTree;
        protected RequiredFieldValidator rfvOtherType;
        protected RequiredFieldValidator ReqParent;
        protected Label lblErpCode;
        protected TextBox txtERPCode;
        protected RegularExpressionValidator RegularExpressionValidator7;
        protected Label lblReportingArea;
        protected TextBox txtReportingArea;
        protected Button btnRptAreaTree;
        protected CheckBox chkActive;
        protected Label lblUpdateMessage;
        protected Label lblErrorMsg;
        protected Button btnUpdate;
        protected Button btnDelete;
        protected Button btnCancel;
        protected Button btnAlertDetails;
        /// <summary>
        /// Receives every text value from the signed-in user's role XML file. Page_Load scans these
        /// entries for "User - Edit" and "User - Delete" to enable the matching buttons.
        /// </summary>
        protected ListBox lbNodes;
        protected DropDownList ddlArea;
        /// <summary>
        /// Id behind txtReportingArea. The USERREPORTINGAREA row in dtMasterInfo names this box as
        /// its control, so UpdateMaster reads the new reporting area id from here.
        /// </summary>
        protected TextBox txtRptAreaId;
        protected DropDownList ddlParent;
        /// <summary>
        /// Comma-separated area ids behind txtAreaName. Both the USERMASTER AreaId row and the
        /// UserAreaMapping UserAreaId row name this box, so UpdateMaster reads the same text for
        /// both.
        /// </summary>
        protected TextBox txtAreaID;
        /// <summary>
        /// Parent id behind txtParent. Its text becomes the new ORGANIZATIONTREE parentid, and
        /// AddUpadteUser compares it with the loaded parent to detect a parent change.
        /// </summary>
        protected TextBox txtUserID;
        protected HiddenField HiddenField1;
        protected ValidationSummary ValidationSummary1;
        protected HtmlForm Form1;

        /// <summary>
        /// Login id of the signed-in user, taken from Session["LoginId"]. It names the role XML
        /// file and is written as CreatedById for a DBSR row.
        /// </summary>
        private string strLoginId;
        /// <summary>
        /// User type of the signed-in user, not of the edited one. It is read only on the first
        /// request and passed to fillCombo, where the value "0" widens the lists.
        /// </summary>
        private string type;
        /// <summary>
        /// Active flag read from the loaded record; AddUpadteUser later takes it from chkActive for
        /// the after-values text.
        /// </summary>
        private bool IsActive;
        /// <summary>
        /// Id of the loaded user, kept in ViewState so it survives postbacks. It stays empty for a
        /// new user, and every delete in btnDelete_Click is keyed by it.
        /// </summary>
        private string uid
        {
            get { return ViewState["uid"] == null ? "" : (string)ViewState["uid"]; }
            set { ViewState["uid"] = value; }
        }

        Export exp = new Export();
        GenClass umGen = new GenClass();
        /// <summary>
        /// Shared command field that Page_Load, AddUpadteUser and UpdateMaster replace as they go;
        /// no step relies on the value an earlier step left in it.
        /// </summary>
        OdbcCommand cm = new OdbcCommand();
        /// <summary>
        /// Plain-text snapshots of the main fields for AreaTree.AddToAuditLog. Page fields are
        /// rebuilt on each request, so the before text is carried to the save postback in
        /// Session["valuesBeforeOperation"].
        /// </summary>
        private string valuesBeforeOperation = "";
        private string valuesAfterOperation = "";
        AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Value of the ApplyPasswordPolicy setting. AddUpadteUser takes its first branch only when
        /// this reads "FALSE" in any case, so an empty or missing setting leads to the
        /// password-policy branch.
        /// </summary>
        private string strApplyPasswordPolicy = "";
        /// <summary>
        /// One row per mapped database column, with TableName, ColumnName, GroupId, ControlName,
        /// OldValue and NewValue. Page_Load builds it on the first request and stores it in
        /// ViewState["dtMasterInfo"]; UpdateMaster and the delete handler reload it from there.
        /// </summary>
        private DataTable dtMasterInfo = new DataTable();
        /// <summary>
        /// Calls Redirect on the ucId user control while that control initialises.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// msg and MailMessage are filled by reference by AddNewUserInPasswordPolicy. AddUpadteUser
        /// tests msg for the word "successfully" before it sends any mail.
        /// </summary>
        string msg = "";
        string MailMessage = "";
        /// <summary>
        /// Id of the user just saved, copied from ViewState["uID"] before it is handed to the
        /// password-policy repository.
        /// </summary>
        private string USERid = "";
        /// <summary>
        /// Raw IsMultiClient setting. The text "false" in any case hides the client controls, and
        /// "true" adds the ClientId row to dtMasterInfo.
        /// </summary>
        private string strIsMultiClient = "";
        /// <summary>
        /// Its sendMailAboutPassword result decides which audit text the first AddUpadteUser branch
        /// writes after adding a user.
        /// </summary>
        CLImport.TestMailImport tmi = new CLImport.TestMailImport();
        /// <summary>
        /// Comma-separated list from the DisallowedCharsInErpCodeForUserDetails setting. When it
        /// stays empty, the ERP code validator keeps the pattern it already has.
        /// </summary>
        private string specialCharacters = string.Empty;
        // Added for specific okta or password policy login
        private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Set when Page_Load redirects a user without rights. Postback event handlers run after
        /// Page_Load in the same request, so each handler checks this flag and returns at once.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs on every request in four stages: the access check; reading settings into the
        /// validator and fields; filling the controls, on the first request only; and enabling
        /// buttons from the role XML file. The order matters. The labels are set before fillCombo
        /// reads them. dtMasterInfo is stored in ViewState only on the first request, so a
        /// postback's handlers see the old values as first shown, not values read again from the
        /// database.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            // con serves only the single area-name lookup while a reader is open. objOdbcCon1
            // carries the settings reads and most of the record load. Both are closed in finally
            // blocks.
            string connectionString = "";
            connectionString = ConfigurationManager.AppSettings["connectionstring"];


            OdbcConnection con = new OdbcConnection(connectionString);
            OdbcConnection objOdbcCon1 = new OdbcConnection(connectionString);


            string strClientId = string.Empty;
            // The DBSR box starts hidden on every request and is shown again near the end when the
            // selected user type is "9".
            lblDBSR.Visible = false;
            txtDBSR.Visible = false;

            // The access check opens its own connection, objCon, so any failure here, including a
            // failed open, goes to the catch that sends the browser to a login page.
            try
            {
                //retrive current conniction string from webconfig
                OdbcConnection objCon = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                //current page path is stored in strPath variable
                string strPath = HttpContext.Current.Request.FilePath;
                //IF connection was not oepned then it is opened
                if (objCon.State == ConnectionState.Closed)
                {
                    objCon.Open();

                }

                // Returns a row only when the session's LoginId holds a right for the
                // CONTROLMASTER entry whose Url equals the request path with every slash removed.
                // For a path "/app/UserDetails.aspx", the Url searched is "appUserDetails.aspx".
                string strSQL1 = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
                                    "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = " +
                                    "(select top 1 Id from CONTROLMASTER where Url = ?)";
                // OdbcCommand object is created and strSql1 and objCon is passed to OdbcCommand constructor
                cm = new OdbcCommand(strSQL1, objCon);
                //user id is added to OdbcCommand variable
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                //page path is passed to OdbcCommand variable
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/", "");

                //objCmd Odbc cpmmand object is created
                OdbcCommand objCmd = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", objCon);
                //page path is passed to OdbcCommand variable
                objCmd.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/", "");
                //the page is a controlled page but the user has no rights for it
                if (((cm.ExecuteScalar()) == null) && ((objCmd.ExecuteScalar()) != null))
                {
                    // Access is refused only when the page is registered in CONTROLMASTER and the
                    // user has no matching right, so an unregistered page stays open. Redirect
                    // with false plus CompleteRequest avoids aborting the thread, but the page's
                    // event handlers still run; that is why isAccessDenied is set before
                    // returning.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();


                    isAccessDenied = true;
                    objCon.Close();
                    return;
                }
                //objCon is closed
                objCon.Close();
                exp.WriteToLog("UserDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Added for specific okta or password policy login
                if (IsOktaLogin)
                {
                    // Any exception during the check sends the browser to DefaultOkta.aspx when
                    // IsOktaLogin is set, and to DynamicLogin.html otherwise.
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                //catch the excption and write it into the file log                  
                exp.WriteToLog("UserDetails.aspx.cs :Page Load ", ex.ToString());
            }

            // Second stage: settings and, on the first request, the record itself. Any exception
            // here reaches the final catch of the method, which logs it and leaves the page only
            // partly filled.
            try
            {
                // ExecuteScalar returns null when no settings row exists and DBNull when its value
                // is null; the check below leaves specialCharacters empty in both cases.
                string sqlsc1 = "select name from settings where id = 'DisallowedCharsInErpCodeForUserDetails'"; 
                using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    using (OdbcCommand cmd = new OdbcCommand(sqlsc1, conn))
                    {
                        conn.Open();
                        object result = cmd.ExecuteScalar();
                        if (result != null && result != DBNull.Value)
                        {
                            specialCharacters = result.ToString();
                        }
                    }
                }
                // Builds a negated character class from the comma-separated list. The setting
                // "#,$,%" gives the pattern "^[^#$%]*$" and the message "#,$,% these special
                // characters are not allowed". Entries are appended as written, so characters such
                // as ], \ or - keep their special meaning inside the class.
                if (specialCharacters != "")
                {
                    string[] characters = specialCharacters.Split(',');
                    StringBuilder pattern = new StringBuilder("^[^");

                    foreach (string ch in characters)
                    {
                        pattern.Append(ch);
                    }
                    pattern.Append("]*$");
                    RegularExpressionValidator7.ValidationExpression = pattern.ToString();
                    RegularExpressionValidator7.ErrorMessage = specialCharacters + " these special characters are not allowed";
                }
                
                //define columns headings for DataTable named dtMasterInfo
                dtMasterInfo.Columns.Add("TableName");
                // Every later Rows.Add call passes its six values in the order in which these
                // columns are added.
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("GroupId");
                dtMasterInfo.Columns.Add("ControlName");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");
                //if connection is closed then open it
                if (objOdbcCon1.State == ConnectionState.Closed)
                {
                    // objOdbcCon1 opens once here and serves the rest of Page_Load; the finally
                    // block at the end of the method closes it.
                    objOdbcCon1.Open();
                }
                // select the string value of the query passed for settings which is password policy
                cm = new OdbcCommand("select name from settings where id = 'ApplyPasswordPolicy'", objOdbcCon1);
                // The query runs twice, once to test and once to read. A missing row leaves
                // strApplyPasswordPolicy empty.
                if (cm.ExecuteScalar() != null)
                {
                    strApplyPasswordPolicy = cm.ExecuteScalar().ToString();
                }
                //strLoginId is reinitialized by LoginId of the user
                strLoginId = (string)Session["LoginId"];
                //read only for the control of text box for txtAreaName
                txtAreaName.Attributes.Add("readonly", "readonly");
                //read only for the control of text box for txtReportingArea
                txtReportingArea.Attributes.Add("readonly", "readonly");

                // The scalar is cast to string, so a missing IsMultiClient row gives null; ToLower
                // then throws, and the final catch ends the load before the user record is read.
                OdbcCommand cmdMulClient = new OdbcCommand("select Name from settings where id='IsMultiClient'", objOdbcCon1);
                strIsMultiClient = (string)cmdMulClient.ExecuteScalar();
                //
                // client controls are hidden if the application is not multi client
                //
                if (strIsMultiClient.ToLower() == "false")
                {
                    ddlClientId.Visible = false;
                    lblClientId.Visible = false;
                }
                //In case of a new user the names are read for the selected ids
                if (Request.QueryString["id"] == "")
                {
                    //alert event not to be be enabled
                    btnAlertDetails.Enabled = false;
                    //string value of text box is verified to be empty
                    if (txtParent.Text == "")
                    {
                        // Add mode is signalled by an id parameter that is present but empty. A
                        // missing parameter reads as null, fails the == "" test and is handled
                        // like an edit. In add mode, when txtUserID holds an id but txtParent is
                        // empty, the parent name is read from USERMASTER.
                        string strSQL1 = "select name from usermaster where id = ?";
                        cm = new OdbcCommand(strSQL1, objOdbcCon1);
                        cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = txtUserID.Text;
                        // if a name is found then assign it to text box control of txtParent
                        if (cm.ExecuteScalar() != null)
                        {
                            // The query runs a second time to read the name it has just found.
                            txtParent.Text = cm.ExecuteScalar().ToString();
                        }
                    }
                    //string value of text box is verified to be empty
                    if (txtAreaName.Text == "")
                    {
                        // Same name lookup for the id held in txtAreaID, limited to SUBGROUPMASTER
                        // rows of the AREA group.
                        string strSQL1 = "select name from subgroupmaster where id = ? and groupid = 'AREA'";
                        cm = new OdbcCommand(strSQL1, objOdbcCon1);
                        cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = txtAreaID.Text;
                        // if a name is found then assign it to text box control of txtAreaName
                        if (cm.ExecuteScalar() != null)
                        {
                            txtAreaName.Text = cm.ExecuteScalar().ToString();
                        }
                    }
                    //string value of text box is verified to be empty
                    if (txtReportingArea.Text == "")
                    {
                        // Same lookup for the reporting area id held in txtRptAreaId.
                        string strSQL1 = "select name from subgroupmaster where id = ? and groupid = 'AREA'";
                        cm = new OdbcCommand(strSQL1, objOdbcCon1);
                        cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = txtRptAreaId.Text;
                        // if a name is found then assign it to text box control of txtReportingArea
                        if (cm.ExecuteScalar() != null)
                        {
                            txtReportingArea.Text = cm.ExecuteScalar().ToString();
                        }
                    }
                }

                //if page load is not a postback then
                if (!this.Page.IsPostBack)
                {
                    //control focus is set textbox of name
                    txtName.Focus();
                    //name and login of the user master are removed
                    Session.Remove("NameOfUserMaster");
                    // UpdateMaster sets these session keys after adding a user, and
                    // btnAlertDetails_Click reads them. Clearing them on a first request keeps
                    // values from an earlier add in the same session from being reused.
                    Session.Remove("LoginOfUserMaster");
                    //VisibleControl is made true
                    VisibleControl(true);
                    //Change the label for area and branch
                    lblArea.Text = umGen.getLabelName("AREA");
                    // The labels must be set before fillCombo runs, because it builds its "Select"
                    // placeholders from label text.
                    lblBranch.Text = umGen.getLabelName("BRANCH");
                    lblReportingArea.Text = "Reporting " + umGen.getLabelName("AREA");

                    //string containing usertype of the user is retrived with login id
                    string strSQL1 = "select type from usermaster where id = ?";
                    // Reads the type of the signed-in user, not of the user being edited. A
                    // missing row leaves type null, and fillCombo then uses its narrower lists.
                    cm = new OdbcCommand(strSQL1, objOdbcCon1);
                    cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;

                    //if a type is found then it is assigned
                    if (cm.ExecuteScalar() != null)
                    {
                        type = cm.ExecuteScalar().ToString();
                    }

                    fillCombo(type);

                    //id in querystring has a value
                    if (Request.QueryString["id"] != "")
                    {
                        try
                        {
                            // ErrorLocation and ErrorPosition are overwritten step by step, so the
                            // last position reached is left in the session.
                            Session["ErrorLocation"] = "UserDetails ASPX.CS, Page_Load Event";
                            Session["ErrorPosition"] = "Before OdbcConnection";
                            Session["ErrorPosition"] = "After OdbcConnection";

                            //string containing sql statement with user id which is  passed on querystring is stored in a variable
                            string strSQL = "SELECT DISTINCT Id,CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + '(CLOSED)' end as NAME, " +
                                                    "USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, UserMaster.Address, " +
                                                    "USERMASTER.Fax, USERMASTER.Password,USERMASTER.Type, BranchId, AreaId, IsActive, ERPCode " +
                                                    "FROM USERMASTER Where Id = ?";
                            // The NAME column gets the suffix "(CLOSED)" for inactive users. A
                            // user "X" with IsActive 0 loads as "X(CLOSED)", and that text becomes
                            // both txtName and the OldValue of the Name row.
                            cm = new OdbcCommand(strSQL, objOdbcCon1);
                            cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["id"];
                            // The reader keeps objOdbcCon1 busy until it is closed below, which is
                            // why the area lookup inside this block runs on con.
                            OdbcDataReader objReader = cm.ExecuteReader();
                            Session["ErrorPosition"] = "After ExecuteReader";

                            //For the passed usermaster Id read is true
                            if (objReader.Read())
                            {
                                // Each non-null column goes into its control and into
                                // dtMasterInfo, with the control's id as ControlName. UpdateMaster
                                // later finds that control by this id and reads the new value from
                                // it.
                                if (objReader["Name"] != System.DBNull.Value)
                                {
                                    txtName.Text = objReader["Name"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "Name", "", "txtName", objReader["Name"].ToString(), "");
                                }
                                if (objReader["Address"] != System.DBNull.Value)
                                {
                                    txtAddress.Text = objReader["Address"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "Address", "", "txtAddress", objReader["Address"].ToString(), "");
                                }
                                if (objReader["Pin"] != System.DBNull.Value)
                                {
                                    txtPin.Text = objReader["Pin"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "Pin", "", "txtPin", objReader["Pin"].ToString(), "");
                                }
                                if (objReader["TelePhone"] != System.DBNull.Value)
                                {
                                    txtPhone.Text = objReader["TelePhone"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "TelePhone", "", "txtPhone", objReader["TelePhone"].ToString(), "");
                                }
                                // Together with the check above, this adds the TelePhone row
                                // whether or not the column is null. A null value shows as an
                                // empty string, because DBNull converts to "".
                                if (objReader["TelePhone"] == System.DBNull.Value)
                                {
                                    txtPhone.Text = objReader["TelePhone"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "TelePhone", "", "txtPhone", objReader["TelePhone"].ToString(), "");
                                }
                                if (objReader["Fax"] != System.DBNull.Value)
                                {
                                    txtFax.Text = objReader["Fax"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "Fax", "", "txtFax", objReader["Fax"].ToString(), "");
                                }
                                if (objReader["Login"] != System.DBNull.Value)
                                {
                                    txtLogin.Text = objReader["Login"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "Login", "", "txtLogin", objReader["Login"].ToString(), "");
                                }

                                //Email field is assigned Email text box
                                if (objReader["EmailId"] != System.DBNull.Value)
                                {
                                    // Unlike the fields above, the EmailId row below is added even
                                    // when the column is null, with an empty OldValue.
                                    txtEmail.Text = objReader["EmailId"].ToString();
                                }
                                // row value is added in DATATABLE
                                dtMasterInfo.Rows.Add("USERMASTER", "EmailId", "", "txtEmail", objReader["EmailId"].ToString(), "");

                                // The ID row has no control, so UpdateMaster never takes its
                                // NewValue from the page. ID columns are written from the resolved
                                // user id instead.
                                if (objReader["ID"] != System.DBNull.Value)
                                {
                                    uid = objReader["ID"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "ID", "", "", objReader["ID"].ToString(), "");
                                }
                                // ddlUserType and ddlBranch are already bound by fillCombo. A
                                // stored value that is missing from the list makes SelectedValue
                                // throw, which is not an OdbcException, so the final catch ends
                                // the load.
                                if (objReader["Type"] != System.DBNull.Value)
                                {
                                    ddlUserType.SelectedValue = objReader["Type"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "Type", "", "ddlUserType", objReader["Type"].ToString(), "");
                                }
                                if (objReader["BranchId"] != System.DBNull.Value)
                                {
                                    ddlBranch.SelectedValue = objReader["Branchid"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "Branchid", "", "ddlBranch", objReader["Branchid"].ToString(), "");
                                }
                                // The AreaId is also kept in Session["AreaViewId"] for the before
                                // text. The stored value "INDIA" is looked up by NAME rather than
                                // by ID.
                                if (objReader["AreaId"] != System.DBNull.Value)
                                {
                                    Session["AreaViewId"] = objReader["AreaId"].ToString();

                                    //assign AreaViewId with respect to AreaId
                                    txtAreaID.Text = (string)Session["AreaViewId"];

                                    // Runs on con, because the reader still holds objOdbcCon1.
                                    con.Open();
                                    if (((string)Session["AreaViewId"] == "INDIA"))
                                    {
                                        strSQL = "SELECT NAME FROM SUBGROUPMASTER WHERE NAME= ?";
                                        cm = new OdbcCommand(strSQL, con);
                                        cm.Parameters.Add(new OdbcParameter("NAME", OdbcType.VarChar)).Value = Session["AreaViewId"];
                                    }
                                    else
                                    {
                                        strSQL = "SELECT NAME FROM SUBGROUPMASTER WHERE ID= ?";
                                        cm = new OdbcCommand(strSQL, con);
                                        cm.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = Session["AreaViewId"];
                                    }
                                    // Only a real value fills txtAreaName; both null and DBNull
                                    // leave the box as it was.
                                    object oArea = cm.ExecuteScalar();
                                    if (oArea != null && oArea != DBNull.Value)
                                    {
                                        txtAreaName.Text = oArea.ToString();
                                    }
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "AreaId", "", "txtAreaID", objReader["AreaId"].ToString(), "");

                                }

                                //getting value from data reader object for isactive field                             
                                IsActive = (bool)objReader["IsActive"];
                                // The cast to bool needs a non-null IsActive column. The OldValue
                                // recorded below is chkActive.Checked as text, "True" or "False".
                                if (IsActive)
                                {
                                    chkActive.Checked = true;                                    
                                }
                                else
                                {                                    
                                    chkActive.Checked = false;                                    
                                }
                                // row value is added in DATATABLE
                                dtMasterInfo.Rows.Add("USERMASTER", "IsActive", "", "chkActive", chkActive.Checked.ToString(), "");
                                if (objReader["ERPCode"] != System.DBNull.Value)
                                {
                                    txtERPCode.Text = objReader["ERPCode"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("USERMASTER", "ERPCode", "", "txtERPCode", objReader["ERPCode"].ToString(), "");
                                }
                                // Name is read a second time to add a CUSTOMERDIVISIONSALESMAN
                                // Salesman row. As a result UpdateMaster also builds a row for
                                // that table, and an edit updates it by UserId.
                                if (objReader["Name"] != System.DBNull.Value)
                                {
                                    txtName.Text = objReader["Name"].ToString();
                                    // row value is added in DATATABLE
                                    dtMasterInfo.Rows.Add("CUSTOMERDIVISIONSALESMAN", "Salesman", "", "txtName", objReader["Name"].ToString(), "");
                                }
                            }
                            // Closing the reader frees objOdbcCon1 for the commands that follow.
                            objReader.Close();
                            // Takes the first ClientId mapped to the user; the query runs a second
                            // time to read it.
                            cm = new OdbcCommand("select ClientMaster.ClientId from UserAreaMapping,ClientMaster where ClientMaster.ClientId=UserAreaMapping.ClientId and UserAreaMapping.UserId= ?", objOdbcCon1);
                            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = uid;
                            if (cm.ExecuteScalar() != null)
                                strClientId = cm.ExecuteScalar().ToString();
                            // The list is bound later by BindClientId. A SelectedValue set on an
                            // empty list is held and applied when the list is bound.
                            if (!string.IsNullOrEmpty(strClientId))
                                ddlClientId.SelectedValue = strClientId;
                            // Holds the loaded client, or an empty string when none is mapped;
                            // ddlClientId_SelectedIndexChanged overwrites it later.
                            Session["ClientId"] = strClientId;


                            DataSet dCombo = new DataSet();

                            // Rebuilds txtAreaID and txtAreaName from every UserAreaMapping row,
                            // replacing the single USERMASTER AreaId shown above.
                            string strSql1 = "select distinct UserAreaId As AreaId from Userareamapping where userid= ?";
                            cm = new OdbcCommand(strSql1, objOdbcCon1);
                            cm.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = uid;

                            OdbcDataAdapter tDAdapter = new OdbcDataAdapter(cm);
                            // A timeout of zero lets the command wait without limit.
                            tDAdapter.SelectCommand.CommandTimeout = 0;
                            tDAdapter.Fill(dCombo);

                            DataTable dComboTable = dCombo.Tables[0];

                            StringBuilder sb = new StringBuilder();
                            StringBuilder sb1 = new StringBuilder();
                            foreach (DataRow dRow in dComboTable.Rows)
                            {
                                // An area id with no SUBGROUPMASTER row makes o null, and
                                // o.ToString() then throws. That exception is not an
                                // OdbcException, so the final catch of the method logs it and the
                                // rest of the load is skipped.
                                strSQL = "SELECT NAME FROM SUBGROUPMASTER WHERE ID= ?";
                                cm = new OdbcCommand(strSQL, objOdbcCon1);
                                cm.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = dRow["AreaId"].ToString();
                                object o = cm.ExecuteScalar();

                                sb.Append("," + o.ToString());
                                sb1.Append("," + dRow["AreaId"].ToString());

                            }
                            // Each pass prepends a comma, so both lists start with one. Ids A1 and
                            // A2 named North and South give ",North,South" and ",A1,A2", which are
                            // trimmed to "North,South" and "A1,A2".
                            sb = new StringBuilder(sb.ToString().TrimStart(','));
                            sb1 = new StringBuilder(sb1.ToString().TrimStart(','));
                            txtAreaID.Text = sb1.ToString();
                            txtAreaName.Text = sb.ToString();


                            // Reporting Area                       

                            string strSqlReporting = "select AreaId from UserReportingArea where userid= ?";

                            // Reads the reporting area as the AreaId of the user's first
                            // UserReportingArea row. No row gives null, which is then sent as an
                            // empty id.
                            OdbcCommand objCmdReporting = new OdbcCommand(strSqlReporting, objOdbcCon1);
                            objCmdReporting.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = uid;
                            string strReporting = (string)objCmdReporting.ExecuteScalar();
                            // cm is whichever command ran last; its text and parameters are
                            // replaced here, so its earlier use does not matter. ODBC binds
                            // parameters by position, so the name "@ID" has no effect.
                            cm.CommandText = "SELECT NAME FROM SUBGROUPMASTER WHERE ID = ?";
                            cm.Parameters.Clear();
                            cm.Parameters.Add(new OdbcParameter("@ID", (strReporting == null ? "" : strReporting)));
                            object objReporting = cm.ExecuteScalar();
                            if (objReporting != null && objReporting != DBNull.Value)
                            {
                                txtReportingArea.Text = objReporting.ToString();
                                // The id box is filled only when a name was found, so an unknown
                                // id leaves both boxes as they were.
                                txtRptAreaId.Text = strReporting;
                            }
                            cm.Dispose();

                            //row value is added in DATATABLE
                            dtMasterInfo.Rows.Add("USERREPORTINGAREA", "AreaId", "", "txtRptAreaId", strReporting, "");

                            Session["ErrorPosition"] = "Before New OdbcConnection";
                            Session["ErrorPosition"] = "After New OdbcConnection";

                            //SQL statement for parent id with user id is stored in a variable
                            strSQL1 = "select parentid from organizationtree where userid= ?";
                            // The parent is read by the query-string id. When no ORGANIZATIONTREE
                            // row exists, txtUserID keeps its posted value, which is empty on a
                            // first request.
                            cm = new OdbcCommand(strSQL1, objOdbcCon1);
                            cm.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = Request.QueryString["id"];
                            OdbcDataReader DR = cm.ExecuteReader();
                            if (DR.Read())
                            {
                                //the session value of UserTreeId is reassigned parentid with string value
                                Session["UserTreeId"] = DR["parentid"].ToString();

                                // txtUserID holds the parent id in either case. For a type other
                                // than "2", the parent is shown by selecting it in ddlOtherType;
                                // otherwise its name is looked up for txtParent.
                                txtUserID.Text = (string)Session["UserTreeId"];
                                //for user types other than 2 the parent is chosen from the drop down
                                if (Convert.ToInt32(ddlUserType.SelectedValue) != 2)
                                {
                                    VisibleControl(false);
                                    ddlOtherType.SelectedValue = DR["parentid"].ToString();
                                }
                                else
                                {
                                    // The reader is closed before the name query reuses
                                    // objOdbcCon1.
                                    DR.Close();
                                    strSQL = "SELECT NAME FROM USERMASTER WHERE ID= ?";
                                    cm = new OdbcCommand(strSQL, objOdbcCon1);
                                    cm.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = Session["UserTreeId"];
                                    object oB = cm.ExecuteScalar();
                                    if (oB != null && oB != DBNull.Value)
                                    {
                                        //parent name is stored in text box control of txtParent
                                        txtParent.Text = oB.ToString();
                                    }

                                }
                            }
                            // row value is added in DATATABLE
                            dtMasterInfo.Rows.Add("ORGANIZATIONTREE", "parentid", "", "txtUserID", txtUserID.Text, "");

                            // Binds the client list after SelectedValue was set above, so the
                            // stored client becomes the selection.
                            BindClientId();

                            // The ClientId row exists only in multi-client setups. UpdateMaster
                            // writes it into each UserAreaMapping row, and without this row
                            // ClientId is written empty.
                            if (strIsMultiClient.ToLower() == "true")
                            {
                                // row value is added in DATATABLE
                                dtMasterInfo.Rows.Add("UserAreaMapping", "ClientId", "", "ddlClientId", ddlClientId.SelectedValue, "");
                            }
                            // row value is added in DATATABLE
                            dtMasterInfo.Rows.Add("UserAreaMapping", "UserId", "", "", Request.QueryString["id"], "");
                            // row value is added in DATATABLE
                            dtMasterInfo.Rows.Add("UserAreaMapping", "UserAreaId", "", "txtAreaID", txtAreaID.Text, "");

                            // Stored only on the first request. Later postbacks rebuild an empty
                            // dtMasterInfo in Page_Load and rely on this copy.
                            ViewState["dtMasterInfo"] = dtMasterInfo;

                            //values before the change are kept for the audit log
                            valuesBeforeOperation = "BEFORE CHANGES in UserDetails Record with Name=" + txtName.Text + ",Addres=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text + ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"];
                            // Page fields start empty on each request, so the before text is
                            // carried in the session to the save or delete postback.
                            Session["valuesBeforeOperation"] = valuesBeforeOperation;

                        }
                        catch (OdbcException exc)
                        {
                            exp.WriteToLog("UserDetails ASPX.CS, Page_Load Event", exc.ToString());
                        }
                        finally//Finally block is used  to close the database...
                        {
                            if (objOdbcCon1.State == ConnectionState.Open)
                            {
                                objOdbcCon1.Close();
                            }
                            if (con.State == ConnectionState.Open)
                            {
                                con.Close();
                            }

                        }
                        // lblMode shows the name as loaded, including any "(CLOSED)" suffix.
                        lblMode.Text = "Update : " + txtName.Text;
                    }//Update completed from here


                    //This Is second case of Page  Load when there is no id is passed...
                    else
                    {
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "Name", "", "txtName", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "Address", "", "txtAddress", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "Pin", "", "txtPin", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "TelePhone", "", "txtPhone", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "Fax", "", "txtFax", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "Login", "", "txtLogin", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "Password", "", "", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "EmailId", "", "txtEmail", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "ID", "", "", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "Type", "", "ddlUserType", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "Branchid", "", "ddlBranch", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "AreaId", "", "txtAreaID", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "IsActive", "", "chkActive", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERMASTER", "ERPCode", "", "txtERPCode", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("USERREPORTINGAREA", "AreaId", "", "txtRptAreaId", "", "");
                        // row value is added in DATATABLE
                        dtMasterInfo.Rows.Add("ORGANIZATIONTREE", "parentid", "", "txtUserID", "", "");

                        //row value is added in DATATABLE
                        if (strIsMultiClient.ToLower() == "true")
                        {
                            // The add rows mirror the edit rows with empty old values, so every
                            // field that is filled in counts as changed. The Password row appears
                            // only in this list; the password itself is generated from the table's
                            // PASSWORD column when UpdateMaster inserts.
                            dtMasterInfo.Rows.Add("UserAreaMapping", "ClientId", "", "ddlClientId", "", "");
                        }
                        // UserId has no control; the column walk in UpdateMaster fills UserId
                        // columns from the resolved new id.
                        dtMasterInfo.Rows.Add("UserAreaMapping", "UserId", "", "", "", "");
                        dtMasterInfo.Rows.Add("UserAreaMapping", "UserAreaId", "", "txtAreaID", "", "");

                        // Same ViewState hand-off as in the edit case, so the save postback reads
                        // these empty old values.
                        ViewState["dtMasterInfo"] = dtMasterInfo;

                        //delete button is hidden for a new user
                        btnDelete.Visible = false;
                        //text content are changed
                        lblMode.Text = "Add: New User";
                        // The same button serves add and update; the handler tells them apart by
                        // the empty id in the query string.
                        btnUpdate.Text = "Add";
                        BindClientId();
                    }//end of else
                }

                //the role access file of the logged in user is read
                XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                // The file is treeimgs\<login>RoleAccess.XML. A missing file throws, and the final
                // catch then skips the button and cache steps below. Setting XmlResolver to null
                // stops external references from being fetched.
                reader.XmlResolver = null;
                //white space is not returned by the reader
                reader.WhitespaceHandling = WhitespaceHandling.None;

                XmlDocument xd = new XmlDocument();
                xd.Load(reader);
                //close the reader object
                reader.Close();
                // AddWithChildren walks the document from the root element and adds each node
                // value it finds to lbNodes.
                XmlNode xnod = xd.DocumentElement;
                //all node values are added to the node list
                AddWithChildren(xnod, 1);

                //buttons are enabled as per the rights found in the node list
                foreach (ListItem itm in lbNodes.Items)
                {
                    // This loop only turns buttons on; it runs on every request, postbacks
                    // included.
                    switch (itm.ToString())
                    {
                        case "User - Edit":
                            btnUpdate.Enabled = true; //edit button is enabled
                            break;
                        case "User - Delete":
                            btnDelete.Enabled = true; //delete button is enabled
                            break;
                    }
                }
                // An expiry in the past plus no-cache tells browsers and proxies not to reuse a
                // stored copy of this page.
                Response.Buffer = true;
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";

                //dropdown of ddluseetype is check with string value of 9
                if (ddlUserType.SelectedValue.Trim()== "9")
                {
                    lblDBSR.Visible = true;
                    txtDBSR.Visible = true;
                }
            }
            catch (Exception excep)
            {
                exp.WriteToLog("UserDetails.aspx.cs :Add Update Operation ", excep.ToString());
            }
            finally
            {
                // Closes objOdbcCon1 whatever happened; the edit branch may already have closed it
                // in its own finally block.
                if (objOdbcCon1.State == ConnectionState.Open)
                {
                    objOdbcCon1.Close();
                    // the connection is closed
                }
            }

        }
        /// <summary>
        /// Adds the values of the XML node and its children to the node list
        /// </summary>
        /// <param name="xnod"></param>
        /// <param name="intLevel"></param>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            // Walks the tree depth-first in document order. For <Root><A>User - Edit</A></Root>,
            // Root and A are elements whose Value is null, so only the text node "User - Edit" is
            // added. Each call passes intLevel plus one to its children.
            string strText; //string variable is declared to hold the data value from node function


            // Text, comment and CDATA nodes all have a Value, so comment text is listed too.
            // Because whitespace handling is None, no whitespace nodes reach this point.
            strText = xnod.Value; //string with data is passed
            if (strText != null)
            {
                lbNodes.Items.Add(strText);  //string with data is added to listbox control
            }

            // If Element Node with children, process the children
            if ((xnod.NodeType == XmlNodeType.Element) && (xnod.HasChildNodes))
            {
                // Only elements with children recurse; every other node ends the walk at that
                // point.
                XmlNode xn;
                // This node has children, so recursively process them.
                //
                for (xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                    AddWithChildren(xn, intLevel + 1);

            }
        }


        /// <summary>
        /// InitializeComponent Methos Is used for initialization of components
        /// </summary>
        private void InitializeComponent()
        {
            this.txtPin.TextChanged += new System.EventHandler(this.txtPin_TextChanged);  //text change event of txtPin

            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);  //Click event of btnUpdate

            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);  //Click event of btnDelete

            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);  //Click event of btnCancel


            this.Load += new System.EventHandler(this.Page_Load);  //Load event is registered
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so its handlers, including Load mapped to
        /// Page_Load, are attached before the page raises those events.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();//componentinitailizer methos is invoked
            base.OnInit(e);//event args are inovked
        }

        /// <summary>
        /// Writes a script that closes the window, then drops the stored before text so that no
        /// later save in the session reuses it.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // the window is closed
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
            Session.Remove("valuesBeforeOperation");
        }

        /// <summary>
        /// Checks the area and, for each user type, the parent before calling AddUpadteUser. Type
        /// "2" needs a typed parent. Types 1 and 6 to 12 accept a typed parent or a drop-down
        /// choice. Type "0" gets a fixed parent id, and any other type saves directly. Each failure
        /// leaves a message of the form " value of &lt;label&gt; should not be empty ".
        /// </summary>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            exp.WriteToLog("btnUpdate_Click", "Start");
            // An area is required for every type; an empty box goes straight to the error branch
            // at the end.
            if (txtAreaName.Text.Length > 0)
            {
                // The alert button becomes usable as soon as a save is attempted with an area.
                btnAlertDetails.Enabled = true;
                //user type 2 needs a parent in the text box
                if (ddlUserType.SelectedValue.Trim() == "2")
                {
                    if (txtParent.Text.Length > 0)
                    {
                        lblErrorMsg.Text = "";
                        //invoke the function to get the column details,update it and save it in the database
                        AddUpadteUser();
                    }
                    else//if it is empty
                    {
                        lblErrorMsg.Text = " value of ";
                        
                            // TrimEnd(':') drops a trailing colon, so a label "Parent:" yields "
                            // value of Parent should not be empty ".
                            lblErrorMsg.Text = lblErrorMsg.Text + lblParrent.Text.TrimEnd(':')+" should not be empty ";
                        
                    }
                }//Value is 2 end here

                else if (ddlUserType.SelectedValue.Trim() == "1" || ddlUserType.SelectedValue.Trim() == "6" || ddlUserType.SelectedValue.Trim() == "7" || ddlUserType.SelectedValue.Trim() == "8" || ddlUserType.SelectedValue.Trim() == "9" || ddlUserType.SelectedValue.Trim() == "10" || ddlUserType.SelectedValue.Trim() == "11" || ddlUserType.SelectedValue.Trim() == "12")
                {
                    // Passes when a parent name was typed or ddlOtherType does not hold the value
                    // "Select Parent"; a typed name wins over the drop-down.
                    if (txtParent.Text.Length > 0 || ddlOtherType.SelectedValue.ToString() != ("Select Parent"))
                    {
                        if (txtParent.Text.Length > 0)
                        {
                            lblErrorMsg.Text = "";
                            //invoke the function to get the column details,update it and save it in the database
                            AddUpadteUser();
                        }
                        else
                        {
                            lblErrorMsg.Text = "";
                            // Copies the drop-down choice into txtParent and, through
                            // Session["UserTreeId"], into txtUserID, which is the value
                            // UpdateMaster writes as parentid.
                            txtParent.Text = ddlOtherType.SelectedItem.ToString();
                            Session["UserTreeId"] = ddlOtherType.SelectedValue.ToString();
                            txtUserID.Text = (string)Session["UserTreeId"];
                            AddUpadteUser();
                        }
                    }//end neste if
                    else
                    {
                        lblErrorMsg.Text = " value of ";
                            lblErrorMsg.Text = lblErrorMsg.Text + lblParrent.Text.TrimEnd(':') + " should not be empty ";
                        
                    }
                }
                else if (ddlUserType.SelectedValue.Trim() == "0")//If value for useur type is administrator then
                {
                    //As it is Systems Specification
                    txtUserID.Text = "000000000000001";
                    // The fixed id placed in txtUserID becomes the ORGANIZATIONTREE parentid for
                    // this type.
                    AddUpadteUser();
                    
                }
                else
                {
                    //invoke the function to get the column details,update it and save it in the database
                    AddUpadteUser();
                }
            }
            else
            {
                lblErrorMsg.Text = " value of ";
                //if the area is empty its label is added to the error message
                if (txtAreaName.Text.Length < 1)
                {
                    // Only an empty area reaches this branch. With a label "Area:", the text grows
                    // to " value of Area,", loses the comma, and ends as " value of Area should
                    // not be empty ".
                    lblErrorMsg.Text = lblErrorMsg.Text + lblArea.Text.TrimEnd(':') + ",";
                }
                if (lblErrorMsg.Text.EndsWith(","))
                {
                    lblErrorMsg.Text = lblErrorMsg.Text.TrimEnd(',');
                }
                lblErrorMsg.Text = lblErrorMsg.Text + " should not be empty ";
            }
        }

        /// <summary>
        /// Runs the save once btnUpdate_Click's checks pass. It reloads dtMasterInfo from
        /// ViewState, refuses a new parent that already holds CUSTOMERDIVISIONSALESMAN rows, and
        /// refuses a login used by another user. It then calls UpdateMaster between audit entries
        /// and, for a new user, registers the password. The two main branches differ in how the
        /// login is compared and how the password notice is sent.
        /// </summary>
        public void AddUpadteUser()
        {
            exp.WriteToLog("AddUpadteUser", "Start");
            OdbcConnection objOdbcCon = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["connectionstring"]);
            // Stays true unless UpdateMaster reports a failure; the add-success message below
            // depends on it.
            bool isOperationCompleted = true;
            string userId = string.Empty;
            try
            {
                //the parent validator is needed only for user type 2
                if (ddlUserType.SelectedValue.Trim() != "2")
                {
                    // Only user type "2" keeps the ReqParent validator; the other types get their
                    // parent from the drop-down or from a fixed id.
                    ReqParent.Enabled = false;
                }

                OdbcCommand cmdLogin;
                int count = 0;
                // isUpdate holds "0" for a new user and the edited id otherwise; it only appears
                // in the after text.
                string isUpdate = "0";
                // IsLoginUpdatable is true for an edit. It picks the "Add" or "Update" wording of
                // the audit rows and decides whether a password-policy entry is made.
                bool IsLoginUpdatable = false;
                int childUserCountBefOper = 0;
              
                string strQuery = string.Empty;

                if (this.ViewState["dtMasterInfo"] != null)
                {
                    // The copy stored by Page_Load on the first request; its OldValue column is
                    // the basis for the parent check and for UpdateMaster.
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                }
                if (ViewState["dtMasterInfo"] == null)
                {
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                }
                
                //Following if condition, is to check if paretn id of a user is changed or not. 
                //If it is changed, then check for child user id of selected user, because
                //assigning a child user id to his child is invalid, and if selected is still not valid by logic, a msg is shown
                DataRow[] dRowsForId = dtMasterInfo.Select("ColumnName = 'parentid'");
                // Example: the loaded parentid is P1 and txtUserID now holds P2. The
                // CUSTOMERDIVISIONSALESMAN rows whose userid is P2 are counted, and a count of 3
                // blocks the save with the "Selected parent is already assigned" message. An
                // unchanged or empty parent leaves the count at 0.
                if (dRowsForId.Length >= 1)
                {
                    userId = dRowsForId[0]["OldValue"].ToString();
                    if (!string.IsNullOrEmpty(txtUserID.Text))
                    {
                        if (userId != txtUserID.Text)
                        {
                            objOdbcCon.Open();
                            //strQueryCount -> query for count of child users if this user is assigned a parent.
                            strQuery = "select count(*) from customerdivisionsalesman where userid = ?";
                            cmdLogin = new OdbcCommand(strQuery, objOdbcCon);
                            cmdLogin.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = txtUserID.Text;
                            Object cnt = cmdLogin.ExecuteScalar();
                            if (cnt != null && cnt != DBNull.Value)
                            {
                                childUserCountBefOper = Convert.ToInt32(cnt.ToString());
                            }
                        }
                    }
                    //IF ENDS
                }

                // Both branches perform the same save. This one hashes the login for the duplicate
                // check when ColumnToEncrypt is LOGIN and mails the temporary password itself. The
                // other compares the login as typed and sends MailMessage through the
                // password-policy library.
                if (strApplyPasswordPolicy.ToUpper().Equals("FALSE"))
                {
                    exp.WriteToLog("strApplyPasswordPolicy", "False");
                    // QueryString keys are matched without regard to case, so "Id" here and "id"
                    // in Page_Load read the same value.
                    if (Request.QueryString["Id"] != "")
                    {
                        IsLoginUpdatable = true;
                        isUpdate = Request.QueryString["Id"];
                    }
                    try
                    {
                        Session["ErrorLocation"] = "UserDetails ASPX.CS, btnUpdate_Click Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection";
                        exp.WriteToLog("Check Duplicate", "Record");

                        if (objOdbcCon.State != System.Data.ConnectionState.Open)
                        {
                            objOdbcCon.Open();
                        }
                        
                        // The setting is read here and again in the test below; only the value
                        // LOGIN, in any case, switches the duplicate check to hashing.
                        cm = new OdbcCommand("select name from settings where id='ColumnToEncrypt'", objOdbcCon);
                        Object obj = cm.ExecuteScalar();
                        string enLogin = "";
                        //if the column having login id is to be encrypted then.....

                        if (cm.ExecuteScalar() != null && obj.ToString().ToUpper() == "LOGIN")
                        {
                            // The login is lower-cased and hashed as ASCII, and the 16 hash bytes
                            // become 32 lower-case hex characters. UpdateMaster stores a hashed
                            // login the same way, so this value can be compared with the stored
                            // column.
                            MD5 md5Hash = MD5.Create();
                            md5Hash.ComputeHash(Encoding.ASCII.GetBytes(txtLogin.Text.ToLower()));
                            byte[] hashBytes = md5Hash.Hash;
                            StringBuilder sbHash = new StringBuilder();
                            for (int i = 0; i < hashBytes.Length; i++)
                            {
                                sbHash.Append(hashBytes[i].ToString("x2"));
                            }
                            enLogin = sbHash.ToString();
                        }
                        else
                        {
                            enLogin = txtLogin.Text;
                        }
                        //strObjCount -> query for count from usermaster where login id and id which are not equal
                        string strObjCount = "select count(*) from usermaster where login= ? and id != ?";
                        strQuery = strObjCount;
                        cmdLogin = new OdbcCommand(strQuery, objOdbcCon);
                        cmdLogin.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = enLogin;
                        //user id is added to the OdbcCommand onject cmd
                        cmdLogin.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                        Object returnValue = cmdLogin.ExecuteScalar();
                        string strRetVal = "";
                        if (returnValue != null && returnValue != DBNull.Value)
                        {
                            strRetVal = returnValue.ToString();
                            exp.WriteToLog("Check if condition line 814", strRetVal);
                        }
                        else
                        {
                            strRetVal = returnValue.ToString();
                            exp.WriteToLog("Check if condition line 819", strRetVal);
                        }
                        // count stays 0 when the scalar gives no text, and also when an
                        // OdbcException is caught below; the save goes ahead in both cases.
                        if(strRetVal != "")
                        {
                            count = Convert.ToInt32(strRetVal);
                            exp.WriteToLog("Check if condition line 826", Convert.ToString(count));
                        }
                        if (objOdbcCon.State == System.Data.ConnectionState.Open)
                        {
                            objOdbcCon.Close();
                        }
                        Session["ErrorPosition"] = "After ExecuteScalar";
                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("UserDetails ASPX.CS, btnUpdate_Click Event", ex.ToString());
                    }
                    exp.WriteToLog("line no", "839");
                    //if no other user has this login
                    if (count == 0)
                    {
                        exp.WriteToLog("Count", "Condition true");
                        exp.WriteToLog("line no", "843");
                        if (childUserCountBefOper == 0)
                        {
                            // IsActive is taken from the checkbox only for the after text;
                            // UpdateMaster reads chkActive itself through dtMasterInfo.
                            if (chkActive.Checked)
                            {
                                IsActive = true;
                            }
                            else
                            {
                                IsActive = false;
                            }

                            // Each save is bracketed by "Logging in" and "Logging out" rows in the
                            // month audit table, worded "Add" or "Update" according to
                            // IsLoginUpdatable.
                            if (!IsLoginUpdatable) { WriteToSelsalixAuditLog("Logging in for User Add"); } else { WriteToSelsalixAuditLog("Logging in for User Update"); }

                            // Only an edit's first request sets this session value, so for an add
                            // it is normally null.
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            isOperationCompleted = UpdateMaster();
                            exp.WriteToLog("line no", "860");

                            // For a new user, isUpdate is still "0" here, so the text carries
                            // Id=0; the real new id exists only in ViewState["uID"].
                            valuesAfterOperation = "After Updated Record From UserDetails with Id=" + isUpdate + ",Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text + ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"] + ",IsActive="+ IsActive;
                            if (isOperationCompleted)
                            {
                                //for a new user the password policy entry is made
                                if (!IsLoginUpdatable)
                                {
                                    exp.WriteToLog("isUpdate condition line no 859", "true");
                                    try
                                    {
                                        // UpdateMaster left the saved user's id in
                                        // ViewState["uID"]; for an add it is the padded new id.
                                        USERid = ViewState["uID"].ToString();
                                        // With IsOktaLogin set, the repository call is skipped and
                                        // msg is forced to "successfully". A repository exception
                                        // does the same, so the mail step still runs in both
                                        // cases.
                                        if (IsOktaLogin)
                                        {
                                            msg = "successfully";
                                        }
                                        else
                                        {
                                            try
                                            {
                                                PasswordPolicyCL.PasswordPolicyRepository objPashwordPolicyRepository = new PasswordPolicyCL.PasswordPolicyRepository();
                                                objPashwordPolicyRepository.AddNewUserInPasswordPolicy(USERid, false, txtLogin.Text, txtName.Text, (string)ViewState["AutoTempPassword"], ref msg, ref MailMessage);
                                            }
                                            catch (Exception ex)
                                            {
                                                exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster but not in PaasswordPolicy tbl of PasswordPolicy ", ex.ToString());
                                                msg = "successfully";
                                            }
                                        }

                                        //created a user in password policy
                                        if (msg.Contains("successfully"))
                                        {
                                            exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy User get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");
                                            // Mails the plain temporary password that UpdateMaster
                                            // left in ViewState["AutoTempPassword"]; the result
                                            // only chooses which audit text is written.
                                            if (tmi.sendMailAboutPassword(txtEmail.Text, (string)ViewState["AutoTempPassword"], txtName.Text, txtLogin.Text) == true)
                                            {
                                                WriteToSelsalixAuditLog(" Password Mail Send SuccessFully");
                                            }
                                            else
                                            {
                                                WriteToSelsalixAuditLog(" Password Mail Sending Failed");
                                            }
                                        }
                                        else
                                        {
                                            // The repository's own message is logged in quotes
                                            // when it does not report success.
                                            exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy User ", "'" + msg + "'"); 

                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster but not in PaasswordPolicy tbl of PasswordPolicy ", ex.ToString());
                                    }
                                }
                                // The after text is logged only when UpdateMaster reported
                                // success; the else branch logs a fixed error text instead.
                                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                if (!IsLoginUpdatable) { WriteToSelsalixAuditLog("Logging out for User Add"); } else { WriteToSelsalixAuditLog("Logging out for User Update"); }

                                //Script is written to refresh the user list of the opener
                                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");

                                // Only an edit closes the window. After an add the window stays
                                // open, and the message below asks for alert details.
                                if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
                                {
                                    //web page window is closed programatically
                                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

                                }

                            }//ISUPDATE IS TRUE
                            else
                            {
                                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of usermaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                if (!IsLoginUpdatable) { WriteToSelsalixAuditLog("Logging out for User Add with Exception."); } else { WriteToSelsalixAuditLog("Logging out for User Update with Exception."); }
                            }
                        }
                        else
                        {
                            // Drops the last two characters of the PARTY label, so a label "X :"
                            // gives "X". A label shorter than two characters makes Substring
                            // throw, and the method's outer catch logs it.
                            string childUserLabel = umGen.getLabelName("PARTY");
                            childUserLabel = childUserLabel.Substring(0, childUserLabel.Length - 2);
                            lblErrorMsg.Text = "Selected parent is already assigned to " + childUserLabel + ".Please Select Another Parent.";
                        }

                        // Only a successful add with no parent conflict shows the added message;
                        // "Fill Alert Details" is appended to whatever lblErrorMsg already holds.
                        if (string.IsNullOrEmpty(Request.QueryString["ID"]) && isOperationCompleted && childUserCountBefOper == 0)
                        {
                            lblUpdateMessage.Text = "Added Succesfully.";
                            lblErrorMsg.Text = lblErrorMsg.Text + " Fill Alert Details ";
                            exp.WriteToLog("lblErrorMsg", "Fill Alert Details");
                        }

                    }
                    else
                    {
                        // The alert script is written straight into the response, ahead of the
                        // page markup.
                        Response.Write("<script language='javascript'> {window.alert('Login Id Allready Exists');}</script>");
                        exp.WriteToLog("alert", "Login Id Allready Exists");

                    }
                }
                else
                {
                    // Second branch: the same save, with the login compared as typed whatever
                    // ColumnToEncrypt says.
                    if (Request.QueryString["Id"] != "")
                    {
                        IsLoginUpdatable = true;
                        isUpdate = Request.QueryString["Id"];
                    }
                    try
                    {
                        Session["ErrorLocation"] = "UserDetails ASPX.CS, btnUpdate_Click Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection";
                        if (objOdbcCon.State != System.Data.ConnectionState.Open)
                        {
                            objOdbcCon.Open();
                        }
                        //strQueryCheckLogin -> checks the row count for login and id
                        string strQueryCheckLogin = "select count(*) from usermaster where login= ? and id != ?";
                        cmdLogin = new OdbcCommand(strQueryCheckLogin, objOdbcCon);
                        cmdLogin.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = txtLogin.Text;
                        cmdLogin.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                        // count(*) always returns one value, so ToString and the conversion
                        // succeed whenever the query itself runs.
                        count = Convert.ToInt32(cmdLogin.ExecuteScalar().ToString());
                        if (objOdbcCon.State == System.Data.ConnectionState.Open)
                        {
                            objOdbcCon.Close();
                        }
                        Session["ErrorPosition"] = "After ExecuteScalar";
                    }
                    catch (OdbcException ex)
                    {
                        // An OdbcException leaves count at 0, so the save continues, as in the
                        // first branch.
                        exp.WriteToLog("UserDetails ASPX.CS, btnUpdate_Click Event", ex.ToString());
                    }
                    if (count == 0)
                    {
                        if (childUserCountBefOper == 0)
                        {

                            if (!IsLoginUpdatable) { WriteToSelsalixAuditLog("Logging in for User Add"); } else { WriteToSelsalixAuditLog("Logging in for User Update"); }

                            areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            // Same UpdateMaster call as the first branch; it fills
                            // ViewState["uID"] and ViewState["AutoTempPassword"] for the steps
                            // below.
                            isOperationCompleted = UpdateMaster();

                            valuesAfterOperation = "After Updated Record From UserDetails with Id=" + isUpdate + ",Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text + ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"] + ",IsActive=" + IsActive;
                            if (isOperationCompleted)
                            {


                                if (!IsLoginUpdatable)
                                {

                                    try
                                    {
                                        USERid = ViewState["uID"].ToString();
                                        PasswordPolicyCL.PasswordPolicyRepository objPashwordPolicyRepository = new PasswordPolicyCL.PasswordPolicyRepository();
                                        // Unlike the first branch, the repository call always runs
                                        // here for a new user, and an exception from it skips the
                                        // mail.
                                        objPashwordPolicyRepository.AddNewUserInPasswordPolicy(USERid, false, txtLogin.Text, txtName.Text, (string)ViewState["AutoTempPassword"], ref msg, ref MailMessage);

                                        //created a user in password policy
                                        if (msg.Contains("successfully"))
                                        {
                                            exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");
                                            // Mail is sent only when the repository supplied a
                                            // MailMessage and the user has an email address.
                                            if (!string.IsNullOrEmpty(MailMessage) && txtEmail.Text != "")
                                            {
                                                PasswordPolicyCL.SelsalixDetails objPasswordPolicySelsalixDetails = new PasswordPolicyCL.SelsalixDetails();
                                                objPasswordPolicySelsalixDetails.SendMail(new PasswordPolicyCL.MailDetails() { ToEmailID = @txtEmail.Text, Subject = "Registration", MessageBody = @MailMessage });
                                            }
                                        }
                                        else
                                        {
                                            exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User ", "'" + msg + "'");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster but not in PaasswordPolicy tbl of PasswordPolicy ", ex.ToString());
                                    }
                                }
                                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                                if (!IsLoginUpdatable) { WriteToSelsalixAuditLog("Logging out for User Add"); } else { WriteToSelsalixAuditLog("Logging out for User Update"); }

                                //Script is written to refresh the user list of the opener

                                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");

                                if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
                                {
                                    //web page window is closed programatically

                                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

                                }
                            }//ISUPDATE IS TRUE
                            else
                            {
                                areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of usermaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                if (!IsLoginUpdatable) { WriteToSelsalixAuditLog("Logging out for User Add with Exception."); } else { WriteToSelsalixAuditLog("Logging out for User Update  with Exception."); }
                            }
                        }
                        else
                        {
                            string childUserLabel = umGen.getLabelName("PARTY");
                            childUserLabel = childUserLabel.Substring(0, childUserLabel.Length - 2);
                            lblErrorMsg.Text = "Selected parent is already assigned to " + childUserLabel + ".Please Select Another Parent";
                        }

                        //to add to the alert
                        if (string.IsNullOrEmpty(Request.QueryString["ID"]))
                        {

                            // For a new user this replaces lblErrorMsg, including any
                            // parent-conflict message set just above.
                            lblErrorMsg.Text = "Fill Aleart Details ";
                        }
                    }
                    else
                    {
                        Response.Write("<script language='javascript'> {window.alert('Login Id Allready Exists');} </script>");
                    }
                }
                // Removed only when no exception escaped, because the catch below does not reach
                // this step.
                Session.Remove("valuesBeforeOperation");
            }//Overall try
            catch (Exception excep)
            {
                exp.WriteToLog("UserDetails.aspx.cs :Add Update Operation ", excep.ToString());
            }
            finally
            {
                if (objOdbcCon.State == System.Data.ConnectionState.Open)
                {
                    objOdbcCon.Close();
                }
            }
        }//Function Overall ends

        public string DELETEUSERRECORD_command()
        {
            // Builds a scalar call with the id inside quotes, doubling any quote through SqlText;
            // an id "a'b" gives select dbo.DELETEUSERRECORD('a''b').
            return "select dbo.DELETEUSERRECORD('" + SqlText(Request.QueryString["Id"]) + "')";
        }

        /// <summary>
        /// Asks dbo.DELETEUSERRECORD whether the user may be removed, then deletes the rows keyed
        /// by uid inside one ODBC transaction. It records the removed values in the month audit
        /// table and removes the password-policy row over a separate SQL Server connection. The
        /// AreaTree audit calls receive only a connection string, not the transaction.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            //Deletes the user from USERMASTER, USERREPORTINGAREA, ORGANIZATIONTREE, FAVOURITEREPORTUSERS, CONTROLACCESSRIGHTS, USERAREAMAPPING and PUSER
            Session["ErrorLocation"] = "UserDetails ASPX.CS, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            OdbcConnection con = new OdbcConnection();
            SqlConnection conPwdPolicy = new SqlConnection();
            string connStringPwdPolicy = "";

            SqlCommand sqlCnd;
            OdbcCommand command;
            OdbcTransaction transaction = null;
            string strSql;
            string strChildCount = string.Empty;
            try
            {
                //retrive current conniction string from webconfig      
                con.ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                //database is open
                con.Open();

                //checks whether the user can be deleted
                OdbcCommand objCmd = new OdbcCommand(DELETEUSERRECORD_command(), con);
                //Timeout unlimited
                objCmd.CommandTimeout = 0;
                // A timeout of zero means no limit. A result of "1" blocks the delete; null,
                // DBNull or any other value lets it proceed.
                Object cnt = objCmd.ExecuteScalar();
                if (cnt != null && cnt != DBNull.Value)
                {
                    strChildCount = cnt.ToString();
                }
                //the user has children or parties assigned
                if (strChildCount == "1")
                {
                    //This user can not be deleted...
                    lblErrorMsg.Text = umGen.getLabelName("SALESMAN").Replace(":", "") + " have entry in UserHierarchy or " + umGen.getLabelName("PARTY").Replace(":", "") + " assigned to him. ";
                }
                else
                {
                    // This audit row is written before the transaction starts and does not depend
                    // on its outcome.
                    WriteToSelsalixAuditLog("Logging in for User Delete");

                    Session["ErrorPosition"] = "After OdbcConnection";
                    //begining of transaction will be carried out
                    transaction = con.BeginTransaction();
                    Session["ErrorPosition"] = "After BeginTransaction";

                    areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete";
                    string strDelSql = "DELETE FROM UserMaster WHERE Id= ?";
                    // Every delete is keyed by uid from ViewState, not by the query-string id, so
                    // it depends on Page_Load having loaded the user on the first request.
                    command = new OdbcCommand(strDelSql, con, transaction);
                    command.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = uid;

                    valuesAfterOperation = "After Deleted Record From UserMaster With Id" + uid;

                    command.ExecuteNonQuery();

                    areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    // Each dependent delete uses the same connection and transaction, so a failure
                    // in any of them also rolls back the UserMaster delete.
                    strSql = "DELETE FROM UserReportingArea where userid= ?";

                    OdbcCommand cmdQry1 = new OdbcCommand(strSql, con, transaction);
                    cmdQry1.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = uid;
                    cmdQry1.ExecuteNonQuery();

                    strSql = "DELETE FROM ORGANIZATIONTREE where userid= ?";

                    OdbcCommand cmdQry2 = new OdbcCommand(strSql, con, transaction);
                    cmdQry2.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = uid;
                    cmdQry2.ExecuteNonQuery();

                    strSql = "DELETE FROM FAVOURITEREPORTUSERS where userid= ?";

                    OdbcCommand cmdQry3 = new OdbcCommand(strSql, con, transaction);
                    cmdQry3.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = uid;
                    cmdQry3.ExecuteNonQuery();

                    strSql = "DELETE FROM CONTROLACCESSRIGHTS where userid= ?";

                    OdbcCommand cmdQry4 = new OdbcCommand(strSql, con, transaction);
                    cmdQry4.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = uid;
                    cmdQry4.ExecuteNonQuery();

                    strSql = "DELETE FROM UserAreaMapping where userid= ?";

                    OdbcCommand cmdQry5 = new OdbcCommand(strSql, con, transaction);
                    cmdQry5.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = uid;
                    cmdQry5.ExecuteNonQuery();

                    strSql = "DELETE FROM PUSER where userid= ?";

                    OdbcCommand cmdQry6 = new OdbcCommand(strSql, con, transaction);
                    cmdQry6.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = uid;
                    cmdQry6.ExecuteNonQuery();

                    strSql = "DELETE FROM PUSER where userid= ?";

                    OdbcCommand cmdQry7 = new OdbcCommand(strSql, con, transaction);
                    cmdQry7.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = uid;
                    cmdQry7.ExecuteNonQuery();

                    Session["ErrorPosition"] = "After ExecuteNonQuery For Delete";
                    //commit the transaction
                    transaction.Commit();

                    // As Page_Load built it, NewValue is empty, so the Delete log lists every
                    // non-empty old value.
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");

                    exp.WriteToLog("Start", "PasswordPolicy New Code");
                    // The password-policy table lives in the database named by ConStringPwdPolicy;
                    // its InitialCatalog is checked in sys.databases before the delete.
                    connStringPwdPolicy = System.Configuration.ConfigurationManager.ConnectionStrings["ConStringPwdPolicy"].ConnectionString;

                    SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connStringPwdPolicy);

                    string pwddbname = sb.InitialCatalog;

                    conPwdPolicy.ConnectionString = connStringPwdPolicy;

                    if (connStringPwdPolicy != "" && connStringPwdPolicy != null)
                    {
                        exp.WriteToLog("Line No :1368", connStringPwdPolicy);
                        try
                        {
                            conPwdPolicy.Open();
                            //Check database exists or not
                            strSql = "SELECT COUNT(*) FROM sys.databases WHERE name = @name";
                            sqlCnd = new SqlCommand(strSql, conPwdPolicy);
                            sqlCnd.Parameters.Add(new SqlParameter("@name", SqlDbType.VarChar)).Value = pwddbname;
                            int databaseExists = (int)sqlCnd.ExecuteScalar();
                            exp.WriteToLog("Line No :1394", Convert.ToString(databaseExists));
                            // Each check returns a count; zero skips the rest, so a missing
                            // database or table is not an error.
                            if (databaseExists > 0)
                            {
                                //Check table exists or not
                                strSql = "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @TABLE_NAME";
                                sqlCnd = new SqlCommand(strSql, conPwdPolicy);
                                sqlCnd.Parameters.Add(new SqlParameter("@TABLE_NAME", SqlDbType.VarChar)).Value = "PAASSWORDPOLICY";
                                //Returns if 1 or 0
                                int tableExits = (int)sqlCnd.ExecuteScalar();
                                exp.WriteToLog("Line No :1302", Convert.ToString(tableExits));
                                if (tableExits > 0)
                                {
                                    strSql = "DELETE FROM PAASSWORDPOLICY WHERE USERID= @USERID";
                                    sqlCnd = new SqlCommand(strSql, conPwdPolicy);
                                    sqlCnd.Parameters.Add(new SqlParameter("@USERID", SqlDbType.VarChar)).Value = uid;
                                    sqlCnd.ExecuteNonQuery();
                                    exp.WriteToLog("Line No :1309 ExecuteNonQuery", uid);
                                }
                            }
                        }
                        catch (SqlException ex)
                        {
                            // A SqlException here is logged, but the user rows are already
                            // committed, so the page still reports one record deleted.
                            exp.WriteToLog("UserDetails ASPX.CS, btnDelete_Click Event", ex.ToString());

                            WriteToSelsalixAuditLog("Delete Password Policy Block with Exception");
                        }
                        finally
                        {
                            if (conPwdPolicy.State == System.Data.ConnectionState.Open)
                            {
                                conPwdPolicy.Close();
                            }

                        }
                    }

                    WriteToSelsalixAuditLog("Logging out for User Delete");
                    Response.Write("One Record Deleted !");
                    //script is written to close the page and to refresh the user list
                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
                }
            }

            catch (OdbcException ex)
            {
                exp.WriteToLog("UserDetails ASPX.CS, btnDelete_Click Event", ex.ToString());
                // transaction is null when the failure came before BeginTransaction, for example
                // in the DELETEUSERRECORD call, and then there is nothing to roll back.
                if (transaction != null)
                {
                    transaction.Rollback();
                }

                WriteToSelsalixAuditLog("Logging out for User Delete with Exception");
                Response.Write("Can't Delete Record !" + ex.Message.ToString());
                lblErrorMsg.Text = "Error while Delete.";

            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
                // Runs on every path, so a failed delete also discards the before text.
                Session.Remove("valuesBeforeOperation");
            }
        }

        private void txtPin_TextChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Binds ddlBranch, ddlParent, ddlOtherType and ddlUserType. A usertype of "0" also offers
        /// users of type 0 as parents and type 0 itself in the type list. Each list gets a
        /// placeholder at index 0, which UpdateMaster reads as no selection.
        /// </summary>
        private void fillCombo(string usertype)
        {
            //branches are filled in the branch drop down
            ddlBranch.DataSource = umGen.FillDropDown(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRANCH'");
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // The placeholder drops the last two characters of lblBranch, so Page_Load must set
            // that label first; a label "X :" gives "Select X".
            ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));


            //users of type 1 and 2 are filled in the parent drop down
            string strSQL = "Select Id,Name FROM USERMASTER WHERE Type in('1','2') ORDER BY Name ";
            DataSet objds = umGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", strSQL);
            ddlParent.DataSource = objds;
            ddlParent.DataTextField = "Name";
            ddlParent.DataValueField = "Id";
            ddlParent.DataBind();

            // ddlParent's placeholder is fixed text rather than being built from a label.
            ddlParent.Items.Insert(0, "Select Parent");


            //code for user type coombo change
            if (usertype == "0")
            {
                // The two filters differ only by "and id != 0" inside the UserType subquery; users
                // of type 2 are left out in both.
                ddlOtherType.DataSource = umGen.FillDropDown(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "UserMaster where type in(select id from UserType where UserGroup = 'Selsalix Users') and type != 2 ");
            }
            else
            {
                ddlOtherType.DataSource = umGen.FillDropDown(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "UserMaster where type in(select id from UserType where UserGroup = 'Selsalix Users' and id != 0) and type != 2 ");
            }
            ddlOtherType.DataTextField = "Name";
            ddlOtherType.DataValueField = "id";
            ddlOtherType.DataBind();

            // Uses lblParrent's current text with the same two-character cut as the branch
            // placeholder.
            ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));

            if (usertype == "0")
            {
                ddlUserType.DataSource = umGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "UserType", "Select Id,UserName as Name from UserType where UserGroup = 'Selsalix Users'");
                ddlUserType.DataTextField = "Name";
                ddlUserType.DataValueField = "id";
                ddlUserType.DataBind();

                // Index 0 of ddlUserType is "Select Type"; UpdateMaster stores a null type when it
                // is still selected.
                ddlUserType.Items.Insert(0, "Select Type");
            }
            else
            {
                ddlUserType.DataSource = umGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "UserType", "Select Id,UserName as Name from UserType where UserGroup = 'Selsalix Users' and id != 0");
                ddlUserType.DataTextField = "Name";
                ddlUserType.DataValueField = "id";
                ddlUserType.DataBind();

                ddlUserType.Items.Insert(0, "Select Type");
            }
        }

        /// <summary>
        /// Returns the insert query for the monthly audit log table
        /// </summary>
        public static string getAuditLogQuery(String strTimeStamp)
        {
            // The table name is SelsalixAuditLog_ followed by the year-and-month stamp. The ten
            // placeholders are bound by position, so callers must add parameters in the listed
            // column order.
            return "insert into " +
                " SelsalixAuditLog_" + strTimeStamp + "" +
                "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
        }

        /// <summary>
        /// Generates a random password of the given length
        /// </summary>
        public static string GeneratePassword(int limit)
        {
            //string consists of digits and special characters
            string characters = "1 2 3 4 5 6 7 8 9 0 ! @ # $ % & ?";
            //small alphabets are added
            characters += " a b c d e f g h i j k l m n o p q r s t u v w x y z";
            //capital alphabets are added
            characters += " A B C D E F G H I J K L M N O P Q R S T U V W X Y Z";
            //the characters are split at the spaces
            String[] choices = characters.Split(' ');
            // Splitting at the spaces yields 69 choices: 10 digits and 7 symbols at indexes 0 to
            // 16, a to z at 17 to 42, and A to Z at 43 to 68.
            StringBuilder pwdBuilder = new StringBuilder();
            string choice = "";
            using (RandomNumberGenerator randerGenerator = RandomNumberGenerator.Create())
            {
                byte[] randomBytes = new byte[4];
                for (int i = 0; i < Convert.ToInt32(limit); i++)
                {
                    //a random character is chosen for each position
                    randerGenerator.GetBytes(randomBytes);
                    // Four random bytes read as an unsigned integer are reduced modulo 69. A draw
                    // of 1000 gives 1000 - 966 = 34, which is "r". A limit of 0 or less returns an
                    // empty string.
                    int index = (int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)choices.Length);
                    choice = choices[index];
                    pwdBuilder.Append(choice);
                }
            }
            return pwdBuilder.ToString();
        }

        /// <summary>
        /// Turns dtMasterInfo into SQL. It fills NewValue from the controls, builds one DataTable
        /// per target table shaped like that table's INFORMATION_SCHEMA columns, and walks every
        /// column to assemble INSERT column and value lists and an UPDATE SET list. The table
        /// writes share one transaction; the DBSR row, the customerdivisionsalesman parent list and
        /// the Puser row are written afterwards on separate commands. It leaves the resolved id in
        /// ViewState["uID"].
        /// </summary>
        private bool UpdateMaster()
        {
            // Only the DBSR insert failure and the outer catch set this to false.
            Boolean isOperationCompleted = true;
            string strPasswordIsLoginID = string.Empty;
            string controlName = string.Empty;
            string tableName = string.Empty;
            string strSql = string.Empty;
            DataSet dt = new DataSet();
            DataTable dt1;
            string strInto = string.Empty;
            string strValue = string.Empty;
            string strPuserInto = string.Empty;
            string strPuserValue = string.Empty;
            string strOldLogEntry = string.Empty;
            int nextID = 0;
            string strQry = string.Empty;
            string setQuery = string.Empty;
            string strPuserSet = string.Empty;
            string strChildCount = string.Empty;
            Boolean updParentIdList = false;
            string strParentIdList = string.Empty;
            string strMasterColumnWithBlankValue = string.Empty;
            Boolean chgAreaID = false;
            // Cleared so that only an area change made in this call leaves an area list in the
            // session.
            Session["AreaListIds"] = null;
            OdbcCommand cmd = new OdbcCommand();//DML
            OdbcCommand Objcmd;  //DQL
            OdbcTransaction transaction = null;
            OdbcConnection con = new OdbcConnection();
            con.ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

            try
            {
                // PasswordIsLoginID decides whether a new user's password is the login itself or a
                // random five-character string.
                strPasswordIsLoginID = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "SELECT name FROM settings WHERE id = 'PasswordIsLoginID'");
                if (ViewState["dtMasterInfo"] != null)
                {
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    //the new values are read from the controls
                    for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                    {
                        // A ControlName that matches no control, such as the empty name on the ID
                        // rows, leaves NewValue as it was stored.
                        controlName = (string)dtMasterInfo.Rows[i]["ControlName"];
                        Control txtCurrent = null;
                        txtCurrent = FindControl(controlName);
                        if (txtCurrent != null)
                        {
                            TextBox txtBox = txtCurrent as TextBox;
                            CheckBox chkBox = txtCurrent as CheckBox;
                            DropDownList ddlBox = txtCurrent as DropDownList;
                            if (txtBox != null)
                            {
                                TextBox tBox = (TextBox)txtCurrent;
                                dtMasterInfo.Rows[i]["NewValue"] = tBox.Text;
                            }
                            else if (chkBox != null)
                            {
                                CheckBox cBox = (CheckBox)txtCurrent;
                                if (cBox.Checked)
                                {
                                    // The checkbox is stored as the character '1' or '0'.
                                    dtMasterInfo.Rows[i]["NewValue"] = '1';
                                }
                                else
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = '0';
                                }
                            }
                            else if (ddlBox != null)
                            {
                                DropDownList ddl = (DropDownList)txtCurrent;
                                //the first item is the "Select" entry
                                if (ddl.SelectedIndex == 0)
                                {
                                    // Index 0 is the Select placeholder, so NewValue becomes null,
                                    // which reads back as an empty string.
                                    dtMasterInfo.Rows[i]["NewValue"] = null;
                                }
                                else
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = ddl.SelectedValue;
                                }

                            }
                        }

                    }//EndFor

                    // Reads the Puser column names, so that drPuser only collects values for
                    // columns Puser actually has.
                    strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'Puser'";
                    Objcmd = new OdbcCommand(strSql, con);
                    DataSet dsMstNames = umGen.NewFillCombo("", Objcmd);
                    DataTable dtPuser = new DataTable();
                    dtPuser.TableName = "Puser";

                    //the columns of Puser are added to the data table
                    for (int j = 0; j < dsMstNames.Tables[0].Rows.Count; j++)
                    {
                        dtPuser.Columns.Add((dsMstNames.Tables[0].Rows[j]["COLUMN_NAME"].ToString()));
                    }
                    DataRow drPuser = dtPuser.NewRow();

                    //Creating distinct row, from Master Info
                    DataView view = dtMasterInfo.DefaultView;
                    bool isDistinct = true;

                    string[] colNames = { "TableName" };

                    // One row per distinct TableName. Select below compares names without regard
                    // to case, so the upper-cased "USERAREAMAPPING" still finds the
                    // "UserAreaMapping" rows.
                    DataTable tblMaster = view.ToTable(isDistinct, colNames);

                    DataRow[] drMaster;
                    for (int rows = 0; rows < tblMaster.Rows.Count; rows++)
                    {
                        tableName = tblMaster.Rows[rows][0].ToString().ToUpper();
                        drMaster = dtMasterInfo.Select("TableName = '" + tableName + "'");

                        // dt1 gets every database column of the table, so the row built below can
                        // carry any of them. Column lookups by name also ignore case when only one
                        // column matches, which lets "Branchid" reach a BranchId column.
                        strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + tableName + "'";
                        DataSet dsMasterColumn = umGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", strSql);

                        dt1 = new DataTable();
                        dt1.TableName = tableName;
                        for (int t1 = 0; t1 < dsMasterColumn.Tables[0].Rows.Count; t1++)
                        {
                            dt1.Columns.Add(dsMasterColumn.Tables[0].Rows[t1]["COLUMN_NAME"].ToString());
                        }
                        if (drMaster.Length >= 1)
                        {
                            //different tables Handled separately
                            if (tableName.ToUpper().Contains("DETAILS"))
                            {
                                // For a table whose name contains DETAILS, each changed row
                                // becomes its own dt1 row with its column and GroupId set. The
                                // value is also copied into a Puser column named GroupId plus
                                // "Id", with Name and Alias read from subgroupmaster.
                                foreach (DataRow dr1 in drMaster)
                                {
                                    controlName = (string)dr1["ColumnName"];
                                    if (dr1["OldValue"].ToString().Trim() != dr1["NewValue"].ToString().Trim())
                                    {
                                        DataRow dr = dt1.NewRow();
                                        dr[controlName] = dr1["NewValue"].ToString();
                                        dr["GroupId"] = dr1["GroupId"].ToString();
                                        dt1.Rows.Add(dr);

                                        //the new value is set in Puser only if this exists in column
                                        string strColName = (string)dr1["GroupId"];
                                        if (drPuser.Table.Columns.Contains(strColName + "Id"))
                                        {
                                            drPuser[strColName + "Id"] = dr1["NewValue"];
                                            if ((string)dr1["NewValue"] != "")
                                            {
                                                string strQuery = "Select Name,Alias from subgroupmaster where id= ?";

                                                OdbcCommand cmdDS = new OdbcCommand(strQuery, con);
                                                cmdDS.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = (string)dr1["NewValue"];
                                                DataSet dsVal = umGen.NewFillCombo("", cmdDS);

                                                if (drPuser.Table.Columns.Contains(strColName))
                                                {
                                                    // Rows[0] assumes the id exists in subgroupmaster;
                                                    // an unknown id throws, and the outer catch returns
                                                    // false.
                                                    drPuser[strColName] = (string)dsVal.Tables[0].Rows[0]["Name"];
                                                }
                                                if (drPuser.Table.Columns.Contains(strColName + "Alias"))
                                                {
                                                    drPuser[strColName + "Alias"] = (string)dsVal.Tables[0].Rows[0]["Alias"];
                                                }

                                            }
                                        }

                                    }
                                }//Row closed
                            }
                            else if ((dt1.Columns.Contains("UserAreaId") && (tableName.ToUpper() == "USERAREAMAPPING")))
                            {
                                // Builds one UserAreaMapping row per id in the UserAreaId value,
                                // all sharing one ClientId, so "A1,A2" gives two rows. ClientId
                                // stays empty when no ClientId row exists.
                                string[] areaList = null;
                                string strClientId = string.Empty;
                                foreach (DataRow drUArea in drMaster)
                                {
                                    if (drUArea["ColumnName"].ToString().ToLower() == "userareaid")
                                    {
                                        //the area ids are separated by comma
                                        areaList = drUArea["NewValue"].ToString().Split(',');
                                    }
                                    if (drUArea["ColumnName"].ToString().ToLower() == "clientid")
                                    {
                                        strClientId = ((string)drUArea["NewValue"]);
                                    }
                                }

                                for (int areaCount = 0; areaCount < areaList.Length; areaCount++)
                                {
                                    //a row is added for each area
                                    DataRow dr = dt1.NewRow();
                                    // For a new user USERID is left unset here; the column walk
                                    // writes strQry into ID and USERID columns anyway.
                                    if (Request.QueryString["id"] != "")
                                    {
                                        dr["USERID"] = Request.QueryString["id"];
                                    }
                                    dr["USERAREAID"] = areaList[areaCount];
                                    dr["ClientId"] = strClientId;
                                    dt1.Rows.Add(dr);

                                }

                            }
                            else
                            {
                                // Every other table gets a single row holding only what changed.
                                // ID and USERID take the old value; AreaId, BranchId and Login
                                // have their own rules; any other changed column takes the new
                                // value, or "BLANK" when it was cleared.
                                DataRow dr = dt1.NewRow();

                                foreach (DataRow dr1 in drMaster)
                                {
                                    controlName = (string)dr1["ColumnName"];
                                    if (controlName.ToUpper() == "ID" || controlName.ToUpper() == "USERID")
                                    {
                                        dr[controlName] = (string)dr1["OldValue"];
                                    }
                                    else if ((controlName.ToUpper() == "AREAID") && (tableName.ToUpper() == "USERMASTER"))
                                    {
                                        // USERMASTER.AreaId keeps only the first id of the list.
                                        // With old "A1" and new "A1,A2", AreaId becomes "A1" and
                                        // Session["AreaListIds"] holds both ids; Puser AreaId
                                        // receives the whole list, and Area and AreaAlias come
                                        // from A1.
                                        if (dr1["OldValue"].ToString().Trim() != dr1["NewValue"].ToString().Trim())
                                        {
                                            string[] areaList = dr1["NewValue"].ToString().Split(',');
                                            dr[controlName] = areaList[0];
                                            Session["AreaListIds"] = areaList;
                                            if ((drPuser.Table.Columns.Contains("AreaId")) && (dt1.TableName.ToUpper() == "USERMASTER"))
                                            {
                                                drPuser["AreaId"] = (string)dr1["NewValue"];
                                                if (dr1["NewValue"].ToString() != "")
                                                {
                                                    string strQuerysgm = "Select Name,Alias from subgroupmaster where id= ?";

                                                    OdbcCommand cmdDS = new OdbcCommand(strQuerysgm, con);
                                                    cmdDS.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = areaList[0];
                                                    DataSet dsVal = umGen.NewFillCombo("", cmdDS);

                                                    if (drPuser.Table.Columns.Contains("Area"))
                                                    {
                                                        drPuser["Area"] = (string)dsVal.Tables[0].Rows[0]["Name"];
                                                    }
                                                    if (drPuser.Table.Columns.Contains("AreaAlias"))
                                                    {
                                                        drPuser["AreaAlias"] = (string)dsVal.Tables[0].Rows[0]["Alias"];
                                                    }

                                                }
                                            }
                                        }
                                    }
                                    else if ((controlName.ToUpper() == "BRANCHID") && (tableName.ToUpper() == "USERMASTER"))
                                    {
                                        // A changed branch id goes to USERMASTER and to Puser,
                                        // with Branch and BranchAlias read from subgroupmaster
                                        // when the new id is not empty.
                                        if (dr1["OldValue"].ToString().Trim() != dr1["NewValue"].ToString().Trim())
                                        {
                                            dr[controlName] = (string)dr1["NewValue"];
                                            drPuser["BranchId"] = (string)dr1["NewValue"];
                                            if (dr1["NewValue"].ToString() != "")
                                            {
                                                string strQuerysgm = "Select Name,Alias from subgroupmaster where id= ?";

                                                OdbcCommand cmdDS = new OdbcCommand(strQuerysgm, con);
                                                cmdDS.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = (string)dr1["NewValue"];
                                                DataSet dsVal = umGen.NewFillCombo("", cmdDS);

                                                if (drPuser.Table.Columns.Contains("Branch"))
                                                {
                                                    drPuser["Branch"] = (string)dsVal.Tables[0].Rows[0]["Name"];
                                                }
                                                if (drPuser.Table.Columns.Contains("BranchAlias"))
                                                {
                                                    drPuser["BranchAlias"] = (string)dsVal.Tables[0].Rows[0]["Alias"];
                                                }

                                            }
                                        }
                                    }
                                    else if ((controlName.ToUpper() == "LOGIN") && (tableName.ToUpper() == "USERMASTER"))
                                    {
                                        // con is closed if open and then reopened for this
                                        // settings read; it stays open for the later steps.
                                        if (con.State == ConnectionState.Open)
                                        {
                                            con.Close();
                                        }
                                        cm = new OdbcCommand("select name from settings where id='ColumnToEncrypt'", con);
                                        con.Open();
                                        Object obj = cm.ExecuteScalar();

                                        //if the column having login id is to be encrypted then.....
                                        if (cm.ExecuteScalar() != null && obj.ToString().ToUpper() == "LOGIN")
                                        {
                                            // When logins are hashed, an unchanged or empty login
                                            // leaves the Login cell null, so it drops out of the
                                            // SQL. A changed login is stored as the same
                                            // lower-cased MD5 hex that AddUpadteUser's duplicate
                                            // check uses.
                                            if ((dr1["OldValue"].ToString().Trim() != dr1["NewValue"].ToString().Trim()))
                                            {
                                                dr[controlName] = (string)dr1["NewValue"];
                                                if (dr1["NewValue"].ToString() != "")
                                                {
                                                    MD5 md5Hash = MD5.Create();
                                                    md5Hash.ComputeHash(Encoding.ASCII.GetBytes(txtLogin.Text.ToLower()));
                                                    byte[] pwdhashBytes = md5Hash.Hash;
                                                    StringBuilder pwdsbHash = new StringBuilder();
                                                    for (int ii = 0; ii < pwdhashBytes.Length; ii++)
                                                    {
                                                        pwdsbHash.Append(pwdhashBytes[ii].ToString("x2"));
                                                    }
                                                    dr["Login"] = pwdsbHash.ToString();
                                                }
                                            }
                                        }
                                        else
                                        {
                                                // Without hashing, the typed login is always
                                                // written, changed or not.
                                                dr["Login"] = txtLogin.Text;
                                        }
                                    }
                                    else if (dr1["OldValue"].ToString().Trim() != dr1["NewValue"].ToString().Trim())
                                    {
                                        // A cleared value becomes the marker "BLANK", which the
                                        // column walk turns into an empty string in the SET
                                        // clause. Puser's AreaId is left to the AreaId branch.
                                        if (!string.IsNullOrEmpty(dr1["NewValue"].ToString().Trim()))
                                        {
                                            dr[controlName] = (string)dr1["NewValue"];

                                            if (controlName.ToUpper() != "AREAID" && drPuser.Table.Columns.Contains(controlName))
                                            {
                                                drPuser[controlName] = (string)dr1["NewValue"];
                                            }
                                        }
                                        else
                                        {
                                            // BLANK can only arise when an old value existed,
                                            // which means an edit; old values are empty for an
                                            // add.
                                            dr[controlName] = "BLANK";

                                            if (controlName.ToUpper() != "AREAID" && drPuser.Table.Columns.Contains(controlName))
                                            {
                                                drPuser[controlName] = "BLANK";
                                            }
                                        }
                                    }
                                }
                                //add to the table
                                dt1.Rows.Add(dr);
                            }
                        }
                        //add all tables to the data set 
                        dt.Tables.Add(dt1);
                    }//end of loop for coutnter

                    dtPuser.Rows.Add(drPuser);

                    if (Request.QueryString["Id"] != "")
                    {
                        strQry = Request.QueryString["Id"];
                        ViewState["uID"] = strQry;
                    }
                    else
                    {
                        // For a new user the id comes from umGen.GetIntID for MAX(ID) and is
                        // padded to fifteen digits, so a result of 42 becomes "000000000000042".
                        strSql = "select MAX(ID) from USERMASTER";
                        nextID = umGen.GetIntID(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strSql, false);
                        strQry = nextID.ToString().Trim().PadLeft(15, '0');
                        strApplyPasswordPolicy = strQry;
                        ViewState["uID"] = strQry;
                    }

                    if (con.State == System.Data.ConnectionState.Open)
                    {
                        con.Close();
                    }

                    // The transaction starts on a freshly opened connection. ReadUncommitted lets
                    // the count queries below see rows that other sessions have not yet committed.
                    con.Open();
                    transaction = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                    cmd.Connection = con;
                    cmd.Transaction = transaction;

                    // Every row of every built table goes through the same column walk; a column
                    // can end up in the INSERT lists, in the SET list, in both or in neither.
                    for (int tableCount = 0; tableCount < dt.Tables.Count; tableCount++)
                    {
                        for (int rowCount = 0; rowCount < dt.Tables[tableCount].Rows.Count; rowCount++)
                        {
                            strInto = string.Empty;      //For insert query into
                            strValue = string.Empty;    //For values of insert query
                            setQuery = string.Empty;    //For set of update query
                            strOldLogEntry = "";  //Changed value for audit
                            for (int colCount = 0; colCount < dt.Tables[tableCount].Columns.Count; colCount++)
                            {
                                // Key columns always take strQry and never enter the SET list, so
                                // an update cannot change a key; USERID is also added to the Puser
                                // lists, once.
                                if (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "ID" || dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "USERID")
                                {

                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "'" + SqlText(strQry) + "',";

                                    if (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() != "ID" && drPuser.Table.Columns.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName) && !strPuserInto.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName))
                                    {
                                        strPuserInto = strPuserInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                        strPuserValue = strPuserValue + "'" + SqlText(strQry) + "',";
                                    }

                                }
                                else if (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "PASSWORD")
                                {
                                    // PASSWORD enters only the INSERT lists, so a password is set
                                    // when a row is inserted and never by an update.
                                    string pwdUserName = String.Empty;

                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    exp.WriteToLog("Info UserDetails.aspx.cs, UpdateMaster function Value of SELECT name FROM settings WHERE id = 'PasswordIsLoginID' shoud be True. actaul value is ", strPasswordIsLoginID);
                                    // Convert.ToBoolean accepts "true" or "false" in any case; any
                                    // other non-empty text throws and ends the save in the outer
                                    // catch.
                                    if (!string.IsNullOrEmpty(strPasswordIsLoginID) && Convert.ToBoolean(strPasswordIsLoginID.Trim()))
                                    {
                                        TextBox tBox = (TextBox)FindControl("txtLogin");
                                        pwdUserName = tBox.Text;
                                    }
                                    else
                                    {
                                        pwdUserName = GeneratePassword(5);
                                    }

                                    // The stored password is the MD5 hex of the plain text. The
                                    // plain text stays in ViewState["AutoTempPassword"] for the
                                    // password-policy entry and the mail.
                                    MD5 md5Hash = MD5.Create();
                                    md5Hash.ComputeHash(Encoding.ASCII.GetBytes(pwdUserName));
                                    byte[] pwdhashBytes = md5Hash.Hash;
                                    StringBuilder pwdsbHash = new StringBuilder();
                                    for (int i = 0; i < pwdhashBytes.Length; i++)
                                    {
                                        pwdsbHash.Append(pwdhashBytes[i].ToString("x2"));
                                    }

                                    string enPass = pwdsbHash.ToString();
                                    ViewState["AutoTempPassword"] = pwdUserName;
                                    strValue = strValue + "'" + enPass + "',";
                                }
                                else if (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "LASTEDITDATE")
                                {
                                    // The edit time comes from the database clock in both the
                                    // INSERT and the SET lists.
                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "getdate()" + ",";
                                    setQuery = setQuery + dt.Tables[tableCount].Columns[colCount].ColumnName + " = getdate(),";
                                    if (drPuser.Table.Columns.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName) && !strPuserInto.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName))
                                    {
                                        strPuserInto = strPuserInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                        strPuserValue = strPuserValue + "getdate()" + ",";
                                        strPuserSet = strPuserSet + dt.Tables[tableCount].Columns[colCount].ColumnName + " = getdate(),";
                                    }

                                }
                                else if ((Request.QueryString["Id"] != "") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "EDITEDBY"))
                                {
                                    // EditedBy records the session id and the user id joined by
                                    // "|", and is set only for edits.
                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                    setQuery = setQuery + dt.Tables[tableCount].Columns[colCount].ColumnName + " = '" + Session.SessionID + "|" + (string)Session["UserId"] + "',";

                                    if (drPuser.Table.Columns.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName) && !strPuserInto.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName))
                                    {
                                        strPuserInto = strPuserInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                        strPuserValue = strPuserValue + (string)Session["UserId"] + ",";
                                        strPuserSet = strPuserSet + dt.Tables[tableCount].Columns[colCount].ColumnName + " = '" + (string)Session["UserId"] + "',";
                                    }
                                }
                                else if ((Request.QueryString["Id"] == "") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "CREATEDBY"))
                                {
                                    // CreatedBy and CreatedDate apply only to new users and never
                                    // enter the SET list.
                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                    if (drPuser.Table.Columns.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName) && !strPuserInto.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName))
                                    {
                                        strPuserInto = strPuserInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                        strPuserValue = strPuserValue + (string)Session["UserId"] + ",";
                                    }
                                }
                                else if ((Request.QueryString["Id"] == "") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "CREATEDDATE"))
                                {
                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "getdate()" + ",";
                                    if (drPuser.Table.Columns.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName) && !strPuserInto.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName))
                                    {
                                        strPuserInto = strPuserInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                        strPuserValue = strPuserValue + "getdate()" + ",";
                                    }
                                }
                                else if ((Request.QueryString["Id"] != "") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "DELETEDBY"))
                                {
                                    // On an edit, the Deleted* and DeleteFlag cases enter only the
                                    // INSERT lists, so they reach the database only when an edit
                                    // inserts a row, such as a first reporting area.
                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                    if (drPuser.Table.Columns.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName) && !strPuserInto.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName))
                                    {
                                        strPuserInto = strPuserInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                        strPuserValue = strPuserValue + (string)Session["UserId"] + ",";
                                    }
                                }
                                else if ((Request.QueryString["Id"] != "") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "DELETEDDATE"))
                                {
                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "getdate()" + ",";
                                    if (drPuser.Table.Columns.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName) && !strPuserInto.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName))
                                    {
                                        strPuserInto = strPuserInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                        strPuserValue = strPuserValue + "getdate()" + ",";
                                    }
                                    exp.WriteToLog("function UpdateMaster()", "DELETEDDATE");
                                }

                                else if ((dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "CLIENTID"))
                                {
                                    // ClientId and UserAreaId are copied as stored, empty or not,
                                    // into the INSERT lists only. UserAreaMapping rows are always
                                    // inserted afresh, so no SET entry is needed.
                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "'" + SqlText((string)dt.Tables[tableCount].Rows[rowCount][colCount]) + "',";
                                    exp.WriteToLog("function UpdateMaster()", "CLIENTID");
                                }
                                else if ((dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "USERAREAID"))
                                {
                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "'" + SqlText((string)dt.Tables[tableCount].Rows[rowCount][colCount]) + "',";

                                }
                                else if ((Request.QueryString["Id"] != "") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "DELETEFLAG"))
                                {
                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "'1',";
                                    if (drPuser.Table.Columns.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName) && !strPuserInto.Contains(dt.Tables[tableCount].Columns[colCount].ColumnName))
                                    {
                                        strPuserInto = strPuserInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                        strPuserValue = strPuserValue + "'1'" + ",";
                                    }
                                    exp.WriteToLog("function UpdateMaster()", "DELETEFLAG");
                                }
                                else if ((Request.QueryString["Id"] == "") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "LOGINSTATUS"))
                                {
                                    // A new user's LoginStatus starts at 0.
                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "0" + ",";
                                }
                                else if (dt.Tables[tableCount].Rows[rowCount][colCount].ToString() != "")
                                {
                                    // Any non-empty parentid for ORGANIZATIONTREE sets
                                    // updParentIdList, which later refreshes the parent list in
                                    // customerdivisionsalesman and Puser.
                                    if ((dt.Tables[tableCount].TableName.ToUpper() == "ORGANIZATIONTREE") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "PARENTID"))
                                    {
                                        updParentIdList = true;
                                    }

                                    strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                    strValue = strValue + "'" + SqlText((string)dt.Tables[tableCount].Rows[rowCount][colCount]) + "',";

                                    string strName = (string)dt.Tables[tableCount].Rows[rowCount][colCount];

                                    if (strName == "BLANK")
                                    {
                                        //a blanked value is updated as an empty string
                                        strName = "";
                                    }

                                    // strOldLogEntry gathers "Column : value" pairs for the
                                    // auditlog row written after an edit's statement runs.
                                    strOldLogEntry = strOldLogEntry + dt.Tables[tableCount].Columns[colCount].ColumnName + " : " + dt.Tables[tableCount].Rows[rowCount][colCount].ToString() + ",";

                                    setQuery = setQuery + dt.Tables[tableCount].Columns[colCount].ColumnName + " = '" + SqlText(strName) + "',";
                                }
                                //blank values are taken only for the columns named in the settings
                                else
                                {
                                    // An empty cell joins the INSERT lists only when its column is
                                    // named in MasterColumnWithBlankValue. The setting is
                                    // upper-cased and wrapped in commas, so "Fax,Pin" becomes
                                    // ",FAX,PIN," and the column Pin matches ",PIN,". The setting
                                    // is read again for each empty cell.
                                    strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                    strMasterColumnWithBlankValue = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strSql);
                                    strMasterColumnWithBlankValue = strMasterColumnWithBlankValue.ToUpper();

                                    if (!(strMasterColumnWithBlankValue.StartsWith(",")))
                                    {
                                        strMasterColumnWithBlankValue = "," + strMasterColumnWithBlankValue;
                                    }
                                    if (!(strMasterColumnWithBlankValue.EndsWith(",")))
                                    {
                                        strMasterColumnWithBlankValue = strMasterColumnWithBlankValue + ",";
                                    }

                                    //if column is in master column with blank value

                                    if (strMasterColumnWithBlankValue.Contains("," + dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() + ","))
                                    {
                                        if ((dt.Tables[tableCount].TableName.ToUpper() == "ORGANIZATIONTREE") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "PARENTID"))
                                        {
                                            updParentIdList = true;
                                        }
                                        strInto = strInto + dt.Tables[tableCount].Columns[colCount].ColumnName + ",";
                                        strValue = strValue + "'" + SqlText(dt.Tables[tableCount].Rows[rowCount][colCount].ToString()) + "',";

                                        strOldLogEntry = strOldLogEntry + dt.Tables[tableCount].Columns[colCount].ColumnName + " : " + dt.Tables[tableCount].Rows[rowCount][colCount].ToString() + ",";

                                    }
                                }

                                // For a new user the name and login are kept, so that
                                // btnAlertDetails_Click can find the saved id again.
                                if (string.IsNullOrEmpty(Request.QueryString["Id"]))
                                {
                                    //name and login of a new user are kept in the session
                                    if ((dt.Tables[tableCount].TableName.ToUpper() == "USERMASTER") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "NAME"))
                                    {
                                        Session["NameOfUserMaster"] = (string)dt.Tables[tableCount].Rows[rowCount][colCount];
                                    }
                                    if ((dt.Tables[tableCount].TableName.ToUpper() == "USERMASTER") && (dt.Tables[tableCount].Columns[colCount].ColumnName.ToUpper() == "LOGIN"))
                                    {
                                        Session["LoginOfUserMaster"] = (string)dt.Tables[tableCount].Rows[rowCount][colCount];
                                    }
                                }
                            }//End for first row
                            //the trailing commas are removed
                            if (strInto.Length > 0)
                            {
                                // Each list ends with a comma; "Name,Pin," becomes "Name,Pin".
                                strInto = strInto.Substring(0, strInto.Length - 1);
                            }
                            if (strValue.Length > 0)
                            {
                                strValue = strValue.Substring(0, strValue.Length - 1);
                            }
                            if (setQuery.Length > 0)
                            {
                                setQuery = setQuery.Substring(0, setQuery.Length - 1);
                            }
                            if (strOldLogEntry.Length > 0)
                            {
                                strOldLogEntry = strOldLogEntry.Substring(0, strOldLogEntry.Length - 1);
                            }
                            //sql query is made blank
                            strSql = string.Empty;

                            //prevent from uwanted insert operation for reporting area
                            if (dt.Tables[tableCount].TableName.ToUpper() == "USERREPORTINGAREA" && (dt.Tables[tableCount].Rows[0]["AreaId"].ToString() == ""))
                            {
                                strInto = "";
                                setQuery = "";
                            }


                            //prevent from uwanted insert operation for organization tree
                            if (dt.Tables[tableCount].TableName.ToUpper() == "ORGANIZATIONTREE" && (dt.Tables[tableCount].Rows[0]["ParentId"].ToString() == ""))
                            {
                                strInto = "";
                                setQuery = "";
                            }
                            //Condition to check for insert or update
                            if (Request.QueryString["Id"] != "")
                            {
                                // Edit of a child table: the user's rows are counted, the row is
                                // inserted when there are none, and it is updated by UserId
                                // otherwise. DETAILS tables also match on groupid.
                                if ((dt.Tables[tableCount].TableName.ToUpper().Contains("DETAILS")) || (dt.Tables[tableCount].TableName.ToUpper() == "USERREPORTINGAREA") || (dt.Tables[tableCount].TableName.ToUpper() == "ORGANIZATIONTREE"))
                                {
                                    strChildCount = string.Empty;
                                    if ((dt.Tables[tableCount].TableName.ToUpper() == "USERREPORTINGAREA") || (dt.Tables[tableCount].TableName.ToUpper() == "ORGANIZATIONTREE"))
                                    {
                                        strSql = "select count(*) from " + dt.Tables[tableCount].TableName + " where userid = ?";
                                        Objcmd = new OdbcCommand(strSql, con, transaction);
                                        Objcmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = Request.QueryString["Id"].ToString();
                                    }
                                    else
                                    {
                                        strSql = "select count(*) from " + dt.Tables[tableCount].TableName + " where userid = ? and groupid = ?";
                                        Objcmd = new OdbcCommand(strSql, con, transaction);
                                        Objcmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = Request.QueryString["Id"].ToString();
                                        Objcmd.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = dt.Tables[tableCount].Rows[rowCount]["GroupId"].ToString();
                                    }
                                    Objcmd.CommandTimeout = 0;
                                    Object cntC = Objcmd.ExecuteScalar();

                                    if ((cntC != null) && (cntC != DBNull.Value))
                                    {
                                        strChildCount = cntC.ToString();
                                    }
                                    //sql query to make blank
                                    strSql = string.Empty;
                                    //no row exists yet, so it is inserted
                                    if (strChildCount == "0")
                                    {
                                        // An insert needs a column list; without one it is skipped
                                        // and strSql stays empty.
                                        if (strInto != "")
                                        {
                                            strSql = "Insert into " + dt.Tables[tableCount].TableName + " (" + strInto + ") Values(" + strValue + ") ";
                                            Objcmd = new OdbcCommand(strSql, con, transaction);
                                        }
                                    }
                                    else
                                    {
                                        if (setQuery != "")
                                        {
                                            if ((dt.Tables[tableCount].TableName.ToUpper() == "USERREPORTINGAREA") || (dt.Tables[tableCount].TableName.ToUpper() == "ORGANIZATIONTREE") || (dt.Tables[tableCount].TableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN"))
                                            {
                                                strSql = "Update " + dt.Tables[tableCount].TableName + " set " + setQuery + " where UserId= ?";
                                                Objcmd = new OdbcCommand(strSql, con, transaction);
                                                Objcmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                                            }
                                            else
                                            {
                                                strSql = "Update " + dt.Tables[tableCount].TableName + " set " + setQuery + " where UserId= ? and groupid = ?";
                                                Objcmd = new OdbcCommand(strSql, con, transaction);
                                                Objcmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                                                Objcmd.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = dt.Tables[tableCount].Rows[rowCount]["GroupId"].ToString();
                                            }
                                        }

                                    }

                                }
                                else//Else Here.....For Master....
                                {

                                    // Master tables are updated by Id, except
                                    // CUSTOMERDIVISIONSALESMAN, which is updated by UserId; the
                                    // statement runs in the shared step below.
                                    if (setQuery != "")
                                    {
                                        if (dt.Tables[tableCount].TableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                                        {
                                            strSql = "Update " + dt.Tables[tableCount].TableName + " set " + setQuery + " where UserId= ?";
                                            Objcmd = new OdbcCommand(strSql, con, transaction);
                                            Objcmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                                        }
                                        else
                                        {
                                            strSql = "Update " + dt.Tables[tableCount].TableName + " set " + setQuery + " where Id= ?";
                                            Objcmd = new OdbcCommand(strSql, con, transaction);
                                            Objcmd.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                                        }
                                    }

                                    // UserAreaMapping is replaced. The first row deletes all of
                                    // the user's mappings and then inserts itself, and later rows
                                    // only insert, so ids A1 and A2 end up as exactly those two
                                    // rows. strSql is then cleared so the shared step does not run
                                    // anything more.
                                    if (dt.Tables[tableCount].TableName.ToUpper() == "USERAREAMAPPING")
                                    {
                                        if (!chgAreaID)
                                        {

                                            strSql = "Delete UserAreaMapping where UserId= ?";
                                            Objcmd = new OdbcCommand(strSql, con, transaction);
                                            Objcmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                                            Objcmd.CommandTimeout = 0;
                                            Objcmd.ExecuteNonQuery();

                                            strSql = "Insert into " + dt.Tables[tableCount].TableName + " (" + strInto + ") Values(" + strValue + ") ";
                                            chgAreaID = true;
                                            Objcmd = new OdbcCommand(strSql, con, transaction);
                                            Objcmd.CommandTimeout = 0;
                                            Objcmd.ExecuteNonQuery();
                                        }
                                        else
                                        {
                                            strSql = "Insert into " + dt.Tables[tableCount].TableName + " (" + strInto + ") Values(" + strValue + ") ";
                                            Objcmd = new OdbcCommand(strSql, con, transaction);
                                            Objcmd.CommandTimeout = 0;
                                            Objcmd.ExecuteNonQuery();
                                        }

                                        strSql = string.Empty;
                                    }
                                }
                            }
                            else//Else for insert operation because no data is gettiing updated since id is null...
                            {
                                // New user: every table that has a column list is inserted at
                                // once, inside the transaction.
                                if (strInto != "")
                                {
                                    strSql = "Insert into " + dt.Tables[tableCount].TableName + " (" + strInto + ") Values(" + strValue + ") ";
                                    exp.WriteToLog("CLogin Class, Check Function ", "Query:" + strSql);
                                    Objcmd = new OdbcCommand(strSql, con, transaction);
                                    Objcmd.CommandTimeout = 0;
                                    Objcmd.ExecuteNonQuery();
                                }
                                strSql = string.Empty;
                            }
                            //If String is not equals to empty
                            if (strSql != "")
                            {
                                Objcmd.CommandTimeout = 0;
                                Objcmd.ExecuteNonQuery();
                                if (!string.IsNullOrEmpty(strOldLogEntry))
                                {
                                    //the changed values are written to the audit log
                                    strOldLogEntry = "Insert " + dt.Tables[tableCount].TableName + " through UserDetails page with values," + strOldLogEntry;
                                    strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?, ?, ?,convert(varchar,getdate(),120))";

                                    Objcmd = new OdbcCommand(strSql, con, transaction);

                                    Objcmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                                    Objcmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];


                                    Objcmd.Parameters.Add(new OdbcParameter("LogOfChanges", OdbcType.VarChar)).Value = strOldLogEntry;

                                    Objcmd.ExecuteNonQuery();
                                }
                            }
                        }//Row closed
                    }//Table closed

                    //When User Type = DBSR
                    if (ddlUserType.SelectedValue.Trim() == "9")
                    {
                        // The DBSR row is written over a new connection outside the transaction. A
                        // failure marks the result false, but the transaction below still commits.
                        string strDbsrSql = string.Empty;
                        con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                        try//This try is for DBSR insertion..
                        {
                            // The next id is the highest ID plus one, or 1 when ReturnScaler gives
                            // an empty string; a highest ID of 41 gives 42.
                            string findmaxid = "SELECT TOP(1) ID FROM DistributorSalesRepresentativeMaster ORDER BY 1 DESC";
                            string strNextId = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], findmaxid);

                            if (strNextId == "")
                            {
                                strNextId = "1";
                            }
                            else
                            {
                                int iNextId = Convert.ToInt32(strNextId) + 1;
                                strNextId = iNextId.ToString();
                            }

                            if (con.State == System.Data.ConnectionState.Open)
                            {
                                con.Close();
                            }
                            con.Open();
                            strDbsrSql = "Insert into DistributorSalesRepresentativeMaster(Id,DistributorId,UserId,IsActive,CreatedById,CreatedDateTime,EditedById,EditedDateTime) values(?, ?, ?, ?, ?, ?, ?,?)";
                            Objcmd = new OdbcCommand(strDbsrSql, con);
                            Objcmd.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = strNextId;
                            Objcmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = hdfid.Value;
                            Objcmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = ViewState["uID"];
                            Objcmd.Parameters.Add(new OdbcParameter("IsActive", OdbcType.VarChar)).Value = true;
                            Objcmd.Parameters.Add(new OdbcParameter("CreatedById", OdbcType.VarChar)).Value = strLoginId;
                            Objcmd.Parameters.Add(new OdbcParameter("CreatedDateTime", OdbcType.VarChar)).Value = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss");
                            Objcmd.Parameters.Add(new OdbcParameter("EditedById", OdbcType.VarChar)).Value = null;
                            Objcmd.Parameters.Add(new OdbcParameter("EditedDateTime", OdbcType.VarChar)).Value = null;
                            Objcmd.ExecuteNonQuery();
                            con.Close();

                        }//Inner Try Ends That Is for Insertion of DBSR
                        catch (Exception excep)
                        {

                            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", excep.Message + ' ' + excep.StackTrace);
                            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", strDbsrSql);
                            isOperationCompleted = false;
                            lblErrorMsg.Text = "Error while updating DBSR data,please contact admin.";
                        }
                    }

                    // Commits the table writes; every step after this runs outside the
                    // transaction.
                    transaction.Commit();
                    if (con.State == System.Data.ConnectionState.Open)
                    {
                        con.Close();
                    }

                    // NewValue is now filled, so this logs the differences as an Update for an
                    // edit and as an Insert for an add.
                    SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "");

                    //the salesman name and parent list are changed in customerdivisionsalesman
                    if (updParentIdList)
                    {
                        // FOR XML PATH joins the UserCode values from dbo.fnGetUserParent as
                        // "U1,U2,", and SUBSTRING keeps at most 4000 characters; the result and
                        // the current name are written to customerdivisionsalesman.
                        strParentIdList = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + SqlText(strQry) + "') FOR XML PATH('')),0,4000)");
                        con.Open();
                        strSql = "Update customerdivisionsalesman set salesman= ?,ParentIdList= ? where userid= ?";
                        Objcmd = new OdbcCommand(strSql, con);
                        Objcmd.Parameters.Add(new OdbcParameter("salesman", OdbcType.VarChar)).Value = txtName.Text.Trim();
                        Objcmd.Parameters.Add(new OdbcParameter("ParentIdList", OdbcType.VarChar)).Value = strParentIdList;
                        Objcmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = strQry;
                        Objcmd.ExecuteNonQuery();
                    }

                    string strValues = "";

                    strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                    // Builds the Puser statement from drPuser. Non-empty values enter both the
                    // INSERT and SET lists; empty ones enter the INSERT lists only when listed in
                    // MasterColumnWithBlankValue. These lists continue the ones started in the
                    // column walk.
                    for (int j = 0; j < drPuser.Table.Columns.Count; j++)
                    {
                        strValues = drPuser.Table.Rows[0][j].ToString();
                        if (strValues != "")
                        {
                            strPuserInto = strPuserInto + drPuser.Table.Columns[j].ColumnName + ",";
                            strPuserValue = strPuserValue + "'" + SqlText(drPuser.Table.Rows[0][j].ToString()) + "',";
                            strPuserSet = strPuserSet + drPuser.Table.Columns[j].ColumnName + " = '" + SqlText(drPuser.Table.Rows[0][j].ToString()) + "',";
                        }
                        else
                        {

                            strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            strMasterColumnWithBlankValue = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strSql);
                            strMasterColumnWithBlankValue = strMasterColumnWithBlankValue.ToUpper();

                            if (!(strMasterColumnWithBlankValue.StartsWith(",")))
                            {
                                strMasterColumnWithBlankValue = "," + strMasterColumnWithBlankValue;
                            }
                            if (!(strMasterColumnWithBlankValue.EndsWith(",")))
                            {
                                strMasterColumnWithBlankValue = strMasterColumnWithBlankValue + ",";
                            }

                            //if column is in master column with blank value
                            if (strMasterColumnWithBlankValue.Contains("," + drPuser.Table.Columns[j].ColumnName.ToUpper() + ","))
                            {
                                strPuserInto = strPuserInto + drPuser.Table.Columns[j].ColumnName + ",";
                                strPuserValue = strPuserValue + "'" + SqlText(drPuser.Table.Rows[0][j].ToString()) + "',";
                            }
                        }
                    }

                    if (strPuserInto.Length > 0)
                    {
                        strPuserInto = strPuserInto.Substring(0, strPuserInto.Length - 1);
                    }
                    if (strPuserValue.Length > 0)
                    {
                        strPuserValue = strPuserValue.Substring(0, strPuserValue.Length - 1);
                    }
                    if (strPuserSet.Length > 0)
                    {
                        strPuserSet = strPuserSet.Substring(0, strPuserSet.Length - 1);
                    }

                    // Edit: Puser is updated by UserId when any SET entry exists, with
                    // ParentIdList added, without its trailing comma, if the parent changed.
                    if (Request.QueryString["Id"] != "")
                    {
                        if (strPuserSet != "")
                        {
                            if (updParentIdList)
                            {
                                strParentIdList = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + SqlText(Request.QueryString["Id"]) + "') FOR XML PATH('')),0,4000)");
                                strParentIdList = strParentIdList.TrimEnd(',');
                                strPuserSet = strPuserSet + ",ParentIdList='" + SqlText(strParentIdList) + "' ";
                            }
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            strSql = "Update Puser set " + strPuserSet + " where UserId= ?";

                            Objcmd = new OdbcCommand(strSql, con);
                            Objcmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                            Objcmd.CommandTimeout = 0;
                            Objcmd.ExecuteNonQuery();
                            strSql = string.Empty;
                        }
                    }
                    else
                    {
                        // Add: a Puser row is inserted when any column was gathered, with
                        // ParentIdList added when a parent was set.
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        if (strPuserInto != "")
                        {
                            if (updParentIdList)
                            {
                                strParentIdList = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + SqlText(strQry) + "') FOR XML PATH('')),0,4000)");
                                strPuserInto = strPuserInto + ",ParentIdList";
                                strPuserValue = strPuserValue + ",'" + SqlText(strParentIdList) + "'";
                            }
                            strSql = "Insert into Puser (" + strPuserInto + ") Values(" + strPuserValue + ") ";
                            Objcmd = new OdbcCommand(strSql, con);
                        }
                    }

                    if (!string.IsNullOrEmpty(strSql))
                    {
                        Objcmd.CommandTimeout = 0;
                        int r = Objcmd.ExecuteNonQuery();
                        // ExecuteNonQuery returns -1 for statements without a row count. A result
                        // of 0 means no Puser row matched; it only sets a message and does not
                        // fail the save.
                        if (r <= 0 && r != -1)
                        {
                            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master puser.");
                            lblErrorMsg.Text = "Error while updating posted data,please contact admin.";
                        }
                    }
                }
                else
                {
                    // Without dtMasterInfo in ViewState nothing is written, and the method still
                    // returns true.
                    lblErrorMsg.Text = "Error while updating data,please contact admin.";
                }
            }
            catch (Exception excep)
            {
                exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", excep.Message + ' ' + excep.StackTrace);
                exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", strSql);
                isOperationCompleted = false;
                // transaction is null when the failure came before BeginTransaction.
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
            return isOperationCompleted;
        }

        /// <summary>
        /// This function reads the columns of the posted master Puser
        /// </summary>
        /// <returns></returns>
        private bool CreteUpdatePostedMaster()
        {
            // Reads Puser's column names into a local table and returns true; the table is neither
            // kept nor returned.
            bool isOperationCompleted = true;
            string strSql = string.Empty;

            strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'Puser'";
            DataSet dsMstNames = umGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", strSql);
            DataTable dtPuser = new DataTable();
            dtPuser.TableName = "Puser";
            for (int j = 0; j < dsMstNames.Tables[0].Rows.Count; j++)
            {
                dtPuser.Columns.Add((dsMstNames.Tables[0].Rows[j]["COLUMN_NAME"].ToString()));
            }


            return isOperationCompleted;

        }

        /// <summary>
        /// Returns the insert query for the monthly audit log table
        /// </summary>
        /// <param name="strTimeStamp"></param>
        public static string getQueryAuditlog(string strTimeStamp)
        {
            // Returns the same ten-placeholder insert as getAuditLogQuery for the month table
            // named by strTimeStamp; the parameters bind by position.
            return "insert into " +
                "SelsalixAuditLog_" + strTimeStamp + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
        }

        /// <summary>
        /// Writes one free-text row to the month audit table. The database builds the suffix as
        /// four year digits plus a two-digit month, so month 3 gives "03" and month 11 stays "11".
        /// When INFORMATION_SCHEMA shows no such table, prCreateMonthWiseTables is run first. Any
        /// exception is logged and swallowed, so auditing cannot stop the caller.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            string strQry = string.Empty;
            try
            {
                string strDateTimeStamp = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string dtChk = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strDateTimeStamp + "'");
                // dtChk is the count as text; only "0" triggers the create call.
                if (dtChk == "0")
                {
                    strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    umGen.ExecuteSQLQuery(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQry);
                }

                strQry = getAuditLogQuery(strDateTimeStamp);
                OdbcConnection objOdbcCon = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["Connectionstring"]);
                objOdbcCon.Open();
                OdbcCommand objCmd = new OdbcCommand(strQry, objOdbcCon);

                // The parameters follow the placeholder order of getAuditLogQuery. MasterId is the
                // query-string id, empty for an add, and the before, after and operation fields
                // stay empty.
                objCmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                objCmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                objCmd.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = DateTime.Now;
                // ControlName holds the page file name taken from the request path, such as
                // UserDetails.aspx.
                objCmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
                objCmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
                objCmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = "";
                objCmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = "";
                objCmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = "";
                objCmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                objCmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;

                objCmd.ExecuteNonQuery();

                if (objOdbcCon.State == System.Data.ConnectionState.Open)
                {
                    objOdbcCon.Close();
                }

            }
            catch (Exception ex)
            {
                exp.WriteToLog("UserDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());

            }
        }//EndFn.


        /// <summary>
        /// Same month-table insert, carrying the master id, the before and after text and the
        /// operation type that SelsalixAuditLogEntry or LogEntry built. Errors are logged and
        /// swallowed in the same way.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            string strQry = string.Empty;
            try
            {
                string strDateTimeStamp = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string dtChk = umGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strDateTimeStamp + "'");
                if (dtChk == "0")
                {
                    strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    umGen.ExecuteSQLQuery(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQry);
                }
                strQry = getQueryAuditlog(strDateTimeStamp);

                OdbcConnection objOdbcCon = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                objOdbcCon.Open();
                OdbcCommand objCmd = new OdbcCommand(strQry, objOdbcCon);

                objCmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                objCmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = MasterId;
                objCmd.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.VarChar)).Value = "getdate()";
                objCmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = System.IO.Path.GetFileName(Request.Path);
                objCmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription.ToString();
                objCmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = OperationType;
                objCmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = OldValue;
                objCmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = NewValue;
                objCmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                objCmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;

                objCmd.ExecuteNonQuery();

                if (objOdbcCon.State == System.Data.ConnectionState.Open)
                {
                    objOdbcCon.Close();
                }
            }


            catch (Exception ex)
            {
                exp.WriteToLog("UserDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());


            }
        }//EndFn.



        /// <summary>
        /// Turns dtMasterInfo into grouped before and after strings and writes them through the
        /// detailed overload. Rows are sorted by TableName, and each table's group closes as
        /// "TABLE_U_[col:old;col:old]&lt;&gt;" for an update, with "_D_" for a delete and "_I_" for
        /// an insert. GroupId replaces ColumnName when it is set, and only rows whose old and new
        /// values differ are listed.
        /// </summary>
        private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
        {
            string strOldLogEntry = string.Empty;
            string strNewLogEntry = string.Empty;
            try
            {
                DataView viewMaster = MasterData.DefaultView;
                // Sorting brings the rows of each table together; the sort ignores case, so
                // UserAreaMapping comes before USERMASTER.
                viewMaster.Sort = "TableName asc";
                DataTable tblMaster = viewMaster.ToTable();

                string strCompletedTableInsert = "";
                string tempTableName = "";
                string tableName = "";
                string strCompletedTableDelete = "";

                strOldLogEntry = "";
                strNewLogEntry = "";


                if (Request.QueryString["Id"] != "")
                {
                    if ((strOperationType.Trim() == ""))
                    {
                        //for update operation
                        strOperationType = "Update";

                        // Update trace with ORGANIZATIONTREE parentid P1 to P2 and USERMASTER Name
                        // A to B. The first row starts both strings. The second row changes table
                        // and closes "ORGANIZATIONTREE_U_[parentid:P1]<>". The end closes the last
                        // table, giving the before text
                        // "ORGANIZATIONTREE_U_[parentid:P1]<>USERMASTER_I_[Name:A]".
                        for (int i = 0; i < tblMaster.Rows.Count; i++)
                        {
                            tableName = tblMaster.Rows[i]["TableName"].ToString().Trim();

                            if ((!string.IsNullOrEmpty(tempTableName)) && (tempTableName.Trim().ToUpper() != tableName.Trim().ToUpper()))
                            {
                                if (strOldLogEntry.Length > 0)
                                {
                                    strOldLogEntry = strOldLogEntry.Substring(0, strOldLogEntry.Length - 1);
                                    strCompletedTableDelete = strCompletedTableDelete + tempTableName + "_U_[" + strOldLogEntry + "]<>";
                                    strOldLogEntry = "";
                                }

                                if (strNewLogEntry.Length > 0)
                                {
                                    strNewLogEntry = strNewLogEntry.Substring(0, strNewLogEntry.Length - 1);
                                    strCompletedTableInsert = strCompletedTableInsert + tempTableName + "_U_[" + strNewLogEntry + "]<>";
                                    strNewLogEntry = "";
                                }
                            }

                            if ((tblMaster.Rows[i]["OldValue"].ToString().Trim() != tblMaster.Rows[i]["NewValue"].ToString().Trim()))
                            {

                                if ((tblMaster.Rows[i]["GroupId"].ToString().Trim() != ""))
                                {
                                    strOldLogEntry = strOldLogEntry + tblMaster.Rows[i]["GroupId"].ToString().Trim() + ":" + tblMaster.Rows[i]["OldValue"].ToString().Trim() + ";";
                                    strNewLogEntry = strNewLogEntry + tblMaster.Rows[i]["GroupId"].ToString().Trim() + ":" + tblMaster.Rows[i]["NewValue"].ToString().Trim() + ";";
                                }
                                else
                                {
                                    // In an update, the ID row is never listed.
                                    if (tblMaster.Rows[i]["ColumnName"].ToString().Trim().ToUpper() != "ID")
                                    {
                                        strOldLogEntry = strOldLogEntry + tblMaster.Rows[i]["ColumnName"].ToString().Trim() + ":" + tblMaster.Rows[i]["OldValue"].ToString().Trim() + ";";
                                        strNewLogEntry = strNewLogEntry + tblMaster.Rows[i]["ColumnName"].ToString().Trim() + ":" + tblMaster.Rows[i]["NewValue"].ToString().Trim() + ";";
                                    }
                                }
                            }

                            tempTableName = tableName;

                        }

                        if (strOldLogEntry.Length > 0)
                        {
                            strOldLogEntry = strOldLogEntry.Substring(0, strOldLogEntry.Length - 1);
                            strCompletedTableDelete = strCompletedTableDelete + tempTableName + "_I_[" + strOldLogEntry + "]";
                        }
                        else
                        {
                            // When the last table had no change, the trailing "<>" is cut. If no
                            // table changed at all, the string is empty, Substring gets a negative
                            // length and throws, and the catch logs it without writing a row.
                            strCompletedTableDelete = strCompletedTableDelete.Substring(0, strCompletedTableDelete.Length - 2);
                        }

                        if (strNewLogEntry.Length > 0)
                        {
                            strNewLogEntry = strNewLogEntry.Substring(0, strNewLogEntry.Length - 1);
                            strCompletedTableInsert = strCompletedTableInsert + tempTableName + "_I_[" + strNewLogEntry + "]";
                        }
                        else
                        {
                            strCompletedTableInsert = strCompletedTableInsert.Substring(0, strCompletedTableInsert.Length - 2);
                        }

                    }
                    else
                    {
                        //for delete operation

                        strNewLogEntry = "";

                        // Delete: every table closes with "_D_[...]", even an empty one, and the
                        // ID row is listed along with the others.
                        for (int i = 0; i < tblMaster.Rows.Count; i++)
                        {
                            tableName = tblMaster.Rows[i]["TableName"].ToString().Trim();

                            if ((!string.IsNullOrEmpty(tempTableName)) && (tempTableName.Trim().ToUpper() != tableName.Trim().ToUpper()))
                            {
                                if (strOldLogEntry.Length > 0)
                                {
                                    strOldLogEntry = strOldLogEntry.Substring(0, strOldLogEntry.Length - 1);
                                }

                                strCompletedTableDelete = strCompletedTableDelete + tempTableName + "_D_[" + strOldLogEntry + "]<>";
                                strOldLogEntry = "";
                            }

                            if ((tblMaster.Rows[i]["OldValue"].ToString().Trim() != tblMaster.Rows[i]["NewValue"].ToString().Trim()))
                            {
                                if ((tblMaster.Rows[i]["GroupId"].ToString().Trim() != ""))
                                {
                                    strOldLogEntry = strOldLogEntry + tblMaster.Rows[i]["GroupId"].ToString().Trim() + ":" + tblMaster.Rows[i]["OldValue"].ToString().Trim() + ";";
                                }
                                else
                                {
                                    strOldLogEntry = strOldLogEntry + tblMaster.Rows[i]["ColumnName"].ToString().Trim() + ":" + tblMaster.Rows[i]["OldValue"].ToString().Trim() + ";";
                                }
                            }

                            tempTableName = tableName;
                        }

                        if (strOldLogEntry.Length > 0)
                        {
                            strOldLogEntry = strOldLogEntry.Substring(0, strOldLogEntry.Length - 1);
                        }

                        strCompletedTableDelete = strCompletedTableDelete + tempTableName + "_D_[" + strOldLogEntry + "]";

                    }
                }
                else
                {
                    //For insert operation
                    strOperationType = "Insert";

                    // Insert: every table closes with "_I_[...]". Old values are empty for an add,
                    // so every row whose new value is not empty is listed.
                    for (int i = 0; i < tblMaster.Rows.Count; i++)
                    {
                        tableName = tblMaster.Rows[i]["TableName"].ToString().Trim();

                        if ((!string.IsNullOrEmpty(tempTableName)) && (tempTableName.Trim().ToUpper() != tableName.Trim().ToUpper()))
                        {
                            if (strNewLogEntry.Length > 0)
                            {
                                strNewLogEntry = strNewLogEntry.Substring(0, strNewLogEntry.Length - 1);
                            }

                            strCompletedTableInsert = strCompletedTableInsert + tempTableName + "_I_[" + strNewLogEntry + "]<>";
                            strNewLogEntry = "";
                        }

                        if ((tblMaster.Rows[i]["OldValue"].ToString().Trim() != tblMaster.Rows[i]["NewValue"].ToString().Trim()))
                        {
                            if ((tblMaster.Rows[i]["GroupId"].ToString().Trim() != ""))
                            {
                                strNewLogEntry = strNewLogEntry + tblMaster.Rows[i]["GroupId"].ToString().Trim() + ":" + tblMaster.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strNewLogEntry = strNewLogEntry + tblMaster.Rows[i]["ColumnName"].ToString().Trim() + ":" + tblMaster.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }

                        tempTableName = tableName;

                    }

                    if (strNewLogEntry.Length > 0)
                    {
                        strNewLogEntry = strNewLogEntry.Substring(0, strNewLogEntry.Length - 1);
                    }

                    strCompletedTableInsert = strCompletedTableInsert + tempTableName + "_I_[" + strNewLogEntry + "]";
                }

                // A row is written when either string has content.
                if (!string.IsNullOrEmpty(strCompletedTableDelete) || !string.IsNullOrEmpty(strCompletedTableInsert))
                {
                    WriteToSelsalixAuditLog("", MasterId, strCompletedTableDelete, strCompletedTableInsert, strOperationType);
                }

            }
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());

            }
        }

        /// <summary>
        /// Flat variant that lists changed rows as "col:value" pairs separated by commas, without
        /// grouping by table, and writes them through the detailed overload. strOperationType is
        /// cleared on entry, so an edit always takes the Update branch and an add the Insert
        /// branch.
        /// </summary>
        private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
        {
            string strOldLogEntry = string.Empty;
            string strNewLogEntry = string.Empty;
            try
            {
                strOldLogEntry = "";
                strNewLogEntry = "";
                strOperationType = "";

                if (Request.QueryString["Id"] != "")
                {
                    if ((strOperationType.Trim() == ""))
                    {
                        strOperationType = "Update";

                        for (int i = 0; i < MasterData.Rows.Count; i++)
                        {
                            //the changed values are appended to the old and new entries
                            if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                            {
                                if ((MasterData.Rows[i]["GroupId"].ToString().Trim() != ""))
                                {
                                    strOldLogEntry = strOldLogEntry + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                                    strNewLogEntry = strNewLogEntry + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                                }

                                else
                                {
                                    strOldLogEntry = strOldLogEntry + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                                    strNewLogEntry = strNewLogEntry + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                                }
                            }
                        }
                    }
                    else
                    {
                        strNewLogEntry = "";
                        for (int i = 0; i < MasterData.Rows.Count; i++)
                        {
                            if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                            {
                                if ((MasterData.Rows[i]["GroupId"].ToString().Trim() != ""))
                                {
                                    strOldLogEntry = strOldLogEntry + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                                }

                                else
                                {
                                    strOldLogEntry = strOldLogEntry + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                                }
                            }
                        }

                    }
                }
                else
                {
                    strOperationType = "Insert";

                    strOldLogEntry = "";


                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if ((MasterData.Rows[i]["GroupId"].ToString().Trim() != ""))
                            {
                                strNewLogEntry = strNewLogEntry + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                            }

                            else
                            {
                                strNewLogEntry = strNewLogEntry + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                            }
                        }
                    }
                }

                // Removes the trailing comma from each list, so "Name:A,Pin:1," becomes
                // "Name:A,Pin:1".
                if (strOldLogEntry.Length > 0)
                {
                    strOldLogEntry = strOldLogEntry.Substring(0, strOldLogEntry.Length - 1);
                }

                if (strNewLogEntry.Length > 0)
                {
                    strNewLogEntry = strNewLogEntry.Substring(0, strNewLogEntry.Length - 1);
                }

                WriteToSelsalixAuditLog("", MasterId, strOldLogEntry, strNewLogEntry, strOperationType);

            }
            catch (Exception ex)
            {
                exp.WriteToLog("UserDetails ASPX.CS, LogEntry function", ex.ToString());

            }
        }

        /// <summary>
        /// When client selection is shown, a client must be chosen first; index 0 is the
        /// placeholder and -1 means nothing is selected. Otherwise it registers a startup call to
        /// the page's getAreaTree script.
        /// </summary>
        protected void btnGetAreaTree_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (ddlClientId.Visible == true && ddlClientId.SelectedIndex <= 0)
            {
                lblErrorMsg.Text = "Please select Client";
                return;
            }
            ClientScript.RegisterStartupScript(this.GetType(), "alert", "getAreaTree();", true);
        }


        /// <summary>
        /// Fills ddlClientId from ClientMaster, with ClientAlias as text and ClientId as value,
        /// then puts "Select ClientId" at index 0. The adapter opens odConn and closes it again by
        /// itself.
        /// </summary>
        private void BindClientId()
        {
            OdbcConnection odConn = new OdbcConnection();
            DataSet ds = new DataSet();
            odConn.ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            OdbcDataAdapter odDadpt = new OdbcDataAdapter("select ClientId,ClientAlias from ClientMaster", odConn);
            odDadpt.SelectCommand.CommandTimeout = 0;
            odDadpt.Fill(ds);
            DataTable dt = ds.Tables[0];
            ddlClientId.DataSource = dt;
            ddlClientId.DataTextField = "ClientAlias";
            ddlClientId.DataValueField = "ClientId";
            ddlClientId.DataBind();
            ddlClientId.Items.Insert(0, new ListItem("Select ClientId"));
        }

        protected void ddlClientId_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Keeps the chosen client in the session and clears any earlier "Please select Client"
            // message.
            Session["ClientId"] = ddlClientId.SelectedValue;
            lblErrorMsg.Text = "";
        }

        /// <summary>
        /// Reshapes the parent input for the chosen type. Types "6", "7", "8", "10", "11", "12" and
        /// "13" get ddlOtherType filled with active users of types 0, 1 and the chosen type. Type
        /// "9" shows the DBSR box. Any other type hides that box, clears txtParent and keeps the
        /// text box.
        /// </summary>
        protected void ddlUserType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Switches to the text box first; only the drop-down branches switch back.
                VisibleControl(true);
                if (ddlUserType.SelectedValue.Trim() == "6")
                {
                    ddlOtherType.DataSource = umGen.FillDropDown(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "UserMaster where type in(0,1,2,6) and type != 2 and IsActive = 1");
                    ddlOtherType.DataTextField = "Name";
                    ddlOtherType.DataValueField = "id";
                    ddlOtherType.DataBind();
                    ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));
                    Session["UserTypeId"] = 6;
                    VisibleControl(false);
                }
                else if (ddlUserType.SelectedValue.Trim() == "7" || ddlUserType.SelectedValue.Trim() == "8" || ddlUserType.SelectedValue.Trim() == "10" || ddlUserType.SelectedValue.Trim() == "11" || ddlUserType.SelectedValue.Trim() == "12" || ddlUserType.SelectedValue.Trim() == "13")
                {
                    // Convert.ToInt32 means only an integer reaches the filter text. Type 8 gives
                    // "type in(0,1,2,8) and type != 2", which selects active users of types 0, 1
                    // and 8.
                    int intUserType = Convert.ToInt32(ddlUserType.SelectedValue.Trim());
                    ddlOtherType.DataSource = umGen.FillDropDown(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "UserMaster where type in(0,1,2," + intUserType + ") and type != 2 and IsActive = 1");
                    ddlOtherType.DataTextField = "Name";
                    ddlOtherType.DataValueField = "id";
                    ddlOtherType.DataBind();
                    ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));
                    Session["UserTypeId"] = intUserType;
                    VisibleControl(false);
                }
                else if (ddlUserType.SelectedValue.Trim() == "9")
                {
                    lblDBSR.Visible = true;
                    txtDBSR.Visible = true;
                    txtDBSR.Text = string.Empty;
                }
                else
                {
                    lblDBSR.Visible = false;
                    txtDBSR.Visible = false;
                    txtParent.Text = string.Empty;
                    Session["UserTypeId"] = string.Empty;
                    Session["UserTypeId"] = ddlUserType.SelectedValue.Trim();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("UserDetails ASPX.CS, ddlUserType_SelectedIndexChanged()", ex.ToString());
            }

        }

        /// <summary>
        /// Shows either the parent text box with its tree button or the parent drop down
        /// </summary>
        private void VisibleControl(bool flag)
        {
            // true shows txtParent with its tree button and hides ddlOtherType; false does the
            // reverse.
            txtParent.Visible = flag;
            btnGetUserTree.Visible = flag;
            ddlOtherType.Visible = !flag;
        }

        /// <summary>
        /// Opens UserAlertDetails.aspx in a new window. For an edit, the query-string id is passed.
        /// For an add, the saved id is looked up by the name and login UpdateMaster left in the
        /// session and stored in Session["IdOfUserMaster"], while the URL carries an empty Id.
        /// </summary>
        protected void btnAlertDetails_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strName = string.Empty;
            string str = string.Empty;
            string strLogin = string.Empty;
            string strId = string.Empty;
            try
            {
                if (Request.QueryString["Id"] != "")
                {
                    strId = Request.QueryString["Id"];
                }
                else
                {
                    if (Session["NameOfUserMaster"] != null)
                    {
                        strName = (string)Session["NameOfUserMaster"];
                    }
                    // With no saved name in the session, meaning nothing was added since the page
                    // first loaded, nothing opens.
                    if (string.IsNullOrEmpty(strName))
                    {
                        return;
                    }
                    strLogin = (string)Session["LoginOfUserMaster"];
                    str = "select id from UserMaster where Name = ? and Login = ?";

                    OdbcConnection objOdbcCon = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["Connectionstring"]);
                    objOdbcCon.Open();
                    OdbcCommand objOdbcCmd = new OdbcCommand(str, objOdbcCon);
                    objOdbcCmd.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = strName;
                    objOdbcCmd.Parameters.Add(new OdbcParameter("Login", OdbcType.VarChar)).Value = strLogin;
                    Object objOdbcCmd1 = objOdbcCmd.ExecuteScalar();
                    string d = "";
                    if (objOdbcCmd1 != null && objOdbcCmd1 != DBNull.Value)
                    {
                        d = objOdbcCmd1.ToString();
                    }
                    if (objOdbcCon.State == System.Data.ConnectionState.Open)
                    {
                        objOdbcCon.Close();
                    }

                    Session["IdOfUserMaster"] = d;
                }
                // UrlEncode keeps the id intact in the query string. The script opens a blank 450
                // by 250 window and then points it at the URL.
                string urlstr = "UserAlertDetails.aspx?Id=" + HttpUtility.UrlEncode(strId) + "&Page=User";
                string gou = "<Script language=javascript>" + "mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=450,height=250,left=200,top=100\");" + "mywin.location.href=\"" + urlstr + "\";" + "mywin.focus();</script>";
                Response.Write(gou);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("UserDetails ASPX.CS, btnAlertDetails_Click()", ex.ToString());

            }

        }

        /// <summary>
        /// Doubles the single quotes so that a value can be used inside a SQL string literal
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubling each quote keeps a value inside a SQL string literal, so "a'b" becomes
            // "a''b"; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
