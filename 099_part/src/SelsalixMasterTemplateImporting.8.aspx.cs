/*
 * Reads current database values for template-mapped columns and records before/after audit entries
 * for them. getOldValues uses template metadata in SelsalixTemplateDetails and
 * SelsalixMasterRelation to build one row per record key and column, holding the stored value.
 * CreateSelsalixAuditLogEntries pairs those rows with incoming new values. It folds the changes
 * for each master id into bracketed per-table strings and passes them to WriteToSelsalixAuditLog.
 * That method inserts into a table named for the current year and month, creating the table
 * through a stored procedure when it is absent. The methods share the strQuery, strOldValue and
 * log-entry fields.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using CLImport;

public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    /// <summary>
    /// Built from the ConnectionString app setting when the page object is created; the methods
    /// below pass that same setting to objGen.
    /// </summary>
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Shared scratch text: getOldValues overwrites it before each query it runs.
    /// </summary>
    string strQuery = string.Empty;
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    string DirectoryName = "SelsalixTemplate//";
    private DataTable dtIssue = new DataTable();
    private DataTable dtAuditLog = new DataTable();
    string strSlabMasterId = string.Empty;
    /// <summary>
    /// getOldValues writes this field. CreateSelsalixAuditLogEntries declares its own local with
    /// the same name, which hides it there.
    /// </summary>
    string strOldValue = string.Empty;
    /// <summary>
    /// These accumulate the text for one master id and are cleared after each write. They start
    /// empty for each page instance.
    /// </summary>
    private string strNewLogEntry = string.Empty;
    private string strOldLogEntry = string.Empty;
    string msg = "";
    string MailMessage = "";
    CLImport.TestMailImport tmi = new CLImport.TestMailImport();


    /// <summary>
    /// dtNewValues is read by position: column 1 is the key, 2 the table, 3 the column name, 4 the
    /// new value. It is later read by name through PrimaryKeyValue, TableName, ColumnName, NewValue
    /// and OldValue. dtOldValues is the table returned by getOldValues. Rows with a matching old
    /// value get OldValue filled in and their key replaced by the master id. A new-value row with
    /// no match keeps its original key.
    /// </summary>
    private void CreateSelsalixAuditLogEntries(DataTable dtNewValues, DataTable dtOldValues)
    {
        string strTableName = string.Empty;
        string strUniqueName = string.Empty;
        string strColumnName = string.Empty;
        string strNewValue = string.Empty;
        string strOldValue = string.Empty;
        string strPriKey = string.Empty;
        for (int i = 0; i < dtNewValues.Rows.Count; i++)
        {
            strPriKey = dtNewValues.Rows[i][1].ToString();
            strTableName = dtNewValues.Rows[i][2].ToString();
            strColumnName = dtNewValues.Rows[i][3].ToString();
            strNewValue = dtNewValues.Rows[i][4].ToString();
            // Matches on the related-table key and column name; only the first match is used.
            DataRow[] dr1 = dtOldValues.Select("ColumnId='" + strPriKey + "' and columnname='" + strColumnName + "'");

            if (dr1.Length > 0)
            {
                strOldValue = dr1[0]["ColumnValue"].ToString();
                dtNewValues.Rows[i]["OldValue"] = strOldValue;
                strPriKey = dr1[0]["MasterId"].ToString();
                // Swapping in the master id lets the grouping loop below collect all of a master's
                // rows with one PrimaryKeyValue select.
                dtNewValues.Rows[i][1] = strPriKey;
            }
        }

        DataView dv1 = new DataView(dtOldValues);
        // distinct=true yields each MasterId once, so each master gets exactly one audit insert.
        DataTable dt = dv1.ToTable(true, "MasterId");

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strPriKey = dt.Rows[i][0].ToString();

            DataRow[] dr1 = dtNewValues.Select("PrimaryKeyValue='" + strPriKey + "'");

            foreach (DataRow row in dr1)
            {
                strNewValue = row["NewValue"].ToString();
                strOldValue = row["OldValue"].ToString();
                strTableName = row["TableName"].ToString();
                strColumnName = row["ColumnName"].ToString();


                // A table change opens a new "Table_U_[" group, and any open group is first closed
                // with "] <>". Example for one master: TableA colX 1 (old 0), TableA colY 2 (old
                // 2), TableB colZ 3 (old 4). That gives the new entry "TableA_U_[colX:1]
                // <>TableB_U_[colZ:3]" and the old entry "TableA_U_[colX:0] <>TableB_U_[colZ:4]".
                if (strUniqueName != strTableName)
                {
                    if (!string.IsNullOrEmpty(strNewLogEntry))
                    {
                        strNewLogEntry = strNewLogEntry + "] <>";
                        strOldLogEntry = strOldLogEntry + "] <>";
                    }
                    strNewLogEntry = strNewLogEntry + strTableName + "_U_[";
                    strOldLogEntry = strOldLogEntry + strTableName + "_U_[";

                    if (strNewValue != strOldValue)
                    {
                        strNewLogEntry = strNewLogEntry + strColumnName + ":" + strNewValue;
                        strOldLogEntry = strOldLogEntry + strColumnName + ":" + strOldValue;
                    }

                }
                else
                {
                    // Only changed columns are appended. If a group's first column was unchanged,
                    // the next changed column still arrives with its leading comma. A table that
                    // reappears after another table opens a second group.
                    if (strNewValue != strOldValue)
                    {
                        strNewLogEntry = strNewLogEntry + "," + strColumnName + ":" + strNewValue;
                        strOldLogEntry = strOldLogEntry + "," + strColumnName + ":" + strOldValue;
                    }
                }
                strUniqueName = strTableName;

            }
            // Closes the last group and logs it as an "Update" with an empty change description.
            strNewLogEntry = strNewLogEntry + "]";
            strOldLogEntry = strOldLogEntry + "]";
            WriteToSelsalixAuditLog("", strPriKey, strOldLogEntry, strNewLogEntry, "Update");
            strNewLogEntry = string.Empty;
            strOldLogEntry = string.Empty;
            // Clearing strUniqueName makes the next master's first row always open a fresh table
            // group.
            strUniqueName = string.Empty;
        }

    }

    private static string EscapeSqlText(object value)
    {
        // Convert.ToString turns null into an empty string, so missing session or query values are
        // stored as empty text.
        return Convert.ToString(value).Replace("'", "''");
    }

    private static string ToSqlTextList(string values)
    {
        // Quotes each trimmed item for an SQL IN list. For example, "3, 5,9" becomes '3','5','9',
        // and an empty input becomes ''.
        return string.Join(",", values.Split(',').Select(v => "'" + EscapeSqlText(v.Trim()) + "'"));
    }

    /// <summary>
    /// Writes a description-only entry. The master id comes from the Id query-string value, and
    /// operation type, before and after are left empty.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string Query = string.Empty;
        try
        {
            // Produces a four-digit year followed by a two-digit month; month 3 is left-padded to
            // "03". The result selects the monthly audit table name.
            string yyyymm = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string count = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yyyymm + "'");

            // The count comes back as text, so "0" means this month's table is missing and the
            // stored procedure is run to create it before the insert.
            if (count == "0")
            {
                Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            }
            Query = "insert into SelsalixAuditLog_" + yyyymm + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                "values('" + EscapeSqlText(Session["UserId"]) + "','" + EscapeSqlText(Request.QueryString["Id"]) + "',getdate(),'" + EscapeSqlText(Path.GetFileName(Request.Path)) + "','" + EscapeSqlText(ChangeDescription) + "','','','','" + EscapeSqlText(Session["IPAddress"]) + "','" + Session.SessionID + "')";

            objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

        }
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown, so an audit failure does not stop the
            // calling operation.
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());

        }

    }

    /// <summary>
    /// Same month-table lookup and creation as the overload above, but the caller supplies the
    /// master id, operation type and before/after text.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string Query = string.Empty;
        try
        {
            string yyyymm = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string count = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yyyymm + "'");

            if (count == "0")
            {
                Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            }
            Query = "insert into SelsalixAuditLog_" + yyyymm + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                "values('" + EscapeSqlText(Session["UserId"]) + "','" + EscapeSqlText(MasterId) + "',getdate(),'" + EscapeSqlText(Path.GetFileName(Request.Path)) + "','" + EscapeSqlText(ChangeDescription) + "','" + EscapeSqlText(OperationType) + "','" + EscapeSqlText(OldValue) + "','" + EscapeSqlText(NewValue) + "','" + EscapeSqlText(Session["IPAddress"]) + "','" + Session.SessionID + "')";

            objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());

        }

    }

    /// <summary>
    /// Maps column 0 to column 1 for each row. Column 0 must hold strings, or Field&lt;string&gt;
    /// throws. A duplicate key makes ToDictionary throw ArgumentException, and a null key throws
    /// ArgumentNullException.
    /// </summary>
    internal Dictionary<string, object> GetDict(DataTable dt)
    {
        return dt.AsEnumerable()
              .ToDictionary<DataRow, string, object>(
                        row => row.Field<string>(0),
                        row => row.Field<object>(1));
    }

    /// <summary>
    /// dtTemplate holds one record key per row in column 0. strColumnNameId is a comma-separated
    /// list of SelsalixTemplateDetails ids ending in a separator. Each key and selected column
    /// yields one row: MasterId is the key, ColumnId is the key in the related table, then
    /// ColumnName and the current value in ColumnValue.
    /// </summary>
    protected DataTable getOldValues(DataTable dtTemplate, string TemplateId, string strColumnNameId)
    {
        string strPrimaryTable = string.Empty;
        string strPrimaryTableColumn = string.Empty;
        string strRelationTable = string.Empty;
        string strRelationTableColumn = string.Empty;
        string strRefrenceColumn = string.Empty;
        string strColumnValue = string.Empty;
        string strConnectColumn = string.Empty;
        DataTable dt1 = new DataTable();
        DataTable dtdetails = new DataTable();
        DataTable dtColumnName = new DataTable();
        dtColumnName.Columns.Add("MasterId");
        dtColumnName.Columns.Add("ColumnId");
        dtColumnName.Columns.Add("ColumnName");
        dtColumnName.Columns.Add("ColumnValue");
        string ColumnId = string.Empty;

        strQuery = "select basetablecolumn from SelsalixTemplateDetails where TemplateMasterId='" + EscapeSqlText(TemplateId) + "' and Visible=1 and IsPrimary=1";
        // The base-table column of the template's visible primary column. Every lookup below
        // filters on it to reach the record for a key.
        strConnectColumn = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + EscapeSqlText(TemplateId) + "' and Visible=1 and IsPrimary=1";
        DataSet ds1 = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        if (ds1.Tables.Count > 0)
        {
            dt1 = ds1.Tables[0];
        }

        if (strColumnNameId.Length > 0)
        {
            // Drops the trailing separator, so "4,7," becomes "4,7" before it is turned into an IN
            // list.
            strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
        }

        strQuery = "select * from SelsalixMasterRelation where templateid='" + EscapeSqlText(TemplateId) + "'";
        DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

        if (ds.Tables.Count > 0)
        {
            dtdetails = ds.Tables[0];
        }
        strQuery = "select * from SelsalixTemplateDetails where id in(" + ToSqlTextList(strColumnNameId) + ")";
        DataSet dsColumnName = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        // This makes one pass over the selected columns for every template key, so the output
        // holds keys times columns rows.
        for (int i = 0; i < dtTemplate.Rows.Count; i++)
        {

            ColumnId = dtTemplate.Rows[i][0].ToString();

            for (int j = 0; j < dsColumnName.Tables[0].Rows.Count; j++)
            {
                // A relation row whose refrencetable equals this column's base table means the
                // value lives in a related table joined to the primary table.
                DataRow[] dr = dtdetails.Select("refrencetable='" + dsColumnName.Tables[0].Rows[j]["BaseTable"] + "'");
                if (dr.Length > 0)
                {
                    strPrimaryTable = dr[0]["BaseTable"].ToString();
                    strPrimaryTableColumn = dr[0]["BaseTableColumn"].ToString();
                    strRefrenceColumn = dr[0]["ReferenceColumn"].ToString();
                    strRelationTableColumn = dsColumnName.Tables[0].Rows[j]["BaseTableColumn"].ToString();


                    // Joins the column's table to the relation's primary table on
                    // PrimaryTable.BaseTableColumn = Table.ReferenceColumn. It then narrows to the
                    // primary row whose connect column equals the key.
                    strQuery = "select " + dsColumnName.Tables[0].Rows[j]["BaseTableColumn"] + " from " + dsColumnName.Tables[0].Rows[j]["BaseTable"] + "" +
                        "," + strPrimaryTable + " where " + strPrimaryTable + "." + strPrimaryTableColumn + "=" + dsColumnName.Tables[0].Rows[j]["BaseTable"] + "." + strRefrenceColumn + "";

                    strQuery = strQuery + " and " + strPrimaryTable + "." + strConnectColumn + "='" + EscapeSqlText(ColumnId) + "'";
                    // The criteria clause is appended only when the primary table name contains
                    // DETAILS but not SCHEMEDETAILS. Its "where" becomes "and" so it extends the
                    // existing condition.
                    if (!string.IsNullOrEmpty(dsColumnName.Tables[0].Rows[j]["CriteriaClause"].ToString())
                        && strPrimaryTable.ToUpper().Contains("DETAILS") && !strPrimaryTable.ToUpper().Contains("SCHEMEDETAILS"))
                    {
                        strQuery = strQuery + "  " + dsColumnName.Tables[0].Rows[j]["CriteriaClause"].ToString().Replace("where", "and");
                        string strColumnName = dsColumnName.Tables[0].Rows[j]["ColumnName"].ToString();

                    }
                }
                else
                {
                    // With no relation, the column sits in a table read directly by the connect
                    // column.
                    strQuery = "select " + dsColumnName.Tables[0].Rows[j]["BaseTableColumn"] + " from " + dsColumnName.Tables[0].Rows[j]["BaseTable"] + "";
                    strQuery = strQuery + " where " + strConnectColumn + "='" + EscapeSqlText(ColumnId) + "'";
                }
                strOldValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (dr.Length > 0)
                {
                    // The same join again, but selecting the related table's reference column, to
                    // get the related-row key stored in ColumnId.
                    strQuery = "select " + dsColumnName.Tables[0].Rows[j]["BaseTable"] + "." + strRefrenceColumn + " from " + dsColumnName.Tables[0].Rows[j]["BaseTable"] + "" +
                        "," + strPrimaryTable + " where " + strPrimaryTable + "." + strPrimaryTableColumn + "=" + dsColumnName.Tables[0].Rows[j]["BaseTable"] + "." + strRefrenceColumn + "";
                    strQuery = strQuery + " and " + strPrimaryTable + "." + strConnectColumn + "='" + EscapeSqlText(ColumnId) + "'";
                    if (!string.IsNullOrEmpty(dsColumnName.Tables[0].Rows[j]["CriteriaClause"].ToString())
                        && strPrimaryTable.ToUpper().Contains("DETAILS") && !strPrimaryTable.ToUpper().Contains("SCHEMEDETAILS"))
                    {
                        strQuery = strQuery + "  " + dsColumnName.Tables[0].Rows[j]["CriteriaClause"].ToString().Replace("where", "and");
                        string strColumnName = dsColumnName.Tables[0].Rows[j]["ColumnName"].ToString();

                    }
                    strColumnValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                }
                else
                {
                    // Without a relation, the related-row key is the record key itself.
                    strColumnValue = ColumnId;
                }
                if (dsColumnName.Tables[0].Rows[j]["BaseTable"].ToString() == "USERAREAMAPPING")
                {
                    // Values from USERAREAMAPPING are always recorded as empty old values.
                    strOldValue = "";
                }

                // Values are added by position into MasterId, ColumnId, ColumnName and
                // ColumnValue. CreateSelsalixAuditLogEntries matches rows on ColumnId and
                // ColumnName and reads MasterId and ColumnValue.
                dtColumnName.Rows.Add(new Object[] { ColumnId, strColumnValue, dsColumnName.Tables[0].Rows[j]["ColumnName"].ToString(), strOldValue });
            }


        }
        return dtColumnName;
    }
}
