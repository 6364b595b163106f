/*
 * Writes audit rows for the import page into a per-month table named SelsalixAuditLog_ followed by
 * a year-month suffix, and prepares the data an import compares or loads. Before every audit
 * insert the code asks SQL Server for the current year and month, checks that the table exists,
 * and calls prCreateMonthWiseTables when it does not. The audit SQL is built as literal text with
 * single quotes doubled. Current values for a template's columns are read per master id, either
 * through one ODBC query per column or through a single stored procedure that takes table-valued
 * parameters. Both reads return the same four-column MasterId/ColumnId/ColumnName/ColumnValue
 * table. The methods share the page fields strQuery, cm, query, queryParam and GloballyDa, so each
 * call overwrites what an earlier call left there.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using System.Web;

using System.Web.UI;

using System.Web.UI.WebControls;

using System.Data;

using System.Data.Odbc;

using System.Configuration;

using System.Data.SqlClient;

using System.Text;

using System.IO;

using System.Net;

using System.Net.NetworkInformation;

using System.Text.RegularExpressions;



namespace PridaTia

{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState

    {

        #region BULK AUDIT LOG

        /// <summary>
        /// Writes one audit row per entry with a single database call, instead of one call per
        /// change as the overloads below make. The month-table check runs once for the whole batch.
        /// </summary>
        private void WriteToSelsalixAuditLogBatch(List<string[]> entries)

        {

            // A null or empty list returns before any query runs, so no month table is checked or
            // created.
            if (entries == null || entries.Count == 0) return;

            try

            {

                // Builds the table suffix as a four-digit year followed by a two-digit month.
                // Month 3 has length 1, so it takes the '0' + '3' path and becomes '03'. Month 11
                // has length 2 and stays '11'. The date comes from the database server's
                // GetDate(), not from the web server's clock.
                string strYear = objGen.ReturnScaler(

                    ConfigurationManager.AppSettings["ConnectionString"],

                    "SELECT CAST(YEAR(GetDate()) as char(4)) + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

                // ReturnScaler's result is compared as text, so only the exact string "0" triggers
                // the create call below.
                string cnt = objGen.ReturnScaler(

                    ConfigurationManager.AppSettings["ConnectionString"],

                    "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYear + "'");

                if (cnt == "0")

                    objGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], "exec prCreateMonthWiseTables 'SelsalixAuditLog'");

                // The INSERT statements use the same suffix the existence check used, so the
                // check, the create call and the writes all target one table.
                string tableName = "SelsalixAuditLog_" + strYear;

                // Session and request values are the same for every row, so they are read once
                // here. A missing session value becomes an empty string, and each single quote is
                // doubled so the value stays inside its SQL string literal.
                string safeUserId = ((string)Session["UserId"] ?? "").Replace("'", "''");

                // ControlName receives only the page's file name. A request path of
                // /app/Import.aspx gives Import.aspx.
                string safeFileName = Path.GetFileName(Request.Path).Replace("'", "''");

                string safeIp = ((string)Session["IPAddress"] ?? "").Replace("'", "''");

                string safeSessionId = Session.SessionID.Replace("'", "''");



                // The capacity of 400 characters per entry is only an initial size guess. The
                // builder grows if the statements are longer.
                StringBuilder sb = new StringBuilder(entries.Count * 400);

                foreach (string[] e in entries)

                {

                    // Each entry is read as [MasterId, old value, new value]. An entry with fewer
                    // than three elements throws here, before anything is sent, so the catch below
                    // logs the error and no row of the batch is written.
                    string mid = (e[0] ?? "").Replace("'", "''");

                    string oldV = (e[1] ?? "").Replace("'", "''");

                    string newV = (e[2] ?? "").Replace("'", "''");

                    // Every batch row gets an empty ChangeDescription and the fixed OperationType
                    // 'Update'. Each INSERT ends with a semicolon so the statements can run back
                    // to back as one command text.
                    sb.Append("INSERT INTO ").Append(tableName)

                      .Append("(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) VALUES('")

                      .Append(safeUserId).Append("','")

                      .Append(mid)

                      .Append("',getdate(),'").Append(safeFileName).Append("','','Update','")

                      .Append(oldV).Append("','")

                      .Append(newV).Append("','")

                      .Append(safeIp).Append("','")

                      .Append(safeSessionId).Append("');");

                }

                // All INSERT statements go to the database in a single ExecuteSQLQuery call.
                objGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], sb.ToString());

            }

            catch (Exception ex)

            {

                // Errors are only logged and never rethrown. The caller cannot tell from this
                // method whether the audit rows were written.
                exp.WriteToLog("SelsalixMasterTemplateImporting page, WriteToSelsalixAuditLogBatch", ex.ToString());

            }

        }



        /// <summary>
        /// Records a free-text change description with empty OperationType, BeforeValue and
        /// AfterValue. MasterId is taken from the request's Id query-string value.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)

        {

            // strQuery is a shared page field. It is cleared here and left holding the last
            // statement this method built.
            strQuery = string.Empty;

            try

            {

                string strYear = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4)) " + " + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

                string cnt = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYear + "'");

                if (cnt == "0")

                {

                    strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";

                    objGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                }

                // SafeSql passes a null through unchanged, and C# string concatenation turns a
                // null into nothing. A missing Id, UserId or IPAddress therefore becomes an empty
                // SQL literal ''.
                strQuery = "insert into SelsalixAuditLog_" + strYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values" +

                            "('" + SafeSql((string)Session["UserId"]) + "','" + SafeSql(Request.QueryString["Id"]) + "',getdate(),'" + SafeSql(Path.GetFileName(Request.Path)) + "',"

                            + "'" + SafeSql(ChangeDescription) + "','','','','" + SafeSql((string)Session["IPAddress"]) + "','" + SafeSql(Session.SessionID) + "')";

                objGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

            }

            catch (Exception ex)

            {

                exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());

            }

        }

        /// <summary>
        /// Same month-table check and insert as the one-argument overload, but the caller supplies
        /// MasterId, the before and after values and the operation type.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)

        {

            strQuery = string.Empty;

            try

            {

                string strYear = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4)) " + " + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

                string cnt = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYear + "'");

                if (cnt == "0")

                {

                    strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";

                    objGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                }

                // The values are listed in the same order as the column list: UserId, MasterId,
                // getdate(), file name, description, operation type, old value, new value, IP and
                // session id.
                strQuery = "insert into SelsalixAuditLog_" + strYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values" +
                        "('" + SafeSql((string)Session["UserId"]) + "','" + SafeSql(MasterId) + "',getdate(),'" + SafeSql(Path.GetFileName(Request.Path)) + "',"

                            + "'" + SafeSql(ChangeDescription) + "','" + SafeSql(OperationType) + "','" + SafeSql(OldValue) + "','" + SafeSql(NewValue) + "','" + SafeSql((string)Session["IPAddress"]) + "','" + SafeSql(Session.SessionID) + "')";

                objGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

            }

            catch (Exception ex)

            {

                // As in the other overloads, a failure is logged and swallowed, so the page's own
                // work continues without the audit row.
                exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());

            }

        }
        #endregion
        /// <summary>
        /// Maps column 0 (read as a string) to column 1 for every row. ToDictionary throws on a
        /// repeated key or a null key, and Field&lt;string&gt; throws if column 0 is not a string
        /// column.
        /// </summary>
        internal Dictionary<string, object> GetDict(DataTable dt)
        {
            return dt.AsEnumerable().ToDictionary<DataRow, string, object>(row => row.Field<string>(0), row => row.Field<object>(1));
        }

        /// <summary>
        /// Returns one row per master id for each selected template column, holding the value
        /// currently stored in the database. It looks up the template's primary key column, loads
        /// the selected template details and the template's table relations, then runs one query
        /// per detail column for all master ids at once.
        /// </summary>
        protected DataTable getOldValues(DataTable dtTemplate, string TemplateId, string strColumnNameId)
        {
            string lstrReferenceTable = string.Empty;
            string lstrBaseTableColumn = string.Empty;
            string lstrReferenceColumn = string.Empty;
            string strMasterTable = string.Empty;
            string strPrimaryBaseTableColumnName = string.Empty;
            string lstrBaseTable = string.Empty;
            string strTemplateMasterColumnNames = string.Empty;
            DataTable dtRelationTable = new DataTable();
            DataTable dtTemplateDetailsRef;
            DataTable dtTemplateDetails = new DataTable();
            dtTemplateDetails.Columns.Add("MasterId");
            dtTemplateDetails.Columns.Add("ColumnId");
            dtTemplateDetails.Columns.Add("ColumnName");
            dtTemplateDetails.Columns.Add("ColumnValue");
            string strDuplicateMasterIds = string.Empty;
            // The single Visible and IsPrimary detail row names the base-table column that holds
            // the master id. Every per-column query below filters and keys on that column.
            strQuery = "select basetablecolumn from SelsalixTemplateDetails where TemplateMasterId=? and Visible=? and IsPrimary=?";
            cm = new OdbcCommand(strQuery, conUrl);
            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
            cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;
            cm.Parameters.Add(new OdbcParameter("IsPrimary", OdbcType.Bit)).Value = 1;
            strPrimaryBaseTableColumnName = Convert.ToString(cm.ExecuteScalar());
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? and Visible=? and IsPrimary=?";
            cm = new OdbcCommand(strQuery, conUrl);
            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
            cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;
            cm.Parameters.Add(new OdbcParameter("IsPrimary", OdbcType.Bit)).Value = 1;
            GloballyDa = new OdbcDataAdapter(cm);
            DataSet dsTemplateDetails = new DataSet();
            GloballyDa.Fill(dsTemplateDetails);
            if (dsTemplateDetails.Tables.Count > 0)
            {
                DataTable dtRefDetails = dsTemplateDetails.Tables[0];
            }
            // The id list is expected to end with a separator, and this removes its last
            // character. For example, "4,7," becomes "4,7". An empty string is left as it is.
            if (strColumnNameId.Length > 0)
            {
                strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
            }
            // Relation rows describe how a referenced table joins back to the table that holds the
            // master id. They are searched by table name inside the loop below.
            strQuery = "select * from SelsalixMasterRelation where templateid=?";
            cm = new OdbcCommand(strQuery, conUrl);
            cm.Parameters.Add(new OdbcParameter("templateid", OdbcType.Int)).Value = TemplateId;
            GloballyDa = new OdbcDataAdapter(cm);
            DataSet dsRelationTable = new DataSet();
            GloballyDa.Fill(dsRelationTable);
            if (dsRelationTable.Tables.Count > 0)
            {
                dtRelationTable = dsRelationTable.Tables[0];
            }
            // NewMethodInclause adds its parameters to the cm field, so cm must be replaced with a
            // fresh command first. Otherwise the parameters from the earlier queries would still
            // be attached.
            cm = new OdbcCommand();
            query = new StringBuilder();
            queryParam = new StringBuilder();
            // For "4,7" this gives two elements. The placeholders become "?,?" after the trailing
            // comma is trimmed, and the parameters id0 and id1 are bound to 4 and 7.
            object[] arr = strColumnNameId.Split(',');
            NewMethodInclause(queryParam, arr, "id", OdbcType.Int);
            query.AppendLine(" select * from SelsalixTemplateDetails where id in(");
            query.AppendLine(queryParam.ToString().TrimEnd(','));
            query.AppendLine(") order by Sequence ");
            cm.CommandText = query.ToString();
            cm.Connection = conUrl;
            GloballyDa = new OdbcDataAdapter(cm);
            DataSet dsTemplateDetailsRef = new DataSet();
            GloballyDa.Fill(dsTemplateDetailsRef);
            // Column 0 of the uploaded table is taken as the master id for each row, in upload
            // order. This list sets both the IN filter and the output order.
            List<string> masterIdList = new List<string>(dtTemplate.Rows.Count);
            for (int i = 0; i < dtTemplate.Rows.Count; i++)
                masterIdList.Add(dtTemplate.Rows[i][0].ToString());
            // Each id is quoted and has its single quotes doubled. Ids A1 and it's give
            // 'A1','it''s'.
            string masterIdSqlList = string.Join(",", masterIdList
                .Select(id => "'" + id.Replace("'", "''") + "'"));

            // Detail rows come back ordered by Sequence, so the output is grouped column by column
            // in that order.
            for (int i = 0; i < dsTemplateDetailsRef.Tables[0].Rows.Count; i++)
            {
                string tableName = dsTemplateDetailsRef.Tables[0].Rows[i]["BaseTable"].ToString();
                string columnName = dsTemplateDetailsRef.Tables[0].Rows[i]["BaseTableColumn"].ToString();
                string displayName = dsTemplateDetailsRef.Tables[0].Rows[i]["ColumnName"].ToString();
                string criteriaClause = dsTemplateDetailsRef.Tables[0].Rows[i]["CriteriaClause"].ToString();

                // Rows for USERAREAMAPPING are still produced, but the matching code below blanks
                // their values.
                bool isUserAreaMapping = string.Equals(tableName, "USERAREAMAPPING", StringComparison.OrdinalIgnoreCase);

                // A template column whose table appears as a reference table in the relations is
                // read through a join. Any other column is read straight from its own table.
                DataRow[] BaseTableRelRow = dtRelationTable.Select("refrencetable='" + tableName + "'");
                bool hasRelation = BaseTableRelRow.Length > 0;

                string sql;
                if (hasRelation)
                {
                    lstrReferenceTable = BaseTableRelRow[0]["BaseTable"].ToString();
                    lstrBaseTableColumn = BaseTableRelRow[0]["BaseTableColumn"].ToString();
                    lstrReferenceColumn = BaseTableRelRow[0]["ReferenceColumn"].ToString();

                    // The join returns three values for each matching row: the master id from the
                    // joined table's primary column, the referenced row's id as __StrId, and the
                    // column value as __OldValue.
                    sql = "SELECT " + lstrReferenceTable + "." + strPrimaryBaseTableColumnName + " AS __MasterId," + tableName + "." + lstrReferenceColumn + " AS __StrId," + columnName + " AS __OldValue" + " FROM " + tableName + "," + lstrReferenceTable + " WHERE " + lstrReferenceTable + "." + lstrBaseTableColumn + "=" + tableName + "." + lstrReferenceColumn + " AND " + lstrReferenceTable + "." + strPrimaryBaseTableColumnName + " IN (" + masterIdSqlList + ")";
                    // The detail's criteria clause is appended only when the joined table's name
                    // contains DETAILS but not SCHEMEDETAILS, compared in upper case.
                    if (!string.IsNullOrEmpty(criteriaClause) && lstrReferenceTable.ToUpper().Contains("DETAILS") && !lstrReferenceTable.ToUpper().Contains("SCHEMEDETAILS"))
                    {
                        // The clause is turned into an extra condition by replacing WHERE or where
                        // with AND. "where Active=1" becomes "AND Active=1", while a mixed-case
                        // "Where" is left unchanged.
                        sql = sql + " " + criteriaClause.Replace("WHERE", "AND").Replace("where", "AND");
                    }
                }
                else
                {
                    // Without a relation, the master id and the column value come from the same
                    // table, and no criteria clause is applied.
                    sql = "SELECT " + strPrimaryBaseTableColumnName + " AS __MasterId," + columnName + " AS __OldValue" + " FROM " + tableName + " WHERE " + strPrimaryBaseTableColumnName + " IN (" + masterIdSqlList + ")";
                }

                var dtResult = new DataTable();
                // The command is disposed after Fill. The adapter opens and closes conUrl itself
                // if the connection is not already open.
                using (var cmd = new OdbcCommand(sql, conUrl))
                    new OdbcDataAdapter(cmd).Fill(dtResult);

                // Keys are compared without regard to case. When several rows share a master id,
                // only the first row returned is kept.
                var rowMap = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
                foreach (DataRow r in dtResult.Rows)
                {
                    string key = r["__MasterId"].ToString();
                    if (!rowMap.ContainsKey(key))
                        rowMap[key] = hasRelation
                            ? new[] { r["__StrId"].ToString(), r["__OldValue"].ToString() }
                            : new[] { key, r["__OldValue"].ToString() };
                }

                // Every master id gets a row for this column even when the query found nothing, so
                // the output has (detail columns × master ids) rows.
                foreach (string masterId in masterIdList)
                {
                    string iId = masterId;
                    string sVal = "";
                    string[] vals;
                    // When a master id has no match, ColumnId falls back to the master id itself
                    // and the value is empty. On a match, ColumnId is the joined row's __StrId, or
                    // the returned key when there is no relation.
                    if (rowMap.TryGetValue(masterId, out vals))
                    {
                        iId = vals[0];
                        sVal = isUserAreaMapping ? "" : vals[1];
                    }
                    dtTemplateDetails.Rows.Add(masterId, iId, displayName, sVal);
                }
            }
            // Columns are MasterId, ColumnId, ColumnName and ColumnValue, all holding text.
            return dtTemplateDetails;
        }

        /// <summary>
        /// Appends one "?," placeholder per element and adds a parameter named obj plus its index
        /// to the cm field. The caller must have set cm to the command that will use this text, and
        /// must trim the trailing comma afterwards.
        /// </summary>
        private void NewMethodInclause(StringBuilder queryParam, object[] arr, string obj, OdbcType type)
        {
            for (var i = 0; i < arr.Length; i++)
            {
                queryParam.Append("?,");
                cm.Parameters.Add(new OdbcParameter(obj + i.ToString(), type)).Value = arr[i];
            }
        }
        /// <summary>
        /// Has the MatchEvaluator signature, so it can be passed to Regex.Replace. It strips every
        /// comma and double quote from the matched text, so "1,200" with its quotes becomes 1200.
        /// </summary>
        private static string RemoveCommasInQuotes(Match match)
        {
            string str = match.Value;
            string result = str.Replace(",", string.Empty).Replace("\"", string.Empty);
            return result;
        }
        /// <summary>
        /// Builds one output row per input row, with one column per detail row of TemplateId, named
        /// by columnname. Each cell is filled by the first matching rule on ReferenceTable,
        /// GroupId, BaseTableColumn and BaseTable. Source values are read from dtData through the
        /// column names defined by SourceTemplateId. Any failure is logged and rethrown wrapped.
        /// </summary>
        private DataTable CreateDBSRUserData(string TemplateId, DataTable dtData, string SourceTemplateId)
        {
            DataTable dtDBSRUserDataTable = new DataTable();
            string strData = string.Empty;
            string lstrParentAreaAlias = string.Empty;
            string lstrBranchAlias = string.Empty;
            string lstrErpCode = string.Empty;
            string lstrBaseTableColumn = string.Empty;
            string lstrBaseTable = string.Empty;
            int DistributorId = 0;
            int UserId = 0;
            int DBSRMasterId = 0;
            int DistributorSalesRepresentativeCustomerId = 0;
            int CustomerId = 0;

            try
            {
                // ToSqlInteger throws for a non-integer template id. That exception is caught
                // below and rethrown wrapped.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = " + ToSqlInteger(TemplateId) + "  order by Sequence";
                DataSet DSCols = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                for (int i = 0; i < DSCols.Tables[0].Rows.Count; i++)
                {
                    dtDBSRUserDataTable.Columns.Add(DSCols.Tables[0].Rows[i]["columnname"].ToString());
                }
                // Every lookup below runs again for each input row and each column, so the number
                // of queries grows with rows × columns.
                for (int j = 0; j < dtData.Rows.Count; j++)
                {
                    DataRow dtSRRow = dtDBSRUserDataTable.NewRow();

                    for (int i = 0; i < DSCols.Tables[0].Rows.Count; i++)
                    {
                        strData = string.Empty;
                        lstrBaseTableColumn = DSCols.Tables[0].Rows[i]["BaseTableColumn"].ToString().ToUpper();
                        lstrBaseTable = DSCols.Tables[0].Rows[i]["BaseTable"].ToString().ToUpper();
                        // Comparisons are made on upper-cased text, so the template's spelling of
                        // these names does not matter.
                        if (DSCols.Tables[0].Rows[i]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                        {
                            if (DSCols.Tables[0].Rows[i]["GroupId"].ToString().ToUpper() == "AREA")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + ToSqlInteger(SourceTemplateId) + " and groupid='AREA'";
                                lstrParentAreaAlias = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                // The source template's AREA column name picks which cell of the
                                // input row to read.
                                strData = dtData.Rows[j][lstrParentAreaAlias].ToString();
                                // The input area code is replaced by the first area code at level
                                // 7 returned by fnGetTreeAreaChildren for that area.
                                strData = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select top 1 areacode from fnGetTreeAreaChildren('" + SafeSql(strData.Trim()) + "') where convert(int,arealevel) = 7");
                            }
                            else if (DSCols.Tables[0].Rows[i]["GroupId"].ToString().ToUpper() == "BRANCH")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + ToSqlInteger(SourceTemplateId) + " and groupid='BRANCH'";
                                lstrBranchAlias = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                strData = dtData.Rows[j][lstrBranchAlias].ToString();
                            }
                            else
                            {
                                // Any other subgroup column takes the Id of the subgroup marked as
                                // the default for its GroupId.
                                strQuery = "select Id from subgroupmaster where groupid='" + SafeSql(DSCols.Tables[0].Rows[i]["GroupId"].ToString()) + "' and isdefault ='1'";
                                strData = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                            }
                        }
                        else if (DSCols.Tables[0].Rows[i]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                        {
                            // NAME and ERPCODE are both taken from the source template's Alias
                            // column.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + ToSqlInteger(SourceTemplateId) + " and BaseTableColumn='Alias'";
                            lstrParentAreaAlias = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                            strData = dtData.Rows[j][lstrParentAreaAlias].ToString();
                            // The alias gets a fixed prefix, so an alias D01 gives NEWDBSR_D01.
                            // The ERPCODE branch below does the same.
                            strData = "NEWDBSR_" + strData;
                        }
                        else if (DSCols.Tables[0].Rows[i]["BaseTableColumn"].ToString().ToUpper() == "ERPCODE")
                        {
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + ToSqlInteger(SourceTemplateId) + " and BaseTableColumn='Alias'";
                            lstrParentAreaAlias = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                            strData = dtData.Rows[j][lstrParentAreaAlias].ToString();
                            strData = "NEWDBSR_" + strData;
                        }
                        else if (lstrBaseTableColumn == "ADDRESS")
                        {
                            // ADDRESS is copied from whichever source column maps to the same
                            // base-table column name.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + ToSqlInteger(SourceTemplateId) + " and BaseTableColumn='" + lstrBaseTableColumn + "'";
                            lstrErpCode = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                            strData = dtData.Rows[j][lstrErpCode].ToString();
                        }
                        else if (lstrBaseTableColumn == "PIN" || lstrBaseTableColumn == "TELEPHONE" || lstrBaseTableColumn == "FAX" || lstrBaseTableColumn == "EMAILID")
                        {
                            // These contact fields are always left empty for the new row.
                            strData = "";
                        }
                        else if (DSCols.Tables[0].Rows[i]["BaseTableColumn"].ToString().ToUpper() == "ID" && lstrBaseTable == "DISTRIBUTORSALESREPRESENTATIVEMASTER")
                        {
                            // The id written here is the current maximum Id of the table as read
                            // through GetIntID. It is also stored in Session for the
                            // DISTRIBUTORSALESREPRESENTATIVEMASTERID column.
                            strQuery = "select max(Id) from DISTRIBUTORSALESREPRESENTATIVEMASTER";
                            DBSRMasterId = objGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], strQuery, false);
                            strData = DBSRMasterId.ToString();
                            Session["DBSRMasterId"] = DBSRMasterId;
                        }
                        else if (DSCols.Tables[0].Rows[i]["BaseTableColumn"].ToString().ToUpper() == "DISTRIBUTORID")
                        {
                            strQuery = "select max(Id) from DISTRIBUTORMASTER";
                            DistributorId = objGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], strQuery, false);
                            // Distributor, user and customer ids are left-padded with zeros to 15
                            // characters, so 42 becomes 000000000000042. The padded distributor id
                            // is also stored in Session.
                            strData = DistributorId.ToString().Trim().PadLeft(15, '0');
                            Session["DistributorId"] = strData;
                        }
                        else if (DSCols.Tables[0].Rows[i]["BaseTableColumn"].ToString().ToUpper() == "USERID")
                        {
                            strQuery = "select max(Id) from USERMASTER";
                            UserId = objGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], strQuery, false);
                            strData = UserId.ToString().Trim().PadLeft(15, '0');
                        }
                        else if (DSCols.Tables[0].Rows[i]["BaseTableColumn"].ToString().ToUpper() == "ID" && lstrBaseTable == "DISTRIBUTORSALESREPRESENTATIVECUSTOMERMAPPING")
                        {
                            // This mapping id is stored unpadded, unlike the ids in the three
                            // branches above.
                            strQuery = "select max(Id) from DISTRIBUTORSALESREPRESENTATIVECUSTOMERMAPPING";
                            DistributorSalesRepresentativeCustomerId = objGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], strQuery, false);
                            strData = DistributorSalesRepresentativeCustomerId.ToString();
                        }
                        else if (DSCols.Tables[0].Rows[i]["BaseTableColumn"].ToString().ToUpper() == "DISTRIBUTORSALESREPRESENTATIVEMASTERID")
                        {
                            // Reads the value that the ID branch for
                            // DISTRIBUTORSALESREPRESENTATIVEMASTER stored earlier in this or a
                            // previous call. If the session has no such value, this throws and the
                            // whole call fails through the catch below.
                            strData = Session["DBSRMasterId"].ToString();
                        }
                        else if (DSCols.Tables[0].Rows[i]["BaseTableColumn"].ToString().ToUpper() == "CUSTOMERID")
                        {
                            strQuery = "select max(Id) from CUSTOMERMASTER";
                            CustomerId = objGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], strQuery, false);
                            strData = CustomerId.ToString().Trim().PadLeft(15, '0');
                        }
                        else if (DSCols.Tables[0].Rows[i]["DefaultValue"].ToString() == null)
                        {
                            strData = "";
                        }
                        else
                        {
                            // Columns that match no rule above take the template's DefaultValue
                            // text.
                            strData = DSCols.Tables[0].Rows[i]["DefaultValue"].ToString();
                        }
                        // Cells are addressed by columnname, so two detail rows with the same name
                        // would already have failed in Columns.Add above.
                        dtSRRow[DSCols.Tables[0].Rows[i]["columnname"].ToString()] = strData;
                    }
                    dtDBSRUserDataTable.Rows.Add(dtSRRow);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDBSRData() for templateId:" + TemplateId, ex.ToString());
                // The original exception is kept as the inner exception so that callers can see
                // the cause.
                throw new Exception("Error while creating DBSR for Distributor.", ex);
            }

            return dtDBSRUserDataTable;
        }
        /// <summary>
        /// Produces the same four-column old-value table as getOldValues, but the per-column
        /// lookups run inside one stored procedure call. The setup queries up to the id list are
        /// the same, and they run over conUrl through the shared cm and GloballyDa fields.
        /// </summary>
        protected DataTable getOldValues1(DataTable dtTemplate, string TemplateId, string strColumnNameId)
        {
            string strReferenceTable = string.Empty;
            string strBaseTableColumn = string.Empty;
            string strReferenceColumn = string.Empty;
            string strMasterTable = string.Empty;
            string strPrimaryBaseTableColumnName = string.Empty;
            string strBaseTable = string.Empty;
            string strTemplateMasterColumnNames = string.Empty;
            DataTable dtRelationTable;
            DataTable dtTemplateDetailsRef;
            DataTable dtTemplateDetails = new DataTable();
            dtTemplateDetails.Columns.Add("MasterId");
            dtTemplateDetails.Columns.Add("ColumnId");
            dtTemplateDetails.Columns.Add("ColumnName");
            dtTemplateDetails.Columns.Add("ColumnValue");
            string strDuplicateMasterIds = string.Empty;
            strQuery = "select basetablecolumn from SelsalixTemplateDetails where TemplateMasterId=? and Visible=? and IsPrimary=?";
            cm = new OdbcCommand(strQuery, conUrl);
            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
            cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;
            cm.Parameters.Add(new OdbcParameter("IsPrimary", OdbcType.Bit)).Value = 1;
            strPrimaryBaseTableColumnName = Convert.ToString(cm.ExecuteScalar());
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? and Visible=? and IsPrimary=?";
            cm = new OdbcCommand(strQuery, conUrl);
            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
            cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;
            cm.Parameters.Add(new OdbcParameter("IsPrimary", OdbcType.Bit)).Value = 1;
            GloballyDa = new OdbcDataAdapter(cm);
            DataSet dsTemplateDetails = new DataSet();
            GloballyDa.Fill(dsTemplateDetails);
            if (dsTemplateDetails.Tables.Count > 0)
            {
                DataTable dtRefDetails = dsTemplateDetails.Tables[0];
            }
            if (strColumnNameId.Length > 0)
            {
                strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
            }
            strQuery = "select * from SelsalixMasterRelation where templateid=?";
            cm = new OdbcCommand(strQuery, conUrl);
            cm.Parameters.Add(new OdbcParameter("templateid", OdbcType.Int)).Value = TemplateId;
            GloballyDa = new OdbcDataAdapter(cm);
            DataSet dsRelationTable = new DataSet();
            GloballyDa.Fill(dsRelationTable);
            if (dsRelationTable.Tables.Count > 0)
            {
                dtRelationTable = dsRelationTable.Tables[0];
            }
            cm = new OdbcCommand();
            query = new StringBuilder();
            queryParam = new StringBuilder();
            object[] arr = strColumnNameId.Split(',');
            NewMethodInclause(queryParam, arr, "id", OdbcType.Int);
            query.AppendLine(" select * from SelsalixTemplateDetails where id in(");
            query.AppendLine(queryParam.ToString().TrimEnd(','));
            query.AppendLine(") order by Sequence ");
            cm.CommandText = query.ToString();
            cm.Connection = conUrl;
            GloballyDa = new OdbcDataAdapter(cm);
            DataSet dsTemplateDetailsRef = new DataSet();
            GloballyDa.Fill(dsTemplateDetailsRef);

            // Bulk path: pass master ids and template details as table-valued parameters to one stored procedure
            DataTable dtMasterIds = dtTemplate.DefaultView.ToTable(false, dtTemplate.Columns[0].ColumnName);
            // Only the four detail columns the procedure needs are copied, in the order that the
            // table type is expected to take them. Only column 0 of the uploaded table is passed
            // as the master ids.
            DataTable dtTplDetails = dsTemplateDetailsRef.Tables[0]
                .DefaultView.ToTable(false, "BaseTable", "BaseTableColumn", "ColumnName", "CriteriaClause");

            // This call uses the SqlClient connection string, not the ODBC connection held in
            // conUrl.
            using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]))
            using (SqlCommand sqlCmd = new SqlCommand("dbo.usp_GetOldValues_Bulk", sqlCon))
            {
                sqlCmd.CommandType = CommandType.StoredProcedure;
                SqlParameter paramIds = sqlCmd.Parameters.AddWithValue("@MasterIds", dtMasterIds);
                paramIds.SqlDbType = SqlDbType.Structured; paramIds.TypeName = "dbo.TT_MasterIds";
                SqlParameter paramDets = sqlCmd.Parameters.AddWithValue("@TemplateDetails", dtTplDetails);
                paramDets.SqlDbType = SqlDbType.Structured; paramDets.TypeName = "dbo.TT_TemplateDetails";
                sqlCmd.Parameters.AddWithValue("@PrimaryTableColumn", strPrimaryBaseTableColumnName);
                sqlCmd.Parameters.AddWithValue("@TemplateId", TemplateId);
                // A timeout of zero lets the procedure run without a time limit.
                sqlCmd.CommandTimeout = 0;
                SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCmd);
                // The procedure's result columns are matched by name to the four predefined
                // columns. Fill opens and closes the connection itself.
                sqlAdapter.Fill(dtTemplateDetails);
            }
            return dtTemplateDetails;
        }
        /// <summary>
        /// Removes at most one trailing comma and changes the builder in place as well as returning
        /// its text. "1,2,," becomes "1,2,".
        /// </summary>
        private static string RemoveTrailingComma(StringBuilder sb)
        {
            if (sb.Length > 0 && sb[sb.Length - 1] == ',')
            {
                sb.Length = sb.Length - 1;
            }
            return sb.ToString();
        }
        /// <summary>
        /// Null and empty input are returned unchanged. Any other input has each single quote
        /// doubled for use inside a SQL string literal, so it's becomes it''s.
        /// </summary>
        private static string SafeSql(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            return input.Replace("'", "''");
        }

        /// <summary>
        /// Parsing and reformatting with the invariant culture turns " 42 " into "42" and "+7" into
        /// "7". Text that is not an integer throws FormatException, and a value outside the Int32
        /// range throws OverflowException.
        /// </summary>
        private static string ToSqlInteger(string input)
        {
            return int.Parse(input, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture)
                .ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sends the whole customer-link table to PrIMP_BulkUpdate_CustomerLink in a single call,
        /// as a table-valued parameter.
        /// </summary>
        private void BulkUpdate_CustomerLink(DataTable dtCustomerLink)
        {
            try
            {
                // The IP address comes from the request headers here, not from the IPAddress
                // session value that the audit methods use.
                string strSystemIP = GetClientIPAddress();
                using (SqlConnection objSqlConnection = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]))
                {
                    using (SqlCommand objSqlCommand = new SqlCommand("[dbo].[PrIMP_BulkUpdate_CustomerLink]", objSqlConnection))
                    {
                        objSqlCommand.CommandType = CommandType.StoredProcedure;
                        SqlParameter tvparam = new SqlParameter();
                        tvparam.ParameterName = "@Data";
                        tvparam.SqlDbType = SqlDbType.Structured;
                        tvparam.TypeName = "dbo.table_IMP_BulkUpdate_CustomerLink";
                        tvparam.Value = dtCustomerLink;
                        // A missing UserId in the session is sent as a null value.
                        objSqlCommand.Parameters.AddWithValue("@UserId", (string)Session["UserId"]);
                        objSqlCommand.Parameters.AddWithValue("@UpdatedThrough", "CustomerCreationCSV");
                        objSqlCommand.Parameters.AddWithValue("@SystemIP", strSystemIP);
                        objSqlCommand.Parameters.Add(tvparam);
                        objSqlCommand.CommandTimeout = 0;
                        // ExecuteNonQuery needs an open connection, unlike the adapter Fill calls
                        // above, so the connection is opened explicitly. The using blocks close it
                        // again.
                        objSqlConnection.Open();
                        objSqlCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlException ex)
            {
                // Any failure is logged and recorded in strErrorMsg instead of being thrown.
                // Callers learn of the failure only through that field.
                strErrorMsg = "Error while Bulk Update Customer Link. Please contact the administrator.";
                exp.WriteToLog("SelsalixMasterTemplateImporting page, BulkUpdate_CustomerLink()", ex.ToString());
            }
            catch (Exception ex)
            {
                strErrorMsg = "Error while Bulk Update Customer Link. Please contact the administrator.";
                exp.WriteToLog("SelsalixMasterTemplateImporting page, BulkUpdate_CustomerLink()", ex.ToString());
            }
        }

        /// <summary>
        /// Uses HttpContext.Current, so it works only while a request is being processed.
        /// </summary>
        public static string GetClientIPAddress()
        {
            string ipAddress = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (!string.IsNullOrEmpty(ipAddress))
            {
                // A forwarded header can list several hops. The first entry is returned, so "A, B"
                // yields A.
                string[] addresses = ipAddress.Split(',');
                if (addresses.Length > 0)
                {
                    return addresses[0].Trim();
                }
            }

            // Without a forwarded header, the address of the direct connection is used, with
            // UserHostAddress as the last fallback.
            ipAddress = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

            if (string.IsNullOrEmpty(ipAddress))
            {
                ipAddress = System.Web.HttpContext.Current.Request.UserHostAddress;
            }

            return ipAddress;
        }
    }

}
