/*
 * Serves a pop-up form that adds, edits or deletes one row of ASSETVENDORMASTER over ODBC.
 * Page_Load reads the ID query-string value: an empty value means add mode, and any other value
 * loads that row into the fields and keeps a "before" snapshot in session. On every request it
 * also flattens a per-login role-access XML file into lbNodes and enables the buttons whose
 * permission text appears there. The Add button handler computes the next ID, rejects a duplicate
 * name/alias pair, then calls Add or Edit between audit-log writes. The Delete button handler does
 * the same around Delete. On success a script makes the opener window click its btnSelectedRecord
 * button and closes the pop-up.
 */
namespace ASP {
    using System;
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
    using System.Data.SqlClient;
    using System.Data.Odbc;
    using System.Security;
    using System.IO;
    using System.Xml;
    
    /// <summary>
    /// Summary description for AssetVendorInfo
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class AssetVendorInfo : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Used by btAdd_Click for the duplicate check (SearchRecord) and by
        /// WriteToSelsalixAuditLog to run its insert (ExecuteSQLQuery).
        /// </summary>
        GenClass genClass = new GenClass();
        /// <summary>
        /// Every catch block here passes a location label and the exception text to exp.WriteToLog.
        /// </summary>
        Export exp = new Export();
        
        /// <summary>
        /// lblTitle control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblTitle;
        
        /// <summary>
        /// lblName control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblName;
        
        /// <summary>
        /// txtName control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox txtName;
        
        /// <summary>
        /// RequiredFieldValidator1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        
        /// <summary>
        /// lblAlias control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblAlias;
        
        /// <summary>
        /// txtAlias control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox txtAlias;
        
        /// <summary>
        /// RequiredFieldValidator2 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        
        /// <summary>
        /// Label1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label1;
        
        /// <summary>
        /// chkIsActive control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.CheckBox chkIsActive;
        
        /// <summary>
        /// btAdd control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btAdd;
        
        /// <summary>
        /// btDelete control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btDelete;
        
        /// <summary>
        /// btCancel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btCancel;

        /// <summary>
        /// Shows the "Alias Already Exist" and "Error occurred while saving record" messages set in
        /// btAdd_Click.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;

        /// <summary>
        /// Refilled by AddWithChildren on every load. Page_Load compares its item texts against the
        /// fixed "AssetVendorMaster - Add/Edit/Delete" labels to enable buttons.
        /// </summary>
        protected global::System.Web.UI.WebControls.ListBox lbNodes;

        /// <summary>
        /// ValidationSummary1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        
        /// <summary>
        /// Form1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        
        /// <summary>
        /// Returns the current request's profile cast to DefaultProfile.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Returns the running application object cast to the global_asax type.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        #region Variables Declaration
        /// <summary>
        /// Set from AppSettings in Page_Load. btAdd_Click reads it again, but btDelete_Click relies
        /// on the value Page_Load set, which works because Load runs before postback click
        /// handlers.
        /// </summary>
        private string connectionString;       
  
        /// <summary>
        /// The ID query-string value, or "" when it is absent. Throughout the page, "" means add
        /// mode and anything else means edit mode.
        /// </summary>
        string Id;
        /// <summary>
        /// Assigned and returned by GetVendorDetails. btAdd_Click declares a local reader with the
        /// same name, which hides this field there.
        /// </summary>
        OdbcDataReader odbcDataReader;
        /// <summary>
        /// Taken from Session["LoginId"]. It names the role XML file and is stored as the creator
        /// and updater id in Add and Edit.
        /// </summary>
        string strLoginId;

        AreaTree areaObj = new AreaTree();

        /// <summary>
        /// A new page instance is built for each request, so these start empty on every request.
        /// The before-snapshot therefore travels between requests in
        /// Session["valuesBeforeOperation"] rather than in this field.
        /// </summary>
        string valuesBeforeOperation="";
        string valuesAfterOperation = ""; 
        #endregion
        #region Page_Load

