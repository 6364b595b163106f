/*
 * Adds, edits or deletes one vendor master row from a pop-up window. An empty ID in the query
 * string selects add mode, and any other ID selects edit mode. On first load Page_Load fills the
 * form from the row and saves a before-image in session; on every request it reads the user's
 * role-access XML into a list box and enables buttons from its entries. btAdd_Click computes the
 * next padded ID, rejects a duplicate name and alias pair, then calls Add or Edit between audit
 * entries, and btDelete_Click wraps Delete the same way. A successful save or delete writes a
 * script that clicks the opener's refresh button and closes the pop-up.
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
using System.Xml;
using System.IO;

public partial class AssetVendorInfo : System.Web.UI.Page
{
    /// <summary>
    /// Helper used by btAdd_Click for the duplicate search and by WriteToSelsalixAuditLog to run
    /// its insert.
    /// </summary>
    GenClass genClass = new GenClass();
    string connectionString;
    /// <summary>
    /// Query-string ID, read again on every request; empty means add mode, anything else is the key
    /// of the row being edited or deleted.
    /// </summary>
    string Id;
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Built on first load only; it is carried to later postbacks through Session, because page
    /// fields start empty on each request.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Shared reader that GetVendorDetails assigns and returns, so a failed query returns whatever
    /// this field already held (null on a new page instance).
    /// </summary>
    OdbcDataReader odbcDataReader;
    /// <summary>
    /// Names the role-access XML file and is stored as creator and updater by Add and Edit.
    /// </summary>
    private string strLoginId;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on postbacks as well, because the button handlers run after Page_Load and use these
        // fields.
        strLoginId = (string)Session["LoginId"];
        Id = Request.QueryString["ID"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        if (!IsPostBack)
        {
            txtName.Focus();
            if (Id != "")
            {                
                odbcDataReader = GetVendorDetails(connectionString, Id);
                // Read is called once and its result is not checked; columns 0, 1 and 2 follow the
                // SELECT list in GetVendorDetails.
                odbcDataReader.Read();
                txtName.Text = ((odbcDataReader[0])).ToString();
                txtAlias.Text = ((odbcDataReader[1])).ToString();
                string strActive = ((odbcDataReader[2])).ToString();
                // Closing the reader also closes its connection, because GetVendorDetails opened
                // it with CommandBehavior.CloseConnection.
                odbcDataReader.Close();
                // The flag arrives as text, so "1" or "True" in any case checks the box, and "0"
                // or "False" clears it.
                if (strActive=="1" || strActive.ToLower()=="true")
                {
                    chkIsActive.Checked = true;
                }
                else
                {
                    chkIsActive.Checked = false;
                }
                lblTitle.Text = "Edit ";
                valuesBeforeOperation = "Before Changes In AssetVendorMaster Record with Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                // Kept in session so the Add/Edit and Delete handlers on a later postback can
                // write it to the audit log.
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
            }
            else
            {
                lblTitle.Text = "Add";
                btAdd.Text = "Add";
                btDelete.Visible = false;
            }
        }
        //Add Tree Node        
        XmlTextReader reader = new XmlTextReader(Context.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(reader);
        reader.Close();
        XmlNode xnod = xmlDoc.DocumentElement;
        AddWithChildren(xnod, 1);
        // Buttons are only ever enabled here, never disabled; Add permission counts only in add
        // mode, and Edit and Delete permissions only in edit mode.
        foreach (ListItem item in lbNodes.Items)
        {
            if (item.ToString() != null)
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
        }

        // A buffered, already-expired, no-cache response stops the browser from reusing a stale
        // copy of the form.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Opens a connection and returns a live reader over the row with the given ID, bound to the
    /// single ? placeholder; the caller must close the reader to release the connection, and on an
    /// OdbcException the error is logged and the field is returned as it was.
    /// </summary>
    private OdbcDataReader GetVendorDetails(string connectionString, string Id)
    {
        OdbcConnection OdbcCon = null;
        OdbcCommand OdbcCmd = null;
        // The ErrorLocation and ErrorPosition session keys record how far the method got.
        Session["ErrorLocation"] = "Vendor Class, GetVendorDetails  Function";
        try
        {
            OdbcCon = new OdbcConnection(connectionString);
            Session["ErrorPosition"] = "Before Creating OdbcConnection Object";
            string strSearchSql = "SELECT VENDORNAME,VENDORALIAS,ISACTIVE FROM ASSETVENDORMASTER  WHERE ID =?";
            OdbcCon.Open();
            Session["ErrorPosition"] = "After Connection Open";
            OdbcCmd = new OdbcCommand(strSearchSql, OdbcCon);
            OdbcCmd.Parameters.AddWithValue("@ID", Id ?? "");
            odbcDataReader = OdbcCmd.ExecuteReader(CommandBehavior.CloseConnection);
            Session["ErrorPosition"] = "After ExecuteReader";
        }
        catch (OdbcException odbcDbException)
        {
            exp.WriteToLog("Vendor Class, GetVendorDetails Function", odbcDbException.ToString());
        }
        return odbcDataReader;
    }

    //Adding Nodes To ListBox
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {

        // Depth-first walk: any node with a non-null Value adds that value to lbNodes, and
        // elements recurse into their children in document order, so <a>X<b>Y</b></a> adds X then
        // Y.
        string tabString = new string(' ', 2 * intLevel);

        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }

        // Attributes are not child nodes, so their values are never added.
        if (xnod.NodeType == XmlNodeType.Element)
        {

            XmlAttributeCollection nodeAttrs = xnod.Attributes;

            if (xnod.HasChildNodes)
            {

                for (XmlNode child = xnod.FirstChild; child != null; child = child.NextSibling)
                {
                    AddWithChildren(child, intLevel + 1);
                }

            }
        }
    }

    /// <summary>
    /// Saves the form in either mode; nothing is saved unless both name and alias are filled and no
    /// other row already has that pair.
    /// </summary>
    private void btAdd_Click(object sender, System.EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        int tempId;
        string intId = String.Empty;
        string strName = txtName.Text;
        string strAlias = txtAlias.Text;
        string sqlAliasStr = "";
        string strAliasExist = "";
        char strActive;
        bool insertCheck=true;
        try
        {
            OdbcConnection OdbcCon = new OdbcConnection(connectionString);
            Session["ErrorPosition"] = "Before OdbcConnection Open";
            // The next ID is MAX(ID)+1 padded to 15 digits, so a max of "000000000000041" gives
            // "000000000000042", and an empty table gives "000000000000001"; it is computed in
            // edit mode too but only Add uses it.
            string strSqlStr = "SELECT MAX(ID) FROM ASSETVENDORMASTER";
            //Fixed for 0 pad left addition
            OdbcCon.Open();
            Session["ErrorPosition"] = "After OdbcConnection Open";
            OdbcCommand OdbcCmd = new OdbcCommand(strSqlStr, OdbcCon);
            OdbcDataReader OdbcReader = OdbcCmd.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";
            OdbcReader.Read();
            if (OdbcReader[0].ToString() == "")
            {
                tempId = 0;
            }
            else tempId = Convert.ToInt32((OdbcReader[0].ToString()), 10);
            tempId = tempId + 1;
            intId = tempId.ToString().PadLeft(15, '0');
            OdbcReader.Close();
            OdbcCon.Close();
            // If either field is empty, strAliasExist stays "" and the handler neither saves nor
            // shows a message.
            if (strName != "" & strAlias != "")
            {
                // Add mode matches any row with this name and alias, while edit mode leaves out
                // the row being edited; quotes are doubled because the values are joined into the
                // SQL text.
                if (Id == "") { sqlAliasStr = "SELECT ID FROM ASSETVENDORMASTER WHERE VENDORNAME='" + strName.Replace("'", "''") + "' AND VENDORALIAS ='" + strAlias.Replace("'", "''") + "'"; }
                else sqlAliasStr = "SELECT ID FROM ASSETVENDORMASTER WHERE VENDORNAME='" + strName.Replace("'", "''") + "' AND VENDORALIAS ='" + strAlias.Replace("'", "''") + "' and id <> '" + (Id ?? "").Replace("'", "''") + "'";

                OdbcDataReader odbcAliasReader = genClass.SearchRecord(connectionString, sqlAliasStr);
                // A match blocks the save and keeps the window open with the message.
                if ((odbcAliasReader.HasRows))
                {
                    strAliasExist = "Yes";
                    lblErrorMsg.Text = "Alias Already Exist";
                }
                else
                {
                    if (chkIsActive.Checked)
                    {
                        strActive = '1';
                    }
                    else strActive = '0';
                    if (Id != "")
                    {
                        // Edit path order: the before-image saved on first load, the update, then
                        // an after-image built from the form, each paired with a
                        // WriteToSelsalixAuditLog entry.
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Edit");
                        
                        bool flagIsDiffImport = (bool)Session["flagIsDiffImport"];
                        insertCheck = Edit(connectionString, Id, strName, strAlias, strActive);

                        valuesAfterOperation = "After Updated Record From AssetVendorMaster,Id=" + Id + ",Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Edit");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Add");
                        // Page_Load stores no before-image in add mode, so this passes whatever
                        // that session key holds at the moment.
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));                                                
                        insertCheck = Add(connectionString, intId, strName, strAlias, strActive);
                        valuesAfterOperation = "After Inserted Record From AssetVendorMaster, Name=" + strName + ", Alias=" + strAlias;
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Add");
                    }
                    strAliasExist = "No";
                }
            }
            // Set whenever no exception occurs, including when validation stopped the save.
            Session["Return"] = true;
            if (strAliasExist == "No")
            {
                // insertCheck is false only when Add or Edit caught an OdbcException.
                if (insertCheck)
                {
                    // Clicks the opener's btnSelectedRecord button if it exists, so the parent
                    // list reloads, then closes the pop-up.
                    string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click();}self.close();</SCRIPT>";
                    Response.Write(strScript);
                }
                else lblErrorMsg.Text = "Error occurred while saving record";
                // Cleared only after a save attempt, so after a duplicate-alias message the
                // before-image stays for a retry.
                Session.Remove("valuesBeforeOperation");
            }
        }
        catch (Exception odbcDbException)
        {
            // Any other exception is logged and closed off with an audit entry, and the page shows
            // no message.
            exp.WriteToLog("AssetVendorInfo.ASPX.CS, btnAdd function", odbcDbException.ToString());
            WriteToSelsalixAuditLog("Logging out for  AssetVendorMaster Add/Edit with Exception");
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Page_Load and the three button handlers run through the subscriptions made in
    /// InitializeComponent.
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
        this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// Inserts one row with the precomputed ID, server-side getdate() for both dates, and
    /// strLoginId as creator and updater; it returns false only on an OdbcException, while other
    /// exceptions reach btAdd_Click's catch.
    /// </summary>
    public bool Add(string connectionString, string strMaxId, string strName, string strAlias, char Check)
    {
        OdbcConnection OdbcCon = null;
        OdbcCommand OdbcCmd = null;
        bool insertSuccess = true;
        try
        {
            Session["ErrorLocation"] = "VendorMaster Class, Add Function";
            Session["ErrorPosition"] = "Before OdbcConnection Object";
            string strInsertSql = "INSERT INTO [DBO].[ASSETVENDORMASTER]([Id],[VENDORNAME],[VENDORALIAS],[CREATIONDATE],[CREATEDBYID],[UPDATEDDATE],[UPDATEDBYID],[ISACTIVE])" +
                   "VALUES(?,?,?,getdate(),?,getdate(),?,?)";
            OdbcCon = new OdbcConnection(connectionString);
            OdbcCon.Open();
            Session["ErrorPosition"] = "After OdbcConnection Open";
            OdbcCmd = new OdbcCommand(strInsertSql, OdbcCon);
            // ODBC binds parameters by position, so these calls must follow the order of the ?
            // marks; the @ names are not used for matching.
            OdbcCmd.Parameters.AddWithValue("@Id", strMaxId ?? "");
            OdbcCmd.Parameters.AddWithValue("@VendorName", strName ?? "");
            OdbcCmd.Parameters.AddWithValue("@VendorAlias", strAlias ?? "");
            OdbcCmd.Parameters.AddWithValue("@CreatedById", strLoginId ?? "");
            OdbcCmd.Parameters.AddWithValue("@UpdatedById", strLoginId ?? "");
            // The char '1' or '0' is sent as a one-character string.
            OdbcCmd.Parameters.AddWithValue("@IsActive", Check.ToString());
            OdbcCmd.ExecuteNonQuery();
            OdbcCmd.Dispose();
            OdbcCon.Close();
            Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException odbcDbException)
        {
            insertSuccess = false;
            exp.WriteToLog("AssetVendorInfo Class, Add Function", odbcDbException.ToString());
        }
        finally
        {
            // If the connection constructor or Open throws, OdbcCmd is still null here and is
            // skipped.
            if (OdbcCmd != null)
            { OdbcCmd.Dispose(); }
            // The success path has already disposed and closed these, so this cleanup must stay
            // harmless to repeat.
            if (OdbcCon != null && OdbcCon.State == ConnectionState.Open)
            { OdbcCon.Close(); }
        }
        return insertSuccess;
    }



    /// <summary>
    /// Updates name, alias, updater, update date and active flag for the row with the given ID, and
    /// returns false only on an OdbcException.
    /// </summary>
    public bool Edit(string connectionString, string Id, string Name, string Alias, char Check)
    {
        OdbcConnection OdbcCon = null;
        OdbcCommand OdbcCmd = null;
        bool insertSuccess = true;
        string updateDate = System.DateTime.Today.ToString("dd-MM-yyyy");
        try
        {

            string strUpdateSql = "UPDATE [dbo].[ASSETVENDORMASTER] SET  [VendorName] =?,[VendorAlias] =?,[UpdatedDate] =getdate()," +
             " [UpdatedByID] =?,[IsActive] =?  WHERE ID=?";
            OdbcCon = new OdbcConnection(connectionString);
            OdbcCon.Open();
            Session["ErrorPosition"] = "After OdbcConnection Open";
            OdbcCmd = new OdbcCommand(strUpdateSql, OdbcCon);
            OdbcCmd.Parameters.AddWithValue("@VendorName", Name ?? "");
            OdbcCmd.Parameters.AddWithValue("@VendorAlias", Alias ?? "");
            OdbcCmd.Parameters.AddWithValue("@UpdatedById", strLoginId ?? "");
            OdbcCmd.Parameters.AddWithValue("@IsActive", Check.ToString());
            // The ID is added last because it binds to the final ? in the WHERE clause.
            OdbcCmd.Parameters.AddWithValue("@ID", Id ?? "");
            OdbcCmd.ExecuteNonQuery();
            Session["ErrorPosition"] = "After ExecuteNonQuery";
            OdbcCmd.Dispose();
            OdbcCon.Close();
            Session["ErrorPosition"] = "After Connection Close";
        }
        catch (OdbcException odbcDbException)
        {
            insertSuccess = false;
            exp.WriteToLog("AssetVendorMaster Class, Edit Function", odbcDbException.ToString());
        }
        finally
        {
            // Closes the connection when an exception left it open.
            if (OdbcCon.State == ConnectionState.Open)
            { OdbcCon.Close(); }
        }
        return insertSuccess;
    }

    private void btCancel_Click(object sender, System.EventArgs e)
    {
        // Closes the pop-up on the client without saving, and removes the before-image so a later
        // edit cannot log it.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Inserts one audit row; the user ID, page file name and IP address have their quotes doubled,
    /// but ChangeDescription is placed in the SQL as given, so callers pass fixed text without
    /// quotes.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = "insert into SelsalixAuditLog(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress)" +
            " values('" + ((string)Session["UserId"] ?? "").Replace("'", "''") + "','',getdate(),'" + (Path.GetFileName(Request.Path) ?? "").Replace("'", "''") + "','" + ChangeDescription + "',''," +
            "'','','" + ((string)Session["IPAddress"] ?? "").Replace("'", "''") + "')";
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        genClass.ExecuteSQLQuery(connectionString, strSql);
    }

    /// <summary>
    /// The opener refresh and window close run only if Delete succeeded, because Delete passes its
    /// exceptions on after logging them.
    /// </summary>
    private void btDelete_Click(object sender, System.EventArgs e)
    {
        // connectionString and Id come from the fields Page_Load set on this postback.
        try
        {
            WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Delete");
            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // Delete writes its own refresh script and confirmation alert before the closing
            // script below.
            Delete(connectionString, Id);

            valuesAfterOperation = "After Deleted Record From AssetVendorMaster,Id=" + Id;
            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Delete");
            string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click();}self.close();</SCRIPT>";
            Response.Write(strScript);
            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception odbcDbException)
        {
            exp.WriteToLog("AssetVendorInfo.ASPX.CS, btnDelete function", odbcDbException.ToString());
            WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Delete with Exception");
        }
    }

    /// <summary>
    /// Deletes the row whose ID binds to the single ?, then writes a script that clicks the
    /// opener's refresh button without closing the window, followed by an alert.
    /// </summary>
    private void Delete(string connectionString, string Id)
    {
        OdbcConnection OdbcCon = null;
        OdbcCommand OdbcCmd = null;
        string strDeleteSql = "";
        try
        {
            Session["ErrorLocation"] = "AssetVendorMaster Class, Delete Function";
            Session["ErrorPosition"] = "Before OdbcConnection Object";
            strDeleteSql = "Delete from AssetVendorMaster where id=?";
            OdbcCon = new OdbcConnection(connectionString);
            OdbcCon.Open();
            OdbcCmd = new OdbcCommand(strDeleteSql, OdbcCon);
            OdbcCmd.Parameters.AddWithValue("@ID", Id ?? "");
            OdbcCmd.ExecuteNonQuery();
            OdbcCmd.Dispose();
            OdbcCon.Close();
            string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click(); }</SCRIPT>";
            Response.Write(strScript);
            Response.Write("<script language='javascript'> {alert(' Vendor Succesfuly Delete Record.');} </script>");
            Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (Exception odbcDbException)
        {
            exp.WriteToLog("AssetVendorMaster Class, Edit Function", odbcDbException.ToString());
            // Rethrown so the caller's success steps are skipped.
            throw;
        }
        finally
        {
            if (OdbcCmd != null)
            { OdbcCmd.Dispose(); }
            if (OdbcCon != null && OdbcCon.State == ConnectionState.Open)
            { OdbcCon.Close(); }
        }
    }
}
