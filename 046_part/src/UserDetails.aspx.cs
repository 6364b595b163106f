/*
 * Code-behind for a popup page that adds, edits and deletes user records across several related
 * tables. On the first request, Page_Load either loads the user named by the query-string id or
 * prepares a blank record. In both cases it fills dtMasterInfo, a change-tracking table with one
 * row per tracked column and the control bound to it, and keeps that table in ViewState between
 * postbacks. Saving runs btnUpdate_Click, then AddUpadteUser, then UpdateMaster, which copies
 * control values into NewValue and turns changed values into parameterized INSERT or UPDATE
 * statements inside one transaction, with audit entries before and after. Deleting removes the
 * user and dependent rows in one transaction, and small helpers bind positional ODBC parameters.
 */
#region Namespaces Used

using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Runtime.InteropServices;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Security.Cryptography;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Security.Principal;
using PasswordPolicyCL;
using CLImport;
#endregion

public partial class UserDetails : System.Web.UI.Page
{

    #region Variables

    #region Global Variables

    /// <summary>
    /// Logger used by every catch block; WriteToLog receives a location text and the exception or
    /// message text.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Helper for label captions, dropdown data, scalar queries and id generation against the
    /// configured connection string; the captions from getLabelName are later trimmed with
    /// Substring before display.
    /// </summary>
    GenClass umGen = new GenClass();
    UserClass umUser = new UserClass();

    /// <summary>
    /// Command object reused by Page_Load for many small queries; most queries replace it with a
    /// new OdbcCommand first, and UpdateMaster reuses the field for the DBSR insert.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();

    /// <summary>
    /// Id of the user being edited. A page instance lives for one request, so Page_Load reloads
    /// this from ViewState["uid"] on every postback; btnDelete_Click deletes by this value. It
    /// stays empty in add mode.
    /// </summary>
    String uid = "";

    /// <summary>
    /// Text snapshots of the record before and after a save. The before text is also put in
    /// Session, so the later save or delete postback can log it after this page instance is gone.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Supplies AddToAuditLog, which receives the connection string, session id, acting user id, a
    /// description text and the current time formatted as MM/dd/yyyy hh:mm:ss.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Value of the ApplyPasswordPolicy setting read in Page_Load; AddUpadteUser takes its first
    /// branch only when this text equals FALSE, compared without regard to case.
    /// </summary>
    private string strApplyPasswordPolicy = "";
    /// <summary>
    /// Change-tracking table with columns TableName, ColumnName, GroupId, ControlName (the id of
    /// the control holding the value), OldValue as loaded and NewValue as entered. Page_Load adds
    /// the columns on every request, fills rows on the first request and stores the table in
    /// ViewState; later handlers replace this field with the ViewState copy before using it.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// msg and MailMessage receive the ref outputs of AddNewUserInPasswordPolicy: msg is searched
    /// for the word successfully, and MailMessage supplies the mail body sent in the
    /// password-policy branch.
    /// </summary>
    string msg = "";
    string MailMessage = "";
    string USERid = "";
    /// <summary>
    /// Value of the IsMultiClient setting; when it reads false, the client dropdown and its label
    /// are hidden and no ClientId tracking row is added.
    /// </summary>
    private string strIsMultiClient = "";
    /// <summary>
    /// Mail helper used in the FALSE password-policy branch to send the temporary password to a new
    /// user.
    /// </summary>
    TestMailImport tmi = new TestMailImport();
    Boolean loginStatus;

    /// <summary>
    /// Logged-in user's id taken from Session; it also names the per-user role XML file and is
    /// stored as the creator of a DBSR row.
    /// </summary>
    string strLoginId;
    /// <summary>
    /// Type of the logged-in user; FillCombo shows type 0 in the type and parent lists only when
    /// this equals 0.
    /// </summary>
    string type;
    /// <summary>
    /// Active flag of the edited user, read from the database on first load and from chkActive
    /// before a save; it is written into the after-save audit text.
    /// </summary>
    Boolean IsActive;

    #endregion

    #endregion

    #region Control Events

    #region Page Load Event

    /// <summary>
    /// Runs on every request. It builds the empty tracking table, reads two settings and, in add
    /// mode, refills display names from hidden id fields. On the first request only, it loads the
    /// user or creates blank tracking rows and saves dtMasterInfo to ViewState. It then enables the
    /// Edit and Delete buttons from the logged-in user's role XML file and marks the response as
    /// not cacheable. Any exception is logged by the outer catch, and the rest of the method is
    /// skipped.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {

        string strConnectionString = "";

        strConnectionString = ConfigurationSettings.AppSettings["connectionstring"];
        // conn serves most queries. conTemp is opened only for the area-name lookup that runs
        // while the reader dr is still open on conn.
        OdbcConnection conn = new OdbcConnection(strConnectionString);
        OdbcConnection conTemp = new OdbcConnection(strConnectionString);
        string strClientId = string.Empty;
        // The DBSR fields start hidden on each request; ddlUserType_SelectedIndexChanged shows
        // them again when type 9 is chosen.
        lblDBSR.Visible = false;
        txtDBSR.Visible = false;

