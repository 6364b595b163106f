/*
 * Shows one supplier in a form for viewing, adding, updating or deleting, and saves the changes
 * across the USERMASTER, SUPPLIERMASTER and SUPPLIERDETAILS tables. On first load with a non-empty
 * id, Page_Load reads the joined record into the controls. It also builds dtMasterInfo, which maps
 * each control to its table, column and group and holds the loaded old value; the table is kept in
 * ViewState. On save, btnUpdate_Click checks that the alias and ERP code are unique, then
 * UpdateMaster copies each control's text into NewValue, builds one row per table from its real
 * schema and runs the inserts or updates inside one ODBC transaction. Delete removes the detail,
 * supplier and user rows in one transaction, but only when PURCHASES has no row for the supplier.
 * The same mapping table feeds SelsalixAuditLogEntry, which writes a before/after summary into a
 * per-month audit table; buttons are enabled from a per-login role XML file.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;

public partial class SupplierDetails : System.Web.UI.Page
{
    private bool loginStatus;
    /// <summary>
    /// Reloaded from the "connectionstring" app setting on every Page_Load, because page fields do
    /// not survive between requests.
    /// </summary>
    private string strConn;
    /// <summary>
    /// Command used only on the postback path that reloads branch and area after Session["Return"]
    /// is set.
    /// </summary>
    private OdbcCommand cm;
    /// <summary>
    /// Login id taken from Session["LoginId"]; it forms the name of the role XML file read in
    /// Page_Load.
    /// </summary>
    private string strLoginId;
    /// <summary>
    /// Set from the loaded record's IsActive bit, and on save from chkActive, for the audit text
    /// written after the update.
    /// </summary>
    private bool IsActive;
    GenClass smGen = new GenClass();
    SupplierClass smSupplier = new SupplierClass();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Masked snapshot of the loaded fields. It is passed through Session["valuesBeforeOperation"]
    /// so the update and delete handlers can log it on a later request.
    /// </summary>
    private string valuesBeforeOperation = "";
    private string valuesAfterOperation = "";
    private Export exp = new Export();
    /// <summary>
    /// USERMASTER id of the supplier being edited. It is set from SUPPLIERMASTER.UserId on the
    /// first load and kept in ViewState, so delete can remove the matching user row on postback.
    /// </summary>
    private string uid = "";
    /// <summary>
    /// Maps each control to TableName, ColumnName, GroupId, ControlName, OldValue and NewValue. A
    /// fresh instance is built on every request, and saved handlers replace it with the copy kept
    /// in ViewState.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();

    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted SQL literal; for
    /// example O'Neil becomes O''Neil. A null value is returned as null, and when concatenated it
    /// adds nothing to the query.
    /// </summary>
    private static string SqlEscape(string value)
    {
        if (value == null)
            return null;
        return value.Replace("'", "''");
    }

    private void Page_Load(object sender, System.EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        // The user id found on the first load is kept in ViewState so postbacks (delete, update)
        // still know which USERMASTER row belongs to this supplier.
        if (ViewState["uid"] != null)
        {
            uid = (string)ViewState["uid"];
        }
        OdbcConnection cnn = new OdbcConnection(strConn);

        try
        {
            strLoginId = (string)Session["LoginId"];
            cnn.Open();
            // GroupId is filled only for the SUPPLIERDETAILS rows (BRANCH, AREA). ControlName must
            // match a control ID reachable by FindControl in UpdateMaster. NewValue stays empty
            // until a save copies the control values in.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            // Makes the area name box read-only in the browser; its text comes only from the
            // SUBGROUPMASTER lookup by area id.
            txtAreaName.Attributes.Add("readonly", "readonly");
            if (!Page.IsPostBack)
            {
                txtName.Focus();
                // Labels are set before fillCombo, which builds its prompt item from
                // lblBranch.Text.
                lblArea.Text = smGen.getLabelName("AREA");
                lblBranch.Text = smGen.getLabelName("BRANCH");
                fillCombo();
                // A missing id parameter gives null, which also differs from "", so only an
                // explicitly empty id selects add mode; any other value loads that supplier for
                // editing.
                if (Request.QueryString["id"] != "")
                {
                    OdbcCommand cmd = new OdbcCommand();
                    cmd.Connection = cnn;
                    // Appends "(CLOSED)" to the name of an inactive supplier. The join to
                    // SUPPLIERDETAILS can give one row per group, so DISTINCT is used and only the
                    // first row is read below.
                    cmd.CommandText = "SELECT DISTINCT CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + '(CLOSED)' end as NAME, "
                                   + " USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, SUPPLIERMASTER.Alias, SUPPLIERMASTER.ContactPerson, SUPPLIERMASTER.Transfer, "
                                   + " USERMASTER.Address, USERMASTER.Fax, USERMASTER.Password, SUPPLIERMASTER.UserId, USERMASTER.ERPCODE, USERMASTER.IsActive ,gstnumber "
                                   + "FROM USERMASTER INNER JOIN "
                                   + "SUPPLIERMASTER ON USERMASTER.Id = SUPPLIERMASTER.UserId "
                                   + "INNER JOIN SUPPLIERDETAILS ON SUPPLIERMASTER.Id = SUPPLIERDETAILS.SupplierId "
                                   + "Where SUPPLIERMASTER.Id = '" + SqlEscape(Request.QueryString["id"]) + "'";
                    // The reader must be closed before the same connection runs the area name
                    // scalar query further down.
                    OdbcDataReader dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        if (dr["Name"] != DBNull.Value)
                        {
                            txtName.Text = dr["Name"].ToString();
                        }
                        // Each field follows the same pattern: fill the control when the column is
                        // not DBNull, then record the loaded value as OldValue. DBNull.ToString()
                        // gives "", so a null column is recorded as an empty old value.
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", dr["Name"].ToString(), "" });
                        if (dr["Address"] != DBNull.Value)
                        {
                            txtAddress.Text = dr["Address"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", dr["Address"].ToString(), "" });
                        if (dr["Pin"] != DBNull.Value)
                        {
                            txtPin.Text = dr["Pin"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", dr["Pin"].ToString(), "" });
                        if (dr["TelePhone"] != DBNull.Value)
                        {
                            txtPhone.Text = dr["TelePhone"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", dr["TelePhone"].ToString(), "" });
                        if (dr["Fax"] != DBNull.Value)
                        {
                            txtFax.Text = dr["Fax"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", dr["Fax"].ToString(), "" });
                        // An empty or null login is shown as a single space, not as blank.
                        if (dr["Login"] != DBNull.Value && dr["Login"].ToString() != "")
                        {
                            txtLogin.Text = dr["Login"].ToString();  
                        }
                        else
                        {
                            txtLogin.Text = " ";
                        }
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Login", "", "txtLogin", dr["Login"].ToString(), "" });
                        // The password is never put into the box, only masked. Its OldValue is
                        // recorded as empty, so the password column is written on save only when
                        // something is typed into the box.
                        if (dr["Password"] != DBNull.Value)
                        {
                            txtPassword.TextMode = TextBoxMode.Password;
                        }
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Password", "", "txtPassword", "", "" });
                        if (dr["EmailId"] != DBNull.Value)
                        {
                            txtEmail.Text = dr["EmailId"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", dr["EmailId"].ToString(), "" });
                        if (dr["ContactPerson"] != DBNull.Value)
                        {
                            txtContactPerson.Text = dr["ContactPerson"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERMASTER", "ContactPerson", "", "txtContactPerson", dr["ContactPerson"].ToString(), "" });
                        if (dr["Alias"] != DBNull.Value)
                        {
                            txtAlias.Text = dr["Alias"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERMASTER", "Alias", "", "txtAlias", dr["Alias"].ToString(), "" });
                        if (dr["ERPCode"] != DBNull.Value)
                        {
                            txtERPCode.Text = dr["ERPCode"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", dr["ERPCode"].ToString(), "" });
                        if (dr["UserID"] != DBNull.Value)
                        {
                            uid = dr["UserID"].ToString();
                            ViewState["uid"] = uid;
                        }
                        if (dr["gstnumber"] != DBNull.Value)
                        {
                            txtGSTNumber.Text = dr["gstnumber"].ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "gstnumber", "", "txtGSTNumber", dr["gstnumber"].ToString(), "" });
                        // Transfer is recorded as "1" or "0" to match the '1'/'0' that
                        // UpdateMaster stores for a checked or unchecked checkbox; when Transfer
                        // is DBNull, no mapping row is added for it.
                        if (dr["Transfer"] != DBNull. Value )
                        {
                            string strT = dr["Transfer"].ToString();
                            if(strT != "0")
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
                        // The direct cast needs IsActive to be a non-null bit; the active flag is
                        // recorded as "1" or "0" in the same way as Transfer.
                        IsActive = (bool)dr["IsActive"];
                        if (IsActive == true )
                        {
                            chkActive.Checked = true;
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "1", "" });
                        }
                        else
                        {
                            chkActive.Checked = false;
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "0", "" });
                        }
                    }
                    dr.Close();
                    lblMode.Text = "Update : " + txtName.Text;
                    // Selects the supplier's current BRANCH sub-group and records it as the old
                    // value of ddlBranch, so a save that leaves the branch alone writes no
                    // SUPPLIERDETAILS change for it.
                    ddlBranch.SelectedValue = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='BRANCH' and SupplierId='" + SqlEscape(Request.QueryString["id"]) + "'");
                    dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "BRANCH", "ddlBranch", ddlBranch.SelectedValue, "" });

                    // The area id is put in Session["AreaViewId"] and the hidden id box; the name
                    // is then looked up in SUBGROUPMASTER for display.
                    Session["AreaViewId"] = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='AREA' and SupplierId='" + SqlEscape(Request.QueryString["id"]) + "'");
                    txtAreaID.Text = (string)Session["AreaViewId"];
                    cmd = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID='" + Session["AreaViewId"] + "'", cnn);
                    object obj = cmd.ExecuteScalar();
                    // The AREA mapping row is added only when the area id resolves to a name.
                    // Without that row, UpdateMaster has no AREA entry for SUPPLIERDETAILS and
                    // sets no AreaId on USERMASTER.
                    if (obj != null && obj != DBNull.Value)
                    {
                        txtAreaName.Text = obj.ToString();
                        dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "AREA", "txtAreaID", txtAreaID.Text, "" });
                    }
                    // Password is written as "****" so the audit text never holds it.
                    valuesBeforeOperation = "Before Changes In SupplierDetails Record with Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin="
                        + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password="
                        + "****" + ",Email=" + txtEmail.Text + ",Contact Person=" + txtContactPerson.Text + ",Alias=" + txtAlias.Text + ",ERPCode=" + txtERPCode.Text + ",Uid=" + uid;
                    // Passed through the session because the update and delete handlers run on a
                    // later request and log this text before changing anything.
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;
                    // Saving the mapping in ViewState is what lets UpdateMaster compare the loaded
                    // values with the posted ones.
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                }

                else
                {
                    // Add mode: no record to delete, and the update button becomes the add button.
                    btnDelete.Visible = false;
                    btnUpdate.Text = "Add";
                    lblMode.Text = "Add: New ";

                    // Same mappings as edit mode but with empty old values, so every control left
                    // non-empty counts as changed and is inserted.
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

                    // Branch and area rows carry GroupId so that UpdateMaster creates one
                    // SUPPLIERDETAILS row for each group.
                    dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "BRANCH", "ddlBranch", "", "" });
                    dtMasterInfo.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "AREA", "txtAreaID", "", "" });
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                    // Single spaces, not empty strings: btnUpdate_Click substitutes uid only when
                    // these boxes are exactly empty.
                    txtLogin.Text = " ";
                    txtPassword.Text = " ";
                }
            }
            else
            {
                if (Session["Return"] != null)
                {
                    // When Session["Return"] is true on a postback, the branch list and area are
                    // reloaded from the database; the flag is then cleared so this happens once.
                    if ((bool)Session["Return"] == true)
                    {
                        fillCombo();
                        if (Request.QueryString["id"] != "")
                        {
                            ddlBranch.SelectedValue = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='BRANCH' and SupplierId='" + SqlEscape(Request.QueryString["id"]) + "'");
                            Session["AreaViewId"] = smGen.AssignToDropDown(strConn, "SUPPLIERDETAILS where groupID='AREA' and SupplierId='" + SqlEscape(Request.QueryString["id"]) + "'");

                            txtAreaID.Text = (string)Session["AreaViewId"];
                            cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID='" + Session["AreaViewId"] + "'", cnn);
                            object obj = cm.ExecuteScalar();
                            if (obj != null && obj != DBNull.Value)
                            {
                                txtAreaName.Text = obj.ToString();
                            }
                        }
                        Session["Return"] = null;
                    }
                }
            }

            // In add mode the session area id follows whatever is in the area id box on each
            // request.
            if (Request.QueryString["id"] == "")
            {
                Session["AreaViewId"] = txtAreaID.Text;
            }

            //check user roles for rendering webpages dynamically    
            XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            // Whitespace nodes are skipped so only real text values reach lbNodes.
            reader.WhitespaceHandling = WhitespaceHandling.None;
            XmlDocument doc = new XmlDocument();
            // The file is named after the login id under treeimgs. If it is missing or malformed
            // the exception is not an OdbcException, so the catch below does not take it.
            doc.Load(reader);
            reader.Close();
            XmlNode xnod = doc.DocumentElement;
            // Flattens every text value in the role document into lbNodes; each one is then
            // matched against the fixed permission strings below.
            AddWithChildren(xnod, 1);
            // Buttons are enabled only by a matching permission string. The update button serves
            // both modes, so "Supplier - Update" enables it only when editing and "Supplier - Add"
            // only when adding.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "Supplier - AddBranch":
                        btnAddBranch.Enabled = true;
                        break;
                    case "Supplier - Update":
                        if (Request.QueryString["id"] != "")
                            btnUpdate.Enabled = true;
                        break;
                    case "Supplier - Add":
                        if (Request.QueryString["id"] == "")
                            btnUpdate.Enabled = true;
                        break;
                    case "Supplier - AddArea":
                        btnAddArea.Enabled = true;
                        break;
                    case "Supplier - Delete":
                        btnDelete.Enabled = true;
                        break;
                }
            }
            // An expiry date in the past, Expires = 0 and no-cache make the browser fetch the page
            // again instead of showing a stored copy.
            Response.Buffer = true;
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        catch (OdbcException erroracs)
        {
            // Only ODBC errors are logged here; the finally block closes the connection whatever
            // happened.
            exp.WriteToLog("SupplierDetails.aspx.cs :Page_Load()", erroracs.ToString());
        }
        finally
        {
            if (cnn.State == System.Data.ConnectionState.Open)
                cnn.Close();
        }

    }

    /// <summary>
    /// Walks the XML tree depth first, starting at the node it is given. Element nodes have a null
    /// Value, so only text-bearing nodes (text, CDATA, comments) are added to lbNodes. intLevel
    /// grows by one per level of nesting.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strValue;

        string strPrefix = new string(' ', 2 * intLevel);

        if (xnod.Value != null)
        {
            strValue = xnod.Value;
            lbNodes.Items.Add(strValue);
        }

        // Only element nodes are descended into; attributes are iterated but not recursed into or
        // added.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attColl = xnod.Attributes;
            foreach (XmlNode attr in attColl)
            {
                strPrefix = new string(' ', 2 * (intLevel + 1));
            }

            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking;

                // Children are visited in document order, so lbNodes keeps the file's order.
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }


    #region Web Form Designer generated code
    /// <summary>
    /// Handlers are wired in InitializeComponent before base.OnInit, so they are attached before
    /// Load and the click events fire.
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
        this.btnAddBranch.Click += new System.EventHandler(this.btnAddBranch_Click);
        this.btnAddArea.Click += new System.EventHandler(this.btnAddArea_Click);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// Saves the form. Add or update is chosen by the Id query value. The alias and ERP code must
    /// be free, or an error label is set and nothing is written. Audit entries are written before
    /// and after UpdateMaster, and the popup refreshes its opener and closes only when UpdateMaster
    /// reports success.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        // ID "0" and operation '0' mean add; a non-empty Id switches to '1' (update) with that
        // supplier id.
        string ID = "0";
        char intOperationType = '0';
        string loginid = txtLogin.Text;
        string pass = txtPassword.Text;
        string strQuery = "";

        bool boolSucessFlag = true;
        // An empty login falls back to uid; loginid is used only in the after-change audit text.
        if (loginid == "")
        {
            loginid = uid;
        }
        if (pass == "")
        {
            pass = uid;
        }
        if (Request.QueryString["Id"] != "")
        {
            intOperationType = '1';
            ID = Request.QueryString["Id"];
        }
        // When adding, any supplier with the same trimmed alias blocks the save; when updating,
        // the supplier's own row is excluded by id. An empty alias matches any other supplier
        // stored with an empty alias.
        if (intOperationType == '0')
        {
            strQuery = "SELECT ID FROM SUPPLIERMASTER WHERE ALIAS='" + SqlEscape(txtAlias.Text.Trim()) + "'";
        }
        else
        {
            strQuery = "SELECT ID FROM SUPPLIERMASTER WHERE ALIAS='" + SqlEscape(txtAlias.Text.Trim()) + "' AND ID <> '" + SqlEscape(ID) + "'";
        }
        // Both readers stay open until the end of the handler and are closed there.
        OdbcDataReader odrAlias = smGen.SearchRecord(strConn, strQuery);

        if (intOperationType == '0')
        {
            // Checks the ERP code among USERMASTER rows with type '5'. On update, the subquery
            // excludes the user row linked to this supplier.
            strQuery = "SELECT ID FROM USERMASTER WHERE ERPCODE='" + SqlEscape(txtERPCode.Text.Trim()) + "' and type = '5'";
        }
        else
        {
            strQuery = "SELECT ID FROM USERMASTER WHERE ERPCODE='" + SqlEscape(txtERPCode.Text.Trim()) + "' and type = '5' AND ID <> (SELECT USERID FROM SUPPLIERMASTER WHERE ID='" + SqlEscape(ID) + "')";
        }
        OdbcDataReader odrERPCode = smGen.SearchRecord(strConn, strQuery);

        if (chkActive.Checked == true)
        {
            IsActive = true;
        }
        else
        {
            IsActive = false;
        }
        // Alias is checked first, so when both clash only the alias message is shown.
        if (odrAlias.HasRows)
        {
            lblErrorMsg.Text = "Alias Already Exist";
        }
        else if (odrERPCode.HasRows)
        {
            lblErrorMsg.Text = "ERPCode Already Exist";
        }
        else
        {
            if (intOperationType == '0')
            {
                WriteToSelsalixAuditLog("Logging in for Supplier Add");
            }
            else
            {
                WriteToSelsalixAuditLog("Logging in for Supplier Update");
            }

            // Logs the masked before-snapshot taken at load time. This page sets that session
            // entry only in edit mode, so in add mode the value read here is whatever the session
            // holds, possibly null.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            // UpdateMaster returns false only when it catches an exception, and then its
            // transaction has been rolled back.
            boolSucessFlag = UpdateMaster();
            
            // After-text uses the fields as posted, with the password masked.
            valuesAfterOperation = "After Updated Record From SupplierDetails with SupplierId=" + uid + ",Name="
                 + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text.Trim() + ",Phone=" + txtPhone.Text.Trim() + ",Fax=" 
                 + txtFax.Text.Trim() + ",LoginId=" + loginid + ",Password=" + "****" + ",Email="
                 + txtEmail.Text.Trim() + ",Contact Person=" + txtContactPerson.Text.Trim() + ",Alias" + txtAlias.Text + ",ERPCode" + txtERPCode.Text + ",IsActive" + IsActive + ""; 
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation , DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            
            if (boolSucessFlag == true)
            {
                if (intOperationType == '0')
                {
                    WriteToSelsalixAuditLog("Logging out for Supplier Add");
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging out for Supplier Update");
                }
                // On success the opener page's btnSelectedRecord is clicked, to refresh it, and
                // this popup closes itself.
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
            else
            {
                // A failed save still gets the after-text logged above, followed by this error
                // entry.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of Supplier master" , DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                if (intOperationType == '0')
                {
                    WriteToSelsalixAuditLog("Logging out for Supplier Add with Exception.");
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging out for Supplier Update with Exception.");
                }
            }
        }

        // Readers and the session snapshot are released on every path, including the duplicate
        // alias and ERP code paths.
        odrAlias.Close();
        odrERPCode.Close();
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Builds and runs the SQL for a save in four steps. It copies each mapped control's posted
    /// value into NewValue, finds the user and supplier ids, builds a row per table shaped by that
    /// table's real columns, then runs an insert or update for each row in one transaction and
    /// audits the result. It returns false only when an exception is caught.
    /// </summary>
    private bool UpdateMaster()
    {
        bool boolSucessFlag = true;
        string strControlName = string.Empty;
        string strTableName = string.Empty;
        string strQuery = string.Empty;
        DataSet dsMasterInfo = new DataSet();
        DataTable dtTableRows = new DataTable();

        string strCols = string.Empty;
        string strVals = string.Empty;
        string strChanges = string.Empty;
        string strLogValue = string.Empty;
        string strChangedColumns = string.Empty;
        string strNewValue = string.Empty;
        int intID = 0;
        int intSupplierId = 0;
        string strUID = string.Empty;
        string strSupplierId = string.Empty;
        string strMasterColumnWithBlankvalues = string.Empty;
        string strColName = string.Empty;
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction transaction = null;
        OdbcConnection cnn = new OdbcConnection();
        cnn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            // Without the ViewState mapping nothing is written and only the error label is set.
            if (ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                // Controls are found by ID on the page. A TextBox gives its text, a CheckBox gives
                // '1' or '0' (stored as "1" or "0" in the string column), and a DropDownList gives
                // its selected value. A mapping whose control is not found keeps its earlier
                // NewValue.
                for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                {
                    strControlName = dtMasterInfo.Rows[i]["ControlName"].ToString();
                    Control c = FindControl(strControlName);
                    if (c != null)
                    {
                        if (c is TextBox)
                        {
                            TextBox tb = (TextBox)c;
                            dtMasterInfo.Rows[i]["NewValue"] = tb.Text;
                        }
                        else if (c is CheckBox)
                        {
                            CheckBox cb = (CheckBox)c;
                            if (cb.Checked)
                            {
                                dtMasterInfo.Rows[i]["NewValue"] = '1';
                            }
                            else
                            {
                                dtMasterInfo.Rows[i]["NewValue"] = '0';
                            }
                        }
                        else if (c is DropDownList)
                        {
                            DropDownList ddl = (DropDownList)c;
                            dtMasterInfo.Rows[i]["NewValue"] = ddl.SelectedValue;
                        }
                    }
                }
                // Editing: the user id is read from the supplier row. Adding: the ids come from
                // GetIntID on MAX(ID) of each table, padded to 15 digits; for example 42 becomes
                // "000000000000042".
                if (Request.QueryString["Id"] != "")
                {
                    strSupplierId = Request.QueryString["Id"].ToString();
                    strQuery = "select UserId from Suppliermaster where id='" + SqlEscape(strSupplierId) + "'";
                    strUID = smGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                }
                else
                {
                    strQuery = "select MAX(ID) from USERMASTER";
                    intID = smGen.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                    strUID = intID.ToString().Trim().PadLeft(15, '0');
                    strQuery = "select MAX(ID) from SUPPLIERMASTER";
                    intSupplierId = smGen.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                    strSupplierId = intSupplierId.ToString().Trim().PadLeft(15, '0');
                }
                // ToTable(true, ...) gives each distinct TableName once, so each table gets
                // exactly one DataTable in dsMasterInfo.
                DataTable dtTables = dtMasterInfo.DefaultView.ToTable(true, new string[] { "TableName" });
                for (int j = 0; j < dtTables.Rows.Count; j++)
                {
                    strTableName = dtTables.Rows[j][0].ToString().ToUpper();
                    DataRow[] dtTableValues = dtMasterInfo.Select("TableName = '" + strTableName + "'");
                    // The column list comes from INFORMATION_SCHEMA, so every row built below has
                    // one string column per real database column. Columns no mapping fills stay
                    // DBNull, and DBNull.ToString() reads as empty later.
                    strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName + "'";
                    DataSet dsColumns = smGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],"", strQuery);

                    dtTableRows = new DataTable();
                    dtTableRows.TableName = strTableName;
                    for (int k = 0; k < dsColumns.Tables[0].Rows.Count; k++)
                    {
                        dtTableRows.Columns.Add(dsColumns.Tables[0].Rows[k]["COLUMN_NAME"].ToString());
                    }

                    if (dtTableValues.Length >= 1)
                    {
                        // Detail tables get one row per changed mapping, carrying that mapping's
                        // GroupId and the supplier id. For example, changing only the branch gives
                        // one SUPPLIERDETAILS row with GroupId BRANCH and the new SubGroupId; an
                        // unchanged group gives no row.
                        if (strTableName.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow dr in dtTableValues)
                            {
                                strColName = dr["ColumnName"].ToString();
                                if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                {
                                    DataRow drData = dtTableRows.NewRow();
                                    drData[strColName] = dr["NewValue"].ToString();
                                    drData["GroupId"] = dr["GroupId"].ToString();
                                    drData["SupplierId"] = strSupplierId;
                                    dtTableRows.Rows.Add(drData);
                                }
                            }
                        }
                        else
                        {
                            // Master tables get a single row holding every changed column.
                            DataRow drData = dtTableRows.NewRow();
                            // USERMASTER always takes AreaId and BranchId from the AREA and BRANCH
                            // mappings' new values, changed or not, and Type '5'.
                            if (strTableName.ToUpper() == "USERMASTER")
                            {
                                DataRow[] drArea = dtMasterInfo.Select("GroupId = 'AREA'");
                                if (drArea.Length >= 1)
                                {
                                    drData["AreaId"] = drArea[0]["NewValue"].ToString();
                                }
                                DataRow[] drBranch = dtMasterInfo.Select("GroupId = 'BRANCH'");
                                if (drBranch.Length >= 1)
                                {
                                    drData["BranchId"] = drBranch[0]["NewValue"].ToString();
                                }
                                drData["Type"] = '5';
                            }
                            foreach (DataRow dr in dtTableValues)
                            {
                                strColName = dr["ColumnName"].ToString();
                                // Key columns receive the ids worked out above instead of a posted
                                // value.
                                if (strTableName.ToUpper() == "USERMASTER" && strColName.ToUpper() == "ID")
                                {
                                    drData[strColName] = strUID;
                                }
                                else if ((strTableName.ToUpper() == "SUPPLIERMASTER" && strColName.ToUpper() == "ID") || strColName.ToUpper() == "SUPPLIERID")
                                {
                                    drData[strColName] = strSupplierId;
                                }
                                else if (strTableName.ToUpper() == "USERMASTER" && strColName.ToUpper() == "NAME")
                                {
                                    string name = dr["NewValue"].ToString();
                                    if (name.Contains("(CLOSED)"))
                                    {
                                        name = name.Substring(0, (name.Length - 8));
                                    }
                                    drData[strColName] = name;
                                }
                                else if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                {
                                    drData[strColName] = dr["NewValue"].ToString();
                                }
                            }
                            dtTableRows.Rows.Add(drData);
                        }
                    }
                    // The table is added even with no rows; the execution loop then has nothing to
                    // run for it.
                    dsMasterInfo.Tables.Add(dtTableRows);
                }
                cnn.Open();
                // All statements below share cmd and this transaction. Calls through smGen and
                // areaObj take a connection string, so they run on their own connection, outside
                // this transaction.
                transaction = cnn.BeginTransaction(IsolationLevel.ReadUncommitted);
                cmd.Connection = cnn;
                cmd.Transaction = transaction;
                for (int i = 0; i < dsMasterInfo.Tables.Count; i++)
                {
                    for (int j = 0; j < dsMasterInfo.Tables[i].Rows.Count; j++)
                    {
                        // Column list, value list, update set list and log text are rebuilt for
                        // every row.
                        strCols = string.Empty; strVals = string.Empty; strNewValue = string.Empty; strLogValue = "";
                        strQuery = string.Empty;
                        for (int k = 0; k < dsMasterInfo.Tables[i].Columns.Count; k++)
                        {
                            // USERMASTER.ID and any USERID column get the user id in the insert
                            // lists only. Keys are never put into the update set list, so an
                            // update cannot change them.
                            if ((dsMasterInfo.Tables[i].TableName.ToUpper() == "USERMASTER" && dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "ID") || dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "USERID")
                            {
                                strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                strVals = strVals + "'" + strUID + "',";
                                if (dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() != "ID")
                                {
                                    if (!strChangedColumns.Contains(dsMasterInfo.Tables[i].Columns[k].ColumnName))
                                    {
                                        strChangedColumns = strChangedColumns + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                        strChanges = strChanges + "'" + strUID + "',";
                                    }
                                }
                            }
                            else if ((dsMasterInfo.Tables[i].TableName.ToUpper() == "SUPPLIERMASTER" && dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "ID") || dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "SUPPLIERID")
                            {
                                strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                strVals = strVals + "'" + SqlEscape(strSupplierId) + "',";
                                if (dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() != "ID")
                                {
                                    if (!strChangedColumns.Contains(dsMasterInfo.Tables[i].Columns[k].ColumnName))
                                    {
                                        strChangedColumns = strChangedColumns + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                        strChanges = strChanges + "'" + strSupplierId + "',";
                                    }
                                }
                            }
                            else if (dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                            {
                                strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                strVals = strVals + "getdate()" + ",";
                                strNewValue = strNewValue + dsMasterInfo.Tables[i].Columns[k].ColumnName + " = getdate()" + ",";
                            }
                            else if (Request.QueryString["Id"] != "" && dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "EDITEDBY")
                            {
                                strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                strVals = strVals + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "'" + ",";
                                strNewValue = strNewValue + dsMasterInfo.Tables[i].Columns[k].ColumnName + " = '" + Session.SessionID + "|" + (string)Session["UserId"] + "'" + ",";
                            }
                            else if (Request.QueryString["Id"] == "" && dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                            {
                                strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                strVals = strVals + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "'" + ",";
                            }
                            else if (Request.QueryString["Id"] == "" && dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDDATE")
                            {
                                strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                strVals = strVals + "getdate()" + ",";
                            }
                            else if (Request.QueryString["Id"] != "" && dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDBY")
                            {
                                strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                strVals = strVals + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "'" + ",";
                            }
                            else if (Request.QueryString["Id"] != "" && dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDDATE")
                            {
                                strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                strVals = strVals + "getdate()" + ",";
                            }
                            else if (Request.QueryString["Id"] != "" && dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEFLAG")
                            {
                                strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                strVals = strVals + "'" + '1' + "'" + ",";
                            }
                            else if (dsMasterInfo.Tables[i].Rows[j][k].ToString() != "")
                            {
                                string strTemp = dsMasterInfo.Tables[i].Rows[j][k].ToString();

                                strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                strVals = strVals +  "'" + SqlEscape(strTemp) + "'" + ",";
                                strLogValue = strLogValue + dsMasterInfo.Tables[i].Columns[k].ColumnName + " : " + (dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "PASSWORD" ? "****" : strTemp) + ",";
                                strNewValue = strNewValue + dsMasterInfo.Tables[i].Columns[k].ColumnName + " = '" + SqlEscape(strTemp) + "',";
                            }
                            else
                            {
                                strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                strMasterColumnWithBlankvalues = smGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                strMasterColumnWithBlankvalues = strMasterColumnWithBlankvalues.ToUpper();
                                // Adding a leading and a trailing comma makes the match below a
                                // whole-name match; for example "PIN,FAX" becomes ",PIN,FAX,",
                                // which matches ",FAX," but not ",AX,".
                                if (!strMasterColumnWithBlankvalues.StartsWith(","))
                                {
                                    strMasterColumnWithBlankvalues = "," + strMasterColumnWithBlankvalues;
                                }
                                if (!strMasterColumnWithBlankvalues.EndsWith(","))
                                {
                                    strMasterColumnWithBlankvalues = strMasterColumnWithBlankvalues + ",";
                                }
                                if (strMasterColumnWithBlankvalues.Contains("," + dsMasterInfo.Tables[i].Columns[k].ColumnName.ToUpper() + ","))
                                {
                                    string strTemp = dsMasterInfo.Tables[i].Rows[j][k].ToString();
                                    strCols = strCols + dsMasterInfo.Tables[i].Columns[k].ColumnName + ",";
                                    strVals = strVals + "'" + strTemp + "'" + ",";
                                    strLogValue = strLogValue + dsMasterInfo.Tables[i].Columns[k].ColumnName + " : " + strTemp + ",";
                                }
                            }
                        }
                        // Each list was built with a comma after every item, so the last character
                        // is dropped.
                        if (strCols.Length > 0)
                        {
                            strCols = strCols.Substring(0, strCols.Length - 1);
                        }
                        if (strVals.Length > 0)
                        {
                            strVals = strVals.Substring(0, strVals.Length - 1);
                        }
                        if (strNewValue.Length > 0)
                        {
                            strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                        }
                        if (strLogValue.Length > 0)
                        {
                            strLogValue = strLogValue.Substring(0, strLogValue.Length - 1);
                        }
                        strQuery = string.Empty;

                        // Editing a detail table: the (supplier id, group) pair is counted first,
                        // then inserted when absent or updated in place when present.
                        if (Request.QueryString["Id"] != "")
                        {
                            if (dsMasterInfo.Tables[i].TableName.ToUpper().Contains("DETAILS"))
                            {
                                string strCount = "";
                                strQuery = "select count(*) from " + dsMasterInfo.Tables[i].TableName + " where supplierid ='" + SqlEscape(Request.QueryString["Id"].ToString()) + "' and groupid = '" + dsMasterInfo.Tables[i].Rows[j]["GroupId"].ToString() + "'";
                                cmd.CommandText = strQuery;
                                cmd.CommandTimeout = 0;
                                object objCount = cmd.ExecuteScalar();
                                if (objCount != null && objCount != DBNull.Value)
                                {
                                    strCount = objCount.ToString();
                                }
                                strQuery = string.Empty;
                                if (strCount == "0")
                                {
                                    if (strCols != "")
                                    {
                                        strQuery = "Insert into " + dsMasterInfo.Tables[i].TableName + " (" + strCols + ") " + "Values(" + strVals + ") ";
                                    }                        
                                }
                                else
                                {
                                    if (strNewValue != "")
                                    {
                                        strQuery = "Update " + dsMasterInfo.Tables[i].TableName + " set " + strNewValue + " where supplierid='" + SqlEscape(Request.QueryString["Id"].ToString()) + "' and groupid = '" + dsMasterInfo.Tables[i].Rows[j]["GroupId"].ToString() + "'";
                                    }
                                }
                            }
                            else
                            {
                                // Editing a master table: it is updated by key, USERMASTER by the
                                // user id and any other table by the query Id. A row with nothing
                                // in its set list produces no statement.
                                if (strNewValue != "")
                                {
                                    if (dsMasterInfo.Tables[i].TableName.ToUpper() == "USERMASTER")
                                    {
                                        strQuery = "Update " + dsMasterInfo.Tables[i].TableName + " set " + strNewValue + " where Id='" + strUID + "'";
                                    }
                                    else
                                    {
                                        strQuery = "Update " + dsMasterInfo.Tables[i].TableName + " set " + strNewValue + " where Id='" + SqlEscape(Request.QueryString["Id"].ToString()) + "'";                                    
                                    }
                                } 
                            }
                        }
                        else
                        {
                            // Adding: every row with at least one column is inserted.
                            if (strCols != "")
                            {
                                strQuery = "Insert into " + dsMasterInfo.Tables[i].TableName + " (" + strCols + ") " + "Values(" + strVals + ") ";
                            }
                        }
                        // Each statement that has a logged value is followed by an auditlog insert
                        // in the same transaction, so both are kept or rolled back together.
                        if (strQuery != "")
                        {
                            cmd.CommandText = strQuery;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                            if(strLogValue != "")
                            {
                                strLogValue = "Insert " + dsMasterInfo.Tables[i].TableName + " through SupplierDetails page with values," + strLogValue;
                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + SqlEscape(strLogValue) + "',convert(varchar,getdate(),120))";
                                cmd.CommandText = strQuery;
                                cmd.ExecuteNonQuery();
                            }
                            strQuery = string.Empty;
                        }
                    }
                }
                // The commit comes before the per-month audit entry, which runs on its own
                // connection and records the supplier id (in add mode, the padded new id).
                transaction.Commit();
                if (cnn.State == System.Data.ConnectionState.Open)
                    cnn.Close();
                SelsalixAuditLogEntry(dtMasterInfo, strSupplierId, "");
                strQuery = string.Empty;
            }
            else
            {
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog("SupplierDetails ASPX.CS, UpdateMaster function", exc.ToString());
            exp.WriteToLog("SupplierDetails ASPX.CS, UpdateMaster function", strQuery);
            boolSucessFlag = false;
            if (transaction != null)
            {
                transaction.Rollback();
            }
            lblErrorMsg.Text = "Error while updating data,please contact admin.";
        }
        return boolSucessFlag;
    }

    /// <summary>
    /// Closes the popup without saving and drops the before-snapshot so a later save does not log
    /// it.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }
    /// <summary>
    /// Binds the BRANCH sub-groups (text Name, value id) and puts a prompt first. The prompt drops
    /// the last two characters of the branch label; for example a label "Branch :" gives "Select
    /// Branch". The label must therefore be set and at least two characters long before this runs.
    /// </summary>
    private void fillCombo()
    {
        ddlBranch.DataSource = smGen.FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRANCH'");
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "id";
        ddlBranch.DataBind();
        ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
    }

    /// <summary>
    /// Deletes the supplier only when PURCHASES has no row for it. SupplierDetails, SupplierMaster
    /// and then UserMaster (by the ViewState uid) are removed in that order in one transaction,
    /// then the opener is refreshed and the popup closed.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        OdbcConnection cnn = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction transaction = null;
        lblErrorMsg.Text = "";
        try
        {

            // The CASE turns the purchase count into 1 (referenced) or 0, which int.Parse reads as
            // the flag.
            int intVal = int.Parse(smGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CASE WHEN (SELECT count(*) FROM PURCHASES WHERE SupplierId = '" + SqlEscape(Request.QueryString["Id"]) + "' ) > 0 THEN 1" + "	ELSE 0 END"));
            if (intVal == 1)
            {
                // A referenced supplier is kept, and the non-empty label stops the window from
                // closing at the end.
                lblErrorMsg.Text = "Supplier Already Exist in Other Tables.";
            }
            else
            {
                WriteToSelsalixAuditLog("Logging in for Supplier Delete");
                cnn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                cnn.Open();
                transaction = cnn.BeginTransaction();
                cmd.Connection = cnn;
                cmd.Transaction = transaction;
                
                // Audit entries go through areaObj on their own connection, so they are not part
                // of this transaction and are kept even when it rolls back.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"] , DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // Detail rows are deleted first, then the supplier row, then the user row they
                // point to.
                string strQuery = "DELETE FROM SupplierDetails WHERE SupplierId='" + SqlEscape(Request.QueryString["Id"]) + "'";
                valuesAfterOperation = "After Deleted Record From SupplierDetails with Supplierid" + Request.QueryString["Id"];
                
                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation , DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"] , DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                strQuery = "DELETE FROM SupplierMaster WHERE Id='" + SqlEscape(Request.QueryString["Id"]) + "'";
                valuesAfterOperation = "After Deleted Record From SupplierMaster with Id" + Request.QueryString["Id"];
                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation , DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"] , DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                strQuery = "DELETE FROM UserMaster WHERE Id='" + uid + "'";
                valuesAfterOperation = "After Deleted Record From UserMaster with Id" + uid;
                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation , DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                transaction.Commit();
                // The loaded mapping is reused for the audit. Its NewValue column was never filled
                // on this request, so every field with a non-empty old value appears in the delete
                // summary.
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
                WriteToSelsalixAuditLog("Logging out for Supplier Delete");
                Response.Write("One Record Deleted !");
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted Supplier" ,DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }
        }
        catch (OdbcException excep)
        {
            // On an ODBC error the three deletes are undone together and the message is written to
            // the response.
            if (transaction != null)
                transaction.Rollback();
            WriteToSelsalixAuditLog("Logging out for Supplier Delete with Exception");
            Response.Write("Can't Delete Record !" + excep.Message.ToString() );
            
        }
        finally
        {
            // Close is also called when Open was never reached; the session snapshot is dropped on
            // every path.
            cnn.Close();
            Session.Remove("valuesBeforeOperation");
        }
        // The catch writes only to the response and leaves the label empty, so the opener is
        // refreshed and the popup closes after an ODBC failure too.
        if (lblErrorMsg.Text == "")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
    }

    /// <summary>
    /// Writes a script that opens a 400 by 180 popup and points it at contents. The URL is placed
    /// as it is inside a single-quoted script string.
    /// </summary>
    private void GetScript(string contents)
    {
        string scrName = "<Script language=javascript>";
        scrName = scrName + "mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=180,left=250,top=220');";
        scrName = scrName + "mywin.location.href='" + contents + "';";
        scrName = scrName + "mywin.focus();</script>";
        Response.Write(scrName);
    }

    /// <summary>
    /// Opens the add page for the BRANCH group with an empty ID.
    /// </summary>
    private void btnAddBranch_Click(object sender, System.EventArgs e)
    {
        string strPopupString = "AddNew.aspx?Group=BRANCH&ID=";
        GetScript(strPopupString);
    }

    /// <summary>
    /// Opens the area add page for the AREA group with an empty ID.
    /// </summary>
    private void btnAddArea_Click(object sender, System.EventArgs e)
    {
        string strPopupString = "AddNewArea.aspx?Group=AREA&ID=";
        GetScript(strPopupString);
    }

    /// <summary>
    /// Appends an entry with a description only to this month's audit table, named
    /// SelsalixAuditLog_ followed by the four-digit year and the two-digit month. The supplier id
    /// comes from the query string and the page file name goes into ControlName. Errors are only
    /// logged, so a failed audit never stops the caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQueryString = string.Empty;
        try
        {
            // Builds the year-month suffix in SQL. A one-digit month gets a leading zero, so month
            // 3 gives "03" and month 11 stays "11".
            string strCurrentMonth = smGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strExits = smGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strCurrentMonth + "'");
            // When this month's table is missing, the stored procedure is called with the base
            // name to create it before the insert.
            if (strExits == "0")
            {
                strQueryString = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                smGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQueryString);
            }
            // Operation type, before value and after value are left empty in this form; the
            // description is put in unescaped.
            strQueryString = "insert into SelsalixAuditLog_" + strCurrentMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('"
                + (string)Session["UserId"] + "','" + SqlEscape(Request.QueryString["Id"]) + "',getdate(),'" + Path.GetFileName(Request.Path) + "','" + ChangeDescription + "'" + ",'','','','" + (string)Session["IPAddress"] + "','" + Session.SessionID + "')";
            smGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQueryString);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Same monthly audit insert, but with the master id, old and new values and operation type
    /// supplied by the caller. Those three values are escaped; the description and operation type
    /// are not.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue , string NewValue ,string OperationType)
    {
        string strQueryString = string.Empty;
        try
        {
            string strCurrentMonth = smGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strExits = smGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strCurrentMonth + "'");
            if (strExits == "0")
            {
                strQueryString = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                smGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQueryString);
            }
            strQueryString = "insert into SelsalixAuditLog_" + strCurrentMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('"
                + (string)Session["UserId"] + "','" + SqlEscape(MasterId) + "',getdate(),'" + Path.GetFileName(Request.Path) + "','" + ChangeDescription + "','" + OperationType + "','" + SqlEscape(OldValue) + "','" + SqlEscape(NewValue) + "','" + (string)Session["IPAddress"] + "','" + Session.SessionID + "')";
            smGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQueryString);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Builds one "SupplierDetails_X_[...]" string from the mapping rows, where X is U (update), D
    /// (delete) or I (insert). Each changed row contributes GroupId or ColumnName, a colon and its
    /// value, separated by commas, and the result goes to the detailed audit insert.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        try
        {
            strOldValue = "";
            strNewValue = "";
            if (Request.QueryString["Id"] != "")
            {
                // An empty operation type while editing means update, and both old and new values
                // of each changed row are recorded; any other type is treated as delete with old
                // values only.
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            // Branch and area rows are labelled by their group instead of their
                            // shared SubGroupId column name.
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
                    if(!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "SupplierDetails_U_[" + strOldValue;
                    }
                    if (!string.IsNullOrEmpty(strNewValue))
                    {
                        strNewValue = "SupplierDetails_U_[" + strNewValue;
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
                    if(!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "SupplierDetails_D_[" + strOldValue;
                    }
                }
            }
            else
            {
                // In add mode only new values are recorded, each prefixed by its group or column.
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
                if (!string.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = "SupplierDetails_I_[" + strNewValue;
                }
            }

            // Drops the trailing comma and closes the bracket; for example
            // "SupplierDetails_U_[Pin:1,Fax:2," becomes "SupplierDetails_U_[Pin:1,Fax:2]".
            if (strOldValue.Length > 0)
            {
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                strOldValue = strOldValue + "]";
            }
            if (strNewValue.Length > 0)
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewValue = strNewValue + "]";
            }
            // Nothing is written when no row differs.
            if (!string.IsNullOrEmpty(strOldValue) || !string.IsNullOrEmpty(strNewValue))
            {
                WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Writes one audit entry for the whole save or delete, grouped by table. Rows are sorted by
    /// TableName so each table's rows are contiguous. Entries inside a group are separated by ";",
    /// each group is "TABLE_X_[...]", and groups are joined with "&lt;&gt;".
    /// </summary>
    private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        try
        {
            DataView dataview = MasterData.DefaultView;
            // The sort matters: a group is closed only when the table name changes, so unsorted
            // rows would split one table into several groups.
            dataview.Sort = "TableName asc";
            DataTable dt = dataview.ToTable();
            string strFinalNewValue = "";
            string strLastTable = "";
            string strCurrentTable = "";
            string strFinalOldValue = "";
            strOldValue = "";
            strNewValue = "";
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        strCurrentTable = dt.Rows[i]["TableName"].ToString().Trim();
                        // On a change of table the finished group is appended with "<>". In update
                        // mode a table without changed rows is skipped entirely.
                        if (!string.IsNullOrEmpty(strLastTable) && strLastTable.Trim().ToUpper() != strCurrentTable.Trim().ToUpper())
                        {
                            if (strOldValue.Length > 0)
                            {
                                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                                strFinalOldValue = strFinalOldValue + strLastTable + "_U_[" + strOldValue + "]<>";
                                strOldValue = "";
                            }
                            if (strNewValue.Length > 0)
                            {
                                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                                strFinalNewValue = strFinalNewValue + strLastTable + "_U_[" + strNewValue + "]<>";
                                strNewValue = "";
                            }
                        }
                        // For example, Alias a→b on SUPPLIERMASTER and Pin 1→2 on USERMASTER give
                        // the old value "SUPPLIERMASTER_U_[Alias:a]<>USERMASTER_U_[Pin:1]".
                        if (dt.Rows[i]["OldValue"].ToString().Trim() != dt.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (dt.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue = strOldValue + dt.Rows[i]["GroupId"].ToString().Trim() + ":" + dt.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue = strNewValue + dt.Rows[i]["GroupId"].ToString().Trim() + ":" + dt.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue = strOldValue + dt.Rows[i]["ColumnName"].ToString().Trim() + ":" + dt.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue = strNewValue + dt.Rows[i]["ColumnName"].ToString().Trim() + ":" + dt.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        strLastTable = strCurrentTable;
                    }
                    if (strOldValue.Length > 0)
                    {
                        strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                        strFinalOldValue = strFinalOldValue + strLastTable + "_U_[" + strOldValue + "]";
                    }
                    else
                    {
                        // When the last table had no change, the trailing "<>" is cut off. With no
                        // change at all the string is empty, so Substring throws; the catch logs
                        // it and no entry is written.
                        strFinalOldValue = strFinalOldValue.Substring(0, strFinalOldValue.Length - 2);
                    }
                    if (strNewValue.Length > 0)
                    {
                        strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                        strFinalNewValue = strFinalNewValue + strLastTable + "_U_[" + strNewValue + "]";
                    }
                    else
                    {
                        strFinalNewValue = strFinalNewValue.Substring(0, strFinalNewValue.Length - 2);
                    }
                }
                else
                {
                    // Any non-empty operation type is treated as delete. Every table gets a
                    // "_D_[...]" group even when empty, giving "TABLE_D_[]" for a table with no
                    // old values.
                    strNewValue = "";
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        strCurrentTable = dt.Rows[i]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(strLastTable) && strLastTable.Trim().ToUpper() != strCurrentTable.Trim().ToUpper())
                        {
                            if (strOldValue.Length > 0)
                            {
                                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                            }
                            strFinalOldValue = strFinalOldValue + strLastTable + "_D_[" + strOldValue + "]<>";
                            strOldValue = "";
                        }
                        // On delete, NewValue is empty, so each row with a non-empty old value is
                        // listed.
                        if (dt.Rows[i]["OldValue"].ToString().Trim() != dt.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (dt.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue = strOldValue + dt.Rows[i]["GroupId"].ToString().Trim() + ":" + dt.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue = strOldValue + dt.Rows[i]["ColumnName"].ToString().Trim() + ":" + dt.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                        strLastTable = strCurrentTable;
                    }
                    if (strOldValue.Length > 0)
                    {
                        strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                    }
                    strFinalOldValue = strFinalOldValue + strLastTable + "_D_[" + strOldValue + "]";
                }
            }
            else
            {
                // Insert mode lists new values only, and every table gets an "_I_[...]" group.
                strOperationType = "Insert";
                strOldValue = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    strCurrentTable = dt.Rows[i]["TableName"].ToString().Trim();
                    if (!string.IsNullOrEmpty(strLastTable) && strLastTable.Trim().ToUpper() != strCurrentTable.Trim().ToUpper())
                    {
                        if (strNewValue.Length > 0)
                        {
                            strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                        }
                        strFinalNewValue = strFinalNewValue + strLastTable + "_I_[" + strNewValue + "]<>";
                        strNewValue = "";
                    }
                    if (dt.Rows[i]["OldValue"].ToString().Trim() != dt.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (dt.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValue = strNewValue + dt.Rows[i]["GroupId"].ToString().Trim() + ":" + dt.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strNewValue = strNewValue + dt.Rows[i]["ColumnName"].ToString().Trim() + ":" + dt.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                    strLastTable = strCurrentTable;
                }
                if (strNewValue.Length > 0)
                {
                    strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                }
                strFinalNewValue = strFinalNewValue + strLastTable + "_I_[" + strNewValue + "]";
            }

            // The operation type chosen above is passed as Update, Insert or the caller's type,
            // with the supplier id as master id.
            if (!string.IsNullOrEmpty(strFinalOldValue) || !string.IsNullOrEmpty(strFinalNewValue))
            {
                WriteToSelsalixAuditLog("", MasterId, strFinalOldValue, strFinalNewValue, strOperationType);
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged, under the label text as written, so an audit error never
            // undoes the committed save or delete.
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }
}
