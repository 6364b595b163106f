/*
 * Holds the SQL text builders, the audit-string assembly and the alert-details popup handler
 * shared by the customer detail page. The query builders splice table names, column lists and SET
 * bodies into statement text and leave '?' markers, which callers must bind in order as ODBC
 * positional parameters. LogEntry and GetLogValues both read a change table with TableName,
 * ColumnName, GroupId, OldValue and NewValue columns. Each sorts it by table and folds consecutive
 * rows of one table into a bracketed segment. btnAlertDetails_Click relies on the isAccessDenied
 * flag that Page_Load sets before any event handler runs.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data.Odbc;
using System.Linq;
using System.Web.SessionState;

namespace pridaTia
{
    public partial class CustomerDetails : System.Web.UI.Page, IRequiresSessionState
    {
        GenClass cmGen = new GenClass();
        private AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Every catch block in the code here passes a location label and the exception text to
        /// exp.WriteToLog; nothing is rethrown.
        /// </summary>
        Export exp = new Export();

        private string valuesBeforeOperation = "";
        private string valuesAfterOperation = "";

        /// <summary>
        /// Created from the ConnectionString setting with the page object but not opened here;
        /// btnAlertDetails_Click swaps in a new instance before opening, and its finally block
        /// closes whichever instance the field then holds.
        /// </summary>
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

        /// <summary>
        /// Stays empty unless Page_Load finds a non-empty MDMID query-string value.
        /// </summary>
        string MDMID = string.Empty;
        /// <summary>
        /// Starts with no columns; Page_Load adds the six columns on each request and then adds one
        /// row per tracked field, with the value read from the database as OldValue.
        /// </summary>
        DataTable dtMasterInfo = new DataTable();
        /// <summary>
        /// Raw settings text; Page_Load turns it into isMDMAPPLICABLE, which is true only for TRUE
        /// in any letter case.
        /// </summary>
        string strMDMAPPLICABLE = string.Empty;
        /// <summary>
        /// Convert.ToBoolean gives false when the setting is absent and throws FormatException for
        /// text other than true/false, which fails page construction; Page_Load uses it to pick the
        /// login page when its security check throws.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Example: getQueryCount("CUSTOMERDIVISIONSALESMAN") gives "select count(*) from
        /// CUSTOMERDIVISIONSALESMAN where userid = ?"; the one marker is bound to the user id.
        /// </summary>
        public static string getQueryCount(string value)
        {
            string count = "select count(*) from " + value + " where userid = ?";
            return count;
        }

        public static string getQuery(string value)
        {
            string count = "select count(*) from " + value + " where outletid = ?";
            return count;
        }
        /// <summary>
        /// Two markers: bind the customer id first, then the group id.
        /// </summary>
        public static string getCountStarQry(string value)
        {
            string count = "select count(*) from " + value + " where customerid = ? and groupid = ?";
            return count;
        }

        /// <summary>
        /// Produces an INSERT, with the same text as getInsertQuery; strColumnValue is placed
        /// verbatim, so it must hold literals or '?' markers matching strColumnList position by
        /// position.
        /// </summary>
        public static string getUpdQuery(string TableName, string strColumnList, string strColumnValue)
        {
            string Qry = "Insert into " + TableName + " (" + strColumnList + ") Values(" + strColumnValue + ") ";
            return Qry;
        }

        /// <summary>
        /// Same text as getInsertQryPcust, with the PCustomer table fixed.
        /// </summary>
        public static string InsertQueryPcust(string strPostedColumnList, string strPostedColumnValue)
        {
            string Qry = "Insert into PCustomer (" + strPostedColumnList + ") Values(" + strPostedColumnValue + ") ";
            return Qry;
        }

        /// <summary>
        /// strPostedUpdateQuery is the SET body, e.g. "Name = ?, Pin = ?"; the customer id marker
        /// comes last, so it is bound after any markers inside that body.
        /// </summary>
        public static string getUpdateQryPcust(string strPostedUpdateQuery)
        {
            string Qry = "Update PCustomer set " + strPostedUpdateQuery + " where CustomerId= ?";
            return Qry;
        }

        public static string getInsertQryPcust(string strPostedColumnList, string strPostedColumnValue)
        {
            string Qry = "Insert into PCustomer (" + strPostedColumnList + ") Values(" + strPostedColumnValue + ") ";
            return Qry;
        }

        /// <summary>
        /// The column list and the value list must have the same count and order, or the database
        /// rejects the statement.
        /// </summary>
        public static string getInsertQuery(string TableName, string strColumnList, string strColumnValue)
        {
            string Qry = "Insert into " + TableName + " (" + strColumnList + ") Values(" + strColumnValue + ") ";
            return Qry;
        }
        /// <summary>
        /// Bind order: markers in the SET body first, then the Id.
        /// </summary>
        public static string getUpdQryId(string TableName, string strUpdateQuery)
        {
            string Qry = "Update " + TableName + " set " + strUpdateQuery + " where Id= ?";
            return Qry;
        }
        /// <summary>
        /// Bind order: SET-body markers, then the customer id, then the group id.
        /// </summary>
        public static string getUpdQuerygroupid(string TableName, string strUpdateQuery)
        {
            string Qry = "Update " + TableName + " set " + strUpdateQuery + " where CustomerId= ? and groupid = ?";
            return Qry;
        }
        /// <summary>
        /// Bind order: SET-body markers, then the outlet id.
        /// </summary>
        public static string getUpdqryOutlet(string TableName, string strUpdateQuery)
        {
            string Qry = "Update " + TableName + " set " + strUpdateQuery + " where outletid= ?";
            return Qry;
        }
        /// <summary>
        /// Bind order: SET-body markers, then the user id.
        /// </summary>
        public static string getqueryUser(string TableName, string strUpdateQuery)
        {
            string Qry = "Update " + TableName + " set " + strUpdateQuery + " where UserId= ?";
            return Qry;
        }

        /// <summary>
        /// Turns the change table into before and after strings and hands them, with MasterId, to
        /// WriteToSelsalixAuditLog. The query string and strOperationType pick the mode. A
        /// non-empty Id with a blank type is an update that records both sides. A non-empty Id with
        /// any other type records only old values under that type. An empty Id is an insert that
        /// records only new values. Only rows whose trimmed OldValue and NewValue differ add an
        /// entry, written key:value, where the key is GroupId if set and ColumnName otherwise.
        /// </summary>
        private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
        {
            string strOldValues = string.Empty;
            string strNewValues = string.Empty;

            try
            {
                DataView objView = MasterData.DefaultView;
                // Sorting brings rows of one table together, because the loops detect a table
                // boundary only by comparing each row's TableName with the previous row's. Setting
                // Sort here also changes the DefaultView of the caller's table.
                objView.Sort = "TableName asc";
                DataTable dt = objView.ToTable();

                string FinalValuesAfterVersionUpgrade = "";
                string strOldTableName = "";
                string strNewTableName = "";
                string FinalValuesBeforeVersionUpgrade = "";

                strOldValues = "";
                strNewValues = "";

                // A missing Id yields null, which is not equal to "", so only an Id that is
                // present but empty selects the insert path.
                if (Request.QueryString["Id"] != "")
                {
                    if (strOperationType.Trim() == "")
                    {
                        strOperationType = "Update";

                        // Example: rows (USERMASTER, Name, '', A→B), (USERMASTER, Pin, '', 1→1)
                        // and (CUSTOMERDETAILS, SubGroupId, BRANCH, 3→4) sort with CUSTOMERDETAILS
                        // first. The boundary at USERMASTER flushes
                        // "CUSTOMERDETAILS_U_[BRANCH:3]<>". Pin is unchanged and skipped. The
                        // final flush adds "USERMASTER_I_[Name:A]". The after string becomes
                        // "CUSTOMERDETAILS_U_[BRANCH:4]<>USERMASTER_I_[Name:B]".
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            strNewTableName = dt.Rows[i]["TableName"].ToString().Trim();
                            // At a table boundary the finished table is flushed with the _U_
                            // marker and a <> separator, after dropping the trailing ';'; in this
                            // mode a table with no changed rows is left out entirely.
                            if (!string.IsNullOrEmpty(strOldTableName) && strOldTableName.Trim().ToUpper() != strNewTableName.Trim().ToUpper())
                            {
                                if (strOldValues.Length > 0)
                                {
                                    strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                                    FinalValuesBeforeVersionUpgrade = FinalValuesBeforeVersionUpgrade + strOldTableName + "_U_[" + strOldValues + "]<>";
                                    strOldValues = "";
                                }
                                if (strNewValues.Length > 0)
                                {
                                    strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                                    FinalValuesAfterVersionUpgrade = FinalValuesAfterVersionUpgrade + strOldTableName + "_U_[" + strNewValues + "]<>";
                                    strNewValues = "";
                                }
                            }
                            if (dt.Rows[i]["OldValue"].ToString().Trim() != dt.Rows[i]["NewValue"].ToString().Trim())
                            {
                                if (dt.Rows[i]["GroupId"].ToString().Trim() != "")
                                {
                                    strOldValues = strOldValues + dt.Rows[i]["GroupId"].ToString().Trim() + ":" + dt.Rows[i]["OldValue"].ToString().Trim() + ";";
                                    strNewValues = strNewValues + dt.Rows[i]["GroupId"].ToString().Trim() + ":" + dt.Rows[i]["NewValue"].ToString().Trim() + ";";
                                }
                                else
                                {
                                    strOldValues = strOldValues + dt.Rows[i]["ColumnName"].ToString().Trim() + ":" + dt.Rows[i]["OldValue"].ToString().Trim() + ";";
                                    strNewValues = strNewValues + dt.Rows[i]["ColumnName"].ToString().Trim() + ":" + dt.Rows[i]["NewValue"].ToString().Trim() + ";";
                                }
                            }
                            strOldTableName = strNewTableName;
                        }

                        // The last table is flushed with the _I_ marker and no separator; if it
                        // had no changes, the <> left by the previous flush is cut instead, so the
                        // result never ends in a separator.
                        if (strOldValues.Length > 0)
                        {
                            strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                            FinalValuesBeforeVersionUpgrade = FinalValuesBeforeVersionUpgrade + strOldTableName + "_I_[" + strOldValues + "]";
                        }
                        else if (FinalValuesBeforeVersionUpgrade.Length >= 2)
                        {
                            FinalValuesBeforeVersionUpgrade = FinalValuesBeforeVersionUpgrade.Substring(0, FinalValuesBeforeVersionUpgrade.Length - 2);
                        }

                        if (strNewValues.Length > 0)
                        {
                            strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                            FinalValuesAfterVersionUpgrade = FinalValuesAfterVersionUpgrade + strOldTableName + "_I_[" + strNewValues + "]";
                        }
                        else if (FinalValuesAfterVersionUpgrade.Length >= 2)
                        {
                            FinalValuesAfterVersionUpgrade = FinalValuesAfterVersionUpgrade.Substring(0, FinalValuesAfterVersionUpgrade.Length - 2);
                        }
                    }
                    else
                    {
                        // For an existing record with an explicit operation type, only old values
                        // are gathered, and every table is flushed even with nothing changed,
                        // giving segments such as CUSTOMERMASTER_I_[].
                        strNewValues = "";

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            strNewTableName = dt.Rows[i]["TableName"].ToString().Trim();
                            if (!string.IsNullOrEmpty(strOldTableName) && strOldTableName.Trim().ToUpper() != strNewTableName.Trim().ToUpper())
                            {
                                if (strOldValues.Length > 0)
                                {
                                    strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                                }
                                FinalValuesBeforeVersionUpgrade = FinalValuesBeforeVersionUpgrade + strOldTableName + "_I_[" + strOldValues + "]<>";
                                strOldValues = "";
                            }
                            if (dt.Rows[i]["OldValue"].ToString().Trim() != dt.Rows[i]["NewValue"].ToString().Trim())
                            {
                                if (dt.Rows[i]["GroupId"].ToString().Trim() != "")
                                {
                                    strOldValues = strOldValues + dt.Rows[i]["GroupId"].ToString().Trim() + ":" + dt.Rows[i]["OldValue"].ToString().Trim() + ";";
                                }
                                else
                                {
                                    strOldValues = strOldValues + dt.Rows[i]["ColumnName"].ToString().Trim() + ":" + dt.Rows[i]["OldValue"].ToString().Trim() + ";";
                                }
                            }
                            strOldTableName = strNewTableName;
                        }
                        if (strOldValues.Length > 0)
                        {
                            strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                        }
                        FinalValuesBeforeVersionUpgrade = FinalValuesBeforeVersionUpgrade + strOldTableName + "_I_[" + strOldValues + "]";

                    }

                }
                else
                {
                    // Insert mode gathers only new values, and every table is flushed even when
                    // empty; with no rows at all the after string is "_I_[]", which is still
                    // written.
                    strOperationType = "Insert";

                    strOldValues = "";

                    
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        strNewTableName = dt.Rows[i]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(strOldTableName) && strOldTableName.Trim().ToUpper() != strNewTableName.Trim().ToUpper())
                        {
                            if (strNewValues.Length > 0)
                            {
                                strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                            }
                            FinalValuesAfterVersionUpgrade = FinalValuesAfterVersionUpgrade + strOldTableName + "_I_[" + strNewValues + "]<>";
                            strNewValues = "";
                        }
                        if (dt.Rows[i]["OldValue"].ToString().Trim() != dt.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (dt.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strNewValues = strNewValues + dt.Rows[i]["GroupId"].ToString().Trim() + ":" + dt.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strNewValues = strNewValues + dt.Rows[i]["ColumnName"].ToString().Trim() + ":" + dt.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        strOldTableName = strNewTableName;
                    }
                    if (strNewValues.Length > 0)
                    {
                        strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                    }
                    FinalValuesAfterVersionUpgrade = FinalValuesAfterVersionUpgrade + strOldTableName + "_I_[" + strNewValues + "]";
                }

                // Nothing is written when both strings are empty, which in update mode means no
                // row changed.
                if (!string.IsNullOrEmpty(FinalValuesBeforeVersionUpgrade) || !string.IsNullOrEmpty(FinalValuesAfterVersionUpgrade))
                {
                    WriteToSelsalixAuditLog("", MasterId, FinalValuesBeforeVersionUpgrade, FinalValuesAfterVersionUpgrade, strOperationType);
                }
            }
            catch (Exception exec)
            {
                // Errors, such as a missing column in MasterData, are only logged, so the caller
                // continues as if the audit entry had been written.
                exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", exec.ToString());
            }
        }

        /// <summary>
        /// Comma-separated disallowed characters read by Page_Load; when empty,
        /// RegularExpressionValidator7 is left untouched.
        /// </summary>
        private string specialCharacters = string.Empty;
        /// <summary>
        /// Builds one string of new values per table as Table[key:value;...], with no separator
        /// between tables and the trailing ';' kept. Example: rows (CUSTOMERDETAILS, SubGroupId,
        /// BRANCH, 3→4) and (USERMASTER, Name, '', A→B) give
        /// "CUSTOMERDETAILS[BRANCH:4;]USERMASTER[Name:B;]". Tables with no changes still appear as
        /// Table[], and an empty input returns "[]".
        /// </summary>
        public static string GetLogValues(DataTable dt)
        {
            DataView objView = dt.DefaultView;
            objView.Sort = "TableName asc";
            DataTable dt2 = objView.ToTable();
            string FinalNew = "";
            string strOldTableName = "";
            string strNewTableName = "";
            string strFinalValues = "";
            for (int i = 0; i < dt2.Rows.Count; i++)
            {
                strNewTableName = dt2.Rows[i]["TableName"].ToString().Trim();
                if (!string.IsNullOrEmpty(strOldTableName) && strOldTableName.Trim().ToUpper() != strNewTableName.Trim().ToUpper())
                {
                    FinalNew = FinalNew + strOldTableName + "[" + strFinalValues + "]";
                    strFinalValues = "";
                }
                if (dt2.Rows[i]["OldValue"].ToString().Trim() != dt2.Rows[i]["NewValue"].ToString().Trim())
                {
                    if (dt2.Rows[i]["GroupId"].ToString().Trim() != "")
                    {
                        strFinalValues = strFinalValues + dt2.Rows[i]["GroupId"].ToString().Trim() + ":" + dt2.Rows[i]["NewValue"].ToString().Trim() + ";";
                    }
                    else
                    {
                        strFinalValues = strFinalValues + dt2.Rows[i]["ColumnName"].ToString().Trim() + ":" + dt2.Rows[i]["NewValue"].ToString().Trim() + ";";
                    }
                }
                strOldTableName = strNewTableName;
            }
            FinalNew = FinalNew + strOldTableName + "[" + strFinalValues + "]";
            return FinalNew;
        }
        /// <summary>
        /// Opens the alert-details popup for the customer's user. With an Id in the query string
        /// the user id is looked up through the customer; without one, the highest UserId in
        /// CUSTOMERMASTER is used. The popup opens from a script written straight into the
        /// response, and btnUpdate is disabled for this response.
        /// </summary>
        protected void btnAlertDetails_Click(object sender, EventArgs e)
        {
            // Page_Load sets this when its security check redirects; the redirect with false and
            // CompleteRequest do not stop the page's own event handlers, so the guard is what
            // keeps this one from running.
            if (isAccessDenied)
            {
                return;
            }
            string strSql = string.Empty;
            string UserId = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
                {
                    String Id = Request.QueryString["Id"].ToString();
                    strSql = "select UserId from CUSTOMERMASTER where id= ?";
                    // A new connection replaces the field's; the finally block closes it even when
                    // the query throws.
                    con = new OdbcConnection(ConfigurationManager.AppSettings["Connectionstring"]);
                    con.Open();
                    OdbcCommand slsCmd = new OdbcCommand(strSql, con);
                    // A CommandTimeout of 0 removes the time limit on the query.
                    slsCmd.CommandTimeout = 0;
                    slsCmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = Id;
                    object objUserId = slsCmd.ExecuteScalar();

                    // No matching customer or a NULL UserId leaves UserId empty, and the popup
                    // then opens with a blank Id.
                    if (objUserId != null && objUserId != DBNull.Value)
                    {
                        UserId = objUserId.ToString();
                    }
                }
                else
                {
                    // On this path con stays unopened; ReturnScaler gets the connection string and
                    // SQL, and its result is used as the user id.
                    strSql = "select max(UserId) from Customermaster";
                    UserId = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strSql);
                }

                // Example: UserId 42 gives UserAlertDetails.aspx?Id=42&Page=Distributor, loaded
                // into the window the script opens.
                String displayUrl = "UserAlertDetails.aspx?Id=" + UserId + "&Page=Distributor";
                string script = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=450,height=250,left=200,top=100\");mywin.location.href=\"" + displayUrl + "\";mywin.focus();</script>";

                // Written during event handling, the script goes out ahead of the rendered page
                // markup, so the browser runs it as the response is parsed.
                Response.Write(script);
                btnUpdate.Enabled = false;
            }
            catch (Exception exec)
            {
                exp.WriteToLog("CustomerDetails ASPX.CS, btnAlertDetails_Click()", exec.ToString());
            }
            finally
            {
                // Also reached on the no-Id path, where con was never opened; Close on an unopened
                // connection has no effect.
                con.Close();
            }
        }
    }
}
