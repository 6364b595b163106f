/*
 * Edits one row of the ASSETVENDORMASTER table from a popup page. On the first request with an ID
 * query value it loads that row's name, alias and active flag; with no ID it switches to add mode.
 * Every request reads a per-login role-access XML file, copies its node values into lbNodes, and
 * enables the save and delete buttons only when matching permission strings appear. Saving first
 * checks for another row with the same name and alias, then inserts under a new zero-padded ID or
 * updates, writing audit entries before and after. A successful save or delete writes script that
 * clicks a button in the opener window and closes the popup.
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
using System.Collections.Generic;

public class AssetVendorInfo : System.Web.UI.Page
{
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

    /// <summary>
    /// Runs the literal-SQL duplicate lookup and the audit-table insert.
    /// </summary>
    GenClass genClass = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Used here only for AddToAuditLog calls around add, edit and delete.
    /// </summary>
    AreaTree areaObj = new AreaTree();


    /// <summary>
    /// Reset on every request, so the value built on the first load is carried to later postbacks
    /// through Session instead.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";

    string connectionString;

    /// <summary>
    /// Empty string means add mode and any other value means edit mode; it is re-read from the
    /// query string on every request, postbacks included.
    /// </summary>
    string Id;
    /// <summary>
    /// Shared with GetVendorDetails, which assigns this field and also returns it.
    /// </summary>
    OdbcDataReader odbcDataReader;
    string strLoginId;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Used to name the role-access XML file and as the creator and updater ID in Add and Edit.
        strLoginId = (string)Session["LoginId"];
        // Defaulting to "" lets every later add/edit test compare against "" instead of checking
        // for null.
        Id = Request.QueryString["ID"] ?? "";

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // Fields are filled only on the first request, so postbacks keep what the user typed.
        if (!(IsPostBack))
        {
            txtName.Focus();
            if (Id != "")
            {
                odbcDataReader = GetVendorDetails(connectionString, Id);
                // If no row matches, the fields stay blank but the page still goes into edit mode.
                if (odbcDataReader.Read())
                {
                    txtName.Text = odbcDataReader[0].ToString();
                    txtAlias.Text = odbcDataReader[1].ToString();
                    string flagActive = odbcDataReader[2].ToString();
                    // Both "1" and "true" in any letter case count as active; anything else,
                    // including an empty value, leaves the box unchecked.
                    if (flagActive == "1" || flagActive.ToLower() == "true")
                        chkIsActive.Checked = true;
                    else
                        chkIsActive.Checked = false;
                }
                // The reader was opened with CommandBehavior.CloseConnection, so closing it also
                // releases the connection.
                odbcDataReader.Close();
 
                lblTitle.Text = "Edit ";
                valuesBeforeOperation = "Before Changes In AssetVendorMaster Record with Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                // Kept in Session because the save and delete handlers run on a later postback,
                // where the field starts empty again.
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
            }
            else
            {
                lblTitle.Text = "Add";
                btAdd.Text = "Add";
                // Add mode has no row to delete, so the delete button is hidden.
                btDelete.Visible = false;
            }//else
        }//IsPostBack

       

        // Create and populate an XmlDocument.
        System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // Dropping whitespace nodes keeps indentation text out of lbNodes, since AddWithChildren
        // adds any node that has a Value.
        reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        // Runs on every request, postbacks included, so button permissions are worked out again
        // each time.
        xmlDoc.Load(reader);
        reader.Close();

        //Get root node.
        System.Xml.XmlNode node = xmlDoc.DocumentElement;

        //Traverse children of root node.
        AddWithChildren(node, 1);
        // Matching is exact and case-sensitive against each item's text.
        foreach (ListItem lstItem in lbNodes.Items)
        {

            switch (lstItem.ToString())
            {
                case "AssetVendorMaster - Add":
                    {
                        // The Add permission counts only in add mode and the Edit permission only
                        // in edit mode, so the same button serves both.
                        if (Id == "")
                            btAdd.Enabled = true;
                        break;
                    }
                case "AssetVendorMaster - Edit":
                    {
                        if (Id != "")
                            btAdd.Enabled = true;
                        break;
                    }
                case "AssetVendorMaster - Delete":
                    {
                        if (Id != "")
                            btDelete.Enabled = true;
                        break;
                    }
            }//switch
        }//foreach



        Response.Buffer = true;
        // An absolute expiry one day in the past, together with no-cache, stops browsers from
        // showing a stale copy of the form.
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }


    /// <summary>
    /// Returns a reader over at most one row. The connection closes when the caller closes the
    /// reader. After an OdbcException it logs and returns whatever the odbcDataReader field already
    /// holds.
    /// </summary>
    private OdbcDataReader GetVendorDetails(string connectionString, string Id)
    {
        OdbcConnection oCon = null;
        OdbcCommand oCmd = null;
        // These Session markers are overwritten as each step finishes, so they show the last step
        // reached.
        HttpContext.Current.Session["ErrorLocation"] = "Vendor Class, GetVendorDetails  Function";
        try
        {
            oCon = new OdbcConnection(connectionString);

            HttpContext.Current.Session["ErrorPosition"] = "Before Creating OdbcConnection Object";
            string sqlText = "SELECT VENDORNAME,VENDORALIAS,ISACTIVE FROM ASSETVENDORMASTER  WHERE ID = ?";
            oCon.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            oCmd = new OdbcCommand(sqlText, oCon);
            // ODBC placeholders are positional, so only the order of added parameters matters, not
            // their names.
            oCmd.Parameters.AddWithValue("@Id", Id ?? "");
            odbcDataReader = oCmd.ExecuteReader(CommandBehavior.CloseConnection);
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
        }//try
        catch (OdbcException ex)
        {
            exp.WriteToLog("Vendor Class, GetVendorDetails Function", ex.ToString());
        }//Catch
        return odbcDataReader;
    }//Function

    /// <summary>
    /// Walks the tree depth-first in document order. It adds each node's non-null Value, which
    /// covers text nodes, and recurses only into elements. Attributes are not children, so they are
    /// never added.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null) lbNodes.Items.Add(xnod.Value);
        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (System.Xml.XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                    AddWithChildren(xnodWorking, intLevel + 1);
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside '...' SQL literals, e.g. O'Hara becomes
    /// O''Hara; null stays null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Validates, checks for a duplicate, then adds or edits with audit entries. The outcome is
    /// shown either as closing script or as an error label.
    /// </summary>
    private void btAdd_Click(object sender, System.EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        int MaxId;
        string strMaxid = string.Empty;
        string strName = txtName.Text;
        string strAlias = txtAlias.Text;
        string sql = "";
        string aliasExist = "";
        char isActive;
        bool RetFlag = true;
        try
        {
            OdbcConnection oCon;
            oCon = new OdbcConnection(connectionString);
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Open";
            // The next ID is MAX(ID) plus one, worked out on every save even in edit mode, where
            // it goes unused.
            string sqlText = "SELECT MAX(ID) FROM ASSETVENDORMASTER";
            oCon.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";

            OdbcCommand oCmd = new OdbcCommand(sqlText, oCon);
            OdbcDataReader dr = oCmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            dr.Read();
            // An empty table gives a null MAX, which reads as "", so the first ID becomes 1.
            if (dr[0].ToString() == "")
            {
                MaxId = 0;
            }//If
            else
            {
                MaxId = Convert.ToInt32(dr[0].ToString(), 10);
            }//Else
            dr.Close();
            oCon.Close();
            MaxId = MaxId + 1;
            // Example: a largest ID of "000000000000041" parses to 41, becomes 42, and pads to
            // "000000000000042" (15 characters).
            strMaxid = MaxId.ToString().PadLeft(15, '0');
     

            // Both fields must be non-empty. Otherwise nothing is saved, aliasExist stays "", and
            // the page neither closes nor shows a message.
            if (strName != "" & strAlias != "")
            {
                //check in Alias Name
                if (Id == "")
                {
                    sql = "SELECT ID FROM ASSETVENDORMASTER WHERE VENDORNAME='" + EscapeSql(strName) + "' AND VENDORALIAS ='" + EscapeSql(strAlias) + "'";
                }//if
                else
                {
                    // In edit mode the row being edited is excluded, so saving it unchanged does
                    // not count as a duplicate.
                    sql = "SELECT ID FROM ASSETVENDORMASTER WHERE VENDORNAME='" + EscapeSql(strName) + "' AND VENDORALIAS ='" + EscapeSql(strAlias) + "' and id <> '" + EscapeSql(Id) + "'";
                }//else
                OdbcDataReader data1;
                data1 = genClass.SearchRecord(connectionString, sql);
                // HasRows is read before Close, because the answer is needed after the reader is
                // released.
                bool aliasFound = data1.HasRows;
                data1.Close();
                if (aliasFound)
                {
                    aliasExist = "Yes";
                    lblErrorMsg.Text = "Alias Already Exist";

                }//if
                else
                {
                    //Code to Check value for Active CheckBox
                    if (chkIsActive.Checked == true)
                    {
                        isActive = '1';
                    }//if
                    else
                    {
                        isActive = '0';
                    }//else

                    if (Id != "")
                    {
                        areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Edit");
                        bool flagIsDiffImport = (bool)Session["flagIsDiffImport"];
                        // Edit returns false only on an OdbcException; other exceptions go to the
                        // outer catch.
                        RetFlag = Edit(connectionString, Id, strName, strAlias, isActive);
                        valuesAfterOperation = "After Updated Record From AssetVendorMaster,Id=" + Id + ",Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                        areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Edit");
                    }//if
                    else
                    {
                        WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Add");
                        areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // strMaxid is the padded next ID computed above.
                        RetFlag = Add(connectionString, strMaxid, strName, strAlias, isActive);
                        valuesAfterOperation = "After Inserted Record From AssetVendorMaster, Name=" + strName + ", Alias=" + strAlias;
                        areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Add");
                    }//else
                    aliasExist = "No";
                }//else
            }//if
            Session["Return"] = true;

            // Reached only when a save was actually attempted, not when validation stopped it or a
            // duplicate was found.
            if (aliasExist == "No")
            {
                if (RetFlag == true)
                {
                    // Clicks btnSelectedRecord in the opener page if that button exists, then
                    // closes this popup.
                    string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click();}self.close();</SCRIPT>";
                    Response.Write(strScript);
                }
                else
                    lblErrorMsg.Text = "Error occurred while saving record";

                // Dropped so a later add or edit does not reuse this record's before-values.
                Session.Remove("valuesBeforeOperation");
            }

        }//try
        catch (Exception ex)
        {
            // Any exception, including one from the audit writes, ends here. It is logged and the
            // user sees no message.
            exp.WriteToLog("AssetVendorInfo.ASPX.CS, btnAdd function", ex.ToString());
            WriteToSelsalixAuditLog("Logging out for  AssetVendorMaster Add/Edit with Exception");
        }
    }//btAdd_Click

    protected override void OnInit(EventArgs e)
    {
        // The handlers must be wired before base.OnInit, so the Load event already reaches
        // Page_Load.
        InitializeComponent();
        base.OnInit(e);
    }//OnInit

    private void InitializeComponent()
    {
        this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.btDelete.Click += new System.EventHandler(btDelete_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    /// <summary>
    /// Inserts one row. Creation and update dates come from the server's getdate(), and both
    /// creator and updater are the current login. Returns false after logging an OdbcException and
    /// true otherwise.
    /// </summary>
    public bool Add(string connectionString, string strMaxId, string strName, string strAlias, char Check)
    {
        OdbcConnection oCon=null;
        OdbcCommand cmd=null;
        bool Ret = true;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "VendorMaster Class, Add Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
            string sqlText;
            sqlText = "INSERT INTO [DBO].[ASSETVENDORMASTER]" +
                      "([Id],[VENDORNAME],[VENDORALIAS],[CREATIONDATE],[CREATEDBYID],[UPDATEDDATE],[UPDATEDBYID],[ISACTIVE])" +
                      "VALUES(?,?,?,getdate(),?,getdate(),?,?)";
            oCon = new OdbcConnection(connectionString);
            oCon.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            cmd = new OdbcCommand(sqlText, oCon);
            // The parameter order must match the column list: Id, name, alias, creator, updater,
            // active flag.
            cmd.Parameters.AddWithValue("@Id", strMaxId ?? "");
            cmd.Parameters.AddWithValue("@VendorName", strName ?? "");
            cmd.Parameters.AddWithValue("@VendorAlias", strAlias ?? "");
            cmd.Parameters.AddWithValue("@CreatedById", strLoginId ?? "");
            cmd.Parameters.AddWithValue("@UpdatedById", strLoginId ?? "");
            // Sent as the text "1" or "0".
            cmd.Parameters.AddWithValue("@IsActive", Check.ToString());
            cmd.ExecuteNonQuery();
            cmd.Dispose();
            oCon.Close();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }//try
        catch (OdbcException ex)
        {
            Ret = false;
            exp.WriteToLog("AssetVendorInfo Class, Add Function", ex.ToString());
        }//catch
        finally
        { 
            if (cmd != null)
                cmd.Dispose();
            if (oCon != null && oCon.State == System.Data.ConnectionState.Open)
                oCon.Close();
        }//finally
        return Ret;
    }//Function

    /// <summary>
    /// Updates name, alias, updater, active flag and update date of the row with the given ID.
    /// Returns false after logging an OdbcException.
    /// </summary>
    public bool Edit(string connectionString, string Id, string Name, string Alias, char Check)
    {
        OdbcConnection oCon=null;
        OdbcCommand cmd=null;

        bool Ret = true;
        string sqlText;
        try
        {
            sqlText = "UPDATE [dbo].[ASSETVENDORMASTER] SET  " +
                        "[VendorName] =?," +
                        "[VendorAlias] =?," +
                        "[UpdatedDate] =getdate()," +
                        "[UpdatedByID] =?," +
                        "[IsActive] =?" +
                        "  WHERE ID=?";
            oCon = new OdbcConnection(connectionString);
            oCon.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            cmd = new OdbcCommand(sqlText, oCon);
            cmd.Parameters.AddWithValue("@VendorName", Name ?? "");
            cmd.Parameters.AddWithValue("@VendorAlias", Alias ?? "");
            cmd.Parameters.AddWithValue("@UpdatedById", strLoginId ?? "");
            cmd.Parameters.AddWithValue("@IsActive", Check.ToString());
            // Added last because the WHERE placeholder comes after the four SET placeholders.
            cmd.Parameters.AddWithValue("@Id", Id ?? "");
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            cmd.Dispose();
            oCon.Close();

            HttpContext.Current.Session["ErrorPosition"] = "After Connection Close";
        }//try
        catch (OdbcException ex)
        {
            Ret = false;
            exp.WriteToLog("AssetVendorMaster Class, Edit Function", ex.ToString());

        }//catch
        finally
        {
            if (oCon.State == System.Data.ConnectionState.Open)
                oCon.Close();
        }//finally
        return Ret;
    }//Function

    private void btCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without saving and clears the carried before-values.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }//btCancel_Click

    /// <summary>
    /// Inserts one audit row by literal SQL, with every value escaped. ControlName is the page's
    /// file name, e.g. "AssetVendorInfo.aspx". MasterId, OperationType, BeforeValue and AfterValue
    /// are left empty.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string sqlSelectQuery;

        sqlSelectQuery = "insert into SelsalixAuditLog(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress) values('" + EscapeSql((string)Session["UserId"]) + "','',getdate(),'" +
            EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','','','','" + EscapeSql((string)Session["IPAddress"]) + "')";

        genClass.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sqlSelectQuery);
    }//WriteToSelsalixAuditLog


    //For Deleteing Record
    private void btDelete_Click(object sender, EventArgs e)
    {
        // Writes audit entries around the delete. The delete itself rethrows on failure, so the
        // after-entries and the closing script are skipped.
        try
        {
            WriteToSelsalixAuditLog("Logging in for AssetVendorMaster Delete");
            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            Delete(connectionString, Id);
            valuesAfterOperation = "After Deleted Record From AssetVendorMaster,Id=" + Id;
            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Delete");
            string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click();}self.close();</SCRIPT>";
            Response.Write(strScript);
            Session.Remove("valuesBeforeOperation");
        }//try
        catch (Exception ex)
        {
            exp.WriteToLog("AssetVendorInfo.ASPX.CS, btnDelete function", ex.ToString());
            WriteToSelsalixAuditLog("Logging out for AssetVendorMaster Delete with Exception");
        }//Catch
    }//btnDelete_Click
    
    //For Deleting From DataBase
    private void Delete(string connectionString, string Id)
    {
        // Deletes the row by ID, then writes script that clicks the opener's btnSelectedRecord and
        // shows an alert. The caller afterwards writes a second script that closes the window.
        OdbcConnection oCon=null;
        OdbcCommand cmd=null;
        string sqlText="";
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AssetVendorMaster Class, Delete Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
            sqlText = "Delete from AssetVendorMaster where id=?";
            oCon = new OdbcConnection(connectionString);
            oCon.Open();

            cmd = new OdbcCommand(sqlText, oCon);
            cmd.Parameters.AddWithValue("@Id", Id ?? "");
            cmd.ExecuteNonQuery();
            cmd.Dispose();
            oCon.Close();
            string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click(); }</SCRIPT>";
            HttpContext.Current.Response.Write(strScript);
            HttpContext.Current.Response.Write("<script language='javascript'> {alert(' Vendor Succesfuly Delete Record.');} </script>");
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }//try
        catch (Exception ex)
        {
            exp.WriteToLog("AssetVendorMaster Class, Edit Function", ex.ToString());
            // Rethrown so btDelete_Click treats the delete as failed.
            throw;
        }//catch
        finally
        {
            if (cmd != null)
                cmd.Dispose();
            if (oCon != null && oCon.State == System.Data.ConnectionState.Open)
                oCon.Close();
        }//finally
    }//Function

}//end class
