/*
 * Turns a table of per-column old and new values into compact audit text, writes it to a
 * month-specific audit table, and opens a popup with alert details for the distributor's user.
 * SelsalixAuditLogEntry groups changed columns by table and passes the old-value and new-value
 * strings to WriteToSelsalixAuditLog, which creates the current month's table if needed and
 * inserts one row. Both entry points read the Id query string to tell editing an existing record
 * from creating a new one. SQL is built by string concatenation, with EscapeSql doubling quotes in
 * text values. Errors are caught and passed to exp's log instead of being thrown.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net.Mail;

public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// dmGen runs the scalar queries and SQL statements below against the ConnectionString app
    /// setting, handing scalar results back as strings.
    /// </summary>
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    OdbcCommand cm = new OdbcCommand();
    /// <summary>
    /// exp receives the text of any exception caught in the methods below, so failures end up in
    /// its log instead of reaching the user.
    /// </summary>
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    String valuesBeforeOperation = "";
    String valuesAfterOperation = "";
    DataTable dtMasterInfo = new DataTable();

    /// <summary>
    /// Expects MasterData to hold one row per column with TableName, ColumnName, GroupId, OldValue
    /// and NewValue, and builds text such as Table_U_[Col:value;Col:value]&lt;&gt;Table2_I_[...]. A
    /// blank strOperationType on an edit means an update; any other value takes the branch that
    /// logs old values only.
    /// </summary>
    private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strBeforeValue = string.Empty;
        string strAfterValue = string.Empty;
        try
        {
            //Sort By Table Name
            DataView dv = MasterData.DefaultView;
            // Sorting keeps rows of the same table together, because the loops below close a group
            // only when TableName changes; unsorted input would split one table into several
            // groups.
            dv.Sort = "TableName asc";
            DataTable dvData = dv.ToTable();

            string strFullAfterValue = "";
            string strTablename = "";
            string strPreTablename = "";
            string strGroupName = "";
            int i;

            strBeforeValue = "";
            strAfterValue = "";
            // New Added for Update
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    // Worked example: rows A/Name x→y, A/Code 1→1, B/City p→q. Reaching B flushes
                    // A as "A_U_[Name:x]<>" into the old-value text and "A_U_[Name:y]<>" into the
                    // new-value text, with Code skipped as unchanged. After the loop B closes as
                    // "B_I_[City:p]" and "B_I_[City:q]".
                    for (i = 0; i < dvData.Rows.Count; i++)
                    {
                        strTablename = dvData.Rows[i]["TableName"].ToString().Trim();
                        // Table names are compared trimmed and case-insensitively, and nothing is
                        // flushed on the first row because there is no previous table yet.
                        if (!string.IsNullOrEmpty(strPreTablename) && strPreTablename.Trim().ToUpper() != strTablename.Trim().ToUpper())
                        {
                            // The Substring drops the trailing ';' of the last pair; a table with
                            // no changed columns adds nothing, so unchanged tables do not appear
                            // in the update text.
                            if (strBeforeValue.Length > 0)
                            {
                                strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);
                                strFullAfterValue = strFullAfterValue + strPreTablename + "_U_[" + strBeforeValue + "]<>";
                                strBeforeValue = "";
                            }

                            if (strAfterValue.Length > 0)
                            {
                                strAfterValue = strAfterValue.Substring(0, strAfterValue.Length - 1);
                                strGroupName = strGroupName + strPreTablename + "_U_[" + strAfterValue + "]<>";
                                strAfterValue = "";
                            }
                        }

                        // Only columns whose trimmed old and new values differ are recorded; a
                        // non-empty GroupId replaces ColumnName as the key of the pair.
                        if (dvData.Rows[i]["OldValue"].ToString().Trim() != dvData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (dvData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strBeforeValue = strBeforeValue + dvData.Rows[i]["GroupId"].ToString().Trim() + ":" + dvData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strAfterValue = strAfterValue + dvData.Rows[i]["GroupId"].ToString().Trim() + ":" + dvData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strBeforeValue = strBeforeValue + dvData.Rows[i]["ColumnName"].ToString().Trim() + ":" + dvData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strAfterValue = strAfterValue + dvData.Rows[i]["ColumnName"].ToString().Trim() + ":" + dvData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }

                        strPreTablename = strTablename;
                    }
                    //Bug-2189
                    if (strBeforeValue.Length > 0)
                    {
                        strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);
                        strFullAfterValue = strFullAfterValue + strPreTablename + "_I_[" + strBeforeValue + "]";
                    }
                    else if (strFullAfterValue.Length >= 2)
                        strFullAfterValue = strFullAfterValue.Substring(0, strFullAfterValue.Length - 2);

                    if (strAfterValue.Length > 0)
                    {
                        strAfterValue = strAfterValue.Substring(0, strAfterValue.Length - 1);
                        strGroupName = strGroupName + strPreTablename + "_I_[" + strAfterValue + "]";
                    }
                    else if (strGroupName.Length >= 2)
                        strGroupName = strGroupName.Substring(0, strGroupName.Length - 2);
                }
                else
                {
                    //New Added for Delete
                    strAfterValue = "";

                    for (i = 0; i < dvData.Rows.Count; i++)
                    {
                        strTablename = dvData.Rows[i]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(strPreTablename) && strPreTablename.Trim().ToUpper() != strTablename.Trim().ToUpper())
                        {
                            if (strBeforeValue.Length > 0)
                            {
                                strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);
                            }

                            strFullAfterValue = strFullAfterValue + strPreTablename + "_I_[" + strBeforeValue + "]<>";
                            strBeforeValue = "";
                        }

                        if (dvData.Rows[i]["OldValue"].ToString().Trim() != dvData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (dvData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strBeforeValue = strBeforeValue + dvData.Rows[i]["GroupId"].ToString().Trim() + ":" + dvData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strBeforeValue = strBeforeValue + dvData.Rows[i]["ColumnName"].ToString().Trim() + ":" + dvData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }

                        strPreTablename = strTablename;
                    }
                    if (strBeforeValue.Length > 0)
                    {
                        strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);
                    }

                    // The final group is appended unconditionally, so even an empty MasterData
                    // gives "_I_[]" and the entry is still written.
                    strFullAfterValue = strFullAfterValue + strPreTablename + "_I_[" + strBeforeValue + "]";
                }
            }
            else
            {
                // Mirrors the branch above but collects new values only, so the old-value text
                // passed on stays empty.
                strOperationType = "Insert";
                strBeforeValue = "";

                for (i = 0; i < dvData.Rows.Count; i++)
                {
                    strTablename = dvData.Rows[i]["TableName"].ToString().Trim();
                    if (!string.IsNullOrEmpty(strPreTablename) && strPreTablename.Trim().ToUpper() != strTablename.Trim().ToUpper())
                    {
                        if (strAfterValue.Length > 0)
                        {
                            strAfterValue = strAfterValue.Substring(0, strAfterValue.Length - 1);
                        }
                        strGroupName = strGroupName + strPreTablename + "_I_[" + strAfterValue + "]<>";
                        strAfterValue = "";
                    }

                    if (dvData.Rows[i]["OldValue"].ToString().Trim() != dvData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (dvData.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strAfterValue = strAfterValue + dvData.Rows[i]["GroupId"].ToString().Trim() + ":" + dvData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strAfterValue = strAfterValue + dvData.Rows[i]["ColumnName"].ToString().Trim() + ":" + dvData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }

                    strPreTablename = strTablename;
                }
                //Bug-2189
                if (strAfterValue.Length > 0)
                {
                    strAfterValue = strAfterValue.Substring(0, strAfterValue.Length - 1);
                }

                // As in the branch above, the last group is always appended, so strGroupName is
                // never empty here and an insert is always logged.
                strGroupName = strGroupName + strPreTablename + "_I_[" + strAfterValue + "]";
            }

            // strFullAfterValue carries the old values and is stored as BeforeValue; strGroupName
            // carries the new values and is stored as AfterValue.
            if (!string.IsNullOrEmpty(strFullAfterValue) || !string.IsNullOrEmpty(strGroupName))
            {
                WriteToSelsalixAuditLog("", MasterId, strFullAfterValue, strGroupName, strOperationType);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog(@"CustomerDetails ASPX.CS, LogEntry function", Ex.ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Writes one row per call into the current month's audit table, first creating that table
    /// through prCreateMonthWiseTables when INFORMATION_SCHEMA lists none of that name. The month
    /// lookup, the existence check, the creation and the insert are separate round trips on the
    /// same connection string.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strQry = string.Empty;
        try
        {
            // Builds the yyyyMM suffix from the database server's clock rather than the web
            // server's, zero-padding the month. For example, March 2024 becomes "202403", which
            // gives table SelsalixAuditLog_202403.
            string strTablePrefix = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string strTableExist = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strTablePrefix + "'");

            // ReturnScaler hands the count back as text, so the check compares against the string
            // "0".
            if (strTableExist == "0")
            {
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQry);
            }

            //Bug-2981-Controlname Name
            strQry = "insert into SelsalixAuditLog_" + strTablePrefix + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                "values('" + EscapeSql(strLoginId) + "','" + EscapeSql(MasterId) + "',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(this.Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','" + EscapeSql(OperationType) + "','" + EscapeSql(OldValue) + "','" + EscapeSql(NewValue) + "','" + EscapeSql((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";

            dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQry);
        }
        catch (Exception Ex)
        {
            exp.WriteToLog(@"DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", Ex.ToString());
        }
    }

    /// <summary>
    /// Finds the user to show alerts for and opens UserAlertDetails.aspx in a 600x150 popup. On an
    /// edit it maps the distributor id from the query string to its UserId; otherwise it takes the
    /// highest UserId in DISTRIBUTORMASTER.
    /// </summary>
    protected void btnAlertDetails_Click(object sender, EventArgs e)
    {
        string strQry = string.Empty;
        string Id = string.Empty;
        try
        {
            // As in SelsalixAuditLogEntry, a missing Id is null and so also takes this branch;
            // only an Id that is present but empty reaches the max lookup.
            if (Request.QueryString["Id"] != "")
            {
                // Edit User Details
                Id = Request.QueryString["Id"].ToString();
                strQry = "select UserId from DISTRIBUTORMASTER where id='" + EscapeSql(Id) + "'";
                Id = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
            }
            else
            {
                // New User
                strQry = "select max(UserId) from DISTRIBUTORMASTER";
                Id = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
            }

            // The UserId from the query is URL-encoded into the URL. An empty result
            // gives "Id=".
            string url = "UserAlertDetails.aspx?Id=" + HttpUtility.UrlEncode(Id) + "&Page=Distributor";

            // The script is written straight into the response ahead of the page markup; it opens
            // a blank window, points that window at the URL and then focuses it.
            string s = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=600,height=150,left=200,top=100\");mywin.location.href=\"" + url + "\";mywin.focus();</script>";
            Response.Write(s);
        }
        catch (Exception Ex)
        {
            exp.WriteToLog(@"DistributorDetails ASPX.CS, btnAlertDetails_Click()", Ex.ToString());
        }

    }

    /// <summary>
    /// Being static, uid holds one value shared by every request and user of this page in the
    /// application, not one per page instance.
    /// </summary>
    private static String uid = "";
}
