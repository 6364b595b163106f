/*
 * Builds change-history strings for a distributor record and writes them into an audit table named
 * by the current month; it also opens an alert-details popup and reads one settings flag. LogEntry
 * and SelsalixAuditLogEntry both walk rows that carry OldValue, NewValue, ColumnName and GroupId,
 * and SelsalixAuditLogEntry also reads TableName. Both keep only rows whose trimmed old and new
 * values differ and pass the joined strings to WriteToSelsalixAuditLog. The Id query-string value
 * and the operation type passed in decide between insert, update and the other tagged case. The
 * shared strQuery field is cleared by each method that uses it, and the methods here catch their
 * own exceptions and log them through exp.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Web;

namespace pridaTia
{
    public partial class DistributorDetails : System.Web.UI.Page
    {
        private GenClass dmGen = new GenClass();
        private OdbcCommand cm = new OdbcCommand();
        /// <summary>
        /// exp is where every method in this file sends error and trace text.
        /// </summary>
        private Export exp = new Export();
        private string uid = string.Empty;
        private string msg = "";
        private string MailMessage = "";
        private AreaTree areaObj = new AreaTree();
        private string valuesBeforeOperation = "";
        private string valuesAfterOperation = "";
        private DataTable dtMasterInfo = new DataTable();
        private string USERid = "";
        private CLImport.TestMailImport tmi = new CLImport.TestMailImport();
        private string constr = "";
        /// <summary>
        /// Read from appSettings once, when the page object is constructed; the methods below read
        /// the same key again directly.
        /// </summary>
        private string strConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
        private string strApplyPasswordPolicy = string.Empty;
        /// <summary>
        /// Shared by WriteToSelsalixAuditLog and btnAlertDetails_Click, and each of them clears it
        /// before building its own SQL.
        /// </summary>
        private string strQuery = string.Empty;
        /// <summary>
        /// Convert.ToBoolean turns a missing key (null) into false; any text other than true or
        /// false throws while the page object is being constructed.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        private string specialCharacters = string.Empty;

        /// <summary>
        /// Produces one flat before/after pair for the DistributorDetails record, with no grouping
        /// by table. Each differing row adds 'key:value;', where key is GroupId when it is not
        /// blank and ColumnName otherwise. Example: a row Name with old A and new B gives
        /// DistributorDetails_U_[Name:A] and DistributorDetails_U_[Name:B]. A row whose old and new
        /// values trim to the same text adds nothing.
        /// </summary>
        private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
        {
            string ValuesBeforeOperation = string.Empty;
            string ValuesAfterOperation = string.Empty;
            try
            {
                ValuesBeforeOperation = "";
                ValuesAfterOperation = "";

                // A non-empty Id means an existing record. A missing Id reads as null, which also
                // differs from "", so only an Id that is present but empty takes the Insert path.
                if (Request.QueryString["Id"] != "")
                {
                    // A blank operation type is treated as an update and both old and new values
                    // are recorded; any other value keeps its text and records only old values.
                    if (strOperationType.Trim() == "")
                    {
                        strOperationType = "Update";
                        for (int intLoop = 0; intLoop < MasterData.Rows.Count; intLoop++)
                        {
                            if (MasterData.Rows[intLoop]["OldValue"].ToString().Trim() != MasterData.Rows[intLoop]["NewValue"].ToString().Trim())
                            {
                                if (MasterData.Rows[intLoop]["GroupId"].ToString().Trim() != "")
                                {
                                    // When GroupId is set, it replaces ColumnName as the key
                                    // written before the colon.
                                    ValuesBeforeOperation = ValuesBeforeOperation + MasterData.Rows[intLoop]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[intLoop]["OldValue"].ToString().Trim() + ";";
                                    ValuesAfterOperation = ValuesAfterOperation + MasterData.Rows[intLoop]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[intLoop]["NewValue"].ToString().Trim() + ";";
                                }
                                else
                                {
                                    ValuesBeforeOperation = ValuesBeforeOperation + MasterData.Rows[intLoop]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[intLoop]["OldValue"].ToString().Trim() + ";";
                                    ValuesAfterOperation = ValuesAfterOperation + MasterData.Rows[intLoop]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[intLoop]["NewValue"].ToString().Trim() + ";";
                                }
                            }
                        }

                        // The prefix is added only when something changed, so an update with no
                        // differences leaves both strings empty and nothing is written.
                        if (!string.IsNullOrEmpty(ValuesBeforeOperation))
                        {
                            ValuesBeforeOperation = "DistributorDetails_U_[" + ValuesBeforeOperation;
                        }

                        if (!string.IsNullOrEmpty(ValuesAfterOperation))
                        {
                            ValuesAfterOperation = "DistributorDetails_U_[" + ValuesAfterOperation;
                        }
                    }
                    else
                    {
                        // Only the old values are kept here, so the after string stays empty, and
                        // the D tag marks this snapshot.
                        ValuesAfterOperation = "";
                        for (int intLoop = 0; intLoop < MasterData.Rows.Count; intLoop++)
                        {
                            if (MasterData.Rows[intLoop]["OldValue"].ToString().Trim() != MasterData.Rows[intLoop]["NewValue"].ToString().Trim())
                            {
                                if (MasterData.Rows[intLoop]["GroupId"].ToString().Trim() != "")
                                {
                                    ValuesBeforeOperation = ValuesBeforeOperation + MasterData.Rows[intLoop]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[intLoop]["OldValue"].ToString().Trim() + ";";
                                }
                                else
                                {
                                    ValuesBeforeOperation = ValuesBeforeOperation + MasterData.Rows[intLoop]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[intLoop]["OldValue"].ToString().Trim() + ";";
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(ValuesBeforeOperation))
                        {
                            ValuesBeforeOperation = "DistributorDetails_D_[" + ValuesBeforeOperation;
                        }
                    }
                }
                else
                {
                    // An insert records only new values, so the before string stays empty.
                    strOperationType = "Insert";
                    ValuesBeforeOperation = "";
                    for (int intLoop = 0; intLoop < MasterData.Rows.Count; intLoop++)
                    {
                        if (MasterData.Rows[intLoop]["OldValue"].ToString().Trim() != MasterData.Rows[intLoop]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[intLoop]["GroupId"].ToString().Trim() != "")
                            {
                                ValuesAfterOperation = ValuesAfterOperation + MasterData.Rows[intLoop]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[intLoop]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                ValuesAfterOperation = ValuesAfterOperation + MasterData.Rows[intLoop]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[intLoop]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(ValuesAfterOperation))
                    {
                        ValuesAfterOperation = "DistributorDetails_I_[" + ValuesAfterOperation;
                    }
                }

                // At this point every non-empty string ends in ';'. Dropping it and adding ']'
                // closes the bracket opened by the prefix, so 'DistributorDetails_I_[A:1;B:2;'
                // becomes 'DistributorDetails_I_[A:1;B:2]'.
                if (ValuesBeforeOperation.Length > 0)
                {
                    ValuesBeforeOperation = ValuesBeforeOperation.Substring(0, ValuesBeforeOperation.Length - 1);
                    ValuesBeforeOperation = ValuesBeforeOperation + "]";
                }
                if (ValuesAfterOperation.Length > 0)
                {
                    ValuesAfterOperation = ValuesAfterOperation.Substring(0, ValuesAfterOperation.Length - 1);
                    ValuesAfterOperation = ValuesAfterOperation + "]";
                }

                // No audit row is written when no row differed.
                if (!string.IsNullOrEmpty(ValuesBeforeOperation) || !string.IsNullOrEmpty(ValuesAfterOperation))
                {
                    WriteToSelsalixAuditLog("", MasterId, ValuesBeforeOperation, ValuesAfterOperation, strOperationType);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
            }
        }

        /// <summary>
        /// Works like LogEntry but groups changes by the TableName column, producing segments of
        /// the form 'Table_tag_[key:value;...]' joined by '&lt;&gt;'. ValuesBeforeOperation and
        /// strBeforeValue are per-table buffers for old and new values. ValuesAfterOperation and
        /// strAfterValue collect the finished old-value and new-value strings, and the writer
        /// receives them as the before and after values.
        /// </summary>
        private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
        {
            string ValuesBeforeOperation = string.Empty;
            string ValuesAfterOperation = string.Empty;
            try
            {
                // Sorting puts rows of the same table next to each other, so a change of table
                // name marks the end of a group. The sort is set on MasterData's own DefaultView,
                // so it stays applied to the caller's table after this method returns.
                DataView dvSortTableName = MasterData.DefaultView;
                dvSortTableName.Sort = "TableName asc";
                DataTable SortTable = dvSortTableName.ToTable();

                string strAfterValue = "";
                string strBeforeValue = "";

                string tableName = "";
                string tableNameNext = "";

                ValuesBeforeOperation = "";
                ValuesAfterOperation = "";

                if (Request.QueryString["Id"] != "")
                {
                    if (strOperationType.Trim() == "")
                    {
                        strOperationType = "Update";
                        for (int intLoop = 0; intLoop < SortTable.Rows.Count; intLoop++)
                        {
                            tableNameNext = SortTable.Rows[intLoop]["TableName"].ToString().Trim();
                            // Nothing is flushed on the first row, because tableName is still
                            // empty. After that, names are compared trimmed and upper-cased, so
                            // 'Dist' and 'DIST' stay in one group. Example: sorted rows T1 (A: 1
                            // to 2) then T2 (B: 3 to 4). At the T2 row, the old buffer 'A:1;' is
                            // flushed as 'T1_U_[A:1]<>' and the new buffer as 'T1_U_[A:2]<>'.
                            if (!string.IsNullOrEmpty(tableName) && tableName.Trim().ToUpper() != tableNameNext.Trim().ToUpper())
                            {
                                // In this update branch, a table with no differing rows leaves an
                                // empty buffer and is left out of the output entirely.
                                if (ValuesBeforeOperation.Length > 0)
                                {
                                    ValuesBeforeOperation = ValuesBeforeOperation.Substring(0, ValuesBeforeOperation.Length - 1);
                                    ValuesAfterOperation = ValuesAfterOperation + tableName + "_U_[" + ValuesBeforeOperation + "]<>";
                                    ValuesBeforeOperation = "";
                                }
                                if (strBeforeValue.Length > 0)
                                {
                                    strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);
                                    strAfterValue = strAfterValue + tableName + "_U_[" + strBeforeValue + "]<>";
                                    strBeforeValue = "";
                                }
                            }

                            // The old value goes to the old buffer and the new value to the new
                            // buffer, keyed by GroupId when it is not blank and by ColumnName
                            // otherwise.
                            if (SortTable.Rows[intLoop]["OldValue"].ToString().Trim() != SortTable.Rows[intLoop]["NewValue"].ToString().Trim())
                            {
                                if (SortTable.Rows[intLoop]["GroupId"].ToString().Trim() != "")
                                {
                                    ValuesBeforeOperation = ValuesBeforeOperation + SortTable.Rows[intLoop]["GroupId"].ToString().Trim() + ":" + SortTable.Rows[intLoop]["OldValue"].ToString().Trim() + ";";                                    
                                    strBeforeValue = strBeforeValue + SortTable.Rows[intLoop]["GroupId"].ToString().Trim() + ":" + SortTable.Rows[intLoop]["NewValue"].ToString().Trim() + ";";
                                }
                                else
                                {
                                    ValuesBeforeOperation = ValuesBeforeOperation + SortTable.Rows[intLoop]["ColumnName"].ToString().Trim() + ":" + SortTable.Rows[intLoop]["OldValue"].ToString().Trim() + ";";
                                    strBeforeValue = strBeforeValue + SortTable.Rows[intLoop]["ColumnName"].ToString().Trim() + ":" + SortTable.Rows[intLoop]["NewValue"].ToString().Trim() + ";";
                                }
                            }
                            // The name is remembered after the row is buffered, so the next row's
                            // comparison decides whether this group has ended.
                            tableName = tableNameNext;
                        }

                        // After the loop, the last table's group is still open and is closed here.
                        if (ValuesBeforeOperation.Length > 0)
                        {
                            ValuesBeforeOperation = ValuesBeforeOperation.Substring(0, ValuesBeforeOperation.Length - 1);
                            ValuesAfterOperation = ValuesAfterOperation + tableName + "_I_[" + ValuesBeforeOperation + "]";                            
                        }
                        else
                        {
                            ValuesAfterOperation = ValuesAfterOperation.Substring(0, (ValuesAfterOperation.Length - 2));                            
                        }


                        if (strBeforeValue.Length > 0)
                        {
                            strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);
                            strAfterValue = strAfterValue + tableName + "_I_[" + strBeforeValue + "]";                            
                        }
                        else
                        {                            
                            strAfterValue = strAfterValue.Substring(0, (strAfterValue.Length - 2));
                        }


                    }
                    else
                    {
                        // With a non-blank operation type, only old values are gathered, table by
                        // table.
                        strBeforeValue = "";
                        for (int intLoop = 0; intLoop < SortTable.Rows.Count; intLoop++)
                        {

                            tableNameNext = SortTable.Rows[intLoop]["TableName"].ToString().Trim();
                            // Unlike the update branch, every table boundary emits a segment even
                            // when its buffer is empty, e.g. 'T1_I_[]<>' for a table with no
                            // differing rows.
                            if (!string.IsNullOrEmpty(tableName) && tableName.Trim().ToUpper() != tableNameNext.Trim().ToUpper())
                            {
                                if (ValuesBeforeOperation.Length > 0)
                                {
                                    ValuesBeforeOperation = ValuesBeforeOperation.Substring(0, ValuesBeforeOperation.Length - 1);
                                }
                                ValuesAfterOperation = ValuesAfterOperation + tableName + "_I_[" + ValuesBeforeOperation + "]<>";
                                ValuesBeforeOperation = "";
                            }

                            if (SortTable.Rows[intLoop]["OldValue"].ToString().Trim() != SortTable.Rows[intLoop]["NewValue"].ToString().Trim())
                            {
                                if (SortTable.Rows[intLoop]["GroupId"].ToString().Trim() != "")
                                {
                                    ValuesBeforeOperation = ValuesBeforeOperation + SortTable.Rows[intLoop]["GroupId"].ToString().Trim() + ":" + SortTable.Rows[intLoop]["OldValue"].ToString().Trim() + ";";                                    
                                }
                                else
                                {
                                    ValuesBeforeOperation = ValuesBeforeOperation + SortTable.Rows[intLoop]["ColumnName"].ToString().Trim() + ":" + SortTable.Rows[intLoop]["OldValue"].ToString().Trim() + ";";                                    
                                }
                            }

                            tableName = tableNameNext;
                        }

                        if (ValuesBeforeOperation.Length > 0)
                        {
                            ValuesBeforeOperation = ValuesBeforeOperation.Substring(0, ValuesBeforeOperation.Length - 1);
                        }
                        // The last table's segment is appended whether or not it holds values;
                        // with no rows at all, tableName is empty and the result is '_I_[]'.
                        ValuesAfterOperation = ValuesAfterOperation + tableName + "_I_[" + ValuesBeforeOperation + "]";
                    }
                }
                else
                {
                    // An insert gathers only new values per table into strBeforeValue, and
                    // finished segments go to strAfterValue.
                    strOperationType = "Insert";
                    ValuesBeforeOperation = "";
                    for (int intLoop = 0; intLoop < SortTable.Rows.Count; intLoop++)
                    {
                        tableNameNext = SortTable.Rows[intLoop]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(tableName) && tableName.Trim().ToUpper() != tableNameNext.Trim().ToUpper())
                        {
                            if (strBeforeValue.Length > 0)
                            {
                                strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);
                            }
                            strAfterValue = strAfterValue + tableName + "_I_[" + strBeforeValue + "]<>";
                            strBeforeValue = "";
                        }


                        if (SortTable.Rows[intLoop]["OldValue"].ToString().Trim() != SortTable.Rows[intLoop]["NewValue"].ToString().Trim())
                        {
                            if (SortTable.Rows[intLoop]["GroupId"].ToString().Trim() != "")
                            {
                                strBeforeValue = strBeforeValue + SortTable.Rows[intLoop]["GroupId"].ToString().Trim() + ":" + SortTable.Rows[intLoop]["NewValue"].ToString().Trim() + ";";                                
                            }
                            else
                            {
                                strBeforeValue = strBeforeValue + SortTable.Rows[intLoop]["ColumnName"].ToString().Trim() + ":" + SortTable.Rows[intLoop]["NewValue"].ToString().Trim() + ";";                                
                            }
                        }
                        tableName = tableNameNext;
                    }

                    if (strBeforeValue.Length > 0)
                    {
                        strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);
                    }

                    // A final segment is always appended, so strAfterValue is never empty here and
                    // the write below happens for every insert.
                    strAfterValue = strAfterValue + tableName + "_I_[" + strBeforeValue + "]";
                }



                if ((!string.IsNullOrEmpty(ValuesAfterOperation)) || (!string.IsNullOrEmpty(strAfterValue)))
                {
                    // The old values travel in ValuesAfterOperation and the new values in
                    // strAfterValue, matching the writer's OldValue and NewValue parameters.
                    WriteToSelsalixAuditLog("", MasterId, ValuesAfterOperation, strAfterValue, strOperationType);                    
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
            }
        }

        /// <summary>
        /// The audit table is split by month, named SelsalixAuditLog_YYYYMM from the database
        /// server's clock, e.g. SelsalixAuditLog_202403. The current month's table is created on
        /// first use. Errors are only logged, so a failed audit never stops the caller.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            strQuery = string.Empty;
            try
            {                
                // The server builds the year followed by a two-digit month. A one-digit month is
                // padded by taking the first two characters of '0' plus the month, so 3 becomes
                // '03', while 11 is used as it is.
                string strDate = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                // This counts INFORMATION_SCHEMA entries with exactly that table name.
                // ReturnScaler's result is compared as text, so only the string "0" triggers
                // creation.
                string rs = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strDate + "'");
                if (rs == "0")
                {
                    // This runs before the insert so that the target table exists when the insert
                    // addresses it.
                    strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    dmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                }

                // The table name is concatenated from the date digits the server returned, while
                // every column value goes through a '?' placeholder.
                strQuery = "insert into SelsalixAuditLog_" + strDate + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
                OdbcConnection connection = new OdbcConnection();
                OdbcCommand command = new OdbcCommand();
                command.CommandTimeout = 0;               
                connection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                connection.Open();
                command = new OdbcCommand(strQuery, connection);
                // ODBC binds '?' markers by position, not by name, so these parameters must be
                // added in the same order as the column list above.
                command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                command.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = MasterId;
                // The row time comes from the web server's clock, while the table suffix above
                // comes from the database server.
                command.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.VarChar)).Value = DateTime.Now;
                // Path.GetFileName keeps only the page file name, so
                // '/app/DistributorDetails.aspx' gives 'DistributorDetails.aspx'.
                command.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
                command.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
                command.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = OperationType;
                command.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = OldValue;
                command.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = NewValue;
                // If the session has no IPAddress entry, the cast gives null.
                command.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                command.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                command.ExecuteNonQuery();
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
            }
        }

        /// <summary>
        /// Finds the UserId linked to the distributor and opens UserAlertDetails.aspx for it in a
        /// new browser window through inline script.
        /// </summary>
        protected void btnAlertDetails_Click(object sender, EventArgs e)
        {
            // When isAccessDenied is set, the method returns before any query runs and no window
            // opens.
            if (isAccessDenied)
            {
                return;
            }
            strQuery = string.Empty;
            string UserId = string.Empty;
            try
            {
                // With an Id, the distributor's own UserId is looked up.
                if (Request.QueryString["Id"] != "")
                {
                    string strId = Request.QueryString["Id"].ToString();
                    strQuery = "select UserId from DISTRIBUTORMASTER where id= ?";
                    OdbcConnection connection = new OdbcConnection();
                    OdbcCommand command = new OdbcCommand();
                    command.CommandTimeout = 0;
                    connection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                    connection.Open();
                    command = new OdbcCommand(strQuery, connection);
                    command.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strId;
                    // ExecuteScalar returns null when no row matches. That case and a NULL UserId
                    // both leave UserId empty, and the popup still opens with an empty Id.
                    Object obj = command.ExecuteScalar();
                    if (obj != null && obj != DBNull.Value)
                    {
                        UserId = obj.ToString();
                    }
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
                else
                {
                    // Without an Id, the highest UserId in DISTRIBUTORMASTER is used.
                    strQuery = "select max(UserId) from DISTRIBUTORMASTER";
                    UserId = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                }

                // UrlEncode protects the query-string value. JavaScriptStringEncode on the next
                // line then escapes the whole URL, so quotes or backslashes cannot end the
                // script's string literal.
                string url = "UserAlertDetails.aspx?Id=" + HttpUtility.UrlEncode(UserId) + "&Page=Distributor";
                string strJS = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=600,height=150,left=200,top=100\");mywin.location.href=\"" + HttpUtility.JavaScriptStringEncode(url) + "\";mywin.focus();</script>";
                // The script is written straight into the response output ahead of the rendered
                // page.
                Response.Write(strJS);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDetails ASPX.CS, btnAlertDetails_Click()", ex.ToString());
            }
        }

        /// <summary>
        /// Reads the DistributorLoginAndPasswordIsRequired row from Settings and returns its Name
        /// column as a bool. A missing row, any failure, or text that Boolean.Parse rejects
        /// (including the empty text from a NULL) gives false.
        /// </summary>
        public bool GetDistributorLoginAndPasswordIsRequired()
        {
            // This trace entry and the one at the end bracket the call in the log, even when it
            // succeeds.
            exp.WriteToLog("DistributorDetails.aspx.cs : Function GetDistributorLoginAndPasswordIsRequired before execution  ", "");

            bool bRet = false;
            try
            {
                // conUrl and cm are class fields that are replaced on each call, so the finally
                // block can reach and close the connection opened here.
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);

                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                string strSQLQuery = "SELECT Name FROM Settings WHERE Id = 'DistributorLoginAndPasswordIsRequired'";
                cm = new OdbcCommand(strSQLQuery, conUrl);
                cm.CommandTimeout = 0;
                object obj = cm.ExecuteScalar();
                if (obj != null)
                {
                    bRet = Boolean.Parse(obj.ToString());
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDetails.aspx.cs : Function GetDistributorLoginAndPasswordIsRequired ", ex.ToString());
            }
            finally
            {
                // The finally block closes the connection whether the query succeeded or threw.
                if (conUrl != null && conUrl.State == System.Data.ConnectionState.Open)
                {
                    conUrl.Close();
                }
            }
            exp.WriteToLog("DistributorDetails.aspx.cs : Function GetDistributorLoginAndPasswordIsRequired after execution", "");

            return bRet;
        }
    }
}
