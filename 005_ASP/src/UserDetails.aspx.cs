/*
 * Lets a user record be viewed, added, edited or deleted. The record lives in USERMASTER, with
 * linked rows in UserAreaMapping, UserReportingArea, ORGANIZATIONTREE, CUSTOMERDIVISIONSALESMAN
 * and Puser. On the first request Page_Load fills the form from the query-string id and records
 * every loaded field in dtMasterInfo (table, column, group, control, old value, new value), which
 * is kept in ViewState across postbacks. On save, btnUpdate_Click validates the parent, and
 * AddUpadteUser checks that the login and parent are free. UpdateMaster then copies control values
 * into dtMasterInfo, builds INSERT or UPDATE statements per table inside a transaction, and
 * mirrors the values into Puser. Deletion removes the user's rows from several tables in one
 * transaction, and both paths write before/after text to the monthly audit table through
 * SelsalixAuditLogEntry and WriteToSelsalixAuditLog.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Diagnostics;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Security.Principal;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using CLImport;
using PasswordPolicyCL;

public partial class UserDetails : System.Web.UI.Page
{
    /// <summary>
    /// Logger used by every catch block; WriteToLog receives a location label and the exception
    /// text, so failures are recorded rather than shown to the user.
    /// </summary>
    Export exp = new Export();
    
    /// <summary>
    /// Helper for label text, drop-down data, scalar reads and ad-hoc SQL execution; most lookups
    /// that do not use the page's own ODBC connections go through it with the configured connection
    /// string.
    /// </summary>
    GenClass   umGen = new GenClass();
    UserClass umUser = new UserClass();
    /// <summary>
    /// Shared command object that many methods overwrite with new OdbcCommand instances, so its
    /// text and parameters are only meaningful right after the assignment that precedes each use.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    /// <summary>
    /// Text snapshots of the record, built in Page_Load and AddUpadteUser and passed to
    /// areaObj.AddToAuditLog around a save.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Supplies AddToAuditLog, which receives the connection string, session id, acting user id,
    /// the snapshot text and a formatted timestamp.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Value of the ApplyPasswordPolicy setting, re-read on every request in Page_Load before any
    /// click handler runs; AddUpadteUser picks its path by comparing it with "FALSE".
    /// </summary>
    string strApplyPasswordPolicy = "";
    /// <summary>
    /// Change-tracking table with columns TableName, ColumnName, GroupId, ControlName, OldValue and
    /// NewValue. A fresh instance is created per request, so Page_Load re-adds the columns each
    /// time, while the rows added on the first request survive only through
    /// ViewState["dtMasterInfo"].
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Receive the result text and mail body from AddNewUserInPasswordPolicy through its ref
    /// parameters.
    /// </summary>
    string msg = "";
    string MailMessage = "";
    /// <summary>
    /// Holds ViewState["uID"] as text for the password-policy registration of a new user.
    /// </summary>
    string USERid = "";
    /// <summary>
    /// Value of the IsMultiClient setting; when it is "false" the client drop-down is hidden and no
    /// ClientId row is tracked.
    /// </summary>
    string strIsMultiClient = "";
    /// <summary>
    /// Sends the generated temporary password by mail when a user is added with the password policy
    /// switched off.
    /// </summary>
    TestMailImport tmi =new TestMailImport();
    bool loginStatus;
    /// <summary>
    /// Login id of the signed-in user from Session["LoginId"]; it selects the role XML file and is
    /// stored as CreatedById for distributor sales-representative rows.
    /// </summary>
    string strLoginId;
    /// <summary>
    /// Type of the signed-in user, read on first load; fillCombo shows the type with id 0 only when
    /// this is "0".
    /// </summary>
    string type;
    /// <summary>
    /// Mirrors the Active check box; it is written into the after-save audit text.
    /// </summary>
    bool IsActive;
    /// <summary>
    /// Id of the loaded user, kept in ViewState so it survives postbacks; it reads as "" when
    /// unset, which is the case in add mode. Deletes and area-mapping lookups key on it.
    /// </summary>
    string uid
    {
        get { return ViewState["uid"] == null ? "" : (string)ViewState["uid"]; }
        set { ViewState["uid"] = value; }
    }

    /// <summary>
    /// ODBC uses positional "?" markers, so each call binds the next marker and the calls must
    /// follow the marker order in the SQL text. A null value is sent as an empty string, so a
    /// missing query-string id becomes '' in the WHERE clause.
    /// </summary>
    private static void AddParam(OdbcCommand command, object value)
    {
        command.Parameters.AddWithValue("?", value ?? "");
    }

    /// <summary>
    /// Doubles each single quote so the text can sit inside a quoted SQL literal; null becomes "".
    /// Example: O'Neil becomes O''Neil, and the statement sees the literal 'O''Neil'.
    /// </summary>
    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Runs on every request, both the first load and postbacks, before the button handlers. It
    /// reads settings, resolves display names, fills the form on the first request and applies
    /// role-based button access.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        string strConn = "";
        // The same connection string yields two connections so that a lookup can run on con1 while
        // a data reader is still open on con.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        OdbcConnection con = new OdbcConnection(strConn);
        OdbcConnection con1 = new OdbcConnection(strConn);
        string strClientId = string.Empty;

        // The distributor sales-representative fields start hidden on every request; only choosing
        // user type 9 in ddlUserType_SelectedIndexChanged shows them.
        lblDBSR.Visible = false;
        txtDBSR.Visible = false;    
        try
        {
            // Column order matters: every Rows.Add below passes values positionally as TableName,
            // ColumnName, GroupId, ControlName, OldValue, NewValue.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            con.Open();
            // ExecuteScalar runs twice here, once for the null test and once for the value; a
            // missing setting leaves strApplyPasswordPolicy as "", which later takes the
            // password-policy path.
            cm = new OdbcCommand("select name from settings where id = 'ApplyPasswordPolicy'", con);
            if (cm.ExecuteScalar() != null)
            {
                strApplyPasswordPolicy = cm.ExecuteScalar().ToString();
            }
            // The cast gives null when no LoginId is in session; the role file name below then
            // becomes just "RoleAccess.XML".
            strLoginId = (string)Session["LoginId"];
            // Readonly is set as an HTML attribute rather than through the TextBox ReadOnly
            // property, so values put into these boxes in the browser still post back and are kept
            // by the server controls.
            txtAreaName.Attributes.Add("readonly", "readonly");
            txtReportingArea.Attributes.Add("readonly", "readonly");
            OdbcCommand cmd = new OdbcCommand("select Name from settings where id='IsMultiClient'", con);
            // A missing IsMultiClient setting makes the cast return null, and ToLower then throws;
            // the outer catch logs it and the rest of the load, including role access, is skipped.
            strIsMultiClient = (string)cmd.ExecuteScalar();
            if (strIsMultiClient.ToLower() == "false")
            {
                ddlClientId.Visible = false;
                lblClientId.Visible = false;

            }
            // An empty id means add mode. An absent id parameter gives null, which does not equal
            // "", so only an explicit empty id takes this path. On each request here, blank
            // display names are refilled from the hidden id boxes.
            if (Request.QueryString["id"] == "")
            {
                // txtUserID holds the parent user id and txtParent its name; the name is looked up
                // only when the name box came back empty.
                if (txtParent.Text == "")
                {
                    cm = new OdbcCommand("select name from usermaster where id = ?", con);
                    AddParam(cm, txtUserID.Text);
                    if (cm.ExecuteScalar() != null)
                    {
                        txtParent.Text = cm.ExecuteScalar().ToString();
                    }
                }
                if (txtAreaName.Text == "")
                {
                    cm = new OdbcCommand("select name from subgroupmaster where id = ? and groupid = 'AREA'", con);
                    AddParam(cm, txtAreaID.Text);
                    if (cm.ExecuteScalar() != null)
                    {
                        txtAreaName.Text = cm.ExecuteScalar().ToString();
                    }
                }
                if (txtReportingArea.Text == "")
                {
                    cm = new OdbcCommand("select name from subgroupmaster where id = ? and groupid = 'AREA'", con);
                    AddParam(cm, txtRptAreaId.Text);
                    if (cm.ExecuteScalar() != null)
                    {
                        txtReportingArea.Text = cm.ExecuteScalar().ToString();
                    }
                }
            }
            // Reused below for the user row and then for the organization-tree parent.
            OdbcDataReader myreader;
            // Everything in this block runs once per page visit; postbacks keep control values and
            // ViewState instead.
            if (this.Page.IsPostBack == false)
            {
                txtName.Focus();
                // These keys are set by UpdateMaster on a successful add and read by
                // btnAlertDetails_Click, so they are cleared to avoid matching a user from an
                // earlier visit.
                Session.Remove("NameOfUserMaster");
                Session.Remove("LoginOfUserMaster");
                VisibleControl(true);
                // Label texts come from configurable names; fillCombo later cuts the last two
                // characters off lblBranch and lblParrent, so those labels must be at least two
                // characters long.
                lblArea.Text = umGen.getLabelName("AREA");
                lblBranch.Text = umGen.getLabelName("BRANCH");
                lblReportingArea.Text = "Reporting " + umGen.getLabelName("AREA");
                // The signed-in user's own type decides in fillCombo whether type 0 is offered in
                // the type and parent lists.
                cm = new OdbcCommand("select type from usermaster where id = ?", con);
                AddParam(cm, strLoginId);
                if (cm.ExecuteScalar() != null)
                {
                    type = cm.ExecuteScalar().ToString();
                }
                fillCombo(type);
                // A non-empty id (or an absent one, which is null) loads the existing user for
                // editing.
                if (Request.QueryString["id"] != "")
                {
                    try
                    {
                        // ErrorLocation and ErrorPosition are session breadcrumbs marking how far
                        // the load got.
                        Session["ErrorLocation"] = "UserDetails ASPX.CS, Page_Load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection";
                        cm.Connection = con;
                        cm.Parameters.Clear();
                        // A closed user (isActive = 0) comes back with "(CLOSED)" appended to
                        // NAME, so txtName and the tracked old value carry that suffix. A user
                        // with any other isActive value gets a NULL name and is skipped below.
                        cm.CommandText = "SELECT DISTINCT Id,CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + '(CLOSED)' end as NAME, USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, UserMaster.Address, USERMASTER.Fax, USERMASTER.Password,USERMASTER.Type, BranchId, AreaId, IsActive, ERPCode FROM USERMASTER Where Id = ? ";
                        AddParam(cm, Request.QueryString["id"]);
                        myreader = cm.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader";
                        // For each non-null column, the value is shown in its control and a
                        // tracking row is added with OldValue set and NewValue empty; UpdateMaster
                        // later fills NewValue from the control named in the row.
                        if (myreader.Read())
                        {
                            if (myreader["Name"] != System.DBNull.Value)
                            {
                                txtName.Text = myreader["Name"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", myreader["Name"].ToString(), "" });
                            }
                            if (myreader["Address"] != System.DBNull.Value)
                            {
                                txtAddress.Text = myreader["Address"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", myreader["Address"].ToString(), "" });
                            }
                            if (myreader["Pin"] != System.DBNull.Value)
                            {
                                txtPin.Text = myreader["Pin"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", myreader["Pin"].ToString(), "" });
                            }
                            if (myreader["TelePhone"] != System.DBNull.Value)
                            {
                                txtPhone.Text = myreader["TelePhone"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", myreader["TelePhone"].ToString(), "" });
                            }
                            if (myreader["Fax"] != System.DBNull.Value)
                            {
                                txtFax.Text = myreader["Fax"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", myreader["Fax"].ToString(), "" });
                            }
                            if (myreader["Login"] != System.DBNull.Value)
                            {
                                txtLogin.Text = myreader["Login"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Login", "", "txtLogin", myreader["Login"].ToString(), "" });
                            }
                            if (myreader["EmailId"] != System.DBNull.Value)
                            {
                                txtEmail.Text = myreader["EmailId"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", myreader["EmailId"].ToString(), "" });
                            }
                            if (myreader["ID"] != System.DBNull.Value)
                            {
                                // The ID row has no control name; UpdateMaster fills ID and USERID
                                // columns from OldValue or the master id, never from the form.
                                uid = myreader["ID"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ID", "", "", myreader["ID"].ToString(), "" });
                            }
                            if (myreader["Type"] != System.DBNull.Value)
                            {
                                ddlUserType.SelectedValue = myreader["Type"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Type", "", "ddlUserType", myreader["Type"].ToString(), "" });
                            }
                            if (myreader["BranchId"] != System.DBNull.Value)
                            {
                                ddlBranch.SelectedValue = myreader["Branchid"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Branchid", "", "ddlBranch", myreader["Branchid"].ToString(), "" });
                            }
                            // The single AreaId from USERMASTER is tracked here, but txtAreaID is
                            // replaced further down by the full list from UserAreaMapping.
                            if (myreader["AreaId"] != System.DBNull.Value)
                            {
                                Session["AreaViewId"] = myreader["AreaId"].ToString();
                                txtAreaID.Text = (string)Session["AreaViewId"];
                                // con still has myreader open, so the area name is read on the
                                // second connection; con1 is closed in the inner finally.
                                con1.Open();
                                // The literal INDIA is matched against the NAME column, while
                                // every other area id is matched against ID.
                                if ((string)Session["AreaViewId"] == "INDIA")
                                {
                                    cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE NAME=?", con1);
                                }
                                else
                                {
                                    cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con1);
                                }
                                AddParam(cm, Session["AreaViewId"]);
                                
                                object objcmd2 = cm.ExecuteScalar();
                                if (( objcmd2!= null && objcmd2 != System.DBNull.Value))
                                {
                                    txtAreaName.Text = objcmd2.ToString();

                                }
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "AreaId", "", "txtAreaID", myreader["AreaId"].ToString(), "" });
                            }
                            // The direct cast needs IsActive to be a non-null bit column; a DBNull
                            // value would throw and the OdbcException catch below would not handle
                            // it.
                            IsActive = (bool)myreader["IsActive"];
                            if (IsActive == true)
                            {
                                chkActive.Checked = true;
                            }
                            else
                            {
                                chkActive.Checked = false;
                            }
                            // Stored as "True" or "False", while UpdateMaster writes '1' or '0'
                            // into NewValue for check boxes.
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", chkActive.Checked.ToString(), "" });
                            
                            if (myreader["ERPCode"] != System.DBNull.Value)
                            {
                                txtERPCode.Text = myreader["ERPCode"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", myreader["ERPCode"].ToString(), "" });
                            }
                            // The name is tracked a second time as
                            // CUSTOMERDIVISIONSALESMAN.Salesman, so saving a changed name also
                            // builds an UPDATE of that table keyed by UserId.
                            if (myreader["Name"] != System.DBNull.Value)
                            {
                                txtName.Text = myreader["Name"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDIVISIONSALESMAN", "Salesman", "", "txtName", myreader["Name"].ToString(), "" });
                            }
                        }

                        // Only the first ClientId returned is used; with no mapping the drop-down
                        // keeps its default and Session["ClientId"] becomes "".
                        string query = "select ClientMaster.ClientId from UserAreaMapping,ClientMaster where ClientMaster.ClientId=UserAreaMapping.ClientId and UserAreaMapping.UserId=?";
                        cm = new OdbcCommand(query, con);
                        AddParam(cm, uid);
                        if (cm.ExecuteScalar()!=null)
                        {
                            strClientId = cm.ExecuteScalar().ToString();

                        }
                        if (!string.IsNullOrEmpty(strClientId))
                        {
                            ddlClientId.SelectedValue = strClientId;
                        }
                        Session["ClientId"] = strClientId;


                        DataSet ds = new System.Data.DataSet();
                        // Each mapped area id is resolved to its name and both are joined with
                        // commas. Example: rows A1 and A2 give AreaIds ",A1,A2", trimmed to
                        // "A1,A2", with names in the same order.
                        OdbcDataAdapter odada = new OdbcDataAdapter("select distinct UserAreaId As AreaId from Userareamapping where userid=?", con);
                        AddParam(odada.SelectCommand, uid);
                        odada.SelectCommand.CommandTimeout = 0;
                        odada.Fill(ds);
                        DataTable dt = new DataTable();
                        dt = ds.Tables[0];
                        string AreaNames = string.Empty, AreaIds = string.Empty;
                        // ExecuteScalar returns null for an area id missing from SUBGROUPMASTER,
                        // and ToString on it would throw into the catch.
                        foreach (DataRow dtr in dt.Rows)
                        {
                            cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                            AddParam(cm, dtr["AreaId"].ToString());
                            object objcmd = cm.ExecuteScalar();
                            AreaNames = AreaNames + "," + objcmd.ToString();
                            AreaIds = AreaIds + "," + dtr["AreaId"].ToString();
                        }
                        AreaNames = AreaNames.TrimStart(',');
                        AreaIds = AreaIds.TrimStart(',');
                        // The comma list from UserAreaMapping overrides the single AreaId shown
                        // earlier; UpdateMaster later splits this text back into one mapping row
                        // per id.
                        txtAreaID.Text = AreaIds.ToString();
                        txtAreaName.Text = AreaNames.ToString();

                        // Only one reporting area per user is read; if none exists, AreaID is
                        // null, no name is shown and the tracked old value is empty.
                        OdbcCommand cm2 = new OdbcCommand("select AreaId from UserReportingArea where userid=?", con);
                        AddParam(cm2, uid);
                        string AreaID = (string)cm2.ExecuteScalar();
                        cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                        AddParam(cm, AreaID);
                        object objcmd1 = cm.ExecuteScalar();
                        if (objcmd1 != null && objcmd1 != System.DBNull.Value)
                        {
                            txtReportingArea.Text = objcmd1.ToString();
                            txtRptAreaId.Text = AreaID;
                        }
                        cm.Dispose();
                        
                        // Added even when no reporting area exists, so UpdateMaster can insert one
                        // if the user picks an area.
                        dtMasterInfo.Rows.Add(new object[] { "USERREPORTINGAREA", "AreaId", "", "txtRptAreaId", AreaID, "" });
                        Session["ErrorPosition"] = "Before New OdbcConnection";
                        Session["ErrorPosition"] = "After New OdbcConnection";
                        // The parent comes from ORGANIZATIONTREE; the earlier reader on con is not
                        // closed before this new reader is opened.
                        cm = new OdbcCommand();
                        cm.Connection = con;
                        cm.CommandText = "select parentid from organizationtree where userid=?";
                        AddParam(cm, Request.QueryString["id"]);
                        myreader = cm.ExecuteReader();
                        if (myreader.Read())
                        {
                            Session["UserTreeId"] = myreader["parentid"].ToString();
                            txtUserID.Text = (string)Session["UserTreeId"];
                            // Type 2 users show their parent by name in txtParent. For every other
                            // type, the parent list replaces that box and the id is selected in
                            // it. Convert.ToInt32 throws if the selected type is the "Select Type"
                            // placeholder.
                            if (Convert.ToInt32(ddlUserType.SelectedValue) != 2)
                            {
                                VisibleControl(false);
                                ddlOtherType.SelectedValue = myreader["parentid"].ToString();
                            }
                            else
                            {
                                cm = new OdbcCommand("SELECT NAME FROM USERMASTER WHERE ID=?", con);
                                AddParam(cm, Session["UserTreeId"]);
                                object objcmd3 = cm.ExecuteScalar();
                                if (objcmd3 != null && objcmd3 != System.DBNull.Value)
                                {
                                    txtParent.Text = objcmd3.ToString();
                                }

                            }
                        }
                        // Tracked from txtUserID, which holds the parent id whichever way the
                        // parent is shown.
                        dtMasterInfo.Rows.Add(new object[] { "ORGANIZATIONTREE", "parentid", "", "txtUserID", txtUserID.Text, "" });
                        BindClientId();
                        // The ClientId row is tracked only in multi-client mode, so UpdateMaster's
                        // UserAreaMapping rows get an empty ClientId otherwise.
                        if(strIsMultiClient.ToLower()=="true")
                        {
                            dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "ClientId", "", "ddlClientId", ddlClientId.SelectedValue, "" });
                        }
                        dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "UserId", "", "", Request.QueryString["id"], "" });
                        dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "UserAreaId", "", "txtAreaID", txtAreaID.Text, "" });

                        // Persisting the table lets the save and delete handlers, which run on
                        // later postbacks, compare original values with the edited ones.
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                        // Human-readable snapshot of the record before editing, kept in session
                        // for the audit entry written when the user saves or deletes.
                        valuesBeforeOperation = "BEFORE CHANGES in UserDetails Record with Name=" + txtName.Text + ",Addres=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text + ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"];
                        Session["valuesBeforeOperation"] = valuesBeforeOperation;
                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("UserDetails ASPX.CS, Page_Load Event", ex.ToString());
                    }
                    finally
                    {
                        // The inner finally closes both connections; the outer finally checks con
                        // again, which is harmless once it is closed.
                        if (con.State == ConnectionState.Open)
                            con.Close();
                        if (con1.State == ConnectionState.Open)
                            con1.Close();
                    }
                    // The mode label uses the loaded name, including any "(CLOSED)" suffix.
                    lblMode.Text = "Update : " + txtName.Text;
                }
                else
                {
                    // Add mode seeds one tracking row per field with empty old values, so every
                    // field the user fills in counts as a change and is inserted.
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Login", "", "txtLogin", "", "" });
                    // The Password row has no control. UpdateMaster generates the password from
                    // the USERMASTER column list instead, and only an INSERT uses that value.
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Password", "", "", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ID", "", "", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Type", "", "ddlUserType", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Branchid", "", "ddlBranch", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "AreaId", "", "txtAreaID", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "USERREPORTINGAREA", "AreaId", "", "txtRptAreaId", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "ORGANIZATIONTREE", "parentid", "", "txtUserID", "", "" });
                    // Kept in step with the update path so both modes track the same rows.
                    if(strIsMultiClient.ToLower()=="true")
                    {
                        dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "ClientId", "", "ddlClientId", "", "" });
                    }
                    dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "UserId", "", "", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "UserAreaId", "", "txtAreaID", "", "" });

                    ViewState["dtMasterInfo"] = dtMasterInfo;

                    // Delete makes no sense for a record that does not exist yet, so the button is
                    // hidden and the update button is relabelled.
                    btnDelete.Visible = false;
                    lblMode.Text = "Add: New User";
                    btnUpdate.Text = "Add";
                    BindClientId();


                }
            }
            // Loads a role file named after the signed-in login from the treeimgs folder; a
            // missing file throws and the outer catch logs it, leaving the edit and delete buttons
            // as the markup set them.
            XmlTextReader myXmlTextReader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            myXmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
            // A null XmlResolver stops the reader from fetching external DTDs or entities named in
            // the file.
            myXmlTextReader.XmlResolver = null;
            //Load Document
            XmlDocument myXmlDocument = new XmlDocument();
            myXmlDocument.Load(myXmlTextReader);
            myXmlTextReader.Close();
            XmlNode xnod = myXmlDocument.DocumentElement;
            // Flattens every text value in the role file into lbNodes; the switch below then looks
            // for exact entries.
            AddWithChildren(xnod, 1);
            // Edit and delete are enabled only when the entries "User - Edit" and "User - Delete"
            // appear verbatim; any other entry is ignored.
            foreach (ListItem myLItem in lbNodes.Items)
            {
                switch (myLItem.ToString())
                {
                    case "User - Edit":
                        btnUpdate.Enabled = true;
                        break;
                    case "User - Delete":
                        btnDelete.Enabled = true;
                        break;
                }
            }
            // An expiry in the past plus no-cache headers make the browser re-request the page
            // rather than show a stale copy of the record.
            Response.Buffer = true;
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        catch(Exception ex)
        {
            // Any failure in the load is only logged; the page still renders with whatever was
            // filled so far.
            exp.WriteToLog("UserDetails.aspx.cs :Add Update Operation ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
        }
    }

    /// <summary>
    /// Walks the XML tree depth first. Any node with a non-null Value (text, CDATA, comments) is
    /// added to lbNodes in document order; elements have null values and only contribute their
    /// children.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string indent = new String(' ', 2 * intLevel);

        if (xnod.Value != null)
        {
            string Pagename = xnod.Value;
            lbNodes.Items.Add(Pagename);
        }
        // Only elements are descended into; attributes are not reached because they are not in the
        // FirstChild/NextSibling chain.
        if (xnod.NodeType == XmlNodeType.Element) // The node is an element.
        {
            if (xnod.HasChildNodes) // The node has child nodes.
            {
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    /// <summary>
    /// Wires the event handlers before the base OnInit so that Page_Load is attached to Load ahead
    /// of the Load phase.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);


    }
    /// <summary>
    /// Only these handlers are attached in code; the other protected handlers in this class must be
    /// wired by the page markup.
    /// </summary>
    private void InitializeComponent()
    {

        this.txtPin.TextChanged += new System.EventHandler(this.txtPin_TextChanged);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    /// <summary>
    /// Closes the pop-up window by writing a script into the response and drops the before-edit
    /// snapshot so it cannot be reused by a later save.
    /// </summary>
    void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Validates the required fields by user type, then delegates the save to AddUpadteUser; on a
    /// validation failure, lblErrorMsg names the empty field using its label text without the
    /// trailing colon.
    /// </summary>
    void btnUpdate_Click(object sender, System.EventArgs e)
    {
        // An area is required for every user type; the area name box is checked because it is
        // filled together with the id box.
        if (txtAreaName.Text.Length > 0)
        {
            // Type 2 needs a parent typed or chosen into txtParent; the error text is built from
            // lblParrent with its colon removed.
            if (ddlUserType.SelectedValue.Trim() == "2")
            {
                if (txtParent.Text.Length > 0)
                    AddUpadteUser();
                else
                {
                    lblErrorMsg.Text = " value of ";
                    lblErrorMsg.Text = lblErrorMsg.Text + this.lblParrent.Text.TrimEnd(':') + " should not be empty ";
                }
            }
            else if (ddlUserType.SelectedValue.Trim() == "6" || ddlUserType.SelectedValue.Trim() == "7" || ddlUserType.SelectedValue.Trim() == "8" || ddlUserType.SelectedValue.Trim() == "9" || ddlUserType.SelectedValue.Trim() == "10" || ddlUserType.SelectedValue.Trim() == "11" || ddlUserType.SelectedValue.Trim() == "12")
            {
                // For types 6 to 12 the parent comes from ddlOtherType. Its name and id are copied
                // into txtParent and txtUserID, because UpdateMaster reads
                // ORGANIZATIONTREE.parentid from txtUserID.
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
            // Builds " value of <area label> should not be empty", trimming a trailing comma left
            // by the field list.
            lblErrorMsg.Text = " value of ";
            if (txtAreaName.Text.Length < 1)
            {
                lblErrorMsg.Text = lblErrorMsg.Text + this.lblArea.Text.TrimEnd(':') + ",";
            }
            if (lblErrorMsg.Text.EndsWith(","))
                lblErrorMsg.Text = lblErrorMsg.Text.TrimEnd(',');
            lblErrorMsg.Text = lblErrorMsg.Text + " should not be empty ";
        }
    }


    /// <summary>
    /// Checks that the login is unused and that a changed parent is not already linked in
    /// customerdivisionsalesman, then calls UpdateMaster and runs the follow-up work. Which
    /// follow-up runs depends on ApplyPasswordPolicy: mail the temporary password directly, or
    /// register the user with the password-policy store.
    /// </summary>
    public void AddUpadteUser()
    {
        // Opened and closed around each check below; the finally closes it if an exception left it
        // open.
        OdbcConnection Myconnection = new OdbcConnection(ConfigurationSettings.AppSettings["connectionstring"]);
        Boolean ty = true;
        string parentID = string.Empty;
        try
        {
            // The parent validator applies only to type 2, matching the check in btnUpdate_Click.
            if (ddlUserType.SelectedValue.Trim() != "2")
            {
                ReqParent.Enabled = false;
            }
            int loginCount = 0; string Id = "0"; Boolean Isupdate = false; int cnt = 0; string strSqlQry = string.Empty;
            // Restores the tracking table saved in Page_Load; without it the parent check below
            // finds no parentid row.
            if (ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
            }
            // When the parent id in txtUserID differs from the tracked old parent, cnt counts
            // customerdivisionsalesman rows for the new parent. Example: old parent P1, new P2
            // with 3 rows gives cnt = 3, and the save is refused with a "Selected parent is
            // already assigned" message.
            DataRow[] collection = dtMasterInfo.Select("ColumnName = 'parentid'");
            if (collection.Length >= 1)
            {
                parentID = (string)collection[0]["OldValue"];
                if (txtUserID.Text != "" && parentID != txtUserID.Text)
                {
                    strSqlQry = "select count(*) from customerdivisionsalesman where userid = ?";
                    Myconnection.Open();
                    cm = new OdbcCommand(strSqlQry, Myconnection);
                    AddParam(cm, txtUserID.Text);
                    cnt = Convert.ToInt32(cm.ExecuteScalar());
                    Myconnection.Close();
                }
            }
            // With the policy off, the temporary password is mailed by tmi. With it on, the new
            // user is registered in the password-policy store, which returns its own mail text.
            if (strApplyPasswordPolicy.ToUpper().Equals("FALSE"))
            {
                // The update flag and id decide the audit wording and whether a mail is sent; add
                // mode leaves Id as "0" in the after text.
                if (Request.QueryString["Id"] != "")
                {
                    Isupdate = true; // If this is update operation 
                    Id = Request.QueryString["Id"];
                }
                try
                {
                    Session["ErrorLocation"] = "UserDetails ASPX.CS, btnUpdate_Click Event";
                    Session["ErrorPosition"] = "Before OdbcConnection";
                    Myconnection.Open();
                    Session["ErrorPosition"] = "After OdbcConnection";
                    // Counts other users with the same login; the current id is excluded so an
                    // unchanged login passes on update. In add mode the id is bound as "" and no
                    // real id matches it.
                    cm = new OdbcCommand("select count(*) from usermaster where login=? and id !=?", Myconnection);
                    AddParam(cm, txtLogin.Text);
                    AddParam(cm, Request.QueryString["Id"]);
                    object loginCountValue = cm.ExecuteScalar();
                    // Null or DBNull from the count is treated as zero; a count failure is only
                    // logged and loginCount stays 0, so the save goes ahead.
                    string myscalarQueryString = (loginCountValue == null || loginCountValue == System.DBNull.Value) ? "" : loginCountValue.ToString();
                    if (myscalarQueryString != "")
                    {
                        loginCount = Convert.ToInt32(myscalarQueryString);
                    }
                    if (Myconnection.State == ConnectionState.Open)
                        Myconnection.Close();
                    Session["ErrorPosition"] = "After ExecuteScalar";
                }
                catch (OdbcException myOdbcException)
                {
                    exp.WriteToLog("UserDetails ASPX.CS, btnUpdate_Click Event", myOdbcException.ToString());
                }
                // Both checks must pass: no other user with this login and no conflicting parent
                // assignment.
                if (loginCount == 0)
                {
                    if (cnt == 0)
                    {
                            // Copies the check box into the field used in the after-save text.
                            if (chkActive.Checked == true)
                            {
                                IsActive = true;
                            }
                            else
                            {
                                IsActive = false;
                            }
                            // Start marker in the monthly audit table; a matching end marker is
                            // written after the save, with "with Exception" when UpdateMaster
                            // fails.
                            if (Isupdate == false)
                            {
                                WriteToSelsalixAuditLog("Logging in for User Add");
                            }
                            else
                            {
                                WriteToSelsalixAuditLog("Logging in for User Update");
                            }
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            // UpdateMaster returns false when it caught an error or when the
                            // type-9 insert failed; it also sets ViewState["AutoTempPassword"] and
                            // ViewState["uID"] that the code below relies on.
                            ty = UpdateMaster();
                            valuesAfterOperation = "After Updated Record From UserDetails with Id=" + Id + ",Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text + ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"] + ",IsActive=" + IsActive;
                            if (ty == true)
                            {
                            if (Isupdate == false)
                            {
                            // On add, the plain temporary password generated in UpdateMaster is
                            // mailed to the entered address; success or failure is only recorded
                            // in the audit table.
                            if (tmi.sendMailAboutPassword(txtEmail.Text, (string)ViewState["AutoTempPassword"], txtName.Text, txtLogin.Text))
                            {
                                WriteToSelsalixAuditLog(" Password Mail Send SuccessFully");
                            }
                            else
                                WriteToSelsalixAuditLog(" Password Mail Sending Failed");
                            }
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                if (Isupdate == false)
                                {
                                    WriteToSelsalixAuditLog("Logging out for User Add");
                                }
                                else
                                {
                                    WriteToSelsalixAuditLog("Logging out for User Update");
                                }

                                // Clicks btnSelectedRecord in the opener window so the list that
                                // opened this pop-up reloads; the pop-up closes only in edit mode,
                                // so after an add it stays open.
                                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                                if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
                                {
                                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                                }
                            }
                            else
                            {
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of usermaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                if (Isupdate == false)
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
                        string partyName = umGen.getLabelName("PARTY");
                        // Drops the last two characters of the configured label; a label shorter
                        // than two characters makes Substring throw into the outer catch.
                        partyName = partyName.Substring(0, partyName.Length - 2);
                        lblErrorMsg.Text = "Selected parent is already assigned to " + partyName + ".";
                    }
                    // In add mode a hint to fill alert details is appended to whatever message is
                    // shown, even after a successful save.
                    if (string.IsNullOrEmpty(Request.QueryString["ID"]))
                    {
                        lblErrorMsg.Text = lblErrorMsg.Text + ", Fill Alert Details ";
                    }
                }
                else
                {
                    // Only an alert is shown; nothing is saved.
                    Response.Write("<script language='javascript'> {window.alert('Login Id Allready Exists');} </script>");
                }
            }
            else
            {
                // Same mode detection as the policy-off path.
                if (Request.QueryString["Id"] != "")
                {
                    Isupdate = true; // If this is update operation 
                    Id = Request.QueryString["Id"];
                }
                try
                {
                    Session["ErrorLocation"] = "UserDetails ASPX.CS, btnUpdate_Click Event";
                    Session["ErrorPosition"] = "Before OdbcConnection";
                    Myconnection.Open();
                    Session["ErrorPosition"] = "After OdbcConnection";
                    cm = new OdbcCommand("select count(*) from usermaster where login=? and id !=?", Myconnection);
                    AddParam(cm, txtLogin.Text);
                    AddParam(cm, Request.QueryString["Id"]);
                    // Here the count result is converted directly; a failure is logged and
                    // loginCount stays 0.
                    loginCount = Convert.ToInt32(cm.ExecuteScalar().ToString());
                    if (Myconnection.State == ConnectionState.Open)
                        Myconnection.Close();
                    Session["ErrorPosition"] = "After ExecuteScalar";
                }
                catch (OdbcException myOdbcException)
                {
                    exp.WriteToLog("UserDetails ASPX.CS, btnUpdate_Click Event", myOdbcException.ToString());
                }
                if (loginCount == 0)
                {
                    if (cnt == 0)
                    {
                            if (Isupdate == false)
                            {
                                WriteToSelsalixAuditLog("Logging in for User Add");
                            }
                            else
                            {
                                WriteToSelsalixAuditLog("Logging in for User Update");
                            }
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            ty = UpdateMaster();
                            valuesAfterOperation = "After Updated Record From UserDetails with Id=" + Id + ",Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text + ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"] + ",IsActive=" + IsActive;
                            if (ty == true)
                            {
                                // Only new users are registered in the password-policy store,
                                // using the master id stored by UpdateMaster and the generated
                                // temporary password.
                                if (Isupdate == false)
                                {
                                    try
                                    {
                                    // ViewState["uID"] is set by UpdateMaster before the
                                    // transaction opens; reading it here needs UpdateMaster to
                                    // have reached that step.
                                    USERid = ViewState["uID"].ToString();
                                    PasswordPolicyRepository Repository;
                                        
                                        Repository = new PasswordPolicyRepository();
                                        // Result text and mail body come back through the ref
                                        // fields; success is detected by the word "successfully"
                                        // anywhere in msg.
                                        Repository.AddNewUserInPasswordPolicy(USERid, false, txtLogin.Text, txtName.Text, (string)ViewState["AutoTempPassword"], ref msg, ref MailMessage);
                                        if (msg.Contains("successfully"))
                                        {
                                            exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");
                                            // The registration mail is sent only when the store
                                            // returned a body and an email address was entered.
                                            if (!string.IsNullOrEmpty(MailMessage) && txtEmail.Text != "")
                                            {
                                                SelsalixDetails zd = new SelsalixDetails();
                                                zd.SendMail(new MailDetails() { ToEmailID = txtEmail.Text, Subject = "Registration", MessageBody = MailMessage });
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
                            // The after-save snapshot is logged only when UpdateMaster succeeded;
                            // a failed save logs a fixed error text instead.
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                if (Isupdate == false)
                                {
                                    WriteToSelsalixAuditLog("Logging out for User Add");
                                }
                                else
                                {
                                    WriteToSelsalixAuditLog("Logging out for User Update");
                                }

                                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                                if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
                                {
                                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                                }
                            }
                            else
                            {
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of usermaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                if (Isupdate == false)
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
                        string partyName = umGen.getLabelName("PARTY");
                        partyName = partyName.Substring(0, partyName.Length - 2);
                        lblErrorMsg.Text = "Selected parent is already assigned to " + partyName + ".";
                    }
                    // In this path the add-mode hint replaces any earlier message rather than
                    // being appended.
                    if (string.IsNullOrEmpty(Request.QueryString["ID"]))
                    {
                        lblErrorMsg.Text = "Fill Aleart Details ";
                    }
                }
                else
                {
                    Response.Write("<script language='javascript'> {window.alert('Login Id Allready Exists');} </script>");
                }
            }
            // The snapshot is cleared after every attempt, saved or not, so a second save without
            // reloading logs a null before-value.
            Session.Remove("valuesBeforeOperation");
        }

        catch (Exception e)
        {
            // Any unexpected exception is logged and the page shows no specific message.
            exp.WriteToLog("UserDetails.aspx.cs :Add Update Operation ", e.ToString());
        }
        finally
        {
            if (Myconnection.State == ConnectionState.Open)
                Myconnection.Close();
        }
    }

    /// <summary>
    /// Asks the database function DELETEUSERRECORD whether the user may be deleted. If it may, the
    /// user is removed from USERMASTER and six related tables in one transaction, then the change
    /// is audited and the pop-up is closed.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "UserDetails ASPX.CS, btnDelete_Click Event";
        Session["ErrorPosition"] = "Before OdbcConnection";
        // The connection string is assigned inside the try so that a configuration failure is
        // caught with the rest.
        OdbcConnection cn = new OdbcConnection();
        OdbcCommand cmdUpd = new OdbcCommand();
        OdbcTransaction myTrans = null;
        string msg = "";
        try
        {
            cn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            cn.Open();
            // The check uses the query-string id while the deletes use the uid kept in ViewState;
            // both refer to the same user on a normal edit page.
            OdbcCommand cmdCheckEntry = new OdbcCommand("select dbo.DELETEUSERRECORD(?)", cn);
            AddParam(cmdCheckEntry, Request.QueryString["Id"]);
            object valueCheckEntry = cmdCheckEntry.ExecuteScalar();
            if (valueCheckEntry != null && valueCheckEntry != System.DBNull.Value)
                msg = valueCheckEntry.ToString();
            // A result of "1" means the user still has hierarchy entries or assigned parties, so
            // nothing is deleted and the labels name the blocking records.
            if (msg == "1")
            {
                lblErrorMsg.Text = umGen.getLabelName("SALESMAN").Replace(":", "") + " have entry in UserHierarchy or " + umGen.getLabelName("PARTY").Replace(":", "") + " assigned to him. ";
            }
            else
            {
                WriteToSelsalixAuditLog("Logging in for User Delete");
                Session["ErrorPosition"] = "After OdbcConnection";
                // All DELETE statements below share this transaction, so either all of them take
                // effect or, on an OdbcException, all are rolled back.
                myTrans = cn.BeginTransaction();
                Session["ErrorPosition"] = "After BeginTransaction";
                cmdUpd.Connection = cn;
                cmdUpd.Transaction = myTrans;
                
                // The before snapshot is passed to AddToAuditLog, which is not given the
                // transaction, ahead of the delete.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete";
                // The master row is deleted first, followed by the user's reporting area, tree,
                // favourite reports, access rights, area mappings, posted Puser row and alert
                // details.
                string myserQueryString = "DELETE FROM UserMaster WHERE Id=?";
                valuesAfterOperation = "After Deleted Record From UserMaster With Id" + uid;
                cmdUpd.CommandText = myserQueryString;
                AddParam(cmdUpd, uid);
                
                // Each command is bound to myTrans before execution because ODBC rejects commands
                // on a connection with a pending transaction unless they are enlisted in it.
                cmdUpd.ExecuteNonQuery();

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                OdbcCommand cmd = new OdbcCommand("DELETE FROM UserReportingArea where userid=?", cn);
                AddParam(cmd, uid);
                cmd.Transaction = myTrans;
                cmd.ExecuteNonQuery();
                cmd = new OdbcCommand("DELETE FROM ORGANIZATIONTREE where userid=?", cn);
                AddParam(cmd, uid);
                cmd.Transaction = myTrans;
                cmd.ExecuteNonQuery();
                cmd = new OdbcCommand("DELETE FROM FAVOURITEREPORTUSERS where userid=?", cn);
                AddParam(cmd, uid);
                cmd.Transaction = myTrans;
                cmd.ExecuteNonQuery();
                cmd = new OdbcCommand("DELETE FROM CONTROLACCESSRIGHTS where userid=?", cn);
                AddParam(cmd, uid);
                cmd.Transaction = myTrans;
                cmd.ExecuteNonQuery();
                cmd = new OdbcCommand("DELETE FROM UserAreaMapping where userid=?", cn);
                AddParam(cmd, uid);
                cmd.Transaction = myTrans;
                cmd.ExecuteNonQuery();
                cmd = new OdbcCommand("DELETE FROM PUSER where userid=?", cn);
                AddParam(cmd, uid);
                cmd.Transaction = myTrans;
                cmd.ExecuteNonQuery();
                cmd = new OdbcCommand("DELETE FROM UserAlertDetails where userid=?", cn);
                AddParam(cmd, uid);
                cmd.Transaction = myTrans;
                cmd.ExecuteNonQuery();

                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete";
                // Committed only after every delete succeeded; the audit diff and pop-up close
                // below run only after the commit.
                myTrans.Commit();
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                // With operation type "Delete" and an id present, SelsalixAuditLogEntry records
                // the old values of all tracked rows whose old and new values differ.
                SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
                WriteToSelsalixAuditLog("Logging out for User Delete");
                Response.Write("One Record Deleted !");
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("UserDetails ASPX.CS, btnDelete_Click Event", err.ToString());
            // Only ODBC failures roll back here; other exception types propagate to the caller
            // after the finally runs.
            if (myTrans != null)
                myTrans.Rollback();
            WriteToSelsalixAuditLog("Logging out for User Delete with Exception");
            Response.Write("Can't Delete Record !" + err.Message.ToString());
            lblErrorMsg.Text = "Error while Delete.";
        }
        finally
        {
            if (cn.State == ConnectionState.Open)
                cn.Close();
            // The snapshot is dropped whether or not the delete happened.
            Session.Remove("valuesBeforeOperation");
        }
    }
    private void txtPin_TextChanged(object sender, System.EventArgs e)
    {

    }
    /// <summary>
    /// Binds the branch, parent, other-type and user-type drop-downs. A placeholder is inserted at
    /// index 0 of each, and UpdateMaster treats index 0 as no selection.
    /// </summary>
    private void fillCombo(string usertype)
    {

        DataSet ds = new DataSet();
        // FillDropDown receives the table and filter as one text fragment.
        ddlBranch.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRANCH'");
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "id";
        ddlBranch.DataBind();
        // The placeholder reuses the branch label minus its last two characters.
        ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

        #region "Parent":
        // The generic parent list offers only users of types 1 and 2.
        string StrSql = "Select Id,Name FROM USERMASTER WHERE Type in('1','2') ORDER BY Name ";
        ds = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", StrSql);
        ddlParent.DataSource = ds;
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "Id";
        ddlParent.DataBind();
        ddlParent.Items.Insert(0, "Select Parent");
        #endregion

        // Only when the signed-in user's type is "0" do the lists include type id 0; otherwise it
        // is filtered out of both the parent and type lists.
        if (usertype == "0")
        {
            ddlOtherType.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where type in(select id from UserType where UserGroup = 'Selsalix Users') and type != 2 and IsActive = 1");

        }
        else
            ddlOtherType.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where type in(select id from UserType where UserGroup = 'Selsalix Users' and id != 0) and type != 2 and IsActive = 1");

        ddlOtherType.DataTextField = "Name";
        ddlOtherType.DataValueField = "id";
        ddlOtherType.DataBind();
        ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));
        // The type list shows the UserType entries of the 'Selsalix Users' group, with id as value
        // and UserName as text.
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
    /// Writes one marker row, such as a start or end of an add, update or delete, into the current
    /// month's audit table. OperationType, BeforeValue and AfterValue are empty, and the
    /// query-string id is the master id.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = string.Empty;
        try
        {
            //Check whether audit log for current month is exist
            string CurrentMonthAuditYear = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // Builds the table suffix from the database clock as four-digit year plus two-digit
            // month; the CASE pads a one-digit month, e.g. month 3 gives "03", month 11 stays
            // "11".
            string CurrentAuditLogExist = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + CurrentMonthAuditYear + "'");
            // When the month's table does not exist yet, prCreateMonthWiseTables is run to create
            // it before inserting.
            if (CurrentAuditLogExist == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            // The table name is concatenated because identifiers cannot be parameters; the six
            // values are bound in marker order: user id, master id, page file name, description,
            // IP address, session id.
            strSql = "insert into SelsalixAuditLog_" + CurrentMonthAuditYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                      " values (?,?,getdate(),?,?,'','','',?,?)";
            // The using block disposes the connection even when the insert fails; failures are
            // only logged so auditing never stops the main operation.
            using (OdbcConnection logConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                OdbcCommand logCmd = new OdbcCommand(strSql, logConn);
                AddParam(logCmd, (string)Session["UserId"]);
                AddParam(logCmd, Request.QueryString["Id"]);
                AddParam(logCmd, Path.GetFileName(Request.Path));
                AddParam(logCmd, ChangeDescription);
                AddParam(logCmd, (string)Session["IPAddress"]);
                AddParam(logCmd, Session.SessionID);
                logConn.Open();
                logCmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Returns a string of limit characters drawn from 69 allowed characters: 10 digits, 7 symbols
    /// and 26 letters in each case.
    /// </summary>
    public static string GeneratePassword(int limit)
    {
        // Each piece is space-separated and every later piece starts with a space, so Split yields
        // exactly one single-character string per allowed character and no empty entries.
        string _allowedChars = "1 2 3 4 5 6 7 8 9 0 ! @ # $ % & ?";
        _allowedChars += " a b c d e f g h i j k l m n o p q r s t u v w x y z";
        _allowedChars += " A B C D E F G H I J K L M N O P Q R S T U V W X Y Z";
        string[] allowedCharArray = _allowedChars.Split(' ');

        string randomPasswordString = "";
        string myRandomCharachter = "";
        // Characters come from the cryptographic generator, not System.Random.
        RandomNumberGenerator random = RandomNumberGenerator.Create();
        byte[] randomBytes = new byte[4];

        // A limit of 0 or less returns an empty string; UpdateMaster calls this with 5.
        for (int i = 0; i < Convert.ToInt32(limit); i++)
        {
            random.GetBytes(randomBytes);
            // Four random bytes form an unsigned integer reduced modulo 69. Example: a value of 70
            // gives index 1, which is the character "2".
            int index = (int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)allowedCharArray.Length);
            myRandomCharachter = allowedCharArray[index];
            randomPasswordString += myRandomCharachter;


        }
        return randomPasswordString;
    }
    /// <summary>
    /// update data in master tables and usermaster tables
    /// </summary>
    /// <returns></returns>
    private Boolean UpdateMaster()
    {
        // Returns false only when an exception was caught or the type-9 insert failed. The work
        // has four steps: collect new values from the form, build one row set per target table
        // from the database schema, run INSERT or UPDATE statements in a transaction, then update
        // customerdivisionsalesman and Puser outside it.
        bool flag = true;
        string ControlName = string.Empty;
        string TableName = string.Empty;
        string strSql = string.Empty;
        DataSet DsMasterData = new DataSet();
        DataTable MasterTable = new DataTable();
        string ColumnName = string.Empty;
        string GroupId = string.Empty;
        string ColumnValueList = string.Empty;
        string LogOfChanges = string.Empty;
        string keyValue = string.Empty;
        int intMaxId = 0;
        string PrimaryKeyNameList = string.Empty;
        string PrimaryKeyValueList = string.Empty;
        string PuserUpdateList = string.Empty;
        string OdbcString = string.Empty;
        string masterId = string.Empty;
        DataSet DsArea = new DataSet();
        string strUuid = string.Empty;
        // Set when a parentid value for ORGANIZATIONTREE is written; it triggers the ParentIdList
        // recalculation after the commit.
        Boolean Isupdateqry = false;
        // Reset each call; filled below with the full list of area ids when the area changed.
        Session["AreaListIds"] = null;
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction myTrans = null;
        // Opened only once all statements are prepared; before that, every lookup goes through
        // umGen.
        OdbcConnection Myconnection =new OdbcConnection();
        Myconnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        try
        {
            // Without the tracking table nothing is saved and only an error message is shown.
            if (ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                //*** Update the master table data with new value entered.
                for (int rowId = 0; rowId < dtMasterInfo.Rows.Count; rowId++)
                {
                    // The row's ControlName is looked up on the page; rows without a control (ID,
                    // UserId, Password) keep an empty NewValue.
                    ControlName = (string)dtMasterInfo.Rows[rowId]["ControlName"];
                    Control myControl = FindControl(ControlName);

                    if (myControl != null)
                    {
                        // Text boxes give their text, so clearing a box gives NewValue "".
                        if (myControl is TextBox)
                        {
                            TextBox ControlValue = (TextBox)myControl;
                            dtMasterInfo.Rows[rowId]["NewValue"] = ControlValue.Text;
                        }
                        else if (myControl is CheckBox)
                        {
                            // Check boxes store the characters '1' or '0'.
                            CheckBox ControlValue = (CheckBox)myControl;
                            if (ControlValue.Checked == true)
                                dtMasterInfo.Rows[rowId]["NewValue"] = '1';
                            else
                                dtMasterInfo.Rows[rowId]["NewValue"] = '0'; 
                        }
                        else if (myControl is DropDownList)
                        {
                            DropDownList ControlValue = (DropDownList)myControl;
                            // The placeholder at index 0 leaves the value unset, so an unchosen
                            // drop-down counts as empty.
                            if (ControlValue.SelectedIndex == 0)
                                dtMasterInfo.Rows[rowId]["NewValue"] = null;
                            else
                                dtMasterInfo.Rows[rowId]["NewValue"] = ControlValue.SelectedValue;
                        }
                    }
                }
            

            // Puser's real columns are read from INFORMATION_SCHEMA so values can be mirrored only
            // into columns that exist.
            strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'Puser'";
            DataSet DsPuser = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

            // One row collects the mirrored values for the posted Puser record, which is written
            // for user types 1 and 2 after the commit.
            DataTable MasterTablePuser = new DataTable();
            MasterTablePuser.TableName = "Puser";
            for (int i = 0; i < DsPuser.Tables[0].Rows.Count; i++)
            {
                MasterTablePuser.Columns.Add(DsPuser.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
            }
            DataRow MasterRowPuser = MasterTablePuser.NewRow();

            
            // One pass per distinct table name among the tracked rows.
            DataTable distinctDataTable = dtMasterInfo.DefaultView.ToTable(true, "TableName");
            for (int j = 0; j < distinctDataTable.Rows.Count; j++)
            {
                // The name is uppercased for the schema lookup and the later name checks; Select
                // still finds mixed-case rows such as UserAreaMapping because DataTable
                // comparisons are case-insensitive by default.
                TableName = distinctDataTable.Rows[j][0].ToString().ToUpper();
                DataRow[] selectedRows = dtMasterInfo.Select("TableName = '" + TableName + "'");
                // MasterTable gets every column of the real table, so the statement loop below
                // visits all of them, not only tracked ones.
                strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + TableName + "'";
                DataSet DsColumns = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                MasterTable = new DataTable();
                MasterTable.TableName = TableName;
                for (int i = 0; i < DsColumns.Tables[0].Rows.Count; i++)
                {
                    MasterTable.Columns.Add(DsColumns.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                }
                // Three shapes follow: tables whose name contains DETAILS get one row per changed
                // group value, USERAREAMAPPING gets one row per area id, and every other table
                // gets a single row.
                if (selectedRows.Length >= 1)
                {
                    if (TableName.ToUpper().Contains("DETAILS"))
                    {
                        foreach (DataRow dr in selectedRows)
                        {
                            ColumnName = (string)dr["ColumnName"];
                            // Only changed values become rows. When Puser has a matching
                            // <GroupId>Id column, the id is mirrored there and its name and alias
                            // are looked up in subgroupmaster for the <GroupId> and <GroupId>Alias
                            // columns.
                            if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                            {
                                DataRow MasterRow = MasterTable.NewRow();
                                MasterRow[ColumnName] = dr["NewValue"].ToString();
                                MasterRow["GroupId"] = dr["GroupId"].ToString();
                                MasterTable.Rows.Add(MasterRow);
                                GroupId = (string)dr["GroupId"];

                                if (MasterRowPuser.Table.Columns.Contains(GroupId + "Id"))
                                {
                                    MasterRowPuser[GroupId + "Id"] = dr["NewValue"];
                                    if (((string)dr["NewValue"]) != "")
                                    {
                                        // The lookup assumes the id exists; an empty result makes
                                        // Rows[0] throw into the catch, which rolls back nothing
                                        // yet and returns false.
                                        strSql = "Select Name,Alias from subgroupmaster where id='" + ((string)dr["NewValue"]) + "'";
                                        DsArea = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                                        if (MasterRowPuser.Table.Columns.Contains(GroupId))
                                        {
                                            MasterRowPuser[GroupId] = ((string)DsArea.Tables[0].Rows[0]["Name"]);
                                        }
                                        if (MasterRowPuser.Table.Columns.Contains(GroupId + "Alias"))
                                        {
                                            MasterRowPuser[GroupId + "Alias"] = ((string)DsArea.Tables[0].Rows[0]["Alias"]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (MasterTable.Columns.Contains("UserAreaId") && TableName.ToUpper() == "USERAREAMAPPING")
                    {
                        // Collects the comma list of area ids and the client id, then emits one
                        // mapping row per area. Example: "A1,A2" with client C gives rows (A1, C)
                        // and (A2, C).
                        string[] userareaid = null;
                        DataRow MasterRow = MasterTable.NewRow();
                        string ClientId = string.Empty;
                        foreach (DataRow dr in selectedRows)
                        {
                            ColumnName = (string)dr["ColumnName"];
                            if (dr["ColumnName"].ToString().ToLower() == "userareaid")
                            {
                               userareaid = dr["NewValue"].ToString().Split(',');
                            }
                            if (dr["ColumnName"].ToString().ToLower() == "clientid")
                            {
                                ClientId = (string)dr["NewValue"];
                            }
                        }
                        // The tracking table always carries a UserAreaId row, so userareaid is set
                        // by the loop above.
                        for (int i = 0; i < userareaid.Length; i++)
                        {
                            DataRow dr1 = MasterTable.NewRow();
                            // USERID is filled only in edit mode; in add mode it stays empty and
                            // the statement loop writes the new master id for it anyway.
                            if (Request.QueryString["id"] != "")
                            {
                                dr1["USERID"] = Request.QueryString["id"];
                            }
                            dr1["USERAREAID"] = userareaid[i];
                            dr1["ClientId"] = ClientId;
                            MasterTable.Rows.Add(dr1);
                        }

                    }
                    else
                    {
                        // Builds a single row from the table's tracked entries; the special cases
                        // decide which columns count as changed.
                        DataRow MasterRow = MasterTable.NewRow();
                        foreach (DataRow dr in selectedRows)
                        {
                            ColumnName = (string)dr["ColumnName"];
                            // Key columns always take the old value so the row keeps its identity;
                            // in add mode that old value is empty and the master id replaces it
                            // later.
                            if (ColumnName.ToUpper() == "ID" || ColumnName.ToUpper() == "USERID")
                            {
                                MasterRow[ColumnName] = (string)dr["OldValue"];
                            }
                            else if (ColumnName.ToUpper() == "AREAID" && TableName.ToUpper() == "USERMASTER")
                            {
                                // USERMASTER keeps only the first area id. The whole list goes to
                                // Session["AreaListIds"] and, when Puser has the columns, to
                                // Puser.AreaId with the first area's name and alias. Example:
                                // "A1,A2" stores A1 in USERMASTER.
                                if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                {
                                    string[] areaArray = dr["NewValue"].ToString().Split(',');
                                    MasterRow[ColumnName] = areaArray[0];
                                    Session["AreaListIds"] = areaArray;
                                    if (MasterRowPuser.Table.Columns.Contains("AreaId") && MasterTable.TableName.ToUpper() == "USERMASTER")
                                    {
                                        MasterRowPuser["AreaId"] = (string)dr["NewValue"];
                                        if (dr["NewValue"].ToString() != "")
                                        {
                                            strSql = "Select Name,Alias from subgroupmaster where id='" + areaArray[0] + "'";
                                            DsArea = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                                            if (MasterRowPuser.Table.Columns.Contains("Area"))
                                            {
                                                MasterRowPuser["Area"] = ((string)DsArea.Tables[0].Rows[0]["Name"]);
                                            }
                                            if (MasterRowPuser.Table.Columns.Contains("AreaAlias"))
                                            {
                                                MasterRowPuser["AreaAlias"] = ((string)DsArea.Tables[0].Rows[0]["Alias"]);
                                            }
                                        }
                                    }

                                }
                            }
                            else if (ColumnName.ToUpper() == "BRANCHID" && TableName.ToUpper() == "USERMASTER")
                            {
                                // A changed branch is written to USERMASTER and Puser.BranchId,
                                // with its name and alias looked up for the Branch and BranchAlias
                                // columns.
                                if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                {
                                    MasterRow[ColumnName] = (string)dr["NewValue"];
                                    MasterRowPuser["BranchId"] = (string)dr["NewValue"];
                                    if (dr["NewValue"].ToString() != "")
                                    {
                                        strSql = "Select Name,Alias from subgroupmaster where id='" + ((string)dr["NewValue"]) + "'";
                                        DsArea = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                                        if (MasterRowPuser.Table.Columns.Contains("Branch"))
                                        {
                                            MasterRowPuser["Branch"] = ((string)DsArea.Tables[0].Rows[0]["Name"]);
                                        }
                                        if (MasterRowPuser.Table.Columns.Contains("BranchAlias"))
                                        {
                                            MasterRowPuser["BranchAlias"] = ((string)DsArea.Tables[0].Rows[0]["Alias"]);
                                        }
                                    }
                                }
                            }
                            else if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim()) //Identify only modified data from forms.
                            {
                                // Any other changed column is copied as is; a value cleared to
                                // empty becomes the marker "BLANK" so it is not mistaken for an
                                // untouched column.
                                if (!String.IsNullOrEmpty(dr["NewValue"].ToString().Trim()))
                                {
                                    MasterRow[ColumnName] = (string)dr["NewValue"];
                                    if (ColumnName.ToUpper() != "AREAID" && MasterRowPuser.Table.Columns.Contains(ColumnName))
                                    {
                                        MasterRowPuser[ColumnName] = (string)dr["NewValue"];
                                    }
                                }
                                else
                                {
                                    // "BLANK" can arise only when an old value existed, i.e. on
                                    // edit. The statement loop turns it into '' in the UPDATE's
                                    // SET list.
                                    MasterRow[ColumnName] = "BLANK";
                                    if (ColumnName.ToUpper() != "AREAID" && MasterRowPuser.Table.Columns.Contains(ColumnName))
                                    {
                                        MasterRowPuser[ColumnName] = "BLANK";
                                    }
                                }
                            }
                        }
                        // One row per table is added even when nothing in it changed, so the
                        // statement loop still runs for that table.
                        MasterTable.Rows.Add(MasterRow);
                        
                    }
                }
                // The schema-shaped table goes into DsMasterData, whose tables are processed in
                // the order added here.
                DsMasterData.Tables.Add(MasterTable);
            }
            // The single Puser row is added after all tables were scanned, so it holds every
            // mirrored value.
            MasterTablePuser.Rows.Add(MasterRowPuser);

            // Edit mode keeps the query-string id; add mode takes a new id from GetIntID over
            // MAX(ID).
            if (Request.QueryString["Id"] != "")
            {
                masterId = Request.QueryString["Id"];
                ViewState["uID"] = masterId;
            }
            else
            {
                strSql = "select MAX(ID) from USERMASTER";

                intMaxId = umGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);

                // Ids are left-padded with zeros to 15 characters, e.g. 42 becomes
                // 000000000000042; ViewState["uID"] passes it to AddUpadteUser for password-policy
                // registration.
                masterId = intMaxId.ToString().Trim().PadLeft(15, '0');
                ViewState["uID"] = masterId;
            }

            Myconnection.Open();
                // ReadUncommitted isolation; every statement up to the commit runs on this
                // connection and transaction through cmd.
                myTrans = Myconnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                cmd.Connection = Myconnection;
                cmd.Transaction = myTrans;

                // Each table is a statement target and each row one statement. The per-row
                // builders are reset, while the Puser lists keep growing across tables.
                for (int j1 = 0; j1 < DsMasterData.Tables.Count; j1++)
                {
                    for (int i = 0; i < DsMasterData.Tables[j1].Rows.Count; i++)
                    {
                        // ColumnName and ColumnValueList feed INSERT, LogOfChanges feeds the
                        // UPDATE SET list, and OdbcString is the text written to auditlog.
                        ColumnName = string.Empty;
                        ColumnValueList = string.Empty;
                        LogOfChanges = string.Empty;
                        keyValue = string.Empty;
                        OdbcString = "";
                        strSql = string.Empty;

                        // Every real column of the table is checked in turn; the branches add it
                        // to the lists only when it has a value or is a managed column.
                        for (int k = 0; k < DsMasterData.Tables[j1].Columns.Count; k++)
                        {
                            
                            // ID and USERID always carry the master id. USERID is also added once
                            // to the Puser insert lists; they never appear in LogOfChanges, so an
                            // update never changes the key.
                            if (DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "ID" || DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "USERID")
                            {
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "'" + masterId + "',";
                                if (DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() != "ID")
                                {
                                    if (MasterRowPuser.Table.Columns.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) && PrimaryKeyNameList.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) == false)
                                    {
                                        PrimaryKeyNameList = PrimaryKeyNameList + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                        PrimaryKeyValueList = PrimaryKeyValueList + "'" + masterId + "',";
                                    }
                                }
                            }
                            else if (DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "PASSWORD")
                            {
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                // A fresh five-character password is made whenever the table has a
                                // PASSWORD column. Only INSERT uses ColumnValueList, so an
                                // existing user's password is not changed by an edit.
                                string myPassword = GeneratePassword(5);
                                // The password is stored as the lowercase hex of its MD5 digest,
                                // always 32 characters.
                                MD5 md5Hasher = MD5.Create();
                                byte[] data = md5Hasher.ComputeHash(Encoding.ASCII.GetBytes(myPassword));
                                // Create new StringBuilder to collect the bytes
                                // and create a string.
                                StringBuilder sBuilder = new StringBuilder();
                                // Loop through each byte of the hashed data 
                                // and format each one as a hexadecimal string.
                                for (int i2 = 0; i2 < data.Length; i2++)
                                {
                                    sBuilder.Append(data[i2].ToString("x2"));
                                }

                                string strpass = sBuilder.ToString();
                                // The plain text is kept in ViewState so AddUpadteUser can mail it
                                // or pass it to the password-policy store.
                                ViewState["AutoTempPassword"] = myPassword;
                                ColumnValueList = ColumnValueList + "'" + strpass + "',";
                            }
                            else if (DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                            {
                                // LASTEDITDATE is set by the database clock on insert and update,
                                // and mirrored into Puser when that column exists.
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "getdate()" + ",";
                                LogOfChanges = LogOfChanges + DsMasterData.Tables[j1].Columns[k].ColumnName + " = getdate()" + ",";
                                if (MasterRowPuser.Table.Columns.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) && PrimaryKeyNameList.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) == false)
                                {
                                    PrimaryKeyNameList = PrimaryKeyNameList + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                    PrimaryKeyValueList = PrimaryKeyValueList + "getdate()" + ",";
                                    PuserUpdateList = PuserUpdateList + DsMasterData.Tables[j1].Columns[k].ColumnName + " = getdate()" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "EDITEDBY")
                            {
                                // EDITEDBY records "sessionId|userId" only in edit mode; for Puser
                                // just the user id is used.
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "'" + Session.SessionID + "|" + Session["UserId"] + "',";
                                LogOfChanges = LogOfChanges + DsMasterData.Tables[j1].Columns[k].ColumnName + " = '" + Session.SessionID + "|" + Session["UserId"] + "'" + ",";
                                if (MasterRowPuser.Table.Columns.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) && PrimaryKeyNameList.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) == false)
                                {
                                    PrimaryKeyNameList = PrimaryKeyNameList + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                    PrimaryKeyValueList = PrimaryKeyValueList + (string)Session["UserId"] + ",";
                                    PuserUpdateList = PuserUpdateList + DsMasterData.Tables[j1].Columns[k].ColumnName + " = '" + Session["UserId"] + "'" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                            {
                                // CREATEDBY and CREATEDDATE are filled only in add mode, so an
                                // edit never changes them.
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "'" + Session.SessionID + "|" + Session["UserId"] + "',";
                                if (MasterRowPuser.Table.Columns.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) && PrimaryKeyNameList.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) == false)
                                {
                                    PrimaryKeyNameList = PrimaryKeyNameList + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                    PrimaryKeyValueList = PrimaryKeyValueList + (string)Session["UserId"] + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "CREATEDDATE")
                            {
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "getdate()" + ",";
                                if (MasterRowPuser.Table.Columns.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) && PrimaryKeyNameList.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) == false)
                                {
                                    PrimaryKeyNameList = PrimaryKeyNameList + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                    PrimaryKeyValueList = PrimaryKeyValueList + "getdate()" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "DELETEDBY")
                            {
                                // The deletion columns and DELETEFLAG are written only in edit
                                // mode, and only into the INSERT lists and Puser, never into the
                                // UPDATE SET list.
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "'" + Session.SessionID + "|" + Session["UserId"] + "',";
                                if (MasterRowPuser.Table.Columns.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) && PrimaryKeyNameList.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) == false)
                                {
                                    PrimaryKeyNameList = PrimaryKeyNameList + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                    PrimaryKeyValueList = PrimaryKeyValueList + (string)Session["UserId"] + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "DELETEDDATE")
                            {
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "getdate()" + ",";
                                if (MasterRowPuser.Table.Columns.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) && PrimaryKeyNameList.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) == false)
                                {
                                    PrimaryKeyNameList = PrimaryKeyNameList + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                    PrimaryKeyValueList = PrimaryKeyValueList + "getdate()" + ",";
                                }
                            }
                            else if (DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "CLIENTID")
                            {
                                // Client and area ids are always included in the INSERT lists,
                                // even when empty, so every mapping row names both columns.
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "'" + SqlText((string)DsMasterData.Tables[j1].Rows[i][k]) + "',";
                            }
                            else if (DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "USERAREAID")
                            {
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "'" + SqlText((string)DsMasterData.Tables[j1].Rows[i][k]) + "',";
                            }
                            else if (Request.QueryString["Id"] != "" && DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "DELETEFLAG")
                            {
                                // DELETEFLAG is set to '1' only in edit mode.
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "'1'" + ",";
                                if (MasterRowPuser.Table.Columns.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) && PrimaryKeyNameList.Contains(DsMasterData.Tables[j1].Columns[k].ColumnName) == false)
                                {
                                    PrimaryKeyNameList = PrimaryKeyNameList + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                    PrimaryKeyValueList = PrimaryKeyValueList + "'1'" + ",";
                                }
                            }
                            else if (DsMasterData.Tables[j1].Rows[i][k].ToString() != "")
                            {
                                // A non-empty parentid for ORGANIZATIONTREE flags that the upline
                                // list must be rebuilt after the commit.
                                if (DsMasterData.Tables[j1].TableName.ToUpper() == "ORGANIZATIONTREE" && DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "PARENTID")
                                    Isupdateqry = true;

                                // Values are quoted after SqlText doubles their quotes; "BLANK" is
                                // inserted literally but becomes '' in the SET list below.
                                ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                ColumnValueList = ColumnValueList + "'" + SqlText((string)DsMasterData.Tables[j1].Rows[i][k]) + "',";
                                keyValue = (string)DsMasterData.Tables[j1].Rows[i][k];
                                if (keyValue == "BLANK")
                                {
                                    keyValue = "";
                                }
                                // Audit text in the form "Column : value", separated by commas.
                                OdbcString = OdbcString + DsMasterData.Tables[j1].Columns[k].ColumnName + " : " + ((string)DsMasterData.Tables[j1].Rows[i][k]) + ",";
                                LogOfChanges = LogOfChanges + DsMasterData.Tables[j1].Columns[k].ColumnName + " = '" + SqlText(keyValue) + "',";
                            }
                            else
                            {
                                // An empty value is written only when its column appears in the
                                // setting MasterColumnWithBlankValue, which is re-read for each
                                // such column.
                                string strBlankColumns = string.Empty;
                                string strSql1 = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                strBlankColumns = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql1);
                                strBlankColumns = strBlankColumns.ToUpper();
                                // Wrapping the list in commas lets a ",NAME," test match whole
                                // names only. Example: "FAX,PIN" becomes ",FAX,PIN,", so PIN
                                // matches and PINCODE would not.
                                if (strBlankColumns.StartsWith(",") == false)
                                {
                                    strBlankColumns = "," + strBlankColumns;
                                }
                                if (strBlankColumns.EndsWith(",") == false)
                                {
                                    strBlankColumns = strBlankColumns + ",";
                                }
                                // Such columns are written as '' in the INSERT lists only; they
                                // are not added to LogOfChanges.
                                if (strBlankColumns.Contains("," + DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() + ","))
                                {
                                    if (DsMasterData.Tables[j1].TableName.ToUpper() == "ORGANIZATIONTREE" && DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "PARENTID")
                                        Isupdateqry = true;

                                    ColumnName = ColumnName + DsMasterData.Tables[j1].Columns[k].ColumnName + ",";
                                    ColumnValueList = ColumnValueList + "'" + DsMasterData.Tables[j1].Rows[i][k].ToString() + "',";
                                    OdbcString = OdbcString + DsMasterData.Tables[j1].Columns[k].ColumnName + " : " + DsMasterData.Tables[j1].Rows[i][k].ToString() + ",";
                                }
                            }

                            // In add mode the new user's name and login are stored so
                            // btnAlertDetails_Click can find the inserted id.
                            if (string.IsNullOrEmpty(Request.QueryString["Id"]))
                            {
                                if (DsMasterData.Tables[j1].TableName.ToUpper() == "USERMASTER" && DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "NAME")
                                {
                                    Session["NameOfUserMaster"] = (string)DsMasterData.Tables[j1].Rows[i][k];
                                }

                                if (DsMasterData.Tables[j1].TableName.ToUpper() == "USERMASTER" && DsMasterData.Tables[j1].Columns[k].ColumnName.ToUpper() == "LOGIN")
                                {
                                    Session["LoginOfUserMaster"] = (string)DsMasterData.Tables[j1].Rows[i][k];
                                }
                            }

                        }
                        // Each list was built with a trailing comma, removed here before the lists
                        // go into SQL.
                        if (ColumnName.Length > 0)
                        {
                            ColumnName = ColumnName.Substring(0, (ColumnName.Length - 1));
                        }
                        if (ColumnValueList.Length > 0)
                        {
                            ColumnValueList = ColumnValueList.Substring(0, (ColumnValueList.Length - 1));
                        }
                        if (LogOfChanges.Length > 0)
                        {
                            LogOfChanges = LogOfChanges.Substring(0, (LogOfChanges.Length - 1));
                        }
                        if (OdbcString.Length > 0)
                        {
                            OdbcString = OdbcString.Substring(0, (OdbcString.Length - 1));
                        }
                        strSql = string.Empty;

                        // An empty reporting area or parent clears both lists, so no INSERT or
                        // UPDATE is made for that table.
                        if (DsMasterData.Tables[j1].TableName.ToUpper() == "USERREPORTINGAREA" && DsMasterData.Tables[j1].Rows[0]["AreaId"].ToString() == "")
                        {
                            ColumnName = "";
                            LogOfChanges = "";
                        }
                        if (DsMasterData.Tables[j1].TableName.ToUpper() == "ORGANIZATIONTREE" && DsMasterData.Tables[j1].Rows[0]["ParentId"].ToString() == "")
                        {
                            ColumnName = "";
                            LogOfChanges = "";
                        }
                        // Edit mode chooses per table between INSERT and UPDATE; add mode inserts
                        // every table that has columns.
                        if (Request.QueryString["Id"] != "")
                        {

                            // For DETAILS tables, reporting area and organization tree, a row may
                            // not exist yet for this user, so its presence is checked by user id
                            // (and group id for DETAILS) before choosing the statement.
                            if (DsMasterData.Tables[j1].TableName.ToUpper().Contains("DETAILS") || DsMasterData.Tables[j1].TableName.ToUpper() == "USERREPORTINGAREA" || DsMasterData.Tables[j1].TableName.ToUpper() == "ORGANIZATIONTREE")
                            {
                                string chkStr = "";
                                if (DsMasterData.Tables[j1].TableName.ToUpper() == "USERREPORTINGAREA" || DsMasterData.Tables[j1].TableName.ToUpper() == "ORGANIZATIONTREE")
                                    strSql = "select count(*) from " + DsMasterData.Tables[j1].TableName + " where userid ='" + SqlText(Request.QueryString["Id"].ToString()) + "'";
                                else
                                    strSql = "select count(*) from " + DsMasterData.Tables[j1].TableName + " where userid ='" + SqlText(Request.QueryString["Id"].ToString()) + "' and groupid = '" + DsMasterData.Tables[j1].Rows[i]["GroupId"].ToString() + "'";
                                cmd.CommandText = strSql;
                                cmd.CommandTimeout = 0;

                                object checkExistence = cmd.ExecuteScalar();
                                if (checkExistence != null && checkExistence != DBNull.Value)
                                    chkStr = checkExistence.ToString();
                                strSql = string.Empty;
                                // A count of "0" inserts the row. Otherwise the existing row is
                                // updated; if nothing changed, strSql stays empty and no statement
                                // runs.
                                if (chkStr == "0")
                                {
                                    if (ColumnName != "")
                                    {
                                        strSql = "Insert into " + DsMasterData.Tables[j1].TableName + " (" + ColumnName + ") Values(" + ColumnValueList + ") ";
                                    }
                                    
                                }
                                else
                                {
                                    if (LogOfChanges != "")
                                    {
                                        // These tables are keyed by UserId; DETAILS tables also
                                        // need the group id to pick the right row.
                                        if (DsMasterData.Tables[j1].TableName.ToUpper() == "USERREPORTINGAREA" || DsMasterData.Tables[j1].TableName.ToUpper() == "ORGANIZATIONTREE" || DsMasterData.Tables[j1].TableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                                            strSql = "Update " + DsMasterData.Tables[j1].TableName + " set " + LogOfChanges + " where UserId='" + SqlText(Request.QueryString["Id"]) + "'";
                                        else
                                            strSql = "Update " + DsMasterData.Tables[j1].TableName + " set " + LogOfChanges + " where UserId='" + SqlText(Request.QueryString["Id"]) + "' and groupid = '" + DsMasterData.Tables[j1].Rows[i]["GroupId"].ToString() + "'";
                                        
                                    }
                                }
                            }
                            else
                            {
                                // Other tables are updated by Id, except CUSTOMERDIVISIONSALESMAN,
                                // which is keyed by UserId.
                                if (LogOfChanges != "")
                                {
                                    if (DsMasterData.Tables[j1].TableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                                        strSql = "Update " + DsMasterData.Tables[j1].TableName + " set " + LogOfChanges + " where UserId='" + SqlText(Request.QueryString["Id"]) + "'";
                                    else
                                        strSql = "Update " + DsMasterData.Tables[j1].TableName + " set " + LogOfChanges + " where Id='" + SqlText(Request.QueryString["Id"]) + "'";
                                    
                                }

                                // Area mappings are replaced, not updated: the first mapping row
                                // deletes all of the user's mappings and inserts itself, and later
                                // rows only insert. This replaces any UPDATE built above.
                                if (DsMasterData.Tables[j1].TableName.ToUpper() == "USERAREAMAPPING")
                                {
                                    // strUuid is empty until the first mapping insert is built, so
                                    // the delete runs once per save.
                                    if (strUuid == "")
                                    {
                                        strSql = "Delete UserAreaMapping where UserId='" + SqlText(Request.QueryString["Id"]) + "'";
                                         cmd.CommandText = strSql;
                                         cmd.CommandTimeout = 0;
                                         cmd.ExecuteNonQuery();
                                        // The delete above has already run inside the same
                                        // transaction, so a later failure rolls it back together
                                        // with the inserts.
                                        strSql = "Insert into " + DsMasterData.Tables[j1].TableName + " (" + ColumnName + ") Values(" + ColumnValueList + ") ";
                                        strUuid = "Insert into " + DsMasterData.Tables[j1].TableName + " (" + ColumnName + ") Values(" + ColumnValueList + ") ";
                                    }
                                    else
                                    {
                                        strSql = "Insert into " + DsMasterData.Tables[j1].TableName + " (" + ColumnName + ") Values(" + ColumnValueList + ") ";
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Add mode: every table row with at least one column becomes an
                            // INSERT.
                            if (ColumnName != "")
                            {
                                strSql = "Insert into " + DsMasterData.Tables[j1].TableName + " (" + ColumnName + ") Values(" + ColumnValueList + ") ";
                            }
                        }
                        // Each executed statement with column values also gets a row in auditlog
                        // describing the inserted values, in the same transaction.
                        if (strSql != "")
                        {
                            cmd.CommandText = strSql;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                            if (OdbcString != "")
                            {
                                OdbcString = "Insert " + DsMasterData.Tables[j1].TableName + " through UserDetails page with values," + OdbcString;
                                strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + SqlText(OdbcString) + "',convert(varchar,getdate(),120))";
                                cmd.CommandText = strSql;
                                cmd.ExecuteNonQuery();
                            }
                            strSql = string.Empty;
                        }
                    }
                }

                // Type 9 users also get a row in DistributorSalesRepresentativeMaster on every
                // save. The distributor id comes from the hidden field hdfid.
                if (ddlUserType.SelectedValue.Trim() == "9")
                {
                    string strInsQry = string.Empty;
                    string ConnString = ConfigurationSettings.AppSettings["ConnectionString"];
                    // Myconnection now refers to a new connection, so this insert is outside the
                    // transaction; myTrans still belongs to the first connection and commits the
                    // statements above.
                    Myconnection = new OdbcConnection(ConnString);
                    try
                    {
                        // The next id is the highest existing id plus one, or "1" for an empty
                        // table. Example: highest 41 gives "42".
                        string strSqlDmsQry = "SELECT TOP(1) ID FROM DistributorSalesRepresentativeMaster ORDER BY 1 DESC";
                        string DbsrId = umGen.ReturnScaler(ConnString, strSqlDmsQry);
                        if (DbsrId == "")
                        {
                            DbsrId = "1";
                        }
                        else
                        {
                            int nmResId = Convert.ToInt32(DbsrId) + 1;
                            DbsrId = nmResId.ToString();
                        }
                        // Six values are bound in marker order; the two edit columns are fixed as
                        // empty strings.
                        strInsQry = "Insert into DistributorSalesRepresentativeMaster(Id,DistributorId,UserId,IsActive,CreatedById,CreatedDateTime,EditedById,EditedDateTime) values(?,?,?,?,?,?,'','')";

                        if (Myconnection.State == ConnectionState.Open)
                            Myconnection.Close();
                        Myconnection.Open();
                        cm = new OdbcCommand(strInsQry, Myconnection);
                        AddParam(cm, DbsrId);
                        AddParam(cm, hdfid.Value);
                        AddParam(cm, Convert.ToString(ViewState["uID"]));
                        AddParam(cm, true.ToString());
                        AddParam(cm, strLoginId);
                        AddParam(cm, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        cm.ExecuteNonQuery();
                        Myconnection.Close();
                    }
                    catch (Exception ex)
                    {
                        // A failure here is logged, sets the result to false and shows a message,
                        // while the commit below still runs.
                        exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", ex.Message + ' ' + ex.StackTrace);
                        exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", strInsQry);
                        flag = false;
                        lblErrorMsg.Text = "Error while updating DBSR data,please contact admin.";
                    }
                }

                // Commits all statements built from the tracking table; nothing after this point
                // can roll them back.
                myTrans.Commit();

                if (Myconnection.State == ConnectionState.Open)
                    Myconnection.Close();
                // Passing "" as the operation type makes SelsalixAuditLogEntry label the entry
                // Update or Insert according to the query-string id.
                SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "");

                strSql = string.Empty;
                // When the parent changed, the ancestor chain from dbo.fnGetUserParent is joined
                // into a comma list capped at 4000 characters. It is stored with the current name
                // in customerdivisionsalesman.
                if (Isupdateqry == true)
                {
                    string UserTeeUplineUser = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + masterId + "') FOR XML PATH('')),0,4000)");
                    strSql=("Update customerdivisionsalesman set salesman='" + SqlText(txtName.Text.Trim()) + "',ParentIdList='" + SqlText(UserTeeUplineUser) + "' where userid='" + SqlText(masterId) + "'");
                    umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                }
                // The posted Puser record is kept only for user types 1 and 2, and is written
                // outside the transaction.
                if (ddlUserType.SelectedValue == "1" || ddlUserType.SelectedValue == "2")
                {
                    string ColumnvalueNa = string.Empty;
                    string strSql1 = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                    string strBlankColumns = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql1);
                    strBlankColumns = strBlankColumns.ToUpper();
                    // Non-empty mirrored values are appended to the insert lists and the update
                    // list. Empty ones go only to the insert lists, and only when the blank-column
                    // setting names them.
                    for (int i = 0; i < MasterTablePuser.Columns.Count; i++)
                    {
                        ColumnvalueNa = MasterTablePuser.Rows[0][i].ToString();
                        if (ColumnvalueNa != "")
                        {
                            PrimaryKeyNameList = PrimaryKeyNameList + MasterTablePuser.Columns[i].ColumnName + ",";
                            PrimaryKeyValueList = PrimaryKeyValueList + "'" + MasterTablePuser.Rows[0][i].ToString() + "',";
                            PuserUpdateList = PuserUpdateList + MasterTablePuser.Columns[i].ColumnName + " = '" + MasterTablePuser.Rows[0][i].ToString() + "',";
                        }
                        else
                        {
                            strSql1 = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            strBlankColumns = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql1);
                            strBlankColumns = strBlankColumns.ToUpper();
                            if (strBlankColumns.StartsWith(",") == false)
                            {
                                strBlankColumns = "," + strBlankColumns;
                            }
                            if (strBlankColumns.EndsWith(",") == false)
                            {
                                strBlankColumns = strBlankColumns + ",";
                            }
                            if (strBlankColumns.Contains("," + MasterTablePuser.Columns[i].ColumnName.ToUpper() + ",") == true)
                            {
                                PrimaryKeyNameList = PrimaryKeyNameList + MasterTablePuser.Columns[i].ColumnName + ",";
                                PrimaryKeyValueList = PrimaryKeyValueList + "'" + MasterTablePuser.Rows[0][i].ToString() + "',";
                            }
                        }
                    }
                    // The trailing commas left by the loop are removed before building SQL.
                    if (PrimaryKeyNameList.Length > 0)
                    {
                        PrimaryKeyNameList = PrimaryKeyNameList.Substring(0, (PrimaryKeyNameList.Length - 1));
                    }
                    if (PrimaryKeyValueList.Length > 0)
                    {
                        PrimaryKeyValueList = PrimaryKeyValueList.Substring(0, (PrimaryKeyValueList.Length - 1));
                    }
                    if (PuserUpdateList.Length > 0)
                    {
                        PuserUpdateList = PuserUpdateList.Substring(0, (PuserUpdateList.Length - 1));
                    }
                    strSql = string.Empty;
                    // Edit mode updates the user's Puser row when there is anything to set, adding
                    // the rebuilt ParentIdList with its trailing comma trimmed when the parent
                    // changed.
                    if (Request.QueryString["Id"] != "")
                    {
                        if (PuserUpdateList != "")
                        {
                            if (Isupdateqry == true)
                            {
                                string UserTeeUplineUser = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + Request.QueryString["Id"] + "') FOR XML PATH('')),0,4000)");
                                UserTeeUplineUser = UserTeeUplineUser.TrimEnd(',');

                                PuserUpdateList = PuserUpdateList + ",ParentIdList='" + UserTeeUplineUser + "' ";
                            }
                            strSql = "Update Puser set " + PuserUpdateList + " where UserId='" + Request.QueryString["Id"] + "'";
                        }
                    }
                    else
                    {
                        // Add mode inserts a Puser row, adding ParentIdList for the new master id
                        // when a parent was set.
                        if (PrimaryKeyNameList != "")
                        {
                            if (Isupdateqry == true)
                            {
                                string UserTeeUplineUser = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + masterId + "') FOR XML PATH('')),0,4000)");
                                PrimaryKeyNameList = PrimaryKeyNameList + ",ParentIdList";
                                PrimaryKeyValueList = PrimaryKeyValueList + ",'" + UserTeeUplineUser + "'";
                            }
                            strSql = "Insert into Puser (" + PrimaryKeyNameList + ") Values(" + PrimaryKeyValueList + ") ";
                        }
                    }
                    if (strSql != "")
                    {
                        // ExecuteSQLQuery reports failure by returning false; the save still
                        // counts as successful and only a message is shown.
                        bool b = umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                        if (b == false)
                        {
                            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master puser.");
                            lblErrorMsg.Text = "Error while updating posted data,please contact admin.";
                        }
                    }
                }
            }
            else
            {
                // Shown when the tracking table was missing from ViewState; the method still
                // returns true.
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
        }
        catch (Exception ex)
        {
            // Both the exception and the last SQL text are logged to help locate the failing
            // statement.
            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", ex.Message + ' ' + ex.StackTrace);
            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", strSql);
            flag = false;
            
            // myTrans is null if the failure came before BeginTransaction, so nothing is rolled
            // back in that case.
            if (myTrans != null)
                myTrans.Rollback();
            lblErrorMsg.Text = "Error while updating data,please contact admin.";

        }
        return flag;

    }

    /// <summary>
    /// Reads Puser's column names into a new DataTable and returns true; the table is not stored or
    /// returned.
    /// </summary>
    private Boolean CreteUpdatePostedMaster()
    {
        bool flag = true;
       
       /* table Puser */
        string strSql = string.Empty;
        strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'Puser'";
        DataSet DsPuser = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

        DataTable MasterTablePuser = new DataTable();
        MasterTablePuser.TableName = "Puser";
        for (int i = 0; i < DsPuser.Tables[0].Rows.Count; i++)
        {
            MasterTablePuser.Columns.Add(DsPuser.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
        }

     

        return flag;
    }
    /// <summary>
    /// Same monthly-table insert as the one-argument overload, but it also records the operation
    /// type and before/after texts built by SelsalixAuditLogEntry.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue,string OperationType)
    {
        string strSql = string.Empty;
        try
        {
            //Check whether audit log for current month is exist
            string CurrentMonthAuditYear = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string CurrentAuditLogExist = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + CurrentMonthAuditYear + "'");
            if (CurrentAuditLogExist == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            // Nine values are bound in marker order: user, master id, page, description,
            // operation, before, after, IP address, session id.
            strSql = "insert into SelsalixAuditLog_" + CurrentMonthAuditYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                     " values (?,?,getdate(),?,?,?,?,?,?,?)";
            using (OdbcConnection logConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                OdbcCommand logCmd = new OdbcCommand(strSql, logConn);
                AddParam(logCmd, (string)Session["UserId"]);
                AddParam(logCmd, MasterId);
                AddParam(logCmd, Path.GetFileName(Request.Path));
                AddParam(logCmd, ChangeDescription);
                AddParam(logCmd, OperationType);
                AddParam(logCmd, OldValue);
                AddParam(logCmd, NewValue);
                AddParam(logCmd, (string)Session["IPAddress"]);
                AddParam(logCmd, Session.SessionID);
                logConn.Open();
                logCmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }
    /// <summary>
    /// Turns the tracking table into one before text and one after text grouped by table, and
    /// writes them through the value overload of WriteToSelsalixAuditLog. Only rows whose trimmed
    /// old and new values differ contribute.
    /// </summary>
    private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string OldValue = string.Empty;
        string NewValue = string.Empty;
        try
        {
            // Sorting by table name makes each table's rows contiguous, so a group ends when the
            // name changes.
            DataView MasterDataView = MasterData.DefaultView;
            MasterDataView.Sort = "TableName asc";
            DataTable dtMasterData = MasterDataView.ToTable();

            string strInsertEntryWithValue = "";
            string strPrevTable = "";
            string strTable = "";
            string strDeleteEntry = "";
            OldValue = "";
            NewValue = "";
            // With an id present, an empty operation type means update (old and new values) and
            // any other type means delete (old values only); without an id the entry is an insert.
            if (Request.QueryString["Id"] != "")
            {
                // The operation type is replaced by "Update" for the log row.
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    // Each finished group is written as NAME_U_[label:value;label:value], and
                    // groups are separated by "<>". Example: Pin changed 1→2 and Fax a→b give old
                    // "USERMASTER_U_[Pin:1;Fax:a]" and new "USERMASTER_U_[Pin:2;Fax:b]".
                    for (int i = 0; i < dtMasterData.Rows.Count; i++)
                    {
                        strTable = dtMasterData.Rows[i]["TableName"].ToString().Trim();
                        // Groups with no changes add nothing in update mode.
                        if ((string.IsNullOrEmpty(strPrevTable) == false) && (strPrevTable.Trim().ToUpper() != strTable.Trim().ToUpper()))
                        {
                            if (OldValue.Length > 0)
                            {
                                OldValue = OldValue.Substring(0, (OldValue.Length - 1));
                                strDeleteEntry = strDeleteEntry + strPrevTable + "_U_[" + OldValue + "]" + "<>";
                                OldValue = "";
                            }
                            if (NewValue.Length > 0)
                            {
                                NewValue = NewValue.Substring(0, (NewValue.Length - 1));
                                strInsertEntryWithValue = strInsertEntryWithValue + strPrevTable + "_U_[" + NewValue + "]" + "<>";
                                NewValue = "";
                            }
                        }
                        // A row's label is its GroupId when set, otherwise its column name; in
                        // update mode the ID column is never listed.
                        if (dtMasterData.Rows[i]["OldValue"].ToString().Trim() != dtMasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (dtMasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                OldValue = OldValue + dtMasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + dtMasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                NewValue = NewValue + dtMasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + dtMasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else if (dtMasterData.Rows[i]["ColumnName"].ToString().Trim().ToUpper() != "ID")
                            {
                                OldValue = OldValue + dtMasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                NewValue = NewValue + dtMasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        strPrevTable = strTable;
                    }
                    // The last group is tagged _I_ rather than _U_.
                    if (OldValue.Length > 0)
                    {
                        OldValue = OldValue.Substring(0, (OldValue.Length - 1));
                        strDeleteEntry = strDeleteEntry + strPrevTable + "_I_[" + OldValue + "]";
                    }
                    else
                    {
                        // When the last group had no changes, the trailing "<>" is cut off. If no
                        // group produced any text, Substring on an empty string throws and the
                        // catch only logs it, so no audit row is written.
                        strDeleteEntry = strDeleteEntry.Substring(0, (strDeleteEntry.Length - 2));
                    }

                    if (NewValue.Length > 0)
                    {
                        NewValue = NewValue.Substring(0, (NewValue.Length - 1));
                        strInsertEntryWithValue = strInsertEntryWithValue + strPrevTable + "_I_[" + NewValue + "]";
                    }
                    else
                    {
                        strInsertEntryWithValue = strInsertEntryWithValue.Substring(0, (strInsertEntryWithValue.Length - 2));
                    }
                }
                else
                {
                    // Delete mode lists old values only, and emits every table group, even as
                    // NAME_D_[] when empty.
                    NewValue = "";
                    for (int i = 0; i < dtMasterData.Rows.Count; i++)
                    {
                        strTable = dtMasterData.Rows[i]["TableName"].ToString().Trim();
                        if ((string.IsNullOrEmpty(strPrevTable) == false) && (strPrevTable.Trim().ToUpper() != strTable.Trim().ToUpper()))
                        {
                            if (OldValue.Length > 0)
                            {
                                OldValue = OldValue.Substring(0, (OldValue.Length - 1));
                            }
                            strDeleteEntry = strDeleteEntry + strPrevTable + "_D_[" + OldValue + "]" + "<>";
                            OldValue = "";
                        }
                        if (dtMasterData.Rows[i]["OldValue"].ToString().Trim() != dtMasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (dtMasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                OldValue = OldValue + dtMasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + dtMasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                OldValue = OldValue + dtMasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                        strPrevTable = strTable;
                    }
                    if (OldValue.Length > 0)
                    {
                        OldValue = OldValue.Substring(0, (OldValue.Length - 1));
                    }
                    strDeleteEntry = strDeleteEntry + strPrevTable + "_D_[" + OldValue + "]";
                }
            }
            else
            {
                // Insert mode lists new values only, tagged _I_, with every table group emitted.
                strOperationType = "Insert";
                OldValue = "";
                for (int i = 0; i < dtMasterData.Rows.Count; i++)
                {
                    strTable = dtMasterData.Rows[i]["TableName"].ToString().Trim();
                    if ((string.IsNullOrEmpty(strPrevTable) == false) && (strPrevTable.Trim().ToUpper() != strTable.Trim().ToUpper()))
                    {
                        if (NewValue.Length > 0)
                        {
                            NewValue = NewValue.Substring(0, (NewValue.Length - 1));
                        }
                        strInsertEntryWithValue = strInsertEntryWithValue + strPrevTable + "_I_[" + NewValue + "]" + "<>";
                        NewValue = "";
                    }
                    if (dtMasterData.Rows[i]["OldValue"].ToString().Trim() != dtMasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (dtMasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            NewValue = NewValue + dtMasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + dtMasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            NewValue = NewValue + dtMasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                    strPrevTable = strTable;
                }
                if (NewValue.Length > 0)
                {
                    NewValue = NewValue.Substring(0, (NewValue.Length - 1));
                }
                strInsertEntryWithValue = strInsertEntryWithValue + strPrevTable + "_I_[" + NewValue + "]";
            }
            // Writes the row when either text has content; the description is empty and the
            // operation type tells the entries apart.
            if (string.IsNullOrEmpty(strDeleteEntry) == false || string.IsNullOrEmpty(strInsertEntryWithValue) == false)
            {
                WriteToSelsalixAuditLog("", MasterId, strDeleteEntry, strInsertEntryWithValue, strOperationType);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Builds flat comma-separated old and new lists of changed values, labelled by group id or
    /// column name, without grouping by table, and writes them to the monthly audit table.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        try
        {
            strOldValue = "";
            strNewValue = "";
            // The passed type is reset to empty, so with an id present the Update branch always
            // builds the lists.
            strOperationType = "";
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
                                strOldValue = strOldValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                                strNewValue = strNewValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                            }
                            else
                            {
                                strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                                strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                            }
                        }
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
                                strOldValue = strOldValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                            }
                            else
                            {
                                strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                            }
                        }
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
                            strNewValue = strNewValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                        }
                        else
                        {
                            strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                        }

                    }
                }
            }
            // Trailing commas are removed before logging.
            if (strOldValue.Length > 0)
            {
                strOldValue = strOldValue.Substring(0, (strOldValue.Length - 1));
            }
            if (strNewValue.Length > 0)
            {
                strNewValue = strNewValue.Substring(0, (strNewValue.Length - 1));
            }
            WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);

        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }
    /// <summary>
    /// Requires a client choice when the client list is visible, then asks the browser to run
    /// getAreaTree through a startup script.
    /// </summary>
    protected void btnGetAreaTree_Click(object sender, EventArgs e)
    {
       
        // SelectedIndex 0 is the "Select ClientId" placeholder, and -1 means no item, so both
        // count as no choice.
        if(ddlClientId.Visible && ddlClientId.SelectedIndex <= 0)
        {
            lblErrorMsg.Text = "Please select Client";
            return;
            
        }
        ClientScript.RegisterStartupScript(GetType(), "alert", "getAreaTree();", true);
    }
    /// <summary>
    /// Fills the client drop-down from ClientMaster with alias as text and id as value, then puts a
    /// placeholder at index 0; Fill opens and closes the connection itself.
    /// </summary>
    private void BindClientId()
    {
        OdbcCommand Cmd = new OdbcCommand();
        OdbcConnection conn = new OdbcConnection();
        DataSet ds = new System.Data.DataSet();
        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // The zero timeout lets the query wait without a time limit.
        OdbcDataAdapter odada = new OdbcDataAdapter("select ClientId,ClientAlias from ClientMaster", conn);
        odada.SelectCommand.CommandTimeout = 0;
        odada.Fill(ds);
        DataTable dt = new DataTable();
        dt = ds.Tables[0];
        ddlClientId.DataSource = dt;
        ddlClientId.DataTextField = "ClientAlias";
        ddlClientId.DataValueField = "ClientId";
        ddlClientId.DataBind();
        ddlClientId.Items.Insert(0, new ListItem("Select ClientId"));
     }


    /// <summary>
    /// The chosen client is kept in session and any earlier "Please select Client" message is
    /// cleared.
    /// </summary>
    protected void ddlClientId_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["ClientId"] = ddlClientId.SelectedValue;
        lblErrorMsg.Text = "";
    }
    /// <summary>
    /// Changing the user type decides how the parent is picked and which extra fields show.
    /// VisibleControl(true) first restores the free-text parent, and the branches below switch to
    /// the parent list where needed.
    /// </summary>
    protected void ddlUserType_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            VisibleControl(true);
            // Type 6 offers active users of types 0, 1 and 6 as parents; the listed type 2 is
            // excluded by the second condition.
            if (ddlUserType.SelectedValue.Trim() == "6")
            {
                ddlOtherType.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where type in(0,1,2,6) and type != 2 and IsActive = 1");
                ddlOtherType.DataTextField = "Name";
                ddlOtherType.DataValueField = "id";
                ddlOtherType.DataBind();
                ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));
                Session["UserTypeId"] = Convert.ToInt32(6);
                VisibleControl(false);
            }
            else if (ddlUserType.SelectedValue.Trim() == "7" || ddlUserType.SelectedValue.Trim() == "8" || ddlUserType.SelectedValue.Trim() == "10" || ddlUserType.SelectedValue.Trim() == "11" || ddlUserType.SelectedValue.Trim() == "12"||  ddlUserType.SelectedValue.Trim() == "13")
            {
                // Types 7, 8 and 10 to 13 offer active users of types 0, 1 and the chosen type;
                // the type is parsed to an integer before it is put into the filter.
                int MarketingsIds = Convert.ToInt32(ddlUserType.SelectedValue.Trim());
                ddlOtherType.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where type in(0,1,2," + MarketingsIds + ") and type != 2 and IsActive = 1");
                ddlOtherType.DataTextField = "Name";
                ddlOtherType.DataValueField = "id";
                ddlOtherType.DataBind();
                ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));
                Session["UserTypeId"] = Convert.ToInt32(MarketingsIds);
                VisibleControl(false);
            }
            else if (ddlUserType.SelectedValue.Trim() == "9")
            {
                // Type 9 shows the distributor sales-representative fields and clears their text.
                lblDBSR.Visible = true;
                txtDBSR.Visible = true;
                txtDBSR.Text = string.Empty;
            }
            else
            {
                // Any other type hides those fields, clears the typed parent and stores the type
                // text in session.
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
    /// true shows the free-text parent and its tree button and hides the parent list; false does
    /// the reverse.
    /// </summary>
    private void VisibleControl(bool flag)
    {
        txtParent.Visible = flag;
        btnGetUserTree.Visible = flag;
        ddlOtherType.Visible = !flag;
    }

    /// <summary>
    /// Opens UserAlertDetails.aspx in a small pop-up for this user. In add mode the new user's id
    /// is first looked up by the name and login stored at save time.
    /// </summary>
    protected void btnAlertDetails_Click(object sender, EventArgs e)
    {

        string UserName = string.Empty;
        string Login = string.Empty;
        string odbcsql = string.Empty;
        string UserId = string.Empty;

        try
        {

            // Edit mode uses the query-string id directly.
            if (Request.QueryString["Id"] != "")
            {
                UserId = Request.QueryString["Id"];
            }
            else
            {

                UserName = (string)Session["NameOfUserMaster"];
                Login = (string)Session["LoginOfUserMaster"];
                // Name and login come from the session keys set in UpdateMaster; both are bound in
                // marker order.
                odbcsql = "select id from UserMaster where Name = ? and Login = ?";
                string Id = string.Empty;
                using (OdbcConnection alertConn = new OdbcConnection(ConfigurationSettings.AppSettings["connectionstring"]))
                {
                    OdbcCommand alertCmd = new OdbcCommand(odbcsql, alertConn);
                    AddParam(alertCmd, UserName);
                    AddParam(alertCmd, Login);
                    alertConn.Open();
                    object idValue = alertCmd.ExecuteScalar();
                    if (idValue != null && idValue != System.DBNull.Value)
                        Id = idValue.ToString();
                }
                // The found id is passed only through Session["IdOfUserMaster"]; in add mode the
                // URL below carries an empty Id.
                Session["IdOfUserMaster"] = Id;
            }
            // The id is URL-encoded before it goes into the query string; Page=User identifies the
            // calling page.
            string FileUrl = "UserAlertDetails.aspx?Id=" + HttpUtility.UrlEncode(UserId) + "&Page=User";
            // The script opens a blank 450×250 window, then navigates it to the alert page and
            // focuses it.
            string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=450,height=250,left=200,top=100\");mywin.location.href=\"" + FileUrl + "\";mywin.focus();</script>";
            Response.Write(strScript);

        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, btnAlertDetails_Click()", ex.ToString());
        }
    }
}
