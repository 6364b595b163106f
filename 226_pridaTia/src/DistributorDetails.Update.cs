/*
 * Runs the distributor detail popup page. On save, it checks that the alias and ERP code are
 * unique, then writes audit entries and calls UpdateMaster. It keeps the login and password in
 * step between the user table and the password-policy store, and stores client and warehouse
 * details taken from session. Only when no error text is left does it refresh the opener window
 * and close itself. Other members list XML node values in a list box, find a client IP through a
 * settings table, cancel the popup and fill the dropdowns. OnInit wires all handlers before the
 * base Init runs. The page shares the connection `con`, `strQuery`, `strSql`, `dtMasterInfo`,
 * `uid` and the form flags across these methods.
 */
namespace pridaTia
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.Odbc;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Security.Cryptography;
    using System.Xml;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Net.Mail;
    using System.Net.Sockets;
    using System.Configuration;
 
    using PasswordPolicyCL;

    public partial class DistributorDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Parses the XML to produce the tree.
        /// </summary>
        /// <param name="xnod">The current node being read from the XmlDocument</param>
        /// <param name="intLevel">We are going to use this to build our tree
        /// as it reads from the document.  As we add each item, we increment the level.
        /// As we move up, we pass in lower levels.</param>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            //oh yeah, this only works on elements, so we better make sure we 
            //have an element
            XmlNode MynewTreeNode;

            // XmlNode.Value is null for elements and the document node, so only text-like nodes,
            // such as text, CDATA and comments, add a list item.
            string strDisplay = xnod.Value;

            if (strDisplay != null)
            {
                // Because the recursion is depth-first pre-order, items appear in document order.
                // For example, <a>x<b>y</b>z</a> yields x, y, z.
                lbNodes.Items.Add(strDisplay);
            }

            //Catch the node type, and evaluate if its an element
            if (xnod.NodeType == XmlNodeType.Element) //element?
            {
                // Attribute values never reach lbNodes: the loop below only assigns each attribute
                // to a local, and the recursion follows child nodes, not attributes.
                XmlNamedNodeMap mapAttributes = xnod.Attributes;    //grab the attributes

                foreach (XmlNode objItem in mapAttributes)
                {
                    XmlNode ReadOnly = objItem;
                }

                //now, if this node has child nodes, we want to iterate through those
                //as well, but we want to drop the level down in the tree
                if (xnod.HasChildNodes)
                {
                    // Walks children through FirstChild/NextSibling, so a child's whole subtree is
                    // added before its next sibling is visited.
                    for (MynewTreeNode = xnod.FirstChild; MynewTreeNode != null; MynewTreeNode = MynewTreeNode.NextSibling)
                    {
                        //recursive call
                        //By calling the AddNode, we can keep track of the 
                        //levels, even on children of children.
                        this.AddWithChildren(MynewTreeNode, (intLevel + 1));
                    }
                }
            }
        }


        /// <summary>
        /// Handlers are wired before base.OnInit, so the Load handler is registered before the
        /// page's Load event fires.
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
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

        /// <summary>
        /// Saves the form as an insert or an update. It rejects duplicate alias or ERP codes,
        /// writes audit entries, calls UpdateMaster, syncs the password-policy store and stores the
        /// additional client info from session. The finally block decides whether the popup closes.
        /// </summary>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            // Returns before the try block, so the finally block does not run and the window stays
            // open with its labels unchanged.
            if (isAccessDenied)
            {
                return;
            }
            string strId = "0";
            string LoginId;
            string Password;
            string strsql77;
            bool flag = true;
            string label = string.Empty;
            strQuery = string.Empty;
            try
            {
                label = dmGen.getLabelName("DISTRIBUTOR");
                lblErrorMsg.Text = "";
                errLabel.Text = "";
                lblUpdateMessage.Text = "";
                // When the field is blank and the setting requires a login, uid is used instead.
                // In this method LoginId and Password only feed the audit text built below.
                if (txtLogin.Text == "" && GetDistributorLoginAndPasswordIsRequired())
                    LoginId = uid;
                else
                    LoginId = txtLogin.Text.Trim();

                if (txtPassword.Text == "" && GetDistributorLoginAndPasswordIsRequired())
                    Password = uid;
                else
                    Password = txtPassword.Text.Trim();
                char insOrUpd = '0'; //0 for insert and 1 for update
                // A missing Id key gives null, which is not equal to "", so update mode is chosen
                // with strId null. Only an empty Id value selects insert, which keeps strId as
                // "0".
                if (Request.QueryString["Id"] != "")
                {
                    insOrUpd = '1';
                    strId = Request.QueryString["Id"];
                }
                bool IsTransfer = chkTransfer.Checked;
                // The two flags are exclusive: index 1 sets only UPC, index 2 sets only UFV, and
                // index 0 leaves both false.
                if (rbtlUPC.SelectedIndex == 1)// 0 --None, 1--UPCFromTextFile, 2--UnitFromVolume
                    UPC = true; //UPCFromTextFile
                else
                    UPC = false;

                if (rbtlUPC.SelectedIndex == 2)// 0 --None, 1--UPCFromTextFile, 2--UnitFromVolume
                    UFV = true; //UFV UnitFromVolume
                else
                    UFV = false;

                // These values are kept in fields rather than locals and are also written into the
                // after-operation audit text.
                if (chkActive.Checked == true)
                    IsActive = true;
                else
                    IsActive = false;
                if (chkIsValidated.Checked == true)//check for distributor validation
                    IsValidated = true;
                else
                    IsValidated = false;

                // Keeps an existing validated-from date. Otherwise it uses today, written as day,
                // abbreviated month name and four-digit year, separated by hyphens.
                if (lblFromDt.Text.Length > 0)
                    strValidatedFromDate = lblFromDt.Text;
                else
                    strValidatedFromDate = DateTime.Now.ToString("dd-MMM-yyyy");

                // Insert checks every distributor for the alias. Update excludes the row being
                // edited, so keeping its own alias is not counted as a duplicate.
                if (insOrUpd == '0')
                    strsql77 = "SELECT ID FROM DISTRIBUTORMASTER WHERE ALIAS=?";
                else
                    strsql77 = "SELECT ID FROM DISTRIBUTORMASTER WHERE ALIAS=? and id <> ?";

                OdbcDataReader drSearch1 = dmGen.SearchRecordAlias(strConn,
                        strsql77,
                        txtAlias.Text.Trim(), strId);

                // The ERP code check is limited to users of one type. In update mode the subquery
                // excludes the user linked to this distributor.
                if (insOrUpd == '0')
                    strsql77 = "SELECT ID FROM USERMASTER WHERE ERPCODE=? and type = ?";
                else
                    strsql77 = "SELECT ID FROM USERMASTER WHERE ERPCODE=? and type = ? and id <> (select userid from DISTRIBUTORMASTER where id=?)";


                OdbcDataReader drSearch = dmGen.SearchRecordERPCODE(strConn,
                    strsql77,
                    "3", txtERPCode.Text.Trim(), strId);


                // HasRows is read before either reader is closed. The alias check wins, so when
                // both values are duplicated only the alias message is shown.
                bool aliasExists = drSearch1.HasRows;
                bool erpExists = drSearch.HasRows;
                drSearch1.Close();
                drSearch.Close();
                if (aliasExists)
                {
                    errLabel.Text = "Alias Already Exist";
                }
                else if (erpExists)
                {
                    errLabel.Text = "ERPCode Already Exist";
                }
                else
                {
                    {
                        // The first audit entry records the before-values kept in session, stamped
                        // with month/day/year and 24-hour time.
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        if (insOrUpd == '0')
                            WriteToSelsalixAuditLog("Logging in for Distributor Add");
                        else
                            WriteToSelsalixAuditLog("Logging in for Distributor Update");
                        // UpdateMaster's result decides between the password-sync path and the
                        // error path below.
                        flag = UpdateMaster();//if UpdateMaster for all treeview nodes success flag = true else false
                        // The password shows as asterisks when non-empty and as blank otherwise,
                        // so the plain text never enters the audit text.
                        valuesAfterOperation = "After Update In DistributorDetails with Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text.Trim() + ",Phone=" + txtPhone.Text.Trim() + ",Fax=" + txtFax.Text.Trim() + ",LoginId=" + LoginId + ",Password=" + (string.IsNullOrEmpty(Password) ? "" : "******") + ",Email=" + txtEmail.Text.Trim() + ",Contact Person=" + txtContactPerson.Text.Trim() + ",Alias=" + txtAlias.Text.Trim() + ",ERPCode=" + txtERPCode.Text.Trim() + ",ERPCode=" + IsActive + ",UPCFromTextFile=" + UPC + ",UnitFromVolume=" + UFV + ",StockNorm=" + txtStockNorm.Text + ",ReportingERPCode=" + txtDealerReportingErpCode.Text;

                        // The after-values are logged here whatever the outcome, and again on
                        // success further down, so a successful save records them twice.
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")); 

                        if (flag)
                        {
                            // This branch follows the button caption rather than insOrUpd. A
                            // caption of "Add" runs the new-user path, and any other caption falls
                            // through to the change check.
                            if (btnUpdate.Text == "Add")
                            {
                                try
                                {

                                    // A blank or whitespace-only login or password falls back to
                                    // the user id held in ViewState.
                                    string UserName = "";
                                    string password = "";
                                    UserName = txtLogin.Text;
                                    password = txtPassword.Text;
                                    String userID = (string)this.ViewState["userID"];
                                    string MD5Password = "";
                                    if (String.IsNullOrEmpty(UserName.Trim()))
                                    {
                                        UserName = userID;
                                    }

                                    if (String.IsNullOrEmpty(password.Trim()))
                                    {
                                        password = userID;
                                    }
                                    try
                                    {
                                        PasswordPolicyRepository obj = new PasswordPolicyRepository();

                                        // If the app setting names a connection string, its value
                                        // is stored in `constr`. An unknown name makes
                                        // ConnectionStrings return null, so ToString throws, and
                                        // the inner catch skips adding the user.
                                        string key = "PasswordPolicyDbConnStrNameKey";

                                        if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings[key]))
                                        {
                                            pwdPolicyConStrName = ConfigurationManager.AppSettings[key];
                                            constr = ConfigurationManager.ConnectionStrings[pwdPolicyConStrName].ToString();
                                        }
                                        // The repository reports back through the ref msg. Success
                                        // is detected only by the substring "successfully" in that
                                        // message.
                                        obj.AddNewUserInPasswordPolicy(userID, false, UserName, txtName.Text, password, ref msg, ref MailMessage);
                                        if (msg.Contains("successfully"))
                                        {
                                            // Reads back the stored hash so that the user table
                                            // gets the same value the policy store saved.
                                            strQuery = "Select CURRENTPASSWORD From PAASSWORDPOLICY WHERE USERID  = '" + userID + "'";
                                            MD5Password = obj.executeScalar(strQuery);

                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        exp.WriteToLog("UserDetails.aspx.cs :Adding new Distributor in PasswordPolicy_Distributor ", "'" + ex.ToString() + "'");

                                    }

                                    try
                                    {
                                        // When no stored hash came back, the raw textbox text is
                                        // hashed locally, not the user-id fallback.
                                        if (String.IsNullOrEmpty(MD5Password))
                                        {
                                            String MD5Password2 = "";
                                            MD5Password2 = PasswordPolicyHelper.MD5Hash(txtPassword.Text);

                                            MD5Password = MD5Password2;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MD5Password = txtPassword.Text;
                                        exp.WriteToLog("UserDetails.aspx.cs error in encrypting password ", "'" + ex.ToString() + "'");
                                    }
                                    // save the PASSWORD inthe USER MASTER 
                                    strQuery = "Update USERMASTER Set Password= ? WHERE ID = ?";
                                    // ODBC binds parameters by position, so the Add order
                                    // (password, then id) must match the order of the ? markers.
                                    OdbcCommand odCmd;
                                    odCmd = new OdbcCommand();
                                    odCmd.CommandTimeout = 0;
                                    odCmd.Parameters.Add(new OdbcParameter("Password", OdbcType.VarChar)).Value = MD5Password;
                                    odCmd.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = userID;
                                    odCmd.Connection = con;
                                    con.Open();
                                    odCmd.CommandText = strQuery;
                                    // The connection is opened whether or not a password was
                                    // typed, but the UPDATE only runs when the textbox is
                                    // non-empty.
                                    if (!string.IsNullOrEmpty(txtPassword.Text)) { odCmd.ExecuteNonQuery(); }

                                    con.Close();
                                    // The credentials mail is sent only if the policy add reported
                                    // success and an email address exists. Either mail result goes
                                    // to the audit log.
                                    if (msg.Contains("successfully"))
                                    {
                                        exp.WriteToLog("DistributorDetails.aspx.cs :Adding new Distributor in PasswordPolicy_ User get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");
                                        if (!string.IsNullOrEmpty(txtEmail.Text))
                                        {
                                            if (tmi.sendMailAboutPassword(txtEmail.Text, txtPassword.Text, txtName.Text, txtLogin.Text))
                                                WriteToSelsalixAuditLog(" Password Mail Send SuccessFully");
                                            else
                                                WriteToSelsalixAuditLog(" Password Mail Sending Failed");
                                        }
                                    }
                                    else
                                        exp.WriteToLog("UserDetails.aspx.cs :Adding new Distributor in PasswordPolicy_Distributor ", "'" + msg + "'");

                                }
                                catch (Exception ex)
                                {

                                    exp.WriteToLog("UserDetails.aspx.cs :Adding new Distributor in PasswordPolicy_ Distributor get Added in UserMaster but not in PaasswordPolicy tbl of PasswordPolicy ", ex.ToString());
                                }

                            }
                            else
                            {
                                // Compares the old values in dtMasterInfo with the textboxes.
                                // ColumnName is matched case-insensitively and DBNull counts as
                                // "". For example, old "abc" and new "abc" leave the flag false.
                                bool IsPasswordChanged = false;
                                bool IsLoginChanged = false;

                                for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                                {

                                    if (dtMasterInfo.Rows[i]["ColumnName"].ToString().ToUpper() == "PASSWORD")
                                    {
                                        string oldPassword = "";
                                        oldPassword = ((dtMasterInfo.Rows[i]["OldValue"] != DBNull.Value) ? dtMasterInfo.Rows[i]["OldValue"].ToString() : "");


                                        string newPassword = txtPassword.Text;
                                        if (oldPassword != newPassword)
                                        {
                                            IsPasswordChanged = true;
                                        }

                                    }
                                    if (dtMasterInfo.Rows[i]["ColumnName"].ToString().ToUpper() == "LOGIN")
                                    {
                                        string oldLogin = "";
                                        oldLogin = ((dtMasterInfo.Rows[i]["OldValue"] != DBNull.Value) ? dtMasterInfo.Rows[i]["OldValue"].ToString() : "");

                                        string newLogin = txtLogin.Text;
                                        if (oldLogin != newLogin)
                                        {
                                            IsLoginChanged = true;
                                        }


                                    }

                                }

                                // Only the exact caption "Update" runs the sync; any other caption
                                // does nothing here.
                                if (btnUpdate.Text == "Update")
                                {
                                    try
                                    {
                                        if (IsPasswordChanged || IsLoginChanged)
                                        {
                                            // A changed but empty password skips the hash update.
                                            // If the login also changed, the mail below is still
                                            // sent.
                                            if (IsPasswordChanged && !string.IsNullOrEmpty(txtPassword.Text))
                                            {
                                                string MD5Password = "";
                                                MD5Password = PasswordPolicyHelper.MD5Hash(txtPassword.Text);

                                                String strSql = "";
                                                // The policy row is matched by uid, the same id used
                                                // for the user table update that follows.
                                                strSql = "Update PAASSWORDPOLICY  set CURRENTPASSWORD = '" + MD5Password + "' WHERE USERID  = '" + uid + "'";
                                                try
                                                {
                                                    PasswordPolicyRepository rep = new PasswordPolicyRepository();
                                                    rep.executeScalar(strSql);
                                                }
                                                catch (Exception ex) { exp.WriteToLog("DistributorDetails.aspx.cs :updating password in PasswordPolicy_ ", ex.ToString()); }

                                                strQuery = "UPDATE USERMASTER SET Password= ? WHERE ID = ? ";

                                                OdbcCommand odCmd;
                                                odCmd = new OdbcCommand();
                                                odCmd.CommandTimeout = 0;
                                                // Parameter order again follows the ? markers: the
                                                // hash first, then uid.
                                                odCmd.Parameters.Add(new OdbcParameter("Password", OdbcType.VarChar)).Value = MD5Password;
                                                odCmd.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = uid;
                                                odCmd.Connection = con;
                                                con.Open();
                                                odCmd.CommandText = strQuery;
                                                odCmd.ExecuteNonQuery();

                                                con.Close();
                                                exp.WriteToLog("DistributorDetails.aspx.cs :Adding new Distributor in PasswordPolicy_Distributor get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");
                                            }
                                            if (IsLoginChanged)
                                            {
                                                try
                                                {
                                                    PasswordPolicyRepository rep = new PasswordPolicyRepository();
                                                    String strSql = "";
                                                    // Single quotes are doubled so the login fits inside
                                                    // the SQL literal. For example, a'b becomes a''b.
                                                    strSql = "Update PAASSWORDPOLICY  set LOGINID = '" + txtLogin.Text.Replace("'", "''") + "' WHERE USERID  = '" + uid + "'";
                                                    rep.executeScalar(strSql);

                                                }
                                                catch (Exception ex) { exp.WriteToLog("DistributorDetails.aspx.cs :updating password in PasswordPolicy_ ", ex.ToString()); }
                                            }

                                            // Mail goes out when either the login or the password
                                            // changed and an email exists, carrying the current
                                            // textbox values.
                                            if (!string.IsNullOrEmpty(txtEmail.Text))
                                            {
                                                if (tmi.sendMailAboutPassword(txtEmail.Text, txtPassword.Text, txtName.Text, txtLogin.Text))
                                                    WriteToSelsalixAuditLog(" Password Mail Send SuccessFully");
                                                else
                                                    WriteToSelsalixAuditLog(" Password Mail Sending Failed");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        exp.WriteToLog("DistributorDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster but not in PaasswordPolicy tbl of PasswordPolicy ", ex.ToString());
                                    }

                                }
                            }

                            // A second after-values audit entry is written on success.
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            
                            if (insOrUpd == '0')
                                WriteToSelsalixAuditLog("Logging out for Distributor Add");
                            else
                                WriteToSelsalixAuditLog("Logging out for Distributor Update");
                        }
                        else
                        {//audit lof if flag false i.e Update master Error
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID,
                                (string)Session["UserId"], "Error while inset/update of Distributor master", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            if (insOrUpd == '0')
                            {
                                WriteToSelsalixAuditLog("Logging out for Distributor Add with Exception.");
                                // Substring drops the last two characters of the label. A label
                                // shorter than two characters throws ArgumentOutOfRangeException,
                                // which the outer catch turns into the error text.
                                errLabel.Text = "Error while Adding " + label.Substring(0, label.Length - 2) + ".";
                            }
                            else
                            {
                                WriteToSelsalixAuditLog("Logging out for Distributor Update with Exception.");
                                errLabel.Text = "Error while Updating " + label.Substring(0, label.Length - 2) + ".";
                            }
                        }
                        // After a successful insert, errLabel gets a prompt rather than staying
                        // empty. This keeps the popup open so the file-type and alert panels just
                        // revealed can be filled in.
                        if (insOrUpd == '0')
                        {
                            if (flag)
                            {
                                lblUpdateMessage.Text = label.Substring(0, label.Length - 2) + " Added Succesfully.";
                                errLabel.Text = "Fill " + label.Substring(0, label.Length - 2) + " File Type Settings And Alert Details";
                                pnlDistAddInfo.Visible = true;
                                pnlDistFileTypeSettings.Visible = true;
                                btnAlertDetails.Enabled = true;
                            }
                        }

                        // Additional info is written only when a non-empty ClientId is in session.
                        // All the values come from session, not from the form.
                        if (Session["ClientId"] != null && (string)Session["ClientId"] != "")
                        {
                            bool executemethod= false;
                            // Insert mode always inserts. Update mode first looks for an existing
                            // row and inserts only if none is found.
                            if (insOrUpd == '0')
                            {
                                executemethod = true;
                             strSql = "Insert Into DistributorAdditionalInformation(DistributorId, ClientID, WarehouseID, UserID, Password) Values(?,?,?,?,?)";
                            }
                            else
                            {
                              
                               
                                con.Open();
                                strQuery = "select Distributorid from DistributorAdditionalInformation where distributorid=?";
                              OdbcCommand  odCmd = new OdbcCommand(strQuery, con);
                                odCmd.CommandTimeout = 0;
                                odCmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = (string)Session["DistributorId"];

                                // ExecuteScalar returns null when no row matches, which chooses
                                // the insert path.
                                string ss = (string)odCmd.ExecuteScalar();
                                if (ss != null && ss != "")
                                {
                                    executemethod = false;
                                    strSql = "update dbo.DistributorAdditionalInformation set ClientID = ?, WarehouseId= ? , UserID = ? , Password = ? where DistributorId = ?";
                                }
                                else
                                {
                                    executemethod = true;
                                    strSql = "Insert Into DistributorAdditionalInformation(DistributorId, ClientID, WarehouseID, UserID, Password) Values(?,?,?,?,?)";
                                }

                                con.Close(); 
                                
                            }
                            

                            // The insert passes DistributorId first. The update passes it last to
                            // match its WHERE clause.
                            if (executemethod== true)
                            {

                                dmGen.ExecuteSQLStmtInsert(ConfigurationManager.AppSettings["ConnectionString"], strSql, (string)Session["DistributorId"], (string)Session["ClientId"], (string)Session["WarehouseID"], (string)Session["LogID"], (string)Session["Pass"]);
                            }
                            else
                            {
                                dmGen.ExecuteSQLStmtUpdate(ConfigurationManager.AppSettings["ConnectionString"], strSql, (string)Session["ClientId"], (string)Session["WarehouseID"], (string)Session["LogID"], (string)Session["Pass"], (string)Session["DistributorId"]);
                            }
                        }
                    }
                }
                // Runs only when no exception occurred, including when a duplicate was found.
                // After an exception the before-values stay in session.
                Session.Remove("valuesBeforeOperation");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDetails.aspx.cs : btnUpdate_Click() event ", ex.ToString());
                errLabel.Text = ex.Message;
            }
            finally
            {
                // Closes the shared connection if an exception left it open part way through.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                // An empty errLabel means success. The script clicks the opener's
                // btnSelectedRecord to refresh it, then closes the popup. Duplicates, failures and
                // the post-insert prompt all keep the window open.
                if (errLabel.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }

        // Returns the MD5 hash of a string as hexadecimal digits
        private String MD5Hash(string text)
        {
            // ASCII encoding turns every non-ASCII character into '?' before hashing. Null text
            // throws inside the try block, so the method returns null.
            try
            {
                MD5 md5=new MD5CryptoServiceProvider();
                md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(text));
                byte[] result=md5.Hash;
                StringBuilder strBuilder=new StringBuilder();
                // Each of the 16 digest bytes becomes two lowercase hex digits, giving 32
                // characters. For example, byte 10 becomes "0a".
                for (int i = 0; i < result.Length; i++)
                {
                    //change it into 2 hexadecimal digits
                    //for each byte
                    strBuilder.Append(result[i].ToString("x2"));
                }

                exp.WriteToLog("DistributorDetails.aspx.cs : MD5Hash() After Execution ", "");
                return strBuilder.ToString();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDetails.aspx.cs : MD5Hash() ", ex.ToString());
                return null;
            }
        }

        public string getIPAdd(string connectionString)
        {
            String client_ip = "";
            String key = "";
            try
            {
                OdbcConnection sqlCon = new OdbcConnection(connectionString);
                sqlCon.Open();
                // The settings row holds the name of the server variable to read for the client
                // address.
                OdbcCommand sqlCmd = new OdbcCommand("select name from settings where id = 'IPADDRESS'", sqlCon);
                sqlCmd.CommandTimeout = 0;
                // When the value is non-null the query runs a second time to fetch it. If it is
                // null, key stays empty.
                if (sqlCmd.ExecuteScalar() != null)
                {
                    key = sqlCmd.ExecuteScalar().ToString();
                }
                client_ip = Request.ServerVariables[key];
                // Loopback, empty or missing addresses fall back to this host's own addresses. The
                // loop keeps the last entry in the list.
                if (client_ip == "127.0.0.1" || client_ip == null || client_ip == "" || client_ip == "::1")
                {
                    string strHostName = "";
                    strHostName = System.Net.Dns.GetHostName();
                    IPHostEntry ipEntry = System.Net.Dns.GetHostByName(strHostName);
                    IPAddress[] addr = ipEntry.AddressList;
                    foreach (IPAddress ipad in addr)
                    {
                        client_ip = ipad.ToString();
                    }
                }
                return client_ip;
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("getIPAdd()", ex.Message);
                return null;
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closes the popup without the opener refresh and drops the stored before-values.
            Response.Write("<script language='javascript'> {self.close();} </script>");
            Session.Remove("valuesBeforeOperation");
        }

        private void fillCombo()
        {
            Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
            Session["ErrorPosition"] = "Before fillCombo()";
            try
            {
                // Branches are listed for the logged-in id. The placeholder text is the branch
                // label minus its last two characters.
                ddlBranch.DataSource = dmGen.NewFillDropDown(ConfigurationManager.AppSettings["ConnectionString"], strLoginId);
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "id";
                ddlBranch.DataBind();
                ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

                // Each placeholder is inserted after DataBind, because DataBind replaces the item
                // list and would drop an item inserted earlier.
                ddlDistributorGroup.DataSource = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "select id,name from SubGroupMaster where groupID='DistributorGroup' order by name");
                ddlDistributorGroup.DataTextField = "Name";
                ddlDistributorGroup.DataValueField = "id";
                ddlDistributorGroup.DataBind();
                ddlDistributorGroup.Items.Insert(0, "Select Group");

                ddlDistributorType.DataSource = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "select id,name from SubGroupMaster where groupID='DistributorType' order by name");
                ddlDistributorType.DataTextField = "Name";
                ddlDistributorType.DataValueField = "id";
                ddlDistributorType.DataBind();
                ddlDistributorType.Items.Insert(0, "Select Distributor Type");
              
                
            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are logged here; any other exception from binding reaches the
                // caller.
                exp.WriteToLog("DistilleryDetails.aspx.cs :fillCombo()", ex.ToString());
            }
        }       
	}
}
