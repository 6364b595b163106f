/*
 * Runs a popup form that adds, edits or deletes a client, using SQL statements on ClientMaster and
 * ClientAreaMapping. On first load, Page_Load reads the id query value. An empty id puts the form
 * in Add mode; any other value loads the client's name, alias and area into the text boxes and
 * keeps a snapshot of them in ViewState. On postback, btnUpdate_Click calls UpdateTable, which
 * validates through IsValidate and then inserts or updates depending on the button text, while
 * btnDelete_Click removes the rows. Each change writes audit rows through LogEntry and
 * WriteToSelsalixAuditLog into a table named after the current month, and a successful save or
 * delete closes the window and clicks the opener's btnGo.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.SqlClient;

public partial class ClientDetails : System.Web.UI.Page
{
    /// <summary>
    /// Used in the code here only for WriteToLog calls that record caught exceptions.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Runs every statement issued outside Page_Load: ReturnScaler for single values,
    /// ExecuteSQLQuery and ExecuteSQLStmt for changes, and GetNextID for new keys; each call takes
    /// the connection string and the SQL text.
    /// </summary>
    GenClass umGen = new GenClass();
    UserClass umUser = new UserClass();
    OdbcCommand cm = new OdbcCommand();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Lives for one request only, so Page_Load saves it in ViewState and UpdateTable reads it back
    /// from there on postback.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    string strApplyPasswordPolicy = "";
    string strConn = string.Empty;

    string strClientId = string.Empty;
    string strAreaId = string.Empty;
    string strQuery = string.Empty;
    string strLoginId;
    /// <summary>
    /// Shared between methods. IsValidate stores the duplicate-name count here, and the update
    /// branch of UpdateTable later overwrites it with the area-mapping row count, so its meaning
    /// depends on which of the two ran last.
    /// </summary>
    int ExistRecord;
    /// <summary>
    /// Opened and closed only inside the first-load block of Page_Load; the postback handlers reach
    /// the database through umGen instead.
    /// </summary>
    OdbcConnection con;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read before the IsPostBack test so that strConn is also set on postback; ASP.NET raises
        // Load before the button click events that pass strConn to umGen.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        con = new System.Data.Odbc.OdbcConnection(strConn);

        if (!IsPostBack)
        {
            try
            {
                // One open connection serves the settings lookup, the client query and the
                // area-name query; the finally block closes it even when one of them throws.
                con.Open();
                // ExecuteScalar runs this query twice, once for the null test and once for the
                // value; a missing settings row leaves strApplyPasswordPolicy empty.
                cm = new OdbcCommand("select name from settings where id = 'ApplyPasswordPolicy'", con);
                if(cm.ExecuteScalar() != null)
                {
                    strApplyPasswordPolicy = cm.ExecuteScalar().ToString();
                }
                strLoginId = (string)Session["LoginId"];
                strAreaId = (string)Session["UserAreaID"];
                // Set as an HTML attribute rather than through the ReadOnly property, so a value
                // placed in the box on the client is still loaded on postback, which the ReadOnly
                // property would prevent.
                txtAreaName.Attributes.Add("readonly", "readonly");
                lblErrorMsg.Text = "";

                dtMasterInfo.Columns.Add("Client");
                dtMasterInfo.Columns.Add("ClientAlias");
                dtMasterInfo.Columns.Add("AreaId");

                // Add mode is chosen only when id is present and empty. QueryString lookups ignore
                // case, so the Id read elsewhere is the same value.
                if (Request.QueryString["id"] != "")
                {
                    // Inner join on ClientId: a client with no ClientAreaMapping row returns no
                    // record, so dr.Read() is false and the boxes stay empty while the page still
                    // switches to Update mode.
                    string strSql = "select Client,ClientAlias,AreaId" +
                        " from ClientMaster,ClientAreaMapping where ClientMaster.ClientId=ClientAreaMapping.ClientId" +
                        " and ClientMaster.ClientId=?";
                    cm.Connection = con;
                    cm.CommandText = strSql;
                    // ODBC binds parameters by position against the ? markers, so the name given
                    // here is not matched against the SQL; only the order of the AddWithValue
                    // calls matters.
                    cm.Parameters.AddWithValue("@ClientId", Request.QueryString["id"].ToString());
                    OdbcDataReader dr = cm.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader";
                    if (dr.Read())
                    {
                        if (dr["Client"] != System.DBNull.Value)   //SQL Server Tables Contains no Client Name in Null then if the clase will throw this null value so we pass this condition.
                        {
                            txtClientName.Text = dr["Client"].ToString();
                        }
                        if (dr["ClientAlias"] != System.DBNull.Value)   //SQL Server Tables Contains no Client Caption in Null then if the clase will throw this null value so we pass this condition.
                        {
                            txtClientAlias.Text = dr["ClientAlias"].ToString();
                        }

                        if (dr["AreaId"] != System.DBNull.Value)   //SQL Server Tables Contains no Client Area ID. in Null then if the clase will throw this null value so we pass this condition.
                        {
                            txtAreaID.Text = dr["AreaId"].ToString();
                            // Closed before the next command runs, because the same connection
                            // cannot execute another command while this reader is open on it.
                            dr.Close();
                            // Area names come from subgroupmaster rows whose groupid is AREA,
                            // keyed by the area id just read.
                            cm = new OdbcCommand("select name from subgroupmaster where id = ? and groupid = 'AREA'", con);
                            cm.Parameters.AddWithValue("@AreaId", txtAreaID.Text);
                            if (cm.ExecuteScalar() != null)
                            {
                                txtAreaName.Text = cm.ExecuteScalar().ToString();
                            }
                        }

                    }
                    // Records the values as loaded, or empty strings in Add mode; ViewState
                    // carries the table to the postback, where UpdateTable casts it back to a
                    // DataTable.
                    DataRow dr1 = dtMasterInfo.NewRow();
                    dr1["Client"] = txtClientName.Text.ToString();
                    dr1["ClientAlias"] = txtClientAlias.Text.ToString();
                    dr1["AreaId"] = txtAreaID.Text.ToString();
                    dtMasterInfo.Rows.Add(dr1);
                    ViewState["dtMasterInfo"] = dtMasterInfo;

                    // Delete is offered only when an existing client was requested.
                    btnUpdate.Enabled = true;
                    btnUpdate.Text = "Update";
                    lblMode.Text = "Update";
                    btnDelete.Enabled = true;
                }

                else
                {
                    // The button text also acts as the mode flag: UpdateTable compares it with
                    // "Add" to choose insert over update, so this literal and that comparison must
                    // stay in step.
                    btnUpdate.Text = "Add";
                    btnUpdate.Enabled = true;
                    lblMode.Text = "Add";
                    btnDelete.Visible = false; 

                    DataRow dr1 = dtMasterInfo.NewRow();
                    dr1["Client"] = txtClientName.Text.ToString();
                    dr1["ClientAlias"] = txtClientAlias.Text.ToString();
                    dr1["AreaId"] = txtAreaID.Text.ToString();
                    dtMasterInfo.Rows.Add(dr1);
                    ViewState["dtMasterInfo"] = dtMasterInfo;



                }


            }


            catch (Exception ex1)
            {
                // A failure while loading is only logged; the page still renders with whatever
                // fields were filled before the exception.
                exp.WriteToLog("ClientDetails.aspx.cs :Add Update Operation ", ex1.ToString());
            }
            finally
            {
                // Closes only if Open succeeded, so a failure in Open itself does not raise a
                // second exception here.
                if (con.State == ConnectionState.Open) { con.Close(); }
            }
        }
    }

    /// <summary>
    /// Visits a node and, for an element, each of its children depth-first in document order,
    /// passing intLevel + 1 downward. strSpace holds two spaces per level, so a node at level 3
    /// gets six. Non-element nodes such as text are not descended into.
    /// </summary>
    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strSpace = new string(' ', 2 * intLevel);
        XmlNode chNode;

        string strVal = xnod.Value;
        if (strVal != null)
        {
            strVal = strVal.ToString();
        }

        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {

            //Get the Attribute List first
            System.Xml.XmlNamedNodeMap attribList = xnod.Attributes;
            foreach (System.Xml.XmlNode attr in attribList)
            {
            }

            //Now add the Children to this element
            if (xnod.HasChildNodes)
            {
                chNode = xnod.FirstChild;
                while (chNode != null)
                {
                    //Recursive call for each child
                    AddWithChildren(chNode, intLevel + 1);
                    //Get next child node
                    chNode = chNode.NextSibling;
                }
            }
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted SQL literal; for
    /// example, O'Brien becomes O''Brien. Null stays null, which string concatenation then treats
    /// as empty. LIKE wildcards such as % and _ are left unchanged.
    /// </summary>
    private static string SqlText(string strValue)
    {
        return strValue == null ? null : strValue.Replace("'", "''");
    }

    /// <summary>
    /// Returns the id query value re-rendered from a parsed long, or the SQL keyword null when it
    /// is missing or not a whole number: "42" gives 42, " 7" gives 7 because surrounding spaces are
    /// allowed, and "7a" gives null. Callers paste the result unquoted into SQL.
    /// </summary>
    private string QueryId()
    {
        long lngId;
        return long.TryParse(Request.QueryString["id"], out lngId) ? lngId.ToString() : "null";
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Attaches the click handlers and Page_Load before base.OnInit, so they are in place before
    /// the page raises Load and the postback events.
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
        btnUpdate.Click += new EventHandler(btnUpdate_Click);
        btnDelete.Click += new EventHandler(btnDelete_Click);
        btnCancel.Click += new EventHandler(btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region Click_Event


    /// <summary>
    /// Writes a script that closes the browser window and drops the valuesBeforeOperation session
    /// entry; no data is changed.
    /// </summary>
    public void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close(); } </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Saves the form through UpdateTable. Only on a true result does it run
    /// prCreateFunctionfnGetCustomersOfUser, clear the inputs, close this window and click the
    /// opener's btnGo element. On false, the page shows again with the message set by IsValidate or
    /// by a catch block.
    /// </summary>
    public void btnUpdate_Click(object sender, System.EventArgs e)
    {
        // Field values set during the first load are gone on postback, so the session value is
        // read again here.
        strAreaId = (string)Session["UserAreaID"];
        bool blnRes = UpdateTable();

        if (blnRes)
        {
            strQuery = "exec prCreateFunctionfnGetCustomersOfUser";
            umGen.ExecuteSQLStmt(strConn,strQuery);
            
            clearControl();
            // The script expects the opener page to contain an element with id btnGo.
            Response.Write("<script language='javascript'> {self.window.close(); opener.document.getElementById('btnGo').click();} </script>");
        }
    }

    /// <summary>
    /// Clears the name, alias and area name; txtAreaID keeps its value.
    /// </summary>
    public void clearControl()
    {
        txtClientName.Text = "";
        txtClientAlias.Text = "";
        txtAreaName.Text = "";
    }

    /// <summary>
    /// Deletes by the numeric id from QueryId, first from ClientMaster and then from
    /// ClientAreaMapping, and then writes the audit rows and closes the window. When id is not a
    /// number, each statement compares ClientId with null, which under ANSI null rules matches no
    /// row.
    /// </summary>
    public void btnDelete_Click(object sender, EventArgs e)
    {


        try
        {
            strQuery = "delete clientmaster where ClientId=" + QueryId();
            umGen.ExecuteSQLQuery(strConn, strQuery);


            strQuery = "delete clientareamapping where ClientId=" + QueryId();
            umGen.ExecuteSQLQuery(strConn, strQuery);

            LogEntry(dtMasterInfo, "clientmaster", "Delete Client in clientmaster and clientareamapping table");
            WriteToSelsalixAuditLog("Delete Client in clientmaster and clientareamapping table");

            Response.Write("<script language='javascript'> {self.window.close(); opener.document.getElementById('btnGo').click();} </script>");
        }
        catch (OdbcException sqlexception)
        {
            exp.WriteToLog("Client Details ASPX.CS, btnDelete_Click Event", sqlexception.ToString());
            WriteToSelsalixAuditLog("Logging out for Client Delete with Exception");
            Response.Write("Can't Delete Record !" + sqlexception.Message.ToString());
            lblErrorMsg.Text = "Error while Delete.";
        }
    }

    /// <summary>
    /// Returns false when validation fails. Otherwise it returns the result of the last
    /// ExecuteSQLQuery it ran: in Add mode that is the mapping insert, and in Update mode the
    /// mapping update, or the client update when no mapping row exists. That value decides whether
    /// btnUpdate_Click closes the window.
    /// </summary>
    public bool UpdateTable()
    {
        int intClientId ;
        
        bool blnMarks = IsValidate();
        if (blnMarks)
        {

            // Mode comes from the button text set in Page_Load: "Add" inserts, while any other
            // text updates the client named by the id query value.
            if (btnUpdate.Text.ToString() == "Add")
            {
                try
                {
                    
                    bool blnValidate = IsValidate();
                    if (blnValidate)
                    {

                        // Written before the new id is taken, so this audit row is recorded even
                        // if the inserts below fail.
                        WriteToSelsalixAuditLog("Insert new Client in clientmaster and clientareamapping table");

                        // GetNextID supplies the new ClientId; when it returns 0, neither insert
                        // runs and blnMarks keeps the true from IsValidate.
                        intClientId = umGen.GetNextID(strConn, "ClientMaster", "ClientId");

                        if(intClientId != 0)
                        {
                        // The client row and the mapping row share intClientId; InsertedDate is
                        // the web server's local time in yyyy-MM-dd HH:mm:ss form.
                        strQuery = "insert clientmaster(ClientId,Client,ClientAlias,InsertedDate)values(" + intClientId + ",'" + 
                                     SqlText(txtClientName.Text.Trim().ToString()) + "','" + 
                                     SqlText(txtClientAlias.Text.Trim().ToString()) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                            blnMarks = umGen.ExecuteSQLQuery(strConn, strQuery);


                            strQuery = "insert clientareamapping(ClientId,AreaId)values(" + intClientId + ",'" +
                                     SqlText(txtAreaID.Text.ToString().Trim()) + "')";
                            blnMarks = umGen.ExecuteSQLQuery(strConn, strQuery);
                        }
                        // The load-time snapshot is read back from ViewState before auditing.
                        dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                        LogEntry(dtMasterInfo, "clientmaster", "Insert new Client in clientmaster and clientareamapping table");
                        WriteToSelsalixAuditLog("Insert new Client in clientmaster and clientareamapping table");
                    }
                }
                catch (OdbcException sqlexception)
                {
                    exp.WriteToLog("Client Details ASPX.CS, UpdateTable()", sqlexception.ToString());
                    WriteToSelsalixAuditLog("Logging out for add Client with Exception");
                    Response.Write("Can't add Record !" + sqlexception.Message.ToString());
                    lblErrorMsg.Text = "Error while Delete.";
                }
            }
            else
            {

                // The mapping count is read outside the try, so an exception from it is not
                // handled by the catch below.
                WriteToSelsalixAuditLog("Update existing Client in clientmaster and clientareamapping table");
                strQuery = "select count(ClientId) from ClientAreaMapping where ClientId=" + QueryId();
                ExistRecord = Convert.ToInt32(umGen.ReturnScaler(strConn, strQuery));
              
                try
                {
                    strQuery = "update ClientMaster set Client='" + SqlText(txtClientName.Text.Trim().ToString()) + 
                    "',ClientAlias='" + SqlText(txtClientAlias.Text.Trim().ToString()) + "',InsertedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+
                     "' where ClientId=" + QueryId();
                    blnMarks = umGen.ExecuteSQLQuery(strConn, strQuery);

                    // The area is changed only when a mapping row exists; with a count of 0, no
                    // mapping row is created here.
                    if (ExistRecord != 0)
                    {
                        strQuery = "update clientAreaMapping set AreaId='" + SqlText(txtAreaID.Text.Trim().ToString()) + "' where ClientId=" + QueryId();
                        blnMarks = umGen.ExecuteSQLQuery(strConn, strQuery);
                    }
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    LogEntry(dtMasterInfo, "clientmaster", "Update existing Client in clientmaster and clientareamapping table");
                    WriteToSelsalixAuditLog("Update existing Client in clientmaster and clientareamapping table");
                }
                catch (OdbcException sqlexception)
                {
                    exp.WriteToLog("Client Details ASPX.CS, UpdateTable()", sqlexception.ToString());
                    WriteToSelsalixAuditLog("Logging out for update Client with Exception");
                    Response.Write("Can't update Record !" + sqlexception.Message.ToString());
                    lblErrorMsg.Text = "Error while Delete.";
                }
            }
        }
        return blnMarks;
    }


    /// <summary>
    /// Runs both duplicate-count queries first and then checks, in this order: empty name, empty
    /// alias, empty area name, duplicate name, duplicate alias. The first failure sets lblErrorMsg
    /// and returns false, so only one message is shown at a time.
    /// </summary>
    public bool IsValidate()
    {
        bool blnResult = true;
        // LIKE with % on both sides counts substring matches, so entering ab is rejected when a
        // client named cab exists. In Update mode the client's own row is excluded by its id; in
        // Add mode QueryId gives null, which isnull turns into -1.
        strQuery = "select count(Client) from ClientMaster where Client like '%" + SqlText(txtClientName.Text.ToString()) + "%' and ClientId <> isnull(" + QueryId() + ", -1)";
        // A null scalar converts to 0 through Convert.ToInt32, which counts as no duplicate.
        ExistRecord = Convert.ToInt32(umGen.ReturnScaler(strConn, strQuery));

        strQuery = "select count(Client) from ClientMaster where ClientAlias like '%" + SqlText(txtClientAlias.Text.ToString()) + "%' and ClientId <> isnull(" + QueryId() + ", -1)";
        int intUserGroup = Convert.ToInt32(umGen.ReturnScaler(strConn, strQuery));
        
        // The name is not trimmed here, so a name made only of spaces passes this test.
        if (txtClientName.Text.ToString() == "" || string.IsNullOrEmpty(txtClientName.Text.ToString()))
        {
            lblErrorMsg.Text = "Please enter client name ";
            return false;
        }

        if (txtClientAlias.Text.ToString() == "" || string.IsNullOrEmpty(txtClientAlias.Text.ToString()))
        {
            lblErrorMsg.Text = "Please enter Client alias";
            return false;
        }

        // The area is checked by its displayed name, not by txtAreaID.
        if (txtAreaName.Text.ToString() == "" || string.IsNullOrEmpty(txtAreaName.Text.ToString()))
        {
            lblErrorMsg.Text = "Please select area";
            return false;
        }
        if (ExistRecord != 0)
        {
            lblErrorMsg.Text = "Client Name already exits";
            return false;
        }
        if (intUserGroup != 0)
        {
            lblErrorMsg.Text = "Client Alias already exits";
            return false;
        }
        return blnResult;
    }

    /// <summary>
    /// The audit table is chosen per month. The query builds the year followed by a two-digit
    /// month; for example, month 3 gives "03", so the table name is SelsalixAuditLog_ plus six
    /// digits.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = string.Empty;
        try
        {

            // LEN(MONTH) is 2 only for months 10 to 12, which are cast as they are; the other
            // months take the padded branch.
            string Year = umGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // Looks up this month's table in INFORMATION_SCHEMA. The comparison is done on text,
            // so only the exact string 0 makes prCreateMonthWiseTables run before the insert.
            string Val = umGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + Year + "'");
            if (Val == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                umGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            // MasterId is the raw Id query value, quoted; this overload leaves the operation type
            // and the before and after values empty.
            strSql = "insert into SelsalixAuditLog_" + Year + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + (string)Session["UserId"] + "','" + SqlText(Request.QueryString["Id"]) + "',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','','','','" + (string)Session["IPAddress"] + "','" + Session.SessionID + "')";
            umGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        }
        catch (Exception ex)
        {
            // Every failure is logged and swallowed, so an audit error never reaches the calling
            // handler.
            exp.WriteToLog("UserDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// The row in the base SelsalixAuditLog table is written outside the try block, so a failure
    /// there reaches the caller. Only the monthly insert below is guarded.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strSql, Year, val;


        // The base-table row keeps MasterId, OperationType and the before and after values empty
        // and has no SessionId; only the monthly row below carries the arguments.
        strSql = "insert into SelsalixAuditLog(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress) values('" + (string)Session["UserId"] + "','',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','','','','" + (string)Session["IPAddress"] + "')";
        umGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        try
        {




            Year = umGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            val = umGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + Year + "'");
            if (val == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                umGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            // Each argument passes through SqlText, so a null argument ends up as an empty
            // literal.
            strSql = "insert into SelsalixAuditLog_" + Year + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + (string)Session["UserId"] + "','" + SqlText(MasterId) + "',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','" + SqlText(OperationType) + "','" + SqlText(OldValue) + "','" + SqlText(NewValue) + "','" + (string)Session["IPAddress"] + "','" + Session.SessionID + "')";
            umGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Builds before and after text from rows with TableName, ColumnName, GroupId, OldValue and
    /// NewValue, grouped by table. Within a segment, pairs are key:value joined by semicolons, and
    /// segments are joined by &lt;&gt;. GroupId is used as the key when present and ColumnName
    /// otherwise. Rows whose trimmed old and new values match are skipped. The result is passed to
    /// the five-argument WriteToSelsalixAuditLog.
    /// </summary>
    private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strSql = string.Empty;
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        try
        {
            // Setting Sort on DefaultView leaves that sort on MasterData's own default view after
            // this method returns; ToTable copies the rows in sorted order.
            DataView dvView = MasterData.DefaultView;
            dvView.Sort = "TableName asc";
            DataTable dtSorted = dvView.ToTable();

            string newValues = "";
            string strlastTable = "";
            string tableName = "";
            string oldValues = "";
            strSql = "";
            strNewValue = "";
            int i;
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (i = 0; i < dtSorted.Rows.Count; i++)
                    {
                        tableName = dtSorted.Rows[i]["TableName"].ToString().Trim();
                        // When the table name changes, ignoring case, the pairs gathered so far
                        // are closed off as one segment of the previous table. The first row never
                        // closes a segment, because strlastTable is still empty.
                        if (!string.IsNullOrEmpty(strlastTable) && strlastTable.Trim().ToUpper() != tableName.Trim().ToUpper())
                        {
                            if (strSql.Length > 0)
                            {
                                strSql = strSql.Substring(0, strSql.Length - 1);
                                oldValues = oldValues + strlastTable + "_U_[" + strSql + "]<>";
                                strSql = "";
                            }
                            if (strNewValue.Length > 0)
                            {
                                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                                newValues = newValues + strlastTable + "_U_[" + strNewValue + "]<>";
                                strNewValue = "";
                            }

                        }
                        if (dtSorted.Rows[i]["OldValue"].ToString().Trim() != dtSorted.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (dtSorted.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strSql = strSql + dtSorted.Rows[i]["GroupId"].ToString().Trim() + ":" + dtSorted.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue = strNewValue + dtSorted.Rows[i]["GroupId"].ToString().Trim() + ":" + dtSorted.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else if (dtSorted.Rows[i]["ColumnName"].ToString().Trim().ToUpper() != "ID")
                            {
                                strSql = strSql + dtSorted.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtSorted.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue = strNewValue + dtSorted.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtSorted.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        strlastTable = tableName;
                    }
                    if (strSql.Length > 0)
                    {
                        strSql = strSql.Substring(0, strSql.Length - 1);
                        oldValues = oldValues + strlastTable + "_I_[" + strSql + "]";
                    }
                    else
                        oldValues = oldValues.Substring(0, oldValues.Length - 2);

                    if (strNewValue.Length > 0)
                    {
                        strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                        newValues = newValues + strlastTable + "_I_[" + strNewValue + "]";
                    }
                    else
                        newValues = newValues.Substring(0, newValues.Length - 2);
                }
                else
                {
                    // With a non-empty operation type, only old values are gathered, tagged _D_. A
                    // segment is added for each table even when it holds no pairs, giving for
                    // example T_D_[].
                    strNewValue = "";


                    for (int j = 0; j < dtSorted.Rows.Count; j++)
                    {

                        tableName = dtSorted.Rows[j]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(strlastTable) && strlastTable.Trim().ToUpper() != tableName.Trim().ToUpper())
                        {
                            if (strSql.Length > 0)
                            {
                                strSql = strSql.Substring(0, strSql.Length - 1);
                            }

                            oldValues = oldValues + strlastTable + "_D_[" + strSql + "]<>";
                            strSql = "";
                        }


                        if (dtSorted.Rows[j]["OldValue"].ToString().Trim() != dtSorted.Rows[j]["NewValue"].ToString().Trim())
                        {
                            if (dtSorted.Rows[j]["GroupId"].ToString().Trim() != "")
                            {

                                strSql = strSql + dtSorted.Rows[j]["GroupId"].ToString().Trim() + ":" + dtSorted.Rows[j]["OldValue"].ToString().Trim() + ";";

                            }
                            else
                            {

                                strSql = strSql + dtSorted.Rows[j]["ColumnName"].ToString().Trim() + ":" + dtSorted.Rows[j]["OldValue"].ToString().Trim() + ";";

                            }
                        }


                        strlastTable = tableName;
                    }

                    if (strSql.Length > 0)
                    {
                        strSql = strSql.Substring(0, strSql.Length - 1);
                    }
                    oldValues = oldValues + strlastTable + "_D_[" + strSql + "]";
                }
            }
            else
            {
                // Insert text holds new values only. For example, rows (A, x, new 2) and (B, y,
                // new 4) give A_I_[x:2]<>B_I_[y:4].
                strOperationType = "Insert";
                strSql = "";
                for (int j = 0; j < dtSorted.Rows.Count; j++)
                {

                    tableName = dtSorted.Rows[j]["TableName"].ToString().Trim();
                    if (!string.IsNullOrEmpty(strlastTable) && strlastTable.Trim().ToUpper() != tableName.Trim().ToUpper())
                    {
                        if (strNewValue.Length > 0)
                        {
                            strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                        }
                        newValues = newValues + strlastTable + "_I_[" + strNewValue + "]<>";
                        strNewValue = "";

                    }


                    if (dtSorted.Rows[j]["OldValue"].ToString().Trim() != dtSorted.Rows[j]["NewValue"].ToString().Trim())
                    {
                        if (dtSorted.Rows[j]["GroupId"].ToString().Trim() != "")
                        {

                            strNewValue = strNewValue + dtSorted.Rows[j]["GroupId"].ToString().Trim() + ":" + dtSorted.Rows[j]["NewValue"].ToString().Trim() + ";";

                        }
                        else
                        {

                            strNewValue = strNewValue + dtSorted.Rows[j]["ColumnName"].ToString().Trim() + ":" + dtSorted.Rows[j]["NewValue"].ToString().Trim() + ";";

                        }
                    }


                    strlastTable = tableName;
                }

                if (strNewValue.Length > 0)
                {
                    strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                }
                newValues = newValues + strlastTable + "_I_[" + strNewValue + "]";
            }

            // Nothing is written when both texts are empty.
            if (!string.IsNullOrEmpty(oldValues) || !string.IsNullOrEmpty(newValues))
            {
                WriteToSelsalixAuditLog("", MasterId, oldValues, newValues, strOperationType);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Flattens the rows into comma-separated key:value lists without grouping by table. GroupId is
    /// used as the key when present and ColumnName otherwise, and rows whose trimmed old and new
    /// values match are skipped. Any exception, including a missing column, is logged and
    /// swallowed.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strSql = string.Empty;
        string strNewValue = string.Empty;
        try
        {
            strSql = "";
            strNewValue = "";
            strOperationType = "";
            int i;
            // The operation type written is Update when the Id query value is anything but the
            // empty string, and Insert otherwise.
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                // For example, a changed Client column from A to B and a GroupId
                                // G1 row from x to y produce Client:A,G1:x and Client:B,G1:y.
                                strSql = strSql + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                                strNewValue = strNewValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                            }
                            else
                            {
                                strSql = strSql + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ",";
                                strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ",";
                            }
                        }
                    }
                }
                else
                {
                    strNewValue = "";
                    for (int j = 0; j < MasterData.Rows.Count; j++)
                    {
                        if (MasterData.Rows[j]["OldValue"].ToString().Trim() != MasterData.Rows[j]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[j]["GroupId"].ToString().Trim() != "")
                            {
                                strSql = strSql + MasterData.Rows[j]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[j]["OldValue"].ToString().Trim() + ",";
                            }
                            else
                            {
                                strSql = strSql + MasterData.Rows[j]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[j]["OldValue"].ToString().Trim() + ",";
                            }
                        }
                    }
                }
            }
            else
            {
                strOperationType = "Insert";
                strSql = "";
                for (int j = 0; j < MasterData.Rows.Count; j++)
                {
                    if (MasterData.Rows[j]["OldValue"].ToString().Trim() != MasterData.Rows[j]["NewValue"].ToString().Trim())
                    {
                        if (MasterData.Rows[j]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValue = strNewValue + MasterData.Rows[j]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[j]["NewValue"].ToString().Trim() + ",";
                        }
                        else
                        {
                            strNewValue = strNewValue + MasterData.Rows[j]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[j]["NewValue"].ToString().Trim() + ",";
                        }
                    }
                }
            }
            // Drops the single trailing comma left by the loop; an empty list stays empty.
            if (strSql.Length > 0)
            {
                strSql = strSql.Substring(0, strSql.Length - 1);
            }
            if (strNewValue.Length > 0)
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
            }

            // Callers pass the literal clientmaster as MasterId, so that text lands in the
            // MasterId column of the monthly row.
            WriteToSelsalixAuditLog("", MasterId, strSql, strNewValue, strOperationType);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }
    #endregion
}
