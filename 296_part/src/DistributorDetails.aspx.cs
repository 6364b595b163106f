/*
 * Handles the add/edit popup for a distributor record. The Update button checks that the alias and
 * ERP code are not already taken, then saves the master row through UpdateMaster and writes audit
 * entries before and after the save. On Add it registers the new user with the password policy
 * store; on Update it rehashes a newly typed password, and in both cases it copies the password
 * into USERMASTER and mails it. It then stores any client/warehouse details kept in Session, and
 * closes the popup and refreshes the opener when no error text is left. Helpers escape SQL
 * literals, hash text, resolve the client IP and fill the dropdowns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Net;
using System.IO;
using PasswordPolicyCL;
using CLImport;

public partial class DistributorDetails : System.Web.UI.Page
{
    #region Fields
    /// <summary>
    /// Shared helper used for the label lookup, duplicate searches, dropdown data and the final
    /// DistributorAdditionalInformation statement.
    /// </summary>
    GenClass dmGen = new GenClass();
    Export exp = new Export();
    string msg;
    string MailMessage;
    /// <summary>
    /// Writes the audit rows that bracket each save, using the ConnectionString app setting and the
    /// session id.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    string valuesBeforeOperation;
    /// <summary>
    /// Built after UpdateMaster returns, and written to the audit log once before the password step
    /// and again after it when the save succeeded.
    /// </summary>
    string valuesAfterOperation;
    string USERid;
    /// <summary>
    /// Sends the password mail after a password is set on Add or Update.
    /// </summary>
    TestMailImport tmi = new TestMailImport();
    string constr;
    PasswordPolicyRepository ppRepository = new PasswordPolicyRepository();
    /// <summary>
    /// Static, so one value is shared by every request in the application domain. It takes the last
    /// user id created through Add and is the fallback for the login name and password when those
    /// boxes are empty.
    /// </summary>
    static string uid;
    #endregion

    /// <summary>
    /// Runs the whole save. It returns early with only errLabel set when a duplicate is found, and
    /// otherwise continues through the audit, master save, password, additional-info and
    /// popup-close steps in that order.
    /// </summary>
    private void btnUpdate_Click(object sender, EventArgs e)
    {
        string ID = "0";
        string strLoginName = "";
        string strPassword = "";
        string strQuery = "";
        bool flag = true;
        string strLabel = string.Empty;
        try
        {
            // Later trimmed with Substring(0, Length - 2): a label of n characters keeps its first
            // n - 2. A label shorter than two characters would throw into the outer catch.
            strLabel = dmGen.getLabelName("DISTRIBUTOR");
            lblErrorMsg.Text = "";
            errLabel.Text = "";
            lblUpdateMessage.Text = "";
            // An empty login box falls back to the static uid, which may belong to an earlier
            // request.
            if (txtLogin.Text == "")
                strLoginName = uid;
            else
                strLoginName = txtLogin.Text.Trim();
            if (txtPassword.Text == "")
                strPassword = uid;
            else
                strPassword = txtPassword.Text.Trim();

            // '0' means add and '1' means an Id came in the query string, so this is an edit of
            // that record.
            char MasterFlag = '0';
            if (Request.QueryString["Id"] != "")
            {
                MasterFlag = '1';
                ID = Request.QueryString["Id"];
            }

            // Index 1 sets only UPC, index 2 sets only UFV, and index 0 leaves both false, so the
            // two flags are never true together.
            if (rbtlUPC.SelectedIndex == 1)
                UPC = true;
            else
                UPC = false;
            if (rbtlUPC.SelectedIndex == 2)
                UFV = true;
            else
                UFV = false;
            if (chkActive.Checked)
                IsActive = true;
            else
                IsActive = false;
            if (chkIsValidated.Checked)
                IsValidated = true;
            else
                IsValidated = false;
            if (lblFromDt.Text.Length >= 0)
                strValidatedFromDate = lblFromDt.Text;
            else
                strValidatedFromDate = DateTime.Now.ToString("dd-MMM-yyyy");
            // On edit the current row is excluded, so keeping the record's own alias does not
            // count as a duplicate.
            if (MasterFlag == '0')
            {
                strQuery = "SELECT ID FROM DISTRIBUTORMASTER WHERE ALIAS='" + EscapeSql(txtAlias.Text.Trim()) + "'";
            }
            else
            {
                strQuery = "SELECT ID FROM DISTRIBUTORMASTER WHERE ALIAS='" + EscapeSql(txtAlias.Text.Trim()) + "' and id <> '" + EscapeSql(ID) + "'";
            }
            OdbcDataReader odrExist = dmGen.SearchRecord(strConn, strQuery);
            // ERP codes are checked against type '3' users. On edit, the user linked to this
            // distributor is left out through the subquery.
            if (MasterFlag == '0')
            {
                strQuery = "SELECT ID FROM USERMASTER WHERE ERPCODE='" + EscapeSql(txtERPCode.Text.Trim()) + "' and type = '3'";
            }
            else
            {
                strQuery = "SELECT ID FROM USERMASTER WHERE ERPCODE='" + EscapeSql(txtERPCode.Text.Trim()) + "' and type = '3' and id <> (select userid from DISTRIBUTORMASTER where id='" + EscapeSql(ID) + "')";
            }
            OdbcDataReader odrExistPlCode = dmGen.SearchRecord(strConn, strQuery);
            // If both values are duplicated, only the alias message shows. Nothing is written in
            // either case, and the non-empty errLabel keeps the popup open in the finally block.
            if (odrExist.HasRows)
            {
                errLabel.Text = "Alias Already Exist";
            }
            else if( odrExistPlCode.HasRows)
            {
                errLabel.Text = "ERPCode Already Exist";
            }
            else
            {
                string strAreaViewID = (string)Session["AreaViewId"];
                // Unboxing a missing session value to bool throws, which sends control to the
                // outer catch before anything is saved.
                bool IsDiffImport = (bool)Session["flagIsDiffImport"];
                // Logs the before-values captured by whatever opened the form, ahead of the save.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                if (MasterFlag == '0')
                {
                    WriteToSelsalixAuditLog("Logging in for Distributor Add");
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging in for Distributor Update");
                }
                flag = UpdateMaster();
                // The password is masked as ****** when present, so the audit text never carries
                // the typed value.
                valuesAfterOperation = "After Update In DistributorDetails with Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text.Trim() + ",Phone=" + txtPhone.Text.Trim() + ",Fax=" + txtFax.Text.Trim() + ",LoginId=" + strLoginName + ",Password=" + (string.IsNullOrEmpty(strPassword) ? "" : "******") + ",Email=" + txtEmail.Text.Trim() + ",Contact Person=" + txtContactPerson.Text.Trim() + ",Alias=" + txtAlias.Text.Trim() + ",ERPCode=" + txtERPCode.Text.Trim() + ",IsActive=" + IsActive + ",UPCFromTextFile=" + UPC + ",UnitFromVolume=" + UFV + ",StockNorm=" + txtStockNorm.Text + ",ReportingERPCode=" + txtDealerReportingErpCode.Text ;
              
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                if (flag == true)
                {
                    // The branch follows the button caption, not MasterFlag.
                    if (btnUpdate.Text == "Add")
                    {

                        try
                        {
                            // ViewState["userID"] must already hold the new user id. If it is
                            // missing, ToString throws, and the inner catch logs the error while
                            // the rest of the save continues.
                            string newUid = ViewState["userID"].ToString();
                            uid = newUid;
                            PasswordPolicyRepository ppp = new PasswordPolicyRepository();
                            string pwdPolicyConnStrName = "PasswordPolicyDbConnStrNameKey";
                            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[pwdPolicyConnStrName]))
                            {
                                pwdPolicyConStrName = ConfigurationManager.AppSettings[pwdPolicyConnStrName];
                                constr = ConfigurationManager.ConnectionStrings[pwdPolicyConStrName].ToString();
                            }
                            
                            // Fills msg and MailMessage by ref, and msg decides below whether the
                            // success log and the mail happen.
                            ppp.AddNewUserInPasswordPolicy(newUid, false, txtLogin.Text, txtName.Text, txtPassword.Text, ref msg, ref MailMessage);
                            USERid = ViewState["userID"].ToString();

                            // Reads back the password the policy store kept for the new user and
                            // writes it into USERMASTER, so both tables hold the same value.
                            string cp = "Select CURRENTPASSWORD From PAASSWORDPOLICY WHERE USERID  = '" + EscapeSql(newUid) + "'";
                            string createPassword = ppp.executeScalar(cp);
                            string uop = "Update USERMASTER Set Password= ? WHERE ID  = ?";
                            OdbcCommand Cmd = new OdbcCommand();
                            // The shared connection is opened for this one command and closed
                            // straight after. The finally block closes it again if an exception
                            // left it open.
                            Cmd.Connection = con;
                            con.Open();
                            Cmd.CommandText = uop;
                            Cmd.Parameters.AddWithValue("@Password", createPassword ?? "");
                            Cmd.Parameters.AddWithValue("@ID", newUid ?? "");
                            Cmd.ExecuteNonQuery();
                            con.Close();
                            // This is a case-sensitive substring test on the message returned by
                            // the policy repository.
                            if (msg.Contains("successfully"))
                            {
                                exp.WriteToLog("DistributorDetails.aspx.cs :Adding new Distributor in PasswordPolicy_ User get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy " , "");
                                if (tmi.sendMailAboutPassword(txtEmail.Text, txtPassword.Text, txtName.Text, txtLogin.Text))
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
                                exp.WriteToLog("UserDetails.aspx.cs :Adding new Distributor in PasswordPolicy_Distributor ", "'" + msg + "'");
                            }
                        }

                        catch (Exception exc)
                        {
                            exp.WriteToLog("UserDetails.aspx.cs :Adding new Distributor in PasswordPolicy_ Distributor get Added in UserMaster but not in PaasswordPolicy tbl of PasswordPolicy ", exc.ToString());

                        }
                    }
                    else if (btnUpdate.Text == "Update")
                    {
                        try
                        {
                            // Runs only when a new password of 1 to 20 characters was typed.
                            // Otherwise the stored password is left alone and no mail is sent.
                            if (txtPassword.Text != "" && txtPassword.Text.Length <= 20)
                            {
                                string UID = ViewState["userID"].ToString();
                                // Uses PasswordPolicyHelper.MD5Hash rather than this class's
                                // MD5Hash. The same hash goes into PAASSWORDPOLICY and USERMASTER.
                                string Hspwd = PasswordPolicyHelper.MD5Hash(txtPassword.Text);

                                string LastPass = "Update PAASSWORDPOLICY  set CURRENTPASSWORD = '" + EscapeSql(Hspwd) + "' WHERE USERID  = '" + EscapeSql(UID) + "'";
                                ppRepository.executeScalar(LastPass);
                                string um = "Update USERMASTER Set Password= ? WHERE ID  = ?";
                                OdbcCommand Cmd = new OdbcCommand();
                                Cmd.Connection = con;

                                con.Open();
                                Cmd.CommandText = um;
                                Cmd.Parameters.AddWithValue("@Password", Hspwd ?? "");
                                Cmd.Parameters.AddWithValue("@ID", UID ?? "");
                                Cmd.ExecuteNonQuery();
                                con.Close();
                                
                                    exp.WriteToLog("DistributorDetails.aspx.cs :Adding new Distributor in PasswordPolicy_Distributor get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");
                                    if (tmi.sendMailAboutPassword(txtEmail.Text, txtPassword.Text, txtName.Text, txtLogin.Text))
                                    {
                                        WriteToSelsalixAuditLog(" Password Mail Send SuccessFully");
                                    }
                                    else
                                    {
                                        WriteToSelsalixAuditLog(" Password Mail Sending Failed");
                                    }                               
                            }
                        }
                        catch (Exception exc)
                        {
                            exp.WriteToLog("UserDetails.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster but not in PaasswordPolicy tbl of PasswordPolicy ", exc.ToString());

                        }
                    }
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (MasterFlag == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Distributor Add");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Distributor Update");
                    }
                }
                else
                {
                    // A failed UpdateMaster skips the password step and sets errLabel below, which
                    // keeps the popup open.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of Distributor master", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (MasterFlag == '0')
                    {

                        WriteToSelsalixAuditLog("Logging out for Distributor Add with Exception.");
                        errLabel.Text = "Error while Adding " + strLabel.Substring(0, strLabel.Length - 2) + ".";
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Distributor Update with Exception.");
                        errLabel.Text = "Error while Updating " + strLabel.Substring(0, strLabel.Length - 2) + ".";
                    }
                }
                // After a successful add, errLabel is deliberately given text so the finally block
                // does not close the window, leaving the newly shown panels for file type settings
                // and alert details.
                if (MasterFlag == '0')
                {
                    if (flag)
                    {
                        lblUpdateMessage.Text = strLabel.Substring(0, strLabel.Length - 2) + " Added Succesfully.";
                        errLabel.Text = "Fill " + strLabel.Substring(0, strLabel.Length - 2) + " File Type Settings And Alert Details" ;
                        pnlDistAddInfo.Visible = true;
                        pnlDistFileTypeSettings.Visible = true;
                        btnAlertDetails.Enabled = true;
                    }
                }
                // Additional information is stored only when a ClientId is in Session. Its values
                // come from the DistributorId, ClientId, WarehouseID, LogID and Pass session keys,
                // and the fourth column is inserted as empty text.
                if (Session["ClientId"] != null && (string)Session["ClientId"] != "")
                {
                    // Add always inserts. Edit first checks for an existing row, then chooses
                    // between an update and an insert.
                    if (MasterFlag == '0')
                    {
                        strSql = "Insert Into DistributorAdditionalInformation Values('" + EscapeSql((string)Session["DistributorId"]) + "','" + EscapeSql((string)Session["ClientId"]) + "','" + EscapeSql((string)Session["WarehouseID"]) + "','','" + EscapeSql((string)Session["LogID"]) + "','" + EscapeSql((string)Session["Pass"]) + "')";
                    }
                    else
                    {
                        con.Open();

                        OdbcCommand cmdEx = new OdbcCommand("select Distributorid from DistributorAdditionalInformation where distributorid=?", con);
                        cmdEx.Parameters.AddWithValue("@DistributorId", (string)Session["DistributorId"] ?? "");
                        string strExists = (string)cmdEx.ExecuteScalar();
                        if (strExists != null && strExists != "")
                        {
                            strSql = "update dbo.DistributorAdditionalInformation set ClientID = '" + EscapeSql((string)Session["ClientId"]) + "', WarehouseId='" + EscapeSql((string)Session["WarehouseID"]) + "', UserID = '" + EscapeSql((string)Session["LogID"]) + "', Password='" + EscapeSql((string)Session["Pass"]) + "' where DistributorId ='" + EscapeSql((string)Session["DistributorId"]) + "'";
                        }
                        else
                        {
                            strSql = "Insert Into DistributorAdditionalInformation Values('" + EscapeSql((string)Session["DistributorId"]) + "','" + EscapeSql((string)Session["ClientId"]) + "','" + EscapeSql((string)Session["WarehouseID"]) + "','','" + EscapeSql((string)Session["LogID"]) + "','" + EscapeSql((string)Session["Pass"]) + "')";
                        }
                        con.Close();
                    }
                    // Runs whichever statement was built above against the ConnectionString app
                    // setting.
                    dmGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                }
            }
            // Reached only when no exception escaped, so an error leaves the before-values in
            // Session.
            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception ex)
        {
            // Any failure shows its message, which also keeps the popup open.
            errLabel.Text = ex.Message;
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // An empty errLabel is the success signal. The page clicks btnSelectedRecord in the
            // opener to refresh it, then closes itself, which needs window.opener to be present.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    #region Methods
    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
    /// O'Neil becomes O''Neil. Null passes through unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    /// <summary>
    /// Hashes the ASCII bytes of the text, so non-ASCII characters become '?' before hashing. Each
    /// of the 16 hash bytes is written as two lowercase hex digits, giving 32 characters; for
    /// example the byte 10 becomes "0a". Any exception, such as null text, returns null.
    /// </summary>
    public static string MD5Hash(string text)
    {
        try
        {
            System.Security.Cryptography.MD5 md5
                    = new System.Security.Cryptography.MD5CryptoServiceProvider();

            md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(text));

            byte[] result = md5.Hash;

            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

            for (int i = 0; i < result.Length; i++)
            {
                strBuilder.Append(result[i].ToString("x2"));
            }
            return strBuilder.ToString();
        }
        catch (Exception)
        {
            return null;
        }
    }
    /// <summary>
    /// Reads the name of a server variable from the IPADDRESS settings row and looks that variable
    /// up on the request. A loopback, null or empty result is replaced by an address of the local
    /// host. Only ODBC errors are caught, and they log and return null.
    /// </summary>
    public string getIPAdd(string connectionString)
    {
        string strIpAdd = "";
        string strIPAddType = "";
        try
        {
            OdbcConnection orcSys = new OdbcConnection(connectionString);
            orcSys.Open();
            OdbcCommand odcmd = new OdbcCommand("select name from settings where id = 'IPADDRESS'", orcSys);
            if ((odcmd.ExecuteScalar()) != null)
            {
                strIPAddType = odcmd.ExecuteScalar().ToString();
            }
            strIpAdd = Request.ServerVariables[strIPAddType];
            if (strIpAdd == "127.0.0.1" || strIpAdd == null || strIpAdd == "" || strIpAdd == "::1")
            {
                String strHostName = "";
                strHostName = System.Net.Dns.GetHostName();
                IPHostEntry IPHost = Dns.GetHostByName(strHostName);
                // Each pass overwrites the result, so the last address in the host's list is
                // returned.
                foreach (IPAddress ip in IPHost.AddressList)
                {
                    strIpAdd = ip.ToString();
                }
            }
            return strIpAdd;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("getIPAdd()", ex.Message);
            return null;
        }
    }
    /// <summary>
    /// Closes the popup without saving and drops the before-values from Session.
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }
    /// <summary>
    /// Records the error location in Session, then binds the branch, group and type dropdowns, each
    /// with a prompt item inserted at index 0 ahead of the data.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before fillCombo()";
        try
        {
            // Lists branches of users in any area whose parent list contains an area mapped to the
            // logged-in user (a LIKE substring match), plus every branch not yet used by any
            // pcustomer row, ordered by name.
            ddlBranch.DataSource = dmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],
            "SubGroupMaster where groupID='BRANCH' and id in(select distinct branchid from usermaster where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '"+ EscapeSql(strLoginId) +"') as a where AreaParentId like ('%' + a.UserAreaId + '%'))) union SELECT * FROM SUBGROUPMASTER where id not in (select distinct branchid from pcustomer   where branchid is not null) and groupid='branch'  order by name");
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // The prompt reuses the branch label text without its last two characters.
            ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
            ddlDistributorGroup.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",
            "select id,name from SubGroupMaster where groupID='DistributorGroup' order by name");
            ddlDistributorGroup.DataTextField = "Name";
            ddlDistributorGroup.DataValueField = "id";
            ddlDistributorGroup.DataBind();
            ddlDistributorGroup.Items.Insert(0, "Select Group");
            ddlDistributorType.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",
            "select id,name from SubGroupMaster where groupID='DistributorType' order by name");
            ddlDistributorType.DataTextField = "Name";
            ddlDistributorType.DataValueField = "id";
            ddlDistributorType.DataBind();
            ddlDistributorType.Items.Insert(0, "Select Distributor Type");
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught and logged; other exceptions propagate to the caller.
            exp.WriteToLog("DistilleryDetails.aspx.cs :fillCombo()", ex.ToString());
        }
    }

    #endregion
}