        /// <summary>
        /// The field setup below runs only on the first GET. The role/permission block and the
        /// no-cache headers run on every request, including the postback that fires a button
        /// handler.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            
            strLoginId = (string)Session["LoginId"];
            // The ?? "" turns a missing ID into "", so later tests only need to compare against
            // "".
            Id = Request.QueryString["ID"] ?? "";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (!IsPostBack)
            {
                txtName.Focus();
                if (Id != "")
                {                    
                    // Columns are read by position, so their order must match the SELECT in
                    // GetVendorDetails: 0 = name, 1 = alias, 2 = active flag.
                    odbcDataReader = GetVendorDetails(connectionString, Id);
                    odbcDataReader.Read();
                    txtName.Text = odbcDataReader[0].ToString();
                    txtAlias.Text = odbcDataReader[1].ToString();
                    string flag = odbcDataReader[2].ToString();
                    // Closing the reader also closes its connection, because GetVendorDetails
                    // executed it with CommandBehavior.CloseConnection.
                    odbcDataReader.Close();
                    // Accepts both numeric and boolean text forms of the flag. "1" or "True"
                    // (lowered to "true") checks the box; "0", "False" or anything else clears it.
                    if(flag == "1" || flag.ToLower() == "true")
                    {
                        chkIsActive.Checked = true;
                    }
                    else
                    {
                        chkIsActive.Checked=false;
                    }                     
                    lblTitle.Text = "Edit ";
                    
                    // The snapshot is saved in session so that the button handlers on the later
                    // postback can write it to the audit log. The fields are lost when that
                    // postback builds a new page.
                    valuesBeforeOperation = "Before Changes In AssetVendorMaster Record with Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;
                }
                else
                {
                    // In add mode there is no row yet, so Delete is hidden and the save button is
                    // relabelled "Add".
                    lblTitle.Text = "Add";
                    btAdd.Text = "Add";
                    
                    btDelete.Visible = false;
                }                
            }

            #region "Tree Code For Read User Role Access XML & Populate In LBNodes Listbox"
            // Code to draw the tree
            XmlTextReader Reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            // With WhitespaceHandling.None, whitespace-only nodes are not loaded. Such nodes have
            // a non-null Value, so AddWithChildren would otherwise add indentation text as list
            // items.
            Reader.WhitespaceHandling = WhitespaceHandling.None;
            // A null resolver stops the reader from fetching external resources such as DTDs
            // referenced by the file.
            Reader.XmlResolver = null;
            
            XmlDocument Doc = new XmlDocument();
            // Loading throws if treeimgs holds no file for this login id. For example, login id 42
            // needs treeimgs\42RoleAccess.XML.
            Doc.Load(Reader);
            Reader.Close();

