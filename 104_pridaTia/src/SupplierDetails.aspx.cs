/*
 * Code-behind for a popup page that shows, adds, updates and deletes a supplier whose data spans
 * USERMASTER, SUPPLIERMASTER, SUPPLIERDETAILS and PSupplier, a table holding copies of names and
 * ids. Page_Load first checks that the user may open the page. On the first request it then either
 * loads the supplier named by the id query value or prepares a blank form, recording each
 * control-to-column mapping with its starting value in dtMasterInfo, which is kept in ViewState.
 * On postback, btnUpdate_Click rejects duplicate aliases and ERP codes and calls UpdateMaster,
 * which copies control values into that table and runs parameterized inserts or updates per table
 * in one transaction, then refreshes PSupplier's copied lookup columns. btnDelete_Click removes
 * the supplier from four tables when no purchase refers to it, and both operations feed
 * AddToAuditLog text entries and monthly SelsalixAuditLog_ tables.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Xml;
using System.IO;
using System.Text;

namespace pridaTia
{
    public partial class SupplierDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Helper whose FillDropDown, AssignToDropDown, GetIntID, ReturnScaler and ExecuteSQLQuery
        /// calls back the dropdowns, the new-record ids and several one-value queries on this page;
        /// each call is given a connection string rather than an open connection.
        /// </summary>
        GenClass smGen = new GenClass();
        /// <summary>
        /// Set from SUPPLIERMASTER.UserId only in the first-load branch of Page_Load. A new page
        /// object is built for every request, so this and the other instance fields start over on
        /// each postback; values that must survive between requests are kept in ViewState or
        /// Session instead.
        /// </summary>
        string uid = "";
        /// <summary>
        /// Its AddToAuditLog method is called with the connection string, session id,
        /// Session["UserId"], a text entry and a timestamp formatted as MM/dd/yyyy HH:mm:ss by both
        /// button handlers.
        /// </summary>
        AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Text snapshot of the loaded record, built on the first load of an existing supplier and
        /// parked in Session["valuesBeforeOperation"] so the update and delete handlers of a later
        /// request can log it; the password appears only as ****.
        /// </summary>
        string valuesBeforeOperation = "";
        /// <summary>
        /// Built in the update and delete handlers to describe the record after the change, then
        /// passed to AddToAuditLog.
        /// </summary>
        string valuesAfterOperation = "";
        /// <summary>
        /// Every catch block on the page hands a location label and the exception text to its
        /// WriteToLog method.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Mapping table with one row per control-to-column pair: TableName and ColumnName name the
        /// database target, GroupId names the SUPPLIERDETAILS group such as BRANCH or AREA,
        /// ControlName names the form control, OldValue holds the value shown on the first load and
        /// NewValue the submitted value. Rows are added on the first load and stored in ViewState;
        /// UpdateMaster and the audit methods treat a row as changed when the trimmed OldValue and
        /// NewValue differ.
        /// </summary>
        DataTable dtMasterInfo = new DataTable();
        /// <summary>
        /// Picks which of two login pages the failure path of the access check in Page_Load
        /// redirects to; Convert.ToBoolean yields false when the setting is absent.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Filled from the connectionstring setting in Page_Load. AppSettings keys are matched
        /// without regard to case, so this is the same value other methods read as
        /// ConnectionString.
        /// </summary>
        private string strConn;
        /// <summary>
        /// Shared command that Page_Load and btnUpdate_Click each replace with a new OdbcCommand
        /// before use, so parameters never carry over from one query to the next.
        /// </summary>
        private OdbcCommand cm;
        /// <summary>
        /// Login id from Session["LoginId"]; it names the role XML file read at the end of
        /// Page_Load.
        /// </summary>
        private string strLoginId;
        /// <summary>
        /// Taken from USERMASTER.IsActive on the first load and from chkActive in btnUpdate_Click,
        /// where it is written into the after-change audit text.
        /// </summary>
        private bool IsActive;
        /// <summary>
        /// Connection and lookup command used only by the access check at the start of Page_Load.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;

        #region Properties

        /// <summary>
        /// Calls Redirect on the ucId control during its Init event; no other method on this page
        /// reads anything from that call.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        #endregion


        /// <summary>
        /// Set to true when the access check redirects to Menu.aspx. Redirect with false as its
        /// second argument does not end the page, and CompleteRequest only skips later pipeline
        /// events, so postback click handlers still run in that same request; btnUpdate_Click and
        /// btnDelete_Click test this flag first and return.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs on every request. It checks that the user may open this page, then on the first
        /// load fills the form from the database or prepares an empty form, on postbacks flagged by
        /// Session["Return"] refills the lookups, and finally enables command buttons named in the
        /// user's role XML file. An OdbcException in the form-filling part is logged and the page
        /// still renders.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            strConn = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];

            try
            {
                conUrl = new OdbcConnection(strConn);

                // FilePath is the virtual path of the page; removing every slash turns
                // "/SupplierDetails.aspx" into "SupplierDetails.aspx" and
                // "/app/SupplierDetails.aspx" into "appSupplierDetails.aspx", which is the form
                // CONTROLMASTER.Url has to hold for a match.
                string pagePath = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed) conUrl.Open();
                // Yields a row only when CONTROLACCESSRIGHTS grants the logged-in user the control
                // whose Url equals this page; when several controls share that Url, top 1 picks
                // one of them.
                String strQuery1 = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and" +
                                   " CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strQuery1, conUrl);
                // Session["LoginId"] is matched against CONTROLACCESSRIGHTS.UserId. ODBC binds ?
                // markers by position, so this parameter must stay first and the Url second.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pagePath.Replace("/", "");

                // Separate test of whether the page is registered in CONTROLMASTER at all,
                // independent of the user.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pagePath.Replace("/", "");

                // Access is refused only when the page is registered but the user holds no right
                // to it; a page with no CONTROLMASTER row passes this check for any user.
                // ExecuteScalar returns null when a query yields no rows.
                if (cm.ExecuteScalar() == null && (cmdUrl.ExecuteScalar() != null))
                {
                    // The false argument keeps Redirect from aborting the thread; CompleteRequest
                    // then skips the rest of the request pipeline, and the return leaves this
                    // method before any form data is loaded.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();

                exp.WriteToLog("CustomerDetails.aspx.cs :Page Load ", "");
                
            }
            catch (Exception ex)
            {
                // Any exception during the check, such as a connection that cannot open, sends the
                // browser to one of two login pages chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("CustomerDetails.aspx.cs :Page Load ", ex.ToString());
            }
            // Second connection, held open for the form queries below and closed in the finally
            // block whatever happens.
            OdbcConnection con = new OdbcConnection(strConn);
            try
            {
                strLoginId = (String)Session["LoginId"];
                con.Open();

                // The columns are added on every request because dtMasterInfo is a new table each
                // time; on postbacks UpdateMaster replaces it with the copy stored in ViewState.
                dtMasterInfo.Columns.Add("TableName");
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("GroupId");
                dtMasterInfo.Columns.Add("ControlName");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");

                // The area name is only ever set from the SUBGROUPMASTER lookup of txtAreaID, so
                // the box is made read-only in the browser.
                txtAreaName.Attributes.Add("readonly", "readonly");
                if (!Page.IsPostBack)
                {
                    txtName.Focus();
                    // These captions must be set before fillCombo runs, because fillCombo builds
                    // the branch placeholder text from lblBranch.
                    lblArea.Text = smGen.getLabelName("AREA");
                    lblBranch.Text = smGen.getLabelName("BRANCH");
                    fillCombo();
                    // Edit mode needs a non-empty id; add mode is chosen only when the query
                    // string carries id with an empty value, as in "?id=". A missing id reads as
                    // null, which is not equal to "" in C#, so it also takes this edit branch.
                    if (Request.QueryString["id"] != "")
                    {
                        cm = new OdbcCommand();
                        cm.Connection = con;
                        // The inner join to SUPPLIERDETAILS means a supplier with no detail row
                        // returns nothing and the form stays blank; DISTINCT drops the repeated
                        // rows the join produces when all selected columns match. A closed user's
                        // name comes back with "(CLOSED)" appended, for example "Stores(CLOSED)",
                        // which UpdateMaster strips before saving.
                        cm.CommandText = "SELECT DISTINCT CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + '(CLOSED)' end as NAME, USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, SUPPLIERMASTER.Alias, SUPPLIERMASTER.ContactPerson, "
                                     + " SUPPLIERMASTER.Transfer,  USERMASTER.Address, USERMASTER.Fax, USERMASTER.Password, SUPPLIERMASTER.UserId, USERMASTER.ERPCODE, USERMASTER.IsActive ,gstnumber " 
                                     + " FROM USERMASTER INNER JOIN SUPPLIERMASTER ON USERMASTER.Id = SUPPLIERMASTER.UserId "
                                     + " INNER JOIN SUPPLIERDETAILS ON SUPPLIERMASTER.Id = SUPPLIERDETAILS.SupplierId "
                                     + " WHERE SUPPLIERMASTER.Id = ?";
                        cm.Parameters.AddWithValue("@SupplierId", Request.QueryString["id"]);
                        // Only the first row is read.
                        OdbcDataReader dr = cm.ExecuteReader();
                        if (dr.Read() == true)
                        {
                            if (dr["Name"] != System.DBNull.Value)
                            {
                                txtName.Text = dr["Name"].ToString();
                            }
                            // The same txtName value maps to both USERMASTER.Name and
                            // PSupplier.Supplier, so one edit updates both tables. The PSupplier
                            // row carries "Name" as its GroupId, which makes SelsalixAuditLogEntry
                            // label this change "Name" rather than "Supplier".
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", dr["Name"].ToString(), "" });
                            dtMasterInfo.Rows.Add(new object[] { "PSupplier", "Supplier", "Name", "txtName", dr["Name"].ToString(), "" });

                            // Each field follows one pattern: the control is filled only when the
                            // column is not NULL, while a mapping row is added either way with the
                            // column's text as OldValue; DBNull gives "" through ToString, so a
                            // NULL and an empty column compare equal later.
                            if (dr["Address"] != System.DBNull.Value)
                            {
                                txtAddress.Text = dr["Address"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", dr["Address"].ToString(), "" });
                            
                            if (dr["Pin"] != System.DBNull.Value)
                            {
                                txtPin.Text = dr["Pin"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", dr["Pin"].ToString(), "" });

                            if (dr["TelePhone"] != System.DBNull.Value)
                            {
                                txtPhone.Text = dr["TelePhone"].ToString();
                            }
                              dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", dr["TelePhone"].ToString(), "" });

                            if (dr["Fax"] != System.DBNull.Value)
                            {
                                txtFax.Text = dr["Fax"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", dr["Fax"].ToString(), "" });

                            // An empty or NULL login is shown as a single space so the box is
                            // never empty. Changes are detected on trimmed values, so that space
                            // still equals an OldValue of "" and does not by itself count as a
                            // change.
                            if (dr["Login"] != System.DBNull.Value && dr["Login"].ToString() != "")
                            {
                                txtLogin.Text = dr["Login"].ToString();
                            }
                            else
                            {
                                txtLogin.Text = " ";
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Login", "", "txtLogin", dr["Login"].ToString(), "" });

                            // The stored password is never put into the form; the box is only
                            // switched to password mode. Its OldValue is "", so any password typed
                            // later counts as a change and is written, while an empty box leaves
                            // the stored password alone.
                            if (dr["Password"] != System.DBNull.Value)
                            {
                                txtPassword.TextMode = TextBoxMode.Password;
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Password", "", "txtPassword", "", "" });

                            if (dr["EmailId"] != System.DBNull.Value)
                            {
                                txtEmail.Text = dr["EmailId"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", dr["EmailId"].ToString(), "" });

                            if (dr["ContactPerson"] != System.DBNull.Value)
                            {
                                txtContactPerson.Text = dr["ContactPerson"].ToString();
                            }
                            // Contact person, alias and ERP code each feed two mappings: the
                            // SUPPLIERMASTER or USERMASTER column and the matching PSupplier
                            // column, so one edit reaches both tables.
                            dtMasterInfo.Rows.Add(new object[] { "SUPPLIERMASTER", "ContactPerson", "", "txtContactPerson", dr["ContactPerson"].ToString(), "" });
                            dtMasterInfo.Rows.Add(new object[] { "PSupplier", "ContactPerson", "", "txtContactPerson", dr["ContactPerson"].ToString(), "" });

                            if (dr["Alias"] != System.DBNull.Value)
                            {
                                txtAlias.Text = dr["Alias"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "SUPPLIERMASTER", "Alias", "", "txtAlias", dr["Alias"].ToString(), "" });
                            dtMasterInfo.Rows.Add(new object[] { "PSupplier", "SupplierAlias", "", "txtAlias", dr["Alias"].ToString(), "" });

                            if (dr["ERPCode"] != System.DBNull.Value)
                            {
                                txtERPCode.Text = dr["ERPCode"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", dr["ERPCode"].ToString(), "" });
                            dtMasterInfo.Rows.Add(new object[] { "PSupplier", "ERPCode", "", "txtERPCode", dr["ERPCode"].ToString(), "" });
                            
                            // uid is read but gets no mapping row; UpdateMaster supplies the user
                            // key itself.
                            if (dr["UserID"] != System.DBNull.Value)
                            {
                                uid = dr["UserID"].ToString();
                            }
                            if(dr["gstnumber"] != System.DBNull.Value )
                            {
                                txtGSTNumber.Text = dr["gstnumber"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "gstnumber", "", "txtGSTNumber", dr["gstnumber"].ToString(), "" });
                            
                            // A NULL Transfer column adds no mapping row at all. Any stored text
                            // other than "0" ticks the box and records "1" as the old value, the
                            // same text UpdateMaster writes for a ticked checkbox, so an untouched
                            // box is not seen as a change.
                            if (dr["Transfer"] != System.DBNull.Value)
                            {
                                string txtTransfer = dr["Transfer"].ToString();
                                if (txtTransfer != "0")
                                {
                                    chkTransfer.Checked = true;
                                    dtMasterInfo.Rows.Add(new object[] { "SUPPLIERMASTER", "Transfer", "", "chkTransfer", "1", "" });
                                }
                                else
                                {
                                    chkTransfer.Checked = false;
                                    dtMasterInfo.Rows.Add(new object[] { "SUPPLIERMASTER", "Transfer", "", "chkTransfer", "0", "" });
                                }
                            }

                            // The bit column is read as a bool and recorded as "1" or "0" for both
                            // USERMASTER and PSupplier, matching what UpdateMaster writes for the
                            // checkbox.
                            IsActive = (bool)dr["IsActive"];

                            if (IsActive == true)
                            {
                                chkActive.Checked = true;
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "1", "" });
                                dtMasterInfo.Rows.Add(new object[] { "PSupplier", "IsActive", "", "chkActive", "1", "" });
                            }
                            else
                            {
                                chkActive.Checked = false;
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "0", "" });
                                dtMasterInfo.Rows.Add(new object[] { "PSupplier", "IsActive", "", "chkActive", "0", "" });
                            }
                        }
                        dr.Close();
                        // The heading shows the name as loaded, including any "(CLOSED)" suffix.
                        lblMode.Text = "Update : " + txtName.Text;
                        // AssignToDropDown receives a table-and-filter fragment. Doubling each
                        // single quote keeps the id inside the SQL string literal, so an id of O'1
                        // becomes 'O''1', and ?? "" turns a missing id into an empty literal.
                        ddlBranch.SelectedValue = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='BRANCH' and SupplierId='" + (Request.QueryString["id"] ?? "").Replace("'", "''") + "'");
                        // The current branch is recorded twice, as the BRANCH row of
                        // SUPPLIERDETAILS and as PSupplier.BRANCHID.
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "BRANCH", "ddlBranch", ddlBranch.SelectedValue, "" });
                        dtMasterInfo.Rows.Add(new object[] { "PSupplier", "BRANCHID", "", "ddlBranch", ddlBranch.SelectedValue, "" });

                        // Sets the group, type and class dropdowns and appends their mapping rows
                        // before the table is saved to ViewState below.
                        FillSupplierClassification();
                        // The area id is kept in Session["AreaViewId"] as well as in txtAreaID; in
                        // add mode the session copy is refreshed from the text box on every
                        // request further down.
                        Session["AreaViewId"] = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='AREA' and SupplierId='" + (Request.QueryString["id"] ?? "").Replace("'", "''") + "'");
                        txtAreaID.Text = (String)Session["AreaViewId"];
                        cm.Parameters.Clear();
                        // Clearing and then replacing cm leaves no parameter of the supplier query
                        // on the new command.
                        cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID = ?", con);
                        cm.Parameters.AddWithValue("@ID", Session["AreaViewId"]);
                        object objAreaName = cm.ExecuteScalar();
                        // The area mappings are added only when the lookup finds a name. With no
                        // AREA row, UpdateMaster neither sets USERMASTER.AreaId nor writes an AREA
                        // detail row.
                        if (objAreaName != null && objAreaName != System.DBNull.Value)
                        {
                            txtAreaName.Text = objAreaName.ToString();
                            dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "AREA", "txtAreaID", txtAreaID.Text, "" });
                            dtMasterInfo.Rows.Add(new object[] { "PSupplier", "AREAID", "", "txtAreaID", txtAreaID.Text, "" });
                        }

                        // The password is written as **** so its value never reaches the audit
                        // text.
                        valuesBeforeOperation = "Before Changes In SupplierDetails Record with Name=" + txtName.Text
                                                + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text
                                                + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text
                                                + ",Password=****" + ",Email=" + txtEmail.Text + ",Contact Person=" + txtContactPerson.Text
                                                + ",Alias=" + txtAlias.Text + ",ERPCode=" + txtERPCode.Text + ",Uid=" + uid;

                        // Both stores are read on a later request: the snapshot by the update and
                        // delete handlers for AddToAuditLog, the mapping table by UpdateMaster and
                        // the delete handler.
                        Session["valuesBeforeOperation"] = valuesBeforeOperation;
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                    }
                    else
                    {
                        // Add mode: there is nothing to delete yet, and the update button turns
                        // into an Add button.
                        btnDelete.Visible = false;
                        btnUpdate.Text = "Add";
                        lblMode.Text = "Add: New ";
                        // Every mapping gets an OldValue of "", so every control holding a
                        // non-blank value on submit counts as changed and is inserted. The 26 rows
                        // cover the user, supplier and PSupplier columns plus the five
                        // SUPPLIERDETAILS groups.
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Login", "", "txtLogin", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Password", "", "txtPassword", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERMASTER", "ContactPerson", "", "txtContactPerson", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERMASTER", "Alias", "", "txtAlias", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERMASTER", "Transfer", "", "chkTransfer", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "gstnumber", "", "txtGSTNumber", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "BRANCH", "ddlBranch", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "AREA", "txtAreaID", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "SUPPLIERGROUP", "ddlSupplierGroup", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "SUPPLIERTYPE", "ddlSupplierType", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "SUPPLIERCLASS", "ddlSupplierClass", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "PSupplier", "Supplier", "", "txtName", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "PSupplier", "SupplierAlias", "", "txtAlias", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "PSupplier", "ContactPerson", "", "txtContactPerson", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "PSupplier", "IsActive", "", "chkActive", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "PSupplier", "ERPCode", "", "txtERPCode", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "PSupplier", "AREAID", "", "txtAreaID", "", "" });
                        dtMasterInfo.Rows.Add(new object[] { "PSupplier", "BRANCHID", "", "ddlBranch", "", "" });

                        ViewState["dtMasterInfo"] = dtMasterInfo;
                        // Login and password start as single spaces; trimmed, they still equal the
                        // "" OldValue, so an untouched box is not treated as a changed value.
                        txtLogin.Text = " ";
                        txtPassword.Text = " ";
                    }
                }
                else
                {
                    // A postback flagged by Session["Return"] rebuilds the dropdown lists and
                    // reselects the stored classification and area values; clearing the flag
                    // afterwards makes this refill happen once per flag.
                    if (Session["Return"] != null && (bool)Session["Return"] == true)
                    {
                        // Rows that FillSupplierClassification appends during this refill are not
                        // saved back to ViewState, so UpdateMaster still works from the first-load
                        // snapshot of old values.
                        fillCombo();
                        if (Request.QueryString["id"] != "")
                        {
                            ddlBranch.SelectedValue = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='BRANCH' and SupplierId='" + (Request.QueryString["id"] ?? "").Replace("'", "''") + "'");
                            FillSupplierClassification();
                            Session["AreaViewId"] = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='AREA' and SupplierId='" + (Request.QueryString["id"] ?? "").Replace("'", "''") + "'");
                            txtAreaID.Text = (String)Session["AreaViewId"];
                            cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID = ?", con);
                            cm.Parameters.Clear();
                            cm.Parameters.AddWithValue("@ID", Session["AreaViewId"]);
                            object objAreaName = cm.ExecuteScalar();
                            if (objAreaName != null && objAreaName != System.DBNull.Value)
                            {
                                txtAreaName.Text = objAreaName.ToString();
                            }
                        }

                        Session["Return"] = null;
                    }
                }

                // In add mode the session area id follows whatever txtAreaID holds on each
                // request.
                if (Request.QueryString["id"] == "")
                {
                    Session["AreaViewId"] = txtAreaID.Text;
                }
                // The role file sits under treeimgs and is named from the login id, for example
                // treeimgs\abcRoleAccess.XML for login abc; a missing file raises an exception
                // other than OdbcException, which the catch below does not handle.
                XmlTextReader xmlreader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                xmlreader.WhitespaceHandling = WhitespaceHandling.None;
                // With no resolver, external resources the XML refers to are not fetched;
                // whitespace-only nodes are skipped so they never reach the list box.
                xmlreader.XmlResolver = null;

                // Create the XmlDocument object from the file.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlreader);
                xmlreader.Close();

                // Add the root node and its children to the list box.
                XmlNode xnod = xmlDoc.DocumentElement;
                // Fills lbNodes with the text of every node in the document, starting at the root
                // element.
                AddWithChildren(xnod, 1);

                // Each text found in the role file is matched exactly against the names below. The
                // loop only ever enables buttons, so a button not named in the file keeps the
                // Enabled state it had before.
                foreach (ListItem li in lbNodes.Items)
                {
                    switch (li.ToString())
                    {
                        case "Supplier - AddBranch":
                            btnAddBranch.Enabled = true;
                            break;
                        case "Supplier - AddGroup":
                            btnAddSupplierGroup.Enabled = true;
                            break;
                        case "Supplier - AddType":
                            btnAddSupplierType.Enabled = true;
                            break;
                        case "Supplier - AddClass":
                            btnAddSupplierClass.Enabled = true;
                            break;
                        // One button serves both update and add, so the update right counts only
                        // for an existing supplier and the add right only in add mode.
                        case "Supplier - Update":
                            if (Request.QueryString["id"] != "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        case "Supplier - Add":
                            if (Request.QueryString["id"] == "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        case "Supplier - AddArea":
                            btnAddArea.Enabled = true;
                            break;
                        case "Supplier - Delete":
                            btnDelete.Enabled = true;
                            break;
                    }

                }

                // Expiring the page in the past and forbidding caching makes the browser fetch a
                // fresh copy when the user comes back, rather than showing old values.
                Response.Buffer = true;
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are caught here; they are logged and the page renders with
                // whatever was filled before the failure.
                exp.WriteToLog("SupplierDetails.aspx.cs :Page_Load()", ex.ToString());
            }
            finally
            {
                // The form connection is closed whether loading succeeded or not.
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Reads each classification for this supplier from SUPPLIERDETAILS by its group id,
        /// selects it in the dropdown and records the selected value as a mapping row's OldValue.
        /// With no id, the filters use an empty SupplierId.
        /// </summary>
        private void FillSupplierClassification()
        {
            try
            {
                ddlSupplierGroup.SelectedValue = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='SUPPLIERGROUP' and SupplierId='" + (Request.QueryString["id"] ?? "").Replace("'", "''") + "'");
                dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "SUPPLIERGROUP", "ddlSupplierGroup", ddlSupplierGroup.SelectedValue, "" });
                ddlSupplierType.SelectedValue = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='SUPPLIERTYPE' and SupplierId='" + (Request.QueryString["id"] ?? "").Replace("'", "''") + "'");
                dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "SUPPLIERTYPE", "ddlSupplierType", ddlSupplierType.SelectedValue, "" });
                ddlSupplierClass.SelectedValue = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='SUPPLIERCLASS' and SupplierId='" + (Request.QueryString["id"] ?? "").Replace("'", "''") + "'");
                dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "SUPPLIERCLASS", "ddlSupplierClass", ddlSupplierClass.SelectedValue, "" });
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SupplierDetails.aspx.cs :Page_Load()", ex.ToString());
            }

        }

        //Add the node and all its children to the list box
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            // Walks the XML tree depth first. A node with a value, such as a text node, adds that
            // value to lbNodes; element nodes have no value and are only descended into, their
            // children in document order, with intLevel one higher per level.
            XmlNode xNodeChild;
            String strNodeText = xnod.Value;


            if (strNodeText != null)
            {
                lbNodes.Items.Add(strNodeText);
            }

            // Only elements are descended; attributes are not child nodes, so their values never
            // reach the list box.
            if (xnod.NodeType == XmlNodeType.Element)
            {
                //	If the current node has child nodes then add them too using recursion.
                if (xnod.HasChildNodes == true)
                {
                    for (xNodeChild = xnod.FirstChild; xNodeChild != null; xNodeChild = xNodeChild.NextSibling)
                        AddWithChildren(xNodeChild, intLevel + 1);
                }
            }

        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit so that Page_Load and the click handlers are
        /// attached before the Load and postback events are raised.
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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnAddBranch.Click += new System.EventHandler(this.btnAddBranch_Click);
            this.btnAddSupplierGroup.Click += new System.EventHandler(this.btnAddSupplierGroup_Click);
            this.btnAddSupplierType.Click += new System.EventHandler(this.btnAddSupplierType_Click);
            this.btnAddSupplierClass.Click += new System.EventHandler(this.btnAddSupplierClass_Click);
            this.btnAddArea.Click += new System.EventHandler(this.btnAddArea_Click);
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /// <summary>
        /// Saves the form. It rejects an alias already used by another supplier and an ERP code
        /// already used by another type 5 user; otherwise it logs start markers, calls UpdateMaster
        /// and writes before and after audit text, and on success refreshes the window that opened
        /// this popup and closes it.
        /// </summary>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            // Set by the access check earlier in this same request.
            if (isAccessDenied)
            {
                return;
            }


            // Id stays "0" in add mode; strUpdateOrInsert is '0' for add and '1' for update.
            string Id = "0";
            char strUpdateOrInsert = '0';
            string strLoginID = txtLogin.Text;
            string strPassword = txtPassword.Text;
            string strQuery = "";
            Boolean blnSuccess = true;

            OdbcDataReader drAlias = null;
            OdbcDataReader drERPCode = null;

            if (strLoginID == "")
            {
                strLoginID = uid;
            }
            if (strPassword == "")
            {
                strPassword = uid;
            }

            // QueryString keys are matched without regard to case, so "Id" here is the same value
            // Page_Load reads as "id".
            if (Request.QueryString["Id"] != "")
            {
                strUpdateOrInsert = '1';
                Id = Request.QueryString["Id"];
            }

            OdbcConnection con = new OdbcConnection(strConn);
            cm = new OdbcCommand();
            cm.Connection = con;
            cm.Parameters.Clear();
            // In add mode any supplier with the same trimmed alias is a duplicate; in update mode
            // the supplier being edited is excluded.
            if (strUpdateOrInsert == '0')
            {
                strQuery = "SELECT ID FROM SUPPLIERMASTER WHERE ALIAS = ?";
                cm.CommandText = strQuery;
                cm.Parameters.AddWithValue("@Alias", txtAlias.Text.Trim());
            }
            else
            {
                strQuery = "SELECT ID FROM SUPPLIERMASTER WHERE ALIAS = ?  AND ID <> ?";
                cm.CommandText = strQuery;
                cm.Parameters.AddWithValue("@Alias", txtAlias.Text.Trim());
                cm.Parameters.AddWithValue("@ID", Id);

            }
            try
            {
                con.Open();
                // CloseConnection ties the connection to the reader, so closing the reader at the
                // end of the method also closes the connection. A fresh connection is made below
                // because this one stays busy while its reader is open.
                drAlias = cm.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierDetails.aspx.cs :btnUpdate_Click()", ex.ToString());
            }

            con = new OdbcConnection(strConn);
            cm = new OdbcCommand();
            cm.Connection = con;
            cm.Parameters.Clear();
            if (strUpdateOrInsert == '0')
            {
                // ERP codes are checked among USERMASTER rows of type '5', the type UpdateMaster
                // stamps on supplier users. On update the subquery maps the supplier id to its
                // user, so the edited supplier's own user is not counted.
                strQuery = "SELECT ID FROM USERMASTER WHERE ERPCODE = ? and type = '5'";
                cm.CommandText = strQuery;
                cm.Parameters.AddWithValue("@ERPCODE", txtERPCode.Text.Trim());
            }
            else
            {
                strQuery = "SELECT ID FROM USERMASTER WHERE ERPCODE =  ? and type = '5' AND ID <> (SELECT USERID FROM SUPPLIERMASTER WHERE ID = ?)";
                cm.CommandText = strQuery;
                cm.Parameters.AddWithValue("@ERPCODE", txtERPCode.Text.Trim());
                cm.Parameters.AddWithValue("@ID", Id);

            }
            try
            {
                con.Open();
                drERPCode = cm.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierDetails.aspx.cs :btnUpdate_Click()", ex.ToString());
            }
            
            // Mirrors the checkbox into IsActive for the after-change audit text.
            if (chkActive.Checked == true)
            {
                IsActive = true;
            }
            else
            {
                IsActive = false;
            }

            // HasRows tells whether a clash exists without reading a row. Alias is tested first,
            // so when both clash only the alias message shows.
            if (drAlias.HasRows)
            {

                lblErrorMsg.Text = "Alias Already Exist";
            }
            else if (drERPCode.HasRows)
            {
                lblErrorMsg.Text = "ERPCode Already Exist";
            }
            else
            {

                // A "Logging in" marker goes to the monthly audit table before the save and a
                // matching "Logging out" marker after it, so each save is bracketed in that log.
                if (strUpdateOrInsert == '0')
                {
                    WriteToSelsalixAuditLog("Logging in for Supplier Add");
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging in for Supplier Update");
                }

                // The before snapshot from the first load is logged before UpdateMaster runs; the
                // after text below is logged whether or not the save succeeded.
                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], (String)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                blnSuccess = UpdateMaster();

                // The after text uses the values now in the controls; SelectedItem adds each
                // dropdown's displayed text, and the password again shows as ****.
                valuesAfterOperation = "After Updated Record From SupplierDetails with SupplierId=" + uid + ",Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text.Trim()
                                       + ",Phone=" + txtPhone.Text.Trim() + ",Fax=" + txtFax.Text.Trim() + ",LoginId=" + strLoginID + ",Password=****" + ",Email=" + txtEmail.Text.Trim()
                                       + ",Contact Person=" + txtContactPerson.Text.Trim()
                                       + ",Alias="+ txtAlias.Text+",ERPCode=" + txtERPCode.Text + ",IsActive=" + IsActive + ",Branch=" + ddlBranch.SelectedItem + ",SupplierGroup=" + ddlSupplierGroup.SelectedItem + ",SupplierType=" + ddlSupplierType.SelectedItem + ",SupplierClass=" + ddlSupplierClass.SelectedItem;

                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                if (blnSuccess == true)
                {
                    if (strUpdateOrInsert == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Supplier Add");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Supplier Update");
                    }
                    // The first script clicks btnSelectedRecord on the window that opened this
                    // popup, so that page reloads its data; the second closes the popup.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
                else
                {
                    // A failed save adds one more audit entry and an exception marker to the
                    // monthly log; the message for the user was already set by UpdateMaster.
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "Error while inset/update of Supplier master", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    if (strUpdateOrInsert == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Supplier Add with Exception.");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Supplier Update with Exception.");
                    }


                }
            }

            // Closing each reader also closes its connection because of CloseConnection. The
            // snapshot is removed from Session so a later operation cannot log it again.
            drAlias.Close();
            drERPCode.Close();
            Session.Remove("valuesBeforeOperation");
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }

        /// <summary>
        /// Writes the form to the database and returns false only when an exception is caught. It
        /// copies control values into the mapping table from ViewState, works out the user and
        /// supplier ids, builds one in-memory row shaped like each target table, turns those rows
        /// into parameterized inserts or updates run in one transaction, then refreshes PSupplier's
        /// copied lookup values and writes the Selsalix audit entry.
        /// </summary>
        private Boolean UpdateMaster()
        {
            string strControlName = "";
            string f = "";
            string blankColumnQuery = "";
            string u = "";
            DataSet myDataSet = new DataSet();
            DataTable DT = new DataTable();
            string strColumnName = "";
            string tableName = "";
            StringBuilder sbInsert = new StringBuilder();
            StringBuilder sbValue = new StringBuilder();
            StringBuilder sbupdate = new StringBuilder();
            StringBuilder sbUpdateValue = new StringBuilder();
            StringBuilder sbzinsert = new StringBuilder();
            StringBuilder sbzvalue = new StringBuilder();
            List<string> valueParameters = new List<string>();
            List<string> updateParameters = new List<string>();
            int nextSupplierId = 0;
            int nextUserId = 0;
            string strUserId = "";
            string strSupplierId = "";
            string tblmasid = "";
            string[] PsupplierNames;
            OdbcCommand cmd = new OdbcCommand();
            OdbcTransaction tran = null;

            Boolean blnSuccess = true;

            OdbcConnection con = new OdbcConnection();
            con.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            try
            {
                // Without the ViewState copy there are no mappings to save, so only an error
                // message is shown and nothing is written.
                if (ViewState["dtMasterInfo"] != null)
                {
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    // For each mapping the control named in ControlName supplies NewValue: a text
                    // box its Text, a checkbox "1" or "0", a dropdown its SelectedValue. A name
                    // FindControl cannot resolve leaves NewValue as stored, which is "".
                    for (int j = 0; j < dtMasterInfo.Rows.Count; j++)
                    {
                        strControlName = dtMasterInfo.Rows[j]["ControlName"].ToString();
                        Control c = FindControl(strControlName);
                        CheckBox chk = c as CheckBox;
                        DropDownList ddl = c as DropDownList;
                        if (c != null)
                        {
                            TextBox txt = c as TextBox;
                            if (txt != null)
                            {
                                TextBox txtBox = (System.Web.UI.WebControls.TextBox)c;
                                dtMasterInfo.Rows[j]["NewValue"] = txtBox.Text;
                            }
                            else if (chk != null)
                            {
                                CheckBox chkBox = (System.Web.UI.WebControls.CheckBox)c;
                                if (chkBox.Checked == true)
                                {
                                    // The column holds text, so the char '1' is stored as "1", the
                                    // same text the first load records for a ticked box.
                                    dtMasterInfo.Rows[j]["NewValue"] = '1';
                                }
                                else
                                {
                                    dtMasterInfo.Rows[j]["NewValue"] = '0';
                                }
                            }
                            else if (ddl != null)
                            {
                                DropDownList ddlUpdate = (System.Web.UI.WebControls.DropDownList)c;
                                dtMasterInfo.Rows[j]["NewValue"] = ddlUpdate.SelectedValue;
                            }
                        }
                    }

                    //Get Id 
                    if (Request.QueryString["Id"] != "")
                    {
                        // For an existing supplier the id comes from the query string and the user
                        // id from SUPPLIERMASTER.UserId; if that lookup fails or finds nothing,
                        // strUserId is "" and is still used below.
                        strSupplierId = Request.QueryString["Id"].ToString();
                        string userIDCommand = "";
                        tblmasid = "select UserId from Suppliermaster where id = ?";
                        try
                        {
                            con.Open();
                            strSupplierId = Request.QueryString["Id"].ToString();
                            OdbcCommand cmdid = new OdbcCommand(tblmasid, con);
                            cmdid.Parameters.AddWithValue("@id", strSupplierId);
                            object objID = cmdid.ExecuteScalar();
                            if (objID != null && objID != System.DBNull.Value)
                            {
                                userIDCommand = objID.ToString();
                            }
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("SupplierDetails.aspx.cs :UpdateMaster()", ex.ToString());
                        }
                        strUserId = userIDCommand;

                        con.Close();
                    }
                    else
                    {
                        // For a new record both ids come from GetIntID with a MAX(ID) query and
                        // are padded with zeros to 15 characters, so 42 becomes "000000000000042".
                        tblmasid = "select MAX(ID) from USERMASTER";
                        nextUserId = smGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], tblmasid, false);
                        strUserId = nextUserId.ToString().Trim().PadLeft(15, '0');
                        tblmasid = "select MAX(ID) from SUPPLIERMASTER";
                        nextSupplierId = smGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], tblmasid, false);
                        strSupplierId = nextSupplierId.ToString().Trim().PadLeft(15, '0');
                    }

                    //Distinct table names
                    DataView dv = dtMasterInfo.DefaultView;
                    // One pass per distinct TableName in the mapping table: USERMASTER, PSupplier,
                    // SUPPLIERMASTER and SUPPLIERDETAILS.
                    DataTable dtMasterTables = dv.ToTable(true, new string[] { "TableName" });
                    for (int j = 0; j < dtMasterTables.Rows.Count; j++)
                    {
                        // The name is upper-cased, yet Select still finds mixed-case names such as
                        // PSupplier because DataTable string comparisons ignore case by default.
                        tableName = dtMasterTables.Rows[j][0].ToString().ToUpper();
                        DataRow[] MastersInfo = dtMasterInfo.Select("TableName = '" + tableName + "'");
                        //Get MasterTable Structure
                        string strSCHEMA = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME =  ?";
                        // The table's real column list is read from INFORMATION_SCHEMA.COLUMNS so
                        // the in-memory row has exactly the database's columns.
                        DataSet myDataSetSchema = new DataSet();
                        try
                        {
                            // con is still closed here; the data adapter opens it for the fill and
                            // closes it again. A failed fill is logged here.
                            OdbcCommand cmdSchema = new OdbcCommand(strSCHEMA, con);
                            try
                            {
                                cmdSchema.Parameters.AddWithValue("@TABLE_NAME", tableName);
                                OdbcDataAdapter da = new OdbcDataAdapter(cmdSchema);
                                da.Fill(myDataSetSchema);
                            }
                            finally
                            {
                                if (cmdSchema != null)
                                    cmdSchema.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("SupplierDetails.aspx.cs :UpdateMaster()", ex.ToString());

                        }
                        // Every column of DT is a text column named after a database column. Each
                        // ColumnName in the mappings, and the columns set directly such as
                        // SupplierId, GroupId, AreaId, BranchId and Type, must exist in that list,
                        // or the row indexer throws and the whole save fails in the outer catch.
                        DT = new DataTable();
                        DT.TableName = tableName;
                        //Create Schema for Updating
                        for (int k = 0; k < myDataSetSchema.Tables[0].Rows.Count; k++)
                        {
                            DT.Columns.Add(myDataSetSchema.Tables[0].Rows[k]["COLUMN_NAME"].ToString());
                        }

                        if (MastersInfo.Length >= 1)
                        {
                            // A details table gets one row per changed mapping: with a changed
                            // BRANCH and an unchanged AREA, only a row with GroupId BRANCH,
                            // SubGroupId set to the new value and the supplier id is built.
                            // Unchanged groups get no row and so are neither inserted nor updated.
                            if (tableName.ToUpper().Contains("DETAILS"))
                            {
                                foreach (DataRow dr in MastersInfo)
                                {
                                    strColumnName = dr["ColumnName"].ToString();
                                    if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                    {
                                        DataRow drNew;
                                        drNew = DT.NewRow();
                                        drNew[strColumnName] = dr["NewValue"].ToString();
                                        drNew["GroupId"] = dr["GroupId"].ToString();
                                        drNew["SupplierId"] = strSupplierId;
                                        DT.Rows.Add(drNew);
                                    }

                                }

                            }
                            else
                            {
                                // Every other table gets a single row that gathers all its mapped
                                // columns.
                                DataRow drUpdate;
                                drUpdate = DT.NewRow();
                                // The user row's AreaId and BranchId come from the first AREA and
                                // BRANCH mappings whether or not they changed, and Type is set to
                                // '5', the type the ERP-code duplicate check looks for.
                                if (tableName.ToUpper() == "USERMASTER")
                                {
                                    DataRow[] rowsArea = dtMasterInfo.Select("GroupId = 'AREA'");
                                    if (rowsArea.Length >= 1) { drUpdate["AreaId"] = rowsArea[0]["NewValue"].ToString(); }
                                    DataRow[] rowsBranch = dtMasterInfo.Select("GroupId = 'BRANCH'");
                                    if (rowsBranch.Length >= 1) { drUpdate["BranchId"] = rowsBranch[0]["NewValue"].ToString(); }
                                    drUpdate["Type"] = '5';
                                }

                                foreach (DataRow dr in MastersInfo)
                                {
                                    strColumnName = dr["ColumnName"].ToString();
                                    // Key columns take the computed ids rather than any submitted
                                    // value.
                                    if ((tableName.ToUpper() == "USERMASTER") && (strColumnName.ToUpper() == "ID"))
                                    {
                                        drUpdate[strColumnName] = strUserId;
                                    }
                                    else if (((tableName.ToUpper() == "SUPPLIERMASTER") && (strColumnName.ToUpper() == "ID")) || ((strColumnName.ToUpper() == "SUPPLIERID")))
                                    {
                                        drUpdate[strColumnName] = strSupplierId;
                                    }
                                    else if ((tableName.ToUpper() == "USERMASTER") && (strColumnName.ToUpper() == "NAME"))
                                    {
                                        // The name is written even when unchanged. A name loaded
                                        // as "Stores(CLOSED)" has the 8-character suffix cut from
                                        // its end, giving "Stores".
                                        u = dr["NewValue"].ToString();
                                        if (u.Contains("(CLOSED)"))
                                        {
                                            u = u.Substring(0, u.Length - 8);
                                        }
                                        drUpdate[strColumnName] = u;
                                    }
                                    else
                                    {

                                        // Any other column is filled only when its trimmed value
                                        // changed; unchanged columns stay empty and fall to the
                                        // blank-value rules below.
                                        if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                        {
                                            drUpdate[strColumnName] = dr["NewValue"].ToString();
                                        }

                                    }
                                }
                                DT.Rows.Add(drUpdate);
                            }

                        }
                        // DT joins the dataset even when it has no rows, as for a details table
                        // with no changed group.
                        myDataSet.Tables.Add(DT);
                    }
                    // Every statement until Commit runs on this connection inside one transaction,
                    // so a failure rolls back the table writes and their auditlog rows together.
                    con.Open();
                    tran = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                    cmd.Connection = con;
                    cmd.Transaction = tran;

                    // For each row of each table the columns are sorted into insert lists, update
                    // assignments and audit text; the first matching branch below decides each
                    // column.
                    for (int i = 0; i < myDataSet.Tables.Count; i++)
                    {
                        for (int d = 0; d < myDataSet.Tables[i].Rows.Count; d++)
                        {
                            // Insert columns, value markers, update assignments and both parameter
                            // lists restart for every row.
                            sbInsert.Clear();
                            sbValue.Clear();
                            sbupdate.Clear();
                            valueParameters.Clear();
                            updateParameters.Clear();
                            blankColumnQuery = "";

                            for (int c = 0; c < myDataSet.Tables[i].Columns.Count; c++)
                            {
                                // USERMASTER.ID and any USERID column take strUserId. These keys
                                // go only into the insert lists, never into the update
                                // assignments, so an update cannot change them.
                                if (((myDataSet.Tables[i].TableName.ToUpper() == "USERMASTER") && (myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "ID")) || (((myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "USERID"))))
                                {
                                    sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                    sbValue.Append("?,");
                                    valueParameters.Add(strUserId);
                                    if ((myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() != "ID") && (!sbUpdateValue.ToString().Contains(myDataSet.Tables[i].Columns[c].ColumnName)))
                                    {
                                        sbUpdateValue.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                        sbzvalue.Append("'").Append(strUserId).Append("',");
                                    }
                                }

                                else if ((myDataSet.Tables[i].TableName.ToUpper() == "SUPPLIERMASTER") && ((myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "ID")) || (((myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "SUPPLIERID"))))
                                {
                                    // SUPPLIERMASTER.ID and any SUPPLIERID column take
                                    // strSupplierId, again in the insert lists only. In the
                                    // condition && binds before ||, so a SUPPLIERID column matches
                                    // in every table.
                                    sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                    sbValue.Append("?,");
                                    valueParameters.Add(strSupplierId);
                                    if ((myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() != "ID") && (!sbUpdateValue.ToString().Contains(myDataSet.Tables[i].Columns[c].ColumnName)))
                                    {
                                        sbUpdateValue.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                        sbzvalue.Append("'").Append(strSupplierId).Append("',");
                                    }

                                }
                                else if ((myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "LASTEDITDATE"))
                                {
                                    // The edit timestamp comes from the server's getdate() in both
                                    // inserts and updates.
                                    sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                    sbValue.Append("getdate(),");
                                    sbupdate.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(" = getdate(),");
                                }
                                else if (Request.QueryString["Id"] != "" && myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "EDITEDBY")
                                {
                                    // On an update the editor is recorded as "session id|user id"
                                    // in both insert and update.
                                    sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                    sbValue.Append("?,");
                                    valueParameters.Add(Session.SessionID + "|" + (String)Session["UserId"]);
                                    sbupdate.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(" = ?,");
                                    updateParameters.Add(Session.SessionID + "|" + (String)Session["UserId"]);
                                }
                                else if (Request.QueryString["Id"] == "" && myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "CREATEDBY")
                                {
                                    // On an add the creator and creation time are set; they appear
                                    // only in inserts.
                                    sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                    sbValue.Append("?,");
                                    valueParameters.Add(Session.SessionID + "|" + (String)Session["UserId"]);
                                }
                                else if (Request.QueryString["Id"] == "" && myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "CREATEDDATE")
                                {
                                    sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                    sbValue.Append("getdate(),");
                                }
                                else if (Request.QueryString["Id"] != "" && myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "DELETEDBY")
                                {
                                    sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                    sbValue.Append("?,");
                                    valueParameters.Add(Session.SessionID + "|" + (String)Session["UserId"]);
                                }
                                else if (Request.QueryString["Id"] != "" && myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "DELETEDDATE")
                                {
                                    sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                    sbValue.Append("getdate(),");
                                }
                                else if (Request.QueryString["Id"] != "" && myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "DELETEFLAG")
                                {
                                    sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                    sbValue.Append("'1',");
                                }
                                else if (myDataSet.Tables[i].Rows[d][c].ToString() != "")
                                {
                                    // A non-empty value goes into the insert, the update and the
                                    // audit text, each as a ? parameter in column order.
                                    u = myDataSet.Tables[i].Rows[d][c].ToString();
                                    sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                    sbValue.Append("?,");
                                    valueParameters.Add(u);
                                    // A column named PASSWORD shows as **** in the audit text
                                    // while the real value is bound to the statement.
                                    sbzinsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(" : ").Append(myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() == "PASSWORD" ? "****" : u).Append(",");
                                    sbupdate.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(" = ?,");
                                    updateParameters.Add(u);
                                }
                                else
                                {
                                    // An empty value is normally left out, so updates keep the
                                    // stored value and inserts leave the column to its database
                                    // default. The settings row MasterColumnWithBlankValue lists
                                    // columns that must still be inserted empty; it is read again
                                    // for each blank column.
                                    blankColumnQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";

                                    string commaSeparated = smGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],blankColumnQuery);
                                    // Upper-casing and wrapping the list in commas allows a
                                    // whole-name search: "Fax,Pin" becomes ",FAX,PIN," and a
                                    // search for ",PIN," cannot match a column such as PINCODE.
                                    commaSeparated=commaSeparated.ToUpper();
                                    if (!commaSeparated.StartsWith(","))
                                        {
                                        commaSeparated ="," + commaSeparated;
                                        }
    
                                    if (!commaSeparated.EndsWith(","))
                                        {
                                        commaSeparated += ",";
                                        }  
                                    
                                    // A listed column is added to the insert with an empty value;
                                    // it is not added to the update, so updating never blanks it.
                                    if(commaSeparated.Contains("," + myDataSet.Tables[i].Columns[c].ColumnName.ToUpper() + ","))
                                        {
                                            u = myDataSet.Tables[i].Rows[d][c].ToString();
                                            sbInsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(",");
                                            sbValue.Append("?,");
                                            valueParameters.Add(u);
                                            sbzinsert.Append(myDataSet.Tables[i].Columns[c].ColumnName).Append(" : ").Append(" : ").Append(",");
                                            }
                                }

                            }
                            // Each list was built with a trailing comma; removing the last
                            // character gives "A,B" instead of "A,B,".
                            if (sbInsert.Length > 0)
                                sbInsert.Remove(sbInsert.Length - 1, 1);
                            if (sbValue.Length > 0)
                                sbValue.Remove(sbValue.Length - 1, 1);
                            if (sbupdate.Length > 0)
                                sbupdate.Remove(sbupdate.Length - 1, 1);
                            if (sbzinsert.Length > 0)
                                sbzinsert.Remove(sbzinsert.Length - 1, 1);

                            tblmasid = "";
                            // For an existing supplier, each details row is inserted or updated
                            // depending on whether that supplier already has a row for the group.
                            if (Request.QueryString["Id"] != "")
                            {
                                if (myDataSet.Tables[i].TableName.ToUpper().Contains("DETAILS"))
                                {
                                    f = "";
                                    // A count of 0 leads to an insert; any other count leads to an
                                    // update of every row with that supplier and group.
                                    tblmasid = " SELECT COUNT(*) FROM " + myDataSet.Tables[i].TableName + " WHERE supplierid = ? AND groupid = ?";
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddWithValue("@supplierid",Request.QueryString["Id"].ToString());
                                    cmd.Parameters.AddWithValue("@groupid",myDataSet.Tables[i].Rows[d]["GroupId"].ToString());
                                    cmd.CommandText = tblmasid;
                                    // A CommandTimeout of 0 lets the command wait without limit.
                                    cmd.CommandTimeout = 0;
                                    object objCount = cmd.ExecuteScalar();
                                    if (objCount != null && objCount != System.DBNull.Value)
                                    {
                                        f = objCount.ToString();
                                    }

                                    tblmasid = "";
                                    if (f == "0")
                                    {
                                        if (sbInsert.Length != 0)
                                        {
                                            tblmasid = "Insert into " + myDataSet.Tables[i].TableName + " (" + sbInsert + ") Values(" + sbValue + ") ";
                                            cmd.Parameters.Clear();
                                            AddValueParameters(cmd, valueParameters);
                                        }
                                    }
                                    else if (sbupdate.Length != 0)
                                    {
                                        // ODBC binds ? by position, so the SET values are added
                                        // first and the supplier and group for the WHERE clause
                                        // last, matching their order in the text.
                                        tblmasid = "Update " + myDataSet.Tables[i].TableName + " set " + sbupdate + " where supplierid= ?  and groupid = ? ";
                                        cmd.Parameters.Clear();
                                        AddValueParameters(cmd, updateParameters);
                                        cmd.Parameters.AddWithValue("@supplierid",Request.QueryString["Id"].ToString());
                                        cmd.Parameters.AddWithValue("@groupid",myDataSet.Tables[i].Rows[d]["GroupId"].ToString());
                                        
                                    }
                                }
                                else if (sbupdate.Length != 0)
                                {
                                    // USERMASTER rows are keyed by the user id found or generated
                                    // earlier.
                                    if (myDataSet.Tables[i].TableName.ToUpper() == "USERMASTER")
                                    {
                                        tblmasid = "Update " + myDataSet.Tables[i].TableName + " set " + sbupdate + " where Id = ?";
                                        cmd.Parameters.Clear();
                                        AddValueParameters(cmd, updateParameters);
                                        cmd.Parameters.AddWithValue("@Id",strUserId);
                                        
                                    }
                                    else if (myDataSet.Tables[i].TableName.ToUpper() == "PSUPPLIER")
                                    {
                                        // PSupplier rows are matched by UserId; the parameter name
                                        // does not matter because ODBC uses only position.
                                        tblmasid = "Update " + myDataSet.Tables[i].TableName + " set " + sbupdate + " where UserId = ?";
                                        cmd.Parameters.Clear();
                                        AddValueParameters(cmd, updateParameters);
                                        cmd.Parameters.AddWithValue("@Id",strUserId);
                                        
                                    }
                                    else
                                    {
                                        // The remaining table, SUPPLIERMASTER, is keyed by the
                                        // supplier id from the query string.
                                        tblmasid = "Update " + myDataSet.Tables[i].TableName + " set " + sbupdate + " where Id = ?";
                                        cmd.Parameters.Clear();
                                        AddValueParameters(cmd, updateParameters);
                                        cmd.Parameters.AddWithValue("@Id",Request.QueryString["Id"].ToString());
                                        
                                    }
                                }
                            }
                            else
                            {
                                // For a new supplier every built row is inserted.
                                if (sbInsert.Length != 0)
                                {
                                    tblmasid = "Insert into " + myDataSet.Tables[i].TableName + " (" + sbInsert + ") Values(" + sbValue + ") ";
                                    cmd.Parameters.Clear();
                                    AddValueParameters(cmd, valueParameters);
                                }
                            }
                            

                            // When no statement was chosen, for example an update with nothing in
                            // its SET list, nothing runs for this row.
                            if (tblmasid != "")
                            {
                                cmd.CommandText = tblmasid;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                // Each executed statement with audit text also writes an auditlog
                                // row inside the same transaction, prefixed with the table name.
                                if (sbzinsert.Length != 0)
                                {
                                    sbzinsert.Insert(0, "Insert " + myDataSet.Tables[i].TableName + " through SupplierDetails page with values,");

                                    tblmasid = "INSERT INTO auditlog(SessionId, UserId, LogOfChanges, TimeOfChanges) VALUES (?, ?, ?, CONVERT(varchar, GETDATE(), 120))";
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                                    cmd.Parameters.AddWithValue("@UserId", (String)Session["UserId"]);
                                    cmd.Parameters.AddWithValue("@LogOfChanges", sbzinsert.ToString());
                                    cmd.CommandText = tblmasid;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    // Commit ends the transaction; the PSupplier refresh and area-level updates
                    // below run outside it on the same connection, so a failure there does not
                    // undo the saved tables.
                    tran.Commit();
                    //Updating PSupplier
                    tblmasid = "Update PSupplier set AREA = SUBGROUPMASTER.NAME, AREAID = SupplierDETAILS.SUBGROUPID, AREAALIAS = SUBGROUPMASTER.ALIAS"
                               + " from SupplierDetails, Subgroupmaster where SupplierDetails.SupplierId = PSupplier.SupplierId and SupplierDetails.SubGroupId = SubGroupMaster.Id"
                               + " and SupplierDetails.GroupId = 'AREA' and PSupplier.UserId = ? ;"

                               + "Update PSupplier set BRANCH = SUBGROUPMASTER.NAME, BRANCHID = SupplierDETAILS.SUBGROUPID, BRANCHALIAS = SUBGROUPMASTER.ALIAS"
                               + " from SupplierDetails, Subgroupmaster where SupplierDetails.SupplierId = PSupplier.SupplierId and SupplierDetails.SubGroupId = SubGroupMaster.Id"
                               + " and SupplierDetails.GroupId = 'BRANCH' and PSupplier.UserId = ? ;"

                               + "Update PSupplier set SUPPLIERCLASS = SUBGROUPMASTER.NAME, SUPPLIERCLASSID = SupplierDETAILS.SUBGROUPID, SUPPLIERCLASSALIAS = SUBGROUPMASTER.ALIAS"
                               + " from SupplierDetails, Subgroupmaster where SupplierDetails.SupplierId = PSupplier.SupplierId and SupplierDetails.SubGroupId = SubGroupMaster.Id"
                               + " and SupplierDetails.GroupId = 'SUPPLIERCLASS' and PSupplier.UserId = ? ;"

                               + "Update PSupplier set SUPPLIERGROUP = SUBGROUPMASTER.NAME, SUPPLIERGROUPID = SupplierDETAILS.SUBGROUPID, SUPPLIERGROUPALIAS = SUBGROUPMASTER.ALIAS"
                               + " from SupplierDetails, Subgroupmaster where SupplierDetails.SupplierId = PSupplier.SupplierId and SupplierDetails.SubGroupId = SubGroupMaster.Id"
                               + " and SupplierDetails.GroupId = 'SUPPLIERGROUP' and PSupplier.UserId = ? ; "

                               + "Update PSupplier set SUPPLIERTYPE = SUBGROUPMASTER.NAME, SUPPLIERTYPEID = SupplierDETAILS.SUBGROUPID, SUPPLIERTYPEALIAS = SUBGROUPMASTER.ALIAS"
                               + " from SupplierDetails, Subgroupmaster where SupplierDetails.SupplierId = PSupplier.SupplierId and SupplierDetails.SubGroupId = SubGroupMaster.Id"
                               + " and SupplierDetails.GroupId = 'SUPPLIERTYPE' and PSupplier.UserId = ? ; ";

                    // The five UPDATE statements, one per area, branch, class, group and type,
                    // copy the subgroup's name, id and alias into PSupplier for this user; each
                    // has one ? marker, so the same user id is bound five times in order.
                    OdbcCommand pSQL = new OdbcCommand(tblmasid, con);
                    pSQL.Parameters.Add("?", OdbcType.VarChar).Value = strUserId;
                    pSQL.Parameters.Add("?", OdbcType.VarChar).Value = strUserId;
                    pSQL.Parameters.Add("?", OdbcType.VarChar).Value = strUserId;
                    pSQL.Parameters.Add("?", OdbcType.VarChar).Value = strUserId;
                    pSQL.Parameters.Add("?", OdbcType.VarChar).Value = strUserId;
                    pSQL.ExecuteNonQuery();

                    // Each name works as a switch: when SETTINGS has a row with that id, the
                    // matching area-level column is copied into PSupplier.
                    PsupplierNames = new[]{"psupplierstate", "psuppliercity", "psuppliercountry", "psupplierdistrict", "psupplierzone", "psuppliersubzone"};
                    foreach (var pSupplierName in PsupplierNames)
                    {
                        var checkFieldQuery = "SELECT COUNT(*) FROM SETTINGS WHERE id = ?";
                        using (var checkFieldCommand = new OdbcCommand(checkFieldQuery, con))
                        {
                            checkFieldCommand.Parameters.Add("?", OdbcType.VarChar).Value = pSupplierName;
                            int exists = Convert.ToInt32(checkFieldCommand.ExecuteScalar());

                            if (exists > 0)
                            {
                                // The column name is the setting id without "psupplier",
                                // upper-cased: "psupplierstate" gives STATE, so the statements
                                // copy Arealevelmaster.STATE and STATEID.
                                string masterColumn = pSupplierName.Replace("psupplier", "").ToUpper();
                                // These statements join through the user's AREAID and have no
                                // filter on this supplier, so every PSupplier row whose user has a
                                // matching area is refreshed.
                                string updateValueQuery = $"UPDATE ps SET ps.{masterColumn} = Arealevelmaster.{masterColumn} " +
                                                            "FROM PSupplier ps " +
                                                            "JOIN SupplierMaster sm ON sm.Id = ps.SupplierId " +
                                                            "JOIN UserMaster um ON um.Id = sm.UserId " +
                                                            "JOIN Arealevelmaster ON Arealevelmaster.AREAID = um.AREAID;";

                                string updateIdQuery =  $"UPDATE ps SET ps.{masterColumn}ID = Arealevelmaster.{masterColumn}ID " +
                                                            "FROM PSupplier ps " +
                                                            "JOIN SupplierMaster sm ON sm.Id = ps.SupplierId " +
                                                            "JOIN UserMaster um ON um.Id = sm.UserId " +
                                                            "JOIN Arealevelmaster ON Arealevelmaster.AREAID = um.AREAID;";

                                using (var updateValueCommand = new OdbcCommand(updateValueQuery, con))
                                {
                                    updateValueCommand.ExecuteNonQuery();
                                }

                                using (var updateIdCommand = new OdbcCommand(updateIdQuery, con))
                                {
                                    updateIdCommand.ExecuteNonQuery();
                                }
                            }
                        }
                    
                    }

                    if (con.State == System.Data.ConnectionState.Open)
                    {
                        con.Close();
                    }

                    // The Selsalix audit entry is written once the database work is done; an empty
                    // operation type makes it log an update or an insert according to the query
                    // string.
                    SelsalixAuditLogEntry(dtMasterInfo, strSupplierId, "");

                    tblmasid = "";
                }
                else
                {
                    // Reached when ViewState holds no mapping table.
                    lblErrorMsg.Text = "Error while updating data,please contact admin.";
                }
            }
            catch (Exception ex)
            {
                // The second log line records the last statement text held in tblmasid, showing
                // which step was running when the exception occurred.
                exp.WriteToLog("SupplierDetails ASPX.CS, UpdateMaster function", ex.ToString());
                exp.WriteToLog("SupplierDetails ASPX.CS, UpdateMaster function", tblmasid);
                blnSuccess = false;
                if (tran != null)
                {
                    tran.Rollback();
                }
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
            finally
            {
                // The connection is closed on both the success and the failure path.
                con.Close();
            }
            return blnSuccess;
        }

        /// <summary>
        /// ODBC ignores parameter names and binds values to ? markers strictly in order, so the
        /// list order must match the order of the markers in the statement text.
        /// </summary>
        private void AddValueParameters(OdbcCommand command, List<string> values)
        {
            foreach (string value in values)
            {
                command.Parameters.AddWithValue("?", value);
            }
        }

        /// <summary>
        /// Closes the popup without saving and drops the snapshot the first load placed in Session.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
            Session.Remove("valuesBeforeOperation");
        }

        /// <summary>
        /// Binds the four classification dropdowns to SubGroupMaster rows of their group, showing
        /// Name and using id as the value, then puts a placeholder item at the top of each.
        /// </summary>
        private void fillCombo()
        {
            try
            {
                ddlBranch.DataSource = smGen.FillDropDown(ConfigurationManager.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRANCH'");
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "id";
                ddlBranch.DataBind();
                // The placeholder is "Select " plus the label text minus its last two characters,
                // so a label reading "Branch :" yields "Select Branch". Inserting a plain string
                // gives the item the same text and value.
                ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

                ddlSupplierGroup.DataSource = smGen.FillDropDown(ConfigurationManager.AppSettings["ConnectionString"], "SubGroupMaster where groupID='SUPPLIERGROUP'");
                ddlSupplierGroup.DataTextField = "Name";
                ddlSupplierGroup.DataValueField = "id";
                ddlSupplierGroup.DataBind();
                ddlSupplierGroup.Items.Insert(0, "Select " + lblSupplierGroup.Text.Substring(0, lblSupplierGroup.Text.Length - 2));

                ddlSupplierType.DataSource = smGen.FillDropDown(ConfigurationManager.AppSettings["ConnectionString"], "SubGroupMaster where groupID='SUPPLIERTYPE'");
                ddlSupplierType.DataTextField = "Name";
                ddlSupplierType.DataValueField = "id";
                ddlSupplierType.DataBind();
                ddlSupplierType.Items.Insert(0, "Select " + lblSupplierType.Text.Substring(0, lblSupplierType.Text.Length - 2));

                ddlSupplierClass.DataSource = smGen.FillDropDown(ConfigurationManager.AppSettings["ConnectionString"], "SubGroupMaster where groupID='SUPPLIERCLASS'");
                ddlSupplierClass.DataTextField = "Name";
                ddlSupplierClass.DataValueField = "id";
                ddlSupplierClass.DataBind();
                ddlSupplierClass.Items.Insert(0, "Select " + lblSupplierClass.Text.Substring(0, lblSupplierClass.Text.Length - 2));

            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SupplierDetails.aspx.cs :fillCombo()", ex.ToString());
            }
        }

        /// <summary>
        /// Deletes the supplier unless PURCHASES refers to it. The four deletes run in one
        /// transaction, followed by audit entries, the Selsalix log and the closing script.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection conn = new OdbcConnection();
            OdbcCommand cmd = new OdbcCommand();
            OdbcTransaction tran = null;
            lblErrorMsg.Text = "";
            try
            {
                // Reference Table Exist in PURCHASES
                string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                // Returns 1 when any PURCHASES row uses this supplier id and 0 otherwise; a
                // supplier with purchases is kept and a message is shown.
                string sql = "SELECT CASE WHEN (SELECT count(*) FROM PURCHASES WHERE SupplierId = ?) > 0 THEN 1 ELSE 0 END";
                int doesExist = 0;
                using (OdbcConnection con = new OdbcConnection(connectionString))
                using (OdbcCommand c = new OdbcCommand(sql, con))
                {
                    c.Parameters.AddWithValue("@SupplierId", Request.QueryString["Id"]);
                    con.Open();
                    doesExist = Convert.ToInt32(c.ExecuteScalar());
                }

                if (doesExist == 1)
                {
                    lblErrorMsg.Text = "Supplier Already Exist in Other Tables.";
                }
                else
                {

                    WriteToSelsalixAuditLog("Logging in for Supplier Delete");

                    conn.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                    conn.Open();
                    // The deletes below share this transaction, so either all four tables lose the
                    // supplier or, on an ODBC error, none do.
                    tran = conn.BeginTransaction();
                    cmd.Connection = conn;
                    cmd.Transaction = tran;
                    // AddToAuditLog is handed the connection string, not this transaction, so its
                    // entries are written apart from the deletes.
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], (String)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // Detail rows are deleted first, then the SUPPLIERMASTER row.
                    string strDelete = "DELETE FROM SupplierDetails WHERE SupplierId = ?";
                    valuesAfterOperation = "After Deleted Record From SupplierDetails with Supplierid" + Request.QueryString["Id"];
                    cmd.CommandText = strDelete;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@SupplierId",Request.QueryString["Id"]);
                    cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], (String)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    strDelete = "DELETE FROM SupplierMaster WHERE Id = ?";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@Id",Request.QueryString["Id"]);
                    valuesAfterOperation = "After Deleted Record From SupplierMaster with Id" + Request.QueryString["Id"];
                    cmd.CommandText = strDelete;
                    cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], (String)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // The user row is found through PSupplier, so this delete must run before the
                    // PSupplier row is removed below; once that row is gone the subquery finds
                    // nothing.
                    strDelete = "DELETE FROM UserMaster WHERE Id = (select userid from PSupplier where SupplierId = ?)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@SupplierId",Request.QueryString["Id"]);
                    valuesAfterOperation = "After Deleted Record From UserMaster with Id" + uid;
                    cmd.CommandText = strDelete;
                    cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    valuesAfterOperation = "After Deleted Record From PSupplier with Id" + Request.QueryString["Id"];
                    strDelete = "DELETE FROM PSupplier WHERE SupplierId = ?";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@Id",Request.QueryString["Id"]);
                    cmd.CommandText = strDelete;
                    cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // Commit happens before the Selsalix entry and markers are written.
                    tran.Commit();

                    // dtMasterInfo comes from the first load and UpdateMaster has not filled
                    // NewValue, so every mapping with a non-empty old value differs from its ""
                    // new value and appears in the delete entry.
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");

                    WriteToSelsalixAuditLog("Logging out for Supplier Delete");
                    Response.Write("One Record Deleted !");
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "Deleted Supplier", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                }


            }
            catch (OdbcException odbcSQLEX)
            {
                // An ODBC error rolls back any deletes already run, and the message shows the
                // driver's error text.
                if (tran != null)
                {
                    tran.Rollback();
                }
                WriteToSelsalixAuditLog("Logging out for Supplier Delete with Exception");
                Response.Write("Can't Delete Record !" + odbcSQLEX.Message.ToString());
            }
            finally
            {
                conn.Close();
                Session.Remove("valuesBeforeOperation");
            }
            // lblErrorMsg is set only by the purchase check, so the opener refresh and close run
            // in every other case.
            if (lblErrorMsg.Text == "")
            {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }

        /// <summary>
        /// Writes a script that opens a 400 by 180 pixel window and then points it at the given
        /// address.
        /// </summary>
        private void GetScript(string contents)
        {
            string script = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=180,left=250,top=220');mywin.location.href='" + contents + "';mywin.focus();</script>";
            Response.Write(script);
        }

        /// <summary>
        /// Opens AddNew.aspx with Group=BRANCH and an empty ID; the group, type and class buttons
        /// differ only in the group name.
        /// </summary>
        private void btnAddBranch_Click(object sender, System.EventArgs e)
        {
            string str = "AddNew.aspx?Group=BRANCH&ID=";
            GetScript(str);
        }

        private void btnAddSupplierGroup_Click(object sender, System.EventArgs e)
        {
            string str = "AddNew.aspx?Group=SUPPLIERGROUP&ID=";
            GetScript(str);
        }

        private void btnAddSupplierType_Click(object sender, System.EventArgs e)
        {
            string str = "AddNew.aspx?Group=SUPPLIERTYPE&ID=";
            GetScript(str);
        }

        private void btnAddSupplierClass_Click(object sender, System.EventArgs e)
        {
            string str = "AddNew.aspx?Group=SUPPLIERCLASS&ID=";
            GetScript(str);
        }

        /// <summary>
        /// The area button uses its own page, AddNewArea.aspx.
        /// </summary>
        private void btnAddArea_Click(object sender, System.EventArgs e)
        {
            string str = "AddNewArea.aspx?Group=AREA&ID=";
            GetScript(str);
        }

        /// <summary>
        /// Writes a row holding only a description to the current month's SelsalixAuditLog_ table,
        /// creating that table first when it does not exist. Errors are logged and not rethrown, so
        /// an audit failure does not stop the operation that called it.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            string str = string.Empty;
            try
            {
                // The server builds the suffix from the four-digit year and the month, padding
                // months 1 to 9 with a leading zero, so the table name always ends in six digits.
                string YearMonth = smGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string strexists = smGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YearMonth + "'");
                // ReturnScaler's result is compared as text; "0" means no table of that name
                // exists, and the stored procedure is asked to create the month-wise
                // SelsalixAuditLog table.
                if (strexists == "0")
                {
                    str = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    smGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], str);
                }

                // The nine ? markers take the parameters below in order; ChangeDateTime is filled
                // by the server.
                str = "INSERT INTO SelsalixAuditLog_" + YearMonth + "(UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress, SessionId) VALUES (?, ?, getdate(), ?, ?, ?, ?, ?, ?, ?)";
                using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    using (OdbcCommand cmd = new OdbcCommand(str, conn))
                    {
                        cmd.Parameters.AddWithValue("@UserId", (String)Session["UserId"]);
                        cmd.Parameters.AddWithValue("@MasterId", Request.QueryString["Id"]);
                        // ControlName stores the page file name: Path.GetFileName turns
                        // "/app/SupplierDetails.aspx" into "SupplierDetails.aspx".
                        cmd.Parameters.AddWithValue("@ControlName", Path.GetFileName(Request.Path));
                        cmd.Parameters.AddWithValue("@ChangeDescription", ChangeDescription);
                        cmd.Parameters.AddWithValue("@OperationType", "");
                        cmd.Parameters.AddWithValue("@BeforeValue", "");
                        cmd.Parameters.AddWithValue("@AfterValue", "");
                        cmd.Parameters.AddWithValue("@IpAddress", (String)Session["IPAddress"]);
                        cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
            }

        }

        /// <summary>
        /// Same steps as the one-argument overload, but stores the given master id, operation type
        /// and before and after texts instead of blanks.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            string str = string.Empty;
            try
            {
                string YearMonth = smGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string strexists = smGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YearMonth + "'");

                if (strexists == "0")
                {
                    str = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    smGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], str);
                }

                str = "insert into SelsalixAuditLog_" + YearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(? , ? , getdate() , ? , ? , ? , ? , ? , ? , ? )";

                using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    using (OdbcCommand cmd = new OdbcCommand(str, conn))
                    {
                        cmd.Parameters.AddWithValue("@UserId", (String)Session["UserId"]);
                        cmd.Parameters.AddWithValue("@MasterId", MasterId);
                        cmd.Parameters.AddWithValue("@ControlName", Path.GetFileName(Request.Path));
                        cmd.Parameters.AddWithValue("@ChangeDescription", ChangeDescription);
                        cmd.Parameters.AddWithValue("@OperationType", OperationType);
                        cmd.Parameters.AddWithValue("@BeforeValue", OldValue);
                        cmd.Parameters.AddWithValue("@AfterValue", NewValue);
                        cmd.Parameters.AddWithValue("@IpAddress", (String)Session["IPAddress"]);
                        cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
            }

        }

        /// <summary>
        /// Builds a before and an after summary of changed mappings and writes them through the
        /// five-argument WriteToSelsalixAuditLog. For an existing supplier, an empty operation type
        /// is logged as Update with both sides, any other type gives a "_D_" entry holding only old
        /// values; a new supplier is logged as Insert with only new values.
        /// </summary>
        private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
        {
            StringBuilder sblogBefore = new StringBuilder();
            StringBuilder sblogAfter = new StringBuilder();
            try
            {
                if (Request.QueryString["Id"] != "")
                {
                    if (strOperationType.Trim() == "")
                    {
                        strOperationType = "Update";
                        for (int i = 0; i < MasterData.Rows.Count; i++)
                        {
                            if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                            {
                                // A mapping with a GroupId is labelled by its group, any other by
                                // its column name.
                                if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                                {
                                    sblogBefore.Append(MasterData.Rows[i]["GroupId"].ToString().Trim()).Append(":").Append(MasterData.Rows[i]["OldValue"].ToString().Trim()).Append(",");
                                    sblogAfter.Append(MasterData.Rows[i]["GroupId"].ToString().Trim()).Append(":").Append(MasterData.Rows[i]["NewValue"].ToString().Trim()).Append(",");
                                }
                                else
                                {
                                    sblogBefore.Append(MasterData.Rows[i]["ColumnName"].ToString().Trim()).Append(":").Append(MasterData.Rows[i]["OldValue"].ToString().Trim()).Append(",");
                                    sblogAfter.Append(MasterData.Rows[i]["ColumnName"].ToString().Trim()).Append(":").Append(MasterData.Rows[i]["NewValue"].ToString().Trim()).Append(",");
                                }
                            }
                        }

                        // With Name changed from A to B, the before text is
                        // "SupplierDetails_U_[Name:A," at this point and becomes
                        // "SupplierDetails_U_[Name:A]" after the closing step below.
                        if (sblogBefore.Length != 0) sblogBefore.Insert(0, "SupplierDetails_U_[");
                        if (sblogAfter.Length != 0) sblogAfter.Insert(0, "SupplierDetails_U_[");

                    }
                    else
                    {
                        sblogAfter.Clear();
                        for (int i = 0; i < MasterData.Rows.Count; i++)
                        {
                            if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                            {
                                if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                                {
                                    sblogBefore.Append(MasterData.Rows[i]["GroupId"].ToString().Trim()).Append(":").Append(MasterData.Rows[i]["OldValue"].ToString().Trim()).Append(",");
                                }
                                else
                                {
                                    sblogBefore.Append(MasterData.Rows[i]["ColumnName"].ToString().Trim()).Append(":").Append(MasterData.Rows[i]["OldValue"].ToString().Trim()).Append(",");
                                }
                            }
                        }

                        if (sblogBefore.Length != 0) sblogBefore.Insert(0, "SupplierDetails_D_[");
                    }
                }
                else
                {
                    strOperationType = "Insert";
                    sblogBefore.Clear();
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {

                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                sblogAfter.Append(MasterData.Rows[i]["GroupId"].ToString().Trim()).Append(":").Append(MasterData.Rows[i]["NewValue"].ToString().Trim()).Append(",");
                            }
                            else
                            {
                                sblogAfter.Append(MasterData.Rows[i]["ColumnName"].ToString().Trim()).Append(":").Append(MasterData.Rows[i]["NewValue"].ToString().Trim()).Append(",");
                            }
                        }
                    }

                    if (sblogAfter.Length != 0) sblogAfter.Insert(0, "SupplierDetails_I_[");
                }

                // The trailing comma is replaced by "]" to close the bracket.
                if (sblogBefore.Length > 0)
                {
                    sblogBefore.Remove(sblogBefore.Length - 1, 1);
                    sblogBefore.Append("]");
                }
                if (sblogAfter.Length > 0)
                {
                    sblogAfter.Remove(sblogAfter.Length - 1, 1);
                    sblogAfter.Append("]");
                }

                // Nothing is written when no mapping changed.
                if (sblogBefore.Length != 0 || sblogAfter.Length != 0)
                {
                    WriteToSelsalixAuditLog("", MasterId, sblogBefore.ToString(), sblogAfter.ToString(), strOperationType);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierDetails ASPX.CS, LogEntry function", ex.ToString());
            }
        }

        /// <summary>
        /// Writes one Selsalix audit row summarising changes grouped by table. Mappings are sorted
        /// by table; each table's changed values form a segment such as
        /// TABLE_U_[label:value;label:value], segments are joined with "&lt;&gt;", the before text
        /// holds old values and the after text new ones. Update, delete and insert entries are
        /// chosen as in LogEntry.
        /// </summary>
        private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
        {
            try
            {
                //Sort MasterTable
                DataView dv = MasterData.DefaultView;
                // Sorting keeps each table's mappings together, which the loops below rely on
                // because a segment is closed whenever the table name changes. ToTable returns a
                // copy, so the masking below leaves the caller's table untouched.
                dv.Sort = "TableName asc";
                DataTable dt = dv.ToTable();
                foreach (DataRow row in dt.Rows)
                {
                    // A changed password is logged with an empty old value and **** as the new
                    // one.
                    if (row["ColumnName"].ToString().Trim().ToUpper() == "PASSWORD" && row["OldValue"].ToString().Trim() != row["NewValue"].ToString().Trim())
                    {
                        row["OldValue"] = "";
                        row["NewValue"] = "****";
                    }
                }

                string previousTable = "";
                string currentTable = "";
                StringBuilder strBuilderInsert = new StringBuilder();
                StringBuilder strBuilderInsertValue = new StringBuilder();
                StringBuilder strBuilderUpdate = new StringBuilder();
                StringBuilder strBuilderUpdateValue = new StringBuilder();
                strBuilderUpdateValue.Clear();

                if (Request.QueryString["Id"] != "")
                {
                    if (strOperationType.Trim() == "")
                    {
                        strOperationType = "Update";
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            currentTable = dt.Rows[i]["TableName"].ToString().Trim();
                            // When the table name changes, the previous table's values are closed
                            // into a segment: a ContactPerson change from A to B in PSupplier,
                            // followed by a SUPPLIERDETAILS row, adds
                            // "PSupplier_U_[ContactPerson:A]<>" to the before text and
                            // "PSupplier_U_[ContactPerson:B]<>" to the after text.
                            if ((previousTable != "") && (previousTable.Trim().ToUpper() != currentTable.Trim().ToUpper()))
                            {
                                if (strBuilderUpdate.Length > 0)
                                {
                                    strBuilderUpdate.Remove(strBuilderUpdate.Length - 1, 1);
                                    strBuilderInsert.Append(previousTable).Append("_U_[").Append(strBuilderUpdate).Append("]<>");
                                    strBuilderUpdate.Clear();
                                }
                                if (strBuilderUpdateValue.Length > 0)
                                {
                                    strBuilderUpdateValue.Remove(strBuilderUpdateValue.Length - 1, 1);
                                    strBuilderInsertValue.Append(previousTable).Append("_U_[").Append(strBuilderUpdateValue).Append("]<>");
                                    strBuilderUpdateValue.Clear();
                                }
                            }

                            // Only mappings whose trimmed values differ contribute to the segment.
                            if (dt.Rows[i]["OldValue"].ToString().Trim() != dt.Rows[i]["NewValue"].ToString().Trim())
                            {
                                if (dt.Rows[i]["GroupId"].ToString().Trim() != "")
                                {
                                    strBuilderUpdate.Append(dt.Rows[i]["GroupId"].ToString().Trim()).Append(":").Append(dt.Rows[i]["OldValue"].ToString().Trim()).Append(";");
                                    strBuilderUpdateValue.Append(dt.Rows[i]["GroupId"].ToString().Trim()).Append(":").Append(dt.Rows[i]["NewValue"].ToString().Trim()).Append(";");
                                }
                                else
                                {
                                    strBuilderUpdate.Append(dt.Rows[i]["ColumnName"].ToString().Trim()).Append(":").Append(dt.Rows[i]["OldValue"].ToString().Trim()).Append(";");
                                    strBuilderUpdateValue.Append(dt.Rows[i]["ColumnName"].ToString().Trim()).Append(":").Append(dt.Rows[i]["NewValue"].ToString().Trim()).Append(";");
                                }
                            }

                            previousTable = currentTable;
                        }

                        // After the loop the last table's values are closed into the final
                        // segment.
                        if (strBuilderUpdate.Length > 0)
                        {
                            strBuilderUpdate.Remove(strBuilderUpdate.Length - 1, 1);
                            strBuilderInsert.Append(previousTable).Append("_I_[").Append(strBuilderUpdate).Append("]");
                        }
                        else
                        {
                            // When the last table had no changes, the trailing "<>" left by the
                            // previous segment is removed instead.
                            strBuilderInsert.Remove(strBuilderInsert.Length - 2, 2);
                        }
                        if (strBuilderUpdateValue.Length > 0)
                        {
                            strBuilderUpdateValue.Remove(strBuilderUpdateValue.Length - 1, 1);
                            strBuilderInsertValue.Append(previousTable).Append("_I_[").Append(strBuilderUpdateValue).Append("]");
                        }
                        else
                        {
                            strBuilderInsertValue.Remove(strBuilderInsertValue.Length - 2, 2);
                        }

                    }
                    else
                    {
                        // Delete entries record old values only: every table gets a segment, with
                        // empty brackets when nothing differed, and the after text stays empty.
                        strBuilderUpdateValue.Clear();
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            currentTable = dt.Rows[i]["TableName"].ToString().Trim();
                            if ((previousTable != "") && (previousTable.Trim().ToUpper() != currentTable.Trim().ToUpper()))
                            {
                                if (strBuilderUpdate.Length > 0)
                                {
                                    strBuilderUpdate.Remove(strBuilderUpdate.Length - 1, 1);
                                }
                                strBuilderInsert.Append(previousTable).Append("_D_[").Append(strBuilderUpdate).Append("]<>");
                                strBuilderUpdate.Clear();
                            }

                            if (dt.Rows[i]["OldValue"].ToString().Trim() != dt.Rows[i]["NewValue"].ToString().Trim())
                            {
                                if (dt.Rows[i]["GroupId"].ToString().Trim() != "")
                                {
                                    strBuilderUpdate.Append(dt.Rows[i]["GroupId"].ToString().Trim()).Append(":").Append(dt.Rows[i]["OldValue"].ToString().Trim()).Append(";");
                                }
                                else
                                {
                                    strBuilderUpdate.Append(dt.Rows[i]["ColumnName"].ToString().Trim()).Append(":").Append(dt.Rows[i]["OldValue"].ToString().Trim()).Append(";");
                                }
                            }
                            previousTable = currentTable;
                        }

                        if (strBuilderUpdate.Length > 0)
                        {
                            strBuilderUpdate.Remove(strBuilderUpdate.Length - 1, 1);
                        }
                        strBuilderInsert.Append(previousTable).Append("_D_[").Append(strBuilderUpdate).Append("]");
                    }
                }
                else
                {
                    // Insert entries record new values only, one segment per table, and the before
                    // text stays empty.
                    strOperationType = "Insert";
                    strBuilderUpdate.Clear();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        currentTable = dt.Rows[i]["TableName"].ToString().Trim();
                        if ((previousTable != "") && (previousTable.Trim().ToUpper() != currentTable.Trim().ToUpper()))
                        {
                            if (strBuilderUpdateValue.Length > 0)
                            {
                                strBuilderUpdateValue.Remove(strBuilderUpdateValue.Length - 1, 1);
                            }
                            strBuilderInsertValue.Append(previousTable).Append("_I_[").Append(strBuilderUpdateValue).Append("]<>");
                            strBuilderUpdateValue.Clear();
                        }

                        if (dt.Rows[i]["OldValue"].ToString().Trim() != dt.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (dt.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strBuilderUpdateValue.Append(dt.Rows[i]["GroupId"].ToString().Trim()).Append(":").Append(dt.Rows[i]["NewValue"].ToString().Trim()).Append(";");
                            }
                            else
                            {
                                strBuilderUpdateValue.Append(dt.Rows[i]["ColumnName"].ToString().Trim()).Append(":").Append(dt.Rows[i]["NewValue"].ToString().Trim()).Append(";");
                            }
                        }
                        previousTable = currentTable;
                    }

                    if (strBuilderUpdateValue.Length > 0)
                    {
                        strBuilderUpdateValue.Remove(strBuilderUpdateValue.Length - 1, 1);
                    }
                    strBuilderInsertValue.Append(previousTable).Append("_I_[").Append(strBuilderUpdateValue).Append("]");
                }


                // The row is written when either side has text.
                if (strBuilderInsert.Length != 0 || strBuilderInsertValue.Length != 0)
                {
                    WriteToSelsalixAuditLog("", MasterId, strBuilderInsert.ToString(), strBuilderInsertValue.ToString(), strOperationType);
                }

            }
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());

            }
        }
    }
}
