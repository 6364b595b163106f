/*
 * Imports the rows of DtData into the database tables that a template describes. First it reads
 * template metadata into the list of writable column names (mutextcolumns). It then reshapes the
 * input through CreateImportData into a DataSet holding one DataTable per target table. Next it
 * copies reference values between those tables in DefineSequence order. In one ODBC transaction it
 * updates or inserts each row, using special handling for several named tables and adding an
 * auditlog row per change. After the commit it runs the template's post-process SQL; dtIssue, Msg
 * and strQuery are state shared with the rest of the page class.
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
using System.IO;
using System.Data.Odbc;
using System.Net.Mail;
using System.Runtime.InteropServices.ComTypes;
using System.Data.SqlClient;

public partial class SelsalixTemplate : System.Web.UI.Page
{
    /// <summary>
    /// Every value that the import puts between single quotes passes through this helper. It adds
    /// no surrounding quotes of its own, so callers always wrap the result in quotes themselves.
    /// </summary>
    private static string EscapeSqlValue(string value)
    {
        // Single quotes are doubled for SQL string literals, and null becomes empty. For example,
        // O'Neil becomes O''Neil.
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// strColumnNameId is passed through this helper to build the IN clause of the template-details
    /// query. Because of that, stray spaces or a trailing comma from the caller do not produce
    /// empty or padded ids.
    /// </summary>
    private static string BuildSqlInList(string values)
    {
        // This builds a quoted IN list, trimming items and dropping empty ones. For example, "
        // 3,,4 " becomes '3','4'. Empty input gives an empty string.
        return string.Join(",", (values ?? string.Empty).Split(',')
            .Select(v => v.Trim())
            .Where(v => v != "")
            .Select(v => "'" + EscapeSqlValue(v) + "'"));
    }

    /// <summary>
    /// This imports DtData for TemplateId into the target tables. strColumnNameId is a
    /// comma-separated list of SelsalixTemplateDetails ids that selects the writable columns. The
    /// method returns false on any failure, and in that case nothing from the import is committed.
    /// </summary>
    public static bool UpdateData(DataTable DtData, string TemplateId, string strColumnNameId)
    {
        // blnValue is the return value. It starts true and is set to false only in the catch
        // blocks and when CreateImportData yields null; the commit below depends on it.
        bool blnValue = true;
        // blnPrinam chooses whether the post-process loop swaps TemplateId for TemplateId1,
        // TemplateId2 or TemplateId3.
        bool blnPrinam = false;
        // strTable holds the audit text for the row being written, not a table name. Each row
        // starts it with an "Import <table> ..." prefix, and each written column then adds a "name
        // : value," pair.
        String strTable = string.Empty;
        String strUserId = string.Empty;
        // strColumnValues and ColumnNames form the value and column lists for inserts into
        // *DETAILS tables. Unlike columns and columnValues, they include GroupId and leave out the
        // timestamp and user columns.
        String strColumnValues = string.Empty;
        // strCustCode has two roles. In the CUSTOMERLINK branch it holds the row's '|'-separated
        // ID list. In the generic branch it holds the GroupId that the next writable column's
        // audit row is tagged with.
        String strCustCode = string.Empty;
        // RefColumn through RefColumn3 hold the four fields of one relation row. RefColumn is the
        // source table and RefColumn1 the column read from it. RefColumn2 is the referencing table
        // and RefColumn3 the column written there.
        string RefColumn = string.Empty;
        string RefColumn1 = string.Empty;
        string RefColumn2 = string.Empty;
        string RefColumn3 = string.Empty;
        // BaseTable holds the name of the table being processed. The failure message in the
        // write-phase catch reports whatever name was last assigned here.
        String BaseTable = string.Empty;
        String ColumnNames = string.Empty;
        // columns and columnValues are the column and value lists for inserts into *OUTLETS
        // tables. updatecolumns is the SET clause that every update branch in the generic path
        // uses.
        String columns = string.Empty;
        String columnValues = string.Empty;
        String updatecolumns = string.Empty;
        // SrNo (string) is the row key that the reference dictionary is looked up with. srNo (int)
        // is the 1-based row position reported on failure.
        String SrNo = string.Empty;
        String strDistId = string.Empty;
        String strDistCode = string.Empty;
        String LinkValue = string.Empty;

        // objComm runs the metadata lookups and the user-id lookups through the connection string
        // instead of through con, so these reads never take part in the write transaction.
        GenClass objComm = new GenClass();
        DataTable dtImportSequence = new DataTable();
        Export expLog = new Export();
        // ds1 holds the chosen template-detail rows, and ds2 the prepared import data, one
        // DataTable per target table, indexed by table name. ds3 holds the post-process scripts.
        DataSet ds1 = new DataSet();
        DataSet ds2 = new DataSet();
        DataSet ds3 = new DataSet();
        // TemplateId1 through TemplateId3 are read only in the post-process loop, and only when
        // blnPrinam is true. This method does not assign them.
        String TemplateId1 = string.Empty;
        String TemplateId2 = string.Empty;
        String TemplateId3 = string.Empty;
        int intUserId = 0;
        // pTempVar2 receives the count(*) results of the special-table existence checks.
        // CheckEntries receives them for the *DETAILS and *OUTLETS checks in the generic path.
        int pTempVar2 = 0;
        int srNo = 0;
        int CheckEntries = 0;
        // processid sets how many passes the write loop and the post-process loop make. Each loop
        // copies it into i before it starts.
        int processid = 0;
        // dtIssue is rebuilt on every call, so issues from an earlier import are not carried over.
        dtIssue.Rows.Clear();
        // The four columns match the positional arguments of every dtIssue.Rows.Add call below:
        // Action, RowNo, ColumnName and Error.
        dtIssue = new DataTable();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        DateTime SysDate;
        // odbcSQL is reused for every statement in the write phase. Only its CommandText and
        // CommandTimeout change, so it keeps the connection and transaction that are set once
        // after con.Open.
        OdbcCommand odbcSQL = new OdbcCommand();
        // trans stays null until BeginTransaction succeeds. The rollback calls test for null
        // because con.Open or BeginTransaction can fail before it is set.
        OdbcTransaction trans = null;
        OdbcConnection con = new OdbcConnection();
        // The write connection reads the same appSettings key as the objComm lookups, so reads and
        // writes go to the same database.
        con.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        String SQL = string.Empty;
        // Three similar names play different roles. mutextcolumns is the list of writable column
        // names. mWhereColumns (capital C) is the key column of the current table. mWherecolumns
        // (lowercase c) accumulates the "GroupId = '...'" condition for *DETAILS rows.
        string mutextcolumns = string.Empty;
        string mWhereColumns = string.Empty;
        string mWherecolumns = string.Empty;
        DataTable oldvalueTable = new DataTable();
        // NewValueTable receives one row per audited column. The columns are the key column, the
        // key value, the table, the column (or group), the new value, an empty OldValue and a
        // select that reads the stored value. It is handed to CreateSelsalixAuditLogEntries
        // together with the snapshot taken before the writes.
        DataTable NewValueTable = new DataTable();
        NewValueTable.Columns.Add("PrimaryKeyColumn");
        NewValueTable.Columns.Add("PrimaryKeyValue");
        NewValueTable.Columns.Add("TableName");
        NewValueTable.Columns.Add("ColumnName");
        NewValueTable.Columns.Add("NewValue");
        NewValueTable.Columns.Add("OldValue");
        NewValueTable.Columns.Add("Query");

        // Everything up to the start of the transaction runs inside this outer try. An exception
        // there returns false with Msg set to the CSV-import message.
        try
        {
            // Old values are read before any write, so the audit can show values as they were
            // before the import.
            oldvalueTable = getOldValues(DtData, TemplateId, strColumnNameId);
            // The database server's clock is used, not the web server's, so stored times match the
            // getdate() values written elsewhere.
            SysDate = Convert.ToDateTime(objComm.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));
            // Substring over the full length returns the whole string, so the split gives one
            // entry per comma-separated id. A trailing comma therefore produces an empty last
            // entry, and its lookup still runs.
            String[] mutextcolumnsList = strColumnNameId.Substring(0, strColumnNameId.Length).Split(',');
            for (int i = 0; i < mutextcolumnsList.Count<string>(); i++)
            {
                // Each chosen template-detail id is turned into its BaseTableColumn, the name of
                // the target-table column that the id represents.
                SQL = "select BaseTableColumn from SelsalixTemplateDetails where Id='" + EscapeSqlValue(mutextcolumnsList[i].ToString()) + "'  ";
                string mutextcolumn = objComm.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], SQL);
                // The names are joined with commas in the order the ids were given. For example,
                // ids mapping to Code and Name give "Code,Name".
                if (mutextcolumns != "") { mutextcolumns = mutextcolumns + "," + mutextcolumn; }
                else
                {
                    mutextcolumns = mutextcolumn;
                }
            }
            // Wrapping the list in commas lets every later check use Contains(",NAME,") and match
            // a whole column name only. For example, "CODE,NAME" becomes ",CODE,NAME,", so a
            // column called "AME" is not matched by "NAME". The AREAID, and BRANCHID, entries
            // appended further down keep this trailing-comma form.
            mutextcolumns = "," + mutextcolumns.ToUpper() + ",";
            // strQuery is not declared in this method. It is a member of the class that is shared
            // with other code, and it is overwritten here and reused later for the audit select
            // texts.
            strQuery = "select id from SelsalixTemplateDetails where TemplateMasterId='" + EscapeSqlValue(TemplateId) + "' and Visible=1 and IsPrimary=1";
            String mWhereColumnId = objComm.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // mWhereColumnId is the id of the template's visible primary column, or empty when the
            // template has none.
            if (mWhereColumnId != "")
            {
                // The visible primary column is appended so it is loaded with the chosen columns.
                // A trailing comma on the input is trimmed first to avoid an empty entry.
                strColumnNameId = strColumnNameId.TrimEnd(',') + "," + mWhereColumnId;
            }
            else
            {
                // With no primary column, the last character is dropped. This assumes the input
                // ends with a comma.
                strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
            }
            // Ordering by Sequence keeps the rows of ds1 in the template's column order.
            // CreateImportData receives them in that order.
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + EscapeSqlValue(TemplateId) + "' and id in(" + BuildSqlInList(strColumnNameId) + ") order by Sequence";

            ds1 = objComm.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery.ToString());
            // Later code treats each DataTable's TableName in ds2 as a target table name. It
            // expects every table to have a SrNo column and the key column that mWhereColumns
            // resolves to.
            ds2 = CreateImportData(ds1.Tables[0], DtData, TemplateId);
            DataRow[] foundRows;
            // If AREA or BRANCH group columns are chosen, their id columns are added to the
            // writable set so the looked-up ids are stored.
            foundRows = ds1.Tables[0].Select("GroupId = 'AREA' OR GroupId = 'BRANCH'");
            if (foundRows.Length > 0)
            {
                foreach (DataRow d in foundRows)
                {
                    // The group names are compared after ToUpper, so "Area" and "area" match too.
                    // Each id column is appended at most once, and groups other than AREA and
                    // BRANCH add nothing.
                    if (d["GroupId"].ToString().ToUpper() == "AREA" && mutextcolumns.Contains("AREAID,") == false)
                    {
                        mutextcolumns += "AREAID,";
                    }
                    else if (d["GroupId"].ToString().ToUpper() == "BRANCH" && mutextcolumns.Contains("BRANCHID,") == false)
                    {
                        mutextcolumns += "BRANCHID,";
                    }
                }
            }
            if (ds2 != null)
            {
                int i = 1;
                processid = 1;
                // i starts at 1, so this loop body runs exactly once. processid is also 1, so the
                // write loop and the post-process loop below each run once too.
                for (; i > 0; i--)
                {
                    // DefineSequence returns at least a SeqNo column and a table-name column at
                    // index 1. The copy below walks the tables in ascending SeqNo.
                    dtImportSequence = DefineSequence(ds2);
                    DataView dvSequence = dtImportSequence.DefaultView;
                    dvSequence.Sort = "SeqNo";
                    // ToTable copies the sorted view into a new table, so the row index seq
                    // follows SeqNo order instead of insertion order.
                    DataTable dtSequence = dvSequence.ToTable();
                    // The relation filter below reads five columns from dtRelations:
                    // RefrenceTable, TemplateId, BaseTable, BaseTableColumn and ReferenceColumn.
                    DataTable dtRelations = CreateRelations();
                    for (int seq = 0; seq < dtSequence.Rows.Count; seq++)
                    {
                        // Column 1 of the DefineSequence output holds the table name. Sorting by
                        // SeqNo decides the order in which reference values are copied between
                        // tables.
                        BaseTable = dtSequence.Rows[seq][1].ToString().ToUpper();
                        // For these three master tables, ds2 must contain a table with that name
                        // and ID and USERID columns. The USERID column is then filled from the
                        // database by ID.
                        if (BaseTable == "CUSTOMERMASTER" || BaseTable == "DISTRIBUTORMASTER" || BaseTable == "SUPPLIERMASTER")
                        {
                            for (int k = 0; k < ds2.Tables[BaseTable].Rows.Count; k++)
                            {
                                // The lookup runs before the transaction starts, so it sees the
                                // user id that is already stored for the existing master row.
                                SQL = "select UserId from " + BaseTable + " where Id='" + EscapeSqlValue(ds2.Tables[BaseTable].Rows[k]["ID"].ToString()) + "'";
                                strUserId = objComm.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], SQL);
                                // If the lookup returns nothing, intUserId is 0 for this row.
                                if (strUserId != "")
                                {
                                    // A stored UserId that is not numeric makes Convert.ToInt32
                                    // throw. The outer catch then returns false before anything is
                                    // written.
                                    intUserId = Convert.ToInt32(strUserId);
                                }
                                else
                                {
                                    intUserId = 0;
                                }
                                // User ids are stored as 15-character zero-padded strings. For
                                // example, 42 becomes "000000000000042".
                                ds2.Tables[BaseTable].Rows[k]["USERID"] = intUserId.ToString().Trim().PadLeft(15, '0');
                                if (ds2.Tables.Contains("USERMASTER"))
                                {
                                    // This relies on USERMASTER row k lining up by position with
                                    // base-table row k.
                                    ds2.Tables["USERMASTER"].Rows[k]["ID"] = intUserId.ToString().Trim().PadLeft(15, '0');
                                }
                            }
                        }
                        // Because CaseSensitive is false, the uppercased BaseTable matches
                        // relation rows whose RefrenceTable is written in any case, such as
                        // "CustomerMaster".
                        dtRelations.CaseSensitive = false;
                        // The filter selects the relations in which the current table is the one
                        // that receives a value from another table.
                        DataRow[] relationRows = dtRelations.Select("RefrenceTable = '" + BaseTable + "' AND TemplateId ='" + EscapeSqlValue(TemplateId) + "'");
                        if (relationRows != null && relationRows.Length > 0)
                        {
                            for (int rel = 0; rel < relationRows.Length; rel++)
                            {
                                RefColumn = relationRows[rel]["BaseTable"].ToString();
                                RefColumn1 = relationRows[rel]["BaseTableColumn"].ToString();
                                RefColumn2 = relationRows[rel]["RefrenceTable"].ToString();
                                RefColumn3 = relationRows[rel]["ReferenceColumn"].ToString();
                                // If the source table of a relation is not part of this import,
                                // the relation is skipped without error.
                                if (ds2.Tables.Contains(RefColumn))
                                {
                                    DataView dvReference = new DataView(ds2.Tables[RefColumn]);
                                    Dictionary<string, string> referenceValues = new Dictionary<string, string>();
                                    // Only distinct (SrNo, column) pairs are kept. If one SrNo
                                    // carries two different values, Add throws, and the outer
                                    // catch reports an import failure.
                                    DataTable dtReference = dvReference.ToTable(true, "SrNo", RefColumn1);
                                    for (int r = 0; r < dtReference.Rows.Count; r++)
                                    {
                                        // ToTable put SrNo first, so index 1 is RefColumn1. For
                                        // example, source rows (SrNo 1, Id 10) and (SrNo 2, Id 11)
                                        // give {"1":"10","2":"11"}. A referencing row with SrNo 2
                                        // then receives 11.
                                        referenceValues.Add(dtReference.Rows[r]["SrNo"].ToString(), dtReference.Rows[r][1].ToString());
                                    }
                                    // The loop bound uses BaseTable while the body indexes
                                    // RefColumn2. The relation filter selects RefrenceTable =
                                    // BaseTable, so both name the same table. A SrNo with no entry
                                    // in referenceValues throws KeyNotFoundException.
                                    for (int r = 0; r < ds2.Tables[BaseTable].Rows.Count; r++)
                                    {
                                        SrNo = ds2.Tables[RefColumn2].Rows[r]["SrNo"].ToString();
                                        // The referencing row receives the value that the
                                        // referenced table holds for the same template row (same
                                        // SrNo).
                                        ds2.Tables[RefColumn2].Rows[r][RefColumn3] = referenceValues[SrNo];
                                    }
                                }
                            }
                        }
                    }
                    // This marks all filled-in reference values as unchanged. Nothing later
                    // depends on RowState; the rows are read back by value.
                    ds2.AcceptChanges();
                }

                // The finally block attached to this try closes con and logs dtIssue whether the
                // write phase succeeds or fails.
                try
                {
                    try
                    {
                        i = processid;
                        // If Open throws, trans is still null, and the catch below only records
                        // the issue.
                        con.Open();
                        // All writes below go through odbcSQL on this connection, so they commit
                        // or roll back together. The ReturnScaler and FillCombo lookups open their
                        // own connection and do not see uncommitted rows from this transaction.
                        trans = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                        odbcSQL.Connection = con;
                        // ADO.NET requires a command on a connection with a pending local
                        // transaction to carry that transaction, so it is attached once here for
                        // every later ExecuteNonQuery and ExecuteScalar on odbcSQL.
                        odbcSQL.Transaction = trans;
                        for (; i > 0; i--)
                        {
                            // The tables are written in ds2's own order, not in the DefineSequence
                            // order used for the reference copy above.
                            for (int idx = 0; idx < ds2.Tables.Count; idx++)
                            {
                                // The where column is resolved in this order: the relation's
                                // BaseTableColumn when the table is a base table, then its
                                // referenceColumn when the table is referenced, then the
                                // template's visible primary column.
                                SQL = "select BaseTableColumn from SelsalixMasterRelation where templateid='" + EscapeSqlValue(TemplateId) + "' and BaseTable='" + ds2.Tables[idx].TableName + "'";
                                mWhereColumns = objComm.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], SQL);
                                if (mWhereColumns.Trim() == "")
                                {
                                    SQL = "select referenceColumn from SelsalixMasterRelation where templateid='" + EscapeSqlValue(TemplateId) + "' and refrenceTable='" + ds2.Tables[idx].TableName + "'";
                                    mWhereColumns = objComm.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], SQL);
                                }
                                // When neither relation column applies, the table is keyed by the
                                // template's primary column. mWhereColumns is used both as a SQL
                                // column name and as a ds2 column index below, so the DataTable
                                // must contain that column.
                                if (mWhereColumns.Trim() == "")
                                {
                                    SQL = "select BaseTableColumn from SelsalixTemplateDetails where TemplateMasterId='" + EscapeSqlValue(TemplateId) + @"' and Visible=1 and IsPrimary=1";
                                    mWhereColumns = objComm.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], SQL);
                                }
                                for (int j = 0; j < ds2.Tables[idx].Rows.Count; j++)
                                {
                                    columns = string.Empty;
                                    columnValues = string.Empty;
                                    updatecolumns = string.Empty;
                                    ColumnNames = string.Empty;
                                    strColumnValues = string.Empty;
                                    // strTable is reset for every row, so each audit entry
                                    // describes only that row's values.
                                    strTable = "Import " + ds2.Tables[idx].TableName + " through SelsalixTemplate page with values,";
                                    srNo = j + 1;
                                    // This is a standalone if, not part of the chain below. After
                                    // its mappings are handled, a ROUTEMASTER row still reaches
                                    // the generic update branch.
                                    if (ds2.Tables[idx].TableName.ToString().ToUpper() == "ROUTEMASTER" && ds2.Tables.Contains("ROUTEAREAMAPPING") == true)
                                    {
                                        DataRow[] foundRows1;
                                        // Only routes that also have rows in this import's
                                        // ROUTEAREAMAPPING table have their existing mappings
                                        // moved to history and cleared.
                                        foundRows1 = ds2.Tables["ROUTEAREAMAPPING"].Select("RouteID='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["Id"].ToString().Trim()) + "'");
                                        if (foundRows1.Length > 0)
                                        {
                                            // The existing mappings are copied to the history
                                            // table before the delete below. Reversing the two
                                            // statements would leave nothing to copy.
                                            SQL = "insert into RouteAreaMappingHistory(RouteMasterID,RouteAreaID,InsertedBy,FromDate,DeletedOn) select RouteId,RouteAreaID,'" + HttpContext.Current.Session["UserId"] + "',InsertDate,getdate() from ROUTEAREAMAPPING where RouteId ='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["Id"].ToString().Trim()) + "'";
                                            odbcSQL.CommandText = SQL;
                                            // A CommandTimeout of 0 makes ADO.NET wait without
                                            // limit, so a long statement never times out on the
                                            // client side.
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                            // Every existing area mapping for the route is
                                            // removed. The ROUTEAREAMAPPING rows of this import
                                            // then re-insert the ones that remain, so a route ends
                                            // up with exactly the imported areas.
                                            SQL = "Delete from RouteAreaMapping where RouteId ='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["Id"].ToString().Trim()) + "'";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                        }
                                    }
                                    if (ds2.Tables[idx].TableName.ToString().ToUpper() == "CUSTOMERLINK")
                                    {
                                        // When the row's ID column is empty, links are found
                                        // through DistributorId and Code pairs. Otherwise ID lists
                                        // the CUSTOMERLINK ids directly.
                                        strCustCode = ds2.Tables[idx].Rows[j]["ID"].ToString().Trim();
                                        if (strCustCode == "")
                                        {
                                            strDistId = ds2.Tables[idx].Rows[j]["DistributorId"].ToString();
                                            strDistCode = ds2.Tables[idx].Rows[j]["Code"].ToString();
                                            // DistributorId and Code are '|'-separated lists
                                            // matched by position. For example, "5|7" with "A|B"
                                            // gives the pairs (5,A) and (7,B). If Code has fewer
                                            // parts, an IndexOutOfRangeException rolls back the
                                            // whole import.
                                            String[] DistId = strDistId.Split('|');
                                            String[] DistCode = strDistCode.Split('|');
                                            for (int i5 = 0; i5 < DistId.Count<string>(); i5++)
                                            {
                                                // Distributor ids are padded to 15 characters to
                                                // match the stored form: "5" becomes
                                                // "000000000000005".
                                                SQL = "select  count(*) from CUSTOMERLINK where DistributorId='" + EscapeSqlValue(DistId[i5].ToString().PadLeft(15, '0')) + "'" + " and  Code='" + EscapeSqlValue(DistCode[i5].ToString()) + "' ";
                                                odbcSQL.CommandText = SQL;
                                                odbcSQL.CommandTimeout = 0;
                                                pTempVar2 = Convert.ToInt32(odbcSQL.ExecuteScalar());
                                                // Only existing links are updated. A pair that is
                                                // not found is skipped without an error.
                                                if (pTempVar2 != 0)
                                                {
                                                    // Update link customer id
                                                    SQL = "Update CUSTOMERLINK set TargetId='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["TargetId"].ToString()) + "',IsLinkUpdated=1 where DistributorId='" + EscapeSqlValue(DistId[i5].ToString().PadLeft(15, '0')) + "'" + " and  Code='" + EscapeSqlValue(DistCode[i5].ToString()) + "' ";
                                                    odbcSQL.CommandText = SQL;
                                                    odbcSQL.CommandTimeout = 0;
                                                    odbcSQL.ExecuteNonQuery();
                                                    // The audit text is built without quoting and
                                                    // escaped only when it is put into the auditlog
                                                    // insert on the next line.
                                                    strTable = "SelsalixTemplate:Update CUSTOMERLINK set TargetId=" + ds2.Tables[idx].Rows[j]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + DistId[i5].ToString().PadLeft(15, '0') + "" + " and  Code=" + DistCode[i5].ToString() + " ";
                                                    SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                                    odbcSQL.CommandText = SQL;
                                                    odbcSQL.ExecuteNonQuery();
                                                }
                                            }

                                        }
                                        else
                                        {
                                            String[] CustLinkId = strCustCode.Split('|');
                                            // Every id in the list receives the same TargetId,
                                            // LinkValue, from this row.
                                            LinkValue = ds2.Tables[idx].Rows[j]["TargetId"].ToString();
                                            Int32 talargetid = 0;
                                            for (int i5 = 0; i5 < CustLinkId.Count<string>(); i5++)
                                            {
                                                if (CustLinkId[i5].ToString() != "")
                                                {
                                                    // An empty segment keeps the previous id (0 before
                                                    // any has been parsed), so that id is checked again.
                                                    // A non-numeric segment throws and rolls back the
                                                    // whole import.
                                                    talargetid = Convert.ToInt32(CustLinkId[i5].ToString());
                                                }
                                                SQL = "select  count(*) from CUSTOMERLINK where ID='" + Convert.ToString(talargetid) + "' ";
                                                odbcSQL.CommandText = SQL;
                                                odbcSQL.CommandTimeout = 0;
                                                pTempVar2 = Convert.ToInt32(odbcSQL.ExecuteScalar());
                                                if (pTempVar2 != 0)
                                                {
                                                    // Update link customer id
                                                    SQL = "Update CUSTOMERLINK set TargetId='" + EscapeSqlValue(LinkValue) + "',IsLinkUpdated=1 where ID='" + Convert.ToString(talargetid) + "' ";
                                                    odbcSQL.CommandText = SQL;
                                                    odbcSQL.CommandTimeout = 0;
                                                    odbcSQL.ExecuteNonQuery();
                                                    strTable = "SelsalixTemplate:Update CUSTOMERLINK set TargetId=" + LinkValue + ",IsLinkUpdated=1 where ID=" + Convert.ToString(talargetid);
                                                    SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                                    odbcSQL.CommandText = SQL;
                                                    odbcSQL.CommandTimeout = 0;
                                                    odbcSQL.ExecuteNonQuery();
                                                }
                                            }
                                        }
                                    }
                                    else if (ds2.Tables[idx].TableName.ToString().ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                                    {
                                        // CUSTOMERDIVISIONSALESMAN is keyed by the pair CustomerId
                                        // and DivisionId. The count decides between update and
                                        // insert below.
                                        SQL = "select  count(*) from CUSTOMERDIVISIONSALESMAN where Customerid='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["CustomerId"].ToString()) + "' and DivisionId='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["DivisionId"].ToString()) + "' ";
                                        odbcSQL.CommandText = SQL;
                                        odbcSQL.CommandTimeout = 0;
                                        pTempVar2 = Convert.ToInt32(odbcSQL.ExecuteScalar());
                                        // ParentIdList is built from the UserCode values of
                                        // fnGetUserParent joined with trailing commas, and cut to
                                        // 4000 characters.
                                        SQL = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["UserId"].ToString()) + "') FOR XML PATH('')),0,4000)";
                                        odbcSQL.CommandText = SQL;
                                        odbcSQL.CommandTimeout = 0;
                                        // If the query yields SQL NULL, for example when
                                        // fnGetUserParent returns no rows, ExecuteScalar returns
                                        // DBNull. The cast then throws, and the whole import rolls
                                        // back.
                                        String ParentIdList = (string)odbcSQL.ExecuteScalar();
                                        SQL = "select Name from usermaster where id='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["UserId"].ToString()) + "'";
                                        odbcSQL.CommandText = SQL;
                                        odbcSQL.CommandTimeout = 0;
                                        // If no usermaster row matches, ExecuteScalar returns null
                                        // and Salesman stays null. EscapeSqlValue then writes an
                                        // empty string.
                                        String Salesman = (string)odbcSQL.ExecuteScalar();
                                        // This is an upsert keyed on (CustomerId, DivisionId).
                                        // Either branch writes the user id, the parent list and
                                        // the salesman name.
                                        if (pTempVar2 != 0)
                                        {
                                            SQL = "Update CUSTOMERDIVISIONSALESMAN set UserId='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["UserId"].ToString()) + "',ParentIdList='" + EscapeSqlValue(ParentIdList) + "',Salesman='" + EscapeSqlValue(Salesman) + "' where Customerid='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["CustomerId"].ToString()) + "' and DivisionId='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["DivisionId"].ToString()) + "'";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                            // The audit text for an update records only the user,
                                            // customer and division, not ParentIdList or Salesman.
                                            strTable = "SelsalixTemplate:Update CUSTOMERDIVISIONSALESMAN set UserId=" + ds2.Tables[idx].Rows[j]["UserId"].ToString() + " where Customerid=" + ds2.Tables[idx].Rows[j]["CustomerId"].ToString() + " and DivisionId=" + ds2.Tables[idx].Rows[j]["DivisionId"].ToString() + "";
                                            SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                        }
                                        else
                                        {
                                            SQL = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId,ParentIdList,Salesman) values ('" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["CustomerId"].ToString()) + "','" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["DivisionId"].ToString()) + "','" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["UserId"].ToString()) + "','" + EscapeSqlValue(ParentIdList) + "','" + EscapeSqlValue(Salesman) + "')";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                            strTable = "SelsalixTemplate:Insert CUSTOMERDIVISIONSALESMAN set UserId=" + ds2.Tables[idx].Rows[j]["UserId"].ToString() + ",Customerid=" + ds2.Tables[idx].Rows[j]["CustomerId"].ToString() + " and DivisionId=" + ds2.Tables[idx].Rows[j]["DivisionId"].ToString() + "";
                                            SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();

                                        }
                                    }
                                    else if (ds2.Tables[idx].TableName.ToString().ToUpper() == "ROUTEOUTLETMASTER")
                                    {
                                        // ROUTEOUTLETMASTER is keyed by OutletId alone. The count
                                        // decides whether RouteId is replaced or a new row is
                                        // inserted.
                                        SQL = "select  count(*) from ROUTEOUTLETMASTER where OutletId='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["OutletId"].ToString()) + "'";
                                        odbcSQL.CommandText = SQL;
                                        odbcSQL.CommandTimeout = 0;
                                        pTempVar2 = Convert.ToInt32(odbcSQL.ExecuteScalar());
                                        // Each outlet keeps a single route row. An existing
                                        // OutletId has its RouteId replaced rather than getting a
                                        // second row.
                                        if (pTempVar2 != 0)
                                        {
                                            SQL = "Update ROUTEOUTLETMASTER set RouteId='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["RouteId"].ToString()) + "' where OutletId='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["OutletId"].ToString()) + "'";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                            strTable = "SelsalixTemplate:Update ROUTEOUTLETMASTER set RouteId=" + ds2.Tables[idx].Rows[j]["RouteId"].ToString() + " where OutletId=" + ds2.Tables[idx].Rows[j]["OutletId"].ToString() + " ";
                                            SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                        }
                                        else
                                        {
                                            SQL = "insert into ROUTEOUTLETMASTER (OutletId,RouteId) values ('" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["OutletId"].ToString()) + "','" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["RouteId"].ToString()) + "')";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                            strTable = "SelsalixTemplate:Insert ROUTEOUTLETMASTER set OutletId=" + ds2.Tables[idx].Rows[j]["OutletId"].ToString() + ",RouteId=" + ds2.Tables[idx].Rows[j]["RouteId"].ToString();
                                            SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                        }
                                    }
                                    else if (ds2.Tables[idx].TableName.ToString().ToUpper() == "ROUTEAREAMAPPING")
                                    {
                                        // A route-area mapping is identified by the pair RouteID
                                        // and RouteAreaID.
                                        SQL = "select  count(*) from ROUTEAREAMAPPING where RouteID='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["RouteID"].ToString()) + "' and RouteAreaID = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["RouteAreaID"].ToString()) + "'";
                                        odbcSQL.CommandText = SQL;
                                        odbcSQL.CommandTimeout = 0;
                                        pTempVar2 = Convert.ToInt32(odbcSQL.ExecuteScalar());
                                        // An existing route-area pair only has its insert date and
                                        // user refreshed.
                                        if (pTempVar2 != 0)
                                        {
                                            // Update Route Area Mapping
                                            SQL = "Update ROUTEAREAMAPPING set InsertDate=getdate(),InsertedBy='" + HttpContext.Current.Session["UserId"] + "' where RouteID='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["RouteID"].ToString()) + "' and RouteAreaID = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["RouteAreaID"].ToString()) + "'";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                            // The audit text records the pair that was refreshed.
                                            // InsertDate and InsertedBy are not included.
                                            strTable = "SelsalixTemplate:Update ROUTEAREAMAPPING set RouteAreaID=" + ds2.Tables[idx].Rows[j]["RouteAreaID"].ToString() + " where RouteID=" + ds2.Tables[idx].Rows[j]["RouteID"].ToString() + " ";
                                            SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                        }
                                        else
                                        {
                                            SQL = "insert into ROUTEAREAMAPPING (RouteID,RouteAreaID,InsertDate,InsertedBy) values ('" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["RouteID"].ToString()) + "','" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["RouteAreaID"].ToString()) + "',getdate(),'" + HttpContext.Current.Session["UserId"] + "')";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                            strTable = "SelsalixTemplate:Insert ROUTEOUTLETMASTER set RouteID=" + ds2.Tables[idx].Rows[j]["RouteID"].ToString() + ",RouteAreaID=" + ds2.Tables[idx].Rows[j]["RouteAreaID"].ToString();
                                            SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                        }
                                    }
                                    else if (ds2.Tables[idx].TableName.ToString().ToUpper() == "ZYLEMCUSTOMERMDMINTEGRATION")
                                    {
                                        // This table is keyed by CustomerID alone, and both
                                        // branches stamp MDMLASTEDITDATE with the database time.
                                        SQL = "select  count(*) from ZYLEMCUSTOMERMDMINTEGRATION where CustomerID='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["CustomerID"].ToString()) + "'";
                                        odbcSQL.CommandText = SQL;
                                        odbcSQL.CommandTimeout = 0;
                                        pTempVar2 = Convert.ToInt32(odbcSQL.ExecuteScalar());
                                        if (pTempVar2 != 0)
                                        {
                                            SQL = "Update ZYLEMCUSTOMERMDMINTEGRATION set MDMID='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["MDMID"].ToString()) + "',MDMLASTEDITDATE=getdate() where CustomerID='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["CustomerID"].ToString()) + "'";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                            strTable = "SelsalixTemplate:Update ZYLEMCUSTOMERMDMINTEGRATION set MDMID=" + ds2.Tables[idx].Rows[j]["MDMID"].ToString() + ",MDMLASTEDITDATE=getdate() where CustomerID=" + ds2.Tables[idx].Rows[j]["CustomerID"].ToString() + " ";
                                            SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                        }
                                        else
                                        {
                                            SQL = "insert into ZYLEMCUSTOMERMDMINTEGRATION (CustomerID,MDMID,MDMLASTEDITDATE) values ('" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["CustomerID"].ToString()) + "','" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["MDMID"].ToString()) + "',getdate())";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                            strTable = "SelsalixTemplate:Insert ZYLEMCUSTOMERMDMINTEGRATION set CustomerID=" + ds2.Tables[idx].Rows[j]["CustomerID"].ToString() + ",MDMID=" + ds2.Tables[idx].Rows[j]["MDMID"].ToString();
                                            SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                        }
                                    }
                                    else if (ds2.Tables[idx].TableName.ToString().ToUpper() == "USERAREAMAPPING")
                                    {
                                        SQL = "select  count(*) from USERAREAMAPPING where UserId='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["UserId"].ToString()) + "' and UserAreaId='" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["UserAreaId"].ToString()) + "'";
                                        odbcSQL.CommandText = SQL;
                                        odbcSQL.CommandTimeout = 0;
                                        pTempVar2 = Convert.ToInt32(odbcSQL.ExecuteScalar());
                                        // The mapping is insert-only. Existing pairs are left
                                        // untouched, and no audit row is written for this table.
                                        if (pTempVar2 == 0)
                                        {
                                            SQL = "insert into USERAREAMAPPING (UserId,UserAreaId) values ('" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["UserId"].ToString()) + "','" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["UserAreaId"].ToString()) + "')";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            odbcSQL.ExecuteNonQuery();
                                        }
                                    }
                                    else
                                    {
                                        // Any table not handled above comes here. Its row is
                                        // written column by column from ds2 into the update or
                                        // insert lists.
                                        BaseTable = ds2.Tables[idx].TableName;
                                        // strCustCode is cleared for each row, so a GroupId from
                                        // the previous row cannot tag this row's audit entry.
                                        strCustCode = string.Empty;
                                        // Columns are visited in ds2 column order. A GroupId
                                        // column must come before the writable column that its
                                        // audit row should carry, because the group tag is read
                                        // only by later columns.
                                        for (int i1 = 0; i1 < ds2.Tables[idx].Columns.Count; i1++)
                                        {

                                            // SrNo and TemplateId are import bookkeeping columns
                                            // and are never written to the target table.
                                            if (ds2.Tables[idx].Columns[i1].ColumnName.ToUpper() == "SRNO")
                                                continue;
                                            else if (ds2.Tables[idx].Columns[i1].ColumnName.ToUpper() == "TEMPLATEID")
                                                continue;
                                            else if (ds2.Tables[idx].Columns[i1].ColumnName.ToUpper() == "LASTEDITDATE" || ds2.Tables[idx].Columns[i1].ColumnName.ToUpper() == "UPDATEDON")
                                            {
                                                // Timestamp columns are written whether or not they
                                                // are in mutextcolumns.
                                                columns = columns + ds2.Tables[idx].Columns[i1].ColumnName + ",";
                                                // Edit timestamps take the database clock read once
                                                // into SysDate, so every row in one import carries
                                                // the same time, formatted MM/dd/yyyy HH:mm:ss.
                                                updatecolumns = updatecolumns + "" + ds2.Tables[idx].Columns[i1].ColumnName + " = '" + SysDate.ToString("MM/dd/yyyy HH:mm:ss") + "',";
                                                // The same string is used for SET and VALUES. In a
                                                // .NET custom format, '/' and ':' are replaced by
                                                // the current culture's date and time separators.
                                                columnValues = columnValues + "'" + SysDate.ToString("MM/dd/yyyy HH:mm:ss") + "',";
                                                strQuery = "select " + ds2.Tables[idx].Columns[i1].ColumnName + " from " + BaseTable + " where " + mWhereColumns + "='" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "'";
                                                // The row fills the seven NewValueTable columns in
                                                // order, and OldValue is left empty. strQuery
                                                // selects the column's stored value by the row's
                                                // key.
                                                NewValueTable.Rows.Add(mWhereColumns == null ? "" : mWhereColumns, ds2.Tables[idx].Rows[j][mWhereColumns].ToString() == null ? "" : ds2.Tables[idx].Rows[j][mWhereColumns].ToString(), BaseTable == null ? "" : BaseTable, ds2.Tables[idx].Columns[i1].ColumnName == null ? "" : ds2.Tables[idx].Columns[i1].ColumnName, SysDate.ToString("MM/dd/yyyy HH:mm:ss") == null ? "" : SysDate.ToString("MM/dd/yyyy HH:mm:ss"), "", strQuery == null ? "" : strQuery);

                                            }
                                            else if (ds2.Tables[idx].Columns[i1].ColumnName.ToUpper() == "UPDATEDBY" || ds2.Tables[idx].Columns[i1].ColumnName.ToUpper() == "EDITEDBY")
                                            {
                                                columns = columns + ds2.Tables[idx].Columns[i1].ColumnName + ",";
                                                // The editing user comes from the session UserId. No
                                                // NewValueTable row is added for these columns, so
                                                // they do not appear in the per-column audit.
                                                updatecolumns = updatecolumns + "" + ds2.Tables[idx].Columns[i1].ColumnName + " = '" + HttpContext.Current.Session["UserId"] + "',";
                                                columnValues = columnValues + "'" + HttpContext.Current.Session["UserId"] + "',";
                                            }
                                            // In *DETAILS tables, GroupId becomes part of the row
                                            // key (mWherecolumns) rather than an updated column.
                                            // strCustCode keeps the group so the next mutable
                                            // column's audit row can be filtered by it.
                                            if (ds2.Tables[idx].Columns[i1].ColumnName.ToUpper().Trim() == "GROUPID" && BaseTable.ToUpper().Contains("DETAILS"))
                                            {
                                                // For example, a GroupId of G1 adds "GroupId =
                                                // 'G1'," to mWherecolumns. The trailing comma is
                                                // trimmed where the key condition is used.
                                                mWherecolumns = mWherecolumns + "" + ds2.Tables[idx].Columns[i1].ColumnName + " = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j][i1].ToString()) + "',";
                                                ColumnNames = ColumnNames + ds2.Tables[idx].Columns[i1].ColumnName + ",";
                                                strColumnValues = strColumnValues + "'" + EscapeSqlValue(ds2.Tables[idx].Rows[j][i1].ToString()) + "',";
                                                strCustCode = ds2.Tables[idx].Rows[j][i1].ToString();
                                                strTable = strTable + "" + ds2.Tables[idx].Columns[i1].ColumnName + " : " + ds2.Tables[idx].Rows[j][i1].ToString() + ",";
                                            }
                                            else if (mutextcolumns.Contains("," + ds2.Tables[idx].Columns[i1].ColumnName.ToUpper() + ",") == true && ds2.Tables[idx].Columns[i1].ColumnName.ToUpper() != "ID")
                                            {
                                                updatecolumns = updatecolumns + "" + ds2.Tables[idx].Columns[i1].ColumnName + " = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j][i1].ToString()) + "',";
                                                columns = columns + ds2.Tables[idx].Columns[i1].ColumnName + ",";
                                                columnValues = columnValues + "'" + EscapeSqlValue(ds2.Tables[idx].Rows[j][i1].ToString()) + "',";
                                                ColumnNames = ColumnNames + ds2.Tables[idx].Columns[i1].ColumnName + ",";
                                                strColumnValues = strColumnValues + "'" + EscapeSqlValue(ds2.Tables[idx].Rows[j][i1].ToString()) + "',";
                                                // The group is attached to exactly one audit row and
                                                // then cleared. Later columns of the same row fall
                                                // through to the plain query.
                                                if (!String.IsNullOrEmpty(strCustCode))
                                                {
                                                    strQuery = "select " + ds2.Tables[idx].Columns[i1].ColumnName + " from " + BaseTable + " where " + mWhereColumns + "='" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "' and groupid='" + EscapeSqlValue(strCustCode) + "'";
                                                    // In this case the ColumnName field of the audit row
                                                    // holds the group value (strCustCode) and not the
                                                    // column name. The select also filters by groupid.
                                                    NewValueTable.Rows.Add(mWhereColumns == null ? "" : mWhereColumns, ds2.Tables[idx].Rows[j][mWhereColumns].ToString() == null ? "" : ds2.Tables[idx].Rows[j][mWhereColumns].ToString(), BaseTable == null ? "" : BaseTable, strCustCode == null ? "" : strCustCode, ds2.Tables[idx].Rows[j][i1].ToString() == null ? "" : ds2.Tables[idx].Rows[j][i1].ToString(), "", strQuery == null ? "" : strQuery);
                                                    strCustCode = string.Empty;
                                                }
                                                else
                                                {
                                                    strQuery = "select " + ds2.Tables[idx].Columns[i1].ColumnName + " from " + BaseTable + " where " + mWhereColumns + "='" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "'";
                                                    NewValueTable.Rows.Add(mWhereColumns == null ? "" : mWhereColumns, ds2.Tables[idx].Rows[j][mWhereColumns].ToString() == null ? "" : ds2.Tables[idx].Rows[j][mWhereColumns].ToString(), BaseTable == null ? "" : BaseTable, ds2.Tables[idx].Columns[i1].ColumnName == null ? "" : ds2.Tables[idx].Columns[i1].ColumnName, ds2.Tables[idx].Rows[j][i1].ToString() == null ? "" : ds2.Tables[idx].Rows[j][i1].ToString(), "", strQuery == null ? "" : strQuery);
                                                }
                                                // For outlets, the OutletClass value is also written
                                                // to OutletClassificationId. The table must contain
                                                // that column, or the indexer throws.
                                                if (ds2.Tables[idx].TableName.ToUpper().Trim() == "OUTLETS" && ds2.Tables[idx].Columns[i1].ColumnName.ToUpper() == "OUTLETCLASS")
                                                {
                                                    // The value is read through "Outletclass".
                                                    // DataColumnCollection falls back to a
                                                    // case-insensitive match, so this finds the
                                                    // OutletClass column.
                                                    updatecolumns = updatecolumns + "" + ds2.Tables[idx].Columns["OutletClassificationId"].ColumnName + " = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["Outletclass"].ToString()) + "',";
                                                    columns = columns + ds2.Tables[idx].Columns["OutletClassificationId"].ColumnName + ",";
                                                    columnValues = columnValues + "'" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["Outletclass"].ToString()) + "',";
                                                    strQuery = "select " + ds2.Tables[idx].Columns[i1].ColumnName + " from " + BaseTable + " where " + mWhereColumns + "='" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "'";
                                                    NewValueTable.Rows.Add(mWhereColumns == null ? "" : mWhereColumns, ds2.Tables[idx].Rows[j][mWhereColumns].ToString() == null ? "" : ds2.Tables[idx].Rows[j][mWhereColumns].ToString(), BaseTable == null ? "" : BaseTable, ds2.Tables[idx].Columns["OutletClassificationId"].ColumnName == null ? "" : ds2.Tables[idx].Columns["OutletClassificationId"].ColumnName, ds2.Tables[idx].Rows[j]["Outletclass"].ToString() == null ? "" : ds2.Tables[idx].Rows[j]["Outletclass"].ToString(), "", strQuery == null ? "" : strQuery);
                                                }
                                                // In the same way, OutletType is mirrored into
                                                // OutletTypeId, which must exist in the table.
                                                if (ds2.Tables[idx].TableName.ToUpper().Trim() == "OUTLETS" && ds2.Tables[idx].Columns[i1].ColumnName.ToUpper() == "OUTLETTYPE")
                                                {
                                                    updatecolumns = updatecolumns + "" + ds2.Tables[idx].Columns["OutletTypeId"].ColumnName + " = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["Outlettype"].ToString()) + "',";
                                                    columns = columns + ds2.Tables[idx].Columns["OutletTypeId"].ColumnName + ",";
                                                    columnValues = columnValues + "'" + EscapeSqlValue(ds2.Tables[idx].Rows[j]["Outlettype"].ToString()) + "',";
                                                    strQuery = "select " + ds2.Tables[idx].Columns[i1].ColumnName + " from " + BaseTable + " where " + mWhereColumns + "='" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "'";
                                                    NewValueTable.Rows.Add(mWhereColumns == null ? "" : mWhereColumns, ds2.Tables[idx].Rows[j][mWhereColumns].ToString() == null ? "" : ds2.Tables[idx].Rows[j][mWhereColumns].ToString(), BaseTable == null ? "" : BaseTable, ds2.Tables[idx].Columns["OutletTypeId"].ColumnName == null ? "" : ds2.Tables[idx].Columns["OutletTypeId"].ColumnName, ds2.Tables[idx].Rows[j]["Outlettype"].ToString() == null ? "" : ds2.Tables[idx].Rows[j]["Outlettype"].ToString(), "", strQuery == null ? "" : strQuery);
                                                }
                                                // Only writable columns add "name : value" pairs to
                                                // the audit text. Timestamp and user columns do not.
                                                strTable = strTable + "" + ds2.Tables[idx].Columns[i1].ColumnName + " : " + ds2.Tables[idx].Rows[j][i1].ToString() + ",";
                                            }
                                        }
                                        // Each list was built with a trailing comma; this drops
                                        // it. For example, "A='1',B='2'," becomes "A='1',B='2'".
                                        if (updatecolumns.Length > 0) { updatecolumns = updatecolumns.Substring(0, updatecolumns.Length - 1); }
                                        if (columns.Length > 0) { columns = columns.Substring(0, columns.Length - 1); }
                                        if (columnValues.Length > 0) { columnValues = columnValues.Substring(0, columnValues.Length - 1); }
                                        if (strColumnValues.Length > 0) { strColumnValues = strColumnValues.Substring(0, strColumnValues.Length - 1); }
                                        if (ColumnNames.Length > 0) { ColumnNames = ColumnNames.Substring(0, ColumnNames.Length - 1); }
                                        // strTable ends with "," after the last "name : value"
                                        // pair, or after the prefix when no column was added.
                                        if (strTable.Length > 0) { strTable = strTable.Substring(0, strTable.Length - 1); }
                                        // The table name is assigned again unchanged before it
                                        // decides which write form applies.
                                        BaseTable = ds2.Tables[idx].TableName;
                                        // Only *DETAILS and *OUTLETS tables can receive new rows.
                                        // All other tables are update-only, so rows with unknown
                                        // keys change nothing.
                                        if (BaseTable.ToUpper().Contains("DETAILS"))
                                        {
                                            // A details row is identified by the where column
                                            // together with its GroupId. The same key can hold one
                                            // row per group.
                                            SQL = "select  count(*) from " + BaseTable + " where " + mWhereColumns + " = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "' and " + mWherecolumns.TrimEnd(',') + "";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            CheckEntries = Convert.ToInt32(odbcSQL.ExecuteScalar());
                                            if (CheckEntries != 0)
                                            {
                                                // The update sets only the writable columns. The key
                                                // and the group condition appear in the WHERE clause
                                                // and are not changed.
                                                SQL = "Update " + ds2.Tables[idx].TableName + " set  " + updatecolumns + " where " + mWhereColumns + " = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "'";
                                                SQL = SQL + " and " + mWherecolumns.TrimEnd(',');
                                            }
                                            else
                                            {
                                                // An insert into a details table uses
                                                // ColumnNames/strColumnValues, which include
                                                // GroupId. columns/columnValues do not.
                                                SQL = "Insert into " + ds2.Tables[idx].TableName + "(" + mWhereColumns + "," + ColumnNames + ") values ('" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "'," + strColumnValues + ")";
                                            }
                                            // The statement is logged before it runs, so a
                                            // statement that fails is already in the log when the
                                            // catch below writes the error.
                                            expLog.WriteToLog("SelsalixTemplate page, UpdateData", "Query:" + SQL + ".Qurey:");
                                            // mWherecolumns is accumulated per row and must be
                                            // reset here. Otherwise the next row's key would carry
                                            // this row's GroupId as well.
                                            mWherecolumns = "";
                                        }
                                        else if (BaseTable.ToUpper().Contains("OUTLETS"))
                                        {
                                            // *OUTLETS rows are matched by the key column alone,
                                            // and no group condition applies.
                                            SQL = "select  count(*) from " + BaseTable + " where " + mWhereColumns + " = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "'";
                                            odbcSQL.CommandText = SQL;
                                            odbcSQL.CommandTimeout = 0;
                                            CheckEntries = Convert.ToInt32(odbcSQL.ExecuteScalar());
                                            if (CheckEntries != 0)
                                            {
                                                SQL = "Update " + ds2.Tables[idx].TableName + " set  " + updatecolumns + " where " + mWhereColumns + " = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "'";
                                            }
                                            else
                                            {
                                                // The insert uses columns and columnValues, which
                                                // hold the timestamp, user and writable columns,
                                                // including the mirrored OutletClassificationId and
                                                // OutletTypeId.
                                                SQL = "Insert into " + ds2.Tables[idx].TableName + " (" + mWhereColumns + "," + columns + ") Values('" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "'," + columnValues + ") ";
                                            }
                                            expLog.WriteToLog("SelsalixTemplate page, UpdateData", "Query:" + SQL + ".Qurey:");
                                            mWherecolumns = "";
                                        }
                                        else
                                        {
                                            // A row in any other table only updates existing
                                            // records; its key value comes from the same ds2 row.
                                            SQL = "Update " + ds2.Tables[idx].TableName + " set  " + updatecolumns + " where " + mWhereColumns + " = '" + EscapeSqlValue(ds2.Tables[idx].Rows[j][mWhereColumns].ToString()) + "'";
                                            expLog.WriteToLog("SelsalixTemplate page, SaveData", "Query:" + SQL + ".Qurey:");
                                        }
                                        // The statement is logged a second time without a prefix,
                                        // just before it runs.
                                        expLog.WriteToLog("SelsalixTemplate page, UpdateData", SQL);
                                        odbcSQL.CommandText = SQL;
                                        odbcSQL.CommandTimeout = 0;
                                        // The statement runs inside the transaction. If it throws,
                                        // control goes to the catch below, which rolls back every
                                        // table written so far.
                                        odbcSQL.ExecuteNonQuery();
                                        //Audit Log
                                        SQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + HttpContext.Current.Session.SessionID + "','" + HttpContext.Current.Session["UserId"] + "','" + EscapeSqlValue(strTable) + "',convert(varchar,getdate(),120))";
                                        odbcSQL.CommandText = SQL;
                                        odbcSQL.ExecuteNonQuery();
                                    }
                                }
                            }
                        }

                        if (blnValue)
                        {
                            // Audit entries are built from the new values collected above and the
                            // snapshot taken before the writes, and they are written before the
                            // commit.
                            CreateSelsalixAuditLogEntries(NewValueTable, oldvalueTable);
                            // Post-process scripts run only after the commit, outside the
                            // transaction. Their failures set Msg but leave the import committed
                            // and the return value true.
                            trans.Commit();
                            dtIssue.Rows.Add("Save Data", "", "", "After saving data tables.");
                            i = processid;
                            try
                            {
                                for (; i > 0; i--)
                                {
                                    // blnPrinam is never set to true in this method, so TemplateId
                                    // stays as passed.
                                    if (blnPrinam)
                                    {
                                        if (i == 3) { TemplateId = TemplateId1; }
                                        else if (i == 2) { TemplateId = TemplateId2; }
                                        else if (i == 1) { TemplateId = TemplateId3; }
                                    }

                                    // The post-process scripts are loaded from the template's
                                    // SelsalixTemplatePostProcess rows in Sequence order.
                                    SQL = "select * from SelsalixTemplatePostProcess where TemplateMasterId='" + EscapeSqlValue(TemplateId) + "' order by Sequence";
                                    ds3 = objComm.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", SQL.ToString());
                                    for (int pTempVar3 = 0; pTempVar3 < ds3.Tables[0].Rows.Count; pTempVar3++)
                                    {
                                        // Each PostProcessExecutable value is run as SQL text, in
                                        // Sequence order, on the same open connection.
                                        SQL = ds3.Tables[0].Rows[pTempVar3]["PostProcessExecutable"].ToString();
                                        // A fresh command is created with no transaction, which
                                        // matches the connection's state after the commit. Each
                                        // script runs as written, without escaping.
                                        odbcSQL = new OdbcCommand(SQL, con);
                                        odbcSQL.CommandTimeout = 0;
                                        odbcSQL.ExecuteNonQuery();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // SQL still holds the text of the script that failed, so the log
                                // shows which post-process step raised the error.
                                expLog.WriteToLog("SelsalixTemplate page, UpdateData", "Query:" + SQL + ".Error:" + ex.Message);
                                // Msg is a class-level field shared with the page. It is the only
                                // signal that a post-process step failed.
                                Msg = "Error while Executing Post Process.";
                            }
                        }
                        else
                        {
                            if (trans != null)
                                trans.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any error in the write phase rolls back every table. srNo reports the
                        // 1-based row within the table that was being written.
                        blnValue = false;
                        // trans is null here when con.Open or BeginTransaction threw. In that case
                        // nothing was written and there is nothing to roll back.
                        if (trans != null)
                        {
                            trans.Rollback();
                        }
                        // RowNo reports srNo, the 1-based row in the table being written.
                        // BaseTable is assigned only by the sequence loop and the generic branch,
                        // so after a failure in a special table it names the last table those set.
                        dtIssue.Rows.Add("Save Data in " + BaseTable, srNo.ToString(), "", "Application Error : " + ex.Message);
                        expLog.WriteToLog("SelsalixTemplate page, UpdateData", ex.Message);
                        expLog.WriteToLog("SelsalixTemplate page, UpdateData", SQL);
                    }
                }
                finally
                {
                    // The connection is closed on every path out of the write phase, including
                    // after the post-process scripts.
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                    // Issues are written to the log even after a successful save, because a "Save
                    // Data" entry is always added.
                    if (dtIssue.Rows.Count > 0)
                    {
                        // WriteToLog receives every issue collected in this call, including the
                        // "Save Data" entry added after a successful commit.
                        WriteToLog(dtIssue);
                    }
                }
            }
            else
            {
                // A null result from CreateImportData means no rows were prepared; nothing is
                // written.
                Msg = "Error while Creating Import Data from File";
                // blnValue is set to false when no import data could be built, and no transaction
                // is opened.
                blnValue = false;
            }
        }
        catch (Exception ex)
        {
            // Failures before the transaction starts (metadata lookups, building import data) end
            // here. No database changes have been made at that point.
            expLog.WriteToLog("SelsalixTemplate page, UpdateData", ex.Message);
            // This message covers every failure before the write phase, from the template lookups
            // to the reference copy, and no write has been made at that point.
            Msg = "Error while Importing CSV File";
            blnValue = false;
        }

        // When the result is false, the details are in Msg, dtIssue or the expLog entries,
        // depending on which phase failed.
        return blnValue;
    }
}
