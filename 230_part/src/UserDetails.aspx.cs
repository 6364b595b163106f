/*
 * Loads, adds, updates and deletes one user record and its linked rows over ODBC, driven by the id
 * query value: an empty string means add, and any other value, including a missing one, means
 * edit. Page_Load fills the form and records each loaded value as an OldValue row in dtMasterInfo,
 * which is kept in ViewState so the Add/Update and Delete postbacks can compare it with what was
 * posted. btnUpdate_Click validates and calls AddUpadteUser, which checks the login and the
 * parent; UpdateMaster then copies the posted control values into NewValue, builds one insert or
 * update per table row inside a transaction, and afterwards writes the audit, parent-list and
 * Puser rows. btnDelete_Click asks a database function whether the user may be removed, then
 * deletes it from several tables in one transaction. Audit text loaded on the first request
 * reaches the later postback through the session.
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
using System.Security.Cryptography;
using System.Xml;


public partial class UserDetails : System.Web.UI.Page
{
    /// <summary>
    /// Used only through WriteToLog: every catch block in the page passes its location text and the
    /// exception text here, so failures are logged rather than shown to the user.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Helper for everything not done with a local OdbcCommand: label captions, scalar lookups
    /// returned as strings, dropdown and DataSet fills, and ad hoc SQL execution, each given the
    /// configured connection string.
    /// </summary>
    GenClass umGen = new GenClass();
    UserClass umUser = new UserClass();
    /// <summary>
    /// Id of the loaded user, kept in ViewState so it survives postbacks; the getter turns an unset
    /// entry into an empty string. Page_Load sets it from the record, and the client, area and
    /// audit code read it.
    /// </summary>
    string uid
    {
        get { return ViewState["uid"] == null ? "" : (string)ViewState["uid"]; }
        set { ViewState["uid"] = value; }
    }
    /// <summary>
    /// Command field reused across the Page_Load lookups and by UpdateMaster for the distributor
    /// insert.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    /// <summary>
    /// Audit text of the record before the edit. It is built at the end of the edit-mode load and
    /// handed on through Session["valuesBeforeOperation"], because page fields start empty on each
    /// request.
    /// </summary>
    string valuesBeforeOperation = "";
    /// <summary>
    /// Audit text of the record after a save or delete, passed to AddToAuditLog.
    /// </summary>
    string valuesAfterOperation = "";
    bool loginStatus;
    string strLoginId;
    /// <summary>
    /// Writes free-text audit entries through AddToAuditLog, keyed by the session id and the acting
    /// user id from the session.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// User type of the logged-in user, read on the first request and passed to fillCombo; a value
    /// of "0" widens the type lists.
    /// </summary>
    string type;
    /// <summary>
    /// Value of the ApplyPasswordPolicy setting, read again on every request; AddUpadteUser takes
    /// its first branch when the value equals FALSE in any letter case.
    /// </summary>
    string strApplyPasswordPolicy = "";
    /// <summary>
    /// Change-tracking table with one row per tracked database column: its table, column, group,
    /// the id of the control showing it, the value loaded and the value posted. It is stored in
    /// ViewState after the first load and read back by the update and delete handlers.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Result text from AddNewUserInPasswordPolicy; a value containing "successfully" counts as
    /// success.
    /// </summary>
    string msg = "";
    /// <summary>
    /// Mail body returned by AddNewUserInPasswordPolicy. It is sent only in the password-policy
    /// branch, and only when it is not empty.
    /// </summary>
    string MailMessage = "";
    /// <summary>
    /// Id of a newly added user, read back from ViewState["uID"] after UpdateMaster has stored it
    /// there.
    /// </summary>
    string USERid = "";
    /// <summary>
    /// Active flag: loaded from the record in Page_Load and set from chkActive before saving, then
    /// written into the after-change audit text.
    /// </summary>
    bool IsActive;
    /// <summary>
    /// IsMultiClient setting as read. It is compared after lowering its case, so "True" and "TRUE"
    /// both enable the client list and the ClientId tracking row.
    /// </summary>
    string strIsMultiClient = "";
    /// <summary>
    /// Sends the temporary password mail in the branch where the password policy is off.
    /// </summary>
    CLImport.TestMailImport tmi = new CLImport.TestMailImport(); 

    /// <summary>
    /// Runs on every request. Each time, it recreates the tracking table's columns, reads the
    /// settings, refreshes the add-mode display names and applies role access. Only the first
    /// request fills the dropdowns and either loads the user named by the id query value or seeds
    /// empty tracking rows for a new one.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Two connections on the same string: con carries the main queries, and conQRY serves the
        // area-name lookup that runs while a reader is still open on con. An ADO.NET connection
        // cannot run a second command while its data reader is open.
        String strConnectionString = "";
        strConnectionString = ConfigurationSettings.AppSettings["connectionstring"];
        OdbcConnection con = new OdbcConnection(strConnectionString);
        OdbcConnection conQRY = new OdbcConnection(strConnectionString);
        // The distributor fields start hidden on every request; ddlUserType_SelectedIndexChanged
        // shows them only when type 9 is picked.
        lblDBSR.Visible = false;
        txtDBSR.Visible = false;

        try
        {
            // Columns are added on each request because the field holds a fresh table. Their order
            // matters: every row below is added as a positional array of TableName, ColumnName,
            // GroupId, ControlName, OldValue and NewValue.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            // con stays open for all first-load lookups and is closed by the inner finally or by
            // the outer finally.
            con.Open();
            // ExecuteScalar is called twice, once to test and once to read. With no settings row,
            // the field keeps its empty default and AddUpadteUser does not take its FALSE branch.
            cm = new OdbcCommand("select name from settings where id = 'ApplyPasswordPolicy'", con);
            if (cm.ExecuteScalar() != null)
            {
                strApplyPasswordPolicy = cm.ExecuteScalar().ToString();
            }

            // Login id from the session. It selects the user type, names the role-access XML file
            // and is stored as the creator of distributor records.
            strLoginId = (string)Session["LoginId"];

            // Area names are rendered read-only so they cannot be typed in; the server still sets
            // their Text below.
            txtAreaName.Attributes.Add("readonly", "readonly");
            txtReportingArea.Attributes.Add("readonly", "readonly");

            OdbcCommand cmdMultiClient = new OdbcCommand("select Name from settings where id='IsMultiClient'", con);
            // The setting row must exist: a null result makes ToLower throw, and the outer catch
            // then skips the rest of the load.
            strIsMultiClient = (string)cmdMultiClient.ExecuteScalar();
            if (strIsMultiClient.ToLower() == "false")
            {
                ddlClientId.Visible = false;
                lblClientId.Visible = false;
            }

            // When the id query value is an empty string (add mode), this runs on every request,
            // postbacks included. Any empty display box is refilled from its hidden id field, so
            // the chosen parent, area and reporting-area names stay visible.
            if (Request.QueryString["id"] == "")
            {
                if (txtParent.Text == "")
                {
                    // Looks up the parent user's name from the id held in txtUserID; when no row
                    // matches, the box stays empty.
                    cm = new OdbcCommand("select name from usermaster where id = ?", con);
                    cm.Parameters.AddWithValue("@id", txtUserID.Text);
                    if (cm.ExecuteScalar() != null)
                    {
                        txtParent.Text = cm.ExecuteScalar().ToString();
                    }
                }
                if (txtAreaName.Text == "")
                {
                    // Area names come from SUBGROUPMASTER rows of group AREA; a comma list of ids
                    // in txtAreaID matches no single row and leaves the box empty.
                    cm = new OdbcCommand("select name from subgroupmaster where id = ? and groupid = 'AREA'", con);
                    cm.Parameters.AddWithValue("@id", txtAreaID.Text);
                    if (cm.ExecuteScalar() != null)
                    {
                        txtAreaName.Text = cm.ExecuteScalar().ToString();
                    }

                }
                if (txtReportingArea.Text == "")
                {
                    cm = new OdbcCommand("select name from subgroupmaster where id = ? and groupid = 'AREA'", con);
                    cm.Parameters.AddWithValue("@id", txtRptAreaId.Text);
                    if (cm.ExecuteScalar() != null)
                    {
                        txtReportingArea.Text = cm.ExecuteScalar().ToString();
                    }
                }
            }
            // First request only. On postbacks the controls keep their state, and the handlers
            // take the tracking table back from ViewState.
            if (!this.Page.IsPostBack)
            {
                txtName.Focus();

                // These hold the name and login of a user just added. UpdateMaster sets them and
                // btnAlertDetails_Click reads them, so a fresh page starts without them.
                Session.Remove("NameOfUserMaster");
                Session.Remove("LoginOfUserMaster");
                // Shows the parent text box and the tree button and hides ddlOtherType; this is
                // the layout used for type 2 users.
                VisibleControl(true);

                // Captions come from getLabelName for the AREA and BRANCH keys; the reporting-area
                // caption reuses the area label.
                lblArea.Text = umGen.getLabelName("AREA");
                lblBranch.Text = umGen.getLabelName("BRANCH");
                lblReportingArea.Text = "Reporting " + umGen.getLabelName("AREA");

                // Type of the logged-in user. With no row, type stays null and fillCombo takes its
                // non-zero branch.
                cm = new OdbcCommand("select type from usermaster where id = ?", con);
                cm.Parameters.AddWithValue("@id", strLoginId ?? "");
                if (cm.ExecuteScalar() != null)
                {
                    type = cm.ExecuteScalar().ToString();
                }
                fillCombo(type);

                // Edit mode: any id value other than an empty string, including a missing one,
                // loads that user.
                if (Request.QueryString["id"] != "")
                {
                    try
                    {
                        // ErrorLocation and ErrorPosition are session breadcrumbs that name the
                        // last step reached.
                        Session["ErrorLocation"] = "UserDetails ASPX.CS, Page_Load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection";
                        cm.Connection = con;

                        // Inactive users come back with "(CLOSED)" appended to the name. The same
                        // text is recorded as OldValue, so saving without touching the name
                        // compares equal and the name is not written back; editing the box writes
                        // whatever it then holds.
                        cm.CommandText = "SELECT DISTINCT Id,CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + '(CLOSED)' end as NAME, USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, UserMaster.Address, USERMASTER.Fax, USERMASTER.Password,USERMASTER.Type, BranchId, AreaId, IsActive, ERPCode FROM USERMASTER Where Id = ? ";
                        cm.Parameters.AddWithValue("@Id", Request.QueryString["id"] ?? "");
                        OdbcDataReader dr;

                        dr = cm.ExecuteReader();

                        Session["ErrorPosition"] = "After ExecuteReader";
                        // At most one row is read. Each non-null column is copied to its control
                        // and recorded in the tracking table as OldValue with the control's id,
                        // which UpdateMaster later passes to FindControl to collect the posted
                        // value.
                        if (dr.Read())
                        {
                            if (dr["Name"] != System.DBNull.Value)
                            {
                                this.txtName.Text = dr["Name"].ToString();
                                dtMasterInfo.Rows.Add(new object[] {"USERMASTER","Name", "", "txtName", dr["Name"].ToString(),""});
                            }

                            if (dr["Address"] != System.DBNull.Value)
                            {
                                this.txtAddress.Text = dr["Address"].ToString();
                                dtMasterInfo.Rows.Add(new object[] {"USERMASTER","Address","","txtAddress",dr["Address"].ToString(),""});
                            }

                            if (dr["Pin"] != System.DBNull.Value)
                            {
                                this.txtPin.Text = dr["Pin"].ToString();
                                dtMasterInfo.Rows.Add(new object[] {"USERMASTER","Pin","","txtPin",dr["Pin"].ToString(),""});
                            }

                            if (dr["TelePhone"] != System.DBNull.Value)
                            {
                                this.txtPhone.Text = dr["TelePhone"].ToString();
                                dtMasterInfo.Rows.Add(new object[] {"USERMASTER","TelePhone","","txtPhone",dr["TelePhone"].ToString(),""});
                            }

                            if (dr["Fax"] != System.DBNull.Value)
                            {
                                this.txtFax.Text = dr["Fax"].ToString();
                                dtMasterInfo.Rows.Add(new object[] {"USERMASTER","Fax","","txtFax",dr["Fax"].ToString(),""});
                            }

                            if (dr["Login"] != System.DBNull.Value)
                            {
                                this.txtLogin.Text = dr["Login"].ToString();
                                dtMasterInfo.Rows.Add(new object[] {"USERMASTER","Login","","txtLogin",dr["Login"].ToString(),""});
                            }

                            if (dr["EmailId"] != System.DBNull.Value)
                            {
                                this.txtEmail.Text = dr["EmailId"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", dr["EmailId"].ToString(), "" });
                            }

                            // The ID row has no control; UpdateMaster takes the key from the query
                            // value or from the new id instead.
                            if (dr["ID"] != System.DBNull.Value)
                            {
                                uid = dr["ID"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ID", "", "", dr["ID"].ToString(), "" });
                            }


                            // The stored type must be one of the items fillCombo bound. An unknown
                            // value makes the setter throw, and the outer catch ends the load.
                            if (dr["Type"] != System.DBNull.Value)
                            {
                                this.ddlUserType.SelectedValue = dr["Type"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Type", "", "ddlUserType", dr["Type"].ToString(), "" });
                            }

                            // Same rule as for the type list: the branch id must exist in
                            // ddlBranch.
                            if (dr["BranchId"] != System.DBNull.Value)
                            {
                                this.ddlBranch.SelectedValue = dr["Branchid"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Branchid", "", "ddlBranch", dr["Branchid"].ToString(), "" });
                            }

                            // The area id is kept in Session["AreaViewId"] for the audit text, and
                            // its name is fetched over conQRY because dr still holds con. The
                            // value "INDIA" is matched on the NAME column instead of ID.
                            if (dr["AreaId"] != System.DBNull.Value)
                            {
                                Session["AreaViewId"] = dr["AreaId"].ToString();
                                this.txtAreaID.Text = (string)Session["AreaViewId"];

                                conQRY.Open();

                                if ((string)Session["AreaViewId"] == "INDIA")
                                {
                                    cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE NAME=?", conQRY);
                                }
                                else
                                {
                                    cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", conQRY);
                                }
                                cm.Parameters.AddWithValue("@id", (string)Session["AreaViewId"] ?? "");

                                // Null and DBNull both leave the area name box unchanged.
                                object objName = cm.ExecuteScalar();
                                if (objName != null && objName != System.DBNull.Value)
                                {
                                    this.txtAreaName.Text = objName.ToString();
                                }
                                // This OldValue is the single id from USERMASTER. txtAreaID is
                                // later replaced by the full mapping list, so with two or more
                                // mapped areas the posted value differs, and UpdateMaster rewrites
                                // AreaId with the first id of the list.
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "AreaId", "", "txtAreaID", dr["AreaId"].ToString(), "" });
                            }

                            // The cast needs IsActive to be a non-null bit. The value is recorded
                            // as "True" or "False", while UpdateMaster posts "1" or "0" for the
                            // checkbox, so this row always differs and IsActive is written on
                            // every save.
                            this.IsActive = (bool)dr["IsActive"];
                            if (IsActive)
                            {
                                this.chkActive.Checked = true;
                            }
                            else
                            {
                                this.chkActive.Checked = false;
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", chkActive.Checked.ToString(), "" });

                            // ERPCode is tracked like the other text fields; a null code leaves
                            // the box and the tracking row out.
                            if (dr["ERPCode"] != System.DBNull.Value)
                            {
                                this.txtERPCode.Text = dr["ERPCode"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", dr["ERPCode"].ToString(), "" });
                            }
                            // The name is tracked a second time, under
                            // CUSTOMERDIVISIONSALESMAN.Salesman with the same control. A changed
                            // name is therefore also written to that table's Salesman column by
                            // UserId.
                            if (dr["Name"] != System.DBNull.Value)
                            {
                                this.txtName.Text = dr["Name"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "CUSTOMERDIVISIONSALESMAN", "Salesman", "", "txtName", dr["Name"].ToString(), "" });
                            }
                        }
                        // The reader must be closed before con runs the client and area queries
                        // below.
                        dr.Close();

                        // Only the first mapping row's client is used. With no mapping, the client
                        // stays empty and Session["ClientId"] is set to an empty string.
                        string strQry = "select ClientMaster.ClientId from UserAreaMapping,ClientMaster where ClientMaster.ClientId=UserAreaMapping.ClientId and UserAreaMapping.UserId=?";
                        string strClientId = "";
                        cm = new OdbcCommand(strQry, con);
                        cm.Parameters.AddWithValue("@userid", uid ?? "");
                        if (cm.ExecuteScalar() != null)
                        {
                            strClientId = cm.ExecuteScalar().ToString();
                        }
                        if (!String.IsNullOrEmpty(strClientId))
                        {
                            // Set before BindClientId fills the list; the list control holds the
                            // value and applies it when the data is bound.
                            ddlClientId.SelectedValue = strClientId;
                        }
                        Session["ClientId"] = strClientId;


                        // Collects all area ids mapped to the user, joined with commas for the
                        // hidden id box, with their names joined the same way for display.
                        DataSet dsAreas = new DataSet();
                        OdbcDataAdapter adpUserArea = new OdbcDataAdapter("select distinct UserAreaId As AreaId from Userareamapping where userid=?", con);
                        adpUserArea.SelectCommand.Parameters.AddWithValue("@userid", uid ?? "");
                        // A timeout of 0 lets the fill wait without limit.
                        adpUserArea.SelectCommand.CommandTimeout = 0;
                        adpUserArea.Fill(dsAreas);
                        DataTable dt = new DataTable();
                        dt = dsAreas.Tables[0];

                        String strAreas = String.Empty;
                        String strAreasList = String.Empty;

                        // Each id needs a SUBGROUPMASTER row: a missing name gives a null scalar,
                        // and ToString throws, which ends the load through the outer catch.
                        foreach (DataRow rowArea in dt.Rows)
                        {
                            cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                            cm.Parameters.AddWithValue("@id", rowArea["AreaId"].ToString());
                            object objArea = cm.ExecuteScalar();
                            // Each value is prefixed with a comma, and the leading comma is
                            // trimmed afterwards; ids A1 and A2 named North and South give "A1,A2"
                            // and "North,South".
                            strAreas = strAreas + "," + objArea.ToString();
                            strAreasList = strAreasList + "," + rowArea["AreaId"].ToString();
                        }

                        strAreas = strAreas.TrimStart(',');
                        strAreasList = strAreasList.TrimStart(',');

                        // Replaces the single id set from USERMASTER above with the full mapping
                        // list, which is what the UserAreaId tracking row records.
                        txtAreaID.Text = strAreasList.ToString();
                        txtAreaName.Text = strAreas.ToString();

                        // Only the first reporting-area row is used. With no row, the id is null
                        // and the tracking row below records no value.
                        OdbcCommand cmdRptArea = new OdbcCommand("select AreaId from UserReportingArea where userid=?", con);
                        cmdRptArea.Parameters.AddWithValue("@userid", uid ?? "");
                        String strRptAreaId = (String)cmdRptArea.ExecuteScalar();

                        cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                        cm.Parameters.AddWithValue("@id", strRptAreaId ?? "");
                        Object objRptArea = cm.ExecuteScalar();
                        // The hidden id is filled only when the name is found, so an id without a
                        // SUBGROUPMASTER row is shown as empty and posts back empty.
                        if (objRptArea != null && objRptArea != System.DBNull.Value)
                        {
                            this.txtReportingArea.Text = objRptArea.ToString();
                            this.txtRptAreaId.Text = strRptAreaId;
                        }
                        cm.Dispose();

                        dtMasterInfo.Rows.Add(new object[] { "USERREPORTINGAREA", "AreaId", "", "txtRptAreaId", strRptAreaId, "" });

                        Session["ErrorPosition"] = "Before New OdbcConnection";
                        Session["ErrorPosition"] = "After New OdbcConnection";
                        // New command for the parent lookup on con, which is free again because
                        // the first reader was closed.
                        cm = new OdbcCommand();
                        cm.Connection = con;

                        cm.CommandText = "select parentid from organizationtree where userid=?";
                        cm.Parameters.AddWithValue("@userid", Request.QueryString["id"] ?? "");
                        dr = cm.ExecuteReader();

                        // The parent id from ORGANIZATIONTREE goes into txtUserID. For types other
                        // than 2, the parent is chosen from ddlOtherType, so that list is shown
                        // and selected; for type 2, only the parent's name is shown in txtParent.
                        if (dr.Read())
                        {
                            Session["UserTreeId"] = dr["parentid"].ToString();
                            txtUserID.Text = (string)Session["UserTreeId"];
                            // The cast needs a numeric selected type. The placeholder item's value
                            // is its text, so a user whose type was not matched throws here.
                            if (Convert.ToInt32(ddlUserType.SelectedValue) != 2)
                            {
                                VisibleControl(false);
                                this.ddlOtherType.SelectedValue = dr["parentid"].ToString();
                            }
                            else
                            {
                                cm = new OdbcCommand("SELECT NAME FROM USERMASTER WHERE ID=?", con);
                                cm.Parameters.AddWithValue("@id", (string)Session["UserTreeId"] ?? "");
                                object objUser = cm.ExecuteScalar();
                                if (objUser != null && objUser != System.DBNull.Value)
                                {
                                    this.txtParent.Text = objUser.ToString();
                                }
                            }
                        }

                        // Records the parent id shown after the lookup, or an empty string when
                        // the user has no tree row; AddUpadteUser compares this OldValue with the
                        // posted parent.
                        dtMasterInfo.Rows.Add(new object[] { "ORGANIZATIONTREE", "parentid", "", "txtUserID", txtUserID.Text, "" });
                        // The client list is bound after the client id was chosen above, so the
                        // pending selection is applied here.
                        BindClientId();

                        // The ClientId row exists only in multi-client mode; without it,
                        // UpdateMaster inserts mapping rows with an empty ClientId.
                        if (strIsMultiClient.ToLower() == "true")
                        {
                            dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "ClientId", "", "ddlClientId", ddlClientId.SelectedValue, "" });
                        }

                        // UserId keeps the query value as OldValue. UserAreaId records the comma
                        // list, which UpdateMaster splits into one mapping row per area.
                        dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "UserId", "", "", Request.QueryString["id"], "" });
                        dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "UserAreaId", "", "txtAreaID", txtAreaID.Text, "" });

                        // Persisted in ViewState so the update and delete postbacks can compare
                        // loaded values with posted ones; without it, UpdateMaster only sets an
                        // error label.
                        this.ViewState["dtMasterInfo"] = dtMasterInfo;
                        // Text of the record as loaded, handed through the session to the first
                        // AddToAuditLog call of a later save or delete.
                        valuesBeforeOperation = "BEFORE CHANGES in UserDetails Record with Name=" + txtName.Text + ",Addres=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + this.ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text + ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"];
                        Session["valuesBeforeOperation"] = valuesBeforeOperation;
                    }
                    catch (OdbcException ex)
                    {
                        // Only ODBC errors are caught here. Other exceptions still close both
                        // connections in the finally, then reach the outer catch.
                        exp.WriteToLog("UserDetails ASPX.CS, Page_Load Event", ex.ToString());
                    }
                    finally
                    {
                        if (con.State == ConnectionState.Open)
                        {
                            con.Close();
                        }
                        if (conQRY.State == ConnectionState.Open)
                        {
                            conQRY.Close();
                        }
                    }

                    // The mode caption shows the loaded name, including any (CLOSED) suffix.
                    lblMode.Text = "Update : " + this.txtName.Text;
                }
                else
                {
                    // Add mode: the same tracked columns with an empty OldValue, so every field
                    // the user fills differs and is written. This list adds a Password row and
                    // leaves out the Salesman row used in edit mode.
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Login", "", "txtLogin", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Password", "", "", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ID", "", "", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Type", "", "ddlUserType", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Branchid", "", "ddlBranch", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "AreaId", "", "txtAreaID", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "USERREPORTINGAREA", "AreaId", "", "txtRptAreaId", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "ORGANIZATIONTREE", "parentid", "", "txtUserID", "", "" });

                    // As in edit mode, the ClientId row is tracked only when multi-client is on.
                    if (strIsMultiClient.ToLower() == "true")
                    {
                        this.dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "ClientId", "", "ddlClientId", "", "" });
                    }

                    this.dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "UserId", "", "", "", "" });
                    this.dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "UserAreaId", "", "txtAreaID", "", "" });

                    // Stored for the Add postback, which compares the posted values with these
                    // empty ones.
                    this.ViewState["dtMasterInfo"] = dtMasterInfo;
                    // A record not yet saved cannot be deleted, and the update button acts as Add.
                    this.btnDelete.Visible = false;
                    lblMode.Text = "Add: New User";
                    this.btnUpdate.Text = "Add";
                    BindClientId();
                }
            }

            // Role rights come from an XML file in treeimgs named after the login id. A missing
            // file throws, and the outer catch skips the rest, leaving the buttons as the markup
            // set them.
            XmlTextReader xmlReader;
            xmlReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            // With no resolver, the reader loads no external resources while parsing.
            xmlReader.XmlResolver = null;
            xmlReader.WhitespaceHandling = WhitespaceHandling.None;
            XmlDocument doc;
            doc = new XmlDocument();
            doc.Load(xmlReader);
            xmlReader.Close();

            XmlNode xn;
            xn = doc.DocumentElement;
            // Flattens every text value in the file into lbNodes, which the loop below scans.
            AddWithChildren(xn, 1);

            // The exact text "User - Edit" enables update and "User - Delete" enables delete;
            // other entries are ignored.
            foreach (ListItem s in lbNodes.Items)
            {
                switch (s.ToString())
                {
                    case "User - Edit":
                        this.btnUpdate.Enabled = true;
                        break;
                    case "User - Delete":
                        this.btnDelete.Enabled = true;
                        break;
                }
            }

            // An expiry in the past plus no-cache headers make the browser fetch the page again
            // instead of showing a stored copy.
            HttpContext.Current.Response.Buffer = true;
            HttpContext.Current.Response.ExpiresAbsolute = DateTime.Now.AddDays(-1.0);
            HttpContext.Current.Response.Expires = 0;
            HttpContext.Current.Response.CacheControl = "no-cache";
        }
        catch (Exception ex)
        {
            // Any failure in the load, including the settings, XML and cast errors above, is
            // logged, and the page renders with whatever was set so far.
            exp.WriteToLog("UserDetails.aspx.cs :Add Update Operation ", ex.ToString());
        }
        finally
        {
            // Closes con in case an exception skipped the inner finally.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Walks the XML tree depth first in document order and adds to lbNodes the Value of every node
    /// that has one, such as text and CDATA nodes. Elements have no Value and only supply children;
    /// attributes are not visited. For &lt;r&gt;&lt;a&gt;User - Edit&lt;/a&gt;&lt;/r&gt;, the list
    /// gains the single item User - Edit.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            string strValue;
            strValue = xnod.Value;
            lbNodes.Items.Add(strValue);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            // Apply this function recursively to any children 
            // of this node 
            if (xnod.HasChildNodes)
            {
                // test the current node has child nodes 
                for (XmlNode xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                {
                    // this is a recursive call, so any children of 
                    // the current node will also be passed to this 
                    // function. 
                    AddWithChildren(xn, intLevel + 1);

                }
            }
        }
    }

    #region Web Form Designer generated code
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

    /// <summary>
    /// Closes the window with a written script and drops the saved before-values, so they do not
    /// carry into another record's audit.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Entry point for Add and Update. An area is required for every type; type 2 also needs a
    /// parent name, and types 6 to 12 take their parent from ddlOtherType before saving.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        if (txtAreaName.Text.Length > 0)
        {
            if (ddlUserType.SelectedValue.Trim() == "2")
            {
                if (txtParent.Text.Length > 0)
                {
                    this.AddUpadteUser();
                }
                else
                {
                    // The message uses the parent label without its colon, e.g. "Parent:" gives "
                    // value of Parent should not be empty ".
                    lblErrorMsg.Text = " value of ";
                    lblErrorMsg.Text = lblErrorMsg.Text + lblParrent.Text.TrimEnd(':') + " should not be empty ";
                }
            }
            else if (ddlUserType.SelectedValue.Trim() == "6" || ddlUserType.SelectedValue.Trim() == "7" || ddlUserType.SelectedValue.Trim() == "8" || ddlUserType.SelectedValue.Trim() == "9" || ddlUserType.SelectedValue.Trim() == "10" || ddlUserType.SelectedValue.Trim() == "11" || ddlUserType.SelectedValue.Trim() == "12")
            {
                // Copies the chosen parent into txtParent and txtUserID; UpdateMaster reads
                // txtUserID through the ORGANIZATIONTREE parentid row.
                txtParent.Text = ddlOtherType.SelectedItem.ToString();
                Session["UserTreeId"] = ddlOtherType.SelectedValue.ToString();
                txtUserID.Text = (string)Session["UserTreeId"];
                this.AddUpadteUser();
            }
            else
            {
                this.AddUpadteUser();
            }
        }
        else
        {
            // Only the area is checked here, so the message names the area label, e.g. "Area:"
            // yields " value of Area should not be empty ".
            lblErrorMsg.Text = " value of ";
            if (this.txtAreaName.Text.Length < 1) { lblErrorMsg.Text = lblErrorMsg.Text + lblArea.Text.TrimEnd(':') + ","; }
            if (lblErrorMsg.Text.EndsWith(",")) { lblErrorMsg.Text = lblErrorMsg.Text.TrimEnd(','); }

            lblErrorMsg.Text = lblErrorMsg.Text + " should not be empty ";

        }

    }
    /// <summary>
    /// Checks that the login is unused and that a changed parent is free, writes the audit markers,
    /// calls UpdateMaster and, for a new user, registers it with the password policy and mails the
    /// temporary password. The ApplyPasswordPolicy setting chooses between two copies of this flow
    /// that differ in how the login is counted and how the mail is sent.
    /// </summary>
    public void AddUpadteUser()
    {
        // Opened only around the login count and closed again; UpdateMaster uses its own
        // connection.
        OdbcConnection objConnection = new OdbcConnection(ConfigurationSettings.AppSettings["connectionstring"]);

        bool blnStatus = true;
        string strMaxId = string.Empty;

        try
        {
            // Turns off the parent required-field check for every type except 2.
            if (ddlUserType.SelectedValue.Trim() != "2")
            {
                ReqParent.Enabled = false;
            }

            Int32 value = 0;
            String strId = "0";
            Boolean blnFlag = false;

            int SalesmanCount = 0;
            string strChkQry = string.Empty;
            // The field is new on each request, so the tracking table is taken from ViewState.
            if (this.ViewState["dtMasterInfo"] != null)
            {
                this.dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
            }

            // Guards a parent change. When the chosen parent differs from the one loaded, the new
            // parent's customerdivisionsalesman rows are counted, and any count blocks the save.
            // For loaded P1 and posted P2 with two rows for P2, SalesmanCount is 2 and the
            // "already assigned" message is shown.
            DataRow[] drParent = dtMasterInfo.Select("ColumnName = 'parentid'");
            if (drParent.Length >= 1)
            {
                strMaxId = drParent[0]["OldValue"].ToString();
                if (txtUserID.Text != "" && strMaxId != txtUserID.Text)
                {
                    strChkQry = "select count(*) from customerdivisionsalesman where userid ='" + SqlEscape(txtUserID.Text) + "'";
                    SalesmanCount = Convert.ToInt32(umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strChkQry));
                }
            }
            // Setting value as read again by Page_Load on this postback. FALSE selects the branch
            // that counts logins through ReturnScaler and mails through tmi.
            if (strApplyPasswordPolicy.ToUpper().Equals("FALSE"))
            {
                // A non-empty id means update; blnFlag drives the audit wording and the new-user
                // steps.
                if (Request.QueryString["Id"] != "")
                {
                    blnFlag = true;
                    strId = Request.QueryString["Id"];
                }
                try
                {
                    Session["ErrorLocation"] = "UserDetails ASPX.CS, btnUpdate_Click Event";
                    Session["ErrorPosition"] = "Before OdbcConnection";
                    objConnection.Open();
                    Session["ErrorPosition"] = "After OdbcConnection";
                    // Counts other users with this login, excluding the edited id. In add mode the
                    // id is empty, so every user with the login counts. An empty result leaves
                    // value at 0.
                    string abcd = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from usermaster where login='" + SqlEscape(this.txtLogin.Text) + "' and id !='" + SqlEscape(Request.QueryString["Id"]) + "'");
                    if (abcd != "")
                    {
                        value = Convert.ToInt32(abcd);
                    }

                    if (objConnection.State == ConnectionState.Open)
                    {
                        objConnection.Close();
                    }

                    Session["ErrorPosition"] = "After ExecuteScalar";

                }
                catch (OdbcException ex)
                {
                    // A failed count is logged and value stays 0, so the save still goes ahead.
                    exp.WriteToLog("UserDetails ASPX.CS, btnUpdate_Click Event", ex.ToString());
                }

                // Zero means the login is free.
                if (value == 0)
                {
                    if (SalesmanCount == 0)
                    {
                        // Copied only for the after-change audit text; UpdateMaster reads
                        // chkActive itself.
                        if (chkActive.Checked)
                        { IsActive = true; }
                        else
                        { IsActive = false; }

                        // Opening marker in the monthly audit table; each path below writes a
                        // matching closing marker.
                        if (!blnFlag)
                        {
                            WriteToSelsalixAuditLog("Logging in for User Add");
                        }
                        else
                        {
                            WriteToSelsalixAuditLog("Logging in for User Update");
                        }

                        // Logs the before-values saved by Page_Load; in add mode none were saved,
                        // so the session value is null.
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        // Does all inserts and updates; false means a step failed, either the
                        // transaction was rolled back or the distributor insert failed.
                        blnStatus = UpdateMaster();

                        valuesAfterOperation = "After Updated Record From UserDetails with Id=" + strId + ",Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + this.ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text + ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"] + ",IsActive=" + IsActive;

                        if (blnStatus)
                        {
                            // New users only: UpdateMaster left the new id in ViewState["uID"] and
                            // the plain temporary password in ViewState["AutoTempPassword"], and
                            // both are handed to the password policy and the mail.
                            if (!blnFlag)
                            {
                                try
                                {
                                    USERid = this.ViewState["uID"].ToString();

                                    PasswordPolicyCL.PasswordPolicyRepository objPasswordPolicy = new PasswordPolicyCL.PasswordPolicyRepository();
                                    objPasswordPolicy.AddNewUserInPasswordPolicy(USERid, false, txtLogin.Text, txtName.Text, (string)this.ViewState["AutoTempPassword"], out msg, out MailMessage);

                                    // The mail is sent only after the password-policy record is
                                    // created; otherwise the returned message is logged.
                                    if (msg.Contains("successfully"))
                                    {
                                        exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");
                                        if (tmi.sendMailAboutPassword(txtEmail.Text, (string)this.ViewState["AutoTempPassword"], txtName.Text, txtLogin.Text))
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
                                    // A failure here is logged, but the user rows already
                                    // committed by UpdateMaster stay.
                                    exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster but not in PaasswordPolicy tbl of PasswordPolicy ", ex.ToString());
                                }
                            }

                            // The after-values go to the audit log only when UpdateMaster reported
                            // success.
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            if (!blnFlag)
                            {
                                WriteToSelsalixAuditLog("Logging out for User Add");
                            }
                            else
                            {
                                WriteToSelsalixAuditLog("Logging out for User Update");
                            }

                            // Clicks btnSelectedRecord in the opener window so its list refreshes.
                            // The window closes only in edit mode, which leaves a new user's
                            // window open.
                            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                            if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
                            {
                                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                            }
                        }
                        else
                        {
                            // A failure is recorded as a fixed text entry instead of the
                            // after-values.
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of usermaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            if (!blnFlag)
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

                        // The label loses its last two characters, e.g. "Party :" becomes "Party";
                        // a label shorter than two characters makes Substring throw.
                        string strPartyLabel = umGen.getLabelName("PARTY");
                        strPartyLabel = strPartyLabel.Substring(0, strPartyLabel.Length - 2);
                        lblErrorMsg.Text = "Selected parent is already assigned to " + strPartyLabel + ".Please Select Another Parent." ;
                    }

                    // In add mode the label also asks for alert details, which
                    // btnAlertDetails_Click opens for the user just saved.
                    if (string.IsNullOrEmpty(Request.QueryString["ID"]))
                    {
                        lblErrorMsg.Text = lblErrorMsg.Text + ", Fill Alert Details ";
                    }
                }
                else
                {
                    // Duplicate login: nothing is saved and the browser shows an alert.
                    Response.Write("<script language='javascript'> {window.alert('Login Id Allready Exists');} </script>");
                }

            }
            else
            {
                // Password-policy branch: the same flow, with a parameterised login count and a
                // mail built from the policy's message.
                if (Request.QueryString["Id"] != "")
                {
                    blnFlag = true;
                    strId = Request.QueryString["Id"];
                }
                try
                {
                    Session["ErrorLocation"] = "UserDetails ASPX.CS, btnUpdate_Click Event";
                    Session["ErrorPosition"] = "Before OdbcConnection";
                    objConnection.Open();
                    Session["ErrorPosition"] = "After OdbcConnection";
                    OdbcCommand objCommand;
                    // Placeholders bind in order, login then id. A missing id binds as empty, so
                    // add mode counts every user with the login.
                    objCommand = new OdbcCommand("select count(*) from usermaster where login=? and id !=?", objConnection);
                    objCommand.Parameters.AddWithValue("@login", this.txtLogin.Text);
                    objCommand.Parameters.AddWithValue("@id", Request.QueryString["Id"] ?? "");
                    // count(*) always returns a row, so the scalar converts directly.
                    value = Convert.ToInt32(objCommand.ExecuteScalar().ToString());

                    if (objConnection.State == ConnectionState.Open)
                    {
                        objConnection.Close();
                    }

                    Session["ErrorPosition"] = "After ExecuteScalar";

                }
                catch (OdbcException ex)
                {
                    exp.WriteToLog("UserDetails ASPX.CS, btnUpdate_Click Event", ex.ToString());
                }

                if (value == 0)
                {
                    if (SalesmanCount == 0)
                    {
                        if (!blnFlag)
                        {
                            WriteToSelsalixAuditLog("Logging in for User Add");
                        }
                        else
                        {
                            WriteToSelsalixAuditLog("Logging in for User Update");
                        }

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        blnStatus = UpdateMaster();

                        valuesAfterOperation = "After Updated Record From UserDetails with Id=" + strId + ",Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + this.ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",UserId=" + uid + ",UserType=" + ddlUserType.SelectedItem.Text + ",Branch=" + ddlBranch.SelectedItem.Text + ",AreaId=" + (string)Session["AreaViewId"] + ",IsActive=" + IsActive;

                        if (blnStatus)
                        {
                            if (!blnFlag)
                            {
                                try
                                {
                                    // Same new-user handoff as in the other branch: the id and the
                                    // temporary password come from ViewState set by UpdateMaster.
                                    USERid = this.ViewState["uID"].ToString();

                                    PasswordPolicyCL.PasswordPolicyRepository objPasswordPolicy = new PasswordPolicyCL.PasswordPolicyRepository();

                                    objPasswordPolicy.AddNewUserInPasswordPolicy(USERid, false, txtLogin.Text, txtName.Text, (string)this.ViewState["AutoTempPassword"], out msg, out MailMessage);

                                    if (msg.Contains("successfully"))
                                    {
                                        exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");
                                        // The registration mail goes out only when the policy
                                        // returned a body and an email address was entered.
                                        if (!string.IsNullOrEmpty(MailMessage) && txtEmail.Text != "")
                                        {
                                            PasswordPolicyCL.SelsalixDetails objSelsalixDetails = new PasswordPolicyCL.SelsalixDetails();
                                            PasswordPolicyCL.MailDetails mailDetails = new PasswordPolicyCL.MailDetails();
                                            mailDetails.ToEmailID = txtEmail.Text;
                                            mailDetails.Subject = "Registration";
                                            mailDetails.MessageBody = MailMessage;
                                            objSelsalixDetails.SendMail(mailDetails);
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

                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            if (!blnFlag)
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
                            // A failure is logged as fixed text, as in the other branch.
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of usermaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            if (!blnFlag)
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
                        // Same label trim as in the other branch, e.g. "Party :" gives "Party".
                        string strPartyLabel = umGen.getLabelName("PARTY");
                        strPartyLabel = strPartyLabel.Substring(0, strPartyLabel.Length - 2);
                        lblErrorMsg.Text = "Selected parent is already assigned to " + strPartyLabel + ".Please Select Another Parent";
                    }
                    // This branch replaces the label text rather than appending to it.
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
            // Drops the before-values whatever the outcome, so a later save does not reuse them.
            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception ex)
        {
            // Any other failure, including the casts of ViewState values, is logged and no message
            // is shown.
            exp.WriteToLog("UserDetails.aspx.cs :Add Update Operation ", ex.ToString());
        }
        finally
        {
            if (objConnection.State == ConnectionState.Open)
            {
                objConnection.Close();
            }
        }
    }

    /// <summary>
    /// Deletes the user named by the id query value. A database function first decides whether
    /// deletion is allowed; if it is, UserMaster and seven user-linked tables are cleared in one
    /// transaction, the change is audited from the tracking table, and the opener list refreshes
    /// before the window closes.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "UserDetails ASPX.CS, btnDelete_Click Event";
        Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection objConnection = new OdbcConnection();
        OdbcCommand objCommand = new OdbcCommand();
        OdbcTransaction trans = null;

        string strQry;
        string strReturn = "";

        try
        {
            objConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            objConnection.Open();
            // DELETEUSERRECORD returns "1" when the user may not be deleted. Null or DBNull leave
            // strReturn empty, which allows the delete.
            OdbcCommand objcommand = new OdbcCommand("select dbo.DELETEUSERRECORD(?)", objConnection);
            objcommand.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? "");
            object resObject = objcommand.ExecuteScalar();
            if (resObject != null && resObject != System.DBNull.Value)
            {
                strReturn = resObject.ToString();
            }

            // The message uses the SALESMAN and PARTY labels with their colons removed.
            if (strReturn == "1")
            {
                lblErrorMsg.Text = umGen.getLabelName("SALESMAN").Replace(":", "") + " have entry in UserHierarchy or " + umGen.getLabelName("PARTY").Replace(":", "") + " assigned to him. ";
            }
            else
            {
                // The opening audit marker is written only when deletion goes ahead.
                WriteToSelsalixAuditLog("Logging in for User Delete");

                Session["ErrorPosition"] = "After OdbcConnection";
                // All deletes share this transaction, so they commit or roll back together.
                trans = objConnection.BeginTransaction();
                Session["ErrorPosition"] = "After BeginTransaction";
                objCommand.Connection = objConnection;
                objCommand.Transaction = trans;

                // AddToAuditLog gets a connection string rather than trans, so this entry and the
                // after-entry are not part of the transaction.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete";

                // A missing id becomes an empty string, which matches no UserMaster row.
                string strUserId = Request.QueryString["Id"] ?? "";
                strQry = "DELETE FROM UserMaster WHERE Id=?";
                valuesAfterOperation = "After Deleted Record From UserMaster With Id" + strUserId;
                objCommand.CommandText = strQry;
                objCommand.Parameters.AddWithValue("@Id", strUserId);
                objCommand.ExecuteNonQuery();

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // Fixed table list. Each delete goes by userid in the same transaction, because a
                // command on a connection with a pending local transaction must carry that
                // transaction.
                string[] userTables = { "UserReportingArea", "ORGANIZATIONTREE", "FAVOURITEREPORTUSERS", "CONTROLACCESSRIGHTS", "UserAreaMapping", "PUSER", "UserAlertDetails" };
                foreach (string strTable in userTables)
                {
                    OdbcCommand cmdDelete = new OdbcCommand("DELETE FROM " + strTable + " where userid=?", objConnection) { Transaction = trans };
                    cmdDelete.Parameters.AddWithValue("@userid", strUserId);
                    cmdDelete.ExecuteNonQuery();
                }

                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete";

                // The commit happens only after every table delete has succeeded; an ODBC error
                // before this point rolls all of them back in the catch.
                trans.Commit();

                // This is the tracking table as loaded by Page_Load. Its NewValue cells were never
                // filled, so every non-empty loaded value differs and appears in the delete audit.
                this.dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
                SelsalixAuditLogEntry(this.dtMasterInfo, Request.QueryString["Id"], "Delete");
                WriteToSelsalixAuditLog("Logging out for User Delete");

                // Writes the text and the script straight to the response, then the opener is
                // refreshed and the window closed.
                Response.Write("One Record Deleted !");
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors reach this block. trans is null when the failure came before
            // BeginTransaction, and then the rollback is skipped.
            exp.WriteToLog("UserDetails ASPX.CS, btnDelete_Click Event", ex.ToString());
            if (trans != null) { trans.Rollback(); }
            WriteToSelsalixAuditLog("Logging out for User Delete with Exception");
            Response.Write("Can't Delete Record !" + ex.Message.ToString());
            lblErrorMsg.Text = "Error while Delete.";
        }
        finally
        {
            if (objConnection.State == ConnectionState.Open)
            {
                objConnection.Close();
            }

            // Before-values are dropped after success or failure.
            Session.Remove("valuesBeforeOperation");
        }
    }
    private void txtPin_TextChanged(object sender, System.EventArgs e)
    {

    }
    #region fillcombo
    /// <summary>
    /// Binds the four dropdowns, each with a placeholder at index 0 whose value equals its text;
    /// UpdateMaster treats index 0 as no choice. A usertype of "0" keeps type id 0 in the
    /// other-type and type lists; any other value, null included, leaves it out.
    /// </summary>
    private void fillCombo(string usertype)
    {
        ddlBranch.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRANCH'");
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "id";
        ddlBranch.DataBind();
        // The placeholder is built from the branch label without its last two characters, e.g.
        // "Branch :" gives "Select Branch".
        ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

        // Candidate parents are users of types 1 and 2, sorted by name.
        String strSelectQuery = "Select Id,Name FROM USERMASTER WHERE Type in('1','2') ORDER BY Name ";
        DataSet dsSalespersonAndTeamLeader = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSelectQuery);
        ddlParent.DataSource = dsSalespersonAndTeamLeader;
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "Id";
        ddlParent.DataBind();
        ddlParent.Items.Insert(0, "Select Parent");

        // Other-type parents are active users whose type is in the same user group, excluding type
        // 2.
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
        // Same two-character label trim as the branch list, applied to the parent label.
        ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));
        // The type list follows the same "0" rule as the other-type list.
        if (usertype == "0")
        {
            this.ddlUserType.DataSource = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UserType", "Select Id,UserName as Name from UserType where UserGroup = 'Selsalix Users'");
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
    #endregion
    #region WriteToSelsalixAuditLog 
    /// <summary>
    /// Adds one row to the current month's audit table, naming the acting user, the id query value,
    /// the page file and the given description; the operation and the before and after values are
    /// left empty. Any failure is logged and does not reach the caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQry = string.Empty;

        try
        {
            // Builds the table suffix as the four-digit year followed by a two-digit month: month
            // 4 becomes "04" through LEFT('0'+'4',2), while months 10 to 12 are used as they are.
            string strSelectQuery = umGen.ReturnScaler(ConfigurationSettings.AppSettings["CONNECTIONSTRING"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strResult = umGen.ReturnScaler(ConfigurationSettings.AppSettings["CONNECTIONSTRING"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strSelectQuery + "'");

            // When the month's table does not exist yet, prCreateMonthWiseTables is run to create
            // it before the insert.
            if (strResult == "0")
            {
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["CONNECTIONSTRING"], strQry);
            }

            // Values are quoted through SqlEscape; the session id is added as it is.
            strQry = "insert into SelsalixAuditLog_" + strSelectQuery + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlEscape((string)Session["UserId"]) + "','" + SqlEscape(Request.QueryString["Id"]) + "',getdate(),'" + SqlEscape(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlEscape(ChangeDescription) + "','','','','" + SqlEscape((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";

            umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["CONNECTIONSTRING"], strQry);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }
    #endregion
    #region GeneratePassword
    /// <summary>
    /// Description  : Generate random password
    /// </summary>
    public static string GeneratePassword(int limit)
    {
        // Pool of 69 single characters, split on the spaces between them: 10 digits, 7 symbols and
        // 26 letters in each case.
        string valid = "1 2 3 4 5 6 7 8 9 0 ! @ # $ % & ?";

        valid += " a b c d e f g h i j k l m n o p q r s t u v w x y z";
        valid += " A B C D E F G H I J K L M N O P Q R S T U V W X Y Z";
        string[] Values;
        Values = valid.Split(' ');
        string res = "";
        string tres = "";
        // Uses the platform's cryptographic random generator with one reused four-byte buffer.
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            byte[] buffer = new byte[4];
            for (int i = 0; i < Convert.ToInt32(limit); i++)
            {
                rng.GetBytes(buffer);
                // Reads four random bytes as an unsigned number and reduces it modulo the pool
                // size; 140 gives 140 % 69 = 2, which picks "3".
                int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)Values.Length);
                tres = Values[index];
                res += tres;
            }
        }
        // Returns exactly limit characters; a limit of 0 or less gives an empty string.
        return res;
    }
    #endregion
    /// <summary>
    /// Writes the form to the database. It copies each tracked control's posted value into
    /// NewValue, then turns the changed values into one in-memory row per target row, shaped by the
    /// real columns of each table, and inserts or updates them in one transaction. After the commit
    /// it records the audit entry, refreshes parent lists and, for user types 1 and 2, writes the
    /// Puser row. Returns false when the transaction or the distributor insert failed.
    /// </summary>
    private bool UpdateMaster()
    {
        bool blnStatus = true;
        string strColumnName = string.Empty;
        string strAlteredSelectQuery = string.Empty;
        DataSet dsMasterDisplay = new DataSet();
        DataTable dtMasterDisplay = new DataTable();
        string titleValues = string.Empty;
        string columnValues = string.Empty;
        string valuesToBeAdded = string.Empty;
        string strIds = string.Empty;
        string strValues = string.Empty;
        string strQuery = string.Empty;
        string strLogValues = string.Empty;

        Int32 intMaxResult = 0;
        string strMaxId = string.Empty;
        string UserIds = string.Empty;

        bool blnParentIdFlag = false;
        DataSet dsQuery = new DataSet();
        string strParentIdList = string.Empty;
        string strGroupId = string.Empty;
        string strTemp = string.Empty;
        string strUserAreaMapping;
        bool blnUserAreaMapping = false;

        // Cleared on each save, and set below to the posted area ids only when USERMASTER AreaId
        // changed.
        Session["AreaListIds"] = null;

        OdbcCommand objCom = new OdbcCommand();
        OdbcTransaction objTrans = null;
        OdbcConnection objConnection = new OdbcConnection();
        objConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        try
        {
            // Without the table from ViewState nothing is written and only an error label is set;
            // the method still returns true.
            if (this.ViewState["dtMasterInfo"] != null)
            {
                this.dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];

                // Posted values are taken by control id: a text box gives its Text, a checkbox "1"
                // or "0", and a dropdown its value, or nothing for the placeholder at index 0,
                // which then compares as empty.
                for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                {
                    strColumnName = (string)dtMasterInfo.Rows[i]["ControlName"];
                    // Rows whose control is not found keep the empty NewValue they started with.
                    Control ctrl = this.FindControl(strColumnName);
                    if (ctrl != null)
                    {
                        if (ctrl is TextBox)
                        {
                            TextBox txt = (TextBox)ctrl;
                            dtMasterInfo.Rows[i]["NewValue"] = txt.Text;
                        }
                        else if (ctrl is CheckBox)
                        {
                            CheckBox chk = (CheckBox)ctrl;
                            if (chk.Checked)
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
                            if (ddl.SelectedIndex == 0)
                            {
                                dtMasterInfo.Rows[i]["NewValue"] = null;
                            }
                            else
                            {
                                dtMasterInfo.Rows[i]["NewValue"] = ddl.SelectedValue;
                            }
                        }
                    }
                }

                // The column names of Puser become the columns of dtLocation, whose single row
                // rowLocation gathers values for the Puser write at the end.
                strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'Puser'";
                DataSet dsLocation = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                DataTable dtLocation = new DataTable();
                dtLocation.TableName = "Puser";

                //### Create the temp table Puser
                for (int i = 0; i < dsLocation.Tables[0].Rows.Count; i++)
                {
                    dtLocation.Columns.Add(dsLocation.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                }

                DataRow rowLocation = dtLocation.NewRow();

                //### Get all the table information of which I have to update the sqldb
                DataTable dtTableNames;
                // Distinct table names in first-seen order, e.g. USERMASTER,
                // CUSTOMERDIVISIONSALESMAN, USERREPORTINGAREA, ORGANIZATIONTREE and
                // UserAreaMapping in edit mode.
                dtTableNames = dtMasterInfo.DefaultView.ToTable(true, new string[] { "TableName" });

                for (int i = 0; i < dtTableNames.Rows.Count; i++)
                {
                    // The name is upper-cased; Select still finds rows stored as UserAreaMapping
                    // because DataTable string comparison ignores case by default.
                    strTemp = dtTableNames.Rows[i][0].ToString().ToUpper(); ;
                    DataRow[] foundRows;
                    foundRows = dtMasterInfo.Select("TableName = '" + strTemp + "'");

                    // Each in-memory table gets the real column set of its database table, so the
                    // later loops walk every column, not just the tracked ones.
                    strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTemp + "'";
                    DataSet dsMaster = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    dtMasterDisplay = new DataTable();
                    dtMasterDisplay.TableName = strTemp;

                    for (int j = 0; j < dsMaster.Tables[0].Rows.Count; j++)
                    {
                        dtMasterDisplay.Columns.Add(dsMaster.Tables[0].Rows[j]["COLUMN_NAME"].ToString());
                    }

                    if (foundRows.Length >= 1)
                    {
                        // DETAILS tables get one row per changed field, carrying its GroupId. The
                        // new value also goes into Puser's <GroupId>Id column, with the
                        // SUBGROUPMASTER name and alias in <GroupId> and <GroupId>Alias where
                        // those columns exist; GroupId AREA targets AREAId, AREA and AREAAlias.
                        if (strTemp.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow row in foundRows)
                            {
                                strColumnName = (string)row["ColumnName"];
                                if (row["OldValue"].ToString().Trim() != row["NewValue"].ToString().Trim())
                                {
                                    DataRow objNewRow;
                                    objNewRow = dtMasterDisplay.NewRow();
                                    objNewRow[strColumnName] = row["NewValue"].ToString();
                                    objNewRow["GroupId"] = row["GroupId"].ToString();
                                    dtMasterDisplay.Rows.Add(objNewRow);

                                    strGroupId = (string)row["GroupId"];
                                    if (rowLocation.Table.Columns.Contains(strGroupId + "Id"))
                                    {
                                        rowLocation[strGroupId + "Id"] = row["NewValue"];
                                        if ((string)row["NewValue"] != "")
                                        {
                                            strQuery = "Select Name,Alias from subgroupmaster where id='" + SqlEscape((string)row["NewValue"]) + "'";
                                            dsQuery = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                            if (rowLocation.Table.Columns.Contains(strGroupId))
                                            {
                                                // Needs a SUBGROUPMASTER row for the id; with no
                                                // row, Rows[0] throws before any transaction is
                                                // open, and the method returns false.
                                                rowLocation[strGroupId] = (String)dsQuery.Tables[0].Rows[0]["Name"];
                                            }
                                            if (rowLocation.Table.Columns.Contains(strGroupId + "Alias"))
                                            {
                                                rowLocation[strGroupId + "Alias"] = (String)dsQuery.Tables[0].Rows[0]["Alias"];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (dtMasterDisplay.Columns.Contains("UserAreaId") && strTemp.ToUpper() == "USERAREAMAPPING")
                        {
                            string[] strValueAreaId = null;
                            string strClientId = string.Empty;

                            foreach (DataRow row in foundRows)
                            {
                                if (row["ColumnName"].ToString().ToLower() == "userareaid")
                                {
                                    strValueAreaId = row["NewValue"].ToString().Split(',');
                                }
                                if (row["ColumnName"].ToString().ToLower() == "clientid")
                                {
                                    strClientId = (string)row["NewValue"];
                                }
                            }


                            // Requires a UserAreaId tracking row; both the edit and the add branch
                            // of Page_Load add one.
                            for (int k = 0; k < strValueAreaId.Length; k++)
                            {
                                DataRow objNewRow;
                                objNewRow = dtMasterDisplay.NewRow();
                                if (Request.QueryString["id"] != "")
                                {
                                    objNewRow["USERID"] = Request.QueryString["id"];
                                }
                                objNewRow["USERAREAID"] = strValueAreaId[k];
                                objNewRow["ClientId"] = strClientId;
                                dtMasterDisplay.Rows.Add(objNewRow);
                            }
                        }
                        else
                        {
                            DataRow objNewRow;
                            objNewRow = dtMasterDisplay.NewRow();

                            foreach (DataRow row in foundRows)
                            {
                                strColumnName = (string)row["ColumnName"];

                                // Keys keep their loaded value here; the statement loop replaces
                                // them with the resolved key anyway.
                                if (strColumnName.ToUpper() == "ID" || strColumnName.ToUpper() == "USERID")
                                {
                                    objNewRow[strColumnName] = (String)row["OldValue"];
                                }
                                else if (strColumnName.ToUpper() == "AREAID" && strTemp.ToUpper() == "USERMASTER")
                                {
                                    // Only the first id of a comma list fits USERMASTER.AreaId.
                                    // "A1,A2" stores A1, keeps the full array in
                                    // Session["AreaListIds"] and puts the whole list into Puser's
                                    // AreaId, with A1's name and alias.
                                    if (row["OldValue"].ToString().Trim() != row["NewValue"].ToString().Trim())
                                    {
                                        string[] strAreaIds = row["NewValue"].ToString().Split(',');
                                        objNewRow[strColumnName] = strAreaIds[0];

                                        Session["AreaListIds"] = strAreaIds;

                                        if (rowLocation.Table.Columns.Contains("AreaId") && dtMasterDisplay.TableName.ToUpper() == "USERMASTER")
                                        {
                                            rowLocation["AreaId"] = (String)row["NewValue"];
                                            if (row["NewValue"].ToString() != "")
                                            {
                                                strQuery = "Select Name,Alias from subgroupmaster where id='" + SqlEscape(strAreaIds[0]) + "'";
                                                dsQuery = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                                if (rowLocation.Table.Columns.Contains("Area"))
                                                {
                                                    rowLocation["Area"] = (String)dsQuery.Tables[0].Rows[0]["Name"];
                                                }
                                                if (rowLocation.Table.Columns.Contains("AreaAlias"))
                                                {
                                                    rowLocation["AreaAlias"] = (String)dsQuery.Tables[0].Rows[0]["Alias"];
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (strColumnName.ToUpper() == "BRANCHID" && strTemp.ToUpper() == "USERMASTER")
                                {
                                    if (row["OldValue"].ToString().Trim() != row["NewValue"].ToString().Trim())
                                    {
                                        objNewRow[strColumnName] = (String)row["NewValue"];
                                        // Unlike the other Puser columns, this one is set without
                                        // a column check, so Puser must have a BranchId column.
                                        rowLocation["BranchId"] = (String)row["NewValue"];

                                        if (row["NewValue"].ToString() != "")
                                        {
                                            strQuery = "Select Name,Alias from subgroupmaster where id='" + SqlEscape((String)row["NewValue"]) + "'";
                                            dsQuery = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                            if (rowLocation.Table.Columns.Contains("Branch"))
                                            {
                                                rowLocation["Branch"] = (String)dsQuery.Tables[0].Rows[0]["Name"];
                                            }
                                            if (rowLocation.Table.Columns.Contains("BranchAlias"))
                                            {
                                                rowLocation["BranchAlias"] = (String)dsQuery.Tables[0].Rows[0]["Alias"];
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A cleared field becomes the marker BLANK. In an UPDATE it is
                                    // written as an empty string, while an INSERT stores the text
                                    // as it is; Puser also receives the marker text, except for
                                    // AREAID.
                                    if (row["OldValue"].ToString().Trim() != row["NewValue"].ToString().Trim())
                                    {
                                        if (!string.IsNullOrEmpty(row["NewValue"].ToString().Trim()))
                                        {
                                            objNewRow[strColumnName] = (String)row["NewValue"];

                                            if ((strColumnName.ToUpper() != "AREAID") & rowLocation.Table.Columns.Contains(strColumnName))
                                            {
                                                rowLocation[strColumnName] = (String)row["NewValue"];
                                            }
                                        }
                                        else
                                        {
                                            objNewRow[strColumnName] = "BLANK";
                                            if ((strColumnName.ToUpper() != "AREAID") & rowLocation.Table.Columns.Contains(strColumnName))
                                            {
                                                rowLocation[strColumnName] = "BLANK";
                                            }
                                        }
                                    }
                                }
                            }
                            // The row is added even when nothing changed; the statement loop then
                            // builds it from key, stamp and listed columns only.
                            dtMasterDisplay.Rows.Add(objNewRow);
                        }
                    }
                    dsMasterDisplay.Tables.Add(dtMasterDisplay);
                }
                dtLocation.Rows.Add(rowLocation);

                // Key for the writes: the query id in edit mode, otherwise the number GetIntID
                // derives from MAX(ID), left-padded to 15 digits, so 42 becomes 000000000000042.
                // Either way it is kept in ViewState["uID"] for AddUpadteUser.
                if (Request.QueryString["Id"] != "")
                {
                    strMaxId = Request.QueryString["Id"];
                    this.ViewState["uID"] = strMaxId;
                }

                else
                {
                    strQuery = "select MAX(ID) from USERMASTER";
                    intMaxResult = umGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                    strMaxId = intMaxResult.ToString().Trim().PadLeft(15, '0');
                    strApplyPasswordPolicy = strMaxId;
                    this.ViewState["uID"] = strMaxId;
                }


                // The transaction starts only after all the lookups above, so failures before this
                // point leave nothing to roll back.
                objConnection.Open();
                // One read-uncommitted transaction covers every insert, update and per-row
                // auditlog insert below.
                objTrans = objConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                objCom.Connection = objConnection;
                objCom.Transaction = objTrans;

                for (int i = 0; i < dsMasterDisplay.Tables.Count; i++)
                {
                    for (int j = 0; j < dsMasterDisplay.Tables[i].Rows.Count; j++)
                    {
                        strValues = string.Empty;
                        strAlteredSelectQuery = string.Empty;
                        strLogValues = string.Empty;
                        valuesToBeAdded = string.Empty;
                        strQuery = string.Empty;

                        // Walks all the real columns of the table for this row. Key, password,
                        // stamp and mapping columns are handled by name; other columns enter the
                        // statement only when they hold a value or are listed in the
                        // MasterColumnWithBlankValue setting.
                        for (int k = 0; k < dsMasterDisplay.Tables[i].Columns.Count; k++)
                        {
                            // ID and USERID always take the resolved key in the INSERT list and
                            // never appear in the SET clause, so updates do not change keys.
                            if (dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "ID" || dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "USERID")
                            {
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded = valuesToBeAdded + "'" + SqlEscape(strMaxId) + "',";
                                // The same column also feeds the Puser lists, at most once across
                                // all tables, checked by name against columnValues.
                                if (dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() != "ID" && rowLocation.Table.Columns.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName) && !columnValues.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName))
                                {
                                    columnValues = columnValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                    titleValues = titleValues + "'" + SqlEscape(strMaxId) + "',";
                                }
                            }
                            else if (dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "PASSWORD")
                            {
                                // A fresh five-character password is made for every row of a table
                                // with a Password column. Only its MD5 hex, 32 characters, goes
                                // into the INSERT, and the column stays out of SET, so updates
                                // keep the stored password while ViewState still receives a new
                                // plain value.
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                string password = GeneratePassword(5);

                                System.Security.Cryptography.MD5 md5Gen = new System.Security.Cryptography.MD5CryptoServiceProvider();
                                md5Gen.ComputeHash(System.Text.Encoding.ASCII.GetBytes(password));
                                byte[] result = md5Gen.Hash;
                                System.Text.StringBuilder strBuild = new System.Text.StringBuilder();
                                for (int x = 0; x < result.Length; x++)
                                {
                                    strBuild.Append(result[x].ToString("x2"));
                                }
                                string encrptPass = strBuild.ToString();
                                // The plain text stays in ViewState for the password-policy call
                                // and the mail in AddUpadteUser.
                                this.ViewState["AutoTempPassword"] = password;
                                valuesToBeAdded = valuesToBeAdded + "'" + encrptPass + "',";

                            }
                            else if (dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                            {
                                // LASTEDITDATE is stamped in inserts, updates and the Puser write.
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded += "getdate()," ;
                                strAlteredSelectQuery = strAlteredSelectQuery + dsMasterDisplay.Tables[i].Columns[k].ColumnName + " = getdate(),";
                                if (rowLocation.Table.Columns.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName) && !columnValues.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName))
                                {
                                    columnValues = columnValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                    titleValues +=  "getdate()," ;
                                    strIds = strIds + dsMasterDisplay.Tables[i].Columns[k].ColumnName + " = getdate()," ;
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "EDITEDBY")
                            {
                                // In edit mode EDITEDBY records "sessionId|userId" in the
                                // statement, but Puser gets the user id alone.
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded = valuesToBeAdded + "'" + Session.SessionID + "|" + (string)Session["UserId"]  + "'," ; 
                                strAlteredSelectQuery = strAlteredSelectQuery + dsMasterDisplay.Tables[i].Columns[k].ColumnName + " = '" + Session.SessionID + "|" + (string)Session["UserId"] + "'," ;
                                if (rowLocation.Table.Columns.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName) && !columnValues.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName))
                                {
                                    columnValues = columnValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                    titleValues = titleValues + (string)Session["UserId"] + ","; 
                                    strIds = strIds + dsMasterDisplay.Tables[i].Columns[k].ColumnName + " = '" + (string)Session["UserId"] + "'," ;
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                            {
                                // Creation stamps apply only in add mode and only to INSERT lists.
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded = valuesToBeAdded + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "'," ; 
                                if (rowLocation.Table.Columns.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName) && !columnValues.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName))
                                {
                                    columnValues = columnValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                    titleValues = titleValues + (string)Session["UserId"] + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDDATE")
                            {
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded +=  "getdate()," ;
                                if (rowLocation.Table.Columns.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName) && !columnValues.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName))
                                {
                                    columnValues = columnValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                    titleValues += "getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDBY")
                            {
                                // In edit mode DELETEDBY, DELETEDDATE and DELETEFLAG enter INSERT
                                // lists only, so they affect just the rows inserted during an
                                // edit.
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded = valuesToBeAdded + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                if (rowLocation.Table.Columns.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName) && !columnValues.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName))
                                {
                                    columnValues = columnValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                    titleValues = titleValues + (string)Session["UserId"] + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDDATE")
                            {
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded += "getdate()," ;
                                if (rowLocation.Table.Columns.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName) && !columnValues.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName))
                                {
                                    columnValues = columnValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                    titleValues += "getdate(),";
                                }
                            }
                            else if (dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "CLIENTID")
                            {
                                // CLIENTID and USERAREAID are always inserted, even when empty,
                                // and are never updated through SET.
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded = valuesToBeAdded + "'" + SqlEscape((string)dsMasterDisplay.Tables[i].Rows[j][k]) + "',";
                            }
                            else if (dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "USERAREAID")
                            {
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded = valuesToBeAdded + "'" + SqlEscape((string)dsMasterDisplay.Tables[i].Rows[j][k]) + "',";
                            }
                            else if (Request.QueryString["Id"] != "" && dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEFLAG")
                            {
                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded += "'1'," ;
                                if (rowLocation.Table.Columns.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName) && !columnValues.Contains(dsMasterDisplay.Tables[i].Columns[k].ColumnName))
                                {
                                    columnValues = columnValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                    titleValues += "'1'," ;
                                }
                            }
                            else if (dsMasterDisplay.Tables[i].Rows[j][k].ToString() != "")
                            {
                                // A non-empty ParentId on ORGANIZATIONTREE flags the parent-list
                                // refresh done after the commit.
                                if (dsMasterDisplay.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE" && dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "PARENTID")
                                {
                                    blnParentIdFlag = true;
                                }

                                strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                valuesToBeAdded = valuesToBeAdded + "'" + SqlEscape((string)dsMasterDisplay.Tables[i].Rows[j][k]) + "',";

                                //Value For Log Entry
                                strUserAreaMapping = (string)dsMasterDisplay.Tables[i].Rows[j][k];
                                // The BLANK marker becomes an empty string for the SET clause and
                                // is kept in the INSERT values and the audit text.
                                if (strUserAreaMapping == "BLANK")
                                {
                                    strUserAreaMapping = "";
                                }
                                strLogValues = strLogValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + " : " + dsMasterDisplay.Tables[i].Rows[j][k].ToString() + ",";
                                strAlteredSelectQuery = strAlteredSelectQuery + dsMasterDisplay.Tables[i].Columns[k].ColumnName + " = '" + SqlEscape(strUserAreaMapping) + "',";
                            }
                            else
                            {
                                // An empty cell is included only when its column is named in the
                                // MasterColumnWithBlankValue setting, which is read again for each
                                // such cell. The list is upper-cased and wrapped in commas so
                                // names match whole: "fax,pin" becomes ",FAX,PIN,", which contains
                                // ",PIN," but not ",PI,".
                                strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                string masterColumns = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                masterColumns = masterColumns.ToUpper();
                                if (!masterColumns.StartsWith(","))
                                {
                                    masterColumns = "," + masterColumns;
                                }
                                if (!masterColumns.EndsWith(","))
                                {
                                    masterColumns = masterColumns + ",";
                                }
                                // Listed blank columns go into the INSERT only, not into SET.
                                if (masterColumns.Contains("," + dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() + ","))
                                {
                                    if (dsMasterDisplay.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE" && dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "PARENTID")
                                    {
                                        blnParentIdFlag = true;
                                    }

                                    strValues = strValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + ",";
                                    valuesToBeAdded = valuesToBeAdded + "'" + dsMasterDisplay.Tables[i].Rows[j][k].ToString() + "',";
                                    strLogValues = strLogValues + dsMasterDisplay.Tables[i].Columns[k].ColumnName + " : " + dsMasterDisplay.Tables[i].Rows[j][k].ToString() + ",";
                                }
                            }

                            // In add mode the new user's name and login are kept in the session so
                            // btnAlertDetails_Click can look up the id.
                            if (string.IsNullOrEmpty(Request.QueryString["Id"]))
                            {
                                if (dsMasterDisplay.Tables[i].TableName.ToUpper() == "USERMASTER" && dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "NAME")
                                {
                                    Session["NameOfUserMaster"] = (String)dsMasterDisplay.Tables[i].Rows[j][k];
                                }
                                if (dsMasterDisplay.Tables[i].TableName.ToUpper() == "USERMASTER" && dsMasterDisplay.Tables[i].Columns[k].ColumnName.ToUpper() == "LOGIN")
                                {
                                    Session["LoginOfUserMaster"] = (String)dsMasterDisplay.Tables[i].Rows[j][k];
                                }
                            }
                        }

                        // Drops the trailing comma each list was built with.
                        if (strValues.Length > 0)
                        {
                            strValues = strValues.Substring(0, strValues.Length - 1);
                        }
                        if (valuesToBeAdded.Length > 0)
                        {
                            valuesToBeAdded = valuesToBeAdded.Substring(0, valuesToBeAdded.Length - 1);
                        }
                        if (strAlteredSelectQuery.Length > 0)
                        {
                            strAlteredSelectQuery = strAlteredSelectQuery.Substring(0, strAlteredSelectQuery.Length - 1);
                        }
                        if (strLogValues.Length > 0)
                        {
                            strLogValues = strLogValues.Substring(0, strLogValues.Length - 1);
                        }
                        strQuery = string.Empty;
                        // No reporting area, or no parent, means no statement for that table;
                        // existing rows are left as they are.
                        if (dsMasterDisplay.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" && dsMasterDisplay.Tables[i].Rows[0]["AreaId"].ToString() == "")
                        {
                            strValues = "";
                            strAlteredSelectQuery = "";
                        }
                        if (dsMasterDisplay.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE" && dsMasterDisplay.Tables[i].Rows[0]["ParentId"].ToString() == "")
                        {
                            strValues = "";
                            strAlteredSelectQuery = "";
                        }

                        // Edit mode. DETAILS, USERREPORTINGAREA and ORGANIZATIONTREE may have no
                        // row yet, so a count by userid, and by groupid for DETAILS, decides
                        // between INSERT and UPDATE inside the transaction.
                        if (Request.QueryString["Id"] != "")
                        {
                            if (dsMasterDisplay.Tables[i].TableName.ToUpper().Contains("DETAILS") || dsMasterDisplay.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" || dsMasterDisplay.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE")
                            {
                                UserIds = "";
                                if (dsMasterDisplay.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" || dsMasterDisplay.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE")
                                {
                                    strQuery = "select count(*) from " + dsMasterDisplay.Tables[i].TableName + " where userid ='" + SqlEscape(Request.QueryString["Id"]) + "'";
                                }
                                else
                                {
                                    strQuery = "select count(*) from " + dsMasterDisplay.Tables[i].TableName + " where userid ='" + SqlEscape(Request.QueryString["Id"]) + "' and groupid = '" + dsMasterDisplay.Tables[i].Rows[j]["GroupId"].ToString() + "'";
                                }
                                objCom.CommandText = strQuery;
                                objCom.CommandTimeout = 0;
                                object resultObject = objCom.ExecuteScalar();
                                if (resultObject != null && resultObject != System.DBNull.Value)
                                {
                                    UserIds = resultObject.ToString();
                                }

                                strQuery = string.Empty;
                                // With no row yet, the full column list is inserted; otherwise an
                                // update runs only when something changed.
                                if (UserIds == "0")
                                {
                                    if (strValues != "")
                                    {
                                        strQuery = "Insert into " + dsMasterDisplay.Tables[i].TableName + " (" + strValues + ") Values(" + valuesToBeAdded + ") ";
                                    }
                                }
                                else
                                {
                                    if (strAlteredSelectQuery != "")
                                    {
                                        if (dsMasterDisplay.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" || dsMasterDisplay.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE" || dsMasterDisplay.Tables[i].TableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                                        {
                                            strQuery = "Update " + dsMasterDisplay.Tables[i].TableName + " set " + strAlteredSelectQuery + " where UserId='" + SqlEscape(Request.QueryString["Id"]) + "'";
                                        }
                                        else
                                        {
                                            strQuery = "Update " + dsMasterDisplay.Tables[i].TableName + " set " + strAlteredSelectQuery + " where UserId='" + SqlEscape(Request.QueryString["Id"]) + "' and groupid = '" + dsMasterDisplay.Tables[i].Rows[j]["GroupId"].ToString() + "'";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // USERMASTER is updated by Id, and CUSTOMERDIVISIONSALESMAN by
                                // UserId.
                                if (strAlteredSelectQuery != "")
                                {
                                    if (dsMasterDisplay.Tables[i].TableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                                    {
                                        strQuery = "Update " + dsMasterDisplay.Tables[i].TableName + " set " + strAlteredSelectQuery + " where UserId='" + SqlEscape(Request.QueryString["Id"]) + "'";
                                    }
                                    else
                                    {
                                        strQuery = "Update " + dsMasterDisplay.Tables[i].TableName + " set " + strAlteredSelectQuery + " where Id='" + SqlEscape(Request.QueryString["Id"]) + "'";
                                    }
                                }
                                // Area mappings are replaced, not updated: the first mapping row
                                // deletes all of the user's mappings, and every row, the first
                                // included, inserts its own. For "A1,A2" that is one delete and
                                // two inserts, and the UPDATE text built above is discarded.
                                if (dsMasterDisplay.Tables[i].TableName.ToUpper() == "USERAREAMAPPING")
                                {
                                    if (!blnUserAreaMapping)
                                    {
                                        strQuery = "Delete UserAreaMapping where UserId='" + SqlEscape(Request.QueryString["Id"]) + "'";
                                        objCom.CommandText = strQuery;
                                        objCom.CommandTimeout = 0;
                                        objCom.ExecuteNonQuery();

                                        strQuery = "Insert into " + dsMasterDisplay.Tables[i].TableName + " (" + strValues + ") Values(" + valuesToBeAdded + ") ";
                                        blnUserAreaMapping = true;
                                    }
                                    else
                                    {
                                        strQuery = "Insert into " + dsMasterDisplay.Tables[i].TableName + " (" + strValues + ") Values(" + valuesToBeAdded + ") ";
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Add mode inserts every table row that has at least one column.
                            if (strValues != "")
                            {
                                strQuery = "Insert into " + dsMasterDisplay.Tables[i].TableName + " (" + strValues + ") Values(" + valuesToBeAdded + ") ";
                            }
                        }

                        // Each statement runs in the transaction. When it carried logged values,
                        // it is followed by an auditlog row describing the insert.
                        if (strQuery != "")
                        {
                            objCom.CommandText = strQuery;
                            objCom.CommandTimeout = 0;
                            objCom.ExecuteNonQuery();

                            if (strLogValues != "")
                            {
                                strLogValues = "Insert " + dsMasterDisplay.Tables[i].TableName + " through UserDetails page with values," + strLogValues;
                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + SqlEscape((string)Session["UserId"]) + "','" + SqlEscape(strLogValues) + "',convert(varchar,getdate(),120))";
                                objCom.CommandText = strQuery;
                                objCom.ExecuteNonQuery();
                            }
                        }

                        strQuery = string.Empty;

                    }
                }

                // Type 9 users also get a DistributorSalesRepresentativeMaster row, written on its
                // own connection outside the transaction. Its id is the highest existing id plus
                // one, so 41 gives 42, or 1 for an empty table, and the distributor id comes from
                // hdfid. A failure sets the result to false, but the commit below still runs.
                if (ddlUserType.SelectedValue.Trim() == "9")
                {
                    string qryMax = "";
                    string strdConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                    OdbcConnection conDBSR = new OdbcConnection(strdConnectionString);
                    try
                    {
                        string strDBSR = "SELECT TOP(1) ID FROM DistributorSalesRepresentativeMaster ORDER BY 1 DESC";
                        string strDBSRResult = umGen.ReturnScaler(strdConnectionString, strDBSR);
                        if (strDBSRResult == "")
                        {
                            strDBSRResult = "1";
                        }
                        else
                        {
                            int intValue = Convert.ToInt32(strDBSRResult) + 1;
                            strDBSRResult = intValue.ToString();
                        }
                        // The active flag is written as the text True, and the creation time in
                        // MM/dd/yyyy hh:mm:ss form.
                        qryMax = "Insert into DistributorSalesRepresentativeMaster(Id,DistributorId,UserId,IsActive,CreatedById,CreatedDateTime,EditedById,EditedDateTime) values('" + strDBSRResult + "','" + SqlEscape(hdfid.Value) + "','" + SqlEscape(Convert.ToString(this.ViewState["uID"])) + "','" + true + "','" + strLoginId + "','" + System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss") + "','','')";
                        if (conDBSR.State == ConnectionState.Open)
                        {
                            conDBSR.Close();
                        }
                        conDBSR.Open();
                        cm = new OdbcCommand(qryMax, conDBSR);
                        cm.ExecuteNonQuery();
                        conDBSR.Close();
                    }
                    catch (Exception e)
                    {
                        exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", e.Message + ' ' + e.StackTrace);
                        exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", qryMax);
                        blnStatus = false;
                        lblErrorMsg.Text = "Error while updating DBSR data,please contact admin.";
                    }
                }

                // Commits all the statements above; the audit and Puser writes that follow are
                // outside the transaction.
                objTrans.Commit();
                if (objConnection.State == ConnectionState.Open)
                {
                    objConnection.Close();
                }

                // An empty operation type lets SelsalixAuditLogEntry choose Update or Insert from
                // the id query value.
                SelsalixAuditLogEntry(this.dtMasterInfo, Request.QueryString["Id"], "");

                strQuery = string.Empty;
                // When a parent id was written, the ancestor codes from fnGetUserParent are joined
                // by FOR XML PATH into a list such as "C1,C2,", with the trailing comma kept here.
                // SUBSTRING from position 0 keeps at most 3999 characters, and the list is stored
                // with the trimmed name in customerdivisionsalesman.
                if (blnParentIdFlag)
                {
                    strParentIdList = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + SqlEscape(strMaxId) + "') FOR XML PATH('')),0,4000)");
                    strQuery = "Update customerdivisionsalesman set salesman='" + SqlEscape(txtName.Text.Trim()) + "',ParentIdList='" + strParentIdList + "' where userid='" + SqlEscape(strMaxId) + "'";
                    umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                }
                // Puser is written only for user types 1 and 2. Its column and value lists start
                // with what the statement loop added (key, stamps, editor) and gain every
                // non-empty rowLocation value, plus the empty ones named in
                // MasterColumnWithBlankValue.
                if (ddlUserType.SelectedValue == "1" || ddlUserType.SelectedValue == "2")
                {
                    string masterValues = "";
                    strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                    string masterColumns = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    masterColumns = masterColumns.ToUpper();
                    for (int i = 0; i < dtLocation.Columns.Count; i++)
                    {
                        masterValues = dtLocation.Rows[0][i].ToString();
                        if (masterValues != "")
                        {
                            columnValues = columnValues + dtLocation.Columns[i].ColumnName + ",";
                            titleValues = titleValues + "'" + SqlEscape(dtLocation.Rows[0][i].ToString()) + "',";
                            strIds = strIds + dtLocation.Columns[i].ColumnName + " = '" + SqlEscape(dtLocation.Rows[0][i].ToString()) + "',";
                        }
                        else
                        {
                            // Same whole-name match on the comma-wrapped setting as in the
                            // statement loop.
                            strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            masterColumns = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            masterColumns = masterColumns.ToUpper();
                            if (!masterColumns.StartsWith(","))
                            {
                                masterColumns = "," + masterColumns;
                            }
                            if (!masterColumns.EndsWith(","))
                            {
                                masterColumns = masterColumns + ",";
                            }
                            if (masterColumns.Contains("," + dtLocation.Columns[i].ColumnName.ToUpper() + ","))
                            {
                                columnValues = columnValues + dtLocation.Columns[i].ColumnName + ",";
                                titleValues = titleValues + "'" + dtLocation.Rows[0][i].ToString() + "',";
                            }
                        }
                    }

                    // Trailing commas are trimmed from all three Puser lists before the statement
                    // is built.
                    if (columnValues.Length > 0)
                    {
                        columnValues = columnValues.Substring(0, columnValues.Length - 1);
                    }
                    if (titleValues.Length > 0)
                    {
                        titleValues = titleValues.Substring(0, titleValues.Length - 1);
                    }
                    if (strIds.Length > 0)
                    {
                        strIds = strIds.Substring(0, strIds.Length - 1);
                    }

                    // Edit mode updates Puser by UserId and, when a parent was written, adds the
                    // parent list with its trailing comma trimmed.
                    if (Request.QueryString["Id"] != "")
                    {
                        if (strIds != "")
                        {
                            if (blnParentIdFlag)
                            {
                                strParentIdList = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + SqlEscape(Request.QueryString["Id"]) + "') FOR XML PATH('')),0,4000)");
                                strParentIdList = strParentIdList.TrimEnd(',');
                                strIds = strIds + ",ParentIdList='" + strParentIdList + "' ";
                            }
                            strQuery = "Update Puser set " + strIds + " where UserId='" + SqlEscape(Request.QueryString["Id"]) + "'";
                        }
                    }
                    else
                    {
                        // Add mode inserts a new Puser row; when a parent was written, it adds the
                        // parent list with its trailing comma kept.
                        if (columnValues != "")
                        {
                            if (blnParentIdFlag)
                            {
                                strParentIdList = umGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + SqlEscape(strMaxId) + "') FOR XML PATH('')),0,4000)");
                                columnValues = columnValues + ",ParentIdList";
                                titleValues = titleValues + ",'" + strParentIdList + "'";
                            }
                            strQuery = "Insert into Puser (" + columnValues + ") Values(" + titleValues + ") ";
                        }
                    }
                    // Runs outside the committed transaction; a failure only logs and sets the
                    // label, and the return value stays true.
                    if (strQuery != "")
                    {
                        bool blnPUserStatus = umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (!blnPUserStatus)
                        {
                            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master puser.");
                            lblErrorMsg.Text = "Error while updating posted data,please contact admin.";
                        }
                    }
                }
            }
            else
            {
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
        }
        catch (Exception e)
        {
            // Errors anywhere above land here: the last statement text is logged, the transaction
            // is rolled back if it was started, and false is returned.
            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", e.Message + ' ' + e.StackTrace);
            exp.WriteToLog("UserDetails ASPX.CS, UpdateMaster function", strQuery);
            blnStatus = false;
            if (objTrans != null)
            {
                objTrans.Rollback();
            }
            lblErrorMsg.Text = "Error while updating data,please contact admin.";
        }
        return blnStatus;
    }
    /// <summary>
    /// Loads the column names of Puser into a local table and returns true; the table is dropped on
    /// return.
    /// </summary>
    private bool CreteUpdatePostedMaster()
    {
        bool blnStatus = true;
        string strCommand = string.Empty;

        strCommand = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'Puser'";
        DataSet dsLocation = umGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strCommand);
        DataTable dtLocation = new DataTable();
        dtLocation.TableName = "Puser";
        //Create the temp table Puser
        for (int i = 0; i < dsLocation.Tables[0].Rows.Count; i++)
        {
            dtLocation.Columns.Add(dsLocation.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
        }
        return blnStatus;
    }

    #region WriteToSelsalixAuditLog 
    /// <summary>
    /// Same monthly audit insert as the one-argument overload, with the master id, the operation
    /// type and the before and after values supplied by the caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strQry = string.Empty;

        try
        {
            string strSelectQuery = umGen.ReturnScaler(ConfigurationSettings.AppSettings["CONNECTIONSTRING"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strResult = umGen.ReturnScaler(ConfigurationSettings.AppSettings["CONNECTIONSTRING"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strSelectQuery + "'");

            if (strResult == "0")
            {
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["CONNECTIONSTRING"], strQry);
            }

            // Every caller-supplied value goes through SqlEscape, so a quote in an audit value is
            // doubled.
            strQry = "insert into SelsalixAuditLog_" + strSelectQuery + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlEscape((string)Session["UserId"]) + "','" + SqlEscape(MasterId) + "',getdate(),'" + SqlEscape(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlEscape(ChangeDescription) + "','" + SqlEscape(OperationType) + "','" + SqlEscape(OldValue) + "','" + SqlEscape(NewValue) + "','" + SqlEscape((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";

            umGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["CONNECTIONSTRING"], strQry);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }
    
    /// <summary>
    /// Turns the tracking table into one audit row of grouped before and after texts. Rows are
    /// sorted by table name and grouped, and each group is written as TABLE_X_[key:value;...] with
    /// groups joined by &lt;&gt;. The key is GroupId when it is set, otherwise the column name, and
    /// only rows whose OldValue and NewValue differ contribute.
    /// </summary>
    private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string UserValues = string.Empty;
        string SystemValues = string.Empty;


        try
        {

            DataView defaultView = MasterData.DefaultView;
            defaultView.Sort = "TableName asc";
            DataTable masterTable = defaultView.ToTable();
            string strMemoryOldMasterTable = "";
            string strMemoryNewMasterTable = "";
            string strMemoryMasterTable = "";
            string AuditValues = "";
            UserValues = "";
            SystemValues = "";

            // The mode comes from the id query value, not from MasterId. Edit with an empty
            // operation means update, edit with an operation such as Delete lists old values, and
            // add mode lists new values.
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";

                    for (int i = 0; i < masterTable.Rows.Count; i++)
                    {
                        strMemoryMasterTable = masterTable.Rows[i]["TableName"].ToString().Trim();
                        // At each change of table the finished group is closed: a group with
                        // changes is written with the _U_ tag, and one without changes is left
                        // out.
                        if (!string.IsNullOrEmpty(strMemoryOldMasterTable) && strMemoryOldMasterTable.Trim().ToUpper() != strMemoryMasterTable.Trim().ToUpper())
                        {
                            if (UserValues.Length > 0)
                            {
                                UserValues = UserValues.Substring(0, UserValues.Length - 1);
                                AuditValues = AuditValues + strMemoryOldMasterTable + "_U_[" + UserValues + "]<>";
                                UserValues = "";
                            }
                            if (SystemValues.Length > 0)
                            {
                                SystemValues = SystemValues.Substring(0, SystemValues.Length - 1);
                                strMemoryNewMasterTable = strMemoryNewMasterTable + strMemoryOldMasterTable + "_U_[" + SystemValues + "]<>";
                                SystemValues = "";
                            }
                        }

                        // Update mode skips the ID column unless it carries a GroupId.
                        if (masterTable.Rows[i]["OldValue"].ToString().Trim() != masterTable.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (masterTable.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                UserValues = UserValues + masterTable.Rows[i]["GroupId"].ToString().Trim() + ":" + masterTable.Rows[i]["OldValue"].ToString().Trim() + ";";
                                SystemValues = SystemValues + masterTable.Rows[i]["GroupId"].ToString().Trim() + ":" + masterTable.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else if (masterTable.Rows[i]["ColumnName"].ToString().Trim().ToUpper() != "ID")
                            {
                                UserValues = UserValues + masterTable.Rows[i]["ColumnName"].ToString().Trim() + ":" + masterTable.Rows[i]["OldValue"].ToString().Trim() + ";";
                                SystemValues = SystemValues + masterTable.Rows[i]["ColumnName"].ToString().Trim() + ":" + masterTable.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        strMemoryOldMasterTable = strMemoryMasterTable;
                    }
                    // The last group is closed with the _I_ tag rather than _U_. If only
                    // ORGANIZATIONTREE parentid P1 to P2 and USERMASTER Fax 1 to 2 differ, the
                    // before-text is ORGANIZATIONTREE_U_[parentid:P1]<>USERMASTER_I_[Fax:1].
                    if (UserValues.Length > 0)
                    {
                        UserValues = UserValues.Substring(0, UserValues.Length - 1);
                        AuditValues = AuditValues + strMemoryOldMasterTable + "_I_[" + UserValues + "]";
                    }
                    else if (AuditValues.EndsWith("<>"))
                    {
                        // When the last group had no changes, the dangling <> is dropped.
                        AuditValues = AuditValues.Substring(0, AuditValues.Length - 2);
                    }
                    if (SystemValues.Length > 0)
                    {
                        SystemValues = SystemValues.Substring(0, SystemValues.Length - 1);
                        strMemoryNewMasterTable = strMemoryNewMasterTable + strMemoryOldMasterTable + "_I_[" + SystemValues + "]";
                    }
                    else if (strMemoryNewMasterTable.EndsWith("<>"))
                    {
                        strMemoryNewMasterTable = strMemoryNewMasterTable.Substring(0, strMemoryNewMasterTable.Length - 2);
                    }
                }
                else
                {
                    // Delete format: each group lists key:old value for every differing row under
                    // the _D_ tag. Every group is written, so a group without entries appears as
                    // empty brackets.
                    SystemValues = "";

                    for (int i = 0; i < masterTable.Rows.Count; i++)
                    {
                        strMemoryMasterTable = masterTable.Rows[i]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(strMemoryOldMasterTable) && strMemoryOldMasterTable.Trim().ToUpper() != strMemoryMasterTable.Trim().ToUpper())
                        {
                            if (UserValues.Length > 0)
                            {
                                UserValues = UserValues.Substring(0, UserValues.Length - 1);
                            }

                            AuditValues = AuditValues + strMemoryOldMasterTable + "_D_[" + UserValues + "]<>";
                            UserValues = "";
                        }

                        if (masterTable.Rows[i]["OldValue"].ToString().Trim() != masterTable.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (masterTable.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                UserValues = UserValues + masterTable.Rows[i]["GroupId"].ToString().Trim() + ":" + masterTable.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                UserValues = UserValues + masterTable.Rows[i]["ColumnName"].ToString().Trim() + ":" + masterTable.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }

                        }
                        strMemoryOldMasterTable = strMemoryMasterTable;
                    }
                    if (UserValues.Length > 0)
                    {
                        UserValues = UserValues.Substring(0, UserValues.Length - 1);
                    }
                    AuditValues = AuditValues + strMemoryOldMasterTable + "_D_[" + UserValues + "]";
                }
            }
            else
            {
                // Add format: new values under the _I_ tag, with every group written.
                strOperationType = "Insert";
                UserValues = "";

                for (int i = 0; i < masterTable.Rows.Count; i++)
                {
                    strMemoryMasterTable = masterTable.Rows[i]["TableName"].ToString().Trim();
                    if (!string.IsNullOrEmpty(strMemoryOldMasterTable) && strMemoryOldMasterTable.Trim().ToUpper() != strMemoryMasterTable.Trim().ToUpper())
                    {
                        if (SystemValues.Length > 0)
                        {
                            SystemValues = SystemValues.Substring(0, SystemValues.Length - 1);
                        }
                        strMemoryNewMasterTable = strMemoryNewMasterTable + strMemoryOldMasterTable + "_I_[" + SystemValues + "]<>";
                        SystemValues = "";
                    }

                    if (masterTable.Rows[i]["OldValue"].ToString().Trim() != masterTable.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (masterTable.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            SystemValues = SystemValues + masterTable.Rows[i]["GroupId"].ToString().Trim() + ":" + masterTable.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            SystemValues = SystemValues + masterTable.Rows[i]["ColumnName"].ToString().Trim() + ":" + masterTable.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                    strMemoryOldMasterTable = strMemoryMasterTable;
                }
                if (SystemValues.Length > 0)
                {
                    SystemValues = SystemValues.Substring(0, SystemValues.Length - 1);
                }
                strMemoryNewMasterTable = strMemoryNewMasterTable + strMemoryOldMasterTable + "_I_[" + SystemValues + "]";
            }
            // Writes only when some text was built; the description is left empty, and the group
            // texts go in as the before and after values.
            if ((!string.IsNullOrEmpty(AuditValues)) || (!string.IsNullOrEmpty(strMemoryNewMasterTable)))
            {
                WriteToSelsalixAuditLog("", MasterId, AuditValues, strMemoryNewMasterTable, strOperationType);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Flat variant of the audit entry: differing rows become key:value pairs joined by commas,
    /// with old values in one text and new values in the other. The operation parameter is cleared
    /// on entry, so in edit mode the update form is always used.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string UserValues = string.Empty;
        string SystemValues = string.Empty;

        try
        {
            UserValues = "";
            SystemValues = "";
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
                                UserValues = UserValues + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                                SystemValues = SystemValues + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                            }
                            else
                            {
                                UserValues = UserValues + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                                SystemValues = SystemValues + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                            }
                        }
                    }
                }
                else
                {
                    SystemValues = "";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                UserValues = UserValues + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                            }
                            else
                            {
                                UserValues = UserValues + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                            }

                        }
                    }
                }
            }
            else
            {
                strOperationType = "Insert";
                UserValues = "";
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            SystemValues = SystemValues + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                        }
                        else
                        {
                            SystemValues = SystemValues + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                        }
                    }
                }
            }

            if (UserValues.Length > 0)
            {
                UserValues = UserValues.Substring(0, UserValues.Length - 1);
            }
            if (SystemValues.Length > 0)
            {
                SystemValues = SystemValues.Substring(0, SystemValues.Length - 1);
            }
            // Trailing commas are removed before the single audit write.
            WriteToSelsalixAuditLog("", MasterId, UserValues, SystemValues, strOperationType);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }
    #endregion
    /// <summary>
    /// In multi-client mode a client must be chosen first; then the page registers a startup call
    /// to the browser function getAreaTree.
    /// </summary>
    protected void btnGetAreaTree_Click(object sender, EventArgs e)
    {
        if (ddlClientId.Visible)
        {
            if (ddlClientId.SelectedIndex <= 0)
            {
                lblErrorMsg.Text = "Please select Client";
                return;
            }
        }
        ClientScript.RegisterStartupScript(GetType(), "alert", "getAreaTree();", true);
    }

    /// <summary>
    /// Fills ddlClientId with every client, the alias as text and the id as value, plus a
    /// placeholder at index 0 whose value equals its text. The adapter opens and closes the
    /// connection itself.
    /// </summary>
    private void BindClientId()
    {
        OdbcConnection MyconnParty = new OdbcConnection();
        DataSet MyDataset = new DataSet();
        MyconnParty.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        OdbcDataAdapter da = new OdbcDataAdapter("select ClientId,ClientAlias from ClientMaster", MyconnParty);
        da.SelectCommand.CommandTimeout = 0;
        da.Fill(MyDataset);

        DataTable dtbl = new DataTable();
        dtbl = MyDataset.Tables[0];
        {
            ddlClientId.DataSource = dtbl;
            ddlClientId.DataTextField = "ClientAlias";
            ddlClientId.DataValueField = "ClientId";
            ddlClientId.DataBind();
            ddlClientId.Items.Insert(0, new ListItem("Select ClientId"));
        }
    }

    /// <summary>
    /// Remembers the chosen client in the session and clears any earlier message; picking the
    /// placeholder stores its text.
    /// </summary>
    protected void ddlClientId_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["ClientId"] = ddlClientId.SelectedValue;
        lblErrorMsg.Text = "";
    }
    /// <summary>
    /// Rebinds the parent choices when the user type changes. Types 6, 7, 8 and 10 to 13 choose
    /// their parent from ddlOtherType among active users of types 0, 1 and the selected type; type
    /// 9 shows the distributor fields; any other type returns to the text-box parent and clears it.
    /// </summary>
    protected void ddlUserType_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Resets to the text-box layout before the branches decide.
            VisibleControl(true);

            if (ddlUserType.SelectedValue.Trim() == "6")
            {
                // Type 2 is listed and then excluded, so type 6 offers active users of types 0, 1
                // and 6.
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
                // The selected value is parsed to an int before it enters the filter, so 11 yields
                // type in(0,1,2,11) and type != 2.
                int iTypeId = Convert.ToInt32(ddlUserType.SelectedValue.Trim());
                ddlOtherType.DataSource = umGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where type in(0,1,2," + iTypeId + ") and type != 2 and IsActive = 1");
                ddlOtherType.DataTextField = "Name";
                ddlOtherType.DataValueField = "id";
                ddlOtherType.DataBind();
                ddlOtherType.Items.Insert(0, "Select " + lblParrent.Text.Substring(0, lblParrent.Text.Length - 2));
                Session["UserTypeId"] = iTypeId;
                VisibleControl(false);
            }
            else if (ddlUserType.SelectedValue.Trim() == "9")
            {
                // Type 9 keeps the text-box layout and only reveals the distributor fields.
                lblDBSR.Visible = true;
                txtDBSR.Visible = true;
                txtDBSR.Text = string.Empty;
            }
            else
            {
                // Other types hide the distributor fields, clear the parent name and store the
                // selected text in Session["UserTypeId"], where the branches above store an int.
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
    /// true shows the parent text box and the tree button and hides ddlOtherType; false does the
    /// reverse.
    /// </summary>
    private void VisibleControl(bool flag)
    {
        txtParent.Visible = flag;
        btnGetUserTree.Visible = flag;
        ddlOtherType.Visible = !flag;
    }
    /// <summary>
    /// Opens UserAlertDetails.aspx in a new window for the current user. In edit mode the id comes
    /// from the query; after an add it is looked up by the name and login UpdateMaster left in the
    /// session, and it is also kept in Session["IdOfUserMaster"].
    /// </summary>
    protected void btnAlertDetails_Click(object sender, EventArgs e)
    {
        string strUserName = string.Empty;
        string strUserLogin = string.Empty;
        string strQuery = string.Empty;
        string strUserId = string.Empty;
        try
        {
            if (Request.QueryString["Id"] != "")
            {
                strUserId = Request.QueryString["Id"];
            }
            else
            {
                strUserName = (string)Session["NameOfUserMaster"];
                strUserLogin = (string)Session["LoginOfUserMaster"];

                // Name and login together identify the new user. Before any add both are null,
                // which SqlEscape passes on and string concatenation treats as empty.
                strQuery = "select id from UserMaster where Name = '" + SqlEscape(strUserName) + "' and Login = '" + SqlEscape(strUserLogin) + "'";
                string str = umGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strQuery);

                Session["IdOfUserMaster"] = str;
                strUserId = str;
            }

            // The id is URL-encoded; a new user with id 000000000000042 gives
            // UserAlertDetails.aspx?Id=000000000000042&Page=User.
            string myUrl = "UserAlertDetails.aspx?Id=" + HttpUtility.UrlEncode(strUserId) + "&Page=User";
            // The script opens a sized blank window, then sets its location to the alert page and
            // focuses it.
            String myJavaCode = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=450,height=250,left=200,top=100\");mywin.location.href=\"" + myUrl + "\";mywin.focus();</script>";
            Response.Write(myJavaCode);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, btnAlertDetails_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote for use inside a quoted SQL literal, so it's becomes it''s; null
    /// is returned unchanged.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }
}
