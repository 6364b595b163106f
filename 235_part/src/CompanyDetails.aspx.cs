/*
 * Loads, adds, updates or deletes one CompanyMaster row chosen by the ID query-string value, in a
 * popup window, and writes audit rows for each save or delete into a table named after the current
 * month. Page_Load first checks CONTROLACCESSRIGHTS for the session's LoginId against this page's
 * path and sends users without rights to Menu.aspx. On first load it enables the buttons from a
 * per-user role XML file and fills the form and a snapshot table kept in ViewState.
 * btnUpdate_Click and btnDelete_Click write through ODBC and pass the field values to LogEntry,
 * which builds before/after strings for the five-argument WriteToSelsalixAuditLog. On success they
 * click the opener's btnSelectedRecord and close the window.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
public partial class CompanyDetails : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    private Export exp = new Export();
    /// <summary>
    /// Holds the ID query-string value, or on insert the new identity returned by the INSERT batch.
    /// </summary>
    private string CompanyID = string.Empty;
    private string query = string.Empty;
    string strConn = string.Empty, strSqlConn = string.Empty, strLoginId = string.Empty;
    OdbcCommand cm = new OdbcCommand();
    /// <summary>
    /// Audit snapshot with one row per field. Page_Load adds its columns on every request, so in
    /// btnUpdate_Click it starts with columns only; only btnDelete_Click reads back the copy stored
    /// in ViewState.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Read once per page instance. Convert.ToBoolean of a missing key (null) gives false, so
    /// without the setting failures redirect to DynamicLogin.html.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
    protected HtmlHead HEAD1;
    protected UserControl_RedirectToLogin ucId;
    protected Label lblMode;
    protected Label lblName;
    protected TextBox txtName;
    protected Label lblAlias;
    protected TextBox txtAlias;
    protected Label lblActive;
    protected CheckBox IsCompetitor;
    protected Label errLabel;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected Button btnUpdate;
    protected Button btnDelete;
    protected Button btnCancel;
    protected ListBox lbNodes;
    protected HtmlForm Form1;
    private bool isLevel;
    private string strName;
    private string strAlias;
    private string strIsCompetitor;
    private string strOldValue;
    private string strNewValue;
    private string strMasterId;
    private DateTime datetime;
    private OdbcConnection con;
    private bool IsActive;
    private OdbcCommand cmdUrl;
    /// <summary>
    /// Set only in Page_Load. Response.Redirect with false does not stop the page, so postback
    /// events still fire; the click handlers return early on this flag.
    /// </summary>
    private bool isAccessDenied;

    /// <summary>
    /// Runs when the user control initialises, which is before Page_Load.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // This first connection serves only the access check and is closed before the form
            // logic opens its own.
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string url = System.Web.HttpContext.Current.Request.FilePath;
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            // Returns a row only when the user holds a right on the CONTROLMASTER entry whose Url
            // matches this page.
            String _AppPassSQL = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(_AppPassSQL, con);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];
            // The page path is compared with every slash removed: "/CompanyDetails.aspx" becomes
            // "CompanyDetails.aspx", and "/app/CompanyDetails.aspx" becomes
            // "appCompanyDetails.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            // Access is denied only when the page is registered in CONTROLMASTER and the user has
            // no matching right; a page with no CONTROLMASTER entry is let through.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                isAccessDenied = true;
                // CompleteRequest skips the rest of the pipeline without a thread abort, which is
                // why isAccessDenied must guard the code below and the handlers.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();

            }
            con.Close();
            exp.WriteToLog("CompanyItemLink.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any failure in the check, such as an unreachable database, sends the user to a login
            // page. Redirect(string) ends the response, so the form setup below does not run.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("CompanyItemLink.aspx.cs :Page Load ", ex.ToString());
        }

        if (isAccessDenied)
        {
            return;
        }

        try
        {
            // Columns are added in this order because every Rows.Add call in the page passes
            // values by position: TableName, ColumnName, OldValue, NewValue.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");


            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];

            strLoginId = (String)Session["LoginId"];

            // New, unopened connection. It is opened only when an ID is present and is closed in
            // the finally block.
            con = new OdbcConnection(strConn);

            // Cleared on every request because both handlers treat an empty errLabel as success
            // when deciding whether to close the window.
            errLabel.Text = "";
            if (!Page.IsPostBack)
            {
                txtName.Focus();
                this.ViewState["isLevel"] = (bool?)null;
                XmlTextReader xreader = null;
                xreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + (String)Session["LoginId"] + "RoleAccess.XML"));
                xreader.WhitespaceHandling = WhitespaceHandling.None;
                XmlDocument doc = new XmlDocument();
                doc.Load(xreader);
                xreader.Close();
                XmlNode rootNode1 = doc.DocumentElement;
                AddWithChildren(rootNode1, 1);
                // This loop only ever sets Enabled to true, so each button's starting state comes
                // from outside this code. Either the Add or the Update right enables btnUpdate.
                foreach (ListItem li in lbNodes.Items)
                {
                    // ListItem.ToString returns the item text. The match is exact and
                    // case-sensitive, so a label with different spacing or case enables nothing.
                    switch (li.ToString())
                    {
                        case "Company Master - Add":
                            btnUpdate.Enabled = true;
                            break;
                        case "Company Master - Update":
                            btnUpdate.Enabled = true;
                            break;
                        case "Company Master - Delete":
                            btnDelete.Enabled = true;
                            break;
                    }
                }
                // A missing ID gives null, and null != "" is true, so the edit branch runs; only
                // an explicit empty "ID=" reaches the Add branch. btnUpdate_Click and LogEntry use
                // the same test.
                if (Request.QueryString["ID"] != "")
                {
                    CompanyID = Request.QueryString["ID"];
                    con.Open();
                    cm.Connection = con;

                    Session["ErrorPosition"] = "Before SELECT Query";
                    // With an empty result the competitor checkbox stays locked. Any other value
                    // must parse as True or False; otherwise bool.Parse throws and the outer catch
                    // reports the error.
                    string AllowCompanyUpdate = objGen.ReturnScaler(strConn, "select name from settings where id='AllowCompanyUpdate'");
                    bool AllowCompanyUpdate1 = false;
                    if (AllowCompanyUpdate != "")
                    {
                        AllowCompanyUpdate1 = bool.Parse(AllowCompanyUpdate);
                    }
                    String _strSql = "select Name, Alias, IsCompetitor from CompanyMaster where Id = ? ";
                    cm = new OdbcCommand(_strSql, con);
                    cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["ID"];
                    OdbcDataReader dr = cm.ExecuteReader();
                    // When no row matches the ID, the form stays blank and no snapshot is stored
                    // in ViewState.
                    if (dr.Read())
                    {
                        // If IsCompetitor is NULL the bool cast throws. This empty catch then
                        // skips the remaining steps, including storing the snapshot.
                        try
                        {
                            if (dr["Name"] != DBNull.Value) { txtName.Text = dr["Name"].ToString(); }
                            if (dr["Alias"] != DBNull.Value) { txtAlias.Text = dr["Alias"].ToString(); }

                            IsActive = ((bool)dr["IsCompetitor"]);
                            if (IsActive == true)
                            {
                                IsCompetitor.Checked = true;
                            }
                            else
                            {
                                IsCompetitor.Checked = false;
                            }
                            // The checkbox can be edited only when the AllowCompanyUpdate setting
                            // is true.
                            if (AllowCompanyUpdate1 == true)
                            {
                                IsCompetitor.Enabled = true;
                            }
                            else
                            {
                                IsCompetitor.Enabled = false;
                            }

                            // These rows record the loaded values with an empty NewValue.
                            // btnDelete_Click later reads them back from ViewState as the old
                            // values for the delete audit.
                            dtMasterInfo.Rows.Add("CompanyDetails", "Name", dr["Name"].ToString(), "");
                            dtMasterInfo.Rows.Add("CompanyDetails", "Alias", dr["Alias"].ToString(), "");
                            dtMasterInfo.Rows.Add("CompanyDetails", "IsCompetitor", dr["IsCompetitor"], "");


                            ViewState["dtMasterInfo"] = dtMasterInfo;
                        }
                        catch (Exception)
                        { }
                    }
                }
                else
                {
                    // Add mode: the same button performs the insert, and delete is hidden because
                    // no row exists yet.
                    btnUpdate.Text = "Add";
                    btnDelete.Visible = false;
                }
                this.ViewState["isLevel"] = isLevel;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CompanyDetails.aspx.cs :Page load", ex.Message);
            // errLabel was cleared at the start of this request, so in practice the error text is
            // always set here.
            if (errLabel.Text == "")
            {
                errLabel.Text = "Error while creating Company Master,Error : " + ex.Message;

            }
        }
        finally
        {
            if (con != null)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Walks the XML depth-first, parent before children. Only nodes with a non-null Value, such as
    /// text or CDATA, are added; elements have a null Value. For example, &lt;R&gt;&lt;M&gt;Company
    /// Master - Add&lt;/M&gt;&lt;/R&gt; adds one item, "Company Master - Add".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strLine = xnod.Value;
        if (strLine != null)
        {
            lbNodes.Items.Add(strLine);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode xchild = xnod.FirstChild; xchild != null; xchild = xchild.NextSibling)
                {
                    AddWithChildren(xchild, intLevel + 1);
                }

            }
        }
    }
    /// <summary>
    /// Performs either an update (ID present or missing) or an insert (ID empty) inside one
    /// transaction on its own connection. The handler then audits the change and, on success,
    /// refreshes the opener and closes the window.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        OdbcTransaction objTrans = null;
        OdbcConnection mySqlConnection2 = null;
        try
        {
            mySqlConnection2 = new OdbcConnection();
            mySqlConnection2.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            mySqlConnection2.Open();
            // The transaction starts before validation. Every command that runs on
            // mySqlConnection2 while it is open must be assigned to it.
            objTrans = mySqlConnection2.BeginTransaction();
            OdbcCommand cmd = new OdbcCommand();
            errLabel.Text = "";
            // Both length checks only set errLabel. The save block below runs only while errLabel
            // is still empty, and the transaction opened above is left without commit in that
            // case (closing the connection below rolls it back).
            if (txtName.Text.Length > 50)
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Route Name not more than 50 characters.";
            }
            if (txtAlias.Text.Length > 20)
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Route Name not more than 20 characters.";
            }
            if (errLabel.Text == "")
            {
                query = "";

                if (Request.QueryString["ID"] != "")
                {
                    // The one-argument audit writer opens its own connection outside this
                    // transaction, so its rows remain even if the save is rolled back.
                    WriteToSelsalixAuditLog("Logging in for Company Master Update");

                    CompanyID = Request.QueryString["ID"];
                    if (IsCompetitor.Checked == true)
                    {
                        IsActive = true;
                    }
                    else
                    {
                        IsActive = false;
                    }
                    // The update is only prepared here; it runs later in the query != "" block
                    // under the transaction.
                    query = "update CompanyMaster set Name = ?, Alias= ?, IsCompetitor = ? WHERE ID = ?";
                    cmd = new OdbcCommand(query, mySqlConnection2);
                    cmd.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = txtName.Text;
                    cmd.Parameters.Add(new OdbcParameter("Alias", OdbcType.VarChar)).Value = txtAlias.Text;
                    cmd.Parameters.Add(new OdbcParameter("IsCompetitor", OdbcType.VarChar)).Value = IsActive;
                    cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = CompanyID;
                    // The table is stored by reference, so the NewValue rows added next are part
                    // of what ViewState saves.
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                    // OldValue is "" in these rows, so LogEntry records every field whose new text
                    // is not blank. For example, Name "Acme" gives "Name:" before and "Name:Acme"
                    // after. LogEntry ignores the TableName value.
                    dtMasterInfo.Rows.Add("NewValue", "Name", "", txtName.Text);
                    dtMasterInfo.Rows.Add("NewValue", "Alias", "", txtAlias.Text);
                    dtMasterInfo.Rows.Add("NewValue", "IsCompetitor", "", IsActive);
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging in for Company Master Add");

                    CompanyID = "";
                    if (IsCompetitor.Checked == true)
                    {
                        IsActive = true;
                    }
                    else
                    {
                        IsActive = false;
                    }
                    // INSERT and scope_identity run as one batch. ExecuteScalar returns the first
                    // value produced, which is the new identity; 42 becomes CompanyID "42". A null
                    // result throws on ToString, and the catch rolls the transaction back.
                    string values = "Insert into CompanyMaster(Name,Alias,IsCompetitor) values(?,?,?);select scope_identity()";
                    OdbcCommand cmdval = new OdbcCommand(values, mySqlConnection2);
                    cmdval.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = txtName.Text;
                    cmdval.Parameters.Add(new OdbcParameter("Alias", OdbcType.VarChar)).Value = txtAlias.Text;
                    cmdval.Parameters.Add(new OdbcParameter("IsCompetitor", OdbcType.VarChar)).Value = IsActive;
                    cmdval.Transaction = objTrans;
                    CompanyID = cmdval.ExecuteScalar().ToString();
                    cmdval.Dispose();
                    dtMasterInfo.Rows.Add("CompanyDetails", "Name", "", txtName.Text);
                    dtMasterInfo.Rows.Add("CompanyDetails", "Alias", "", txtAlias.Text);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsCompetitor", "", IsActive);

                    // The insert is audited before Commit, through a separate connection.
                    LogEntry(dtMasterInfo, CompanyID, "");
                    WriteToSelsalixAuditLog("Logging out for Company Master Add");
                }

                // query is still "" after an insert, so only the prepared update runs here.
                if (query != "")
                {
                    cmd.Transaction = objTrans;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }

                if (Request.QueryString["ID"] != "")
                {
                    string strPost = "exec prPostTransactionsCompany ?,?";
                    // The command is created with the update text, but CommandText is replaced
                    // before it runs, so only the procedure call executes. Its two unnamed
                    // parameters bind by position to the ID and the competitor flag.
                    OdbcCommand cmdPost = new OdbcCommand(query, mySqlConnection2);
                    cmdPost.Parameters.Add(new OdbcParameter()).Value = Request.QueryString["ID"];
                    cmdPost.Parameters.Add(new OdbcParameter()).Value = IsActive;
                    cmdPost.CommandText = strPost;
                    cmdPost.Transaction = objTrans;
                    // 0 means no time limit, so a slow procedure keeps the request and the
                    // transaction open until it finishes.
                    cmdPost.CommandTimeout = 0;
                    cmdPost.ExecuteNonQuery();
                    LogEntry(dtMasterInfo, CompanyID, "");
                    WriteToSelsalixAuditLog("Logging out for Company Master Update");
                }
                // Reached only when every step succeeded. The Close in the finally block is then a
                // second close, which has no effect.
                objTrans.Commit();
                mySqlConnection2.Close();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CompanyDetails.aspx.cs :btnUpdate_Click", ex.Message);
            if (errLabel.Text == "")
            {
                errLabel.Text = "Error while creating Company Master,Error : " + ex.Message;
                WriteToSelsalixAuditLog("Logging out for Company Master  with Exception");
            }
            if (objTrans != null)
            {
                // Rolls back the update or insert and the procedure call. Audit rows already
                // written on their own connections stay.
                objTrans.Rollback();
            }
        }
        finally
        {
            if (mySqlConnection2 != null)
            {
                mySqlConnection2.Close();
            }
            // An empty errLabel means neither validation nor an exception set a message. Only then
            // does the opener's list refresh and the popup close; otherwise the window stays open
            // showing the message.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }
    /// <summary>
    /// Closes the popup without saving and without refreshing the opener.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    /// <summary>
    /// Deletes the company only when no itemmaster row references it. There is no transaction, so
    /// the delete takes effect as soon as it runs.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        OdbcConnection myODBCcon = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        int CompanyCount = 0;
        try
        {
            WriteToSelsalixAuditLog("Logging in for Company Master Delete");

            myODBCcon.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (myODBCcon.State == ConnectionState.Open)
            {
                myODBCcon.Close();
            }
            myODBCcon.Open();

            // The snapshot saved on first load supplies the old values that LogEntry lists in the
            // delete audit.
            dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];

            CompanyID = Request.QueryString["ID"];
            string strSql = "select count(*) from itemmaster where companyid=?";
            cmd = new OdbcCommand(strSql, myODBCcon);
            cmd.Parameters.Add(new OdbcParameter("companyid", OdbcType.VarChar)).Value = CompanyID;
            // Convert.ToInt32 turns the scalar count into an int; any count above zero blocks the
            // delete.
            CompanyCount = Convert.ToInt32(cmd.ExecuteScalar());
            if (CompanyCount == 0)
            {
                query = "Delete CompanyMaster where id =?";
                cmd = new OdbcCommand(query, myODBCcon);
                cmd.Parameters.Add(new OdbcParameter("CompanyID", OdbcType.VarChar)).Value = CompanyID;
                cmd.ExecuteNonQuery();
                // Passing "Delete" sends LogEntry down its delete path, which lists every old
                // value whether or not it changed.
                LogEntry(dtMasterInfo, CompanyID, "Delete");
            }
            else
            {

                // Setting errLabel here keeps the popup open in the finally block, so the user
                // sees why nothing was deleted.
                errLabel.Text = "Company is assigned to item, can not delete company";

            }
            cmd.Dispose();

            WriteToSelsalixAuditLog("Logging out for Company Master Delete");
        }
        catch (Exception ex)
        {

            exp.WriteToLog("string.Empty.aspx.cs :btnDelete_Click", ex.Message);
            errLabel.Text = "Error while Deleting Company Master,Error : " + ex.Message;

        }
        finally
        {

            if (myODBCcon.State == ConnectionState.Open)
            {
                myODBCcon.Close();
            }
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }

        }
    }
    /// <summary>
    /// Turns the snapshot rows into "CompanyDetails_X_[col:value;...]" strings, where X is U, D or
    /// I, and writes one audit row. Insert example: rows Name→Acme, Alias→AC, IsCompetitor→False
    /// give "CompanyDetails_I_[Name:Acme;Alias:AC;IsCompetitor:False]".
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        // These are page fields, so they are reset on every call.
        strOldValue = "";
        strNewValue = "";

        int i;
        // QueryString lookup ignores case, so "Id" reads the same value as "ID". The branch
        // depends on the request; strOperationType only separates update from delete.
        if (Request.QueryString["Id"] != "")
        {
            if (strOperationType.Trim() == "")
            {
                strOperationType = "Update";
                for (i = 0; i < MasterData.Rows.Count; i++)
                {
                    // Values are compared after trimming, so a change that only adds or removes
                    // surrounding spaces is not logged.
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                        strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                    }
                }
                if (!string.IsNullOrEmpty(strOldValue))
                {
                    strOldValue = "CompanyDetails_U_[" + strOldValue;
                }
                if (!string.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = "CompanyDetails_U_[" + strNewValue;
                }
            }
            else
            {
                strNewValue = "";
                // The delete path records every column's old value, with no change test, and
                // leaves the after value empty.
                for (i = 0; i < MasterData.Rows.Count; i++)
                {
                    strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";

                }
                if (!string.IsNullOrEmpty(strOldValue))
                {
                    strOldValue = "CompanyDetails_D_[" + strOldValue;
                }
            }
        }
        else
        {
            strOperationType = "Insert";
            for (i = 0; i < MasterData.Rows.Count; i++)
            {
                if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                {
                    strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                }
            }
            if (!string.IsNullOrEmpty(strNewValue))
            {
                strNewValue = "CompanyDetails_I_[" + strNewValue;
            }
        }
        // Removes the trailing ';' left by the last pair and closes the bracket: "...;Alias:AC;"
        // becomes "...;Alias:AC]".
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
        // When no field differs, no audit row is written.
        if (string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
        {
            return;
        }
        WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
    }


    /// <summary>
    /// Writes a marker row: the description only, with MasterId taken from the query string and
    /// empty operation, before and after values.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        var AuditTable = string.Empty;
        OdbcCommand cmd = new OdbcCommand();
        try
        {
            // Yields the current year and month as six characters, zero-padding single-digit
            // months. For example, month 3 of year YYYY gives "YYYY03", which selects table
            // SelsalixAuditLog_YYYY03.
            string strMonthYear = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + " + "''" + " + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT(" + "'" + "0" + "'" + " + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            cmd.CommandText = "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME =?";
            cmd.Parameters.Add(new OdbcParameter("TABLE_NAME", OdbcType.VarChar)).Value = "SelsalixAuditLog_" + strMonthYear;
            string returnScaler = ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], cmd);
            // Only the exact string "0" triggers table creation. If the count query fails,
            // ReturnScaler returns "" and creation is skipped, so the insert below then fails and
            // is only logged.
            if (returnScaler == "0")
            {
                AuditTable = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], AuditTable);
            }

            // The table name comes from the database month string, while the row values are bound
            // as parameters on the same command object.
            AuditTable = "insert into SelsalixAuditLog_" + strMonthYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
            cmd.CommandText = AuditTable;
            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["UserId"];
            cmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = Request.QueryString["ID"];
            // The timestamp comes from the web server clock, but the table month comes from the
            // database's GetDate, so near a month boundary they can disagree.
            cmd.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = System.DateTime.Now;
            cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
            cmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
            cmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = "";
            cmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = "";
            cmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = "";
            cmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (String)Session["IPAddress"];
            cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
            // Runs on a new connection outside any caller's transaction. An OdbcException makes
            // ExecuteSQLQuery return false, and that result is ignored here.
            ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], cmd);
        }
        catch (Exception ex)
        {
            // Audit failures are only logged, so the calling save or delete still continues.
            exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }

    }
    /// <summary>
    /// Same steps as the one-argument overload, but MasterId, operation type and before/after
    /// strings come from the caller, normally LogEntry.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        var AuditTable = string.Empty;
        OdbcCommand cmd = new OdbcCommand();
        try
        {
            // Same year-month string as in the one-argument overload.
            string strMonthYear = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + " + "''" + " + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT(" + "'" + "0" + "'" + " + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            cmd.CommandText = "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME =?";
            cmd.Parameters.Add(new OdbcParameter("TABLE_NAME", OdbcType.VarChar)).Value = "SelsalixAuditLog_" + strMonthYear;
            string returnScaler = ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], cmd);
            if (returnScaler == "0")
            {
                AuditTable = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], AuditTable);
            }

            AuditTable = "insert into SelsalixAuditLog_" + strMonthYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
            cmd.CommandText = AuditTable;
            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["UserId"];
            cmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = MasterId;
            cmd.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = System.DateTime.Now;
            cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
            cmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
            cmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = OperationType;
            cmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = OldValue;
            cmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = NewValue;
            cmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (String)Session["IPAddress"];
            cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
            ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], cmd);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }

    }
    /// <summary>
    /// Opens a new connection for each call and attaches the command to it. It returns the first
    /// value as a string, or "" for null, DBNull or an OdbcException; any other exception reaches
    /// the caller after the connection is closed.
    /// </summary>
    public string ReturnScaler(string connectionString, OdbcCommand cmd)
    {
        string strReturn = "";
        OdbcConnection conn = new OdbcConnection(connectionString);

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CompanyDetails Class, ReturnScaler Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            cmd.Connection = conn;
            conn.Open();
            // 0 removes the command time limit.
            cmd.CommandTimeout = 0;
            object objReturn = cmd.ExecuteScalar();
            if (objReturn != null && objReturn != DBNull.Value)
            {
                strReturn = objReturn.ToString();
            }
        }
        catch (OdbcException Odbcexp)
        {
            exp.WriteToLog("CompanyDetails Class, ReturnScaler Function", Odbcexp.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return strReturn;
    }

    /// <summary>
    /// Returns true after a successful ExecuteNonQuery and false after an OdbcException, which is
    /// logged. Other exception types propagate, with the connection closed in finally. The command
    /// is disposed only on success.
    /// </summary>
    public bool ExecuteSQLQuery(string ConnectionString, OdbcCommand cmd)
    {
        // These session keys hold a progress marker that is updated as the call advances.
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ExecuteSQLQuery Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection ODBCConn = new OdbcConnection();
        try
        {
            ODBCConn.ConnectionString = ConnectionString;
            ODBCConn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd.Connection = ODBCConn;
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            cmd.Dispose();
            ODBCConn.Close();
        }
        catch (OdbcException oraexp)
        {
            exp.WriteToLog("GenClass Class, ExecuteSQLQuery Function", oraexp.Message.ToString());
            Console.WriteLine(oraexp.Message.ToString());
            return false;
        }
        finally
        {
            if (ODBCConn.State == ConnectionState.Open)
            {
                ODBCConn.Close();
            }
        }
        return true;
    }
}
