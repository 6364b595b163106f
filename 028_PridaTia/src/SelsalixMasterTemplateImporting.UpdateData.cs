/*
 * Imports uploaded master data into the database tables that a template describes. UpdateData
 * first reads template metadata on conUrl to decide which columns may be written and which key
 * column identifies each table. It then builds the import DataSet through CreateImportData and
 * copies relation values between its tables. Next it opens conn with one transaction and writes
 * each import table in turn: several named tables have their own upsert logic, and every other
 * table is written either as per-row SQL text or through a staging temp table and a MERGE,
 * depending on the selected update mode. Audit data is gathered along the way, the transaction is
 * committed, and template post-process commands run afterwards outside it.
 */
using CustomerPriceListSubmission;
using Ionic.Zip;
using PasswordPolicyCL;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace PridaTia
{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
    {
        /// <summary>
        /// Shared command field that UpdateData reassigns for each metadata and post-process query,
        /// so after a call it holds whichever command was built last.
        /// </summary>
        OdbcCommand odbcCommand = new OdbcCommand();
        /// <summary>
        /// Returns true when the import data has been written and committed. DtData holds the
        /// uploaded rows and TemplateId selects the template's SelsalixTemplateDetails and
        /// SelsalixMasterRelation rows. strColumnNameId must be a comma-terminated list of template
        /// detail ids such as "12,15,", because its last character is cut off unconditionally.
        /// </summary>
        public bool UpdateData(DataTable DtData, string TemplateId, string strColumnNameId)
        {
            // Becomes the method's result; every assignment after this one sets it to false, and
            // each of them sits on a failure path.
            bool blnTransaction = true;
            string strQuery = string.Empty;
            string strOutlet = string.Empty;
            string strOutletClassesfication = string.Empty;
            string strLocationStatus = string.Empty;
            string strState = string.Empty;
            string strAudit = string.Empty;
            string strOutlet1 = string.Empty;
            string strOutlet2 = string.Empty;
            string strOutlet3 = string.Empty;
            string linkId = string.Empty;
            DataSet dsImportData = new DataSet();
            int memberId = 0;
            // n counts the passes of the relation loop, the write loop and the post-process loop,
            // and passCount keeps that count so each phase can restart from it. n is set to 1
            // below, so each loop runs exactly once.
            int n = 0, passCount = 0;
            // Reported as the RowNo column of the issue entry added when the write phase fails.
            int row = 0;

            // Only rows are cleared, so the four Add calls that follow expect dtIssue to start
            // without these columns. Adding a name it already has makes DataColumnCollection throw
            // DuplicateNameException, and these calls run before the try block.
            dtIssue.Rows.Clear();
            dtIssue.Columns.Add("Action");
            dtIssue.Columns.Add("RowNo");
            dtIssue.Columns.Add("ColumnName");
            dtIssue.Columns.Add("Error");
            // command and conn are page fields. conn becomes the write connection that carries the
            // transaction, separate from conUrl, which serves the metadata reads.
            command = new OdbcCommand();
            DateTime dt;
            OdbcTransaction transaction = null;
            conn = new OdbcConnection();
            // The write connection uses the same configuration key as the getdate() lookup below.
            conn.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            string strHierChild = string.Empty;
            DataTable dtTableCols = new DataTable();
            DataTable dtAuditRequiredCols = new DataTable();
            // Collects one row per audited value, added positionally in this column order: key
            // column, key value, table, column (or group value), new value, an empty old value,
            // and a SELECT that reads the current value. The table goes to
            // CreateSelsalixAuditLogEntries just before the commit.
            dtAuditRequiredCols.Columns.Add("PrimaryKeyColumn");
            dtAuditRequiredCols.Columns.Add("PrimaryKeyValue");
            dtAuditRequiredCols.Columns.Add("TableName");
            dtAuditRequiredCols.Columns.Add("ColumnName");
            dtAuditRequiredCols.Columns.Add("NewValue");
            dtAuditRequiredCols.Columns.Add("OldValue");
            dtAuditRequiredCols.Columns.Add("Query");
            // Gets a CustomerId column only in customer-master update mode. The write phase checks
            // for that column to decide whether to collect customer ids for SaveDataPCustomer.
            dtCustomerData = new DataTable();
            DataTable dtOutletMapping = new DataTable();
            // Buffers route-outlet pairs from the ROUTEOUTLETMASTER import table so they can be
            // merged in one statement after that table's rows have been read.
            dtOutletMapping.Columns.Add("OutletId", typeof(string));
            dtOutletMapping.Columns.Add("RouteId", typeof(string));
            // Audit INSERTs from the named-table branches accumulate here and are sent as one
            // batch at the end of each write pass. 256000 is only the starting capacity; the
            // builder grows as needed.
            var auditLogBatch = new StringBuilder(256000);
            // The session and user ids pass through SafeSql once here. They are reused in every
            // audit entry and in the InsertedBy, UpdatedBy and EditedBy values of the built SQL.
            string safeSessionId = SafeSql(Session.SessionID);
            string userId = (string)Session["UserId"];
            string safeUserId = SafeSql(userId);

            try
            {
                // conUrl is opened only when it is not already open. It carries the template
                // metadata reads and is closed in the inner finally block.
                if (conUrl.State != ConnectionState.Open)
                {
                    conUrl.Open();
                }

                // The mode follows the selected radio item's text. "CUSTOMERMASTER UPDATE",
                // compared after ToUpper, uses getOldValues1 here and the per-row SQL path later;
                // any other item uses getOldValues here and the staging-table path later. The
                // returned dtTableCols is kept for CreateSelsalixAuditLogEntries.
                if (rblUpdateMaster.SelectedItem.ToString().ToUpper() == "CUSTOMERMASTER UPDATE")
                {
                    dtCustomerData.Columns.Add("CustomerId", typeof(string));
                    dtTableCols = getOldValues1(DtData, rblUpdateMaster.SelectedValue, strColumnNameId);
                }
                else
                {
                    dtTableCols = getOldValues(DtData, rblUpdateMaster.SelectedValue, strColumnNameId);
                }
                // The timestamp comes from the database server through "select getdate()", so the
                // LastEditDate and UpdatedOn values written later follow the server clock, not the
                // web server's.
                dt = Convert.ToDateTime(objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select getdate()"));
                // Drops the trailing comma, so "12,15," becomes "12,15" and splits into "12" and
                // "15". An empty strColumnNameId makes Substring throw, and the outer catch turns
                // that into a false result.
                string newStrTemp1 = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
                string[] dfd = newStrTemp1.Split(',');
                if (dfd.Length > 0)
                {
                    // Each id is escaped with SafeSql and quoted, giving an IN list such as
                    // '12','15' for looking up each chosen detail's base-table column.
                    StringBuilder dfor1 = new StringBuilder();
                    for (int i = 0; i < dfd.Length; i++)
                    {
                        if (dfor1.Length > 0) dfor1.Append(",");
                        dfor1.Append("'").Append(SafeSql(dfd[i])).Append("'");
                    }
                    strQuery = "SELECT Id, BaseTableColumn FROM SelsalixTemplateDetails WHERE Id IN (" + dfor1.ToString() + ")";
                    odbcCommand = new OdbcCommand(strQuery, conUrl);
                    DataTable dbrd = new DataTable();
                    new OdbcDataAdapter(odbcCommand).Fill(dbrd);
                    StringBuilder asdfg = new StringBuilder();
                    // Joins the BaseTableColumn names of the chosen detail ids with commas. The
                    // result is the set of columns the generic write paths are allowed to set.
                    foreach (DataRow dr in dbrd.Rows)
                    {
                        if (asdfg.Length > 0) asdfg.Append(",");
                        asdfg.Append(dr["BaseTableColumn"].ToString());
                    }
                    strHierChild = asdfg.ToString();
                }
                // Wrapping in commas lets later checks match a whole name with
                // Contains("AREAID,"). For example, "Name,Phone" becomes ",NAME,PHONE,", and an
                // empty list becomes ",,".
                strHierChild = "," + strHierChild.ToUpper() + ",";

                // Looks up the id of the template's visible primary column. this.strQuery is the
                // page field, not the local strQuery declared above.
                this.strQuery = "select id from SelsalixTemplateDetails where TemplateMasterId=? and Visible=? and IsPrimary=?";
                odbcCommand = new OdbcCommand(this.strQuery, conUrl);
                // ODBC parameters bind by position to the ? markers, so these three must stay in
                // the same order as TemplateMasterId, Visible and IsPrimary in the SQL.
                odbcCommand.Parameters.Add(new OdbcParameter("Id", OdbcType.Int)).Value = TemplateId;
                odbcCommand.Parameters.Add(new OdbcParameter("Visible", OdbcType.Int)).Value = 1;
                odbcCommand.Parameters.Add(new OdbcParameter("IsPrimary", OdbcType.Int)).Value = 1;

                // A found primary id is appended after the existing trailing comma: "12,15," plus
                // "7" gives "12,15,7". With no primary column the trailing comma is removed
                // instead, so either way the list no longer ends in a comma when it is split.
                string strValue = Convert.ToString(odbcCommand.ExecuteScalar());
                if (strValue != "")
                {
                    strColumnNameId += strValue;
                }
                else
                {
                    strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
                }
                // cm and odbcCommand end up as the same command object. TemplateMasterId is added
                // first because it binds to the first ? in the query built below, ahead of
                // whatever NewMethodInclause writes into queryParam for the IN list.
                odbcCommand = cm = new OdbcCommand();
                odbcCommand.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                query = new StringBuilder();
                queryParam = new StringBuilder();
                string[] SplitIdNew = strColumnNameId.Split(',');
                NewMethodInclause(queryParam, SplitIdNew, "id", OdbcType.VarChar);
                // Reads every detail row of the template whose id is in the list, ordered by
                // Sequence. This table drives CreateImportData.
                query.AppendLine(" select * from SelsalixTemplateDetails where TemplateMasterId=? and id in(");
                query.AppendLine(queryParam.ToString().TrimEnd(','));
                query.AppendLine(") order by Sequence ");
                odbcCommand.CommandText = query.ToString();
                odbcCommand.Connection = conUrl;
                GloballyDa = new OdbcDataAdapter(odbcCommand);
                DataSet DdsColumnName = new DataSet();
                GloballyDa.Fill(DdsColumnName);

                // The tables of the DataSet returned by CreateImportData are looked up by
                // target-table name throughout the rest of the method. A null result skips the
                // write phase and reports a file error at the end.
                dsImportData = CreateImportData(DdsColumnName.Tables[0], DtData, TemplateId);
                // Template columns grouped under AREA or BRANCH make AreaId or BranchId writable
                // even when they were not among the chosen ids. The comma-wrapped check keeps each
                // name from being appended twice.
                DataRow[] rows1 = DdsColumnName.Tables[0].Select("GroupId = 'AREA' OR GroupId = 'BRANCH'");
                if (rows1.Length > 0)
                {
                    foreach(DataRow dr in rows1)
                    {
                        if (dr["GroupId"].ToString().ToUpper() == "AREA" && !strHierChild.Contains("AREAID,"))
                            strHierChild += "AREAID,";
                        else if (dr["GroupId"].ToString().ToUpper() == "BRANCH" && !strHierChild.Contains("BRANCHID,"))
                            strHierChild += "BRANCHID,";
                    }
                }
                if (dsImportData != null)
                {
                    n = 1;
                    passCount = n;

                    DataTable dtImportTables;
                    DataView dataView;
                    DataTable table;
                    // With n set to 1 this relation pass runs once. passCount holds the same count
                    // for the write and post-process loops.
                    for (; n > 0; n--)
                    {
                        // DefineSequence supplies the processing order. Sorting its view on SeqNo
                        // and copying it with ToTable gives the table names, in that order, in
                        // column 1.
                        dtImportTables = DefineSequence(dsImportData);
                        dataView = dtImportTables.DefaultView;
                        dataView.Sort = "SeqNo";
                        table = dataView.ToTable();
                        // CreateRelations supplies the relation rows filtered per table below by
                        // RefrenceTable and TemplateId.
                        DataTable dtMasterRelation = CreateRelations();

                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            strOutlet = table.Rows[i][1].ToString().ToUpper();
                            // For these three master tables, the existing UserId of each imported
                            // Id is read in one query and written back into the row, so rows keep
                            // the user record they already link to.
                            if (strOutlet == "CUSTOMERMASTER" || strOutlet == "DISTRIBUTORMASTER" || strOutlet == "SUPPLIERMASTER")
                            {
                                // The Ids of all rows of the table are collected into one quoted,
                                // SafeSql-escaped IN list, so a single round trip serves the whole
                                // table.
                                int book_countId = dsImportData.Tables[strOutlet].Rows.Count;
                                if (book_countId > 0)
                                {
                                    StringBuilder cusQry = new StringBuilder();
                                    for (int j = 0; j < book_countId; j++)
                                    {
                                        if (cusQry.Length > 0)
                                            cusQry.Append(",");
                                        cusQry.Append("'").Append(SafeSql(dsImportData.Tables[strOutlet].Rows[j]["ID"].ToString())).Append("'");
                                    }

                                    // At this point strOutlet is one of the three names checked
                                    // above, so the FROM clause names one of those fixed tables.
                                    strQuery = "SELECT Id, UserId FROM " + strOutlet + " WHERE Id IN (" + cusQry.ToString() + ")";
                                    odbcCommand = new OdbcCommand(strQuery, conUrl);
                                    DataTable cusDt = new DataTable();
                                    new OdbcDataAdapter(odbcCommand).Fill(cusDt);
                                    // The map ignores case in the Id, so an imported Id that
                                    // differs from the stored one only in letter case still finds
                                    // its UserId.
                                    var cusMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                                    foreach (DataRow r in cusDt.Rows)
                                    {
                                        cusMap[r["Id"].ToString()] = r["UserId"].ToString();
                                    }

                                    for (int j = 0; j < book_countId; j++)
                                    {
                                        string custId = dsImportData.Tables[strOutlet].Rows[j]["ID"].ToString();
                                        string userIdStr;
                                        // Ids with no database match, or with an empty UserId,
                                        // fall back to 0 and are stored as fifteen zeros. A found
                                        // UserId "42" is stored as "000000000000042". A
                                        // non-numeric UserId makes Convert.ToInt32 throw, which
                                        // ends the import through the outer catch.
                                        memberId = 0;
                                        if (cusMap.TryGetValue(custId, out userIdStr) && userIdStr != "")
                                        {
                                            memberId = Convert.ToInt32(userIdStr);
                                        }
                                        dsImportData.Tables[strOutlet].Rows[j]["USERID"] = memberId.ToString().Trim().PadLeft(15, '0');
                                        // USERMASTER row j receives the same padded id as master
                                        // row j. The two tables must therefore list matching rows
                                        // in the same order, and USERMASTER needs at least as many
                                        // rows.
                                        if (dsImportData.Tables.Contains("USERMASTER"))
                                        {
                                            dsImportData.Tables["USERMASTER"].Rows[j]["ID"] = memberId.ToString().Trim().PadLeft(15, '0');
                                        }
                                    }
                                }
                            }

                            // Case-insensitive matching lets the upper-cased strOutlet match
                            // RefrenceTable values stored in any letter case. TemplateId is
                            // compared as text in the filter.
                            dtMasterRelation.CaseSensitive = false;
                            DataRow[] rows = dtMasterRelation.Select("RefrenceTable = '" + strOutlet + "' AND TemplateId ='" + TemplateId + "'");
                            if (rows != null && rows.Length > 0)
                            {
                                for (int j = 0; j < rows.Length; j++)
                                {
                                    strOutlet1 = rows[j]["BaseTable"].ToString();
                                    strOutlet2 = rows[j]["BaseTableColumn"].ToString();
                                    strOutlet3 = rows[j]["RefrenceTable"].ToString();
                                    strOutletClassesfication = rows[j]["ReferenceColumn"].ToString();
                                    // When isUserAreamappingUpdate is set, the relation from
                                    // USERMASTER.AreaId to USERAREAMAPPING.UserAreaId is skipped,
                                    // leaving UserAreaId as imported.
                                    if(isUserAreamappingUpdate && strOutlet1.ToUpper() == "USERMASTER" && strOutlet2.ToUpper()=="AREAID" && strOutlet3.ToUpper() == "USERAREAMAPPING" && strOutletClassesfication.ToUpper()=="USERAREAID")
                                    {
                                        continue;
                                    }
                                    if(dsImportData.Tables.Contains(strOutlet1))
                                    {
                                        // For each relation, the base table's BaseTableColumn
                                        // value is looked up by SrNo and copied into the reference
                                        // table's ReferenceColumn on the row with the same SrNo.
                                        // Example: a base row with SrNo 3 and AreaId 44 sets
                                        // ReferenceColumn to 44 on the reference row whose SrNo is
                                        // 3.
                                        DataView view = new DataView(dsImportData.Tables[strOutlet1]);
                                        Dictionary<string, string> dictMem = new Dictionary<string, string>();
                                        // The distinct (SrNo, column) pairs become the lookup. If
                                        // one SrNo carries two different values, dictMem.Add
                                        // throws on the second; a reference SrNo with no base row
                                        // makes the indexer throw KeyNotFoundException. Either
                                        // case ends the import through the outer catch.
                                        DataTable distinctValues = view.ToTable(true, "SrNo", strOutlet2);
                                        for (int l = 0; l < distinctValues.Rows.Count; l++)
                                        {
                                            dictMem.Add(distinctValues.Rows[l]["SrNo"].ToString(), distinctValues.Rows[l][1].ToString());
                                        }
                                        // The loop bound uses strOutlet's row count while the
                                        // writes go to strOutlet3. The relation filter above makes
                                        // the two names refer to the same table, ignoring case.
                                        for (int l = 0; l < dsImportData.Tables[strOutlet].Rows.Count; l++)
                                        {
                                            strLocationStatus = dsImportData.Tables[strOutlet3].Rows[l]["SrNo"].ToString();
                                            dsImportData.Tables[strOutlet3].Rows[l][strOutletClassesfication] = dictMem[strLocationStatus];
                                        }
                                    }
                                }

                            }
                        }
                        // Marks every row unchanged after the relation values have been filled in.
                        dsImportData.AcceptChanges();
                    }
                    try
                    {
                        // Single DB connection and transaction with batched statements
                        n = passCount;
                        // Every write from here shares conn and this one transaction, so a failure
                        // before the commit rolls back all tables together. ReadUncommitted lets
                        // the lookups inside it read rows that other sessions have not committed.
                        conn.Open();
                        transaction = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                        // Maps each base table to its key column for this template. If a table
                        // appears in several relations, the last row read wins.
                        strQuery = "SELECT BaseTable, BaseTableColumn FROM SelsalixMasterRelation WHERE templateid=?";
                        command = new OdbcCommand(strQuery, conn, transaction);
                        command.CommandTimeout = 0;
                        command.Parameters.Add(new OdbcParameter("templateid", OdbcType.Int)).Value = TemplateId;
                        DataTable baseTableMap = new DataTable();
                        new OdbcDataAdapter(command).Fill(baseTableMap);
                        var baseTableLookup = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (DataRow r in baseTableMap.Rows)
                            baseTableLookup[r["BaseTable"].ToString()] = r["BaseTableColumn"].ToString();

                        // Maps reference tables to their reference columns, used as the key when a
                        // table is not a base table.
                        strQuery = "SELECT refrenceTable, referenceColumn FROM SelsalixMasterRelation WHERE templateid=?";
                        command = new OdbcCommand(strQuery, conn, transaction);
                        command.CommandTimeout = 0;
                        command.Parameters.Add(new OdbcParameter("templateid", OdbcType.Int)).Value = TemplateId;
                        DataTable refTableMap = new DataTable();
                        new OdbcDataAdapter(command).Fill(refTableMap);
                        var refTableLookup = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (DataRow r in refTableMap.Rows)
                            refTableLookup[r["refrenceTable"].ToString()] = r["referenceColumn"].ToString();

                        // Fetch primary template column once
                        strQuery = "SELECT BaseTableColumn FROM SelsalixTemplateDetails WHERE TemplateMasterId=? AND Visible=? AND IsPrimary=?";
                        command = new OdbcCommand(strQuery, conn, transaction);
                        command.CommandTimeout = 0;
                        command.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                        command.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;
                        command.Parameters.Add(new OdbcParameter("IsPrimary", OdbcType.Bit)).Value = 1;
                        // The template's primary column is the fallback key for tables found in
                        // neither map.
                        string primaryTemplateCol = Convert.ToString(command.ExecuteScalar());
                        // Date and editor columns receive this text in MM/dd/yyyy HH:mm:ss form,
                        // so the target columns must accept month-first dates.
                        string currentDateTemp = dt.ToString("MM/dd/yyyy HH:mm:ss");

                        // One write pass per relation pass; each pass walks the import tables in
                        // DataSet order, not in the SeqNo order used above.
                        for (; n > 0; n--)
                        {
                            for (int k = 0; k < dsImportData.Tables.Count; k++)
                            {
                                string tableName = dsImportData.Tables[k].TableName;
                                string tableNameUpper = tableName.ToUpper();

                                string templateColName = string.Empty;
                                // The key column is the table's BaseTableColumn when it is a base
                                // table, otherwise its referenceColumn, otherwise the template's
                                // primary column. A blank value falls through to the next choice.
                                if (baseTableLookup.TryGetValue(tableName, out string btVal) && !string.IsNullOrWhiteSpace(btVal))
                                    templateColName = btVal;
                                else if (refTableLookup.TryGetValue(tableName, out string rtVal) && !string.IsNullOrWhiteSpace(rtVal))
                                    templateColName = rtVal;
                                if (string.IsNullOrWhiteSpace(templateColName))
                                    templateColName = primaryTemplateCol;

                                int rowCount = dsImportData.Tables[k].Rows.Count;
                                // Empty tables are skipped, so every branch below can assume at
                                // least one row.
                                if (rowCount == 0) continue;

                                // This check is separate from the branch chain below, so
                                // CUSTOMERMASTER rows are still written by the generic branch.
                                // Their ids are collected only when dtCustomerData has the
                                // CustomerId column, that is in customer-master update mode.
                                if (tableNameUpper == "CUSTOMERMASTER" && dtCustomerData.Columns.Contains("CustomerId"))
                                {
                                    for (int j = 0; j < rowCount; j++)
                                        dtCustomerData.Rows.Add(dsImportData.Tables[k].Rows[j]["Id"].ToString());
                                }

                                // Each imported route that also appears in the ROUTEAREAMAPPING
                                // import table has its current mappings moved out before the new
                                // mappings are written. ROUTEMASTER itself then falls through to
                                // the generic branch. The new mappings survive only if ROUTEMASTER
                                // comes before ROUTEAREAMAPPING in dsImportData.Tables.
                                if (tableNameUpper == "ROUTEMASTER" && dsImportData.Tables.Contains("ROUTEAREAMAPPING"))
                                {
                                    var routeIds = new HashSet<string>();
                                    for (int cj = 0; cj < rowCount; cj++)
                                    {
                                        string rid = dsImportData.Tables[k].Rows[cj]["Id"].ToString().Trim();
                                        DataRow[] cr = dsImportData.Tables["ROUTEAREAMAPPING"].Select("RouteID='" + rid + "'");
                                        if (cr.Length > 0) routeIds.Add(rid);
                                    }
                                    // The INSERT ... SELECT runs before the DELETE in the same
                                    // batch, so the history captures exactly the rows being
                                    // removed. It uses InsertDate as FromDate and the server time
                                    // as DeletedOn.
                                    if (routeIds.Count > 0)
                                    {
                                        string idsIn = string.Join(",", routeIds.Select(rid => "'" + SafeSql(rid) + "'"));
                                        StringBuilder rmBatch = new StringBuilder();
                                        rmBatch.Append("INSERT INTO RouteAreaMappingHistory (RouteMasterID, RouteAreaID, InsertedBy, FromDate, DeletedOn) ");
                                        rmBatch.Append("SELECT RouteId, RouteAreaID,'").Append(safeUserId).Append("', InsertDate, GETDATE() ");
                                        rmBatch.Append("FROM ROUTEAREAMAPPING WHERE RouteId IN (").Append(idsIn).Append("); ");
                                        rmBatch.Append("DELETE FROM RouteAreaMapping WHERE RouteId IN (").Append(idsIn).Append(");");
                                        command = new OdbcCommand(rmBatch.ToString(), conn, transaction);
                                        command.CommandTimeout = 0;
                                        command.ExecuteNonQuery();
                                    }
                                }

                                // CUSTOMERLINK rows name their targets in one of two forms. An
                                // empty ID means DistributorId and Code hold pipe-separated lists
                                // that pair up by position; otherwise ID holds pipe-separated link
                                // ids. Both forms set TargetId and IsLinkUpdated through a
                                // temp-table join.
                                if (tableNameUpper == "CUSTOMERLINK")
                                {
                                    DataTable tmpTbl = new DataTable();
                                    tmpTbl.Columns.Add("DistributorId", typeof(string));
                                    tmpTbl.Columns.Add("Code", typeof(string));
                                    tmpTbl.Columns.Add("TargetId", typeof(string));
                                    DataTable idTargetTbl = new DataTable();
                                    idTargetTbl.Columns.Add("LinkId", typeof(int));
                                    idTargetTbl.Columns.Add("TargetId", typeof(string));
                                    for (int j = 0; j < rowCount; j++)
                                    {
                                        linkId = dsImportData.Tables[k].Rows[j]["ID"].ToString().Trim();
                                        strState = dsImportData.Tables[k].Rows[j]["TargetId"].ToString();
                                        if (linkId == "")
                                        {
                                            // Each DistributorId/Code pair becomes one row, with
                                            // the distributor padded to 15 characters. Example:
                                            // DistributorId "12|345", Code "A|B" and TargetId "T"
                                            // give ("000000000000012","A","T") and
                                            // ("000000000000345","B","T"). Fewer codes than
                                            // distributors makes cstCD[t] throw and rolls back the
                                            // transaction.
                                            string[] cstSD = dsImportData.Tables[k].Rows[j]["DistributorId"].ToString().Split('|');
                                            string[] cstCD = dsImportData.Tables[k].Rows[j]["Code"].ToString().Split('|');
                                            for (int t = 0; t < cstSD.Length; t++)
                                            {
                                                tmpTbl.Rows.Add(cstSD[t].ToString().PadLeft(15, '0'), cstCD[t].ToString(), strState);
                                                strAudit = "SelsalixMasterTemplateImporting:Update CUSTOMERLINK set TargetId=" + strState + ",IsLinkUpdated=1 where DistributorId=" + cstSD[t].ToString().PadLeft(15, '0') + " and Code=" + cstCD[t].ToString();
                                                AppendAuditEntry(auditLogBatch, safeSessionId, safeUserId, strAudit);
                                            }
                                        }
                                        else
                                        {
                                            // Empty pieces are skipped, so "5||9" updates links 5
                                            // and 9. A non-numeric piece makes Convert.ToInt32
                                            // throw, which rolls back the whole transaction
                                            // through the catch below.
                                            string[] ids = linkId.Split('|');
                                            for (int t = 0; t < ids.Length; t++)
                                            {
                                                if (ids[t] != "")
                                                {
                                                    idTargetTbl.Rows.Add(Convert.ToInt32(ids[t]), strState);
                                                    strAudit = "SelsalixMasterTemplateImporting:Update CUSTOMERLINK set TargetId=" + strState + ",IsLinkUpdated=1 where ID=" + ids[t];
                                                    AppendAuditEntry(auditLogBatch, safeSessionId, safeUserId, strAudit);
                                                }
                                            }
                                        }
                                    }
                                    // Each filled table goes to ExecuteTempTableUpdate with a temp
                                    // table name, its column definitions, the rows, the column
                                    // order and an UPDATE that joins CUSTOMERLINK to that temp
                                    // table. The code-based join matches DistributorId and Code;
                                    // the id-based join matches ID.
                                    if (tmpTbl.Rows.Count > 0)
                                        ExecuteTempTableUpdate(conn, transaction, "#CLTemp",
                                            "DistributorId VARCHAR(100), Code VARCHAR(100), TargetId VARCHAR(100)",
                                            tmpTbl, new[] { "DistributorId", "Code", "TargetId" },
                                            "UPDATE CL SET CL.TargetId = T.TargetId, CL.IsLinkUpdated = 1 FROM CUSTOMERLINK CL INNER JOIN #CLTemp T ON CL.DistributorId = T.DistributorId AND CL.Code = T.Code");
                                    if (idTargetTbl.Rows.Count > 0)
                                        ExecuteTempTableUpdate(conn, transaction, "#CLIdTemp",
                                            "LinkId INT, TargetId VARCHAR(100)",
                                            idTargetTbl, new[] { "LinkId", "TargetId" },
                                            "UPDATE CL SET CL.TargetId = T.TargetId, CL.IsLinkUpdated = 1 FROM CUSTOMERLINK CL INNER JOIN #CLIdTemp T ON CL.ID = T.LinkId");
                                }
                                else if (tableNameUpper == "SUPPLIERLINK")
                                {
                                    // SUPPLIERLINK takes the same two input forms and temp-table
                                    // updates as CUSTOMERLINK, applied to SUPPLIERLINK with its
                                    // own temp table names.
                                    DataTable supTbl = new DataTable();
                                    supTbl.Columns.Add("DistributorId", typeof(string));
                                    supTbl.Columns.Add("Code", typeof(string));
                                    supTbl.Columns.Add("TargetId", typeof(string));
                                    DataTable supIdTbl = new DataTable();
                                    supIdTbl.Columns.Add("LinkId", typeof(int));
                                    supIdTbl.Columns.Add("TargetId", typeof(string));
                                    for (int j = 0; j < rowCount; j++)
                                    {
                                        linkId = dsImportData.Tables[k].Rows[j]["ID"].ToString().Trim();
                                        strState = dsImportData.Tables[k].Rows[j]["TargetId"].ToString();
                                        if (linkId == "")
                                        {
                                            // Distributor and code lists pair up by position, and
                                            // the distributor is padded to 15 characters. A
                                            // shorter code list makes spCD[t] throw.
                                            string[] spSD = dsImportData.Tables[k].Rows[j]["DistributorId"].ToString().Split('|');
                                            string[] spCD = dsImportData.Tables[k].Rows[j]["Code"].ToString().Split('|');
                                            for (int t = 0; t < spSD.Length; t++)
                                            {
                                                supTbl.Rows.Add(spSD[t].ToString().PadLeft(15, '0'), spCD[t].ToString(), strState);
                                                strAudit = "SelsalixMasterTemplateImporting:Update SUPPLIERLINK set TargetId=" + strState + ",IsLinkUpdated=1 where DistributorId=" + spSD[t].ToString().PadLeft(15, '0') + " and Code=" + spCD[t].ToString();
                                                AppendAuditEntry(auditLogBatch, safeSessionId, safeUserId, strAudit);
                                            }
                                        }
                                        else
                                        {
                                            string[] ids = linkId.Split('|');
                                            for (int t = 0; t < ids.Length; t++)
                                            {
                                                if (ids[t] != "")
                                                {
                                                    supIdTbl.Rows.Add(Convert.ToInt32(ids[t]), strState);
                                                    strAudit = "SelsalixMasterTemplateImporting:Update SUPPLIERLINK set TargetId=" + strState + ",IsLinkUpdated=1 where ID=" + ids[t];
                                                    AppendAuditEntry(auditLogBatch, safeSessionId, safeUserId, strAudit);
                                                }
                                            }
                                        }
                                    }
                                    if (supTbl.Rows.Count > 0)
                                        ExecuteTempTableUpdate(conn, transaction, "#SLTemp",
                                            "DistributorId VARCHAR(100), Code VARCHAR(100), TargetId VARCHAR(100)",
                                            supTbl, new[] { "DistributorId", "Code", "TargetId" },
                                            "UPDATE SL SET SL.TargetId = T.TargetId, SL.IsLinkUpdated = 1 FROM SUPPLIERLINK SL INNER JOIN #SLTemp T ON SL.DistributorId = T.DistributorId AND SL.Code = T.Code");
                                    if (supIdTbl.Rows.Count > 0)
                                        ExecuteTempTableUpdate(conn, transaction, "#SLIdTemp",
                                            "LinkId INT, TargetId VARCHAR(100)",
                                            supIdTbl, new[] { "LinkId", "TargetId" },
                                            "UPDATE SL SET SL.TargetId = T.TargetId, SL.IsLinkUpdated = 1 FROM SUPPLIERLINK SL INNER JOIN #SLIdTemp T ON SL.ID = T.LinkId");
                                }
                                else if (tableNameUpper == "CUSTOMERDIVISIONSALESMAN")
                                {
                                    // Distinct division and user ids are gathered first, so their
                                    // parent lists and names can each be fetched in one query
                                    // rather than once per row.
                                    var cdsDivIds = new HashSet<string>();
                                    var cdsUserIds = new HashSet<string>();
                                    for (int j = 0; j < rowCount; j++)
                                    {
                                        cdsDivIds.Add(dsImportData.Tables[k].Rows[j]["DivisionId"].ToString());
                                        cdsUserIds.Add(dsImportData.Tables[k].Rows[j]["UserId"].ToString());
                                    }
                                    var cdsParentMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                                    if (cdsDivIds.Count > 0)
                                    {
                                        StringBuilder divValues = new StringBuilder();
                                        // A VALUES row constructor turns the division ids into a
                                        // derived table T(DivId). For each one, the UserCode
                                        // values from dbo.fnGetUserParent are concatenated with
                                        // trailing commas through FOR XML PATH(''). SUBSTRING with
                                        // start 0 and length 4000 keeps at most the first 3999
                                        // characters.
                                        divValues.Append("SELECT DivId, SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(DivId) FOR XML PATH('')),0,4000) AS ParentList ");
                                        divValues.Append("FROM (VALUES ");
                                        bool first = true;
                                        foreach (string divId in cdsDivIds)
                                        {
                                            if (!first) divValues.Append(",");
                                            divValues.Append("('").Append(SafeSql(divId)).Append("')");
                                            first = false;
                                        }
                                        divValues.Append(") AS T(DivId)");
                                        command = new OdbcCommand(divValues.ToString(), conn, transaction);
                                        command.CommandTimeout = 0;
                                        DataTable parentTbl = new DataTable();
                                        new OdbcDataAdapter(command).Fill(parentTbl);
                                        foreach (DataRow r in parentTbl.Rows)
                                        {
                                            // A NULL ParentList, such as FOR XML PATH yields when
                                            // the function returns no rows, is stored as an empty
                                            // string.
                                            cdsParentMap[r["DivId"].ToString()] = r["ParentList"] == DBNull.Value ? "" : r["ParentList"].ToString();
                                        }
                                    }
                                    var cdsUserNameMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                                    if (cdsUserIds.Count > 0)
                                    {
                                        string userIdList = string.Join(",", cdsUserIds.Select(u => "'" + SafeSql(u) + "'"));
                                        strQuery = "SELECT Id, Name FROM usermaster WHERE Id IN (" + userIdList + ")";
                                        command = new OdbcCommand(strQuery, conn, transaction);
                                        command.CommandTimeout = 0;
                                        DataTable userTbl = new DataTable();
                                        new OdbcDataAdapter(command).Fill(userTbl);
                                        foreach (DataRow r in userTbl.Rows)
                                        {
                                            cdsUserNameMap[r["Id"].ToString()] = r["Name"] == DBNull.Value ? "" : r["Name"].ToString();
                                        }
                                    }
                                    // A single SELECT with one OR term per imported row finds
                                    // which (customer, division) pairs already exist. Each row can
                                    // then be sent as an UPDATE or an INSERT without a per-row
                                    // existence query.
                                    StringBuilder cdsCheckSb = new StringBuilder();
                                    cdsCheckSb.Append("SELECT Customerid, DivisionId FROM CUSTOMERDIVISIONSALESMAN WHERE ");
                                    bool firstCheck = true;
                                    for (int j = 0; j < rowCount; j++)
                                    {
                                        string cdsCustId = SafeSql(dsImportData.Tables[k].Rows[j]["CustomerId"].ToString());
                                        string cdsDivId = SafeSql(dsImportData.Tables[k].Rows[j]["DivisionId"].ToString());
                                        if (!firstCheck) cdsCheckSb.Append(" OR ");
                                        cdsCheckSb.Append("(Customerid='").Append(cdsCustId).Append("' AND DivisionId='").Append(cdsDivId).Append("')");
                                        firstCheck = false;
                                    }
                                    command = new OdbcCommand(cdsCheckSb.ToString(), conn, transaction);
                                    command.CommandTimeout = 0;
                                    DataTable existingTbl = new DataTable();
                                    new OdbcDataAdapter(command).Fill(existingTbl);
                                    var cdsExisting = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                                    foreach (DataRow r in existingTbl.Rows)
                                    {
                                        // Keys take the form "customer|division" with both parts
                                        // trimmed. The loop below builds the same form from the
                                        // escaped import values.
                                        cdsExisting.Add(r["Customerid"].ToString().Trim() + "|" + r["DivisionId"].ToString().Trim());
                                    }
                                    StringBuilder cdsSb = new StringBuilder(rowCount * 300);
                                    for (int j = 0; j < rowCount; j++)
                                    {
                                        string cdsC = SafeSql(dsImportData.Tables[k].Rows[j]["CustomerId"].ToString());
                                        string cdsD = SafeSql(dsImportData.Tables[k].Rows[j]["DivisionId"].ToString());
                                        string cdsU = SafeSql(dsImportData.Tables[k].Rows[j]["UserId"].ToString());
                                        // Divisions or users missing from the lookups get an empty
                                        // ParentIdList or Salesman instead of failing.
                                        string cdsIdLst = cdsParentMap.ContainsKey(cdsD) ? SafeSql(cdsParentMap[cdsD]) : "";
                                        string cdsSalesman = cdsUserNameMap.ContainsKey(cdsU) ? SafeSql(cdsUserNameMap[cdsU]) : "";
                                        string cdsLookupKey = cdsC.Trim() + "|" + cdsD.Trim();
                                        // Existing pairs get UserId, ParentIdList and Salesman
                                        // replaced; new pairs are inserted with all five columns.
                                        // Each row adds one audit entry either way, and all
                                        // statements go to ExecuteBatchSql in one call.
                                        if (cdsExisting.Contains(cdsLookupKey))
                                        {
                                            cdsSb.Append("UPDATE CUSTOMERDIVISIONSALESMAN SET UserId='").Append(cdsU).Append("',ParentIdList='").Append(cdsIdLst).Append("',Salesman='").Append(cdsSalesman).Append("' WHERE Customerid='").Append(cdsC).Append("' AND DivisionId='").Append(cdsD).Append("';");
                                            strAudit = "SelsalixMasterTemplateImporting:Update CUSTOMERDIVISIONSALESMAN set UserId=" + cdsU + " where Customerid=" + cdsC + " and DivisionId=" + cdsD;
                                        }
                                        else
                                        {
                                            cdsSb.Append("INSERT INTO CUSTOMERDIVISIONSALESMAN (CustomerId,DivisionId,UserId,ParentIdList,Salesman) VALUES('").Append(cdsC).Append("','").Append(cdsD).Append("','").Append(cdsU).Append("','").Append(cdsIdLst).Append("','").Append(cdsSalesman).Append("');");
                                            strAudit = "SelsalixMasterTemplateImporting:Insert CUSTOMERDIVISIONSALESMAN UserId=" + cdsU + ",Customerid=" + cdsC + ",DivisionId=" + cdsD;
                                        }
                                        AppendAuditEntry(auditLogBatch, safeSessionId, safeUserId, strAudit);
                                    }
                                    if (cdsSb.Length > 0)
                                        ExecuteBatchSql(conn, transaction, cdsSb);
                                }
                                else if (tableNameUpper == "ROUTEOUTLETMASTER")
                                {
                                    // Route-outlet rows are only buffered here. The MERGE after
                                    // the branch chain writes them and logs one audit entry per
                                    // pair.
                                    for (int j = 0; j < rowCount; j++)
                                    {
                                        DataRow routeOutletRow = dtOutletMapping.NewRow();
                                        routeOutletRow["OutletId"] = dsImportData.Tables[k].Rows[j]["OutletId"].ToString();
                                        routeOutletRow["RouteId"] = dsImportData.Tables[k].Rows[j]["RouteId"].ToString();
                                        dtOutletMapping.Rows.Add(routeOutletRow);
                                        strAudit = "SelsalixMasterTemplateImporting:Upsert ROUTEOUTLETMASTER OutletId=" + routeOutletRow["OutletId"] + " RouteId=" + routeOutletRow["RouteId"];
                                        AppendAuditEntry(auditLogBatch, safeSessionId, safeUserId, strAudit);
                                    }
                                }
                                else if (tableNameUpper == "ROUTEAREAMAPPING")
                                {
                                    // Each mapping becomes an IF EXISTS upsert: an existing
                                    // RouteID/RouteAreaID pair has only InsertDate and InsertedBy
                                    // refreshed, and a new pair is inserted. All rows go in one
                                    // batch.
                                    StringBuilder routeAmBatch = new StringBuilder(rowCount * 200);
                                    for (int j = 0; j < rowCount; j++)
                                    {
                                        string routeId = SafeSql(dsImportData.Tables[k].Rows[j]["RouteID"].ToString());
                                        string routeAreaId = SafeSql(dsImportData.Tables[k].Rows[j]["RouteAreaID"].ToString());
                                        routeAmBatch.Append("IF EXISTS (SELECT 1 FROM ROUTEAREAMAPPING WHERE RouteID='").Append(routeId).Append("' AND RouteAreaID='").Append(routeAreaId).Append("') ");
                                        routeAmBatch.Append("BEGIN UPDATE ROUTEAREAMAPPING SET InsertDate=GETDATE(),InsertedBy='").Append(safeUserId).Append("' WHERE RouteID='").Append(routeId).Append("' AND RouteAreaID='").Append(routeAreaId).Append("' END ");
                                        routeAmBatch.Append("ELSE BEGIN INSERT INTO ROUTEAREAMAPPING (RouteID,RouteAreaID,InsertDate,InsertedBy) VALUES('").Append(routeId).Append("','").Append(routeAreaId).Append("',GETDATE(),'").Append(safeUserId).Append("') END;");
                                        strAudit = "SelsalixMasterTemplateImporting:Upsert ROUTEAREAMAPPING RouteID=" + routeId + ",RouteAreaID=" + routeAreaId;
                                        AppendAuditEntry(auditLogBatch, safeSessionId, safeUserId, strAudit);
                                    }
                                    if (routeAmBatch.Length > 0)
                                        ExecuteBatchSql(conn, transaction, routeAmBatch);
                                }
                                else if (tableNameUpper == "ZYLEMCUSTOMERMDMINTEGRATION")
                                {
                                    // Upserts one MDMID per CustomerID and sets MDMLASTEDITDATE to
                                    // the server date as yyyy-MM-dd text through FORMAT.
                                    StringBuilder zmdBatch = new StringBuilder(rowCount * 200);
                                    for (int j = 0; j < rowCount; j++)
                                    {
                                        string zmdCustId = SafeSql(dsImportData.Tables[k].Rows[j]["CustomerID"].ToString());
                                        string zmdMdmId = SafeSql(dsImportData.Tables[k].Rows[j]["MDMID"].ToString());
                                        zmdBatch.Append("IF EXISTS (SELECT 1 FROM ZYLEMCUSTOMERMDMINTEGRATION WHERE CustomerID='").Append(zmdCustId).Append("') ");
                                        zmdBatch.Append("BEGIN UPDATE ZYLEMCUSTOMERMDMINTEGRATION SET MDMID='").Append(zmdMdmId).Append("',MDMLASTEDITDATE=FORMAT(GETDATE(),'yyyy-MM-dd') WHERE CustomerID='").Append(zmdCustId).Append("' END ");
                                        zmdBatch.Append("ELSE BEGIN INSERT INTO ZYLEMCUSTOMERMDMINTEGRATION (CustomerID,MDMID,MDMLASTEDITDATE) VALUES('").Append(zmdCustId).Append("','").Append(zmdMdmId).Append("',FORMAT(GETDATE(),'yyyy-MM-dd')) END;");
                                        strAudit = "SelsalixMasterTemplateImporting:Upsert ZYLEMCUSTOMERMDMINTEGRATION CustomerID=" + zmdCustId + ",MDMID=" + zmdMdmId;
                                        AppendAuditEntry(auditLogBatch, safeSessionId, safeUserId, strAudit);
                                    }
                                    if (zmdBatch.Length > 0)
                                        ExecuteBatchSql(conn, transaction, zmdBatch);
                                }
                                else if (tableNameUpper == "USERAREAMAPPING")
                                {
                                    // All deletes run before all inserts, so a user listed twice
                                    // keeps both imported areas. For example, two rows for user U
                                    // with areas 1 and 2 delete U's mappings twice and then insert
                                    // (U,1) and (U,2). This branch writes no audit entries.
                                    StringBuilder uamDeleteBatch = new StringBuilder(rowCount * 150);
                                    StringBuilder uamInsertBatch = new StringBuilder(rowCount * 150);
                                    for (int j = 0; j < rowCount; j++)
                                    {
                                        string uamUserId = SafeSql(dsImportData.Tables[k].Rows[j]["UserId"].ToString());
                                        string uamAreaId = SafeSql(dsImportData.Tables[k].Rows[j]["UserAreaId"].ToString());
                                        uamDeleteBatch.Append("DELETE FROM USERAREAMAPPING WHERE UserId='").Append(uamUserId).Append("'; ");
                                        uamInsertBatch.Append("INSERT INTO USERAREAMAPPING (UserId,UserAreaId) VALUES('").Append(uamUserId).Append("','").Append(uamAreaId).Append("');");
                                    }
                                    if (uamInsertBatch.Length > 0)
                                        ExecuteBatchSql(conn, transaction, uamDeleteBatch);
                                    ExecuteBatchSql(conn, transaction, uamInsertBatch);
                                }
                                else if (tableNameUpper == "SMILESERVICEERPCODEMAPPING")
                                {
                                    // Upserts one SmileServiceERPCode per DistributorId in a
                                    // single batch, with one audit entry per row.
                                    StringBuilder sscmBatch = new StringBuilder(rowCount * 200);
                                    for (int j = 0; j < rowCount; j++)
                                    {
                                        string sscmDistId = SafeSql(dsImportData.Tables[k].Rows[j]["DistributorId"].ToString());
                                        string sscmErpCode = SafeSql(dsImportData.Tables[k].Rows[j]["SmileServiceERPCode"].ToString());
                                        sscmBatch.Append("IF EXISTS (SELECT 1 FROM SMILESERVICEERPCODEMAPPING WHERE DistributorId='").Append(sscmDistId).Append("') ");
                                        sscmBatch.Append("BEGIN UPDATE SMILESERVICEERPCODEMAPPING SET SmileServiceERPCode='").Append(sscmErpCode).Append("' WHERE DistributorId='").Append(sscmDistId).Append("' END ");
                                        sscmBatch.Append("ELSE BEGIN INSERT INTO SMILESERVICEERPCODEMAPPING (DistributorId,SmileServiceERPCode) VALUES('").Append(sscmDistId).Append("','").Append(sscmErpCode).Append("') END;");
                                        strAudit = "SelsalixMasterTemplateImporting:Upsert SMILESERVICEERPCODEMAPPING DistributorId=" + sscmDistId + ",SmileServiceERPCode=" + sscmErpCode;
                                        AppendAuditEntry(auditLogBatch, safeSessionId, safeUserId, strAudit);
                                    }
                                    if (sscmBatch.Length > 0)
                                        ExecuteBatchSql(conn, transaction, sscmBatch);
                                }
                                else
                                {
                                    // Every other table, including ROUTEMASTER and CUSTOMERMASTER,
                                    // is written generically with templateColName as its key. The
                                    // radio selection decides between per-row SQL text and the
                                    // staging-table MERGE.
                                    strOutlet = tableName;

                                    if (rblUpdateMaster.SelectedItem.ToString().ToUpper() == "CUSTOMERMASTER UPDATE")
                                    {
                                        // The table kind comes from substrings of its name. The
                                        // statement choice below tests DETAILS, OUTLETS, ITEMBPC,
                                        // DISTRIBUTORDIVISIONSALESMAN and
                                        // DISTRIBUTORDIVISIONVERIFICATION in that order, so a name
                                        // that matches more than one takes the first.
                                        string lstrOutletCopy1 = strOutlet.ToUpper().Trim();
                                        bool isDetails = lstrOutletCopy1.Contains("DETAILS");
                                        bool isOutlets = lstrOutletCopy1.Contains("OUTLETS");
                                        bool isItemBpc = lstrOutletCopy1.Contains("ITEMBPC");
                                        bool isDistributorDivisionSalesman = lstrOutletCopy1.Contains("DISTRIBUTORDIVISIONSALESMAN");
                                        bool isDistributorDivisionVerification = lstrOutletCopy1.Contains("DISTRIBUTORDIVISIONVERIFICATION");
                                        int colCount = dsImportData.Tables[k].Columns.Count;
                                        // Column names are cached by position, so the per-row loop
                                        // reads a dictionary instead of the column collection.
                                        Dictionary<int, string> colNameCache = new Dictionary<int, string>(colCount);
                                        for (int j = 0; j < colCount; j++)
                                            colNameCache[j] = dsImportData.Tables[k].Columns[j].ColumnName;
                                        string safeAuditSession = SafeSql(safeSessionId);
                                        string safeAuditUser = SafeSql(safeUserId);
                                        // The builders are presized from the row count, with
                                        // starting capacities capped at 4,000,000 and 2,000,000
                                        // characters. The caps do not limit the batch, which grows
                                        // as statements are appended. Example: 10,000 rows ask for
                                        // 5,120,000 and start at 4,000,000.
                                        int bulkBatchSize = rowCount * 512;
                                        StringBuilder custBatch = new StringBuilder(Math.Min(bulkBatchSize, 4000000));
                                        StringBuilder custAuditBatch = new StringBuilder(Math.Min(bulkBatchSize / 2, 2000000));
                                        DataTable distDivValidTable = null;
                                        // The DistributorDivisionSalesman path reads its values
                                        // from the dtValidRecords table kept in ViewState, with
                                        // row j standing for import row j.
                                        if (isDistributorDivisionSalesman && this.ViewState["dtValidRecords"] != null)
                                            distDivValidTable = (DataTable)this.ViewState["dtValidRecords"];
                                        // Outlets: resolve ID-reference column names
                                        string zmdOutletClassTmplCol = string.Empty;
                                        string zmdOutletTypeTmplCol = string.Empty;
                                        // When OutletClassificationId and OutletTypeId columns
                                        // exist, they are also written, filled from the
                                        // Outletclass and Outlettype values.
                                        if (isOutlets)
                                        {
                                            if (dsImportData.Tables[k].Columns.Contains("OutletClassificationId"))
                                                zmdOutletClassTmplCol = dsImportData.Tables[k].Columns["OutletClassificationId"].ColumnName;
                                            if (dsImportData.Tables[k].Columns.Contains("OutletTypeId"))
                                                zmdOutletTypeTmplCol = dsImportData.Tables[k].Columns["OutletTypeId"].ColumnName;
                                        }
                                        // ItemBPCLevel: resolve LevelID ID-reference column name
                                        string itemBpcLevelTmplCol = string.Empty;
                                        if (isItemBpc && dsImportData.Tables[k].Columns.Contains("LevelID"))
                                            itemBpcLevelTmplCol = dsImportData.Tables[k].Columns["LevelID"].ColumnName;
                                        // Only columns named in strHierChild may be set. Trim(',')
                                        // and the blank check drop the empty pieces left by the
                                        // comma wrapping.
                                        var custAllowedUpdateCols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                                        foreach (string c in strHierChild.Trim(',').Split(','))
                                            if (!string.IsNullOrWhiteSpace(c))
                                                custAllowedUpdateCols.Add(c.Trim());
                                        StringBuilder setClauseSb = new StringBuilder(512);
                                        StringBuilder insertColsSb = new StringBuilder(512);
                                        StringBuilder insertValsSb = new StringBuilder(512);
                                        StringBuilder groupWhereSb = new StringBuilder(256);
                                        StringBuilder groupColsSb = new StringBuilder(256);
                                        StringBuilder groupValsSb = new StringBuilder(256);
                                        StringBuilder auditTextSb = new StringBuilder(256);
                                        StringBuilder stmtSb = new StringBuilder(1024);
                                        // For each row the builders are reset and each column is
                                        // routed. SrNo and TemplateId are skipped; date and editor
                                        // columns get the server time or user id; GroupId in
                                        // DETAILS tables becomes part of the match; allowed
                                        // columns other than ID become SET and INSERT values with
                                        // audit rows. Columns outside strHierChild are not
                                        // written.
                                        for (int j = 0; j < rowCount; j++)
                                        {
                                            DataRow custRow = dsImportData.Tables[k].Rows[j];
                                            // templateColName must be a column of this import
                                            // table; otherwise the indexer throws and the
                                            // transaction rolls back.
                                            string keyValue = SafeSql(custRow[templateColName].ToString());
                                            string groupIdValue = string.Empty;
                                            setClauseSb.Clear();
                                            insertColsSb.Clear();
                                            insertValsSb.Clear();
                                            groupWhereSb.Clear();
                                            groupColsSb.Clear();
                                            groupValsSb.Clear();
                                            auditTextSb.Clear();
                                            for (int l = 0; l < colCount; l++)
                                            {
                                                string col = colNameCache[l];
                                                string lHdr = col.ToUpper();
                                                if (lHdr == "SRNO" || lHdr == "TEMPLATEID") continue;
                                                // Date columns are stamped in both SET and INSERT
                                                // and audited with a SELECT that reads the column's
                                                // current value by key.
                                                if (lHdr == "LASTEDITDATE" || lHdr == "UPDATEDON")
                                                {
                                                    insertColsSb.Append("[").Append(col).Append("],");
                                                    setClauseSb.Append("[").Append(col).Append("] = '").Append(currentDateTemp).Append("',");
                                                    insertValsSb.Append("'").Append(currentDateTemp).Append("',");
                                                    string auditQuery = "select " + col + " from " + strOutlet + " where " + templateColName + "='" + keyValue + "'";
                                                    dtAuditRequiredCols.Rows.Add(templateColName, keyValue, strOutlet, col, currentDateTemp, "", auditQuery);
                                                }
                                                else if (lHdr == "UPDATEDBY" || lHdr == "EDITEDBY")
                                                {
                                                    insertColsSb.Append("[").Append(col).Append("],");
                                                    setClauseSb.Append("[").Append(col).Append("] = '").Append(safeAuditUser).Append("',");
                                                    insertValsSb.Append("'").Append(safeAuditUser).Append("',");
                                                }
                                                else if (lHdr == "GROUPID" && isDetails != false)
                                                {
                                                    // The group value feeds the match condition and the
                                                    // group INSERT lists. It is also remembered so the
                                                    // next allowed column is audited per group.
                                                    string groupVal = SafeSql(custRow[l].ToString());
                                                    groupWhereSb.Append(col).Append(" = '").Append(groupVal).Append("',");
                                                    groupColsSb.Append(col).Append(",");
                                                    groupValsSb.Append("'").Append(groupVal).Append("',");
                                                    auditTextSb.Append(col).Append(" : ").Append(groupVal).Append(",");
                                                    groupIdValue = groupVal;
                                                }
                                                else if (custAllowedUpdateCols.Contains(lHdr) && lHdr != "ID")
                                                {
                                                    string colValue = SafeSql(custRow[l].ToString());
                                                    setClauseSb.Append("[").Append(col).Append("] = '").Append(colValue).Append("',");
                                                    insertColsSb.Append("[").Append(col).Append("],");
                                                    insertValsSb.Append("'").Append(colValue).Append("',");
                                                    groupColsSb.Append(col).Append(",");
                                                    groupValsSb.Append("'").Append(colValue).Append("',");
                                                    // The first allowed column after a GroupId is
                                                    // audited with the group value in the ColumnName
                                                    // slot and a query filtered by groupid. groupIdValue
                                                    // is then cleared, so later columns are audited by
                                                    // key only.
                                                    if (!string.IsNullOrEmpty(groupIdValue))
                                                    {
                                                        string auditQuery = "select " + col + " from " + strOutlet + " where " + templateColName + "='" + keyValue + "' and groupid='" + groupIdValue + "'";
                                                        dtAuditRequiredCols.Rows.Add(templateColName, keyValue, strOutlet, groupIdValue, colValue, "", auditQuery);
                                                        groupIdValue = string.Empty;
                                                    }
                                                    else
                                                    {
                                                        string auditQuery = "select " + col + " from " + strOutlet + " where " + templateColName + "='" + keyValue + "'";
                                                        dtAuditRequiredCols.Rows.Add(templateColName, keyValue, strOutlet, col, colValue, "", auditQuery);
                                                    }
                                                    // For outlets, writing Outletclass or Outlettype
                                                    // also writes the same value into
                                                    // OutletClassificationId or OutletTypeId, each with
                                                    // its own audit row.
                                                    if (isOutlets && lHdr == "OUTLETCLASS" && !string.IsNullOrEmpty(zmdOutletClassTmplCol))
                                                    {
                                                        string outletClassVal = SafeSql(custRow["Outletclass"].ToString());
                                                        setClauseSb.Append(zmdOutletClassTmplCol).Append(" = '").Append(outletClassVal).Append("',");
                                                        insertColsSb.Append(zmdOutletClassTmplCol).Append(",");
                                                        insertValsSb.Append("'").Append(outletClassVal).Append("',");
                                                        string auditQuery = "select " + col + " from " + strOutlet + " where " + templateColName + "='" + keyValue + "'";
                                                        dtAuditRequiredCols.Rows.Add(templateColName, keyValue, strOutlet, zmdOutletClassTmplCol, outletClassVal, "", auditQuery);
                                                    }
                                                    if (isOutlets && lHdr == "OUTLETTYPE" && !string.IsNullOrEmpty(zmdOutletTypeTmplCol))
                                                    {
                                                        string outletTypeVal = SafeSql(custRow["Outlettype"].ToString());
                                                        setClauseSb.Append("[").Append(zmdOutletTypeTmplCol).Append("] = '").Append(outletTypeVal).Append("',");
                                                        insertColsSb.Append("[").Append(zmdOutletTypeTmplCol).Append("],");
                                                        insertValsSb.Append("'").Append(outletTypeVal).Append("',");
                                                        string auditQuery = "select " + col + " from " + strOutlet + " where " + templateColName + "='" + keyValue + "'";
                                                        dtAuditRequiredCols.Rows.Add(templateColName, keyValue, strOutlet, zmdOutletTypeTmplCol, outletTypeVal, "", auditQuery);
                                                    }
                                                    auditTextSb.Append(col).Append(" : ").Append(colValue).Append(",");
                                                }
                                            }
                                            // RemoveTrailingComma is applied to each builder
                                            // before the statement is assembled from them.
                                            string setClause = RemoveTrailingComma(setClauseSb);
                                            string insertCols = RemoveTrailingComma(insertColsSb);
                                            string insertVals = RemoveTrailingComma(insertValsSb);
                                            string groupWhere = RemoveTrailingComma(groupWhereSb);
                                            string groupCols = RemoveTrailingComma(groupColsSb);
                                            string groupVals = RemoveTrailingComma(groupValsSb);
                                            string auditText = RemoveTrailingComma(auditTextSb);
                                            stmtSb.Clear();
                                            // DETAILS tables match on key plus group. Their INSERT
                                            // writes the key and the group and allowed columns
                                            // from groupCols, but not the date and editor columns.
                                            if (isDetails)
                                            {
                                                string groupCondition = groupWhere.TrimEnd(',');
                                                stmtSb.Append("IF EXISTS (SELECT 1 FROM ").Append(strOutlet).Append(" WHERE ").Append(templateColName).Append(" = '").Append(keyValue).Append("' AND ").Append(groupCondition).Append(") ");
                                                stmtSb.Append("BEGIN UPDATE ").Append(strOutlet).Append(" SET ").Append(setClause).Append(" WHERE ").Append(templateColName).Append(" = '").Append(keyValue).Append("' AND ").Append(groupCondition).Append(" END ");
                                                stmtSb.Append("ELSE BEGIN INSERT INTO ").Append(strOutlet).Append("(").Append(templateColName).Append(",").Append(groupCols).Append(") VALUES ('").Append(keyValue).Append("',").Append(groupVals).Append(") END");
                                            }
                                            else if (isOutlets)
                                            {
                                                // OUTLETS tables match on the key alone and insert
                                                // the key plus every SET column, including the date
                                                // and editor stamps.
                                                stmtSb.Append("IF EXISTS (SELECT 1 FROM ").Append(strOutlet).Append(" WHERE ").Append(templateColName).Append(" = '").Append(keyValue).Append("') ");
                                                stmtSb.Append("BEGIN UPDATE ").Append(strOutlet).Append(" SET ").Append(setClause).Append(" WHERE ").Append(templateColName).Append(" = '").Append(keyValue).Append("' END ");
                                                stmtSb.Append("ELSE BEGIN INSERT INTO ").Append(strOutlet).Append(" (").Append(templateColName).Append(",").Append(insertCols).Append(") VALUES('").Append(keyValue).Append("',").Append(insertVals).Append(") END");
                                            }
                                            else if (isItemBpc)
                                            {
                                                // ITEMBPC rows match on key plus LevelID. A table
                                                // without a LevelID column makes custRow["LevelID"]
                                                // throw.
                                                string levelValue = SafeSql(custRow["LevelID"].ToString());
                                                stmtSb.Append("IF EXISTS (SELECT 1 FROM ").Append(strOutlet).Append(" WHERE ").Append(templateColName).Append(" = '").Append(keyValue).Append("' AND ").Append(itemBpcLevelTmplCol).Append(" = '").Append(levelValue).Append("') ");
                                                stmtSb.Append("BEGIN UPDATE ").Append(strOutlet).Append(" SET ").Append(setClause).Append(" WHERE ").Append(templateColName).Append(" = '").Append(keyValue).Append("' AND ").Append(itemBpcLevelTmplCol).Append(" = '").Append(levelValue).Append("' END ");
                                                stmtSb.Append("ELSE BEGIN INSERT INTO ").Append(strOutlet).Append(" (").Append(templateColName).Append(",").Append(insertCols).Append(") VALUES('").Append(keyValue).Append("',").Append(insertVals).Append(") END");
                                            }
                                            else if (isDistributorDivisionSalesman && distDivValidTable != null)
                                            {
                                                // This path takes its values from row j of the
                                                // ViewState table, not from the import row.
                                                // DistributorId, DivisionId and UserId are padded to
                                                // 15 characters, and only AutoDumpMailer and
                                                // AutoNewPartyMailer are updated or inserted.
                                                string distIdValue = SafeSql(distDivValidTable.Rows[j]["DistributorId"].ToString().PadLeft(15, '0'));
                                                string divIdValue = SafeSql(distDivValidTable.Rows[j]["DivisionId"].ToString().PadLeft(15, '0'));
                                                string userIdValue = SafeSql(distDivValidTable.Rows[j]["UserId"].ToString().PadLeft(15, '0'));
                                                string distIdCol = distDivValidTable.Columns["DistributorId"].ColumnName;
                                                string divIdCol = distDivValidTable.Columns["DivisionId"].ColumnName;
                                                string userIdCol = distDivValidTable.Columns["UserId"].ColumnName;
                                                string dumpMailerValue = SafeSql(distDivValidTable.Rows[j]["AutoDumpMailer"].ToString());
                                                string newPartyMailerValue = SafeSql(distDivValidTable.Rows[j]["AutoNewPartyMailer"].ToString());
                                                string dumpMailerCol = distDivValidTable.Columns["AutoDumpMailer"].ColumnName;
                                                string newPartyMailerCol = distDivValidTable.Columns["AutoNewPartyMailer"].ColumnName;
                                                string distKeyValue = SafeSql(distDivValidTable.Rows[j][templateColName].ToString());
                                                string distWhere = distIdCol + " = '" + distIdValue + "' AND " + divIdCol + " = '" + divIdValue + "' AND " + userIdCol + " = '" + userIdValue + "'";
                                                stmtSb.Append("IF EXISTS (SELECT 1 FROM ").Append(strOutlet).Append(" WHERE ").Append(distWhere).Append(") ");
                                                stmtSb.Append("BEGIN UPDATE ").Append(strOutlet).Append(" SET [").Append(dumpMailerCol).Append("] = '").Append(dumpMailerValue).Append("',").Append(newPartyMailerCol).Append(" = '").Append(newPartyMailerValue).Append("' WHERE ").Append(templateColName).Append(" = '").Append(distKeyValue).Append("' AND ").Append(divIdCol).Append(" = '").Append(divIdValue).Append("' AND ").Append(userIdCol).Append(" = '").Append(userIdValue).Append("' END ");
                                                stmtSb.Append("ELSE BEGIN INSERT INTO ").Append(strOutlet).Append(" (").Append(templateColName).Append(",").Append(divIdCol).Append(",").Append(userIdCol).Append(",").Append(dumpMailerCol).Append(",").Append(newPartyMailerCol).Append(") VALUES('").Append(distKeyValue).Append("','").Append(divIdValue).Append("','").Append(userIdValue).Append("','").Append(dumpMailerValue).Append("','").Append(newPartyMailerValue).Append("') END");
                                            }
                                            else if (isDistributorDivisionVerification)
                                            {
                                                // DISTRIBUTORDIVISIONVERIFICATION tables match on
                                                // the key alone, in the same way as OUTLETS.
                                                stmtSb.Append("IF EXISTS (SELECT 1 FROM ").Append(strOutlet).Append(" WHERE ").Append(templateColName).Append(" = '").Append(keyValue).Append("') ");
                                                stmtSb.Append("BEGIN UPDATE ").Append(strOutlet).Append(" SET ").Append(setClause).Append(" WHERE ").Append(templateColName).Append(" = '").Append(keyValue).Append("' END ");
                                                stmtSb.Append("ELSE BEGIN INSERT INTO ").Append(strOutlet).Append(" (").Append(templateColName).Append(",").Append(insertCols).Append(") VALUES('").Append(keyValue).Append("',").Append(insertVals).Append(") END");
                                            }
                                            else
                                            {
                                                // Tables of no listed kind get a plain UPDATE by
                                                // key, so rows with no existing match change
                                                // nothing.
                                                stmtSb.Append("UPDATE ").Append(strOutlet).Append(" SET ").Append(setClause).Append(" WHERE ").Append(templateColName).Append(" = '").Append(keyValue).Append("'");
                                            }
                                            // Each statement ends with a semicolon on its own
                                            // line. Each row adds one audit INSERT holding the
                                            // escaped "column : value" text and the server time in
                                            // style 120.
                                            custBatch.AppendLine(stmtSb.ToString() + ";");
                                            string safeAuditText = SafeSql(auditText);
                                            custAuditBatch.Append("INSERT INTO auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) VALUES('").Append(safeAuditSession).Append("','").Append(safeAuditUser).Append("','").Append(safeAuditText).Append("',CONVERT(VARCHAR,GETDATE(),120));").AppendLine();
                                        }
                                        // Both batches run on conn inside the transaction. The
                                        // catch logs the error and rethrows, so the outer catch
                                        // rolls everything back.
                                        try
                                        {
                                            if (custBatch.Length > 0)
                                            {
                                                exp.WriteToLog("SelsalixMasterTemplateImporting page, BulkExecute", "Executing " + rowCount + " DML statements in single call");
                                                ExecuteBatchSql(conn, transaction, custBatch);
                                            }
                                            if (custAuditBatch.Length > 0)
                                            {
                                                exp.WriteToLog("SelsalixMasterTemplateImporting page, BulkAudit", "Executing " + rowCount + " audit inserts in single call");
                                                ExecuteBatchSql(conn, transaction, custAuditBatch);
                                            }
                                            exp.WriteToLog("SelsalixMasterTemplateImporting page, BulkComplete", "Successfully processed " + rowCount + " rows");
                                        }
                                        catch (Exception bulkEx)
                                        {
                                            exp.WriteToLog("SelsalixMasterTemplateImporting page, BulkError", "Error: " + bulkEx.Message + " | StackTrace: " + bulkEx.StackTrace);
                                            throw;
                                        }
                                    }
                                    else
                                    {
                                        // Staging path: every imported row is loaded into
                                        // #StagingImport through parameterised multi-row INSERTs.
                                        // One MERGE or UPDATE join then writes the target table,
                                        // after which the temp table is dropped and the audit
                                        // entries are sent.
                                        string lstrOutletCopy1 = tableName.ToUpper().Trim();
                                        bool isDetails = lstrOutletCopy1.Contains("DETAILS");
                                        bool isOutlets = lstrOutletCopy1.Contains("OUTLETS");
                                        bool isItemBpc = lstrOutletCopy1.Contains("ITEMBPC");
                                        bool isDistributorDivisionSalesman = lstrOutletCopy1.Contains("DISTRIBUTORDIVISIONSALESMAN");
                                        bool isDistributorDivisionVerification = lstrOutletCopy1.Contains("DISTRIBUTORDIVISIONVERIFICATION");
                                        int colCount = dsImportData.Tables[k].Columns.Count;
                                        Dictionary<int, string> colNameCache = new Dictionary<int, string>(colCount);
                                        for (int j = 0; j < colCount; j++)
                                            colNameCache[j] = dsImportData.Tables[k].Columns[j].ColumnName;
                                        string currentDateStr = currentDateTemp;
                                        // Outlets: resolve ID-reference column names
                                        string zmdOutletClassTmplCol = string.Empty;
                                        string zmdOutletTypeTmplCol = string.Empty;
                                        if (isOutlets)
                                        {
                                            if (dsImportData.Tables[k].Columns.Contains("OutletClassificationId"))
                                                zmdOutletClassTmplCol = dsImportData.Tables[k].Columns["OutletClassificationId"].ColumnName;
                                            if (dsImportData.Tables[k].Columns.Contains("OutletTypeId"))
                                                zmdOutletTypeTmplCol = dsImportData.Tables[k].Columns["OutletTypeId"].ColumnName;
                                        }
                                        // ItemBPCLevel: resolve LevelID ID-reference column name
                                        string itemBpcLevelTmplCol = string.Empty;
                                        if (isItemBpc && dsImportData.Tables[k].Columns.Contains("LevelID"))
                                            itemBpcLevelTmplCol = dsImportData.Tables[k].Columns["LevelID"].ColumnName;
                                        DataTable distDivValidTable = null;
                                        if (isDistributorDivisionSalesman && this.ViewState["dtValidRecords"] != null)
                                            distDivValidTable = (DataTable)this.ViewState["dtValidRecords"];
                                        var custAllowedUpdateCols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                                        // TrimStart leaves the trailing comma in place; the blank
                                        // check drops its empty piece.
                                        string customerColsClean = strHierChild.Trim().TrimStart(',');
                                        foreach (string c in customerColsClean.Split(','))
                                            if (!string.IsNullOrWhiteSpace(c))
                                                custAllowedUpdateCols.Add(c.Trim());
                                        // updateColsList fixes the staging column order, which the
                                        // CREATE TABLE, the placeholders, the parameter loop and
                                        // the MERGE lists all follow. The key column comes first,
                                        // and the set prevents duplicates. Example: key Code plus
                                        // Name, Phone and LastEditDate gives
                                        // [Code],[Name],[Phone],[LastEditDate].
                                        var updateColsList = new List<string>();
                                        var updateColsSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                                        updateColsList.Add(templateColName);
                                        updateColsSet.Add(templateColName);
                                        for (int j = 0; j < colCount; j++)
                                        {
                                            string cUp = colNameCache[j].ToUpper();
                                            string col = colNameCache[j];
                                            // ID is left out even when it is allowed; the key
                                            // column is skipped here because it is already first.
                                            if (cUp == "SRNO" || cUp == "TEMPLATEID" || cUp == "ID") continue;
                                            if (string.Equals(col, templateColName, StringComparison.OrdinalIgnoreCase)) continue;
                                            if (cUp == "LASTEDITDATE" || cUp == "UPDATEDON")
                                            { if (!updateColsSet.Contains(col)) { updateColsList.Add(col); updateColsSet.Add(col); } }
                                            else if (cUp == "UPDATEDBY" || cUp == "EDITEDBY")
                                            { if (!updateColsSet.Contains(col)) { updateColsList.Add(col); updateColsSet.Add(col); } }
                                            else if (cUp == "GROUPID" && isDetails != false)
                                            { if (!updateColsSet.Contains(col)) { updateColsList.Add(col); updateColsSet.Add(col); } }
                                            else if (custAllowedUpdateCols.Contains(cUp) && cUp != "ID")
                                            { if (!updateColsSet.Contains(col)) { updateColsList.Add(col); updateColsSet.Add(col); } }
                                        }
                                        // The outlet id-reference columns and the ItemBPC LevelID
                                        // column are appended when present, so the MERGE can match
                                        // on them or write them.
                                        if (isOutlets && !string.IsNullOrEmpty(zmdOutletClassTmplCol)
                                            && !updateColsSet.Contains(zmdOutletClassTmplCol))
                                        { updateColsList.Add(zmdOutletClassTmplCol); updateColsSet.Add(zmdOutletClassTmplCol); }
                                        if (isOutlets && !string.IsNullOrEmpty(zmdOutletTypeTmplCol)
                                            && !updateColsSet.Contains(zmdOutletTypeTmplCol))
                                        { updateColsList.Add(zmdOutletTypeTmplCol); updateColsSet.Add(zmdOutletTypeTmplCol); }
                                        if (isItemBpc && !string.IsNullOrEmpty(itemBpcLevelTmplCol)
                                            && !updateColsSet.Contains(itemBpcLevelTmplCol))
                                        { updateColsList.Add(itemBpcLevelTmplCol); updateColsSet.Add(itemBpcLevelTmplCol); }
                                        int updateColCount = updateColsList.Count;
                                        // Every staging column is NVARCHAR(MAX), so all values
                                        // arrive as text and are converted to the target column
                                        // types by the MERGE or UPDATE.
                                        StringBuilder custColListSb = new StringBuilder(updateColCount * 30);
                                        for (int ccl = 0; ccl < updateColCount; ccl++)
                                        {
                                            if (ccl > 0) custColListSb.Append(", ");
                                            custColListSb.Append("[").Append(updateColsList[ccl]).Append("] NVARCHAR(MAX)");
                                        }
                                        // Phase 1: Batch-insert all rows into #StagingImport temp table
                                        OdbcCommand dropStagingCmd = new OdbcCommand(
                                            "SET NOCOUNT ON; CREATE TABLE #StagingImport (" + custColListSb.ToString() + ")",
                                            conn, transaction);
                                        // The temp table lives for the connection's session. That
                                        // is why it is dropped after each table, so the next
                                        // generic table can create it again.
                                        try { dropStagingCmd.CommandTimeout = 120; dropStagingCmd.ExecuteNonQuery(); }
                                        finally { if (dropStagingCmd != null) dropStagingCmd.Dispose(); }
                                        // Rows per INSERT are chosen so that rows times columns
                                        // stays at most 2000 parameters, under SQL Server's limit
                                        // of 2100 per command, and never above 500 rows. Example:
                                        // 8 columns give 250 rows; 3 columns give 666, cut to 500;
                                        // more than 2000 columns give 1.
                                        int MAX_PARAMS_CUST = 2000;
                                        int rowsPerBatchCust = Math.Max(1, MAX_PARAMS_CUST / updateColCount);
                                        if (rowsPerBatchCust > 500) rowsPerBatchCust = 500;
                                        // Build column name and placeholder strings once outside the batch loop — both are invariant
                                        StringBuilder stagColSbCust = new StringBuilder(updateColCount * 20);
                                        for (int ci = 0; ci < updateColCount; ci++)
                                        {
                                            if (ci > 0) stagColSbCust.Append(",");
                                            stagColSbCust.Append("[").Append(updateColsList[ci]).Append("]");
                                        }
                                        string stagingColList = stagColSbCust.ToString();
                                        StringBuilder rowPhSbCust = new StringBuilder(updateColCount * 2 + 2);
                                        rowPhSbCust.Append("(");
                                        for (int ci = 0; ci < updateColCount; ci++)
                                        {
                                            if (ci > 0) rowPhSbCust.Append(",");
                                            rowPhSbCust.Append("?");
                                        }
                                        rowPhSbCust.Append(")");
                                        string rowPlaceholderCust = rowPhSbCust.ToString();
                                        // Example: 1,200 rows at 250 per batch run five INSERT
                                        // commands, the last one covering rows 1000 to 1199 with
                                        // 200 placeholder groups.
                                        for (int batchStart = 0; batchStart < rowCount; batchStart += rowsPerBatchCust)
                                        {
                                            int batchEnd = Math.Min(batchStart + rowsPerBatchCust, rowCount);
                                            int batchCount = batchEnd - batchStart;
                                            StringBuilder insSql = new StringBuilder(batchCount * updateColCount * 20);
                                            insSql.Append("SET NOCOUNT ON; INSERT INTO #StagingImport (");
                                            insSql.Append(stagingColList);
                                            insSql.Append(") VALUES ");
                                            for (int p = 0; p < batchCount; p++)
                                            {
                                                if (p > 0) insSql.Append(",");
                                                insSql.Append(rowPlaceholderCust);
                                            }
                                            OdbcCommand batchInsertCmd = new OdbcCommand(insSql.ToString(), conn, transaction);
                                            try
                                            {
                                                batchInsertCmd.CommandTimeout = 120;
                                        // Parameters are unnamed and bind by position, so they are
                                        // added row by row and, within a row, in updateColsList
                                        // order to line up with the ? markers. Date and editor
                                        // columns take the server time and user id regardless of
                                        // the file.
                                        for (int p = 0; p < batchCount; p++)
                                        {
                                            int absRow2 = batchStart + p;
                                            DataRow custRow2 = isDistributorDivisionSalesman && distDivValidTable != null
                                                ? distDivValidTable.Rows[absRow2] : dsImportData.Tables[k].Rows[absRow2];
                                            for (int lj = 0; lj < updateColCount; lj++)
                                            {
                                                string updCol = updateColsList[lj];
                                                string updColUp = updCol.ToUpper();
                                                string pVal;
                                                if (updColUp == "LASTEDITDATE" || updColUp == "UPDATEDON") pVal = currentDateStr;
                                                else if (updColUp == "UPDATEDBY" || updColUp == "EDITEDBY") pVal = safeUserId;
                                                else if (isDistributorDivisionSalesman && distDivValidTable != null)
                                                {
                                                    // DistributorDivisionSalesman values come from the
                                                    // ViewState table, with the three id columns padded
                                                    // to 15 characters. That table must hold every
                                                    // staging column and at least rowCount rows.
                                                    string rawVal = distDivValidTable.Rows[absRow2][updCol].ToString();
                                                    pVal = (updColUp == "DISTRIBUTORID" || updColUp == "DIVISIONID" || updColUp == "USERID")
                                                        ? rawVal.PadLeft(15, '0') : rawVal;
                                                }
                                                else pVal = custRow2[updCol].ToString();
                                                OdbcParameter pCust = new OdbcParameter();
                                                pCust.Value = pVal ?? string.Empty;
                                                batchInsertCmd.Parameters.Add(pCust);
                                            }
                                        }
                                                batchInsertCmd.ExecuteNonQuery();
                                            }
                                            finally { if (batchInsertCmd != null) batchInsertCmd.Dispose(); }
                                        }
                                        // Per-row audit strings
                                        StringBuilder auditSb = new StringBuilder(256);
                                        StringBuilder custAuditBatch2 = new StringBuilder(rowCount * 300);
                                        // Audit text and old-value queries are built from the
                                        // import rows separately from the staging load. Each row
                                        // produces one AppendAuditEntry into custAuditBatch2,
                                        // starting with the table name.
                                        for (int j = 0; j < rowCount; j++)
                                        {
                                            auditSb.Clear();
                                            auditSb.Append("Import ").Append(strOutlet).Append(" through SelsalixMasterTemplateImporting page with values,");
                                            linkId = dsImportData.Tables[k].Rows[j][templateColName].ToString();
                                            for (int l = 0; l < colCount; l++)
                                            {
                                                string lHdr = colNameCache[l].ToUpper();
                                                string col = colNameCache[l];
                                                if (lHdr == "SRNO" || lHdr == "TEMPLATEID") continue;
                                                if (lHdr == "LASTEDITDATE" || lHdr == "UPDATEDON")
                                                {
                                                    this.strQuery = "select " + col + " from " + strOutlet + " where " + templateColName + "='" + linkId + "'";
                                                    dtAuditRequiredCols.Rows.Add(templateColName, linkId, strOutlet, col, currentDateStr, "", this.strQuery);
                                                }
                                                // For a GroupId column, the lookahead finds the
                                                // first later allowed column and records one audit
                                                // row for it, keyed by the group value with a
                                                // groupid-filtered query.
                                                if (lHdr.Trim() == "GROUPID" && isDetails != false)
                                                {
                                                    string strColVal = dsImportData.Tables[k].Rows[j][l].ToString();
                                                    auditSb.Append(col).Append(" : ").Append(strColVal).Append(",");
                                                    for (int m = l + 1; m < colCount; m++)
                                                    {
                                                        if (custAllowedUpdateCols.Contains(colNameCache[m]) && colNameCache[m].ToUpper() != "ID")
                                                        {
                                                            string lastColValue = dsImportData.Tables[k].Rows[j][m].ToString();
                                                            this.strQuery = "select " + colNameCache[m] + " from " + strOutlet + " where " + templateColName + "='" + linkId + "' and groupid='" + strColVal + "'";
                                                            dtAuditRequiredCols.Rows.Add(templateColName, linkId, strOutlet, strColVal, lastColValue, "", this.strQuery);
                                                            break;
                                                        }
                                                    }
                                                }
                                                else if (custAllowedUpdateCols.Contains(lHdr) && lHdr != "ID")
                                                {
                                                    string lastColValue = dsImportData.Tables[k].Rows[j][l].ToString();
                                                    this.strQuery = "select " + col + " from " + strOutlet + " where " + templateColName + "='" + linkId + "'";
                                                    dtAuditRequiredCols.Rows.Add(templateColName, linkId, strOutlet, col, lastColValue, "", this.strQuery);
                                                    if (isOutlets && lHdr == "OUTLETCLASS" && !string.IsNullOrEmpty(zmdOutletClassTmplCol))
                                                    {
                                                        string outletClassVal = dsImportData.Tables[k].Rows[j]["Outletclass"].ToString();
                                                        dtAuditRequiredCols.Rows.Add(templateColName, linkId, strOutlet, zmdOutletClassTmplCol, outletClassVal, "", this.strQuery);
                                                    }
                                                    if (isOutlets && lHdr == "OUTLETTYPE" && !string.IsNullOrEmpty(zmdOutletTypeTmplCol))
                                                    {
                                                        string outletTypeVal = dsImportData.Tables[k].Rows[j]["Outlettype"].ToString();
                                                        dtAuditRequiredCols.Rows.Add(templateColName, linkId, strOutlet, zmdOutletTypeTmplCol, outletTypeVal, "", this.strQuery);
                                                    }
                                                    auditSb.Append(col).Append(" : ").Append(lastColValue).Append(",");
                                                }
                                            }
                                            // Drops the final comma of the "column : value" list
                                            // before the entry is queued.
                                            if (auditSb.Length > 0 && auditSb[auditSb.Length - 1] == ',') auditSb.Length--;
                                            string custAuditLine = auditSb.ToString();
                                            AppendAuditEntry(custAuditBatch2, safeSessionId, safeUserId, custAuditLine);
                                        }
                                        // Match columns are left out of the UPDATE SET list
                                        // because they are what the MERGE joins on: the key,
                                        // GroupID, LevelID or the three
                                        // DistributorDivisionSalesman ids.
                                        HashSet<string> genMergeExcludeCols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                                        genMergeExcludeCols.Add(templateColName);
                                        if (isDetails) { genMergeExcludeCols.Add("GroupID"); }
                                        if (isItemBpc && !string.IsNullOrEmpty(itemBpcLevelTmplCol)) { genMergeExcludeCols.Add(itemBpcLevelTmplCol); }
                                        if (isDistributorDivisionSalesman) { genMergeExcludeCols.Add("DistributorId"); genMergeExcludeCols.Add("DivisionId"); genMergeExcludeCols.Add("UserId"); }
                                        StringBuilder genMergeUpdateSb = new StringBuilder(256);
                                        for (int lj = 0; lj < updateColCount; lj++)
                                        {
                                            if (!genMergeExcludeCols.Contains(updateColsList[lj]))
                                            {
                                                if (genMergeUpdateSb.Length > 0) genMergeUpdateSb.Append(", ");
                                                genMergeUpdateSb.Append("T.[").Append(updateColsList[lj]).Append("] = S.[").Append(updateColsList[lj]).Append("]");
                                            }
                                        }
                                        string genMergeUpdateSql = genMergeUpdateSb.ToString();
                                        StringBuilder genMergeColsSb = new StringBuilder(256);
                                        StringBuilder genMergeSrcSb = new StringBuilder(256);
                                        for (int lj = 0; lj < updateColCount; lj++)
                                        {
                                            if (lj > 0) { genMergeColsSb.Append(","); genMergeSrcSb.Append(","); }
                                            genMergeColsSb.Append("[").Append(updateColsList[lj]).Append("]");
                                            genMergeSrcSb.Append("S.[").Append(updateColsList[lj]).Append("]");
                                        }
                                        string genMergeColsList = genMergeColsSb.ToString();
                                        string genMergeSrcList = genMergeSrcSb.ToString();
                                        // The match condition mirrors the per-row path: key plus
                                        // GroupID for DETAILS, key plus LevelID for ITEMBPC, the
                                        // three ids for DistributorDivisionSalesman, and the key
                                        // alone otherwise.
                                        string genMergeMatchOn;
                                        if (isDetails)
                                            genMergeMatchOn = "T.[" + templateColName + "] = S.[" + templateColName + "] AND T.[GroupID] = S.[GroupID]";
                                        else if (isItemBpc)
                                            genMergeMatchOn = "T.[" + templateColName + "] = S.[" + templateColName + "] AND T.[" + itemBpcLevelTmplCol + "] = S.[" + itemBpcLevelTmplCol + "]";
                                        else if (isDistributorDivisionSalesman)
                                            genMergeMatchOn = "T.[DistributorId] = S.[DistributorId] AND T.[DivisionId] = S.[DivisionId] AND T.[UserId] = S.[UserId]";
                                        else
                                            genMergeMatchOn = "T.[" + templateColName + "] = S.[" + templateColName + "]";
                                        strOutlet = tableName;
                                        // The five listed kinds insert unmatched rows through
                                        // MERGE. Any other table is updated through an INNER JOIN,
                                        // so unmatched staging rows are ignored. If two staging
                                        // rows match one target row, SQL Server rejects the MERGE
                                        // and the catch below rolls back the import.
                                        bool useUpsert = isDetails || isOutlets || isItemBpc || isDistributorDivisionSalesman || isDistributorDivisionVerification;
                                        string genMergeSql = useUpsert
                                            ? "SET NOCOUNT ON; MERGE [" + strOutlet + "] AS T USING #StagingImport AS S ON "
                                              + genMergeMatchOn
                                              + " WHEN MATCHED THEN UPDATE SET " + genMergeUpdateSql
                                              + " WHEN NOT MATCHED THEN INSERT (" + genMergeColsList
                                              + ") VALUES (" + genMergeSrcList + ");"
                                            : "SET NOCOUNT ON; UPDATE T SET " + genMergeUpdateSql
                                              + " FROM [" + strOutlet + "] T INNER JOIN #StagingImport S ON " + genMergeMatchOn + ";";
                                        exp.WriteToLog("SelsalixMasterTemplateImporting page, GenericBatch",
                                                      "Executing MERGE for " + rowCount + " rows into " + strOutlet);
                                        OdbcCommand genMergeCmd = new OdbcCommand(genMergeSql, conn, transaction);
                                        try { genMergeCmd.CommandTimeout = 0; genMergeCmd.ExecuteNonQuery(); }
                                        finally { if (genMergeCmd != null) genMergeCmd.Dispose(); }
                                        // Dropped so the next generic table in this pass can
                                        // create #StagingImport again on the same connection.
                                        OdbcCommand genDropCmd = new OdbcCommand("DROP TABLE #StagingImport", conn, transaction);
                                        try { genDropCmd.ExecuteNonQuery(); }
                                        finally { if (genDropCmd != null) genDropCmd.Dispose(); }
                                        if (custAuditBatch2.Length > 0)
                                            ExecuteBatchSql(conn, transaction, custAuditBatch2);
                                    }
                                }
                                // Runs after the branch chain, so it sees every route-outlet pair
                                // collected for this table. The MERGE keys on OutletId: known
                                // outlets get their RouteId replaced and new outlets are inserted.
                                if (tableNameUpper == "ROUTEOUTLETMASTER" && dtOutletMapping.Rows.Count > 0)
                                    ExecuteTempTableUpdate(conn, transaction, "#RouteOutletTemp",
                                        "OutletId VARCHAR(100), RouteId VARCHAR(100)",
                                        dtOutletMapping, new[] { "OutletId", "RouteId" },
                                        "MERGE ROUTEOUTLETMASTER AS Target\r\n                                  USING #RouteOutletTemp AS Source ON Target.OutletId = Source.OutletId\r\n                                  WHEN MATCHED THEN UPDATE SET Target.RouteId = Source.RouteId\r\n                                  WHEN NOT MATCHED THEN INSERT (OutletId, RouteId) VALUES (Source.OutletId, Source.RouteId);");
                            }
                            // Flush remaining audit batch
                            if (auditLogBatch.Length > 0)
                            {
                                // Audit entries from the named-table branches are sent once per
                                // pass, after every table is written. The builder is then cleared
                                // so any further pass starts empty.
                                ExecuteBatchSql(conn, transaction, auditLogBatch);
                                auditLogBatch.Clear();
                            }
                        }

                        if (blnTransaction == true)
                        {
                            // Runs before the commit, so an exception from it reaches the catch
                            // below and rolls the import back.
                            CreateSelsalixAuditLogEntries(dtAuditRequiredCols, dtTableCols);
                            transaction.Commit();
                            dtIssue.Rows.Add("Save Data", "", "", "After saving data tables.");
                            if (rblUpdateMaster.SelectedItem.ToString().ToUpper() == "CUSTOMERMASTER UPDATE")
                            {
                                // In customer-master update mode, the collected customer ids go to
                                // SaveDataPCustomer after the commit, and no post-process runs.
                                SaveDataPCustomer(dtCustomerData, strTableNames, "UPDATE");
                            }
                            else
                            {
                                n = passCount;
                                // Execute Post Process
                                try
                                {
                                    // Post-process commands run after the commit on conn without a
                                    // transaction, so each one takes effect on its own. The
                                    // template's steps are read on odbcconn, ordered by Sequence.
                                    for (; n > 0; n--)
                                    {
                                        strQuery = "select * from SelsalixTemplatePostProcess where TemplateMasterId=? order by Sequence";
                                        odbcCommand = new OdbcCommand(strQuery, odbcconn);
                                        odbcCommand.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                                        GloballyDa = new OdbcDataAdapter(odbcCommand);
                                        DataSet dsPostProcess = new DataSet();
                                        GloballyDa.Fill(dsPostProcess);
                                        for (int i = 0; i < dsPostProcess.Tables[0].Rows.Count; i++)
                                        {
                                            strQuery = dsPostProcess.Tables[0].Rows[i]["PostProcessExecutable"].ToString();
                                            // For prUpdateCustomerAreaByPriceList, two quoted
                                            // comma lists are appended: Id values from the first
                                            // import table and AreaId values from the second, at
                                            // the same row index. Example: ids 101 and 102 with
                                            // areas 7 and 8 give "... '101,102','7,8'". The second
                                            // table needs at least as many rows, in the same
                                            // order.
                                            if (strQuery.ToString().Contains("prUpdateCustomerAreaByPriceList"))
                                            {
                                                StringBuilder sbCustomerIds = new StringBuilder();
                                                StringBuilder sbAreaIds = new StringBuilder();

                                                for (int j = 0; j < dsImportData.Tables[0].Rows.Count; j++)
                                                {
                                                    if (sbCustomerIds.Length > 0)
                                                    {
                                                        sbCustomerIds.Append(",");
                                                        sbAreaIds.Append(",");
                                                    }

                                                    sbCustomerIds.Append(SafeSql(dsImportData.Tables[0].Rows[j]["Id"].ToString()));
                                                    sbAreaIds.Append(SafeSql(dsImportData.Tables[1].Rows[j]["AreaId"].ToString()));
                                                }

                                                strQuery = strQuery + " '" + sbCustomerIds.ToString() + "','" + sbAreaIds.ToString() + "'";
                                            }
                                            // Each command text runs as stored, or as extended
                                            // above, with no timeout.
                                            OdbcCommand spCommand = new OdbcCommand(strQuery, conn);
                                            spCommand.CommandTimeout = 0;
                                            spCommand.ExecuteNonQuery();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Post-process errors are only logged and shown on the labels.
                                    // The import stays committed and the result stays true.
                                    exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", "Query:" + strQuery + ".Error:" + ex.Message);
                                    lblUpdateErrorMessage.Text = "Error while Executing Post Process.";
                                    lblUpdateSuccessMessage.Text = "";
                                }
                            }
                        }
                        else
                        {
                            // Rolls back when blnTransaction is false at this point, so nothing
                            // written in this phase is kept.
                            if (transaction != null)
                                transaction.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any error in the write phase rolls back every table and reports the last
                        // table name from strOutlet in the issue grid. It logs the message and the
                        // local strQuery, which holds the last query assigned to that variable.
                        blnTransaction = false;
                        if (transaction != null)
                            transaction.Rollback();
                        dtIssue.Rows.Add("Save Data in " + strOutlet, row.ToString(), "", "Application Error : " + ex.Message);
                        dgIssueGrid.DataSource = dtIssue;
                        dgIssueGrid.DataBind();
                        exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", ex.Message);
                        exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", strQuery);
                    }
                    finally
                    {
                        // Both connections are closed here whether or not the writes succeeded,
                        // and any issue rows collected are written to the log.
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        if (dtIssue.Rows.Count > 0)
                        {
                            WriteToLog(dtIssue);
                        }
                        if (conUrl.State == ConnectionState.Open)
                        {
                            conUrl.Close();
                        }
                    }
                }
                else
                {
                    // A null import DataSet reports a file error and returns false without opening
                    // the write connection.
                    lblUpdateErrorMessage.Text = "Error while Creating Import Data from File";
                    lblUpdateSuccessMessage.Text = "";
                    blnTransaction = false;
                }

            }
            catch (Exception ex)
            {
                // Failures before the write phase end here with a generic import error and a false
                // result. These include reading template metadata, building the import data and
                // filling relation values.
                exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", ex.Message);
                lblUpdateErrorMessage.Text = "Error while Importing CSV File";
                lblUpdateSuccessMessage.Text = "";
                blnTransaction = false;
            }
            // True after a committed import; false after a handled failure or a missing import
            // DataSet.
            return (blnTransaction);
        }
    }
}
