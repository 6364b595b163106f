/*
 * Imports uploaded rows into the master tables a template describes, inside one database
 * transaction. UpdateData reads the old values for auditing and looks up which template columns
 * were chosen. CreateImportData then splits the input into one DataTable per target table, and
 * generated keys are copied from base tables into the tables that reference them. Every table and
 * row is then written as an insert, an update, or a delete-and-replace, per-column audit entries
 * are stored, the transaction commits, and the template's post-process commands run in sequence
 * order. Problems are gathered in dtIssue, shown in dgIssueGrid and logged, and EscapeSql doubles
 * quotes in every value built into SQL text.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using Selsalix.Class;
using System.Collections.Generic;
using System.Web;
using System.Linq;
using System.Data.Common;

public partial class SelsalixMasterTemplateImporting : Page
{
    /// <summary>
    /// Returns true when the import was written and committed, and false when building the import
    /// data or any write fails. DtData holds the uploaded rows. strColumnNameId is a
    /// comma-separated list of SelsalixTemplateDetails ids that ends with a comma, for example
    /// "12,15,". The method uses page members such as objGen, exp, dtIssue, Session,
    /// rblUpdateMaster and the labels, so it works only during a request on this page.
    /// </summary>
    public bool UpdateData(DataTable DtData, string TemplateId, string strColumnNameId)
    {
        // Starts true and is set false only by the catch blocks and by the null dsTables branch;
        // the commit branch below tests it.
        bool success = true;

        // Holds one row per written column: the key column and key value that identify the record,
        // the table, the column, the new value, a blank old value, and a select that reads the
        // column's current value. It is filled during the writes and passed with dtAudit to
        // CreateSelsalixAuditLogEntries before the commit.
        DataTable dtBulkInsert = new DataTable();

        string gencode = string.Empty;
        string strBaseTable = string.Empty;
        string strQuery1 = string.Empty;
        string strKey1 = string.Empty;
        string fldValue = string.Empty;
        string fldvalue2 = string.Empty;
        string fldName = string.Empty;
        string fldValues = string.Empty;
        string fldValues2 = string.Empty;
        string fldNames2 = string.Empty;
        string logstr = string.Empty;
        string str1 = string.Empty;
        string Distributorid = string.Empty;
        string Code = string.Empty;
        string Link = string.Empty;
        string clid = string.Empty;
        // Upper-case, comma-wrapped list of the base-table columns the user chose. The generic
        // write path writes a table column only when its name appears in this list.
        string strNotNullColNames = string.Empty;
        DataTable dtExcelRecords = new DataTable();
        DataSet dsTables = new DataSet();

        // Holds the user id found for a customer, distributor or supplier record, or 0 when there
        // is none.
        int templateId_ret = 0;
        // rowCnt receives the count(*) results of the existence checks. RowCnt is the 1-based
        // number of the row being written, and it is reported in dtIssue when a write fails.
        int rowCnt = 0;
        int RowCnt = 0;

        // Clears the earlier rows, then adds the four columns the issue grid shows.
        dtIssue.Rows.Clear();



        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");



        DateTime dtoday;

        // Mycommand1 is reused for every statement in the write loop, so each one runs on
        // Myconnection inside Mytransaction. Mytransaction stays null until BeginTransaction, and
        // the rollback checks below rely on that.
        OdbcCommand Mycommand1 = new OdbcCommand();
        OdbcTransaction Mytransaction = null;
        OdbcConnection Myconnection = new OdbcConnection();

        // Uses the same configured connection string that the objGen lookups use.
        Myconnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        string str = string.Empty;
        string strKey = string.Empty;
        string strPK = string.Empty;
        string groupId = string.Empty;

        DataTable dtAudit = new DataTable();
        DataRow drNewRow;

        dtBulkInsert.Columns.Add("PrimaryKeyColumn");
        dtBulkInsert.Columns.Add("PrimaryKeyValue");
        dtBulkInsert.Columns.Add("TableName");
        dtBulkInsert.Columns.Add("ColumnName");
        dtBulkInsert.Columns.Add("NewValue");
        dtBulkInsert.Columns.Add("OldValue");
        dtBulkInsert.Columns.Add("Query");

        try
        {
            // Runs before anything is written, so dtAudit holds the values as they were before
            // this import. rblUpdateMaster.SelectedValue decides what getOldValues reads.
            dtAudit = getOldValues(DtData, rblUpdateMaster.SelectedValue, strColumnNameId);

            // Takes the timestamp from the database server instead of the web server, so the
            // LASTEDITDATE and UPDATEDON values written below match the database clock. The same
            // value is used for every row of this import.
            dtoday = Convert.ToDateTime(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));

            // Drops the trailing comma so Split yields no empty id: "12,15," becomes "12,15".
            string strColumnIds = strColumnNameId.Substring(0, strColumnNameId.Length - 1);

            foreach (string ident in strColumnIds.Split(','))
            {
                // Runs one scalar lookup per chosen id, and the returned column names are joined
                // in the order the ids were listed.
                str = "select BaseTableColumn from SelsalixTemplateDetails where Id='" + EscapeSql(ident) + "'  ";
                gencode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], str);

                if (strNotNullColNames != "")
                {
                    strNotNullColNames = strNotNullColNames + "," + gencode;
                }
                else
                {
                    strNotNullColNames = gencode;
                }
            }
            // Upper-cases the list and wraps it in commas so that a lookup for ",NAME," matches a
            // whole column name and not part of another name. For example, "Code,Name" becomes
            // ",CODE,NAME,".
            strNotNullColNames = "," + strNotNullColNames.ToUpper() + ",";

            // Finds the template's visible primary column so its detail row is loaded even when
            // the user did not pick it.
            strQuery = "select id from SelsalixTemplateDetails where TemplateMasterId='" + EscapeSql(TemplateId) + "' and Visible=1 and IsPrimary=1";


            gencode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);



            // strColumnNameId still ends with a comma, so appending the primary id gives
            // "12,15,3". When there is no primary column, the comma is stripped instead, giving
            // "12,15".
            if (gencode != "")
            {
                strColumnNameId += gencode;

            }
            else
            {
                strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
            }

            // Trims, escapes and quotes each id, so "12,15,3" becomes "'12','15','3'" for the IN
            // list.
            string strColumnIdList = string.Join(",", strColumnNameId.Split(',').Select(ident => "'" + EscapeSql(ident.Trim()) + "'"));
            // Sorts by Sequence, the column order the template defines. The resulting table is
            // what CreateImportData receives to shape dsTables.
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + EscapeSql(TemplateId) + "' and id in(" + strColumnIdList + ") order by Sequence";
            DataSet dstmc = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            dsTables = CreateImportData(dstmc.Tables[0], DtData, TemplateId);


            // When the template has columns grouped as AREA or BRANCH, AREAID or BRANCHID is added
            // to the written columns. The Contains check keeps a name from being added twice. The
            // list already ends with a comma, so appending "AREAID," keeps the comma-wrapped form.
            DataRow[] drArrAreaBranch = dstmc.Tables[0].Select("GroupId = 'AREA' OR GroupId = 'BRANCH'");
            if (drArrAreaBranch.Length > 0)
            {
                foreach (DataRow drData in drArrAreaBranch)
                {
                    if (drData["GroupId"].ToString().ToUpper() == "AREA" && !strNotNullColNames.Contains("AREAID,"))
                        strNotNullColNames += "AREAID,";
                    else if (drData["GroupId"].ToString().ToUpper() == "BRANCH" && !strNotNullColNames.Contains("BRANCHID,"))
                        strNotNullColNames += "BRANCHID,";
                }
            }
            if (dsTables != null)
            {
                // loopcount is 1, so each for loop that counts down from it runs its body once.
                int loopcount = 1;
                int strloopcount2 = 1;

                for (int icount = loopcount; icount > 0; icount--)
                {
                    // The result of DefineSequence is sorted by SeqNo, and column 1 of each row
                    // names a table in dsTables. The sorted order decides which table's keys are
                    // filled in first.
                    dtExcelRecords = DefineSequence(dsTables);
                    DataView dvSequence = dtExcelRecords.DefaultView;
                    dvSequence.Sort = "SeqNo";
                    DataTable dtSequence = dvSequence.ToTable();
                    DataTable relations = CreateRelations();

                    for (int iseq = 0; iseq < dtSequence.Rows.Count; iseq++)
                    {
                        // Customer, distributor and supplier master rows get the UserId already
                        // stored for their Id, zero-padded to 15 characters. For example, 42
                        // becomes "000000000000042", and a record with no user gets fifteen zeros.
                        str1 = dtSequence.Rows[iseq][1].ToString().ToUpper();
                        if (str1 == "CUSTOMERMASTER" || str1 == "DISTRIBUTORMASTER" || str1 == "SUPPLIERMASTER")
                        {
                            for (int irow = 0; irow < dsTables.Tables[str1].Rows.Count; irow++)
                            {
                                str = "select UserId from " + str1 + " where Id='" + EscapeSql(dsTables.Tables[str1].Rows[irow]["ID"].ToString()) + "'";
                                gencode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], str);
                                templateId_ret = 0;
                                if (gencode != "")
                                {
                                    templateId_ret = Convert.ToInt32(gencode);
                                }

                                dsTables.Tables[str1].Rows[irow]["USERID"] = templateId_ret.ToString().Trim().PadLeft(15, '0');
                                // Writes the same user id into the USERMASTER row at the same
                                // index. Rows are matched by position, not by key, so USERMASTER
                                // must have at least as many rows as the master table.
                                if (dsTables.Tables.Contains("USERMASTER"))
                                {
                                    dsTables.Tables["USERMASTER"].Rows[irow]["ID"] = templateId_ret.ToString().Trim().PadLeft(15, '0');
                                }
                            }
                        }

                        // str1 is upper-cased, so the filter must ignore case to match
                        // RefrenceTable as it is stored.
                        relations.CaseSensitive = false;
                        // Each matching relation says that ReferenceColumn of the current table
                        // takes its value from BaseTableColumn of BaseTable, with rows paired by
                        // SrNo.
                        DataRow[] getparent = relations.Select("RefrenceTable = '" + str1 + "' AND TemplateId ='" + TemplateId + "'");
                        if (getparent != null)
                        {
                            if (getparent.Length > 0)
                            {
                                for (int cnt = 0; cnt < getparent.Length; cnt++)
                                {
                                    strBaseTable = getparent[cnt]["BaseTable"].ToString();
                                    strKey = getparent[cnt]["BaseTableColumn"].ToString();
                                    strQuery1 = getparent[cnt]["RefrenceTable"].ToString();
                                    strKey1 = getparent[cnt]["ReferenceColumn"].ToString();

                                    if (dsTables.Tables.Contains(strBaseTable))
                                    {
                                        DataView view = new DataView(dsTables.Tables[strBaseTable]);
                                        Dictionary<string, string> wte = new Dictionary<string, string>();

                                        // Distinct (SrNo, key) pairs from the base table become a
                                        // map from SrNo to key. If one SrNo carries two different
                                        // key values, Dictionary.Add throws ArgumentException and
                                        // the outer catch ends the import with false.
                                        DataTable test = view.ToTable(true, new string[] { "SrNo", strKey });
                                        for (int itable = 0; itable < test.Rows.Count; itable++)
                                        {
                                            wte.Add(test.Rows[itable]["SrNo"].ToString(), test.Rows[itable][1].ToString());
                                        }
                                        // Copies the key into every row of the referencing table
                                        // from the base row with the same SrNo. For example, base
                                        // row SrNo 3 with key "000000000000017" sets that key on
                                        // every referencing row with SrNo 3. A SrNo missing from
                                        // the base table makes the indexer throw
                                        // KeyNotFoundException.
                                        for (int irow = 0; irow < dsTables.Tables[str1].Rows.Count; irow++)
                                        {
                                            groupId = dsTables.Tables[strQuery1].Rows[irow]["SrNo"].ToString();
                                            dsTables.Tables[strQuery1].Rows[irow][strKey1] = wte[groupId];
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Accepts the in-memory edits on the DataSet. The writes below read current
                    // values and never look at row state.
                    dsTables.AcceptChanges();
                }

                try
                {
                    loopcount = strloopcount2;
                    // The connection opens and the transaction begins only after all in-memory
                    // preparation is done. The objGen.ReturnScaler lookups inside the loop are not
                    // issued on Mycommand1 and do not get Mytransaction.
                    Myconnection.Open();
                    // With ReadUncommitted, the existence counts run in this transaction can also
                    // see rows that other sessions have not yet committed.
                    Mytransaction = Myconnection.BeginTransaction(IsolationLevel.ReadUncommitted);

                    Mycommand1.Connection = Myconnection;
                    Mycommand1.Transaction = Mytransaction;

                    for (int icount = loopcount; icount > 0; icount--)
                    {
                        // Tables are written in dsTables order, one row at a time. A failure on
                        // any statement jumps to the catch below, which rolls back everything
                        // written so far.
                        for (int i = 0; i < dsTables.Tables.Count; i++)
                        {
                            // The table's key column is resolved in up to three lookups. First it
                            // is the BaseTableColumn where this table is a relation's BaseTable;
                            // failing that, the referenceColumn where it is the referencing table;
                            // failing that, the template's visible primary column. strPK is then
                            // used both as the SQL column name and as the DataTable column to
                            // read.
                            str = "select BaseTableColumn from SelsalixMasterRelation where templateid='" + EscapeSql(TemplateId) + "' and BaseTable='" + dsTables.Tables[i].TableName + "'";
                            strPK = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], str);
                            if (strPK.Trim() == "")
                            {
                                str = "select referenceColumn from SelsalixMasterRelation where templateid='" + EscapeSql(TemplateId) + "' and refrenceTable='" + dsTables.Tables[i].TableName + "'";
                                strPK = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], str);
                            }
                            if (strPK.Trim() == "")
                            {
                                str = "select BaseTableColumn from SelsalixTemplateDetails where TemplateMasterId='" + EscapeSql(TemplateId) + "' and Visible=1 and IsPrimary=1";
                                strPK = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], str);
                            }

                            for (int irow = 0; irow < dsTables.Tables[i].Rows.Count; irow++)
                            {
                                // The field lists are reset for every row. fldvalue2 is not reset
                                // here; instead it is cleared after each details, outlets, ITEMBPC
                                // and distributor write.
                                fldValue = string.Empty;
                                fldName = string.Empty;
                                fldValues = string.Empty;
                                fldNames2 = string.Empty;
                                fldValues2 = string.Empty;
                                // Starts the audit text. The generic branch appends "Column :
                                // value," pairs to it, and the link branches replace it.
                                logstr = "Import " + dsTables.Tables[i].TableName + " through SelsalixMasterTemplateImporting page with values,";
                                RowCnt = irow + 1;
                                // Before a route's mappings are imported, its current
                                // ROUTEAREAMAPPING rows are copied to RouteAreaMappingHistory with
                                // the import time as DeletedOn, and then deleted. The deletion
                                // happens when the ROUTEMASTER table is reached, so ROUTEMASTER
                                // must come before ROUTEAREAMAPPING in dsTables for the newly
                                // imported mappings to remain.
                                if (dsTables.Tables[i].TableName.ToString().ToUpper() == "ROUTEMASTER" && dsTables.Tables.Contains("ROUTEAREAMAPPING"))
                                {
                                    DataRow[] drParent = dsTables.Tables["ROUTEAREAMAPPING"].Select("RouteID='" + dsTables.Tables[i].Rows[irow]["Id"].ToString().Trim() + "'");

                                    if (drParent.Length > 0)
                                    {
                                        str = "insert into RouteAreaMappingHistory(RouteMasterID,RouteAreaID,InsertedBy,FromDate,DeletedOn) select RouteId,RouteAreaID,'" + EscapeSql((string)Session["UserId"]) + "',InsertDate,getdate() from ROUTEAREAMAPPING where RouteId ='" + EscapeSql(dsTables.Tables[i].Rows[irow]["Id"].ToString().Trim()) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();


                                        str = "Delete from RouteAreaMapping where RouteId ='" + EscapeSql(dsTables.Tables[i].Rows[irow]["Id"].ToString().Trim()) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                }


                                #region For Customer Collection Commission Link
                                if (dsTables.Tables[i].TableName.ToString().ToUpper() == "CUSTOMERLINK")
                                {
                                    Link = dsTables.Tables[i].Rows[irow]["ID"].ToString().Trim();  //   this will contain uid list  of customerlink
                                    // With no link ids, DistributorId and Code hold '|'-separated
                                    // lists paired by position. For example, "1|2" with "A|B"
                                    // checks distributor "000000000000001" with code A and
                                    // "000000000000002" with code B. Fewer codes than distributor
                                    // ids makes Arr_Code[k] throw IndexOutOfRangeException.
                                    if (Link == "")
                                    {
                                        Distributorid = dsTables.Tables[i].Rows[irow]["DistributorId"].ToString();// this will contain distributor ids of excel
                                        Code = dsTables.Tables[i].Rows[irow]["Code"].ToString();// this will contain cutomer Codes of Excel

                                        string[] Arr_distId = Distributorid.Split('|');
                                        string[] Arr_Code = Code.Split('|');

                                        for (int k = 0; k < Arr_distId.Count(); k++)
                                        {
                                            str = "select  count(*) from CUSTOMERLINK where DistributorId='" + EscapeSql(Arr_distId[k].ToString().PadLeft(15, '0')) + "' and  Code='" + EscapeSql(Arr_Code[k].ToString()) + "' ";
                                            Mycommand1.CommandText = str;
                                            Mycommand1.CommandTimeout = 0;
                                            rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                            // Only links that already exist are updated with the
                                            // row's TargetId and flagged IsLinkUpdated. Pairs that
                                            // match nothing are skipped with no insert and no
                                            // issue row.
                                            if (rowCnt != 0)
                                            {
                                                str = "Update CUSTOMERLINK set TargetId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["TargetId"].ToString()) + "',IsLinkUpdated=1 where DistributorId='" + EscapeSql(Arr_distId[k].ToString().PadLeft(15, '0')) + "' and  Code='" + EscapeSql(Arr_Code[k].ToString()) + "' ";
                                                Mycommand1.CommandText = str;
                                                Mycommand1.CommandTimeout = 0;
                                                Mycommand1.ExecuteNonQuery();

                                                logstr = "SelsalixMasterTemplateImporting:Update CUSTOMERLINK set TargetId=" + dsTables.Tables[i].Rows[irow]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + Arr_distId[k].ToString().PadLeft(15, '0') + " and  Code=" + Arr_Code[k].ToString() + " ";

                                                // Each updated link gets its own auditlog row,
                                                // written in the same transaction.
                                                str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(logstr) + "',convert(varchar,getdate(),120))";

                                                Mycommand1.CommandText = str;
                                                Mycommand1.CommandTimeout = 0;
                                                Mycommand1.ExecuteNonQuery();
                                            }

                                        }

                                    }
                                    else
                                    {
                                        // With link ids, every non-empty id goes through
                                        // Convert.ToInt32, so non-numeric text throws
                                        // FormatException. An empty entry reuses the previous id:
                                        // "5||7" checks 5, 5 and 7, and an empty first entry
                                        // checks id 0.
                                        string[] Arr_link = Link.Split('|');
                                        clid = dsTables.Tables[i].Rows[irow]["TargetId"].ToString();

                                        int intlid = 0;

                                        for (int k = 0; k < Arr_link.Count(); k++)
                                        {
                                            if (Arr_link[k].ToString() != "")
                                            {
                                                intlid = Convert.ToInt32(Arr_link[k].ToString());
                                            }

                                            str = "select  count(*) from CUSTOMERLINK where ID='" + Convert.ToString(intlid) + "' ";
                                            Mycommand1.CommandText = str;
                                            Mycommand1.CommandTimeout = 0;
                                            rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                            if (rowCnt != 0)
                                            {
                                                str = "Update CUSTOMERLINK set TargetId='" + EscapeSql(clid) + "',IsLinkUpdated=1 where ID='" + Convert.ToString(intlid) + "' ";
                                                Mycommand1.CommandText = str;
                                                Mycommand1.CommandTimeout = 0;
                                                Mycommand1.ExecuteNonQuery();

                                                logstr = "SelsalixMasterTemplateImporting:Update CUSTOMERLINK set TargetId=" + clid + ",IsLinkUpdated=1 where ID=" + Convert.ToString(intlid);

                                                str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(logstr) + "',convert(varchar,getdate(),120))";

                                                Mycommand1.CommandText = str;
                                                Mycommand1.CommandTimeout = 0;
                                                Mycommand1.ExecuteNonQuery();
                                            }

                                        }

                                    }
                                }
                                #endregion


                                #region For Supplier Collection Commission Link
                                else if (dsTables.Tables[i].TableName.ToString().ToUpper() == "SUPPLIERLINK")
                                {
                                    // Follows the same flow as CUSTOMERLINK, against SUPPLIERLINK.
                                    // When ID is blank it uses '|'-separated distributor/code
                                    // pairs, otherwise '|'-separated link ids, and it updates only
                                    // links that already exist. Here the audit text is built in
                                    // strKey, not logstr.
                                    Link = dsTables.Tables[i].Rows[irow]["ID"].ToString().Trim();  //   this will contain uid list  of supplierlink
                                    if (Link == "")
                                    {
                                        Distributorid = dsTables.Tables[i].Rows[irow]["DistributorId"].ToString();
                                        Code = dsTables.Tables[i].Rows[irow]["Code"].ToString();

                                        string[] Arr_distId = Distributorid.Split('|');
                                        string[] Arr_Code = Code.Split('|');

                                        for (int k = 0; k < Arr_distId.Count(); k++)
                                        {
                                            str = "select  count(*) from SUPPLIERLINK where DistributorId='" + EscapeSql(Arr_distId[k].ToString().PadLeft(15, '0')) + "' and  Code='" + EscapeSql(Arr_Code[k].ToString()) + "' ";
                                            Mycommand1.CommandText = str;
                                            Mycommand1.CommandTimeout = 0;
                                            rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                            if (rowCnt != 0)
                                            {
                                                str = "Update SUPPLIERLINK set TargetId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["TargetId"].ToString()) + "',IsLinkUpdated=1 where DistributorId='" + EscapeSql(Arr_distId[k].ToString().PadLeft(15, '0')) + "' and  Code='" + EscapeSql(Arr_Code[k].ToString()) + "' ";
                                                Mycommand1.CommandText = str;
                                                Mycommand1.CommandTimeout = 0;
                                                Mycommand1.ExecuteNonQuery();

                                                strKey = "SelsalixMasterTemplateImporting:Update SUPPLIERLINK set TargetId=" + dsTables.Tables[i].Rows[irow]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + Arr_distId[k].ToString().PadLeft(15, '0') + " and  Code=" + Arr_Code[k].ToString() + " ";

                                                str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                                Mycommand1.CommandText = str;
                                                Mycommand1.CommandTimeout = 0;
                                                Mycommand1.ExecuteNonQuery();
                                            }

                                        }

                                    }
                                    else
                                    {
                                        string[] Arr_link = Link.Split('|');
                                        clid = dsTables.Tables[i].Rows[irow]["TargetId"].ToString();

                                        int intlid = 0;

                                        for (int k = 0; k < Arr_link.Count(); k++)
                                        {
                                            if (Arr_link[k].ToString() != "")
                                            {
                                                intlid = Convert.ToInt32(Arr_link[k].ToString());
                                            }

                                            str = "select  count(*) from SUPPLIERLINK where ID='" + Convert.ToString(intlid) + "' ";
                                            Mycommand1.CommandText = str;
                                            Mycommand1.CommandTimeout = 0;
                                            rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                            if (rowCnt != 0)
                                            {
                                                str = "Update SUPPLIERLINK set TargetId='" + EscapeSql(clid) + "',IsLinkUpdated=1 where ID='" + Convert.ToString(intlid) + "' ";
                                                Mycommand1.CommandText = str;
                                                Mycommand1.CommandTimeout = 0;
                                                Mycommand1.ExecuteNonQuery();

                                                strKey = "SelsalixMasterTemplateImporting:Update SUPPLIERLINK set TargetId=" + clid + ",IsLinkUpdated=1 where ID=" + Convert.ToString(intlid);

                                                str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                                Mycommand1.CommandText = str;
                                                Mycommand1.CommandTimeout = 0;
                                                Mycommand1.ExecuteNonQuery();
                                            }

                                        }

                                    }
                                }
                                #endregion

                                else if (dsTables.Tables[i].TableName.ToString().ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                                {
                                    // Upserts on CustomerId plus DivisionId. Before choosing
                                    // between update and insert, it fetches the salesman's parent
                                    // user codes and name so that both paths store them.
                                    str = "select  count(*) from CUSTOMERDIVISIONSALESMAN where Customerid='" + EscapeSql(dsTables.Tables[i].Rows[irow]["CustomerId"].ToString()) + "' and DivisionId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["DivisionId"].ToString()) + "' ";
                                    Mycommand1.CommandText = str;
                                    Mycommand1.CommandTimeout = 0;
                                    rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());

                                    // The codes from fnGetUserParent are concatenated with FOR XML
                                    // PATH into "A,B,C,", then cut by SUBSTRING starting at 0,
                                    // which returns at most 3999 characters. A NULL result comes
                                    // back as DBNull, and the string cast then throws, which ends
                                    // the import through the catch.
                                    str = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + EscapeSql(dsTables.Tables[i].Rows[irow]["UserId"].ToString()) + "') FOR XML PATH('')),0,4000)";
                                    Mycommand1.CommandText = str;
                                    Mycommand1.CommandTimeout = 0;
                                    string parentIdList = (string)Mycommand1.ExecuteScalar();

                                    // When there is no user row, ExecuteScalar returns null and
                                    // EscapeSql passes it through, so the concatenation stores an
                                    // empty string as Salesman.
                                    str = "select Name from usermaster where id='" + EscapeSql(dsTables.Tables[i].Rows[irow]["UserId"].ToString()) + "'";
                                    Mycommand1.CommandText = str;
                                    Mycommand1.CommandTimeout = 0;
                                    string strSalesman = (string)Mycommand1.ExecuteScalar();


                                    if (rowCnt != 0)
                                    {
                                        str = "Update CUSTOMERDIVISIONSALESMAN set UserId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["UserId"].ToString()) + "',ParentIdList='" + EscapeSql(parentIdList) + "',Salesman='" + EscapeSql(strSalesman) + "' where Customerid='" + EscapeSql(dsTables.Tables[i].Rows[irow]["CustomerId"].ToString()) + "' and DivisionId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["DivisionId"].ToString()) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                        strKey = "SelsalixMasterTemplateImporting:Update CUSTOMERDIVISIONSALESMAN set UserId=" + dsTables.Tables[i].Rows[irow]["UserId"].ToString() + " where Customerid=" + dsTables.Tables[i].Rows[irow]["CustomerId"].ToString() + " and DivisionId=" + dsTables.Tables[i].Rows[irow]["DivisionId"].ToString();

                                        str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        str = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId,ParentIdList,Salesman) values ('" + EscapeSql(dsTables.Tables[i].Rows[irow]["CustomerId"].ToString()) + "','" + EscapeSql(dsTables.Tables[i].Rows[irow]["DivisionId"].ToString()) + "','" + EscapeSql(dsTables.Tables[i].Rows[irow]["UserId"].ToString()) + "','" + EscapeSql(parentIdList) + "','" + EscapeSql(strSalesman) + "')";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                        strKey = "SelsalixMasterTemplateImporting:Insert CUSTOMERDIVISIONSALESMAN set UserId=" + dsTables.Tables[i].Rows[irow]["UserId"].ToString() + ",Customerid=" + dsTables.Tables[i].Rows[irow]["CustomerId"].ToString() + " and DivisionId=" + dsTables.Tables[i].Rows[irow]["DivisionId"].ToString() + "";

                                        str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                    }
                                }
                                else if (dsTables.Tables[i].TableName.ToString().ToUpper() == "ROUTEOUTLETMASTER")
                                {
                                    // Keeps one route per outlet. An existing OutletId row has its
                                    // RouteId replaced; otherwise a new row is inserted. Either
                                    // way an auditlog row follows.
                                    str = "select  count(*) from ROUTEOUTLETMASTER where OutletId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["OutletId"].ToString()) + "'";
                                    Mycommand1.CommandText = str;
                                    Mycommand1.CommandTimeout = 0;
                                    rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                    if (rowCnt != 0)
                                    {
                                        str = "Update ROUTEOUTLETMASTER set RouteId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["RouteId"].ToString()) + "' where OutletId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["OutletId"].ToString()) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                        strKey = "SelsalixMasterTemplateImporting:Update ROUTEOUTLETMASTER set RouteId=" + dsTables.Tables[i].Rows[irow]["RouteId"].ToString() + " where OutletId=" + dsTables.Tables[i].Rows[irow]["OutletId"].ToString() + " ";

                                        str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        str = "insert into ROUTEOUTLETMASTER (OutletId,RouteId) values ('" + EscapeSql(dsTables.Tables[i].Rows[irow]["OutletId"].ToString()) + "','" + EscapeSql(dsTables.Tables[i].Rows[irow]["RouteId"].ToString()) + "')";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                        strKey = "SelsalixMasterTemplateImporting:Insert ROUTEOUTLETMASTER set OutletId=" + dsTables.Tables[i].Rows[irow]["OutletId"].ToString() + ",RouteId=" + dsTables.Tables[i].Rows[irow]["RouteId"].ToString();

                                        str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                }
                                else if (dsTables.Tables[i].TableName.ToString().ToUpper() == "ROUTEAREAMAPPING")
                                {
                                    // The key is the pair RouteID plus RouteAreaID. An existing
                                    // pair only gets InsertDate and InsertedBy refreshed; a new
                                    // pair is inserted with the current user and the database
                                    // time.
                                    str = "select  count(*) from ROUTEAREAMAPPING where RouteID='" + EscapeSql(dsTables.Tables[i].Rows[irow]["RouteID"].ToString()) + "' and RouteAreaID = '" + EscapeSql(dsTables.Tables[i].Rows[irow]["RouteAreaID"].ToString()) + "'";
                                    Mycommand1.CommandText = str;
                                    Mycommand1.CommandTimeout = 0;
                                    rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                    if (rowCnt != 0)
                                    {
                                        str = "Update ROUTEAREAMAPPING set InsertDate=getdate(),InsertedBy='" + EscapeSql((string)Session["UserId"]) + "' where RouteID='" + EscapeSql(dsTables.Tables[i].Rows[irow]["RouteID"].ToString()) + "' and RouteAreaID = '" + EscapeSql(dsTables.Tables[i].Rows[irow]["RouteAreaID"].ToString()) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                        strKey = "SelsalixMasterTemplateImporting:Update ROUTEAREAMAPPING set RouteAreaID=" + dsTables.Tables[i].Rows[irow]["RouteAreaID"].ToString() + " where RouteID=" + dsTables.Tables[i].Rows[irow]["RouteID"].ToString() + " ";

                                        str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        str = "insert into ROUTEAREAMAPPING (RouteID,RouteAreaID,InsertDate,InsertedBy) values ('" + EscapeSql(dsTables.Tables[i].Rows[irow]["RouteID"].ToString()) + "','" + EscapeSql(dsTables.Tables[i].Rows[irow]["RouteAreaID"].ToString()) + "',getdate(),'" + EscapeSql((string)Session["UserId"]) + "')";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                        strKey = "SelsalixMasterTemplateImporting:Insert ROUTEOUTLETMASTER set RouteID=" + dsTables.Tables[i].Rows[irow]["RouteID"].ToString() + ",RouteAreaID=" + dsTables.Tables[i].Rows[irow]["RouteAreaID"].ToString();

                                        str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                }
                                else if (dsTables.Tables[i].TableName.ToString().ToUpper() == "ZYLEMCUSTOMERMDMINTEGRATION")
                                {
                                    // Upserts on CustomerID, and MDMLASTEDITDATE is set to the
                                    // database time on both paths.
                                    str = "select  count(*) from ZYLEMCUSTOMERMDMINTEGRATION where CustomerID='" + EscapeSql(dsTables.Tables[i].Rows[irow]["CustomerID"].ToString()) + "'";
                                    Mycommand1.CommandText = str;
                                    Mycommand1.CommandTimeout = 0;
                                    rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                    if (rowCnt != 0)
                                    {
                                        str = "Update ZYLEMCUSTOMERMDMINTEGRATION set MDMID='" + EscapeSql(dsTables.Tables[i].Rows[irow]["MDMID"].ToString()) + "',MDMLASTEDITDATE=getdate() where CustomerID='" + EscapeSql(dsTables.Tables[i].Rows[irow]["CustomerID"].ToString()) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                        strKey = "SelsalixMasterTemplateImporting:Update ZYLEMCUSTOMERMDMINTEGRATION set MDMID=" + dsTables.Tables[i].Rows[irow]["MDMID"].ToString() + ",MDMLASTEDITDATE=getdate() where CustomerID=" + dsTables.Tables[i].Rows[irow]["CustomerID"].ToString() + " ";

                                        str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        str = "insert into ZYLEMCUSTOMERMDMINTEGRATION (CustomerID,MDMID,MDMLASTEDITDATE) values ('" + EscapeSql(dsTables.Tables[i].Rows[irow]["CustomerID"].ToString()) + "','" + EscapeSql(dsTables.Tables[i].Rows[irow]["MDMID"].ToString()) + "',getdate())";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                        strKey = "SelsalixMasterTemplateImporting:Insert ZYLEMCUSTOMERMDMINTEGRATION set CustomerID=" + dsTables.Tables[i].Rows[irow]["CustomerID"].ToString() + ",MDMID=" + dsTables.Tables[i].Rows[irow]["MDMID"].ToString();

                                        str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                }
                                else if (dsTables.Tables[i].TableName.ToString().ToUpper() == "USERAREAMAPPING")
                                {
                                    // Inserts only when the UserId and UserAreaId pair is missing.
                                    // Existing pairs are left as they are, and this branch writes
                                    // no auditlog row.
                                    str = "select  count(*) from USERAREAMAPPING where UserId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["UserId"].ToString()) + "' and UserAreaId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["UserAreaId"].ToString()) + "'";
                                    Mycommand1.CommandText = str;
                                    Mycommand1.CommandTimeout = 0;
                                    rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                    if (rowCnt == 0)
                                    {
                                        str = "insert into USERAREAMAPPING (UserId,UserAreaId) values ('" + EscapeSql(dsTables.Tables[i].Rows[irow]["UserId"].ToString()) + "','" + EscapeSql(dsTables.Tables[i].Rows[irow]["UserAreaId"].ToString()) + "')";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                }
                                else if (dsTables.Tables[i].TableName.ToString().ToUpper() == "SMILESERVICEERPCODEMAPPING")
                                {
                                    // Upserts on DistributorId, keeping one ERP code per
                                    // distributor.
                                    str = "select  count(*) from SMILESERVICEERPCODEMAPPING where DistributorId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["DistributorId"].ToString()) + "'";
                                    Mycommand1.CommandText = str;
                                    Mycommand1.CommandTimeout = 0;
                                    rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                    if (rowCnt != 0)
                                    {
                                        str = "Update SMILESERVICEERPCODEMAPPING set SmileServiceERPCode='" + EscapeSql(dsTables.Tables[i].Rows[irow]["SmileServiceERPCode"].ToString()) + "' where DistributorId='" + EscapeSql(dsTables.Tables[i].Rows[irow]["DistributorId"].ToString()) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                        strKey = "SelsalixMasterTemplateImporting:Update SMILESERVICEERPCODEMAPPING set SmileServiceERPCode=" + dsTables.Tables[i].Rows[irow]["SmileServiceERPCode"].ToString() + " where DistributorId=" + dsTables.Tables[i].Rows[irow]["DistributorId"].ToString() + " ";

                                        str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        str = "insert into SMILESERVICEERPCODEMAPPING (DistributorId,SmileServiceERPCode) values ('" + EscapeSql(dsTables.Tables[i].Rows[irow]["DistributorId"].ToString()) + "','" + EscapeSql(dsTables.Tables[i].Rows[irow]["SmileServiceERPCode"].ToString()) + "')";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();

                                        strKey = "SelsalixMasterTemplateImporting:Insert SMILESERVICEERPCODEMAPPING set DistributorId=" + dsTables.Tables[i].Rows[irow]["DistributorId"].ToString() + ",SmileServiceERPCode=" + dsTables.Tables[i].Rows[irow]["SmileServiceERPCode"].ToString();

                                        str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strKey) + "',convert(varchar,getdate(),120))";

                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        Mycommand1.ExecuteNonQuery();
                                    }
                                }
                                else
                                {
                                    // The generic path builds several lists from the row's
                                    // columns. fldName and fldValues form the INSERT columns and
                                    // values, and fldValue the UPDATE SET list. For details
                                    // tables, fldNames2 and fldValues2 form a separate insert list
                                    // and fldvalue2 a match condition. SRNO and TEMPLATEID are
                                    // skipped and never written.
                                    str1 = dsTables.Tables[i].TableName;
                                    groupId = string.Empty;
                                    for (int col_cnt = 0; col_cnt < dsTables.Tables[i].Columns.Count; col_cnt++)
                                    {

                                        if (dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper() != "SRNO" && dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper() != "TEMPLATEID")
                                        {
                                            // Edit-date columns get the database time captured
                                            // earlier, in the format MM/dd/yyyy HH:mm:ss, along
                                            // with one audit entry per column.
                                            if (dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper() == "LASTEDITDATE" || dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper() == "UPDATEDON")
                                            {
                                                fldName = fldName + dsTables.Tables[i].Columns[col_cnt].ColumnName + ",";
                                                fldValue = fldValue + dsTables.Tables[i].Columns[col_cnt].ColumnName + " = '" + dtoday.ToString("MM/dd/yyyy HH:mm:ss") + "',";
                                                fldValues = fldValues + "'" + dtoday.ToString("MM/dd/yyyy HH:mm:ss") + "',";
                                                strQuery = "select " + dsTables.Tables[i].Columns[col_cnt].ColumnName + " from " + str1 + " where " + strPK + "='" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'";
                                                dtBulkInsert.Rows.Add(strPK, dsTables.Tables[i].Rows[irow][strPK].ToString(), str1, dsTables.Tables[i].Columns[col_cnt].ColumnName, dtoday.ToString("MM/dd/yyyy HH:mm:ss"), "", strQuery);
                                            }
                                            else if (dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper() == "UPDATEDBY" || dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper() == "EDITEDBY")
                                            {
                                                // Editor columns take the session user but go only
                                                // into the insert lists, so an update leaves them
                                                // unchanged.
                                                fldName = fldName + dsTables.Tables[i].Columns[col_cnt].ColumnName + ",";
                                                fldValues = fldValues + "'" + EscapeSql((string)Session["UserId"]) + "',";
                                            }

                                            // In a table whose name contains DETAILS, GROUPID
                                            // becomes part of the match condition instead of the
                                            // SET list. Its value is also kept in groupId for the
                                            // audit entry of the next chosen column.
                                            if (dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper().Trim() == "GROUPID" && str1.ToUpper().Contains("DETAILS"))
                                            {
                                                fldvalue2 = fldvalue2 + dsTables.Tables[i].Columns[col_cnt].ColumnName + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][col_cnt].ToString()) + "',";
                                                fldNames2 = fldNames2 + dsTables.Tables[i].Columns[col_cnt].ColumnName + ",";
                                                fldValues2 = fldValues2 + "'" + EscapeSql(dsTables.Tables[i].Rows[irow][col_cnt].ToString()) + "',";
                                                groupId = dsTables.Tables[i].Rows[irow][col_cnt].ToString();

                                                logstr = logstr + dsTables.Tables[i].Columns[col_cnt].ColumnName + " : " + dsTables.Tables[i].Rows[irow][col_cnt].ToString() + ",";
                                            }
                                            else if (strNotNullColNames.Contains("," + dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper() + ",") && dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper() != "ID")
                                            {
                                                // A column is written only when the user chose it,
                                                // which means its name is in strNotNullColNames; ID
                                                // is excluded because it is the key. Each written
                                                // column also adds a dtBulkInsert row whose Query
                                                // reads that column's current value for the row's
                                                // key.
                                                fldValue = fldValue + dsTables.Tables[i].Columns[col_cnt].ColumnName + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][col_cnt].ToString()) + "',";
                                                fldName = fldName + dsTables.Tables[i].Columns[col_cnt].ColumnName + ",";
                                                fldValues = fldValues + "'" + EscapeSql(dsTables.Tables[i].Rows[irow][col_cnt].ToString()) + "',";
                                                fldNames2 = fldNames2 + dsTables.Tables[i].Columns[col_cnt].ColumnName + ",";
                                                fldValues2 = fldValues2 + "'" + EscapeSql(dsTables.Tables[i].Rows[irow][col_cnt].ToString()) + "',";

                                                // When groupId is set, the audit query also filters
                                                // on groupid, and the dtBulkInsert row carries
                                                // groupId in its ColumnName field. groupId is then
                                                // cleared, so only the first chosen column after
                                                // GROUPID gets it.
                                                if (!string.IsNullOrEmpty(groupId))
                                                {
                                                    strQuery = "select " + dsTables.Tables[i].Columns[col_cnt].ColumnName + " from " + dsTables.Tables[i].TableName + " where " + strPK + "='" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "' and groupid='" + EscapeSql(groupId) + "'";
                                                    DataRowCollection testm = dtBulkInsert.Rows;
                                                    testm.Add(strPK, dsTables.Tables[i].Rows[irow][strPK].ToString(), dsTables.Tables[i].TableName, groupId, dsTables.Tables[i].Rows[irow][col_cnt].ToString(), "", strQuery);
                                                    groupId = string.Empty;
                                                }
                                                else
                                                {
                                                    strQuery = "select " + dsTables.Tables[i].Columns[col_cnt].ColumnName + " from " + dsTables.Tables[i].TableName + " where " + strPK + "='" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'";
                                                    DataRowCollection testm = dtBulkInsert.Rows;
                                                    testm.Add(strPK, dsTables.Tables[i].Rows[irow][strPK].ToString(), dsTables.Tables[i].TableName, dsTables.Tables[i].Columns[col_cnt].ColumnName, dsTables.Tables[i].Rows[irow][col_cnt].ToString(), "", strQuery);
                                                }
                                                // For OUTLETS, the OUTLETCLASS value is also written
                                                // to OutletClassificationId, and below, the
                                                // OUTLETTYPE value to OutletTypeId. Both columns
                                                // must exist in the DataTable; otherwise Columns
                                                // returns null and reading ColumnName throws.
                                                if (dsTables.Tables[i].TableName.ToUpper().Trim() == "OUTLETS" && dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper() == "OUTLETCLASS")
                                                {
                                                    fldValue = fldValue + dsTables.Tables[i].Columns["OutletClassificationId"].ColumnName + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow]["Outletclass"].ToString()) + "',";
                                                    fldName = fldName + dsTables.Tables[i].Columns["OutletClassificationId"].ColumnName + ",";
                                                    fldValues = fldValues + "'" + EscapeSql(dsTables.Tables[i].Rows[irow]["Outletclass"].ToString()) + "',";
                                                    strQuery = "select " + dsTables.Tables[i].Columns[col_cnt].ColumnName + " from " + str1 + " where " + strPK + "='" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'";
                                                    dtBulkInsert.Rows.Add(strPK, dsTables.Tables[i].Rows[irow][strPK].ToString(), str1, dsTables.Tables[i].Columns["OutletClassificationId"].ColumnName, dsTables.Tables[i].Rows[irow]["Outletclass"].ToString(), "", strQuery);
                                                }
                                                if (dsTables.Tables[i].TableName.ToUpper().Trim() == "OUTLETS" && dsTables.Tables[i].Columns[col_cnt].ColumnName.ToUpper() == "OUTLETTYPE")
                                                {
                                                    fldValue = fldValue + dsTables.Tables[i].Columns["OutletTypeId"].ColumnName + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow]["Outlettype"].ToString()) + "',";
                                                    fldName = fldName + dsTables.Tables[i].Columns["OutletTypeId"].ColumnName + ",";
                                                    fldValues = fldValues + "'" + EscapeSql(dsTables.Tables[i].Rows[irow]["Outlettype"].ToString()) + "',";
                                                    strQuery = "select " + dsTables.Tables[i].Columns[col_cnt].ColumnName + " from " + str1 + " where " + strPK + "='" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'";
                                                    dtBulkInsert.Rows.Add(strPK, dsTables.Tables[i].Rows[irow][strPK].ToString(), str1, dsTables.Tables[i].Columns["OutletTypeId"].ColumnName, dsTables.Tables[i].Rows[irow]["Outlettype"].ToString(), "", strQuery);
                                                }

                                                logstr = logstr + dsTables.Tables[i].Columns[col_cnt].ColumnName + " : " + dsTables.Tables[i].Rows[irow][col_cnt].ToString() + ",";
                                            }
                                        }
                                    }
                                    // Each list ends with a comma from the loop above, so one
                                    // character is removed: "Name = 'A',Code = 'B'," becomes "Name
                                    // = 'A',Code = 'B'". logstr always holds text, so its last
                                    // character, a comma, is removed too.
                                    if (fldValue.Length > 0)
                                        fldValue = fldValue.Substring(0, fldValue.Length - 1);
                                    if (fldName.Length > 0)
                                        fldName = fldName.Substring(0, fldName.Length - 1);
                                    if (fldValues.Length > 0)
                                        fldValues = fldValues.Substring(0, fldValues.Length - 1);
                                    if (fldValues2.Length > 0)
                                        fldValues2 = fldValues2.Substring(0, fldValues2.Length - 1);
                                    if (fldNames2.Length > 0)
                                        fldNames2 = fldNames2.Substring(0, fldNames2.Length - 1);
                                    if (logstr.Length > 0)
                                        logstr = logstr.Substring(0, logstr.Length - 1);

                                    str1 = dsTables.Tables[i].TableName;

                                    // The statement is chosen by table name. Details, outlets,
                                    // ITEMBPC and the two distributor tables use
                                    // count-then-update-or-insert, while any other table only gets
                                    // an update.
                                    if (str1.ToUpper().Contains("DETAILS"))
                                    {
                                        // Details rows are matched on the key plus the GROUPID
                                        // condition, so the row is expected to carry a GROUPID
                                        // column that makes fldvalue2 non-empty. A new details row
                                        // is inserted with the key and fldNames2 only.
                                        str = "select  count(*) from " + str1 + " where " + strPK + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "' and " + fldvalue2.TrimEnd(',');
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                        if (rowCnt != 0)
                                        {
                                            str = "Update " + dsTables.Tables[i].TableName + " set  " + fldValue + " where " + strPK + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'" + " and " + fldvalue2.TrimEnd(',');
                                        }
                                        else
                                        {
                                            str = "Insert into " + dsTables.Tables[i].TableName + "(" + strPK + "," + fldNames2 + ") values ('" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'," + fldValues2 + ")";
                                        }

                                        exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", "Query:" + str + ".Qurey:");
                                        fldvalue2 = "";
                                    }
                                    else if (str1.ToUpper().Contains("OUTLETS"))
                                    {
                                        str = "select  count(*) from " + str1 + " where " + strPK + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                        if (rowCnt != 0)
                                        {
                                            str = "Update " + dsTables.Tables[i].TableName + " set  " + fldValue + " where " + strPK + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'";
                                        }
                                        else
                                        {
                                            str = "Insert into " + dsTables.Tables[i].TableName + " (" + strPK + "," + fldName + ") Values('" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'," + fldValues + ") ";
                                        }
                                        exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", "Query:" + str + ".Qurey:");
                                        fldvalue2 = "";
                                    }
                                    else if (str1.ToUpper().Contains("ITEMBPC"))
                                    {
                                        // ITEMBPC rows are matched on the key plus LevelID, so
                                        // LevelID must be a column of the table.
                                        str = "select  count(*) from " + str1 + " where " + strPK + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "' and " + dsTables.Tables[i].Columns["LevelID"].ColumnName + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow]["LevelID"].ToString()) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                        if (rowCnt != 0)
                                        {
                                            str = "Update " + dsTables.Tables[i].TableName + " set  " + fldValue + " where " + strPK + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "' and " + dsTables.Tables[i].Columns["LevelID"].ColumnName + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow]["LevelID"].ToString()) + "'";
                                            exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", "Query:" + str + ".Qurey:");
                                        }
                                        else
                                        {
                                            str = "Insert into " + dsTables.Tables[i].TableName + " (" + strPK + "," + fldName + ") Values('" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'," + fldValues + ") ";
                                            exp.WriteToLog("SelsalixMasterTemplateImporting page, InsertData", "Query:" + str + ".Qurey:");
                                        }
                                        fldvalue2 = "";
                                    }
                                    else if (str1.ToUpper().Contains("DISTRIBUTORDIVISIONSALESMAN"))
                                    {
                                        // Values for this table come from
                                        // ViewState["dtValidRecords"] at the same row index, not
                                        // from dsTables, so both must list rows in the same order.
                                        // Distributor, division and user ids are zero-padded to 15
                                        // characters, and an existing row has only its two mailer
                                        // flags updated.
                                        DataTable dtValid_records = (DataTable)ViewState["dtValidRecords"];
                                        str = "select  count(*) from " + str1 + " where " + dtValid_records.Columns["DistributorId"].ColumnName + " = '" + EscapeSql(dtValid_records.Rows[irow]["DistributorId"].ToString().PadLeft(15, '0')) + "' and " + dtValid_records.Columns["DivisionId"].ColumnName + " = '" + EscapeSql(dtValid_records.Rows[irow]["DivisionId"].ToString().PadLeft(15, '0')) + "' and " + dtValid_records.Columns["UserId"].ColumnName + " = '" + EscapeSql(dtValid_records.Rows[irow]["UserId"].ToString().PadLeft(15, '0')) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                        if (rowCnt != 0)
                                        {
                                            fldValue = dtValid_records.Columns["AutoDumpMailer"].ColumnName + " = '" + EscapeSql(dtValid_records.Rows[irow]["AutoDumpMailer"].ToString()) + "'," + dtValid_records.Columns["AutoNewPartyMailer"].ColumnName + "='" + EscapeSql(dtValid_records.Rows[irow]["AutoNewPartyMailer"].ToString()) + "'";
                                            str = "Update " + dsTables.Tables[i].TableName + " set  " + fldValue + " where " + strPK + " = '" + EscapeSql(dtValid_records.Rows[irow][strPK].ToString()) + "' and " + dtValid_records.Columns["DivisionId"].ColumnName + " = '" + EscapeSql(dtValid_records.Rows[irow]["DivisionId"].ToString().PadLeft(15, '0')) + "' and " + dtValid_records.Columns["UserId"].ColumnName + " = '" + EscapeSql(dtValid_records.Rows[irow]["UserId"].ToString().PadLeft(15, '0')) + "'";
                                            exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", "Query:" + str + ".Qurey:");
                                        }
                                        else
                                        {
                                            fldName = dtValid_records.Columns["DivisionId"].ColumnName + "," + dtValid_records.Columns["UserId"].ColumnName + "," + dtValid_records.Columns["AutoDumpMailer"].ColumnName + "," + dtValid_records.Columns["AutoNewPartyMailer"].ColumnName;
                                            fldValues = "'" + EscapeSql(dtValid_records.Rows[irow]["DivisionId"].ToString().PadLeft(15, '0')) + "','" + EscapeSql(dtValid_records.Rows[irow]["UserId"].ToString().PadLeft(15, '0')) + "','" + EscapeSql(dtValid_records.Rows[irow]["AutoDumpMailer"].ToString()) + "','" + EscapeSql(dtValid_records.Rows[irow]["AutoNewPartyMailer"].ToString()) + "'";
                                            str = "Insert into " + dsTables.Tables[i].TableName + " (" + strPK + "," + fldName + ") Values('" + EscapeSql(dtValid_records.Rows[irow][strPK].ToString()) + "'," + fldValues + ") ";
                                            exp.WriteToLog("SelsalixMasterTemplateImporting page, InsertData", "Query:" + str + ".Qurey:");
                                        }
                                        fldvalue2 = "";
                                    }
                                    else if (str1.ToUpper().Contains("DISTRIBUTORDIVISIONVERIFICATION"))
                                    {
                                        str = "select  count(*) from " + str1 + " where " + strPK + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'";
                                        Mycommand1.CommandText = str;
                                        Mycommand1.CommandTimeout = 0;
                                        rowCnt = Convert.ToInt32(Mycommand1.ExecuteScalar());
                                        if (rowCnt != 0)
                                        {
                                            str = "Update " + dsTables.Tables[i].TableName + " set  " + fldValue + " where " + strPK + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'";
                                            exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", "Query:" + str + ".Qurey:");
                                        }
                                        else
                                        {
                                            str = "Insert into " + dsTables.Tables[i].TableName + " (" + strPK + "," + fldName + ") Values('" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'," + fldValues + ") ";
                                            exp.WriteToLog("SelsalixMasterTemplateImporting page, InsertData", "Query:" + str + ".Qurey:");
                                        }
                                        fldvalue2 = "";
                                    }
                                    else
                                    {
                                        // Tables with no special case are update-only. A key with
                                        // no matching record changes nothing and raises no error.
                                        str = "Update " + dsTables.Tables[i].TableName + " set  " + fldValue + " where " + strPK + " = '" + EscapeSql(dsTables.Tables[i].Rows[irow][strPK].ToString()) + "'";
                                        exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", "Query:" + str + ".Qurey:");
                                    }
                                    // The chosen statement runs on Mycommand1 inside the
                                    // transaction, followed by the auditlog row built from logstr.
                                    exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", str);
                                    Mycommand1.CommandText = str;
                                    Mycommand1.CommandTimeout = 0;
                                    Mycommand1.ExecuteNonQuery();

                                    str = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(logstr) + "',convert(varchar,getdate(),120))";

                                    Mycommand1.CommandText = str;
                                    Mycommand1.CommandTimeout = 0;
                                    Mycommand1.ExecuteNonQuery();
                                }
                            }
                        }
                    }

                    // Audit entries are created before Commit, so an exception in
                    // CreateSelsalixAuditLogEntries still reaches the catch below and the import
                    // is rolled back.
                    if (success)
                    {
                        CreateSelsalixAuditLogEntries(dtBulkInsert, dtAudit);
                        Mytransaction.Commit();
                        // Adds a marker row to dtIssue after the commit, so the log shows the data
                        // tables were saved even if a post-process step fails later.
                        drNewRow = dtIssue.NewRow();
                        drNewRow["Action"] = "Save Data";
                        drNewRow["RowNo"] = "";
                        drNewRow["ColumnName"] = "";
                        drNewRow["Error"] = "After saving data tables.";
                        dtIssue.Rows.Add(drNewRow);
                        loopcount = strloopcount2;

                        try
                        {
                            for (int icount = loopcount; icount > 0; icount--)
                            {
                                // Post-process steps run after the commit, on Myconnection with no
                                // transaction, in Sequence order. A failing step stops the
                                // remaining steps, but the imported data stays committed and
                                // success stays true; only the labels report the error.
                                str = "select * from SelsalixTemplatePostProcess where TemplateMasterId='" + EscapeSql(TemplateId) + "' order by Sequence";
                                DataSet dst = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", str);
                                for (int i = 0; i < dst.Tables[0].Rows.Count; i++)
                                {
                                    str = dst.Tables[0].Rows[i]["PostProcessExecutable"].ToString();

                                    // Update Customer Area By PriceList
                                    if (str.ToString().Contains("prUpdateCustomerAreaByPriceList"))
                                    {
                                        // prUpdateCustomerAreaByPriceList receives two quoted
                                        // comma lists: Id from Tables[0] and AreaId from
                                        // Tables[1], paired by row index. For example, rows with
                                        // Id 1 and 2 and AreaId 10 and 20 append " '1,2','10,20'".
                                        // Tables[1] must have at least as many rows as Tables[0].
                                        string ids = "";
                                        string areaIds = "";
                                        for (int custCount = 0; custCount < dsTables.Tables[0].Rows.Count; custCount++)
                                        {
                                            ids = ids + dsTables.Tables[0].Rows[custCount]["Id"].ToString() + ",";
                                            areaIds = areaIds + dsTables.Tables[1].Rows[custCount]["AreaId"].ToString() + ",";
                                        }

                                        ids = ids.TrimEnd(',');
                                        areaIds = areaIds.TrimEnd(',');

                                        str = str + " '" + EscapeSql(ids) + "','" + EscapeSql(areaIds) + "'";
                                    }

                                    //for executing dynamic sp 
                                    OdbcCommand Mycommand = new OdbcCommand(str, Myconnection);
                                    // The step text is executed as-is as a command string, with no
                                    // time limit.
                                    Mycommand.CommandTimeout = 0;
                                    Mycommand.ExecuteNonQuery();
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", "Query:" + str + ".Error:" + Ex.Message);
                            lblUpdateErrorMessage.Text = "Error while Executing Post Process.";
                            lblUpdateSuccessMessage.Text = "";
                        }
                    }
                    else
                    {
                        if (Mytransaction != null)
                        {
                            Mytransaction.Rollback();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the write loop, in audit creation or in the commit lands
                    // here, and the rollback undoes every statement run on Mytransaction. The
                    // issue row reports RowCnt and str1. In the write loop only the generic branch
                    // reassigns str1, so for the special-case tables it can still name a table
                    // from earlier.
                    success = false;
                    if (Mytransaction != null)
                    {
                        Mytransaction.Rollback();
                    }
                    drNewRow = dtIssue.NewRow();
                    drNewRow["Action"] = "Save Data in " + str1;
                    drNewRow["RowNo"] = RowCnt.ToString();
                    drNewRow["ColumnName"] = "";
                    drNewRow["Error"] = "Application Error : " + ex.Message;
                    dtIssue.Rows.Add(drNewRow);
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();

                    exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", ex.Message);

                    exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", str);
                }
                finally
                {
                    // Closes the connection however the block ended, and writes the collected
                    // issue rows to the log when there are any.
                    if (Myconnection.State == ConnectionState.Open)
                    {
                        Myconnection.Close();
                    }

                    if (dtIssue.Rows.Count > 0)
                    {
                        WriteToLog(dtIssue);
                    }
                }
            }
            else
            {
                // A null result from CreateImportData stops the import before any connection is
                // opened or any statement runs.
                lblUpdateErrorMessage.Text = "Error while Creating Import Data from File";
                lblUpdateSuccessMessage.Text = "";
                success = false;
            }
        }
        catch (Exception ex)
        {
            // Catches failures that happen before the write loop, such as the lookups,
            // CreateImportData or the key propagation, so the write loop has written nothing yet.
            exp.WriteToLog("SelsalixMasterTemplateImporting page, UpdateData", ex.Message);
            lblUpdateErrorMessage.Text = "Error while Importing CSV File";
            lblUpdateSuccessMessage.Text = "";
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal: "it's" becomes
    /// "it''s". Null is returned as null, and string concatenation then turns it into the empty
    /// literal ''.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
