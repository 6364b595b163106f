/*
 * Serves a popup form that adds, edits or deletes one row of ASSETVENDORMASTER, in edit mode when
 * the query string carries an ID and in add mode when it does not. Page_Load first checks the
 * user's rights to this URL against CONTROLMASTER and CONTROLACCESSRIGHTS. It then fills the form
 * on first load and turns on the Add/Save and Delete buttons from the user's role XML file. The
 * click handlers run after Load in the same request and rely on the access flags and button states
 * it sets. Each change is written to two audit trails before and after the database call, and on
 * success the opener window is refreshed and the popup closes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Xml;

namespace pridaTia
{
    public class AssetVendorInfo : System.Web.UI.Page, IRequiresSessionState
    {
        protected UserControl_RedirectToLogin ucId;
        protected Label lblTitle;
        protected Label lblName;
        protected TextBox txtName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label lblAlias;
        protected TextBox txtAlias;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Label Label1;
        protected CheckBox chkIsActive;
        protected Button btAdd;
        protected Button btDelete;
        protected Button btCancel;
        protected Label lblErrorMsg;
        protected ListBox lbNodes;
        protected ValidationSummary ValidationSummary1;
        protected HtmlForm Form1;
        private GenClass genClass = new GenClass();
        private Export exp = new Export();
        private AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Id comes from the query string "ID" and is "" when absent; empty means add mode and
        /// non-empty means the row being edited or deleted.
        /// </summary>
        private string connectionString, Id;
        private OdbcDataReader odbcDataReader;
        private string strLoginId;
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;

        /// <summary>
        /// Page fields are rebuilt on every request, so the before-change text is also kept in
        /// Session["valuesBeforeOperation"], where the click handlers on a later postback read it.
        /// </summary>
        private string valuesBeforeOperation = "";
        private string valuesAfterOperation = "";
        private OdbcCommand cm;
        /// <summary>
        /// Starts true on each request and is cleared only by Page_Load; Add and Delete refuse to
        /// run while it is false.
        /// </summary>
        private bool hasPageAccess = true;

        protected DefaultProfile Profile => (DefaultProfile)Context.Profile;
        protected ASP.global_asax ApplicationInstance => (ASP.global_asax)Context.ApplicationInstance;
        /// <summary>
        /// Read from appSettings when the page is created; a missing setting gives false, because
        /// Convert.ToBoolean on a null string returns false.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        
        /// <summary>
        /// Set only when the rights check denies the page; Cancel, Add and Delete all return early
        /// on it.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // A separate connection used only for the rights check; it is closed on both the
                // deny and the allow path.
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);

                // FilePath with every "/" removed is the key matched against CONTROLMASTER.Url, so
                // "/app/AssetVendorInfo.aspx" becomes "appAssetVendorInfo.aspx".
                string strUrl = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the page's CONTROLMASTER entry is linked to this user in
                // CONTROLACCESSRIGHTS; "top 1" picks one entry if the Url is listed more than
                // once.
                string strSql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strSql, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

                // Access is denied only when the page is registered in CONTROLMASTER but the user
                // has no rights row for it; a page not listed in CONTROLMASTER at all stays open.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    hasPageAccess = false;
                    // With endResponse false, this redirect does not abort the thread, so the rest
                    // of the page lifecycle still runs. The return below skips the rest of
                    // Page_Load, and every click handler returns at once on isAccessDenied (Add
                    // and Delete also check hasPageAccess).
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("AssetVendorInfo.aspx.cs :Page Load ", "");
            }
            catch(Exception ex)
            {
                // Any failure while checking rights, including a missing connection string or an
                // unreachable database, sends the user to the login page that matches the
                // IsOktaLogin setting.
                hasPageAccess = false;
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("AssetVendorInfo.aspx.cs :Page Load ", ex.ToString());
            }

            strLoginId = (String)Session["LoginId"];
            Id = Request.QueryString["ID"] ?? "";
            connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            if (!IsPostBack)
            {
                // Fields are filled only on the first GET; on a postback the controls keep the
                // values posted back from the browser.
                txtName.Focus();
                if (Id != "")
                {
                    odbcDataReader = GetVendorDetails(connectionString, Id);
                    // An Id with no matching row leaves the fields empty.
                    string strIsActive = "";
                    // GetVendorDetails returns its reader already executed; the columns are read
                    // by position in the SELECT order: name, alias, active flag.
                    if (odbcDataReader.Read())
                    {
                        txtName.Text = odbcDataReader[0].ToString();
                        txtAlias.Text = odbcDataReader[1].ToString();
                        strIsActive = odbcDataReader[2].ToString();
                    }
                    odbcDataReader.Close();
                    // The flag may arrive as "1" or as a boolean text such as "True"; both tick
                    // the box, and anything else, including an empty value from a missing row,
                    // clears it.
                    if (strIsActive == "1" || strIsActive.ToLower() == "true")
                    {
                        chkIsActive.Checked = true;
                    }
                    else
                    {
                        chkIsActive.Checked = false;
                    }

                    lblTitle.Text = "Edit ";
                    // For example, name X and alias Y give "Before Changes In AssetVendorMaster
                    // Record with Name=X,Alias=Y", which is later passed to the audit log as the
                    // before-image of an edit or delete.
                    valuesBeforeOperation = "Before Changes In AssetVendorMaster Record with Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;
                }
                else
                {
                    // Add mode has nothing to delete, so the Delete button is hidden.
                    lblTitle.Text = "Add";
                    btAdd.Text = "Add";
                    btDelete.Visible = false;
                }
            }
            XmlTextReader xtrAdm = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

            xtrAdm.WhitespaceHandling = WhitespaceHandling.None;
            XmlDocument xmlDocAdm = new XmlDocument();
            xmlDocAdm.Load(xtrAdm);
            xtrAdm.Close();

            XmlNode xmlNode = xmlDocAdm.DocumentElement;

            // Flattens every text value in the file into lbNodes, so the rights below are matched
            // against those plain strings.
            AddWithChildren(xmlNode, 1);

            // btAdd is both the Add and the Save button, so it is turned on by the Add right only
            // in add mode and by the Edit right only in edit mode. Delete needs an existing Id.
            // These states are set before the click handlers run, and the handlers check them.
            foreach (ListItem item in lbNodes.Items)
            {
                switch (item.ToString())
                {
                    case "AssetVendorMaster - Add":
                        if (Id == "")
                        {
                            btAdd.Enabled = true;
                        }
                        break;
                    case "AssetVendorMaster - Edit":
                        if (Id != "")
                        {
                            btAdd.Enabled = true;
                        }
                        break;
                    case "AssetVendorMaster - Delete":
                        if (Id != "")
                        {
                            btDelete.Enabled = true;
                        }
                        break;
                    default:
                        break;
                }
            }

            // A past absolute expiry, a zero Expires value and no-cache together keep the browser
            // from showing a cached copy of the form.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }

        /// <summary>
        /// Opens its own connection and returns an open reader over the vendor's name, alias and
        /// active flag. The reader uses CloseConnection, so the caller closing it also closes the
        /// connection. On an OdbcException the error is logged and the field's current value is
        /// returned. The Session ErrorLocation and ErrorPosition entries record how far the method
        /// got.
        /// </summary>
        private OdbcDataReader GetVendorDetails(string connectionString, string Id)
        {
            OdbcConnection conn = null;
            OdbcCommand command = null;
            HttpContext.Current.Session["ErrorLocation"] = "Vendor Class, GetVendorDetails  Function";
            try
            {
                conn = new OdbcConnection(connectionString);
                HttpContext.Current.Session["ErrorPosition"] = "Before Creating OdbcConnection Object";
                string sqlString = "SELECT VENDORNAME,VENDORALIAS,ISACTIVE FROM ASSETVENDORMASTER  WHERE ID = ?";
                conn.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
                command = new OdbcCommand(sqlString, conn);
                command.Parameters.AddWithValue("?", Id);
                odbcDataReader = command.ExecuteReader(CommandBehavior.CloseConnection);
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("Vendor Class, GetVendorDetails Function", ex.ToString());
            }
            return odbcDataReader;
        }

        /// <summary>
        /// Walks the XML tree depth first and adds the Value of each node that has one to lbNodes.
        /// Elements have a null Value and are only descended into, so in practice text content is
        /// collected; for example &lt;r&gt;&lt;a&gt;X&lt;/a&gt;&lt;/r&gt; adds "X".
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            XmlNode xNode;
            string treeViewValue = xnod.Value;
            if (treeViewValue != null)
            {
                lbNodes.Items.Add(treeViewValue);
            }
            // Only elements with children are walked further; attributes are not child nodes and
            // so are never visited.
            if ((xnod.NodeType == XmlNodeType.Element) && (xnod.HasChildNodes))
            {
                for (xNode = xnod.FirstChild; xNode != null; xNode = xNode.NextSibling)
                {
                    AddWithChildren(xNode, intLevel + 1);
                }
            }
        }
        /// <summary>
        /// Saves the form in either mode. It computes a candidate id, rejects a name and alias pair
        /// that already exists on another row, writes audit entries around the insert or update,
        /// and on success refreshes the opener and closes the popup. Connections are closed in the
        /// finally block whatever happens.
        /// </summary>
        private void btAdd_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (!hasPageAccess || !btAdd.Enabled)
            {
                return;
            }
            connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            string strMaxId = string.Empty, strName = txtName.Text, strAlias = txtAlias.Text, strCommand = "", strAliasExist = "";
            int intMaxId;
            char vchrChk;
            bool isStatus = true;
            //Inserting Data to Database
            OdbcConnection sqlConn = new OdbcConnection(connectionString);
            // This connection carries the duplicate check; the MAX(ID) query below uses a second
            // connection.
            sqlConn.Open();
            OdbcCommand sqlInsCommand = new OdbcCommand();
            sqlInsCommand.CommandTimeout = 0;
            sqlInsCommand.Connection = sqlConn;
            OdbcConnection conn = new OdbcConnection(connectionString);

            try
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Open";
                string sqlStmt = "SELECT MAX(ID) FROM ASSETVENDORMASTER";
                conn.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                OdbcCommand cmd = new OdbcCommand(sqlStmt, conn);
                OdbcDataReader dr = cmd.ExecuteReader();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
                dr.Read();
                // An empty table makes MAX return NULL, which reads as "", so numbering starts at
                // 0 and the first id is 1.
                if (dr[0].ToString() == "")
                    intMaxId = 0;
                else
                    intMaxId = Convert.ToInt32(dr[0].ToString(), 10);
                intMaxId = intMaxId + 1;
                // Ids are stored as 15-digit zero-padded text, so a current maximum of
                // "000000000000041" gives 41 + 1 and then "000000000000042". The value is passed
                // only to Add.
                strMaxId = intMaxId.ToString().PadLeft(15, '0');
                // When name or alias is empty no write happens and strAliasExist stays "", so
                // neither the success script nor the error text below is produced.
                if ((strName != "") && (strAlias !=""))
                {
                    if (Id == "")
                    {
                        strCommand = "SELECT ID FROM ASSETVENDORMASTER WHERE VENDORNAME = ? AND VENDORALIAS = ?";
                        sqlInsCommand.Parameters.AddWithValue("?", strName);
                        sqlInsCommand.Parameters.AddWithValue("?", strAlias);                        
                    }
                    else
                    {
                        // In edit mode the row being edited is left out, so saving a record with
                        // its own unchanged name and alias is not treated as a duplicate.
                        strCommand = "SELECT ID FROM ASSETVENDORMASTER WHERE VENDORNAME = ? AND VENDORALIAS = ? and id <> ? ";
                        sqlInsCommand.Parameters.AddWithValue("?", strName);
                        sqlInsCommand.Parameters.AddWithValue("?", strAlias);
                        sqlInsCommand.Parameters.AddWithValue("?", Id);                        
                    }
                    sqlInsCommand.CommandText = strCommand;
                    OdbcDataReader dr1 = sqlInsCommand.ExecuteReader();                    
                    // Any row with the same name and alias blocks the save, and the page stays
                    // open showing the message.
                    if (dr1.HasRows)
                    {
                        strAliasExist = "Yes";
                        lblErrorMsg.Text = "Alias Already Exist";
                    }
                    else
                    {
                        if (chkIsActive.Checked)
                        {
                            vchrChk = '1';
                        }
                        else
                        {
                            vchrChk = '0';
                        }
                        // Both branches write a before and an after audit entry around the
                        // database call, so a failed Edit or Add still leaves both entries in the
                        // audit log.
                        if (Id != "")
                        {
                            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"],
                                         (string)Session["valuesBeforeOperation"],DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Edit");
                            isStatus = Edit(connectionString, Id, strName, strAlias, vchrChk);
                            valuesAfterOperation = "After Updated Record From AssetVendorMaster,Id=" + Id + ",Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"],
                                        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Edit");
                        }
                        else
                        {
                            WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Add");
                            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"],
                                         (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            // Add returns false rather than throwing when the database rejects the
                            // insert; that value decides between the close script and the error
                            // text.
                            isStatus = Add(connectionString, strMaxId, strName, strAlias, vchrChk);
                            valuesAfterOperation = "After Inserted Record From AssetVendorMaster, Name=" + strName + ", Alias=" + strAlias;
                            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"],
                                                 valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Add");
                        }
                        strAliasExist = "No";
                    }
                }
                // Set on every save attempt that gets this far, including duplicates and empty
                // fields.
                Session["Return"] = true;
                if (strAliasExist == "No")
                {
                    if (isStatus)
                    {
                        string closeScript;
                        // Clicks btnSelectedRecord in the window that opened this popup, if it
                        // exists, so that window reloads its list, then closes the popup.
                        closeScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click();}self.close();</SCRIPT>";
                        Response.Write(closeScript);
                    }
                    else
                    {
                        lblErrorMsg.Text = "Error occurred while saving record";
                    }
                    // The before-change text is dropped after any completed write, whether it
                    // succeeded or not.
                    Session.Remove("valuesBeforeOperation");
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetVendorInfo.ASPX.CS, btnAdd function", ex.ToString());
                WriteToSelsalixAuditLog("Logging out for  AssetVendorMaster Add/Edit with Exception");
            }
            finally
            {
                // Each connection is closed only if it reached the Open state, so an exception
                // before conn.Open() does not call Close on it.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                if (sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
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
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
        /// <summary>
        /// Inserts one vendor row with the given padded id, stamping both creation and update times
        /// with the database's getdate() and both user columns with the current login. It returns
        /// true on success; an OdbcException is logged and turned into false, and other exception
        /// types are not caught here.
        /// </summary>
        public bool Add(string connectionString, string strMaxId, string strName, string strAlias, char Check)
        {
            OdbcConnection conn = null;
            OdbcCommand command = null;
            bool isStatus = true;
            try
            {
                HttpContext.Current.Session["ErrorLocation"] = "VendorMaster Class, Add Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
                string sqlString = "INSERT INTO [DBO].[ASSETVENDORMASTER]([Id],[VENDORNAME],[VENDORALIAS],[CREATIONDATE],[CREATEDBYID],[UPDATEDDATE],[UPDATEDBYID],[ISACTIVE])" +
                    "VALUES(?,?,?,getdate(),?,getdate(),?,?)";
                conn = new OdbcConnection(connectionString);
                conn.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                command = new OdbcCommand(sqlString, conn);
                // ODBC matches "?" markers by position, not by name, so these values must be added
                // in the same order as the columns in the INSERT.
                command.Parameters.AddWithValue("?", strMaxId);
                command.Parameters.AddWithValue("?", strName);
                command.Parameters.AddWithValue("?", strAlias);
                command.Parameters.AddWithValue("?", strLoginId);
                command.Parameters.AddWithValue("?", strLoginId);
                command.Parameters.AddWithValue("?", Check);
                command.ExecuteNonQuery();
                command.Dispose();
                conn.Close();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            }
            catch (OdbcException ex)
            {
                isStatus = false;
                exp.WriteToLog("AssetVendorInfo Class, Add Function", ex.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                    conn.Close();
            }

            return isStatus;
        }

        /// <summary>
        /// Updates name, alias, updater, update time and active flag of the row with the given Id,
        /// and returns false instead of throwing when an OdbcException occurs. The creation columns
        /// are not touched.
        /// </summary>
        public bool Edit(string connectionString, string Id, string Name, string Alias, char Check)
        {
            OdbcConnection conn = null;
            OdbcCommand command = null;
            bool isStatus = true;
            try
            {
                string sqlString = "UPDATE [dbo].[ASSETVENDORMASTER] SET " +
                " [VendorName] = ?" +
                ",[VendorAlias] = ?" +
                ",[UpdatedDate] =getdate()" +
                 ",[UpdatedByID] = ?" +
                ",[IsActive] = ? " +
                " WHERE ID = ? ";
                conn = new OdbcConnection(connectionString);
                conn.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                command = new OdbcCommand(sqlString, conn);
                // The parameters follow the order of the "?" markers: name, alias, updater, active
                // flag, and last the Id for the WHERE clause.
                command.Parameters.AddWithValue("?", Name);
                command.Parameters.AddWithValue("?", Alias);

                command.Parameters.AddWithValue("?", strLoginId);
                command.Parameters.AddWithValue("?", Check);
                command.Parameters.Add("?", OdbcType.VarChar).Value = Id;
                command.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                command.Dispose();
                conn.Close();
                HttpContext.Current.Session["ErrorPosition"] = "After Connection Close";
            }
            catch (OdbcException ex)
            {
                isStatus = false;
                exp.WriteToLog("AssetVendorMaster Class, Edit Function", ex.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                    conn.Close();
            }
            return isStatus;
        }
        /// <summary>
        /// Writes a script that closes the popup without saving, and clears the stored
        /// before-change text so it is not left in the session.
        /// </summary>
        private void btCancel_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
            Session.Remove("valuesBeforeOperation");

        }
        /// <summary>
        /// Doubles every single quote so the value can sit inside a SQL string literal, for example
        /// O'Neil becomes O''Neil; null is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Adds one row to SelsalixAuditLog by building the INSERT as text, with each value passed
        /// through EscapeSqlLiteral. The call is made around each Add, Edit and Delete, and again
        /// when one of those fails.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            string strSql;
            // A null session value joins in as an empty string, so the literal becomes ''.
            // ControlName is the file name of the request path, such as "AssetVendorInfo.aspx",
            // and the MasterId, OperationType, BeforeValue and AfterValue columns are left empty.
            strSql = "insert into SelsalixAuditLog(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress) " +
                  "values('" + EscapeSqlLiteral((string)Session["UserId"]) + "','',getdate(),'" + EscapeSqlLiteral(Path.GetFileName(Request.Path)) + "','" + EscapeSqlLiteral(ChangeDescription) + "','','','','" + EscapeSqlLiteral((string)Session["IPAddress"]) + "')";
            this.genClass.ExecuteSQLQuery(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strSql);
        }

        /// <summary>
        /// Deletes the row in edit mode after the same access and button checks as Add. The audit
        /// entries follow the same before, change, after pattern.
        /// </summary>
        private void btDelete_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (!hasPageAccess || !btDelete.Enabled)
            {
                return;
            }
            try
            {
                WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Delete");
                areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"],
                             (string)Session["valuesBeforeOperation"],DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                // Delete rethrows on failure, so the after-audit entry and the close script are
                // skipped and the catch below logs the error instead.
                Delete(connectionString, Id);
                valuesAfterOperation = "After Deleted Record From AssetVendorMaster,Id=" + Id;
                areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"],
                                    valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Delete");
                string closeScript;
                // Delete has already written its own refresh and alert scripts to the response;
                // this script follows them and also closes the popup.
                closeScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click();}self.close();</SCRIPT>";
                Response.Write(closeScript);

                Session.Remove("valuesBeforeOperation");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetVendorInfo.ASPX.CS, btnDelete function", ex.ToString());
                WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Delete with Exception");
            }
        }

        /// <summary>
        /// Deletes by Id and writes script that refreshes the opener and shows an alert. Any
        /// exception is logged and passed on to btDelete_Click.
        /// </summary>
        private void Delete(string connectionString, string Id)
        {
            OdbcConnection conn = null;
            OdbcCommand command = null;
            string sqlStmt = "";
            try
            {
                HttpContext.Current.Session["ErrorLocation"] = "AssetVendorMaster Class, Delete Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
                // Removes the row whose id matches the page's Id; a missing id deletes nothing and
                // raises no error.
                sqlStmt = "Delete from AssetVendorMaster where id = ?";
                conn = new OdbcConnection(connectionString);
                conn.Open();
                command = new OdbcCommand(sqlStmt, conn);
                command.Parameters.AddWithValue("?", Id);
                command.ExecuteNonQuery();
                command.Dispose();
                conn.Close();
                string strVal;
                // Written only after ExecuteNonQuery returns, so the opener is refreshed and the
                // alert is shown only when the delete statement ran without an exception.
                strVal = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click(); }</SCRIPT>";
                HttpContext.Current.Response.Write(strVal);
                HttpContext.Current.Response.Write("<script language='javascript'> {alert(' Vendor Succesfuly Delete Record.');} </script>");
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetVendorMaster Class, Edit Function", ex.ToString());
                throw;
            }
            finally
            {
                // The finally block checks the connection state before closing it, so a connection
                // that was never opened is not closed.
                if (conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }

    }
}