            XmlNode Parent = Doc.DocumentElement;
            // Starts the depth-first walk at the root element, so every text value in the document
            // becomes an item in lbNodes.
            AddWithChildren(Parent, 1);
            // This loop only ever sets Enabled to true and never disables a button. Matching uses
            // the whole item text and is exact and case-sensitive.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    // Add permission counts only in add mode and Edit permission only in edit
                    // mode. Both unlock btAdd, because that one button saves in either mode.
                    case "AssetVendorMaster - Add":
                        if(Id=="")
                        btAdd.Enabled = true;
                        break;
                    case "AssetVendorMaster - Edit":
                        if (Id != "")
                        btAdd.Enabled = true;
                        break;
                    // Delete permission has effect only in edit mode, since there is no row to
                    // delete when adding.
                    case "AssetVendorMaster - Delete":
                        if (Id != "")
                        btDelete.Enabled = true;
                        break;
                }

            }
            #endregion

            //code for refresh protection
            Response.Buffer = true;
            // An expiry date in the past plus no-cache asks the browser not to serve a stored copy
            // of this form on back or refresh.
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }

        /// <summary>
        /// Opens a connection, runs a single-row select and returns the reader still open. The
        /// caller must close the reader to release the connection. On an OdbcException the error is
        /// logged and the field's current value is returned instead.
        /// </summary>
        OdbcDataReader GetVendorDetails(string connectionString, string Id)
        {
            OdbcConnection OdbcConn = null;
            OdbcCommand OdbcCmd = null;
            // ErrorLocation names the method. ErrorPosition is overwritten as each step completes,
            // so the session records how far the method got.
            HttpContext.Current.Session["ErrorLocation"] = "Vendor Class, GetVendorDetails  Function";
            try
            {                
                OdbcConn = new OdbcConnection(connectionString);
                HttpContext.Current.Session["ErrorPosition"] = "Before Creating OdbcConnection Object";
                
                string strSQLComm="SELECT VENDORNAME,VENDORALIAS,ISACTIVE FROM ASSETVENDORMASTER  WHERE ID =?";
                OdbcConn.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
                
                OdbcCmd = new OdbcCommand(strSQLComm, OdbcConn);                
                // ODBC binds parameters by position to each ?, not by name. "@Id" is only a label,
                // and the order of AddWithValue calls must follow the order of the placeholders.
                OdbcCmd.Parameters.AddWithValue("@Id", Id ?? "");
                // CloseConnection ties the connection's lifetime to the reader, so the caller
                // never needs a reference to OdbcConn.
                odbcDataReader = OdbcCmd.ExecuteReader(CommandBehavior.CloseConnection);
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            }
            catch (OdbcException odbcException)
            {
                exp.WriteToLog("Vendor Class, GetVendorDetails Function", odbcException.ToString());
            }
            return odbcDataReader;
        }
        #region "Tree Node Functions"
        /// <summary>
        /// Walks the tree depth-first, in document order, adding the Value of every node that has
        /// one. Elements have a null Value, so items come from text, CDATA and comment nodes. For
        /// example, &lt;Root&gt;&lt;M&gt;AssetVendorMaster - Add&lt;/M&gt;&lt;/Root&gt; yields the
        /// single item "AssetVendorMaster - Add".
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            if (xnod.Value != null)
            {
                lbNodes.Items.Add(xnod.Value);
            }
            // Only elements are recursed into. Text-like nodes have already contributed their
            // Value above.
            if (xnod.NodeType == XmlNodeType.Element)
            {
                if (xnod.HasChildNodes == true)
                {
                    for (System.Xml.XmlNode xndChilds = xnod.FirstChild; xndChilds != null; xndChilds = xndChilds.NextSibling)
                    {
                        AddWithChildren(xndChilds, intLevel + 1);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Button Add
        /// <summary>
        /// Runs in four stages: compute the next ID, check for a duplicate, save with audit entries
        /// before and after, then either close the pop-up or show an error. Any exception inside
        /// the try is logged, and an audit entry is written instead of a user message.
        /// </summary>
        private void btAdd_Click(object sender, EventArgs e)
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];                      
            string strMaxId = string.Empty;
            string strName = txtName.Text;
            string strAlias = txtAlias.Text;
            string strSearch = "";
            string flag = "";
            char Check;
            bool flagSaved = true;

            #region "Get ID"
            try
            {
                OdbcConnection OdbcConn = new OdbcConnection(connectionString);
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Open";

                // The new ID is MAX(ID) + 1, zero-padded to 15 characters. It is computed on every
                // click, including in edit mode where Edit ignores it.
                string strSQLCommand = "SELECT MAX(ID) FROM ASSETVENDORMASTER";
                OdbcConn.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";

                OdbcCommand OdbcCmd = new OdbcCommand(strSQLCommand, OdbcConn);
                OdbcDataReader odbcDataReader = OdbcCmd.ExecuteReader();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";

                odbcDataReader.Read();
                int maxId;
                // An empty table makes MAX return NULL, which reads as "". That case starts from
                // 0, so the first ID becomes "000000000000001".
                if (odbcDataReader[0].ToString() == "")
                {
                    maxId = 0;
                }
                else
                {
                    // Parses base 10; leading zeros are accepted. For example, "000000000000041"
                    // gives 41, which the next steps turn into "000000000000042".
                    maxId = Convert.ToInt32(odbcDataReader[0].ToString(), 10); ;
                }
                maxId++;
                odbcDataReader.Close();
                OdbcConn.Close();
                strMaxId = maxId.ToString().PadLeft(15, '0');               
                                   
                   
                #endregion
                //Check The Record Is Already Exit or Not
                if ((strName != "") && (strAlias != ""))
                {
                    if (Id == "")
                    {
                        // A duplicate is any row with the same name and alias pair. EscapeSql
                        // doubles apostrophes, so "O'Neil" is sent as 'O''Neil'.
                        strSearch = "SELECT ID FROM ASSETVENDORMASTER WHERE VENDORNAME='" + EscapeSql(strName) + "' AND VENDORALIAS ='" + EscapeSql(strAlias) + "'";
                    }
                    else
                    {
                        // In edit mode the row being edited is excluded, so saving it with
                        // unchanged values does not count as a duplicate of itself.
                        strSearch = "SELECT ID FROM ASSETVENDORMASTER WHERE VENDORNAME='" + EscapeSql(strName) + "' AND VENDORALIAS ='" + EscapeSql(strAlias) + "' and id <> '" + EscapeSql(Id) + "'";
                    }
                    OdbcDataReader dr;
                    dr = genClass.SearchRecord(connectionString, strSearch);
                    // Only HasRows is used: one or more matches blocks the save and shows the
                    // alias message.
                    if (dr.HasRows)
                    {
                        flag = "Yes";
                        lblErrorMsg.Text = "Alias Already Exist";
                    }
                    else
                    {
                        // The checkbox becomes '1' or '0', which Add or Edit send as the ISACTIVE
                        // parameter in text form.
                        if (chkIsActive.Checked)
                        {
                            Check = '1';
                        }
                        else
                        {
                            Check = '0';
                        }
                        if (Id != "")
                        {
                            #region "Update audit log when edit"
                            // The audit trail for an edit is written in this order: the
                            // before-snapshot from Page_Load, a log-in entry, the update, then the
                            // after-values and a log-out entry.
                            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Edit");
                            // The cast throws if the session holds no bool under
                            // "flagIsDiffImport". The outer catch then logs the error, and Edit is
                            // never reached.
                            bool flagIsDiffImport = (bool)Session["flagIsDiffImport"];
                            #endregion

                            // Returns false only when Edit catches an OdbcException. That result
                            // decides, further down, between closing the pop-up and showing an
                            // error.
                            flagSaved = Edit(connectionString, Id, strName, strAlias, Check);

                            #region "Update audit log when edit"
                            valuesAfterOperation = "After Updated Record From AssetVendorMaster,Id=" + Id + ",Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Edit");
                            #endregion
                        }
                        else
                        {
                            #region "Update audit log when add"                            
                            WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Add");
                            // Page_Load stores no snapshot in add mode. This call therefore logs
                            // whatever the session still holds, which is null unless an earlier
                            // edit left a value behind.
                            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            #endregion

                            flagSaved = Add(connectionString, strMaxId, strName, strAlias, Check);
                            #region "Update audit log when add"
                            valuesAfterOperation = "After Inserted Record From AssetVendorMaster, Name=" + strName + ", Alias=" + strAlias;
                            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Add");
                            #endregion
                        }
                        // Set even when the save failed. "No" means a save was attempted, and
                        // flagSaved then says whether it worked.
                        flag = "No";
                    }
                }
                // Set on every click that gets this far, including the duplicate and blank-field
                // cases.
                Session["Return"] = true;
                if (flag == "No")
                {
                    if (flagSaved)
                    {
                        // Clicks btnSelectedRecord in the opening window when it exists, then
                        // closes this pop-up.
                        string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click();}self.close();</SCRIPT>";
                        Response.Write(strScript);
                    }
                    else
                    {
                        lblErrorMsg.Text = "Error occurred while saving record";
                    }
                    #region "Clear audit log values"
                    // The snapshot is dropped only after a save attempt. After a duplicate it
                    // stays in session for the user's next try.
                    Session.Remove("valuesBeforeOperation");
                    #endregion
                }                
            }
            catch (Exception odbcException)
            {
                exp.WriteToLog("AssetVendorInfo.ASPX.CS, btnAdd function", odbcException.ToString());

                #region "Save audit log errors"
                WriteToSelsalixAuditLog("Logging out for  AssetVendorMaster Add/Edit with Exception");
                #endregion
            }
        }
        #region UI State Managementment Functions
        /// <summary>
        /// Wires the event handlers before base.OnInit, so they are in place before Load and the
        /// postback events fire.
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
        #endregion
        #region "ADD"
        /// <summary>
        /// method to Add New Vendor
        /// </summary>
        public bool Add(string connectionString, string strMaxId, string strName, string strAlias, char Check)
        {
            // Inserts one row. Both dates come from getdate() on the server, and the current login
            // id is used as both creator and updater. It returns false only for an OdbcException;
            // any other exception propagates to btAdd_Click's catch.
            OdbcConnection OdbcConn = null;
            OdbcCommand OdbcCmd = null;
            bool flagSaved = true;
            try
            {
                HttpContext.Current.Session["ErrorLocation"] = "VendorMaster Class, Add Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";

                string strInsComm = "INSERT INTO [DBO].[ASSETVENDORMASTER]([Id],[VENDORNAME],[VENDORALIAS],[CREATIONDATE],[CREATEDBYID],[UPDATEDDATE],[UPDATEDBYID],[ISACTIVE])" +
                                    "VALUES(?,?,?,getdate(),?,getdate(),?,?)";


                OdbcConn = new OdbcConnection(connectionString);

                OdbcConn.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";

                OdbcCmd = new OdbcCommand(strInsComm, OdbcConn);
                // The six parameters are added in the order of the six ? placeholders: Id, name,
                // alias, created-by, updated-by, active.
                OdbcCmd.Parameters.AddWithValue("@Id", strMaxId ?? "");
                OdbcCmd.Parameters.AddWithValue("@VendorName", strName ?? "");
                OdbcCmd.Parameters.AddWithValue("@VendorAlias", strAlias ?? "");
                OdbcCmd.Parameters.AddWithValue("@CreatedById", strLoginId ?? "");
                OdbcCmd.Parameters.AddWithValue("@UpdatedById", strLoginId ?? "");
                OdbcCmd.Parameters.AddWithValue("@IsActive", Check.ToString());
                OdbcCmd.ExecuteNonQuery();

                // The success path disposes and closes here. The finally block then disposes again
                // and closes only if the connection is still open, which also covers the failure
                // path.
                OdbcCmd.Dispose();

                OdbcConn.Close();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";

            }
            catch (OdbcException odbcException)
            {
                flagSaved = false;
                exp.WriteToLog("AssetVendorInfo Class, Add Function", odbcException.ToString());
            }
            finally
            {
                if (OdbcCmd != null)
                {
                    OdbcCmd.Dispose();
                }
                if (OdbcConn != null && OdbcConn.State == ConnectionState.Open)
                {
                    OdbcConn.Close();
                }
            }
            return flagSaved;
        }
        #endregion
        #region "EDIT"
        /// <summary>
        /// method to Edit existing vendor
        /// </summary>
        public bool Edit(string connectionString, string Id, string Name, string Alias, char Check)
        {
            // Updates the name, alias, updater, active flag and server-side update date of the row
            // with the given ID. The affected row count is ignored, so a missing row still returns
            // true.
            OdbcConnection OdbcConn = null;
            OdbcCommand OdbcCmd = null;
            bool flagSaved = true;
            string updateSql;

            try
            {
                updateSql = "UPDATE [dbo].[ASSETVENDORMASTER] SET  [VendorName] =?,[VendorAlias] =?,[UpdatedDate] =getdate(),"+
                    "[UpdatedByID] =?,[IsActive] =?  WHERE ID=?";
                OdbcConn = new OdbcConnection(connectionString);

                OdbcConn.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";

                OdbcCmd = new OdbcCommand(updateSql, OdbcConn);
                OdbcCmd.Parameters.AddWithValue("@VendorName", Name ?? "");
                OdbcCmd.Parameters.AddWithValue("@VendorAlias", Alias ?? "");
                OdbcCmd.Parameters.AddWithValue("@UpdatedById", strLoginId ?? "");
                OdbcCmd.Parameters.AddWithValue("@IsActive", Check.ToString());
                // Id is bound last because its ? is in the WHERE clause, after the four SET
                // placeholders.
                OdbcCmd.Parameters.AddWithValue("@Id", Id ?? "");
                OdbcCmd.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";

                OdbcCmd.Dispose();
                OdbcConn.Close();
                HttpContext.Current.Session["ErrorPosition"] = "After Connection Close";
            }
            catch (OdbcException odbcException)
            {
                flagSaved = false;
                exp.WriteToLog("AssetVendorMaster Class, Edit Function", odbcException.ToString());
            }
            finally
            {
                if (OdbcConn.State == ConnectionState.Open)
                {
                    OdbcConn.Close();
                }
            }
            return flagSaved;
        }
        #endregion
        #region Button Cancel
        /// <summary>
        /// Closes the pop-up with a script and drops the snapshot, so a later add does not log
        /// before-values left over from this edit.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
            #region "Clear audit log values if operation is cancelled"
            Session.Remove("valuesBeforeOperation");
            #endregion
        }
        #endregion

        #region "Selsalix Audit Log"

        /// <summary>
        /// Method to add record in SelsalixAuditLog
        /// </summary>
        /// <param name="ChangeDescription"></param>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            // Builds a literal insert instead of a parameterized one, with every inserted value
            // passed through EscapeSql. MasterId, OperationType, BeforeValue and AfterValue are
            // always ''. If a session value is null, EscapeSql returns null, concatenation adds
            // nothing, and the column receives ''.
            string strSQLComm = null;
            strSQLComm = "insert into SelsalixAuditLog(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress) " +
                         "values('" + EscapeSql((string)Session["UserId"]) + "','',getdate(),'" + EscapeSql(Path.GetFileName(Request.Path)) +
                         "','" + EscapeSql(ChangeDescription) + "','','','','" + EscapeSql((string)Session["IPAddress"]) + "')";

            genClass.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQLComm);
        }

        /// <summary>
        /// Doubles each apostrophe so the value stays inside a single-quoted SQL literal; for
        /// example, "it's" becomes "it''s". A null value stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region "Delete A Record"
        /// <summary>
        /// Uses the Id and connectionString that Page_Load set on this same postback. Delete
        /// rethrows its errors, so a failed delete skips the after-entry and the close script and
        /// goes to the catch instead.
        /// </summary>
        private void btDelete_Click(object sender, System.EventArgs e)
        {
            try
            {
                #region "Update audit log when delete"
                WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Delete");
                areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                #endregion

                // If the delete succeeds, Delete has already written its own scripts into the
                // response before the one below is added.
                Delete(connectionString, Id);

                #region "Update audit log when delete"
                valuesAfterOperation = "After Deleted Record From AssetVendorMaster,Id=" + Id;
                areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Delete");
                #endregion

                string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click();}self.close();</SCRIPT>";
                Response.Write(strScript);
                #region "Clear audit log values"
                Session.Remove("valuesBeforeOperation");
                #endregion
            }
            catch (Exception odbcException)
            {
                exp.WriteToLog("AssetVendorInfo.ASPX.CS, btnDelete function", odbcException.ToString());
                #region "Save audit log errors"
                WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Delete with Exception");
                #endregion
            }
        }
        #region "Delete Function"
        /// <summary>
        /// Deletes the row by a positional ID parameter. On success it writes a script that clicks
        /// the opener's btnSelectedRecord button, plus an alert, into the current response.
        /// </summary>
        private void Delete(string connectionString, string Id)
        {
            OdbcConnection OdbcConn = null;
            OdbcCommand OdbcCmd = null;
            string strSQLComm = "";
            try
            {
                HttpContext.Current.Session["ErrorLocation"] = "AssetVendorMaster Class, Delete Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";

                strSQLComm = "Delete from AssetVendorMaster where id=?";
                OdbcConn = new OdbcConnection(connectionString);
                OdbcConn.Open();

                OdbcCmd = new OdbcCommand(strSQLComm, OdbcConn);
                OdbcCmd.Parameters.AddWithValue("@Id", Id ?? "");
                OdbcCmd.ExecuteNonQuery();
                OdbcCmd.Dispose();
                OdbcConn.Close();

                string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click(); }</SCRIPT>";
                HttpContext.Current.Response.Write(strScript);
                HttpContext.Current.Response.Write("<script language='javascript'> {alert(' Vendor Succesfuly Delete Record.');} </script>");
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            }
            catch (Exception odbcException)
            {
                // Logs the error and rethrows it, so btDelete_Click's catch also runs and writes
                // its exception audit entry.
                exp.WriteToLog("AssetVendorMaster Class, Edit Function", odbcException.ToString());
                throw;
            }
            finally
            {
                // Runs on both paths: it disposes the command and closes the connection only if it
                // is still open.
                if (OdbcCmd != null)
                {
                    OdbcCmd.Dispose();
                }
                if (OdbcConn != null && OdbcConn.State == ConnectionState.Open)
                {
                    OdbcConn.Close();
                }
            }
        }
        #endregion
        #endregion
    }
}