        try
        {
            // The columns must exist before any Rows.Add call below, and the six values given to
            // each Rows.Add call follow this column order.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            conn.Open();

            // ExecuteScalar returns null when no settings row matches, so the value is read only
            // after the null check; the query runs a second time to read it.
            cm = new OdbcCommand("select name from settings where id = 'ApplyPasswordPolicy'", conn);
            if (cm.ExecuteScalar() != null)
            {
                strApplyPasswordPolicy = cm.ExecuteScalar().ToString();
            }

            // May be null when the session has no LoginId; the query that uses it as a parameter
            // substitutes empty text through ??.
            strLoginId = (string)Session["LoginId"];
            // Restores the edited user's id saved on the first request; Convert.ToString turns a
            // missing entry into empty text.
            uid = Convert.ToString(ViewState["uid"]);

            // The attribute is used instead of the ReadOnly property, so the browser blocks
            // typing, yet values written into these boxes on the client still post back and are
            // kept by ASP.NET.
            txtAreaName.Attributes.Add("readonly", "readonly");
            txtReportingArea.Attributes.Add("readonly", "readonly");

            OdbcCommand cmdIsMultiClient = new OdbcCommand("select Name from settings where id='IsMultiClient'", conn);
            strIsMultiClient = (string)cmdIsMultiClient.ExecuteScalar();
            // Only the exact value false, in any case, hides the client selector; any other value
            // leaves it shown.
            if (strIsMultiClient.ToLower() == "false")
            {
                ddlClientId.Visible = false;
                lblClientId.Visible = false;
            }
            // Add mode is signalled by an empty id in the query string. A request with no id key
            // gives null, which fails this test, so such a request takes the edit paths below.
            if (Request.QueryString["id"] == "")
            {
                // On postbacks, the hidden id fields txtUserID, txtAreaID and txtRptAreaId can
                // hold ids whose display names are empty; each empty name box is filled by looking
                // up its id.
                if (txtParent.Text == "")
                {
                    // The parent's name comes from usermaster, using the parent user id held in
                    // txtUserID.
                    cm = new OdbcCommand("select name from usermaster where id = ?", conn);
                    cm.Parameters.AddWithValue("@id", txtUserID.Text);
                    if (cm.ExecuteScalar() != null)
                    {
                        txtParent.Text = cm.ExecuteScalar().ToString();
                    }
                }
                if (txtAreaName.Text == "")
                {
                    // Area names are looked up only among subgroupmaster rows whose groupid is
                    // AREA, so a branch or other group id with the same value is not matched.
                    cm = new OdbcCommand("select name from subgroupmaster where id = ? and groupid = 'AREA'", conn);
                    cm.Parameters.AddWithValue("@id", txtAreaID.Text);
                    if (cm.ExecuteScalar() != null)
                    {
                        txtAreaName.Text = cm.ExecuteScalar().ToString();
                    }
                }
                if (txtReportingArea.Text == "")
                {
                    cm = new OdbcCommand("select name from subgroupmaster where id = ? and groupid = 'AREA'", conn);
                    cm.Parameters.AddWithValue("@id", txtRptAreaId.Text);
                    if (cm.ExecuteScalar() != null)
                    {
                        txtReportingArea.Text = cm.ExecuteScalar().ToString();
                    }
                }
            }
            // First request only. Postbacks keep control state and the ViewState copy of
            // dtMasterInfo, so none of this is repeated.
            if (this.Page.IsPostBack == false)
            {
                txtName.Focus();
                // Clears the name and login kept from an earlier add; btnAlertDetails_Click uses
                // them to find the new user's id.
                Session.Remove("NameOfUserMaster");
                Session.Remove("LoginOfUserMaster");

                // Starts with the free-text parent box and tree button shown and the parent
                // dropdown hidden.
                VisibleControl(true);

                lblArea.Text = umGen.getLabelName("AREA");
                lblBranch.Text = umGen.getLabelName("BRANCH");
                // The caption is built from the configured AREA label, so a label Area: gives
                // Reporting Area:.
                lblReportingArea.Text = "Reporting " + umGen.getLabelName("AREA");
                // The logged-in user's type decides whether type 0 appears in the lists that
                // FillCombo binds.
                cm = new OdbcCommand("select type from usermaster where id = ?", conn);
                cm.Parameters.AddWithValue("@id", strLoginId ?? "");

                if (cm.ExecuteScalar() != null)
                {
                    type = cm.ExecuteScalar().ToString();
                }
                FillCombo(type);
                OdbcDataReader dr;

                #region Alter Mode
                // Edit mode: loads the user named by the query-string id into the controls and
                // records each non-null loaded value as OldValue in dtMasterInfo, so UpdateMaster
                // can later write only what changed.
                if (Request.QueryString["id"] != "")
                {
                    try
                    {
                        // ErrorLocation and ErrorPosition in Session mark how far the handler got
                        // before any failure.
                        Session["ErrorLocation"] = "UserDetails ASPX.CS, Page_Load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection";

                        cm.Connection = conn;
                        // The NAME column gets the suffix (CLOSED) for an inactive user, so
                        // txtName and the tracked old name carry it for such users.
                        cm.CommandText = "SELECT DISTINCT Id,CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + '(CLOSED)' end as NAME, USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, UserMaster.Address, USERMASTER.Fax, USERMASTER.Password,USERMASTER.Type,"
                                        + " BranchId, AreaId, IsActive, ERPCode FROM USERMASTER Where Id = ? ";
                        cm.Parameters.Clear();
                        cm.Parameters.AddWithValue("@id", Request.QueryString["id"] ?? "");

                        dr = cm.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader";

                        // If no row matches, the controls stay empty and no USERMASTER rows are
                        // recorded, but the queries below still run using uid.
                        if (dr.Read())
                        {
                            if (dr["Name"] != DBNull.Value)
                            {
                                txtName.Text = dr["Name"].ToString();
                                // Each tracking row stores the loaded value as OldValue and leaves
                                // NewValue empty; UpdateMaster later fills NewValue from the
                                // control named in the fourth value.
                                dtMasterInfo.Rows.Add("USERMASTER", "Name", "", "txtName", dr["Name"].ToString(), "");
                            }
                            if (dr["Address"] != DBNull.Value)
                            {
                                txtAddress.Text = dr["Address"].ToString();
                                dtMasterInfo.Rows.Add("USERMASTER", "Address", "", "txtAddress", dr["Address"].ToString(), "");
                            }
                            if (dr["Pin"] != DBNull.Value)
                            {
                                txtPin.Text = dr["Pin"].ToString();
                                dtMasterInfo.Rows.Add("USERMASTER", "Pin", "", "txtPin", dr["Pin"].ToString(), "");
                            }
                            if (dr["TelePhone"] != DBNull.Value)
                            {
                                txtPhone.Text = dr["TelePhone"].ToString();
                                dtMasterInfo.Rows.Add("USERMASTER", "TelePhone", "", "txtPhone", dr["TelePhone"].ToString(), "");
                            }
                            if (dr["Fax"] != DBNull.Value)
                            {
                                txtFax.Text = dr["Fax"].ToString();
                                dtMasterInfo.Rows.Add("USERMASTER", "Fax", "", "txtFax", dr["Fax"].ToString(), "");
                            }
                            if (dr["Login"] != DBNull.Value)
                            {
                                txtLogin.Text = dr["Login"].ToString();
                                dtMasterInfo.Rows.Add("USERMASTER", "Login", "", "txtLogin", dr["Login"].ToString(), "");
                            }
                            if (dr["EmailId"] != DBNull.Value)
                            {
                                txtEmail.Text = dr["EmailId"].ToString();
                                dtMasterInfo.Rows.Add("USERMASTER", "EmailId", "", "txtEmail", dr["EmailId"].ToString(), "");
                            }
                            if (dr["ID"] != DBNull.Value)
                            {
                                // uid and ViewState["uid"] are set from the loaded row, so later
                                // postbacks and the delete handler know which user is open.
                                uid = dr["ID"].ToString();
                                ViewState["uid"] = uid;
                                // The ID row has no control name, so UpdateMaster does not
                                // overwrite it and uses its OldValue as the record key.
                                dtMasterInfo.Rows.Add("USERMASTER", "ID", "", "", dr["ID"].ToString(), "");
                            }
                            if (dr["Type"] != DBNull.Value)
                            {
                                ddlUserType.SelectedValue = dr["Type"].ToString();
                                dtMasterInfo.Rows.Add("USERMASTER", "Type", "", "ddlUserType", dr["Type"].ToString(), "");
                            }
                            if (dr["BranchId"] != DBNull.Value)
                            {
                                ddlBranch.SelectedValue = dr["Branchid"].ToString();
                                dtMasterInfo.Rows.Add("USERMASTER", "Branchid", "", "ddlBranch", dr["Branchid"].ToString(), "");
                            }
                            if (dr["AreaId"] != DBNull.Value)
                            {
                                // Session AreaViewId keeps the user's main area id; it is reused
                                // in the before and after audit texts.
                                Session["AreaViewId"] = dr["AreaId"].ToString();
                                txtAreaID.Text = (string)Session["AreaViewId"];
                                conTemp.Open();
                                // One special area value is matched against the NAME column
                                // instead of the ID column of subgroupmaster.
                                if ((string)Session["AreaViewId"] == "INDIA")
                                {
                                    cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE NAME=?", conTemp);
                                }
                                else
                                {
                                    cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", conTemp);
                                }
                                cm.Parameters.AddWithValue("@id", (string)Session["AreaViewId"]);

                                Object ob = cm.ExecuteScalar();
                                // The name is applied only when a non-null, non-DBNull value comes
                                // back; otherwise the area box keeps its earlier text.
                                if (ob != null && ob != DBNull.Value)
                                {
                                    txtAreaName.Text = ob.ToString();
                                }
                                dtMasterInfo.Rows.Add("USERMASTER", "AreaId", "", "txtAreaID", dr["AreaId"].ToString(), "");
                            }
                            IsActive = (Boolean)dr["IsActive"];
                            if (IsActive)
                            {
                                chkActive.Checked = true;
                            }
                            else
                            {
                                chkActive.Checked = false;
                            }
                            // IsActive is recorded from the checkbox state, as the text True or
                            // False.
                            dtMasterInfo.Rows.Add("USERMASTER", "IsActive", "", "chkActive", chkActive.Checked.ToString(), "");
                            if (dr["ERPCode"] != DBNull.Value)
                            {
                                txtERPCode.Text = dr["ERPCode"].ToString();
                                dtMasterInfo.Rows.Add("USERMASTER", "ERPCode", "", "txtERPCode", dr["ERPCode"].ToString(), "");
                            }
                            // The name is tracked a second time, against the
                            // CUSTOMERDIVISIONSALESMAN Salesman column, so a name change is also
                            // written to that table by UpdateMaster.
                            if (dr["Name"] != DBNull.Value)
                            {
                                txtName.Text = dr["Name"].ToString();
                                dtMasterInfo.Rows.Add("CUSTOMERDIVISIONSALESMAN", "Salesman", "", "txtName", dr["Name"].ToString(), "");
                            }
                        }

                        // The first client mapped to this user through UserAreaMapping selects the
                        // client dropdown and is kept in Session ClientId.
                        string qryClientId = "select ClientMaster.ClientId from UserAreaMapping,ClientMaster where ClientMaster.ClientId=UserAreaMapping.ClientId and UserAreaMapping.UserId=?";
                        cm = new OdbcCommand(qryClientId, conn);
                        cm.Parameters.AddWithValue("@userid", uid);

                        if (cm.ExecuteScalar() != null)
                        {
                            strClientId = cm.ExecuteScalar().ToString();
                        }
                        if (!string.IsNullOrEmpty(strClientId))
                        {
                            ddlClientId.SelectedValue = strClientId;
                        }
                        Session["ClientId"] = strClientId;

                        DataSet dsArea;
                        dsArea = new DataSet();

                        // Every area mapped to the user, one row per distinct area id;
                        // CommandTimeout 0 lets the query run without a time limit.
                        OdbcDataAdapter dacArea = new OdbcDataAdapter("select distinct UserAreaId As AreaId from Userareamapping where userid=?", conn);
                        dacArea.SelectCommand.Parameters.AddWithValue("@userid", uid);
                        dacArea.SelectCommand.CommandTimeout = 0;
                        dacArea.Fill(dsArea);
                        DataTable dtArea = new DataTable();
                        dtArea = dsArea.Tables[0];

                        string strAreaName = string.Empty;
                        string strAreaId = string.Empty;

                        // Builds comma-joined lists: the loop puts a comma before each item, and
                        // TrimStart removes the first one. Example: areas A1 and A2 named North
                        // and South give the ids A1,A2 and the names North,South.
                        foreach (DataRow drArea in dtArea.Rows)
                        {
                            cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", conn);
                            cm.Parameters.AddWithValue("@id", drArea["AreaId"].ToString());
                            Object obArea = cm.ExecuteScalar();
                            strAreaName = strAreaName + "," + obArea.ToString();
                            strAreaId = strAreaId + "," + drArea["AreaId"].ToString();
                        }
                        strAreaName = strAreaName.TrimStart(',');
                        strAreaId = strAreaId.TrimStart(',');

                        // This replaces the single AreaId set from USERMASTER with the full
                        // mapping list, which is the value the UserAreaMapping UserAreaId row
                        // tracks.
                        txtAreaID.Text = strAreaId.ToString();

                        txtAreaName.Text = strAreaName.ToString();

                        // The reporting area is a single id from UserReportingArea; the cast gives
                        // null when no row is stored, and the lookup then uses empty text.
                        cm = new OdbcCommand("select AreaId from UserReportingArea where userid=?", conn);
                        cm.Parameters.AddWithValue("@userid", uid);
                        string strAreaId1 = (string)cm.ExecuteScalar();

                        cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", conn);
                        cm.Parameters.AddWithValue("@id", strAreaId1 ?? "");
                        Object ob1 = cm.ExecuteScalar();
                        if (ob1 != null && ob1 != DBNull.Value)
                        {
                            txtReportingArea.Text = ob1.ToString();
                            txtRptAreaId.Text = strAreaId1;
                        }
                        cm.Dispose();
                        // Recorded even when null; a null OldValue reads back as empty text in the
                        // comparisons made by UpdateMaster.
                        dtMasterInfo.Rows.Add("USERREPORTINGAREA", "AreaId", "", "txtRptAreaId", strAreaId1, "");

                        #region For Organization Tree
                        Session["ErrorPosition"] = "Before New OdbcConnection";

                        Session["ErrorPosition"] = "After New OdbcConnection";

                        cm = new OdbcCommand();
                        cm.Connection = conn;
                        // Parent of this user in the organization tree, looked up by the
                        // query-string id.
                        cm.CommandText = "select parentid from organizationtree where userid=?";
                        cm.Parameters.AddWithValue("@userid", Request.QueryString["id"] ?? "");

                        dr = cm.ExecuteReader();
                        if (dr.Read())
                        {
                            Session["UserTreeId"] = dr["parentid"].ToString();
                            txtUserID.Text = (string)Session["UserTreeId"];

                            // A user of any type other than 2 picks the parent from ddlOtherType,
                            // so that dropdown is shown and preselected; for type 2, the parent's
                            // name goes into txtParent instead.
                            if (Convert.ToInt32(ddlUserType.SelectedValue) != 2)
                            {
                                VisibleControl(false);

                                ddlOtherType.SelectedValue = dr["parentid"].ToString();
                            }
                            else
                            {
                                cm = new OdbcCommand("SELECT NAME FROM USERMASTER WHERE ID=?", conn);
                                cm.Parameters.AddWithValue("@id", (string)Session["UserTreeId"]);
                                Object ob2 = cm.ExecuteScalar();

                                if (ob2 != null && ob2 != DBNull.Value)
                                {
                                    txtParent.Text = ob2.ToString();
                                }
                            }
                        }

                        // The parent id is recorded even when no tree row exists; txtUserID then
                        // holds whatever text it had.
                        dtMasterInfo.Rows.Add("ORGANIZATIONTREE", "parentid", "", "txtUserID", txtUserID.Text, "");

                        BindClientId();

                        if (strIsMultiClient.ToLower() == "true")
                        {
                            // ClientId is tracked only in multi-client setups; UpdateMaster reads
                            // it when it builds the UserAreaMapping rows.
                            dtMasterInfo.Rows.Add("UserAreaMapping", "ClientId", "", "ddlClientId", ddlClientId.SelectedValue, "");
                        }
                        // The UserId row has no control, so its OldValue, the query-string id,
                        // survives the save unchanged.
                        dtMasterInfo.Rows.Add("UserAreaMapping", "UserId", "", "", Request.QueryString["id"], "");
                        dtMasterInfo.Rows.Add("UserAreaMapping", "UserAreaId", "", "txtAreaID", txtAreaID.Text, "");

                        #endregion

                        #region For Audit Log

                        // The table must be stored before the first postback: AddUpadteUser and
                        // UpdateMaster read it from here, and btnDelete_Click passes it to the
                        // audit entry.
                        ViewState["dtMasterInfo"] = dtMasterInfo;

                        // Before-image text for the audit log. Session keeps it because this page
                        // instance ends with the request.
                        valuesBeforeOperation = "BEFORE CHANGES in UserDetails Record with Name=" + txtName.Text + ",Addres=" + txtAddress.Text + ",Pin=" +
                                                    txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] + ",Email=" +
                                                            txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text + ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"];

                        Session["valuesBeforeOperation"] = valuesBeforeOperation;

                        #endregion
                    }
                    catch (OdbcException oe)
                    {
                        // Only ODBC errors stop here; any other exception goes to the outer catch,
                        // and the tree code is then skipped.
                        exp.WriteToLog("UserDetails ASPX.CS, Page_Load Event", oe.ToString());
                    }
                    finally
                    {
                        // The role-tree code below does not use the database, so both connections
                        // are closed here, even after an error.
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        if (conTemp.State == ConnectionState.Open)
                        {
                            conTemp.Close();
                        }
                    }
                    lblMode.Text = "Update : " + txtName.Text;
                }
                #endregion
                else
                {
                    #region Add mode

                    // Add mode: the same tracking rows with empty OldValue, so any entered value
                    // differs and is written. The Password row has no control; UpdateMaster
                    // generates the stored password when it inserts the USERMASTER row.
                    dtMasterInfo.Rows.Add("USERMASTER", "Name", "", "txtName", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "Address", "", "txtAddress", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "Pin", "", "txtPin", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "TelePhone", "", "txtPhone", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "Fax", "", "txtFax", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "Login", "", "txtLogin", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "Password", "", "", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "EmailId", "", "txtEmail", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "ID", "", "", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "Type", "", "ddlUserType", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "Branchid", "", "ddlBranch", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "AreaId", "", "txtAreaID", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "IsActive", "", "chkActive", "", "");
                    dtMasterInfo.Rows.Add("USERMASTER", "ERPCode", "", "txtERPCode", "", "");
                    dtMasterInfo.Rows.Add("USERREPORTINGAREA", "AreaId", "", "txtRptAreaId", "", "");
                    dtMasterInfo.Rows.Add("ORGANIZATIONTREE", "parentid", "", "txtUserID", "", "");
                    if (strIsMultiClient.ToLower() == "true")
                    {
                        dtMasterInfo.Rows.Add("UserAreaMapping", "ClientId", "", "ddlClientId", "", "");
                    }
                    dtMasterInfo.Rows.Add("UserAreaMapping", "UserId", "", "", "", "");
                    dtMasterInfo.Rows.Add("UserAreaMapping", "UserAreaId", "", "txtAreaID", "", "");


                    ViewState["dtMasterInfo"] = dtMasterInfo;

                    // There is no record to delete yet, and the save button label switches to Add.
                    btnDelete.Visible = false;
                    lblMode.Text = "Add: New User";
                    btnUpdate.Text = "Add";
                    BindClientId();
                    #endregion
                }
            }
            #region Tree
            //Read The Tree Node In XML File And Insert In this Page
            XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));
            // The role file lives under treeimgs and is named by the login id plus RoleAccess.XML.
            // Whitespace nodes are skipped, so only real text values reach the list.
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With no XmlResolver, nothing that the file refers to outside itself is fetched while
            // it loads.
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();
            XmlNode docElem = doc.DocumentElement;
            // Fills lbNodes with the text values of the role tree, depth first, starting at the
            // root element.
            AddWithChildren(docElem, 1);

            // Only these two entries change buttons: an entry turns its button on, and when an
            // entry is absent the button keeps the state set in the markup.
            foreach (ListItem item in lbNodes.Items)
            {
                switch (item.ToString())
                {
                    case "User - Edit":

                        btnUpdate.Enabled = true;
                        break;

                    case "User - Delete":

                        btnDelete.Enabled = true;
                        break;
                }
            }
            #endregion
            // The headers mark the response as already expired and not cacheable, so the popup is
            // fetched fresh each time it is opened.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        catch (Exception ex)
        {
            // Any failure above, including a missing role file, is logged, and the page renders
            // with whatever was set so far.
            exp.WriteToLog("UserDetails.aspx.cs :Add Update Operation ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Walks the XML tree depth first. A node with a Value, such as a text node, is added to
    /// lbNodes in document order; an element node has no Value, so only its children are visited,
    /// through the FirstChild and NextSibling chain. Example: &lt;a&gt;&lt;b&gt;User -
    /// Edit&lt;/b&gt;&lt;/a&gt; adds the single item User - Edit.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strText = xnod.Value;
        if (strText != null)
        {
            lbNodes.Items.Add(strText);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            //Iterate child nodes recursively
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodWorking = xnod.FirstChild;
                        xnodWorking != null;
                        xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, (intLevel + 1));
                }
            }
        }
    }

    #endregion

    #region Web Form Designer generated code

    /// <summary>
    /// Wires the event handlers before the base class raises Init, so Page_Load and the button
    /// handlers are attached before those events fire.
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
        this.txtPin.TextChanged += new System.EventHandler(this.txtPin_TextChanged);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    #endregion

    #region Cancel Button Click

    /// <summary>
    /// Writes a script that closes the popup, and drops the stored before-image so a later save or
    /// delete does not log stale text.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    #endregion

    #region Update and Add button Events

    /// <summary>
    /// Validates before saving. An area name is required; type 2 also needs a parent name; types 6
    /// to 12 take the parent from ddlOtherType. Every path that passes these checks calls
    /// AddUpadteUser.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {

        if (txtAreaName.Text.Length > 0)
        {
            if (ddlUserType.SelectedValue.Trim() == "2")
            {
                if (txtParent.Text.Length > 0)
                {
                    AddUpadteUser();
                }
                else
                {
                    // The message names the parent label without its trailing colon, e.g. Parent:
                    // gives value of Parent should not be empty.
                    lblErrorMsg.Text = " value of ";
                    lblErrorMsg.Text = lblErrorMsg.Text + (lblParrent.Text.TrimEnd(':')) + " should not be empty ";
                }
            }
            else if (ddlUserType.SelectedValue.Trim() == "6" || ddlUserType.SelectedValue.Trim() == "7" || ddlUserType.SelectedValue.Trim() == "8" || ddlUserType.SelectedValue.Trim() == "9" || ddlUserType.SelectedValue.Trim() == "10" || ddlUserType.SelectedValue.Trim() == "11" || ddlUserType.SelectedValue.Trim() == "12")
            {
                // Copies the dropdown choice into txtParent and txtUserID, because UpdateMaster
                // reads the new parent id from txtUserID through the ORGANIZATIONTREE tracking
                // row.
                txtParent.Text = ddlOtherType.SelectedItem.ToString();
                Session["UserTreeId"] = ddlOtherType.SelectedValue.ToString();
                txtUserID.Text = (string)Session["UserTreeId"];
                AddUpadteUser();
            }
            else
            {
                AddUpadteUser();
            }
        }
        else
        {
            // The label text is followed by a comma, and the comma is then removed before the
            // suffix, so a label Area: gives value of Area should not be empty.
            lblErrorMsg.Text = " value of ";
            if (txtAreaName.Text.Length < 1)
            {
                lblErrorMsg.Text = lblErrorMsg.Text + (lblArea.Text.TrimEnd(':')) + ",";
            }
            if (lblErrorMsg.Text.EndsWith(","))
            {
                lblErrorMsg.Text = lblErrorMsg.Text.TrimEnd(',');
            }
            lblErrorMsg.Text = lblErrorMsg.Text + " should not be empty ";
        }
    }

    /// <summary>
    /// Shared save path for add and edit. It first refuses a changed parent that is already used in
    /// customerdivisionsalesman, then refuses a login held by another user, then writes audit
    /// entries around UpdateMaster. The two large branches differ in how a new user learns the
    /// password: with the policy setting FALSE, a mail helper sends the temporary password;
    /// otherwise, the mail text returned by the password-policy store is sent. On success, the
    /// opener's list is refreshed and, in edit mode, the popup closes.
    /// </summary>
    public void AddUpadteUser()
    {

        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["connectionstring"]);
        bool blnUpadte = true;
        string tableName = string.Empty;
        if (ddlUserType.SelectedValue.Trim() != "2")
        {
            // Turns off the parent validator for any type other than 2, matching the type 2 check
            // in btnUpdate_Click.
            ReqParent.Enabled = false;
        }
        #region Check txtLogin

        int rslt = 0;
        string ValidLogin = "0";
        bool IsUpdate = false;
        int rslt1 = 0;
        string strqry = string.Empty;

        // This is the tracking table from the first request; without it, drUser is empty and the
        // parent check is skipped.
        if (ViewState["dtMasterInfo"] != null)
        {
            dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
        }

        // The OldValue of the parentid row is the parent loaded on the first request; it is empty
        // in add mode.
        DataRow[] drUser = dtMasterInfo.Select("ColumnName = 'parentid'");

        if (drUser.Length >= 1)
        {
            tableName = drUser[0]["OldValue"].ToString();

            if (txtUserID.Text != "")
            {
                // Only a changed, non-empty parent is checked; tableName holds the old parent id
                // at this point. Example: old parent U1, new parent U5, and two
                // customerdivisionsalesman rows for U5 give rslt1 = 2, which blocks the save with
                // the parent message.
                if (tableName != txtUserID.Text)
                {
                    strqry = "select count(*) from customerdivisionsalesman where userid =?";
                    rslt1 = Convert.ToInt32(ReturnScalar(strqry, txtUserID.Text));
                }
            }
        }

        #endregion
        if (strApplyPasswordPolicy.ToUpper().Equals("FALSE"))
        {
            #region strApplyPasswordPolicy.ToUpper() ==FALSE
            // A non-empty query id means edit; ValidLogin then carries that id into the after-save
            // audit text, and otherwise it stays 0.
            if (Request.QueryString["Id"] != "")
            {
                IsUpdate = true;
                ValidLogin = Request.QueryString["Id"];
            }

            try
            {
                Session["ErrorLocation"] = "UserDetails ASPX.CS, btnUpdate_Click Event";
                Session["ErrorPosition"] = "Before OdbcConnection";
                conn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";

                // Counts other users with the same login, leaving out the user being edited.
                // ReturnScalar returns empty text on failure, which leaves rslt at 0.
                string msg_txLogin = ReturnScalar("select count(*) from usermaster where login=? and id !=?", txtLogin.Text, Request.QueryString["Id"]);
                if (msg_txLogin != "")
                {
                    rslt = Convert.ToInt32(msg_txLogin);
                }

                // The count ran on ReturnScalar's own connection; conn was opened here only around
                // the progress markers.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                Session["ErrorPosition"] = "After ExecuteScalar";
            }
            catch (OdbcException oe)
            {
                exp.WriteToLog("UserDetails ASPX.CS, btnUpdate_Click Event", oe.ToString());
            }

            // Both counts must be zero for the save to go ahead.
            if (rslt == 0)
            {
                if (rslt1 == 0)
                {
                    // IsActive follows the checkbox, for the after-save audit text.
                    if (chkActive.Checked)
                    {
                        IsActive = true;
                    }
                    else
                    {
                        IsActive = false;
                    }

                    if (IsUpdate == false)
                    {
                        WriteToSelsalixAuditLog("Logging in for User Add");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging in for User Update");
                    }

                    // The before-image from Session is logged ahead of the write; after an add,
                    // Session may hold no text for it.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // UpdateMaster returns false when its transaction fails; it also sets
                    // ViewState uID and AutoTempPassword, which are read below.
                    blnUpadte = UpdateMaster();

                    valuesAfterOperation = "After Updated Record From UserDetails with Id=" + ValidLogin + ",Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text +
                                            ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text +
                                                ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"] + ",IsActive=" + IsActive;

                    if (blnUpadte)
                    {
                        if (IsUpdate == false)
                        {
                            try
                            {

                                // For a new user, uID is the id generated in UpdateMaster, and
                                // AutoTempPassword is the plain five-character password whose MD5
                                // hex was stored.
                                USERid = ViewState["uID"].ToString();
                                PasswordPolicyRepository pprep = new PasswordPolicyRepository();
                                pprep.AddNewUserInPasswordPolicy(USERid, false, txtLogin.Text, txtName.Text, (string)ViewState["AutoTempPassword"], ref msg, ref MailMessage);

                                // Success is recognised only by the word successfully in msg; any
                                // other msg is written to the log.
                                if (msg.Contains("successfully"))
                                {
                                    exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");
                                    // Mails the plain temporary password to the entered address;
                                    // the result only chooses which audit line is written.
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
                                    exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User ", "'" + msg + "'");
                                }
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster but not in PaasswordPolicy tbl of PasswordPolicy ", ex.ToString());
                            }
                        }

                        // The after-image is logged only after a successful write.
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        if (IsUpdate == false)
                        {
                            WriteToSelsalixAuditLog("Logging out for User Add");
                        }
                        else
                        {
                            WriteToSelsalixAuditLog("Logging out for User Update");
                        }

                        // Clicks btnSelectedRecord in the window that opened this popup, so its
                        // list reloads with the saved data.
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");

                        // In edit mode the popup closes; after an add it stays open so alert
                        // details can be entered.
                        if (!(string.IsNullOrEmpty(Request.QueryString["Id"])))
                        {
                            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                        }
                    }
                    else
                    {
                        // On a failed write, a fixed error text takes the place of the
                        // after-image.
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of usermaster", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        if (IsUpdate == false)
                        {
                            WriteToSelsalixAuditLog("Logging out for User Add with Exception.");
                        }
                        else
                        {
                            WriteToSelsalixAuditLog("Logging out for User Update with Exception.");
                        }
                    }
                }
                else
                {
                    // The PARTY caption loses its last two characters, e.g. Party : becomes Party.
                    string tempLabel = umGen.getLabelName("PARTY");
                    tempLabel = tempLabel.Substring(0, tempLabel.Length - 2);
                    lblErrorMsg.Text = "Selected parent is already assigned to " + tempLabel + ".Please Select Another Parent.";
                }

                // For a new user, a reminder to fill in alert details is appended to whatever
                // message is shown.
                if (String.IsNullOrEmpty(Request.QueryString[("ID")]))
                {
                    lblErrorMsg.Text = lblErrorMsg.Text + ", Fill Alert Details ";
                }
            }
            else
            {
                // Duplicate login: the browser shows an alert, and nothing is written.
                Response.Write("<script language='javascript'> {window.alert('Login Id Allready Exists');} </script>");
            }
            #endregion
        }
        else
        {
            if (Request.QueryString["Id"] != "")
            {
                IsUpdate = true;
                ValidLogin = Request.QueryString["Id"];
            }

            try
            {
                Session["ErrorLocation"] = "UserDetails ASPX.CS, btnUpdate_Click Event";
                Session["ErrorPosition"] = "Before OdbcConnection";
                conn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";

                #region Check txtLogin

                // In this branch the login count runs directly on conn; an ODBC failure is logged
                // and leaves rslt at 0.
                OdbcCommand cmdCheckLogin = new OdbcCommand("select count(*) from usermaster where login=? and id !=?", conn);
                cmdCheckLogin.Parameters.AddWithValue("@login", txtLogin.Text);
                cmdCheckLogin.Parameters.AddWithValue("@id", Request.QueryString["Id"] ?? "");
                rslt = Convert.ToInt32(cmdCheckLogin.ExecuteScalar().ToString());

                #endregion

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                Session["ErrorPosition"] = "After ExecuteScalar";
            }
            catch (OdbcException oe)
            {
                exp.WriteToLog("UserDetails ASPX.CS, btnUpdate_Click Event", oe.ToString());
            }

            if (rslt == 0)
            {
                if (rslt1 == 0)
                {
                    if (IsUpdate == false)
                    {
                        WriteToSelsalixAuditLog("Logging in for User Add");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging in for User Update");
                    }


                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    blnUpadte = UpdateMaster();

                    valuesAfterOperation = "After Updated Record From UserDetails with Id=" + ValidLogin + ",Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text +
                                            ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text +
                                                ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"] + ",IsActive=" + IsActive;

                    if (blnUpadte)
                    {
                        if (IsUpdate == false)
                        {
                            try
                            {

                                USERid = ViewState["uID"].ToString();
                                PasswordPolicyRepository pprep = new PasswordPolicyRepository();
                                pprep.AddNewUserInPasswordPolicy(USERid, false, txtLogin.Text, txtName.Text, (string)ViewState["AutoTempPassword"], ref msg, ref MailMessage);

                                if (msg.Contains("successfully"))
                                {
                                    exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");

                                    // The mail is sent only when the policy store returned a body
                                    // and an address was entered.
                                    if (MailMessage != "" && txtEmail.Text != "")
                                    {
                                        SelsalixDetails zyd = new SelsalixDetails();

                                        MailDetails md = new MailDetails();
                                        md.ToEmailID = txtEmail.Text;
                                        md.Subject = "Registration";
                                        md.MessageBody = MailMessage;

                                        zyd.SendMail(md);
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

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        if (IsUpdate == false)
                        {
                            WriteToSelsalixAuditLog("Logging out for User Add");
                        }
                        else
                        {
                            WriteToSelsalixAuditLog("Logging out for User Update");
                        }

                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");

                        if (!(string.IsNullOrEmpty(Request.QueryString["Id"])))
                        {
                            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                        }
                    }
                    else
                    {
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of usermaster", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        if (IsUpdate == false)
                        {
                            WriteToSelsalixAuditLog("Logging out for User Add with Exception.");
                        }
                        else
                        {
                            WriteToSelsalixAuditLog("Logging out for User Update  with Exception.");
                        }
                    }
                }
                else
                {
                    string tempLabel = umGen.getLabelName("PARTY");
                    tempLabel = tempLabel.Substring(0, tempLabel.Length - 2);
                    lblErrorMsg.Text = "Selected parent is already assigned to " + tempLabel + ".Please Select Another Parent";
                }

                if (String.IsNullOrEmpty(Request.QueryString[("ID")]))
                {
                    // Unlike the other branch, this replaces the label text instead of appending
                    // to it.
                    lblErrorMsg.Text = "Fill Aleart Details ";
                }
            }
            else
            {
                Response.Write("<script language='javascript'> {window.alert('Login Id Allready Exists');} </script>");
            }
        }
        // The before-image is dropped after any attempt, so it is not reused by a later postback.
        Session.Remove("valuesBeforeOperation");
    }

    #endregion Update and Add button Events

    #region Delete Button Event

    /// <summary>
    /// Deletes the open user after a database check. DELETEUSERRECORD returning 1 blocks the
    /// delete. Any other result deletes UserMaster and seven dependent tables in one transaction,
    /// commits, writes a Delete audit entry from the stored tracking table, then refreshes the
    /// opener and closes the popup. ODBC errors roll back and show a message.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "UserDetails ASPX.CS, btnDelete_Click Event";
        Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection conn = new OdbcConnection();
        OdbcCommand iCmd = new OdbcCommand();
        OdbcTransaction oTrans = null;
        string strQry;
        string strMsg = "";

        try
        {
            conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn.Open();

            // The check function receives the query-string id; the deletes below use uid restored
            // from ViewState, which Page_Load set from the loaded row of that same id.
            OdbcCommand cmd = new OdbcCommand("select dbo.DELETEUSERRECORD(?)", conn);
            cmd.Parameters.AddWithValue("@id", Request.QueryString["Id"] ?? "");
            Object ob = cmd.ExecuteScalar();
            if (ob != null && ob != DBNull.Value)
            {
                strMsg = ob.ToString();
            }
            // A result of 1 blocks deletion; the message uses the SALESMAN and PARTY captions with
            // their colons removed.
            if (strMsg == "1")
            {
                lblErrorMsg.Text = umGen.getLabelName("SALESMAN").Replace(":", "") + " have entry in UserHierarchy or " + umGen.getLabelName("PARTY").Replace(":", "") + " assigned to him. ";
            }
            else
            {
                WriteToSelsalixAuditLog("Logging in for User Delete");

                Session["ErrorPosition"] = "After OdbcConnection";
                // All eight deletes share oTrans, so a failure in any one rolls them all back
                // together.
                oTrans = conn.BeginTransaction();
                Session["ErrorPosition"] = "After BeginTransaction";

                iCmd.Connection = conn;
                iCmd.Transaction = oTrans;

                // The before-image is logged before any delete runs.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete";

                strQry = "DELETE FROM UserMaster WHERE Id=?";
                valuesAfterOperation = "After Deleted Record From UserMaster With Id" + uid;

                iCmd.CommandText = strQry;
                iCmd.Parameters.AddWithValue("@id", uid);
                iCmd.ExecuteNonQuery();

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                // Dependent rows keyed by userid are removed after UserMaster, within the same
                // transaction.
                OdbcCommand iCommand = new OdbcCommand("DELETE FROM UserReportingArea where userid=?", conn);
                iCommand.Parameters.AddWithValue("@userid", uid);
                iCommand.Transaction = oTrans;
                iCommand.ExecuteNonQuery();

                OdbcCommand iCmdtreedel = new OdbcCommand("DELETE FROM ORGANIZATIONTREE where userid=?", conn);
                iCmdtreedel.Parameters.AddWithValue("@userid", uid);
                iCmdtreedel.Transaction = oTrans;
                iCmdtreedel.ExecuteNonQuery();

                OdbcCommand iCmdfrp = new OdbcCommand("DELETE FROM FAVOURITEREPORTUSERS where userid=?", conn);
                iCmdfrp.Parameters.AddWithValue("@userid", uid);
                iCmdfrp.Transaction = oTrans;
                iCmdfrp.ExecuteNonQuery();

                OdbcCommand iCmdCAR = new OdbcCommand("DELETE FROM CONTROLACCESSRIGHTS where userid=?", conn);
                iCmdCAR.Parameters.AddWithValue("@userid", uid);
                iCmdCAR.Transaction = oTrans;
                iCmdCAR.ExecuteNonQuery();

                OdbcCommand iCmdAM = new OdbcCommand("DELETE FROM UserAreaMapping where userid=?", conn);
                iCmdAM.Parameters.AddWithValue("@userid", uid);
                iCmdAM.Transaction = oTrans;
                iCmdAM.ExecuteNonQuery();

                OdbcCommand iCmdPU = new OdbcCommand("DELETE FROM PUSER where userid=?", conn);
                iCmdPU.Parameters.AddWithValue("@userid", uid);
                iCmdPU.Transaction = oTrans;
                iCmdPU.ExecuteNonQuery();

                OdbcCommand iCmdad = new OdbcCommand("DELETE FROM UserAlertDetails where userid=?", conn);
                iCmdad.Parameters.AddWithValue("@userid", uid);
                iCmdad.Transaction = oTrans;
                iCmdad.ExecuteNonQuery();

                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete";
                // The commit happens only after all eight deletes succeed.
                oTrans.Commit();

                // The audit entry is built from the tracking rows whose OldValue differs from
                // NewValue, listing their old values.
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");

                WriteToSelsalixAuditLog("Logging out for User Delete");
                Response.Write("One Record Deleted !");
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("UserDetails ASPX.CS, btnDelete_Click Event", oe.ToString());
            // oTrans is still null when the failure came before BeginTransaction, e.g. in the
            // check query, so there is nothing to roll back.
            if (oTrans != null)
            {
                oTrans.Rollback();
            }
            WriteToSelsalixAuditLog("Logging out for User Delete with Exception");

            Response.Write("Can't Delete Record !" + oe.Message.ToString());
            lblErrorMsg.Text = "Error while Delete.";
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

            Session.Remove("valuesBeforeOperation");
        }
    }

    #endregion

    private void txtPin_TextChanged(object sender, System.EventArgs e)
    {

    }

    #region Method

    /// <summary>
    /// Binds the branch, parent, other-parent and user-type dropdowns, each with a placeholder item
    /// inserted at index 0. When usertype is 0, the type list and ddlOtherType include type 0;
    /// otherwise type 0 is left out. ddlOtherType lists active users of the configured user group,
    /// excluding type 2.
    /// </summary>
    private void FillCombo(string usertype)
    {
        ddlBranch.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRANCH'");
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "id";
        ddlBranch.DataBind();
        // The placeholder drops the caption's last two characters, e.g. Branch : gives Select
        // Branch.
        ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
        // ddlParent lists users of type 1 or 2, ordered by name.
        string qrycmb = "Select Id,Name FROM USERMASTER WHERE Type in('1','2') ORDER BY Name ";
        DataSet ds = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", qrycmb);
        ddlParent.DataSource = ds;
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "Id";
        ddlParent.DataBind();
        ddlParent.Items.Insert(0, "Select Parent");
        if (usertype == "0")
        {
            ddlOtherType.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where type in(select id from UserType where UserGroup = 'Selsalix Users') and type != 2 and IsActive = 1");
        }
        else
        {
            ddlOtherType.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where type in(select id from UserType where UserGroup = 'Selsalix Users' and id != 0) and type != 2 and IsActive = 1");
        }
        ddlOtherType.DataTextField = "Name";
        ddlOtherType.DataValueField = "id";
        ddlOtherType.DataBind();
        ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));
        if (usertype == "0")
        {
            ddlUserType.DataSource = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UserType", "Select Id,UserName as Name from UserType where UserGroup = 'Selsalix Users'");
            ddlUserType.DataTextField = "Name";
            ddlUserType.DataValueField = "id";
            ddlUserType.DataBind();
            ddlUserType.Items.Insert(0, "Select Type");
        }
        else
        {
            ddlUserType.DataSource = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UserType", "Select Id,UserName as Name from UserType where UserGroup = 'Selsalix Users' and id != 0");
            ddlUserType.DataTextField = "Name";
            ddlUserType.DataValueField = "id";
            ddlUserType.DataBind();
            ddlUserType.Items.Insert(0, "Select Type");
        }
    }

    /// <summary>
    /// Writes one row to the current month's audit table, first running prCreateMonthWiseTables
    /// when that table is missing. The table suffix is the four-digit year followed by a two-digit
    /// month. Only the description varies between calls; OperationType and the before and after
    /// values are stored empty. Errors are logged and kept here, so a failed audit write does not
    /// stop the caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQry = string.Empty;
        try
        {
            // The month part uses a two-digit month as it is and puts 0 before a one-digit month,
            // e.g. month 7 gives 07 and month 11 gives 11.
            string strTablePrefix = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strExistanceFlag = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strTablePrefix + "'");
            if (strExistanceFlag == "0")
            {
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
            }
            strQry = "insert into SelsalixAuditLog_" + strTablePrefix + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(" +
                            "?,?,getdate(),?,?,'','','',?,?)";

            // Positional values: the acting user, the query-string id as MasterId, the page file
            // name as ControlName, the description, the client IP from Session, and the session
            // id.
            ExecuteQuery(strQry, Session["UserId"], Request.QueryString["Id"], System.IO.Path.GetFileName(Request.Path), ChangeDescription, (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Builds a random string of limit characters from 69 symbols: 10 digits, 7 punctuation marks,
    /// and 26 lower-case and 26 upper-case letters. Each character takes four bytes from a
    /// cryptographic generator, reads them as an unsigned integer and uses the remainder after
    /// division by 69 as the index. Example: a value of 1000 gives 1000 mod 69 = 34, the lower-case
    /// letter r. A limit of 0 or less returns empty text.
    /// </summary>
    public static string GeneratePassword(int limit)
    {
        string strCharacters = "1 2 3 4 5 6 7 8 9 0 ! @ # $ % & ?";
        strCharacters += " a b c d e f g h i j k l m n o p q r s t u v w x y z";
        strCharacters += " A B C D E F G H I J K L M N O P Q R S T U V W X Y Z";
        // Splitting on spaces gives one-character entries; each appended part starts with a space,
        // so no empty entry appears between the parts.
        string[] charArray = strCharacters.Split(' ');
        string strPass = "";
        string temp = "";
        byte[] randomBytes = new byte[4];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            for (int iCount = 0; iCount < Convert.ToInt32(limit); iCount++)
            {
                rng.GetBytes(randomBytes);
                temp = charArray[BitConverter.ToUInt32(randomBytes, 0) % (uint)charArray.Length];
                strPass += temp;
            }
        }
        return strPass;
    }

    /// <summary>
    /// Writes the form to the database in one transaction. It copies control values into NewValue
    /// and builds one in-memory row per target table, or several for UserAreaMapping, holding only
    /// changed values. It then turns each row into an INSERT or UPDATE with positional parameters
    /// and logs each write to auditlog. Values for Puser are collected along the way and written
    /// after the commit for user types 1 and 2. If anything in the try block throws, it rolls back,
    /// logs and returns false.
    /// </summary>
    private bool UpdateMaster()
    {
        bool blnUpdate = true;
        string strColumn = string.Empty;
        string tableName = string.Empty;
        string strSql = string.Empty;
        DataSet dsSchema = new DataSet();
        DataTable dtTable = new DataTable();
        string oldValue = string.Empty;
        string groupName = string.Empty;
        string ChangeDescription = string.Empty;
        string OldValue = string.Empty;
        string NewValue = string.Empty;
        string strValues = string.Empty;
        string strColumns = string.Empty;
        string strUpdate = string.Empty;
        string Pwd = string.Empty;
        int IdNumber;
        string intId = string.Empty;
        string strAreaName = string.Empty;
        string strAreaAlias = string.Empty;
        string strBranchName = string.Empty;
        string strBranchAlias = string.Empty;
        Boolean findParent = false;
        string strId = string.Empty;
        DataSet dsArea = new DataSet();
        string strAreaId = string.Empty;
        string strUAreaId = string.Empty;
        string stridLst = string.Empty;
        Boolean blnUserAreaMapping = false;
        List<object> lstValues = new List<object>();
        List<object> lstUpdate = new List<object>();
        List<object> lstPuserValues = new List<object>();
        List<object> lstPuserUpdate = new List<object>();
        object[] sqlValues = new object[0];

        // Cleared so that an area list from an earlier save is not reused; it is set again only
        // when the USERMASTER AreaId changes.
        Session["AreaListIds"] = null;

        OdbcCommand iCmd = new OdbcCommand();
        OdbcTransaction oTrans = null;
        OdbcConnection conn = new OdbcConnection();
        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        try
        {
            if (ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];

                #region Update New Values to dtMasterInfo
                // Rows with an empty or unknown ControlName find no control and keep the NewValue
                // they already had.
                for (int iRow = 0; iRow < dtMasterInfo.Rows.Count; iRow++)
                {
                    strColumn = (string)dtMasterInfo.Rows[iRow]["ControlName"];
                    Control mycontrol = this.FindControl(strColumn);
                    if (mycontrol != null)
                    {
                        if (mycontrol is TextBox)
                        {
                            TextBox myTextbox = (TextBox)mycontrol;
                            dtMasterInfo.Rows[iRow]["NewValue"] = myTextbox.Text;

                        }
                        else if (mycontrol is CheckBox)
                        {
                            CheckBox myCheckbox = (CheckBox)mycontrol;
                            if (myCheckbox.Checked == true)
                            {
                                // The checkbox state is stored as 1 or 0.
                                dtMasterInfo.Rows[iRow]["NewValue"] = '1';
                            }
                            else
                            {
                                dtMasterInfo.Rows[iRow]["NewValue"] = '0';
                            }
                        }
                        else if (mycontrol is DropDownList)
                        {
                            DropDownList myDropdown = (DropDownList)mycontrol;
                            // Index 0 is the placeholder item, so it counts as no selection.
                            if (myDropdown.SelectedIndex == 0)
                            {
                                dtMasterInfo.Rows[iRow]["NewValue"] = null;
                            }
                            else
                            {
                                dtMasterInfo.Rows[iRow]["NewValue"] = myDropdown.SelectedValue;
                            }
                        }
                    }
                }
                #endregion

                #region Create Puser DataTable
                // Puser's real columns, read from INFORMATION_SCHEMA, define dtPTable; drProw
                // collects the values mirrored into Puser from the tables handled below.
                strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'Puser'";
                DataSet dsPSchema = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                DataTable dtPTable = new DataTable();
                dtPTable.TableName = "Puser";
                for (int iRow = 0; iRow < dsPSchema.Tables[0].Rows.Count; iRow++)
                {
                    dtPTable.Columns.Add(dsPSchema.Tables[0].Rows[iRow]["COLUMN_NAME"].ToString());
                }

                DataRow drProw = dtPTable.NewRow();
                #endregion

                #region Check For Multiple Table And Create Same Structure Table

                //Find The Table Names From Master Datatable
                DataTable MasterData = dtMasterInfo.DefaultView.ToTable(true, "TableName");
                // Loops over the distinct table names in dtMasterInfo. For each name, a DataTable
                // with that table's real columns is built and added to dsSchema, even when no row
                // is put into it.
                for (int iRow = 0; iRow < MasterData.Rows.Count; iRow++)
                {
                    tableName = MasterData.Rows[iRow][0].ToString().ToUpper();

                    DataRow[] ResultData = dtMasterInfo.Select("TableName = '" + tableName + "'");
                    strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + tableName + "'";
                    DataSet dsColumns = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                    dtTable = new DataTable();
                    dtTable.TableName = tableName;
                    for (int iRow1 = 0; iRow1 < dsColumns.Tables[0].Rows.Count; iRow1++)
                    {
                        dtTable.Columns.Add(dsColumns.Tables[0].Rows[iRow1]["COLUMN_NAME"].ToString());
                    }
                    if (ResultData.Length >= 1)
                    {
                        #region Check for Group Records
                        //For Group Records 
                        if (tableName.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow dataRow in ResultData)
                            {
                                strColumn = (string)dataRow["ColumnName"];

                                if (dataRow["OldValue"].ToString().Trim() != dataRow["NewValue"].ToString().Trim())
                                {
                                    DataRow drow = dtTable.NewRow();
                                    drow[strColumn] = dataRow["NewValue"].ToString();
                                    drow["GroupId"] = dataRow["GroupId"].ToString();
                                    dtTable.Rows.Add(drow);
                                    groupName = (string)dataRow["GroupId"];
                                    if (drProw.Table.Columns.Contains(groupName + "Id"))
                                    {
                                        drProw[groupName + "Id"] = dataRow["NewValue"];
                                        if ((string)dataRow["NewValue"] != "")
                                        {
                                            strSql = "Select Name,Alias from subgroupmaster where id=?";
                                            dsArea = FillDataSet(strSql, (string)dataRow["NewValue"]);
                                            if (drProw.Table.Columns.Contains(groupName))
                                            {
                                                drProw[groupName] = (string)dsArea.Tables[0].Rows[0]["Name"];
                                            }
                                            if (drProw.Table.Columns.Contains(groupName + "Alias"))
                                            {
                                                drProw[groupName + "Alias"] = (string)dsArea.Tables[0].Rows[0]["Alias"];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion Check for Group Records
                        #region Check for UserAreaMapping

                        else if ((dtTable.Columns.Contains("UserAreaId")) && tableName.ToUpper() == "USERAREAMAPPING")
                        {

                            // UserAreaMapping: the comma list in UserAreaId is split into one row
                            // per area, each carrying the ClientId choice and, in edit mode, the
                            // user id. Example: A1,A2 gives two rows, while an empty list gives
                            // one row with an empty area.
                            string[] strUserArea = null;

                            string strclientId = string.Empty;
                            foreach (DataRow dataRow in ResultData)
                            {
                                strColumn = (string)dataRow["ColumnName"];
                                if (dataRow["ColumnName"].ToString().ToLower() == "userareaid")
                                {
                                    strUserArea = (dataRow["NewValue"].ToString()).Split(',');

                                }
                                if (dataRow["ColumnName"].ToString().ToLower() == "clientid")
                                {
                                    strclientId = (string)dataRow["NewValue"];
                                }
                            }
                            for (int i = 0; i < strUserArea.Length; i++)
                            {
                                DataRow drow1 = dtTable.NewRow();
                                if (Request.QueryString["id"] != "")
                                {
                                    drow1["USERID"] = Request.QueryString["id"];
                                }
                                drow1["USERAREAID"] = strUserArea[i];
                                drow1["ClientId"] = strclientId;
                                dtTable.Rows.Add(drow1);
                            }
                        }
                        #endregion Check for UserAreaMapping
                        #region Check for Normal Updates
                        //For Normal Updates
                        else
                        {
                            // Every other table gets a single row holding only what changed;
                            // unchanged columns stay empty and are skipped when the SQL is built.
                            DataRow drow = dtTable.NewRow();

                            foreach (DataRow dataRow in ResultData)
                            {
                                strColumn = (string)dataRow["ColumnName"];

                                // Key columns keep their loaded value, so an update targets the
                                // record as it was loaded.
                                if (strColumn.ToUpper() == "ID" || strColumn.ToUpper() == "USERID")
                                {
                                    drow[strColumn] = (string)dataRow["OldValue"];
                                }
                                else if (strColumn.ToUpper() == "AREAID" && tableName.ToUpper() == "USERMASTER")
                                {
                                    // A changed USERMASTER AreaId stores only the first id of the
                                    // list in the table row and keeps the whole list in Session
                                    // AreaListIds. Puser gets the full list as AreaId, plus the
                                    // first area's name and alias. Example: A3,A4 stores A3.
                                    if (dataRow["OldValue"].ToString().Trim() != dataRow["NewValue"].ToString().Trim())
                                    {
                                        String[] iStr = dataRow["NewValue"].ToString().Split(',');
                                        drow[strColumn] = iStr[0];
                                        Session["AreaListIds"] = iStr;
                                        if (drProw.Table.Columns.Contains("AreaId") && dtTable.TableName.ToUpper() == "USERMASTER")
                                        {
                                            drProw["AreaId"] = (string)dataRow["NewValue"];
                                            if (dataRow["NewValue"].ToString() != "")
                                            {
                                                strSql = "Select Name,Alias from subgroupmaster where id=?";
                                                dsArea = FillDataSet(strSql, iStr[0]);
                                                if (drProw.Table.Columns.Contains("Area"))
                                                {
                                                    drProw["Area"] = (string)dsArea.Tables[0].Rows[0]["Name"];
                                                }
                                                if (drProw.Table.Columns.Contains("AreaAlias"))
                                                {
                                                    drProw["AreaAlias"] = (string)dsArea.Tables[0].Rows[0]["Alias"];
                                                }
                                            }
                                        }
                                    }
                                }                                
                                else if (strColumn.ToUpper() == "BRANCHID" && tableName.ToUpper() == "USERMASTER")
                                {
                                    // A changed branch is written to both the table row and Puser
                                    // BranchId, and the branch's name and alias are looked up when
                                    // the new value is not empty.
                                    if (dataRow["OldValue"].ToString().Trim() != dataRow["NewValue"].ToString().Trim())
                                    {
                                        drow[strColumn] = (string)dataRow["NewValue"];
                                        drProw["BranchId"] = (string)dataRow["NewValue"];
                                        if (dataRow["NewValue"].ToString() != "")
                                        {
                                            strSql = "Select Name,Alias from subgroupmaster where id=?";
                                            dsArea = FillDataSet(strSql, (string)dataRow["NewValue"]);
                                            if (drProw.Table.Columns.Contains("Branch"))
                                            {
                                                drProw["Branch"] = (string)dsArea.Tables[0].Rows[0]["Name"];
                                            }
                                            if (drProw.Table.Columns.Contains("BranchAlias"))
                                            {
                                                drProw["BranchAlias"] = (string)dsArea.Tables[0].Rows[0]["Alias"];
                                            }
                                        }                                        
                                    }
                                }
                                else
                                {
                                    // A changed value that is now empty is marked BLANK, so the
                                    // build loop still binds it for the update; that loop turns
                                    // BLANK back into empty text for UPDATE parameters.
                                    if (dataRow["OldValue"].ToString().Trim() != dataRow["NewValue"].ToString().Trim())
                                    {
                                        if (!string.IsNullOrEmpty(dataRow["NewValue"].ToString().Trim()))
                                        {
                                            drow[strColumn] = (string)dataRow["NewValue"];
                                            // Columns that Puser also has are mirrored into
                                            // drProw, except AreaId, which the branch above
                                            // handles.
                                            if (strColumn.ToUpper() != "AREAID" && drProw.Table.Columns.Contains(strColumn))
                                            {
                                                drProw[strColumn] = (string)dataRow["NewValue"];
                                            }
                                            
                                        }
                                        else
                                        {
                                            drow[strColumn] = "BLANK";
                                            if (strColumn.ToUpper() != "AREAID" && drProw.Table.Columns.Contains(strColumn))
                                            {
                                                drProw[strColumn] = "BLANK";
                                            }
                                        }
                                    }
                                }
                            }
                            dtTable.Rows.Add(drow);
                        }
                        #endregion
                    }
                    dsSchema.Tables.Add(dtTable);
                }
                // drProw becomes the single Puser row read after the commit.
                dtPTable.Rows.Add(drProw);
                #endregion
                #region Generate unique Id

                // Edit mode keeps the query id. Add mode takes the number GetIntID returns for
                // MAX(ID) and pads it to 15 digits with zeros, e.g. 42 gives 000000000000042.
                // ViewState uID passes the id back to AddUpadteUser.
                if (Request.QueryString["Id"] != "")
                {
                    strId = Request.QueryString["Id"];
                    ViewState["uID"] = strId;
                }
                else
                {
                    strSql = "select MAX(ID) from USERMASTER";
                    Int32 userId = umGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
                    strId = userId.ToString().Trim().PadLeft(15, '0');
                    strApplyPasswordPolicy = strId;
                    ViewState["uID"] = strId;
                }

                #endregion

                #region Update Into Database

                conn.Open();
                // One transaction covers the table and auditlog writes made through iCmd below;
                // its read-uncommitted level applies to the existence counts read through the same
                // command.
                oTrans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);

                iCmd.Connection = conn;
                iCmd.Transaction = oTrans;
                // For each row, strColumns and strValues build an INSERT and strUpdate a SET list,
                // while lstValues and lstUpdate hold the matching parameters in the order of the ?
                // marks. strAreaId, strUAreaId and stridLst collect Puser column, value and SET
                // text in the same way, and they are not reset between rows.
                for (int iTab = 0; iTab < dsSchema.Tables.Count; iTab++)
                {
                    for (int iRow = 0; iRow < dsSchema.Tables[iTab].Rows.Count; iRow++)
                    {
                        strColumns = string.Empty;
                        strValues = string.Empty;
                        strUpdate = string.Empty;
                        ChangeDescription = "";
                        strSql = string.Empty;
                        lstValues.Clear();
                        lstUpdate.Clear();
                        sqlValues = new object[0];
                        for (int iCol = 0; iCol < dsSchema.Tables[iTab].Columns.Count; iCol++)
                        {

                            // Key columns take strId instead of the row value; a UserId column is
                            // also queued once for the Puser insert.
                            if (dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "ID" || dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "USERID")
                            {
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                strValues = strValues + "?,";
                                lstValues.Add(strId);
                                if (dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() != "ID" && drProw.Table.Columns.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName))
                                {
                                    // The Contains test on the column-name list stops a column
                                    // from being queued for Puser twice when several tables have
                                    // it.
                                    if (!strAreaId.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName))
                                    {
                                        strAreaId = strAreaId + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                        strUAreaId = strUAreaId + "?,";
                                        lstPuserValues.Add(strId);
                                    }
                                }
                            }
                            else if (dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "PASSWORD")
                            {
                                // A new five-character password is generated and stored as its
                                // lower-case MD5 hex, 32 characters, written inline into VALUES.
                                // It is not added to strUpdate, so an update leaves the stored
                                // password unchanged. The plain text goes to ViewState for the
                                // notice mail.
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                Pwd = GeneratePassword(5);
                                // Create a new instance of the MD5 object.
                                MD5 md5Hasher = MD5.Create();
                                md5Hasher.ComputeHash(System.Text.Encoding.ASCII.GetBytes(Pwd));

                                // ComputeHash - returns byte array  
                                byte[] bytes = md5Hasher.Hash;

                                // Convert the byte array to string format
                                StringBuilder sb = new StringBuilder();
                                for (int i = 0; i < bytes.Length; i++)
                                {
                                    // x2 gives two lower-case hex digits per byte, e.g. 10 becomes
                                    // 0a.
                                    sb.Append(bytes[i].ToString("x2"));
                                }
                                string tempPwd = sb.ToString();
                                ViewState["AutoTempPassword"] = Pwd;



                                strValues = strValues + "'" + tempPwd + "',";

                            }
                            else if (dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "LASTEDITDATE")
                            {
                                // The edit date comes from the database clock on both insert and
                                // update.
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                strValues += "getdate(),";
                                strUpdate = strUpdate + dsSchema.Tables[iTab].Columns[iCol].ColumnName + " = getdate(),";
                                if (drProw.Table.Columns.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName) && !(strAreaId.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName)))
                                {
                                    strAreaId = strAreaId + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                    strUAreaId += "getdate(),";
                                    stridLst = stridLst + dsSchema.Tables[iTab].Columns[iCol].ColumnName + " = getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "EDITEDBY")
                            {
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";

                                // The editor stamp is the session id and the acting user id joined
                                // by a bar, e.g. abc|U1.
                                strValues = strValues + "'" + Session.SessionID + "|" + Session["UserId"] + "',";
                                strUpdate = strUpdate + dsSchema.Tables[iTab].Columns[iCol].ColumnName + " = '" + Session.SessionID + "|" + Session["UserId"] + "',";
                                if (drProw.Table.Columns.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName) && !(strAreaId.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName)))
                                {
                                    strAreaId = strAreaId + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                    strUAreaId = strUAreaId + Session["UserId"] + ",";
                                    stridLst = stridLst + dsSchema.Tables[iTab].Columns[iCol].ColumnName + " = '" + Session["UserId"] + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "CREATEDBY")
                            {
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                strValues = strValues + "'" + Session.SessionID + "|" + Session["UserId"] + "',";
                                if (drProw.Table.Columns.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName) && !(strAreaId.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName)))
                                {
                                    strAreaId = strAreaId + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                    strUAreaId = strUAreaId + Session["UserId"] + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "CREATEDDATE")
                            {
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                strValues += "getdate(),";
                                if (drProw.Table.Columns.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName) && !(strAreaId.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName)))
                                {
                                    strAreaId = strAreaId + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                    strUAreaId += "getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "DELETEDBY")
                            {
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                strValues = strValues + "'" + Session.SessionID + "|" + Session["UserId"] + "',";
                                if (drProw.Table.Columns.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName) && !(strAreaId.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName)))
                                {
                                    strAreaId = strAreaId + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                    strUAreaId = strUAreaId + Session["UserId"] + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "DELETEDDATE")
                            {
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                strValues += "getdate(),";
                                if (drProw.Table.Columns.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName) && !(strAreaId.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName)))
                                {
                                    strAreaId = strAreaId + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                    strUAreaId += "getdate(),";
                                }
                            }
                            else if (dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "CLIENTID")
                            {
                                // ClientId and UserAreaId are bound straight from the row built
                                // above, including empty values.
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                strValues = strValues + "?,";
                                lstValues.Add((string)dsSchema.Tables[iTab].Rows[iRow][iCol]);
                            }
                            else if (dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "USERAREAID")
                            {
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                strValues = strValues + "?,";
                                lstValues.Add((string)dsSchema.Tables[iTab].Rows[iRow][iCol]);
                            }
                            else if (Request.QueryString["Id"] != "" && dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "DELETEFLAG")
                            {
                                // In edit mode, a DeleteFlag column receives 1 in the insert text.
                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                strValues += "'1',";
                                if (drProw.Table.Columns.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName) && !(strAreaId.Contains(dsSchema.Tables[iTab].Columns[iCol].ColumnName)))
                                {
                                    strAreaId = strAreaId + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                    strUAreaId += "'1',";
                                }
                            }
                            else if (dsSchema.Tables[iTab].Rows[iRow][iCol].ToString() != "")
                            {
                                #region Identify Whether The User Has a Parent Or Not
                                // A non-empty value is bound for both insert and update. A value
                                // in ORGANIZATIONTREE ParentId also sets findParent, which later
                                // triggers the parent-list refresh.
                                if (dsSchema.Tables[iTab].TableName.ToUpper() == "ORGANIZATIONTREE" && dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "PARENTID")
                                {
                                    findParent = true;
                                }
                                #endregion

                                strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                strValues = strValues + "?,";
                                lstValues.Add((string)dsSchema.Tables[iTab].Rows[iRow][iCol]);
                                string strValue = (string)dsSchema.Tables[iTab].Rows[iRow][iCol];
                                // BLANK becomes empty text for the UPDATE, so a cleared field is
                                // saved as empty.
                                if (strValue == "BLANK")
                                {
                                    strValue = "";
                                }
                                // ChangeDescription lists column : value pairs for the auditlog
                                // row, e.g. Name : X,Pin : 12, with the last comma trimmed later.
                                ChangeDescription = ChangeDescription + dsSchema.Tables[iTab].Columns[iCol].ColumnName + " : " + dsSchema.Tables[iTab].Rows[iRow][iCol].ToString() + ",";
                                strUpdate = strUpdate + dsSchema.Tables[iTab].Columns[iCol].ColumnName + " = ?,";
                                lstUpdate.Add(strValue);
                            }
                            else
                            {
                                // Empty values are inserted only for columns named in the
                                // MasterColumnWithBlankValue setting. The list is upper-cased and
                                // wrapped in commas so that only whole names match, e.g. fax,pin
                                // becomes ,FAX,PIN, which matches ,PIN, but not ,PINCODE,.
                                strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                string strIds = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                strIds = strIds.ToUpper();
                                if (!(strIds.StartsWith(",")))
                                {
                                    strIds = "," + strIds;
                                }
                                if (!(strIds.EndsWith(",")))
                                {
                                    strIds = strIds + ",";
                                }
                                if (strIds.Contains("," + dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() + ","))
                                {
                                    #region Identify Whether The User Has a Parent Or Not
                                    if (dsSchema.Tables[iTab].TableName.ToUpper() == "ORGANIZATIONTREE" && dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "PARENTID")
                                    {
                                        findParent = true;
                                    }
                                    #endregion

                                    strColumns = strColumns + dsSchema.Tables[iTab].Columns[iCol].ColumnName + ",";
                                    strValues = strValues + "?,";
                                    lstValues.Add(dsSchema.Tables[iTab].Rows[iRow][iCol].ToString());
                                    ChangeDescription = ChangeDescription + dsSchema.Tables[iTab].Columns[iCol].ColumnName + " : " + dsSchema.Tables[iTab].Rows[iRow][iCol].ToString() + ",";
                                }
                            }
                            // For a new user, the entered name and login are kept in Session so
                            // btnAlertDetails_Click can find the new id later.
                            if (String.IsNullOrEmpty(Request.QueryString["Id"]))
                            {
                                if (dsSchema.Tables[iTab].TableName.ToUpper() == "USERMASTER" && dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "NAME")
                                {
                                    Session["NameOfUserMaster"] = (string)dsSchema.Tables[iTab].Rows[iRow][iCol];
                                }
                                if (dsSchema.Tables[iTab].TableName.ToUpper() == "USERMASTER" && dsSchema.Tables[iTab].Columns[iCol].ColumnName.ToUpper() == "LOGIN")
                                {
                                    Session["LoginOfUserMaster"] = (string)dsSchema.Tables[iTab].Rows[iRow][iCol];
                                }
                            }

                        }
                        // Removes the trailing comma from each built list.
                        if (strColumns.Length > 0)
                        {
                            strColumns = strColumns.Substring(0, strColumns.Length - 1);
                        }
                        if (strValues.Length > 0)
                        {
                            strValues = strValues.Substring(0, strValues.Length - 1);
                        }
                        if (strUpdate.Length > 0)
                        {
                            strUpdate = strUpdate.Substring(0, strUpdate.Length - 1);
                        }
                        if (ChangeDescription.Length > 0)
                        {
                            ChangeDescription = ChangeDescription.Substring(0, ChangeDescription.Length - 1);
                        }
                        strSql = string.Empty;
                        // With no reporting area, or no parent, both lists are cleared, so nothing
                        // is written for that table.
                        if (dsSchema.Tables[iTab].TableName.ToUpper() == "USERREPORTINGAREA" && dsSchema.Tables[iTab].Rows[0]["AreaId"].ToString() == "")
                        {
                            strColumns = "";
                            strUpdate = "";
                        }

                        if (dsSchema.Tables[iTab].TableName.ToUpper() == "ORGANIZATIONTREE" && dsSchema.Tables[iTab].Rows[0]["ParentId"].ToString() == "")
                        {
                            strColumns = "";
                            strUpdate = "";
                        }
                        if (Request.QueryString["Id"] != "")
                        {
                            // In edit mode these tables may not have a row yet, so a count by user
                            // id, plus group id for DETAILS tables, chooses an INSERT when it is 0
                            // and an UPDATE otherwise.
                            if (dsSchema.Tables[iTab].TableName.ToUpper().Contains("DETAILS") || dsSchema.Tables[iTab].TableName.ToUpper() == "USERREPORTINGAREA" || dsSchema.Tables[iTab].TableName.ToUpper() == "ORGANIZATIONTREE")
                            {
                                intId = "";
                                if (dsSchema.Tables[iTab].TableName.ToUpper() == "USERREPORTINGAREA" || dsSchema.Tables[iTab].TableName.ToUpper() == "ORGANIZATIONTREE")
                                {
                                    strSql = "select count(*) from " + dsSchema.Tables[iTab].TableName + " where userid =?";
                                    sqlValues = new object[] { Request.QueryString["Id"].ToString() };
                                }
                                else
                                {
                                    strSql = "select count(*) from " + dsSchema.Tables[iTab].TableName + " where userid =? and groupid = ?";
                                    sqlValues = new object[] { Request.QueryString["Id"].ToString(), dsSchema.Tables[iTab].Rows[iRow]["GroupId"].ToString() };
                                }
                                SetCommand(iCmd, strSql, sqlValues);
                                iCmd.CommandTimeout = 0;
                                Object obj = iCmd.ExecuteScalar();
                                if (obj != null && obj != DBNull.Value)
                                {
                                    intId = obj.ToString();
                                }
                                strSql = string.Empty;
                                if (intId == "0")
                                {
                                    if (strColumns != "")
                                    {
                                        strSql = "Insert into " + dsSchema.Tables[iTab].TableName + " (" + strColumns + ") Values(" + strValues + ") ";
                                        sqlValues = lstValues.ToArray();
                                    }
                                }
                                else
                                {
                                    if (strUpdate != "")
                                    {
                                        if (dsSchema.Tables[iTab].TableName.ToUpper() == "USERREPORTINGAREA" || dsSchema.Tables[iTab].TableName.ToUpper() == "ORGANIZATIONTREE" || dsSchema.Tables[iTab].TableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                                        {
                                            strSql = "Update " + dsSchema.Tables[iTab].TableName + " set " + strUpdate + " where UserId=?";
                                            // Update parameters are the SET values followed by the
                                            // user id, and the group id where used, matching the
                                            // order of the ? marks.
                                            sqlValues = new List<object>(lstUpdate) { Request.QueryString["Id"] }.ToArray();
                                        }
                                        else
                                        {
                                            strSql = "Update " + dsSchema.Tables[iTab].TableName + " set " + strUpdate + " where UserId=? and groupid = ?";
                                            sqlValues = new List<object>(lstUpdate) { Request.QueryString["Id"], dsSchema.Tables[iTab].Rows[iRow]["GroupId"].ToString() }.ToArray();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //Code for Update
                                if (strUpdate != "")
                                {
                                    // Other edit-mode tables are updated by Id, except
                                    // CUSTOMERDIVISIONSALESMAN, which is keyed by UserId.
                                    if (dsSchema.Tables[iTab].TableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                                    {
                                        strSql = "Update " + dsSchema.Tables[iTab].TableName + " set " + strUpdate + " where UserId=?";
                                    }
                                    else
                                    {
                                        strSql = "Update " + dsSchema.Tables[iTab].TableName + " set " + strUpdate + " where Id=?";
                                    }
                                    sqlValues = new List<object>(lstUpdate) { Request.QueryString["Id"] }.ToArray();
                                }

                                #region Identify The Tablename And Perform Action According To This (Here working for userareamapping)

                                // UserAreaMapping is replaced rather than updated: its first row
                                // deletes the user's existing mappings, and then every row is
                                // inserted. blnUserAreaMapping makes the delete run only once.
                                if (dsSchema.Tables[iTab].TableName.ToUpper() == "USERAREAMAPPING")
                                {
                                    if (blnUserAreaMapping == false)
                                    {
                                        //Delete Existing Records In UserAreaMapping
                                        strSql = "Delete UserAreaMapping where UserId=?";
                                        SetCommand(iCmd, strSql, Request.QueryString["Id"]);
                                        iCmd.CommandTimeout = 0;
                                        iCmd.ExecuteNonQuery();

                                        strSql = "Insert into " + dsSchema.Tables[iTab].TableName + " (" + strColumns + ") Values(" + strValues + ") ";
                                        sqlValues = lstValues.ToArray();
                                        blnUserAreaMapping = true;

                                    }
                                    else
                                    {
                                        strSql = "Insert into " + dsSchema.Tables[iTab].TableName + " (" + strColumns + ") Values(" + strValues + ") ";
                                        sqlValues = lstValues.ToArray();
                                    }
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            //Code for Add
                            if (strColumns != "")
                            {
                                // Add mode inserts each table row that has at least one column to
                                // write.
                                strSql = "Insert into " + dsSchema.Tables[iTab].TableName + " (" + strColumns + ") Values(" + strValues + ") ";
                                sqlValues = lstValues.ToArray();
                            }
                        }
                        // Each executed statement with a non-empty change list is followed by an
                        // auditlog insert on the same transaction.
                        if (strSql != "")
                        {
                            SetCommand(iCmd, strSql, sqlValues);
                            iCmd.CommandTimeout = 0;
                            iCmd.ExecuteNonQuery();
                            if (ChangeDescription != "")
                            {
                                ChangeDescription = "Insert " + dsSchema.Tables[iTab].TableName + " through UserDetails page with values," + ChangeDescription;
                                strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";

                                SetCommand(iCmd, strSql, Session.SessionID, Session["UserId"], ChangeDescription);
                                iCmd.ExecuteNonQuery();
                            }
                            strSql = string.Empty;
                        }
                    }
                }

                #region dbsr
                // Type 9 also gets a DistributorSalesRepresentativeMaster row. Its id is the
                // highest existing ID plus 1, or 1 when the query returns nothing (e.g. 41 gives
                // 42). It runs on a separate connection outside the transaction; a failure is
                // logged and makes the method return false, while the commit below still runs.
                if (ddlUserType.SelectedValue.Trim() == "9")
                {
                    string strQry = string.Empty;
                    string strConString = ConfigurationSettings.AppSettings["ConnectionString"];
                    conn = new OdbcConnection(strConString);
                    try
                    {
                        string strRId = "SELECT TOP(1) ID FROM DistributorSalesRepresentativeMaster ORDER BY 1 DESC";
                        string strDBSR = umGen.ReturnScaler(strConString, strRId);
                        if (strDBSR == "")
                        {
                            strDBSR = "1";
                        }
                        else
                        {
                            int tempId = Convert.ToInt32(strDBSR) + 1;
                            strDBSR = tempId.ToString();
                        }

                        string strCreatedDateTime = System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss");
                        strQry = "Insert into DistributorSalesRepresentativeMaster(Id,DistributorId,UserId,IsActive,CreatedById,CreatedDateTime,EditedById,EditedDateTime) values(?,?,?,?,?,?,'','')";
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        conn.Open();
                        cm = new OdbcCommand(strQry, conn);
                        // Binds the id, the hidden distributor id, the new user id, the active
                        // flag, the creator and the creation time, in the order of the ? marks.
                        SetCommand(cm, strQry, strDBSR, hdfid.Value, ViewState["uID"], true, strLoginId, strCreatedDateTime);
                        cm.ExecuteNonQuery();
                        conn.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", ex.Message + " " + ex.StackTrace);
                        exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", strQry);
                        blnUpdate = false;
                        lblErrorMsg.Text = "Error while updating DBSR data,please contact admin.";
                    }
                }
                #endregion

                // The commit comes after all table writes; the audit entry below runs only once it
                // succeeds.
                oTrans.Commit();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "");
                #endregion

                #region Check for Organization Tree
                strSql = string.Empty;
                if (findParent == true)
                {
                    // UserCode values from fnGetUserParent are joined with commas through FOR XML
                    // PATH and cut to 4000 characters, then written with the current name into the
                    // user's customerdivisionsalesman row.
                    tableName = ReturnScalar("select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)", strId);
                    strSql = "Update customerdivisionsalesman set salesman=?,ParentIdList=? where userid=?";
                    ExecuteQuery(strSql, txtName.Text.Trim(), tableName, strId);
                }
                #endregion Check For Organization Tree
                #region Create or Update Postedmaster details

                #region Variable Declaration

                string strId1 = "";

                #endregion

                // Puser is written only for user types 1 and 2.
                if (ddlUserType.SelectedValue == "1" || ddlUserType.SelectedValue == "2")
                {
                    strId1 = "";
                    sqlValues = new object[0];
                    strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                    string strIds = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                    strIds = strIds.ToUpper();
                    for (int iCol1 = 0; iCol1 < dtPTable.Columns.Count; iCol1++)
                    {
                        // A non-empty Puser value goes into both the insert lists and the update
                        // SET list; an empty one goes only into the insert, and only when the
                        // blank-value setting names the column.
                        strId1 = dtPTable.Rows[0][iCol1].ToString();
                        if (strId1 != "")
                        {
                            strAreaId = strAreaId + dtPTable.Columns[iCol1].ColumnName + ",";
                            strUAreaId = strUAreaId + "?,";
                            lstPuserValues.Add(dtPTable.Rows[0][iCol1].ToString());
                            stridLst = stridLst + dtPTable.Columns[iCol1].ColumnName + " = ?,";
                            lstPuserUpdate.Add(dtPTable.Rows[0][iCol1].ToString());
                        }
                        else
                        {
                            strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            strIds = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                            strIds = strIds.ToUpper();
                            if (!(strIds.StartsWith(",")))
                            {
                                strIds = "," + strIds;
                            }
                            if (!(strIds.EndsWith(",")))
                            {
                                strIds = strIds + ",";
                            }
                            if (strIds.Contains("," + dtPTable.Columns[iCol1].ColumnName.ToUpper() + ","))
                            {
                                strAreaId = strAreaId + dtPTable.Columns[iCol1].ColumnName + ",";
                                strUAreaId = strUAreaId + "?,";
                                lstPuserValues.Add(dtPTable.Rows[0][iCol1].ToString());
                            }
                        }
                    }
                    if (strAreaId.Length > 0)
                    {
                        strAreaId = strAreaId.Substring(0, strAreaId.Length - 1);
                    }
                    if (strUAreaId.Length > 0)
                    {
                        strUAreaId = strUAreaId.Substring(0, strUAreaId.Length - 1);
                    }
                    if (stridLst.Length > 0)
                    {
                        stridLst = stridLst.Substring(0, stridLst.Length - 1);
                    }

                    // Edit mode updates Puser by UserId, adding ParentIdList with its trailing
                    // comma removed when a parent was saved; add mode inserts a new Puser row with
                    // ParentIdList as returned.
                    if (Request.QueryString["Id"] != "")
                    {
                        if (stridLst != "")
                        {
                            if (findParent == true)
                            {
                                tableName = ReturnScalar("select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)", Request.QueryString["Id"]);
                                tableName = tableName.TrimEnd(',');
                                stridLst = stridLst + ",ParentIdList=? ";
                                lstPuserUpdate.Add(tableName);
                            }
                            strSql = "Update Puser set " + stridLst + " where UserId=?";
                            sqlValues = new List<object>(lstPuserUpdate) { Request.QueryString["Id"] }.ToArray();
                        }
                    }
                    else
                    {
                        if (strAreaId != "")
                        {
                            if (findParent == true)
                            {
                                tableName = ReturnScalar("select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)", strId);
                                strAreaId = strAreaId + ",ParentIdList";
                                strUAreaId = strUAreaId + ",?";
                                lstPuserValues.Add(tableName);
                            }
                            strSql = "Insert into Puser (" + strAreaId + ") Values(" + strUAreaId + ") ";
                            sqlValues = lstPuserValues.ToArray();
                        }
                    }
                    if (strSql != "")
                    {
                        // Runs outside the committed transaction; a failure only logs and sets a
                        // message, without changing the return value.
                        Boolean blnIImport = ExecuteQuery(strSql, sqlValues);
                        if (blnIImport == false)
                        {
                            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master puser.");
                            lblErrorMsg.Text = "Error while updating posted data,please contact admin.";
                        }
                    }
                }
                #endregion Posted Master Data
            }
            else
            {
                // Without the ViewState tracking table, nothing is written and only a message is
                // shown.
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", ex.Message + " " + ex.StackTrace);
            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", strSql);
            blnUpdate = false;
            // Rollback runs only if the transaction was started.
            if (oTrans != null)
            {
                oTrans.Rollback();
            }
            lblErrorMsg.Text = "Error while updating data,please contact admin.";
        }
        return blnUpdate;
    }

    private bool CreteUpdatePostedMaster()
    {
        bool blnUpdate = true;
        string strSql = string.Empty;

        strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'Puser'";
        DataSet dsPSchema = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
        DataTable dtPTable = new DataTable();
        dtPTable.TableName = "Puser";
        for (int iRow = 0; iRow < dsPSchema.Tables[0].Rows.Count; iRow++)
        {
            dtPTable.Columns.Add(dsPSchema.Tables[0].Rows[iRow]["COLUMN_NAME"].ToString());
        }
        return blnUpdate;
    }

    /// <summary>
    /// Uses the same month-table logic as the one-argument overload, but also records an operation
    /// type and before and after texts, as produced by SelsalixAuditLogEntry.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strQry = string.Empty;
        try
        {
            string strTablePrefix = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strExistanceFlag = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strTablePrefix + "'");
            if (strExistanceFlag == "0")
            {
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
            }
            strQry = "insert into SelsalixAuditLog_" + strTablePrefix + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(" +
                            "?,?,getdate(),?,?,?,?,?,?,?)";

            ExecuteQuery(strQry, Session["UserId"], MasterId, System.IO.Path.GetFileName(Request.Path), ChangeDescription, OperationType, OldValue, NewValue, (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Turns the tracking table into compact before and after texts and writes them with the
    /// five-argument audit overload. Rows are sorted by TableName and grouped; in each group,
    /// changed rows become name:value pairs joined by semicolons, and groups are wrapped as
    /// TABLE_X_[...] and joined by &lt;&gt;. The name is the GroupId when set, otherwise the
    /// ColumnName. Edit mode with an empty operation writes Update, a given operation such as
    /// Delete lists old values only, and add mode lists new values as Insert.
    /// </summary>
    private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValues = string.Empty;
        string strNewValues = string.Empty;
        try
        {
            DataView dv = MasterData.DefaultView;
            dv.Sort = "TableName asc";
            DataTable df = dv.ToTable();
            string strMasterName = "";
            string strAllData = "";
            string strTableName = "";
            string strOldValues1 = "";
            strOldValues = "";
            strNewValues = "";
            string strNewValues1 = "";
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    // Update example: sorted rows ORGANIZATIONTREE parentid U1 to U2 and
                    // USERMASTER Name A to B give the old text
                    // ORGANIZATIONTREE_U_[parentid:U1]<>USERMASTER_I_[Name:A] and the new text
                    // ORGANIZATIONTREE_U_[parentid:U2]<>USERMASTER_I_[Name:B]. A group is flushed
                    // when the table name changes, and the last group is closed after the loop.
                    for (int iR = 0; iR < df.Rows.Count; iR++)
                    {
                        strTableName = df.Rows[iR]["TableName"].ToString().Trim();
                        if (!(string.IsNullOrEmpty(strMasterName)))
                        {
                            if (strMasterName.Trim().ToUpper() != strTableName.Trim().ToUpper())
                            {
                                if (strOldValues1.Length > 0)
                                {
                                    strOldValues1 = strOldValues1.Substring(0, strOldValues1.Length - 1);
                                    strAllData = strAllData + strMasterName + "_U_[" + strOldValues1 + "]<>";
                                    strOldValues1 = "";
                                }
                                if (strNewValues1.Length > 0)
                                {
                                    strNewValues1 = strNewValues1.Substring(0, strNewValues1.Length - 1);
                                    strOldValues = strOldValues + strMasterName + "_U_[" + strNewValues1 + "]<>";
                                    strNewValues1 = "";
                                }
                            }
                        }
                        if (df.Rows[iR]["OldValue"].ToString().Trim() != df.Rows[iR]["NewValue"].ToString().Trim())
                        {
                            if (df.Rows[iR]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValues1 = strOldValues1 + df.Rows[iR]["GroupId"].ToString().Trim() + ":" + df.Rows[iR]["OldValue"].ToString().Trim() + ";";
                                strNewValues1 = strNewValues1 + df.Rows[iR]["GroupId"].ToString().Trim() + ":" + df.Rows[iR]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                // ID rows are left out of the update texts.
                                if (df.Rows[iR]["ColumnName"].ToString().Trim().ToUpper() != "ID")
                                {
                                    strOldValues1 = strOldValues1 + df.Rows[iR]["ColumnName"].ToString().Trim() + ":" + df.Rows[iR]["OldValue"].ToString().Trim() + ";";
                                    strNewValues1 = strNewValues1 + df.Rows[iR]["ColumnName"].ToString().Trim() + ":" + df.Rows[iR]["NewValue"].ToString().Trim() + ";";
                                }
                            }
                        }
                        strMasterName = strTableName;
                    }
                    if (strOldValues1.Length > 0)
                    {
                        strOldValues1 = strOldValues1.Substring(0, strOldValues1.Length - 1);
                        strAllData = strAllData + strMasterName + "_I_[" + strOldValues1 + "]";
                    }
                    else
                    {
                        // When the last group has no change, the trailing <> of the previous group
                        // is removed instead.
                        strAllData = strAllData.Substring(0, strAllData.Length - 2);
                    }

                    if (strNewValues1.Length > 0)
                    {
                        strNewValues1 = strNewValues1.Substring(0, strNewValues1.Length - 1);
                        strOldValues = strOldValues + strMasterName + "_I_[" + strNewValues1 + "]";
                    }
                    else
                    {
                        strOldValues = strOldValues.Substring(0, strOldValues.Length - 2);
                    }
                }
                else
                {
                    // Delete: each group is written even when nothing in it differs, e.g.
                    // USERMASTER_D_[], and ID rows are included.
                    strNewValues1 = "";
                    for (int iR = 0; iR < df.Rows.Count; iR++)
                    {
                        strTableName = df.Rows[iR]["TableName"].ToString().Trim();
                        if (!(string.IsNullOrEmpty(strMasterName)))
                        {
                            if (strMasterName.Trim().ToUpper() != strTableName.Trim().ToUpper())
                            {
                                if (strOldValues1.Length > 0)
                                {
                                    strOldValues1 = strOldValues1.Substring(0, strOldValues1.Length - 1);
                                }
                                strAllData = strAllData + strMasterName + "_D_[" + strOldValues1 + "]<>";
                                strOldValues1 = "";
                            }
                        }
                        if (df.Rows[iR]["OldValue"].ToString().Trim() != df.Rows[iR]["NewValue"].ToString().Trim())
                        {
                            if (df.Rows[iR]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValues1 = strOldValues1 + df.Rows[iR]["GroupId"].ToString().Trim() + ":" + df.Rows[iR]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValues1 = strOldValues1 + df.Rows[iR]["ColumnName"].ToString().Trim() + ":" + df.Rows[iR]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                        strMasterName = strTableName;
                    }
                    if (strOldValues1.Length > 0)
                    {
                        strOldValues1 = strOldValues1.Substring(0, strOldValues1.Length - 1);
                    }
                    strAllData = strAllData + strMasterName + "_D_[" + strOldValues1 + "]";
                }
            }
            else
            {
                // Add mode uses the same grouping with new values only, tagged _I_; each group
                // appears even when it is empty.
                strOperationType = "Insert";
                strOldValues1 = "";
                for (int iR = 0; iR < df.Rows.Count; iR++)
                {
                    strTableName = df.Rows[iR]["TableName"].ToString().Trim();
                    if (!(string.IsNullOrEmpty(strMasterName)))
                    {
                        if (strMasterName.Trim().ToUpper() != strTableName.Trim().ToUpper())
                        {
                            if (strNewValues1.Length > 0)
                            {
                                strNewValues1 = strNewValues1.Substring(0, strNewValues1.Length - 1);
                            }
                            strOldValues = strOldValues + strMasterName + "_I_[" + strNewValues1 + "]<>";
                            strNewValues1 = "";
                        }
                    }
                    if (df.Rows[iR]["OldValue"].ToString().Trim() != df.Rows[iR]["NewValue"].ToString().Trim())
                    {
                        if (df.Rows[iR]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValues1 = strNewValues1 + df.Rows[iR]["GroupId"].ToString().Trim() + ":" + df.Rows[iR]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strNewValues1 = strNewValues1 + df.Rows[iR]["ColumnName"].ToString().Trim() + ":" + df.Rows[iR]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                    strMasterName = strTableName;
                }
                if (strNewValues1.Length > 0)
                {
                    strNewValues1 = strNewValues1.Substring(0, strNewValues1.Length - 1);
                }
                strOldValues = strOldValues + strMasterName + "_I_[" + strNewValues1 + "]";
            }
            // The entry is written only when at least one of the two texts is non-empty.
            if (!(string.IsNullOrEmpty(strAllData)) || !(string.IsNullOrEmpty(strOldValues)))
            {
                WriteToSelsalixAuditLog("", MasterId, strAllData, strOldValues, strOperationType);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Flat variant of the audit entry: changed rows become name:value pairs joined by commas,
    /// without grouping by table, and are passed to the five-argument audit overload.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValues = string.Empty;
        string strNewValues = string.Empty;
        try
        {
            strOldValues = "";
            strNewValues = "";
            strOperationType = "";

            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (int iR = 0; iR < MasterData.Rows.Count; iR++)
                    {
                        if (MasterData.Rows[iR]["OldValue"].ToString().Trim() != MasterData.Rows[iR]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[iR]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValues = strOldValues + MasterData.Rows[iR]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[iR]["OldValue"].ToString().Trim() + ",";
                                strNewValues = strNewValues + MasterData.Rows[iR]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[iR]["NewValue"].ToString().Trim() + ",";
                            }
                            else
                            {
                                strOldValues = strOldValues + MasterData.Rows[iR]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[iR]["OldValue"].ToString().Trim() + ",";
                                strNewValues = strNewValues + MasterData.Rows[iR]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[iR]["NewValue"].ToString().Trim() + ",";
                            }
                        }
                    }
                }
                else
                {
                    strNewValues = "";
                    for (int iR = 0; iR < MasterData.Rows.Count; iR++)
                    {
                        if (MasterData.Rows[iR]["OldValue"].ToString().Trim() != MasterData.Rows[iR]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[iR]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValues = strOldValues + MasterData.Rows[iR]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[iR]["OldValue"].ToString().Trim() + ",";
                            }
                            else
                            {
                                strOldValues = strOldValues + MasterData.Rows[iR]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[iR]["OldValue"].ToString().Trim() + ",";
                            }
                        }
                    }
                }
            }
            else
            {
                strOperationType = "Insert";
                strOldValues = "";
                for (int iR = 0; iR < MasterData.Rows.Count; iR++)
                {
                    if (MasterData.Rows[iR]["OldValue"].ToString().Trim() != MasterData.Rows[iR]["NewValue"].ToString().Trim())
                    {
                        if (MasterData.Rows[iR]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValues = strNewValues + MasterData.Rows[iR]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[iR]["NewValue"].ToString().Trim() + ",";
                        }
                        else
                        {
                            strNewValues = strNewValues + MasterData.Rows[iR]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[iR]["NewValue"].ToString().Trim() + ",";
                        }
                    }
                }
            }
            if (strOldValues.Length > 0)
            {
                strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
            }
            if (strNewValues.Length > 0)
            {
                strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
            }
            WriteToSelsalixAuditLog("", MasterId, strOldValues, strNewValues, strOperationType);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// When the client selector is shown, a client must be chosen first; otherwise the page
    /// registers a startup call to the client-side getAreaTree function.
    /// </summary>
    protected void btnGetAreaTree_Click(object sender, EventArgs e)
    {
        // SelectedIndex 0 is the placeholder item added by BindClientId.
        if (ddlClientId.Visible == true && ddlClientId.SelectedIndex <= 0)
        {
            lblErrorMsg.Text = "Please select Client";
            return;
        }
        ClientScript.RegisterStartupScript(this.GetType(), "alert", "getAreaTree();", true);
    }

    /// <summary>
    /// Fills ddlClientId from ClientMaster, with the alias as text and the id as value, then
    /// inserts the placeholder at index 0. The data adapter opens and closes the connection itself.
    /// </summary>
    private void BindClientId()
    {
        OdbcConnection conn = new OdbcConnection();
        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        DataSet ds = new DataSet();
        OdbcDataAdapter dac = new OdbcDataAdapter("select ClientId,ClientAlias from ClientMaster", conn);
        dac.SelectCommand.CommandTimeout = 0;
        dac.Fill(ds);
        DataTable dt = new DataTable();
        dt = ds.Tables[0];
        ddlClientId.DataSource = dt;
        ddlClientId.DataTextField = "ClientAlias";
        ddlClientId.DataValueField = "ClientId";
        ddlClientId.DataBind();
        ddlClientId.Items.Insert(0, new ListItem("Select ClientId"));
    }

    private static void SetCommand(OdbcCommand cmd, string strQuery, params object[] values)
    {
        cmd.CommandText = strQuery;
        cmd.Parameters.Clear();
        foreach (object value in values)
        {
            cmd.Parameters.AddWithValue("@p" + cmd.Parameters.Count, Convert.ToString(value));
        }
    }

    /// <summary>
    /// Runs a scalar query on its own connection and returns the result as text. Null, DBNull and
    /// any logged exception all give empty text, so callers cannot tell a missing row from an
    /// error.
    /// </summary>
    private string ReturnScalar(string strQuery, params object[] values)
    {
        try
        {
            using (OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            using (OdbcCommand cmd = new OdbcCommand())
            {
                cmd.Connection = con;
                SetCommand(cmd, strQuery, values);
                con.Open();
                Object ob = cmd.ExecuteScalar();
                return (ob == null || ob == DBNull.Value) ? "" : ob.ToString();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, ReturnScalar function", ex.ToString());
            return "";
        }
    }

    /// <summary>
    /// Runs a statement on its own connection, outside any transaction; returns false after logging
    /// if any exception occurs.
    /// </summary>
    private bool ExecuteQuery(string strQuery, params object[] values)
    {
        try
        {
            using (OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            using (OdbcCommand cmd = new OdbcCommand())
            {
                cmd.Connection = con;
                SetCommand(cmd, strQuery, values);
                con.Open();
                cmd.ExecuteNonQuery();
            }
            return true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, ExecuteQuery function", ex.ToString());
            return false;
        }
    }

    /// <summary>
    /// Fills a DataSet from a parameterized query on its own connection, which the adapter opens
    /// and closes. Unlike the other helpers it does not catch exceptions, so callers such as
    /// UpdateMaster receive them.
    /// </summary>
    private DataSet FillDataSet(string strQuery, params object[] values)
    {
        DataSet ds = new DataSet();
        using (OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand cmd = new OdbcCommand())
        {
            cmd.Connection = con;
            SetCommand(cmd, strQuery, values);
            using (OdbcDataAdapter dac = new OdbcDataAdapter(cmd))
            {
                dac.Fill(ds);
            }
        }
        return ds;
    }

    /// <summary>
    /// Keeps the chosen client in Session and clears the message set by btnGetAreaTree_Click.
    /// </summary>
    protected void ddlClientId_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["ClientId"] = ddlClientId.SelectedValue;
        lblErrorMsg.Text = "";
    }

    /// <summary>
    /// Adjusts the parent controls to the chosen type. Type 6 and types 7, 8 and 10 to 13 show
    /// ddlOtherType filled with active users whose type is 0, 1 or the chosen type, since type 2 is
    /// listed and then excluded. Type 9 shows the DBSR fields. Any other type hides them, clears
    /// txtParent and keeps the type in Session UserTypeId. Example: choosing 11 gives the filter
    /// type in(0,1,2,11) and type != 2.
    /// </summary>
    protected void ddlUserType_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            VisibleControl(true);

            if (ddlUserType.SelectedValue.Trim() == "6")
            {
                ddlOtherType.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where type in(0,1,2,6) and type != 2 and IsActive = 1");
                ddlOtherType.DataTextField = "Name";
                ddlOtherType.DataValueField = "id";
                ddlOtherType.DataBind();
                ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));
                Session["UserTypeId"] = 6;
                VisibleControl(false);
            }
            else if (ddlUserType.SelectedValue.Trim() == "7" || ddlUserType.SelectedValue.Trim() == "8" || ddlUserType.SelectedValue.Trim() == "10" || ddlUserType.SelectedValue.Trim() == "11" || ddlUserType.SelectedValue.Trim() == "12" || ddlUserType.SelectedValue.Trim() == "13")
            {
                // The value is parsed to an int before it goes into the filter text, so only a
                // number is placed in the query.
                int userTypeId = Convert.ToInt32(ddlUserType.SelectedValue.Trim());
                ddlOtherType.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where type in(0,1,2," + userTypeId + ") and type != 2 and IsActive = 1");
                ddlOtherType.DataTextField = "Name";
                ddlOtherType.DataValueField = "id";
                ddlOtherType.DataBind();
                ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));
                Session["UserTypeId"] = userTypeId;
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
    /// true shows the free-text parent box and the tree button and hides ddlOtherType; false does
    /// the reverse.
    /// </summary>
    private void VisibleControl(Boolean flag)
    {
        txtParent.Visible = flag;
        btnGetUserTree.Visible = flag;
        ddlOtherType.Visible = !flag;
    }

    /// <summary>
    /// Opens UserAlertDetails.aspx in a new window for the current user. In edit mode the id comes
    /// from the query string. After an add, it is looked up by the name and login that UpdateMaster
    /// stored in Session and also kept in Session IdOfUserMaster. An empty lookup result leaves the
    /// Id empty in the link.
    /// </summary>
    protected void btnAlertDetails_Click(object sender, EventArgs e)
    {
        string uLogin = string.Empty;
        string uPassword = string.Empty;
        string strQry = string.Empty;
        string strQry1 = string.Empty;
        try
        {
            if (Request.QueryString["Id"] != "")
            {
                strQry1 = Request.QueryString["Id"];
            }
            else
            {
                // uLogin holds the stored name and uPassword the stored login, matching the order
                // of Name = ? and Login = ? in the query.
                uLogin = (string)Session["NameOfUserMaster"];
                uPassword = (string)Session["LoginOfUserMaster"];
                strQry = "select id from UserMaster where Name = ? and Login = ?";
                strQry = ReturnScalar(strQry, uLogin, uPassword);
                Session["IdOfUserMaster"] = strQry;
                strQry1 = strQry;
            }

            string url = "UserAlertDetails.aspx?Id=" + strQry1 + "&Page=User";
            // The script opens a blank window first, then sets its location and focuses it.
            string s = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=450,height=250,left=200,top=100\");" +
                       "mywin.location.href=\"" + url + "\";mywin.focus();</script>";
            Response.Write(s);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, btnAlertDetails_Click()", ex.ToString());
        }
    }
    #endregion
    #endregion
}
