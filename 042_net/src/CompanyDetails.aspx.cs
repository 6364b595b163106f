/*
 * Backs a pop-up window that shows, adds, updates or deletes one CompanyMaster row chosen by the
 * ID query-string value, with an empty ID meaning add. Page_Load reads the user's role XML into
 * the hidden list box to switch on the save and delete buttons. It then loads the record and keeps
 * its old Name, Alias and IsCompetitor values in a DataTable held in ViewState. The save and
 * delete handlers read that table back on postback, fill in new values and pass it to LogEntry,
 * which builds before/after strings for the audit insert. On success they make the opener window
 * refresh and close this one.
 */
using System;
using System.Data;
using System.Drawing;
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
public partial class CompanyDetails : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    private bool isLevel = false;
    private string CompanyID = string.Empty, strName, strAlias, strIsCompetitor, strOldValue, strNewValue;
    private DateTime datetime;
    private string query = string.Empty;
    private OdbcConnection con;
    private OdbcCommand cm = new OdbcCommand();
    private bool IsActive;
    private string strConn = string.Empty, strSqlConn = string.Empty, strLoginId = string.Empty;
    private string strMasterId;
    /// <summary>
    /// Old/new value pairs per column for the audit trail. It starts empty on each request, so
    /// postback handlers must restore it from ViewState before use.
    /// </summary>
    private DataTable dtMasterInfo = new DataTable();

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Columns are added on every request because the field is recreated each time; the
            // ViewState copy restored later replaces this instance.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
            // LoginId also names the role XML file below; a null value concatenates as empty text.
            strLoginId = (string)Session["LoginId"];
            con = new OdbcConnection(strConn);
            errLabel.Text = "";
            // Initial view only: on postbacks the controls keep their posted values and ViewState
            // already holds the old-value table.
            if (!Page.IsPostBack)
            {
                txtName.Focus();
                ViewState["isLevel"] = null;
                // The role file is per user: treeimgs\<LoginId>RoleAccess.XML under the site root.
                // A missing file makes loading throw, which the outer catch logs and shows.
                XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + (string)Session["LoginId"] + "RoleAccess.XML"));
                // Dropping whitespace keeps indentation text nodes out of the list, since
                // AddWithChildren adds every node whose Value is not null.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                reader.Close();

                // Get the names of the nodes recursively.
                XmlNode xnod = doc.DocumentElement;
                // Fills lbNodes with every text value in the document, depth first, so the switch
                // below can match permission names.
                AddWithChildren(xnod, 1);
                // Only these exact texts switch a button on. Add and Update both enable the same
                // save button, and any other entry is ignored.
                foreach (ListItem item in lbNodes.Items)
                {
                    switch (item.ToString())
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


                {
                    {
                        // A non-empty ID means edit mode. A missing ID gives null, which is also
                        // not equal to "", so it takes this branch too; only an explicit empty ID
                        // switches to add mode.
                        if (Request.QueryString["ID"] != "")
                        {
                            CompanyID = Request.QueryString["ID"];
                            con.Open();
                            cm.Connection = con;
                            Session["ErrorPosition"] = "Before SELECT Query";
                            // The AllowCompanyUpdate setting decides whether the competitor
                            // checkbox can be changed. An empty result leaves it locked, while any
                            // text other than True or False makes bool.Parse throw into the outer
                            // catch.
                            string isAllow = objGen.ReturnScaler(strConn, "select name from settings where id='AllowCompanyUpdate'");
                            bool isallowCompanyUpdate = false;
                            if (isAllow != "")
                            {
                                isallowCompanyUpdate = bool.Parse(isAllow);

                            }
                            // ODBC uses positional ? markers, so the parameter name below is not
                            // matched; only the order in which parameters are added counts.
                            cm.CommandText = "select Name, Alias, IsCompetitor from CompanyMaster where Id = ?";
                            cm.Parameters.AddWithValue("@Id", Request.QueryString["ID"] ?? string.Empty);
                            OdbcDataReader dr = cm.ExecuteReader();
                            // No matching row leaves the text boxes empty and stores no old-value
                            // table in ViewState.
                            if (dr.Read())
                            {
                                try
                                {
                                    if (dr["Name"] != DBNull.Value)
                                    {
                                        txtName.Text = dr["Name"].ToString();
                                    }

                                    if (dr["Alias"] != DBNull.Value)
                                    {
                                        txtAlias.Text = dr["Alias"].ToString();
                                    }

                                    // The cast needs a non-null bit value. A DBNull here throws,
                                    // and the empty catch below ends the fill before the old-value
                                    // rows are stored.
                                    IsActive = (Boolean) dr["IsCompetitor"];
                                    if (IsActive == true)
                                        {
                                            IsCompetitor.Checked = true;
                                        
                                        }
                                    else
                                    {
                                        IsCompetitor.Checked = false;
                                    }
                                    if (isallowCompanyUpdate)
                                    {
                                        IsCompetitor.Enabled = true;
                                    }
                                    else
                                    {
                                        IsCompetitor.Enabled = false;
                                    }
                                        // The row order Name, Alias, IsCompetitor is relied on by
                                        // btnUpdate_Click, which writes new values by index 0, 1
                                        // and 2. IsCompetitor is stored as the boolean itself, so
                                        // its old value logs as True or False.
                                        dtMasterInfo.Rows.Add(new object[] { "CompanyDetails", "Name", dr["Name"].ToString(), ""});
                                        dtMasterInfo.Rows.Add(new object[] { "CompanyDetails", "Alias", dr["Alias"].ToString(), "" });
                                        dtMasterInfo.Rows.Add(new object[] {"CompanyDetails", "IsCompetitor", dr["IsCompetitor"], ""});
                                    // ViewState carries the old values across the postback to the
                                    // save or delete handler.
                                    ViewState["dtMasterInfo"] = dtMasterInfo;
                                
                            }
                                catch (Exception)
                                {
                                }
                                finally
                                {
                                    // The reader is closed whether or not filling the controls
                                    // failed; the connection itself is closed in the outer
                                    // finally.
                                    dr.Close();
                                }
                        }                        
                        }
                        else
                        {
                            // Add mode: the save button is relabelled and delete is hidden, since
                            // there is no row yet.
                            btnUpdate.Text = "Add";
                            btnDelete.Visible = false;
                        }
                        ViewState["isLevel"] = isLevel;
                    }
                }
            }
            
        }
        catch (Exception ex)
        {
            // Errors are logged and shown, but a message already in the label is kept.
            exp.WriteToLog("CompanyDetails.aspx.cs :Page load", ex.Message);
            if (errLabel.Text == "")
            errLabel.Text = "Error while creating Company Master,Error : " + ex.Message;
        }
        finally
        {
            // con is null if reading configuration failed before it was created.
            if (con != null)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Walks the node tree depth first and adds each non-null node Value to lbNodes. Element nodes
    /// have a null Value, so for &lt;Root&gt;&lt;Item&gt;Company Master -
    /// Add&lt;/Item&gt;&lt;/Root&gt; only the text "Company Master - Add" is added. Attributes are
    /// not child nodes and are never visited.
    /// </summary>
    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string taboo = xnod.Value;
        if (taboo != null)
        {
            lbNodes.Items.Add(taboo);
        }
        // Only elements are descended into; text nodes have no children to walk.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1); // recursively generate remaining entries
                }
            }
        }

    }

    /// <summary>
    /// Saves the form. An empty ID inserts a new row; otherwise the row is updated and
    /// prPostTransactionsCompany runs, all on one ODBC transaction committed at the end. Audit rows
    /// go through WriteToSelsalixAuditLog with a connection string, not this transaction. If the
    /// label is still empty at the end, the opener is refreshed and this window closed; a
    /// validation message or error keeps the window open.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        OdbcTransaction oTrn = null;
        // A local connection that hides the field and is used only for this save.
        OdbcConnection con = null;
        try
        {
            con = new OdbcConnection();

            con.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            con.Open();
            // The transaction begins before validation. When validation fails nothing is executed
            // and Commit is never reached.
            oTrn = con.BeginTransaction();

            errLabel.Text = "";
            // Both length checks write the same label, so when both fail only the second message
            // remains. Only an empty label lets the save go ahead.
            if (txtName.Text.Length > 50)
            {
                errLabel.ForeColor = Color.Red;
                errLabel.Text = "Route Name not more than 50 characters.";
            }
            if (txtAlias.Text.Length > 20)
            {
                errLabel.ForeColor = Color.Red;
                errLabel.Text = "Route Name not more than 20 characters.";

            }
            if (errLabel.Text == "")
            {
                query = "";

                // Same rule as Page_Load: anything but an empty ID, including a missing one, is
                // treated as an update.
                if (Request.QueryString["ID"] != "")
                {
                    WriteToSelsalixAuditLog("Logging in for Company Master Update");
                    // Restores the old-value table saved by Page_Load. If none was saved, the
                    // indexed writes below throw and the catch rolls back.
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    CompanyID = Request.QueryString["ID"];
                    if (IsCompetitor.Checked == true)
                    {
                        IsActive = true;
                    }
                    else
                    {
                        IsActive = false;
                    }
                    // The command runs further down, after both branches, so the insert branch can
                    // leave query empty and skip it.
                    query = "update CompanyMaster set Name = ?, Alias= ?, IsCompetitor = ? WHERE ID = ?";

                    // Indexes 0 to 2 match the Name, Alias, IsCompetitor order used when the table
                    // was filled. IsActive is stored as a bool, so it compares with the old value
                    // as True or False text.
                    dtMasterInfo.Rows[0]["NewValue"] = txtName.Text;
                    dtMasterInfo.Rows[1]["NewValue"] = txtAlias.Text;
                    dtMasterInfo.Rows[2]["NewValue"] = IsActive;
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
                    // Values are given by position with no column list, so they must match the
                    // table's column order. The trailing select returns the new identity that
                    // ExecuteScalar reads into CompanyID.
                    string strSql = "Insert into CompanyMaster values(?,?,?);select scope_identity()";
                    OdbcCommand cde = new OdbcCommand(strSql, con);
                    cde.Parameters.AddWithValue("@Name", txtName.Text);
                    cde.Parameters.AddWithValue("@Alias", txtAlias.Text);
                    // The flag is sent as the text True or False.
                    cde.Parameters.AddWithValue("@IsCompetitor", IsActive.ToString());
                    cde.Transaction = oTrn;
                    CompanyID = cde.ExecuteScalar().ToString();
                    cde.Dispose();

                    // For an add every old value is empty, so LogEntry records each non-empty new
                    // value as an insert.
                    dtMasterInfo.Rows.Add(new object[] { "CompanyDetails", "Name", "", txtName.Text});
                    dtMasterInfo.Rows.Add(new object[] { "CompanyDetails", "Alias", "", txtAlias.Text});
                    dtMasterInfo.Rows.Add(new object[] { "CompanyDetails", "IsCompetitor", "", IsActive});

                    // LogEntry sees the empty ID and builds an Insert entry keyed by the new
                    // identity.
                    LogEntry(dtMasterInfo, CompanyID, "");
                    WriteToSelsalixAuditLog("Logging out for Company Master Add");
                }

                // query is set only in the update branch.
                if (query != "")
                {
                    OdbcCommand cIM = new OdbcCommand(query, con);
                    cIM.Parameters.AddWithValue("@Name", txtName.Text);
                    cIM.Parameters.AddWithValue("@Alias", txtAlias.Text);
                    cIM.Parameters.AddWithValue("@IsCompetitor", IsActive.ToString());
                    // CompanyID still holds the query-string ID here, so the update targets the
                    // row being edited.
                    cIM.Parameters.AddWithValue("@Id", CompanyID ?? string.Empty);
                    cIM.Transaction = oTrn;
                    cIM.ExecuteNonQuery();
                    cIM.Dispose();
                }
                if (Request.QueryString["ID"] != "")
                {

                    // Runs only for an update, inside the same transaction, with a timeout of 0 so
                    // the procedure is not cut off by time.
                    string c2 = "exec prPostTransactionsCompany ?, ?";
                    OdbcCommand cmdUpd = new OdbcCommand(c2, con);
                    cmdUpd.Parameters.AddWithValue("@Id", Request.QueryString["ID"] ?? string.Empty);
                    cmdUpd.Parameters.AddWithValue("@IsCompetitor", IsActive.ToString());
                    cmdUpd.Transaction = oTrn;
                    cmdUpd.CommandTimeout = 0;
                    cmdUpd.ExecuteNonQuery();
                    // Called after the procedure, so the change entry is written only if the
                    // update steps ran without throwing. Unchanged fields are left out, and
                    // nothing is written if none changed.
                    LogEntry(dtMasterInfo, CompanyID, "");
                    WriteToSelsalixAuditLog("Logging out for Company Master Update");
                }


                // Commit makes the insert or update and the procedure's work permanent together;
                // any earlier throw skips it and reaches the rollback.
                oTrn.Commit();

                con.Close();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CompanyDetails.aspx.cs :btnUpdate_Click", ex.Message);
            // Keeps an existing validation message in place, and writes the exception audit row
            // only when no message was shown yet.
            if (errLabel.Text == "")
            {
                errLabel.Text = "Error while creating Company Master,Error : " + ex.Message;

                WriteToSelsalixAuditLog("Logging out for Company Master  with Exception");
            }
            // oTrn is null when opening the connection or beginning the transaction failed.
            if (oTrn != null)
            {
                oTrn.Rollback();
            }
        }
        finally
        {
            if (con != null)
            {
                con.Close();
            }
            // An empty label means the save ran without a message, so the opener's
            // btnSelectedRecord is clicked to reload its list and this pop-up closes.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the pop-up without saving or refreshing the opener.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Deletes the company only when no itemmaster row refers to it, and logs all old values as a
    /// delete entry; no transaction is used. A blocking item or an error leaves a message and keeps
    /// the window open.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcConnection con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        int rowsCount = 0;
        try
        {
            WriteToSelsalixAuditLog("Logging in for Company Master Delete");
            con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

            con.Open();
            dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
            CompanyID = Request.QueryString["ID"];
            string strCompanyCode = "select count(*) from itemmaster where companyid=?";
            cmd = new OdbcCommand(strCompanyCode, con);
            cmd.Parameters.AddWithValue("@CompanyId", CompanyID ?? string.Empty);
            // Number of items using this company; any non-zero count, for example 3, blocks the
            // delete and shows the message below.
            rowsCount = System.Convert.ToInt32(cmd.ExecuteScalar());
            if (rowsCount == 0)
            {
                query = "Delete CompanyMaster where id =?";
                cmd = new OdbcCommand(query, con);
                cmd.Parameters.AddWithValue("@Id", CompanyID ?? string.Empty);
                cmd.ExecuteNonQuery();
                // The Delete operation type makes LogEntry record every old value, changed or not.
                LogEntry(dtMasterInfo, CompanyID, "Delete");
            }
            else 
            {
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
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    /// <summary>
    /// Turns the old/new value table into two bracketed strings and writes one audit row. With a
    /// non-empty Id query value it logs either an Update of only the columns whose trimmed old and
    /// new texts differ, or, for any other non-blank operation type, a Delete of all old values.
    /// With an empty Id it logs an Insert of each non-empty new value. Results go into the
    /// strOldValue and strNewValue fields, which are reset first.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        strOldValue = "";
        strNewValue = "";

        // QueryString lookups ignore case, so this Id is the same value the handlers read as ID.
        if (Request.QueryString["Id"] != "")
        {
            if (strOperationType.Trim() == "")
            {
                strOperationType = "Update";
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {

                    // Worked example: old Name Alpha and new Alpha Ltd, Alias unchanged,
                    // IsCompetitor False to True gives old text Name:Alpha;IsCompetitor:False; and
                    // new text Name:Alpha Ltd;IsCompetitor:True;.
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                        strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                    }
                }
                if (!string.IsNullOrEmpty(strOldValue))
                {
                    // The prefix marks the page and the update kind. The trailing ; is swapped for
                    // ] further down, giving CompanyDetails_U_[Name:Alpha;IsCompetitor:False].
                    strOldValue = "CompanyDetails_" + "U_" + "[" + strOldValue;
                }
                if (!string.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = "CompanyDetails_" + "U_" + "[" + strNewValue;
                }
            }
            else
            {
                // A delete has no new values; every column's old value is listed, including empty
                // ones.
                strNewValue = "";
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                }
                if (!string.IsNullOrEmpty(strOldValue))
                {
                    strOldValue = "CompanyDetails_" + "D_" + "[" + strOldValue;
                }
            }
        }
        else
        {
            strOperationType = "Insert";
            for (int i = 0; i < MasterData.Rows.Count; i++)
            {
                // An empty new value equals the empty old value and is skipped, so an add with no
                // alias logs only Name and IsCompetitor.
                if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                {
                    strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";

                }
            }
            if (!string.IsNullOrEmpty(strNewValue))
            {
                strNewValue = "CompanyDetails_" + "I_" + "[" + strNewValue;
            }
        }
        // Every built string ends in ;, so dropping the last character and adding ] closes the
        // bracket.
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
        // If nothing changed, for example an update that resubmits the same values, no audit row
        // is written.
        if (string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
        {
            return;
        }
        this.WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
    }

    /// <summary>
    /// Doubles single quotes so a value like O'Brien stays inside its quoted SQL literal as
    /// O''Brien. Null stays null and concatenates as empty text.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Writes a note-only audit row, with empty operation type and before/after values, for the
    /// record named by the query-string ID. The target table is SelsalixAuditLog_ plus the year and
    /// two-digit month from the database clock; it is created through prCreateMonthWiseTables when
    /// INFORMATION_SCHEMA has no such table. Failures are logged to file and not rethrown, so a
    /// failed audit does not stop the calling handler.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = string.Empty;
        try
        {
            // Single-digit months are left-padded with 0, so with a four-digit year the suffix is
            // six characters.
            string currentYear = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            //get the count
            string intRecordCount = string.Empty;
            // ReturnScaler returns text, so the check below compares with the string "0".
            intRecordCount = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + currentYear + "'");

            //if the table does not exists, create one.
            if (intRecordCount == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            //insert the data
            strSql = "insert into SelsalixAuditLog_" + currentYear + "(UserId," +
                                                                    "MasterId," +
                                                                      "ChangeDateTime," +
                                                                      "ControlName," +
                                                                      "ChangeDescription," +
                                                                      "OperationType," +
                                                                      "BeforeValue," +
                                                                      "AfterValue," +
                                                                      "IpAddress," +
                                                                      "SessionId" +
                                                                      ") values(" +
                                        "'" + EscapeSql((string)(Session["UserId"])) + "'," +
                                        "'" + EscapeSql(Request.QueryString["ID"]) + "'," +
                                        "getdate()," +
                                        "'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "'," +
                                        "'" + EscapeSql(ChangeDescription) + "'," +
                                        "'" + "" + "'," +
                                        "'" + "" + "'," +
                                        "'" + "" + "'," +
                                        "'" + EscapeSql((string)(Session["IPAddress"])) + "'," +
                                        "'" + Session.SessionID + "')";

            objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        }
        catch (Exception ex)
        {
            exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Uses the same monthly-table logic as the single-argument overload, but fills MasterId,
    /// OperationType and the before/after texts from the arguments. In this class LogEntry is its
    /// only caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strSql = string.Empty;
        try
        {
            string currentYear = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            //get the count
            string intRecordCount = string.Empty;
            intRecordCount = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + currentYear + "'");

            //if the table does not exists, create one.
            if (intRecordCount == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            //insert the data
            strSql = "insert into SelsalixAuditLog_" + currentYear + "(UserId," +
                                                                      "MasterId," +
                                                                      "ChangeDateTime," +
                                                                      "ControlName," +
                                                                      "ChangeDescription," +
                                                                      "OperationType," +
                                                                      "BeforeValue," +
                                                                      "AfterValue," +
                                                                      "IpAddress," +
                                                                      "SessionId" +
                                                                      ") values(" +
                                        "'" + EscapeSql((string)(Session["UserId"])) + "'," +
                                        "'" + EscapeSql(MasterId) + "'," +
                                        "getdate()," +
                                        "'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "'," +
                                        "'" + EscapeSql(ChangeDescription) + "'," +
                                        "'" + EscapeSql(OperationType) + "'," +
                                        "'" + EscapeSql(OldValue) + "'," +
                                        "'" + EscapeSql(NewValue) + "'," +
                                        "'" + EscapeSql((string)(Session["IPAddress"])) + "'," +
                                        "'" + Session.SessionID + "')";

            objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }
}
