/*
 * Imports tabular input into database tables, using template metadata to decide which columns may
 * be written. UpdateData reads the template's selected detail rows to build the set of writable
 * base-table columns. Helper methods then turn the input into a DataSet with one table per target
 * table. Generated keys are copied from base tables into referencing tables by SrNo. Every row is
 * then written inside one ODBC transaction: a fixed set of link and mapping tables get
 * hand-written upserts, and all other tables get SQL built from their columns, with most writes
 * followed by an audit-log insert. After commit, SQL steps stored for the template run in
 * sequence, and SetParameters binds positional values for each parameterised command.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.Odbc;
using System.Collections.Generic;
using ExcelAutomation;
using System.Diagnostics;
using BRAMEBEX.UI.Controls;
using System.Linq;
using System.Web.Script.Serialization;

public partial class SelsalixTemplate : System.Web.UI.Page
{
    /// <summary>
    /// Returns true when the import transaction commits, and false when building the import data or
    /// saving it fails; the static Msg and dtIssue members carry the user message and the issue
    /// rows. strColumnNameId is a comma-separated list of template detail ids and is expected to
    /// end with a comma, as the trimming below shows. The work runs in three phases: metadata
    /// lookups and key linking on in-memory tables, all writes in one transaction, and post-process
    /// SQL after commit. A failed post-process step does not change the returned value.
    /// </summary>
    static public bool UpdateData(DataTable DtData, string TemplateId, string strColumnNameId)
    {
        bool blnStatus = true;
        bool IsOutletImport = false;
        string strQuery = string.Empty;
        // While keys are linked, TemplatePOId holds the upper-cased table name; while SQL is
        // built, it holds the table name as stored. It also names the table in the issue row if
        // the save fails.
        string TemplatePOId = string.Empty;
        string TemplatePO1 = string.Empty;
        string TemplatePO2 = string.Empty;
        string TemplatePO3 = string.Empty;
        string TemplatePO4 = string.Empty;
        // UPDATE_STRING collects "col = ?" pairs for an UPDATE, and ADD_COLUMNS and ADD_STRING
        // collect the column list and placeholders for an INSERT. UPDATE_COLUMNS is reused: it is
        // a SrNo key while linking and the audit-log text while saving.
        string UPDATE_STRING = string.Empty;
        string UPDATE_COLUMNS = string.Empty;
        string ADD_COLUMNS = string.Empty;
        string ADD_STRING = string.Empty;
        string PRIMARY_KEY_COLUMN_NAME = string.Empty;
        GenClass objGen = new GenClass();
        DataTable dtCount = new DataTable();
        DataTable dtSortedData=new DataTable();
        DataSet dsImportingData = new DataSet();
        Export objexp = new Export();
        int iCount = 0;
        // l is the 1-based row number reported in the issue row if saving fails. m and k are both
        // set to 1 below, so the linking pass and the save pass each run once.
        int l = 0;
        int m = 0;
        int k = 0;
        // dtIssue is rebuilt with Action, RowNo, ColumnName and Error columns; the save phase adds
        // rows to it and the finally block logs them.
        dtIssue.Rows.Clear();
        dtIssue = new DataTable();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        DateTime dtDateTime;
        OdbcCommand _objCommand = new OdbcCommand();
        // Starts as null so the catch block can tell whether a transaction was begun before it
        // rolls back.
        OdbcTransaction tr = null;
        OdbcConnection _objConnection = new OdbcConnection();
        _objConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string strBaseTable = string.Empty;
        string strBaseTableColumn = string.Empty;
        string strRefrenceTable = string.Empty;
        string strReferenceColumn = string.Empty;
        // strOldColumnName, strOldValues and lstOldValues form the column list, placeholders and
        // values used only for INSERTs into DETAILS tables, which include GroupId.
        string strOldValues = string.Empty;
        string strOldColumnName = string.Empty;
        // Becomes a comma-wrapped, upper-case list of the base-table columns the import may write,
        // such as ",NAME,CODE,".
        string strDate = string.Empty;
        // Declared outside the row loop, so the GroupId condition and its values carry across rows
        // until a DETAILS or OUTLETS statement clears them.
        string strGroupCondition = string.Empty;
        List<object> lstGroupValues = new List<object>();

        DataTable dtOldValues = new DataTable();
        // Holds one audit row per written column: the key column and value, the table, the column,
        // the new value, an empty OldValue, and a SELECT text that reads the column's stored
        // value. It is passed with dtOldValues to CreateSelsalixAuditLogEntries just before
        // commit.
        DataTable dtAudit = new DataTable();
        dtAudit.Columns.Add("PrimaryKeyColumn");
        dtAudit.Columns.Add("PrimaryKeyValue");
        dtAudit.Columns.Add("TableName");
        dtAudit.Columns.Add("ColumnName");
        dtAudit.Columns.Add("NewValue");
        dtAudit.Columns.Add("OldValue");
        dtAudit.Columns.Add("Query");


        try
        {
            // Old values are read before anything is written, so they reflect the database state
            // that the import replaces.
            dtOldValues = getOldValues(DtData, TemplateId, strColumnNameId);
            // A single server-side timestamp is taken once and used for every LASTEDITDATE or
            // UPDATEDON value in this import.
            dtDateTime = Convert.ToDateTime(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));
            string[] strTemplateId = strColumnNameId.Substring(0, strColumnNameId.Length).Split(',');
            for (int j = 0; j < strTemplateId.Count(); j++)
            {
                // Each selected detail id is resolved to its BaseTableColumn and the names are
                // joined with commas, so ids for Name and Code give "Name,Code".
                strQuery = "select BaseTableColumn from SelsalixTemplateDetails where Id='" + strTemplateId[j].ToString() + "'  ";
                string strBaseTableColumnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (strDate != "")
                {
                    strDate = strDate + "," + strBaseTableColumnName;
                }
                else
                {
                    strDate = strBaseTableColumnName;
                }

            }
            // Wrapping the list in commas lets later checks match whole names only: ",NAME,CODE,"
            // contains ",CODE," but not ",COD,".
            strDate = "," + strDate.ToUpper() + ",";

            // The template's visible primary detail id is added to the id list so that the key
            // column is loaded even when the user did not select it.
            SelsalixTemplate.strQuery = "select id from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId + "' and Visible=1 and IsPrimary=1";
            string strPrimaryIdColumn = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], SelsalixTemplate.strQuery);
            if (strPrimaryIdColumn != "")
            {
                // TrimEnd drops any trailing comma before the key id is appended, so "5,7," with
                // key id 3 becomes "5,7,3".
                strColumnNameId = strColumnNameId.TrimEnd(',') + ',' + strPrimaryIdColumn;
            }
            else
            {
                // With no primary detail, only the last character, the expected trailing comma, is
                // removed; an empty strColumnNameId makes Substring throw, and the outer catch
                // handles it.
                strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
            }
            // The detail rows come back ordered by Sequence. The DataSet built from them and
            // DtData is used below as one DataTable per database table, addressed by table name; a
            // null result ends the import with an error message.
            SelsalixTemplate.strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId + "' and id in(" + strColumnNameId + ") order by Sequence";
            DataSet dsTemplateDetails = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", SelsalixTemplate.strQuery);

            dsImportingData = CreateImportData(dsTemplateDetails.Tables[0], DtData, TemplateId);

            // Selected details grouped as AREA or BRANCH make the AREAID or BRANCHID column
            // writable by adding it to strDate, at most once each.
            DataRow[] dra = dsTemplateDetails.Tables[0].Select("GroupId = 'AREA' OR GroupId = 'BRANCH'");
            if (dra.Length > 0)
            {
                foreach (DataRow dr in dra)
                {
                    if (dr["GroupId"].ToString().ToUpper() == "AREA" && !strDate.Contains("AREAID,"))
                    {
                        strDate += "AREAID" + ",";
                    }
                    else if (dr["GroupId"].ToString().ToUpper() == "BRANCH" && !strDate.Contains("BRANCHID,"))
                    {
                        strDate += "BRANCHID" + ",";
                    }
                }
            }

            if (dsImportingData != null)
            {
                m = 1;
                k = 1;
                
                for (; m > 0; m--)
                {

                    // DefineSequence gives one row per import table; after sorting by SeqNo,
                    // column 1 of each row is read as the table name, so tables are visited in
                    // SeqNo order during linking.
                    dtCount = DefineSequence(dsImportingData);
                    dtCount.DefaultView.Sort = "SeqNo";
                    dtSortedData = dtCount.DefaultView.ToTable();
                    // Each dtRelation row is read as BaseTable, BaseTableColumn, RefrenceTable,
                    // ReferenceColumn and TemplateId, linking a key column in one import table to
                    // a column in another.
                    DataTable dtRelation = CreateRelations();
                    
                    for (int table = 0; table < dtSortedData.Rows.Count; table++)
                    {

                      

                        TemplatePOId = dtSortedData.Rows[table][1].ToString().ToUpper();

                        // For customer, distributor and supplier masters, each row's USERID is set
                        // from the UserId already stored for its ID, or 0 when the lookup returns
                        // empty. The value is padded to 15 digits, so 42 becomes
                        // "000000000000042".
                        if (TemplatePOId == "CUSTOMERMASTER" || TemplatePOId == "DISTRIBUTORMASTER" || TemplatePOId == "SUPPLIERMASTER")
                        {
                            for (int temp = 0; temp < dsImportingData.Tables[TemplatePOId].Rows.Count; temp++)
                            {

                                strQuery = "select UserId from " + TemplatePOId + " where Id='" + dsImportingData.Tables[TemplatePOId].Rows[temp]["ID"] + "'";
                                string strInsertedBy = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                if (strInsertedBy != "")
                                {
                                    iCount = Convert.ToInt32(strInsertedBy);
                                }
                                else
                                {
                                    iCount = 0;
                                }
                                dsImportingData.Tables[TemplatePOId].Rows[temp]["USERID"] = iCount.ToString().Trim().PadLeft(15, '0');

                                // When the import also has a USERMASTER table, its row at the same
                                // index gets the same id. The two tables are matched by row
                                // position, so USERMASTER needs at least as many rows.
                                if (dsImportingData.Tables.Contains("USERMASTER"))
                                {
                                    dsImportingData.Tables["USERMASTER"].Rows[temp]["ID"] = iCount.ToString().Trim().PadLeft(15, '0');
                                }
                            }
                        }

                        // Case-insensitive matching lets the upper-cased name in TemplatePOId find
                        // relation rows stored in any case.
                        dtRelation.CaseSensitive = false;
                        DataRow[] dr = dtRelation.Select("RefrenceTable = '" + TemplatePOId + "' AND TemplateId ='" + TemplateId + "'");
                        if (dr != null)
                        {
                            if (dr.Length > 0)
                            {
                                for (int row = 0; row < dr.Length; row++)
                                {
                                    strBaseTable = dr[row]["BaseTable"].ToString();
                                    strBaseTableColumn = dr[row]["BaseTableColumn"].ToString();
                                    strRefrenceTable = dr[row]["RefrenceTable"].ToString();
                                    strReferenceColumn = dr[row]["ReferenceColumn"].ToString();
                                   
                                    // A relation is applied only when its base table is part of
                                    // this import.
                                    if (dsImportingData.Tables.Contains(strBaseTable))
                                    {
                                        DataView dv = new DataView(dsImportingData.Tables[strBaseTable]);
                                        Dictionary<string, string> dictcs = new Dictionary<string, string>();

                                        // Distinct pairs of SrNo and key from the base table
                                        // become a map from SrNo to key. A SrNo with two different
                                        // keys makes Add throw, which ends in the outer catch with
                                        // a false result.
                                        DataTable _dtUid = dv.ToTable(true, "SrNo", strBaseTableColumn);

                                        for (int z = 0; z < _dtUid.Rows.Count; z++)
                                        {
                                            dictcs.Add(_dtUid.Rows[z]["SrNo"].ToString(), _dtUid.Rows[z][1].ToString());
                                        }

                                        // Each referencing row takes the key of the base row with
                                        // the same SrNo; for example, a row with SrNo 4 gets the
                                        // key held by base row 4. A SrNo missing from the map
                                        // throws KeyNotFoundException.
                                        for (int i = 0; i < dsImportingData.Tables[TemplatePOId].Rows.Count; i++)
                                        {
                                            UPDATE_COLUMNS = dsImportingData.Tables[strRefrenceTable].Rows[i]["SrNo"].ToString();
                                            dsImportingData.Tables[strRefrenceTable].Rows[i][strReferenceColumn] = dictcs[UPDATE_COLUMNS];
                                        }
                                    }
                                }

                            }
                        }

                    }
                    // Marks the linked values as unchanged; the save phase reads column values
                    // directly, not by row state.
                    dsImportingData.AcceptChanges();
                }


                try
                {
                    iCount = k;
                    _objConnection.Open();
                    // Every command in the save phase runs on this ReadUncommitted transaction
                    // until commit or rollback.
                    tr = _objConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    _objCommand.Connection = _objConnection;
                    _objCommand.Transaction = tr;
                    for (; iCount > 0; iCount--)
                    {
                        // Tables are written in DataSet order, not in the SeqNo order used for
                        // linking.
                        for (int table = 0; table < dsImportingData.Tables.Count; table++)
                        {
                            // The key column used in WHERE clauses comes from the first lookup
                            // that returns non-blank text: BaseTableColumn where this table is a
                            // relation base table, then ReferenceColumn where it is a referencing
                            // table, then the template's primary detail column. These lookups go
                            // through objGen with the connection string, not through the open
                            // transaction.
                            strQuery = "select BaseTableColumn from SelsalixMasterRelation where templateid='" + TemplateId + "' and BaseTable='" + dsImportingData.Tables[table].TableName + "'";
                            PRIMARY_KEY_COLUMN_NAME = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            if (PRIMARY_KEY_COLUMN_NAME.Trim() == "")
                            {
                                strQuery = "select referenceColumn from SelsalixMasterRelation where templateid='" + TemplateId + "' and refrenceTable='" + dsImportingData.Tables[table].TableName + "'";
                                PRIMARY_KEY_COLUMN_NAME = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            }
                            if (PRIMARY_KEY_COLUMN_NAME.Trim() == "")
                            {
                                strQuery = "select BaseTableColumn from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId + "' and Visible=1 and IsPrimary=1";
                                PRIMARY_KEY_COLUMN_NAME = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            }
                            for (int row = 0; row < dsImportingData.Tables[table].Rows.Count; row++)
                            {
                                // Per-row builders are reset here; strGroupCondition and
                                // lstGroupValues are not.
                                UPDATE_STRING = string.Empty;
                                ADD_STRING = string.Empty;
                                ADD_COLUMNS = string.Empty;
                                strOldColumnName = string.Empty;
                                strOldValues = string.Empty;
                                List<object> lstUpdateValues = new List<object>();
                                List<object> lstAddValues = new List<object>();
                                List<object> lstOldValues = new List<object>();
                                // Starts the audit text for the generic path; each written column
                                // then appends "Name : value,".
                                UPDATE_COLUMNS = "Import " + dsImportingData.Tables[table].TableName + " through SelsalixTemplate page with values,";
                                l = row + 1;

                                // Before a route's own row is written, its current area mappings
                                // are copied to the history table and then deleted. This happens
                                // only when the imported ROUTEAREAMAPPING table has rows for that
                                // route, and the imported mappings are inserted when that table's
                                // turn comes. This check is separate from the chain below, so
                                // ROUTEMASTER rows also go through the generic path.
                                if (dsImportingData.Tables[table].TableName.ToString().ToUpper() == "ROUTEMASTER" && dsImportingData.Tables.Contains("ROUTEAREAMAPPING"))
                                {
                                    DataRow[] dr = dsImportingData.Tables["ROUTEAREAMAPPING"].Select("RouteID='" + dsImportingData.Tables[table].Rows[row]["Id"].ToString().Trim() + "'");
                                    if (dr.Length > 0)
                                    {
                                        strQuery = "insert into RouteAreaMappingHistory(RouteMasterID,RouteAreaID,InsertedBy,FromDate,DeletedOn) select RouteId,RouteAreaID,?,InsertDate,getdate() from ROUTEAREAMAPPING where RouteId =?";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        // The history row records the session user as InsertedBy,
                                        // keeps each mapping's InsertDate as FromDate, and stamps
                                        // DeletedOn with the server time.
                                        SetParameters(_objCommand, System.Web.HttpContext.Current.Session["UserId"], dsImportingData.Tables[table].Rows[row]["Id"].ToString().Trim());
                                        _objCommand.ExecuteNonQuery();
                                        strQuery = "Delete from RouteAreaMapping where RouteId =?";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["Id"].ToString().Trim());
                                        _objCommand.ExecuteNonQuery();
                                    }
                                }

                                // CUSTOMERLINK rows only update existing links, setting TargetId
                                // and IsLinkUpdated=1; no row is inserted.
                                if (dsImportingData.Tables[table].TableName.ToString().ToUpper() == "CUSTOMERLINK")
                                {
                                    string LinkId = dsImportingData.Tables[table].Rows[row]["ID"].ToString().Trim();
                                    // Without an ID, DistributorId and Code hold pipe-separated
                                    // lists that are read pairwise. For example, "12|15" with
                                    // "A|B" checks distributor 000000000000012 with code A, then
                                    // 000000000000015 with code B. Code needs at least as many
                                    // parts as DistributorId.
                                    if (LinkId == "")
                                    {
                                        string strDistributors = dsImportingData.Tables[table].Rows[row]["DistributorId"].ToString();
                                        string strDistributorCode = dsImportingData.Tables[table].Rows[row]["Code"].ToString();
                                        string[] distributors = strDistributors.Split('|');
                                        string[] distcodes = strDistributorCode.Split('|');
                                        for (int cnt = 0; cnt < distributors.Count(); cnt++)
                                        {
                                            strQuery = "select  count(*) from CUSTOMERLINK where DistributorId=? and  Code=? ";
                                            _objCommand.CommandText = strQuery;
                                            _objCommand.CommandTimeout = 0;
                                            SetParameters(_objCommand, distributors[cnt].ToString().PadLeft(15, '0'), distcodes[cnt].ToString());
                                            Int32 iCountMaster = Convert.ToInt32(_objCommand.ExecuteScalar());
                                            // Only a pair that already exists is updated, and each
                                            // update gets its own audit-log row describing it.
                                            if (iCountMaster != 0)
                                            {
                                                strQuery = "Update CUSTOMERLINK set TargetId=?,IsLinkUpdated=1 where DistributorId=? and  Code=? ";
                                                _objCommand.CommandText = strQuery;
                                                _objCommand.CommandTimeout = 0;
                                                SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["TargetId"].ToString(), distributors[cnt].ToString().PadLeft(15, '0'), distcodes[cnt].ToString());
                                                _objCommand.ExecuteNonQuery();
                                                UPDATE_COLUMNS = "SelsalixTemplate:Update CUSTOMERLINK set TargetId=" + dsImportingData.Tables[table].Rows[row]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + distributors[cnt].ToString().PadLeft(15, '0') + " and  Code=" + distcodes[cnt].ToString() + " ";
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                                _objCommand.CommandText = strQuery;
                                                SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                                _objCommand.ExecuteNonQuery();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With an ID, each pipe-separated id is checked and
                                        // updated. An empty part keeps the previous id, or 0 for
                                        // the first one, so "7||9" checks 7, 7 and 9; a
                                        // non-numeric part makes Convert.ToInt32 throw.
                                        string[] CLinkId = LinkId.Split('|');
                                        string TargetId = dsImportingData.Tables[table].Rows[row]["TargetId"].ToString();
                                        Int32 iMasterId = 0;
                                        for (int cnt = 0; cnt < CLinkId.Count(); cnt++)
                                        {
                                            if (CLinkId[cnt].ToString() != "")
                                            {
                                                iMasterId = Convert.ToInt32(CLinkId[cnt].ToString());
                                            }
                                            strQuery = "select  count(*) from CUSTOMERLINK where ID=? ";
                                            _objCommand.CommandText = strQuery;
                                            _objCommand.CommandTimeout = 0;
                                            SetParameters(_objCommand, Convert.ToString(iMasterId));
                                            Int32 iCountLink = Convert.ToInt32(_objCommand.ExecuteScalar());
                                            if (iCountLink != 0)
                                            {
                                                strQuery = "Update CUSTOMERLINK set TargetId=?,IsLinkUpdated=1 where ID=? ";
                                                _objCommand.CommandText = strQuery;
                                                _objCommand.CommandTimeout = 0;
                                                SetParameters(_objCommand, TargetId, Convert.ToString(iMasterId));
                                                _objCommand.ExecuteNonQuery();
                                                UPDATE_COLUMNS = "SelsalixTemplate:Update CUSTOMERLINK set TargetId=" + TargetId + ",IsLinkUpdated=1 where ID=" + Convert.ToString(iMasterId);
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                                _objCommand.CommandText = strQuery;
                                                SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                                _objCommand.ExecuteNonQuery();
                                            }
                                        }
                                    }
                                }
                                else if (dsImportingData.Tables[table].TableName.ToString().ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                                {
                                    // Upsert on CustomerId and DivisionId. Before the branch is
                                    // chosen, the code reads two values: ParentIdList, the
                                    // comma-joined UserCode list from fnGetUserParent for the
                                    // row's user, cut by SUBSTRING; and Salesman, that user's
                                    // Name.
                                    strQuery = "select  count(*) from CUSTOMERDIVISIONSALESMAN where Customerid=? and DivisionId=? ";
                                    _objCommand.CommandText = strQuery;
                                    _objCommand.CommandTimeout = 0;
                                    SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["CustomerId"].ToString(), dsImportingData.Tables[table].Rows[row]["DivisionId"].ToString());
                                    Int32 iCountLink = Convert.ToInt32(_objCommand.ExecuteScalar());
                                    strQuery = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)";
                                    _objCommand.CommandText = strQuery;
                                    _objCommand.CommandTimeout = 0;
                                    SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["UserId"].ToString());
                                    // The string cast accepts a null result when no row comes
                                    // back, and SetParameters then binds it as an empty string.
                                    string strParentIdList = (string)_objCommand.ExecuteScalar();
                                    strQuery = "select Name from usermaster where id=?";
                                    _objCommand.CommandText = strQuery;
                                    _objCommand.CommandTimeout = 0;
                                    SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["UserId"].ToString());
                                    string strSalesman = (string)_objCommand.ExecuteScalar();
                                    // Both branches write the same user, parent list and salesman
                                    // name; only the audit text says Update or Insert.
                                    if (iCountLink != 0)
                                    {
                                        strQuery = "Update CUSTOMERDIVISIONSALESMAN set UserId=?,ParentIdList=?,Salesman=? where Customerid=? and DivisionId=?";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["UserId"].ToString(), strParentIdList, strSalesman, dsImportingData.Tables[table].Rows[row]["CustomerId"].ToString(), dsImportingData.Tables[table].Rows[row]["DivisionId"].ToString());
                                        _objCommand.ExecuteNonQuery();
                                        UPDATE_COLUMNS = "SelsalixTemplate:Update CUSTOMERDIVISIONSALESMAN set UserId=" + dsImportingData.Tables[table].Rows[row]["UserId"].ToString() + " where Customerid=" + dsImportingData.Tables[table].Rows[row]["CustomerId"].ToString() + " and DivisionId=" + dsImportingData.Tables[table].Rows[row]["DivisionId"].ToString();
                                        strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                        _objCommand.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        strQuery = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId,ParentIdList,Salesman) values (?,?,?,?,?)";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["CustomerId"].ToString(), dsImportingData.Tables[table].Rows[row]["DivisionId"].ToString(), dsImportingData.Tables[table].Rows[row]["UserId"].ToString(), strParentIdList, strSalesman);
                                        _objCommand.ExecuteNonQuery();
                                        UPDATE_COLUMNS = "SelsalixTemplate:Insert CUSTOMERDIVISIONSALESMAN set UserId=" + dsImportingData.Tables[table].Rows[row]["UserId"].ToString() + ",Customerid=" + dsImportingData.Tables[table].Rows[row]["CustomerId"].ToString() + " and DivisionId=" + dsImportingData.Tables[table].Rows[row]["DivisionId"].ToString();
                                        strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                        _objCommand.ExecuteNonQuery();
                                    }
                                }
                                else if (dsImportingData.Tables[table].TableName.ToString().ToUpper() == "ROUTEOUTLETMASTER")
                                {
                                    // Keyed on OutletId alone, so each outlet keeps one route: an
                                    // existing row has its RouteId replaced, and otherwise a row
                                    // is inserted.
                                    strQuery = "select  count(*) from ROUTEOUTLETMASTER where OutletId=?";
                                    _objCommand.CommandText = strQuery;
                                    _objCommand.CommandTimeout = 0;
                                    SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["OutletId"].ToString());
                                    Int32 iCountLink = Convert.ToInt32(_objCommand.ExecuteScalar());
                                    if (iCountLink != 0)
                                    {
                                        strQuery = "Update ROUTEOUTLETMASTER set RouteId=? where OutletId=?";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["RouteId"].ToString(), dsImportingData.Tables[table].Rows[row]["OutletId"].ToString());
                                        _objCommand.ExecuteNonQuery();
                                        UPDATE_COLUMNS = "SelsalixTemplate:Update ROUTEOUTLETMASTER set RouteId=" + dsImportingData.Tables[table].Rows[row]["RouteId"].ToString() + " where OutletId=" + dsImportingData.Tables[table].Rows[row]["OutletId"].ToString() + " ";
                                        strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                        _objCommand.CommandText = strQuery;
                                        SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                        _objCommand.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        strQuery = "insert into ROUTEOUTLETMASTER (OutletId,RouteId) values (?,?)";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["OutletId"].ToString(), dsImportingData.Tables[table].Rows[row]["RouteId"].ToString());
                                        _objCommand.ExecuteNonQuery();
                                        UPDATE_COLUMNS = "SelsalixTemplate:Insert ROUTEOUTLETMASTER set OutletId=" + dsImportingData.Tables[table].Rows[row]["OutletId"].ToString() + ",RouteId=" + dsImportingData.Tables[table].Rows[row]["RouteId"].ToString();
                                        strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                        _objCommand.ExecuteNonQuery();
                                    }
                                }
                                else if (dsImportingData.Tables[table].TableName.ToString().ToUpper() == "ROUTEAREAMAPPING")
                                {
                                    // An existing route and area pair only has InsertDate and
                                    // InsertedBy refreshed with the server time and session user;
                                    // a missing pair is inserted with the same two values.
                                    strQuery = "select  count(*) from ROUTEAREAMAPPING where RouteID=? and RouteAreaID = ?";
                                    _objCommand.CommandText = strQuery;
                                    _objCommand.CommandTimeout = 0;
                                    SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["RouteID"].ToString(), dsImportingData.Tables[table].Rows[row]["RouteAreaID"].ToString());
                                    Int32 iCountLink = Convert.ToInt32(_objCommand.ExecuteScalar());
                                    if (iCountLink != 0)
                                    {
                                        strQuery = "Update ROUTEAREAMAPPING set InsertDate=getdate(),InsertedBy=? where RouteID=? and RouteAreaID = ?";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, System.Web.HttpContext.Current.Session["UserId"], dsImportingData.Tables[table].Rows[row]["RouteID"].ToString(), dsImportingData.Tables[table].Rows[row]["RouteAreaID"].ToString());
                                        _objCommand.ExecuteNonQuery();
                                        UPDATE_COLUMNS = "SelsalixTemplate:Update ROUTEAREAMAPPING set RouteAreaID=" + dsImportingData.Tables[table].Rows[row]["RouteAreaID"].ToString() + " where RouteID=" + dsImportingData.Tables[table].Rows[row]["RouteID"].ToString() + " ";
                                        strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                        _objCommand.CommandText = strQuery;
                                        SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                        _objCommand.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        strQuery = "insert into ROUTEAREAMAPPING (RouteID,RouteAreaID,InsertDate,InsertedBy) values (?,?,getdate(),?)";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["RouteID"].ToString(), dsImportingData.Tables[table].Rows[row]["RouteAreaID"].ToString(), System.Web.HttpContext.Current.Session["UserId"]);
                                        _objCommand.ExecuteNonQuery();
                                        UPDATE_COLUMNS = "SelsalixTemplate:Insert ROUTEOUTLETMASTER set RouteID=" + dsImportingData.Tables[table].Rows[row]["RouteID"].ToString() + ",RouteAreaID=" + dsImportingData.Tables[table].Rows[row]["RouteAreaID"].ToString();
                                        strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                        _objCommand.ExecuteNonQuery();
                                    }
                                }
                                else if (dsImportingData.Tables[table].TableName.ToString().ToUpper() == "ZYLEMCUSTOMERMDMINTEGRATION")
                                {
                                    // Upsert keyed on CustomerID; MDMLASTEDITDATE is set by the
                                    // server on both branches.
                                    strQuery = "select  count(*) from ZYLEMCUSTOMERMDMINTEGRATION where CustomerID=?";
                                    _objCommand.CommandText = strQuery;
                                    _objCommand.CommandTimeout = 0;
                                    SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["CustomerID"].ToString());
                                    Int32 iCountLink = Convert.ToInt32(_objCommand.ExecuteScalar());
                                    if (iCountLink != 0)
                                    {
                                        strQuery = "Update ZYLEMCUSTOMERMDMINTEGRATION set MDMID=?,MDMLASTEDITDATE=getdate() where CustomerID=?";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["MDMID"].ToString(), dsImportingData.Tables[table].Rows[row]["CustomerID"].ToString());
                                        _objCommand.ExecuteNonQuery();
                                        UPDATE_COLUMNS = "SelsalixTemplate:Update ZYLEMCUSTOMERMDMINTEGRATION set MDMID=" + dsImportingData.Tables[table].Rows[row]["MDMID"].ToString() + ",MDMLASTEDITDATE=getdate() where CustomerID=" + dsImportingData.Tables[table].Rows[row]["CustomerID"].ToString() + " ";
                                        strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                        _objCommand.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        strQuery = "insert into ZYLEMCUSTOMERMDMINTEGRATION (CustomerID,MDMID,MDMLASTEDITDATE) values (?,?,getdate())";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["CustomerID"].ToString(), dsImportingData.Tables[table].Rows[row]["MDMID"].ToString());
                                        _objCommand.ExecuteNonQuery();
                                        UPDATE_COLUMNS = "SelsalixTemplate:Insert ZYLEMCUSTOMERMDMINTEGRATION set CustomerID=" + dsImportingData.Tables[table].Rows[row]["CustomerID"].ToString() + ",MDMID=" + dsImportingData.Tables[table].Rows[row]["MDMID"].ToString();
                                        strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                        _objCommand.ExecuteNonQuery();
                                    }
                                }
                                else if (dsImportingData.Tables[table].TableName.ToString().ToUpper() == "USERAREAMAPPING")
                                {
                                    // Only missing user and area pairs are inserted; existing ones
                                    // are left unchanged, and no audit-log row is written in this
                                    // branch.
                                    strQuery = "select  count(*) from USERAREAMAPPING where UserId=? and UserAreaId=?";
                                    _objCommand.CommandText = strQuery;
                                    _objCommand.CommandTimeout = 0;
                                    SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["UserId"].ToString(), dsImportingData.Tables[table].Rows[row]["UserAreaId"].ToString());
                                    Int32 iCountLink = Convert.ToInt32(_objCommand.ExecuteScalar());
                                    if (iCountLink == 0)
                                    {
                                        strQuery = "insert into USERAREAMAPPING (UserId,UserAreaId) values (?,?)";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row]["UserId"].ToString(), dsImportingData.Tables[table].Rows[row]["UserAreaId"].ToString());
                                        _objCommand.ExecuteNonQuery();
                                    }
                                }
                                else
                                {
                                    // The generic path builds SQL from the row's columns, skipping
                                    // SrNo and TemplateId.
                                    TemplatePOId = dsImportingData.Tables[table].TableName;
                                    TemplatePO1 = string.Empty;
                                    for (int col = 0; col < dsImportingData.Tables[table].Columns.Count; col++)
                                    {
                                        if (dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper() != "SRNO" && dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper() != "TEMPLATEID")
                                        {
                                            // LASTEDITDATE and UPDATEDON get the start timestamp
                                            // as a quoted MM/dd/yyyy HH:mm:ss literal in the SQL
                                            // text, not as a parameter, so their position does not
                                            // shift the value lists.
                                            if (dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper() == "LASTEDITDATE" || dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper() == "UPDATEDON")
                                            {
                                                ADD_COLUMNS += dsImportingData.Tables[table].Columns[col].ColumnName + ",";
                                                UPDATE_STRING += dsImportingData.Tables[table].Columns[col].ColumnName + " = '" + dtDateTime.ToString("MM/dd/yyyy HH:mm:ss") + "',";
                                                ADD_STRING += "'" + dtDateTime.ToString("MM/dd/yyyy HH:mm:ss") + "',";
                                                SelsalixTemplate.strQuery = "select " + dsImportingData.Tables[table].Columns[col].ColumnName + " from " + TemplatePOId + " where " + PRIMARY_KEY_COLUMN_NAME + "='" + dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME] + "'";
                                                dtAudit.Rows.Add(PRIMARY_KEY_COLUMN_NAME ?? "", dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME].ToString() ?? "", TemplatePOId ?? "", dsImportingData.Tables[table].Columns[col].ColumnName ?? "", dtDateTime.ToString("MM/dd/yyyy HH:mm:ss") ?? "", "", SelsalixTemplate.strQuery ?? "");
                                            }
                                            else if (dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper() == "UPDATEDBY" || dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper() == "EDITEDBY")
                                            {
                                                // UPDATEDBY and EDITEDBY take the session UserId as
                                                // a parameter in both the update and insert lists.
                                                ADD_COLUMNS += dsImportingData.Tables[table].Columns[col].ColumnName + ",";
                                                UPDATE_STRING += dsImportingData.Tables[table].Columns[col].ColumnName + " = ?,";
                                                lstUpdateValues.Add(System.Web.HttpContext.Current.Session["UserId"]);
                                                ADD_STRING += "?,";
                                                lstAddValues.Add(System.Web.HttpContext.Current.Session["UserId"]);
                                            }
                                            // In DETAILS tables, the GroupId value becomes an
                                            // extra WHERE condition, joins the insert-only column
                                            // list, and is kept in TemplatePO1 for the next audit
                                            // row. It is not added to UPDATE_STRING, so an update
                                            // never changes the group.
                                            if (dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper().Trim() == "GROUPID" && TemplatePOId.ToUpper().Contains("DETAILS"))
                                            {
                                                strGroupCondition += dsImportingData.Tables[table].Columns[col].ColumnName + " = ?,";
                                                lstGroupValues.Add(dsImportingData.Tables[table].Rows[row][col].ToString());
                                                strOldColumnName += dsImportingData.Tables[table].Columns[col].ColumnName + ",";
                                                strOldValues += "?,";
                                                lstOldValues.Add(dsImportingData.Tables[table].Rows[row][col].ToString());
                                                TemplatePO1 = dsImportingData.Tables[table].Rows[row][col].ToString();
                                                UPDATE_COLUMNS = UPDATE_COLUMNS + dsImportingData.Tables[table].Columns[col].ColumnName + " : " + dsImportingData.Tables[table].Rows[row][col].ToString() + ",";
                                            }
                                            else if (strDate.Contains("," + dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper() + ",") && dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper() != "ID")
                                            {
                                                UPDATE_STRING += dsImportingData.Tables[table].Columns[col].ColumnName + " = ?,";
                                                lstUpdateValues.Add(dsImportingData.Tables[table].Rows[row][col].ToString());
                                                ADD_COLUMNS += dsImportingData.Tables[table].Columns[col].ColumnName + ",";
                                                ADD_STRING += "?,";
                                                lstAddValues.Add(dsImportingData.Tables[table].Rows[row][col].ToString());
                                                strOldColumnName += dsImportingData.Tables[table].Columns[col].ColumnName + ",";
                                                strOldValues += "?,";
                                                lstOldValues.Add(dsImportingData.Tables[table].Rows[row][col].ToString());
                                                // The first value column after GroupId is audited
                                                // under the GroupId value as its column name, with a
                                                // SELECT filtered by groupid. TemplatePO1 is then
                                                // cleared, so only that one column is handled this
                                                // way, and GroupId must come before it in column
                                                // order.
                                                if (!string.IsNullOrEmpty(TemplatePO1))
                                                {
                                                    SelsalixTemplate.strQuery = "select " + dsImportingData.Tables[table].Columns[col].ColumnName + " from " + TemplatePOId + " where " + PRIMARY_KEY_COLUMN_NAME + "='" + dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME] + "' and groupid='" + TemplatePO1 + "'";
                                                    dtAudit.Rows.Add(PRIMARY_KEY_COLUMN_NAME ?? "", dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME].ToString() ?? "", TemplatePOId ?? "", TemplatePO1 ?? "", dsImportingData.Tables[table].Rows[row][col].ToString() ?? "", "", SelsalixTemplate.strQuery ?? "");
                                                    TemplatePO1 = string.Empty;
                                                }
                                                else
                                                {
                                                    SelsalixTemplate.strQuery = "select " + dsImportingData.Tables[table].Columns[col].ColumnName + " from " + TemplatePOId + " where " + PRIMARY_KEY_COLUMN_NAME + "='" + dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME] + "'";
                                                    dtAudit.Rows.Add(PRIMARY_KEY_COLUMN_NAME ?? "", dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME].ToString() ?? "", TemplatePOId ?? "", dsImportingData.Tables[table].Columns[col].ColumnName ?? "", dsImportingData.Tables[table].Rows[row][col].ToString() ?? "", "", SelsalixTemplate.strQuery ?? "");
                                                }
                                                // For OUTLETS, an OUTLETCLASS value is also written
                                                // to OutletClassificationId, and an OUTLETTYPE value
                                                // to OutletTypeId. Those columns must exist in the
                                                // import table, or looking them up by name fails.
                                                if (dsImportingData.Tables[table].TableName.ToUpper().Trim() == "OUTLETS" && dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper() == "OUTLETCLASS")
                                                {
                                                    UPDATE_STRING += dsImportingData.Tables[table].Columns["OutletClassificationId"].ColumnName + " = ?,";
                                                    lstUpdateValues.Add(dsImportingData.Tables[table].Rows[row]["Outletclass"].ToString());
                                                    ADD_COLUMNS += dsImportingData.Tables[table].Columns["OutletClassificationId"].ColumnName + ",";
                                                    ADD_STRING += "?,";
                                                    lstAddValues.Add(dsImportingData.Tables[table].Rows[row]["Outletclass"].ToString());
                                                    SelsalixTemplate.strQuery = "select " + dsImportingData.Tables[table].Columns[col].ColumnName + " from " + TemplatePOId + " where " + PRIMARY_KEY_COLUMN_NAME + "='" + dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME] + "'";
                                                    dtAudit.Rows.Add(PRIMARY_KEY_COLUMN_NAME ?? "", dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME].ToString() ?? "", TemplatePOId ?? "", dsImportingData.Tables[table].Columns["OutletClassificationId"].ColumnName ?? "", dsImportingData.Tables[table].Rows[row]["Outletclass"].ToString() ?? "", "", SelsalixTemplate.strQuery ?? "");
                                                }
                                                if (dsImportingData.Tables[table].TableName.ToUpper().Trim() == "OUTLETS" && dsImportingData.Tables[table].Columns[col].ColumnName.ToUpper() == "OUTLETTYPE")
                                                {
                                                    UPDATE_STRING += dsImportingData.Tables[table].Columns["OutletTypeId"].ColumnName + " = ?,";
                                                    lstUpdateValues.Add(dsImportingData.Tables[table].Rows[row]["Outlettype"].ToString());
                                                    ADD_COLUMNS += dsImportingData.Tables[table].Columns["OutletTypeId"].ColumnName + ",";
                                                    ADD_STRING += "?,";
                                                    lstAddValues.Add(dsImportingData.Tables[table].Rows[row]["Outlettype"].ToString());
                                                    SelsalixTemplate.strQuery = "select " + dsImportingData.Tables[table].Columns[col].ColumnName + " from " + TemplatePOId + " where " + PRIMARY_KEY_COLUMN_NAME + "='" + dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME] + "'";
                                                    dtAudit.Rows.Add(PRIMARY_KEY_COLUMN_NAME ?? "", dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME].ToString() ?? "", TemplatePOId ?? "", dsImportingData.Tables[table].Columns["OutletTypeId"].ColumnName ?? "", dsImportingData.Tables[table].Rows[row]["Outlettype"].ToString() ?? "", "", SelsalixTemplate.strQuery ?? "");
                                                }
                                                // Appends "Name : value," to the audit text for
                                                // every column written from strDate.
                                                UPDATE_COLUMNS = UPDATE_COLUMNS + dsImportingData.Tables[table].Columns[col].ColumnName + " : " + dsImportingData.Tables[table].Rows[row][col].ToString() + ",";
                                            }
                                        }
                                    }
                                    // Each builder ends with a comma, which is cut here;
                                    // UPDATE_COLUMNS also loses its last comma, whether that comes
                                    // from a value or from the starting text.
                                    if (UPDATE_STRING.Length > 0)
                                    {
                                        UPDATE_STRING = UPDATE_STRING.Substring(0, UPDATE_STRING.Length - 1);
                                    }
                                    if (ADD_COLUMNS.Length > 0)
                                    {
                                        ADD_COLUMNS = ADD_COLUMNS.Substring(0, ADD_COLUMNS.Length - 1);
                                    }
                                    if (ADD_STRING.Length > 0)
                                    {
                                        ADD_STRING = ADD_STRING.Substring(0, ADD_STRING.Length - 1);
                                    }
                                    if (strOldColumnName.Length > 0)
                                    {
                                        strOldColumnName = strOldColumnName.Substring(0, strOldColumnName.Length - 1);
                                    }
                                    if (strOldValues.Length > 0)
                                    {
                                        strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                                    }
                                    if (UPDATE_COLUMNS.Length > 0)
                                    {
                                        UPDATE_COLUMNS = UPDATE_COLUMNS.Substring(0, UPDATE_COLUMNS.Length - 1);
                                    }
                                    TemplatePOId = dsImportingData.Tables[table].TableName;
                                    // Holds the positional values for the chosen statement; its
                                    // order must match the "?" markers because ODBC binds by
                                    // position.
                                    List<object> lstQueryValues = new List<object>();
                                    // Tables whose name contains DETAILS are matched on the key
                                    // plus GroupId. The code counts first, then runs either an
                                    // UPDATE bound with the update values, key and group values in
                                    // that order, or an INSERT bound with the key followed by the
                                    // GroupId and column values.
                                    if (TemplatePOId.ToUpper().Contains("DETAILS"))
                                    {
                                        // For key CustomerId with one GroupId value, this reads
                                        // "... where CustomerId = ? and GroupId = ?" and is bound
                                        // with the key and then the group value.
                                        strQuery = "select  count(*) from " + TemplatePOId + " where " + PRIMARY_KEY_COLUMN_NAME + " = ? and " + strGroupCondition.TrimEnd(',');
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        lstQueryValues.Add(dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME]);
                                        lstQueryValues.AddRange(lstGroupValues);
                                        SetParameters(_objCommand, lstQueryValues.ToArray());
                                        Int32 iCountMaster = Convert.ToInt32(_objCommand.ExecuteScalar());
                                        lstQueryValues.Clear();
                                        if (iCountMaster != 0)
                                        {
                                            strQuery = "Update " + dsImportingData.Tables[table].TableName + " set  " + UPDATE_STRING + " where " + PRIMARY_KEY_COLUMN_NAME + " = ?" + " and " + strGroupCondition.TrimEnd(',');
                                            lstQueryValues.AddRange(lstUpdateValues);
                                            lstQueryValues.Add(dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME]);
                                            lstQueryValues.AddRange(lstGroupValues);
                                        }
                                        else
                                        {
                                            strQuery = "Insert into " + dsImportingData.Tables[table].TableName + "(" + PRIMARY_KEY_COLUMN_NAME + ',' + strOldColumnName + ") values (?," + strOldValues + ")";
                                            lstQueryValues.Add(dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME]);
                                            lstQueryValues.AddRange(lstOldValues);
                                        }
                                        objexp.WriteToLog("SelsalixTemplate page, UpdateData", "Query:" + strQuery + ".Qurey:");
                                        // The accumulated group condition is cleared only after a
                                        // DETAILS or OUTLETS statement has been built.
                                        strGroupCondition = "";
                                        lstGroupValues.Clear();
                                    }
                                    else if (TemplatePOId.ToUpper().Contains("OUTLETS"))
                                    {
                                        strQuery = "select  count(*) from " + TemplatePOId + " where " + PRIMARY_KEY_COLUMN_NAME + " = ?";
                                        _objCommand.CommandText = strQuery;
                                        _objCommand.CommandTimeout = 0;
                                        SetParameters(_objCommand, dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME]);
                                        Int32 countOutlets = Convert.ToInt32(_objCommand.ExecuteScalar());
                                        if (countOutlets != 0)
                                        {
                                            strQuery = "Update " + dsImportingData.Tables[table].TableName + " set  " + UPDATE_STRING + " where " + PRIMARY_KEY_COLUMN_NAME + " = ?";
                                            lstQueryValues.AddRange(lstUpdateValues);
                                            lstQueryValues.Add(dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME]);
                                        }
                                        else
                                        {
                                            strQuery = "Insert into " + dsImportingData.Tables[table].TableName + " (" + PRIMARY_KEY_COLUMN_NAME + ',' + ADD_COLUMNS + ") Values(?," + ADD_STRING + ") ";
                                            lstQueryValues.Add(dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME]);
                                            lstQueryValues.AddRange(lstAddValues);
                                        }
                                        objexp.WriteToLog("SelsalixTemplate page, UpdateData", "Query:" + strQuery + ".Qurey:");
                                        strGroupCondition = "";
                                        lstGroupValues.Clear();
                                    }
                                    else
                                    {
                                        strQuery = "Update " + dsImportingData.Tables[table].TableName + " set  " + UPDATE_STRING + " where " + PRIMARY_KEY_COLUMN_NAME + " = ?";
                                        lstQueryValues.AddRange(lstUpdateValues);
                                        lstQueryValues.Add(dsImportingData.Tables[table].Rows[row][PRIMARY_KEY_COLUMN_NAME]);
                                        objexp.WriteToLog("SelsalixTemplate page, SaveData", "Query:" + strQuery + ".Qurey:");
                                    }
                                    objexp.WriteToLog("SelsalixTemplate page, UpdateData", strQuery);
                                    // The chosen statement runs on the transaction, followed by an
                                    // audit-log row holding the UPDATE_COLUMNS text, the session
                                    // id and the user.
                                    _objCommand.CommandText = strQuery;
                                    _objCommand.CommandTimeout = 0;
                                    SetParameters(_objCommand, lstQueryValues.ToArray());
                                    _objCommand.ExecuteNonQuery();
                                    strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                    _objCommand.CommandText = strQuery;
                                    SetParameters(_objCommand, System.Web.HttpContext.Current.Session.SessionID, System.Web.HttpContext.Current.Session["UserId"], UPDATE_COLUMNS);
                                    _objCommand.ExecuteNonQuery();
                                }
                            }
                        }
                    }

                    if (blnStatus)
                    {
                        // Audit entries are created from the collected rows and the values read at
                        // the start, before the transaction commits.
                        CreateSelsalixAuditLogEntries(dtAudit, dtOldValues);
                        tr.Commit();
                        // Adding this "Save Data" row means a successful save also reaches
                        // WriteToLog in the finally block.
                        dtIssue.Rows.Add("Save Data", "", "", "After saving data tables.");
                        iCount = k;
                        try
                        {
                            for (; iCount > 0; iCount--)
                            {
                                if (IsOutletImport)
                                {
                                    if (iCount == 3)
                                    {
                                        TemplateId = TemplatePO2;

                                    }
                                    else if (iCount == 2)
                                    {
                                        TemplateId = TemplatePO3;

                                    }
                                    else if (iCount == 1)
                                    {
                                        TemplateId = TemplatePO4;

                                    }
                                }
                                // Post-process SQL stored for the template runs in Sequence order
                                // on the same connection after commit, outside any transaction. If
                                // a step fails, the remaining steps are skipped and Msg is set,
                                // but the method still returns true.
                                strQuery = "select * from SelsalixTemplatePostProcess where TemplateMasterId='" + TemplateId + "' order by Sequence";
                                DataSet dsPostProcessData = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                for (int table = 0; table < dsPostProcessData.Tables[0].Rows.Count; table++)
                                {
                                    strQuery = dsPostProcessData.Tables[0].Rows[table]["PostProcessExecutable"].ToString();
                                    // Each stored text runs unchanged as its own command with no
                                    // timeout.
                                    OdbcCommand dCommand = new OdbcCommand(strQuery, _objConnection);
                                    dCommand.CommandTimeout = 0;
                                    dCommand.ExecuteNonQuery();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs the failing post-process query and its error message.
                            objexp.WriteToLog("SelsalixTemplate page, UpdateData", "Query:" + strQuery + ".Error:" + ex.Message);
                            Msg = "Error while Executing Post Process.";
                        }
                    }
                    else
                    {
                        if (tr != null)
                        {
                            tr.Rollback();
                        }
                    }
                }
                catch (Exception ex)
                {

                    // Any save error rolls back every write of this import, records TemplatePOId
                    // and the 1-based row number l in dtIssue, and logs the message and the last
                    // query text.
                    blnStatus = false;
                    if (tr != null)
                    {
                        tr.Rollback();
                    }
                    dtIssue.Rows.Add("Save Data in " + TemplatePOId, l.ToString(), "", "Application Error : " + ex.Message);
                    objexp.WriteToLog("SelsalixTemplate page, UpdateData", ex.Message);
                    objexp.WriteToLog("SelsalixTemplate page, UpdateData", strQuery);
                }
                finally
                {
                    // The connection is closed on success or failure, and any collected issue rows
                    // are written through WriteToLog.
                    if (_objConnection.State == ConnectionState.Open)
                    {
                        _objConnection.Close();
                    }
                    if (dtIssue.Rows.Count > 0)
                    {
                        WriteToLog(dtIssue);
                    }

                }
            }
            else
            {
                // A null import DataSet ends the import before any transaction is opened.
                Msg = "Error while Creating Import Data from File";
                blnStatus = false;
            }
        }
        catch (Exception ex)
        {

            // Errors before the save phase, such as metadata lookups, building the import data or
            // key linking, end up here with no transaction open, and the method returns false.
            objexp.WriteToLog("SelsalixTemplate page, UpdateData", ex.Message);
            Msg = "Error while Importing CSV File";
            blnStatus = false;
        }
        return blnStatus;
    }

    /// <summary>
    /// Replaces the command's parameters with one per value, in argument order, because ODBC
    /// matches "?" markers by position and ignores the names.
    /// </summary>
    private static void SetParameters(OdbcCommand command, params object[] values)
    {
        command.Parameters.Clear();
        foreach (object value in values)
        {
            // Each value is sent as a string through Convert.ToString, so null becomes an empty
            // string and numbers and dates take the current culture's format.
            command.Parameters.AddWithValue("?", Convert.ToString(value));
        }
    }
}
