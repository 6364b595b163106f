/*
 * Imports uploaded rows into database tables under one ODBC transaction. SaveData builds a DataSet
 * with CreateImportData. When that DataSet holds a DISTRIBUTORMASTER table, it also builds
 * customer and item master sets from the same rows and handles them in passes counted down from 3
 * to 1. A first run of the passes assigns IDs and copies parent keys in memory, a second run
 * inserts or updates rows and gathers audit text, and after commit a third runs each template's
 * post-process SQL. SetCommandParameters binds values to positional ? markers. Static class
 * members such as dtIssue, Msg and the details counters hold results and running state outside the
 * method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;

public partial class SelsalixTemplate : System.Web.UI.Page
{
    /// <summary>
    /// Returns true unless a step throws or CreateImportData yields null. A failure in the
    /// post-process SQL after commit is only logged and put in Msg, so true can still come back
    /// after it. TemplateId must be numeric text on entry. It is then reassigned in each pass to
    /// the template whose data is being handled.
    /// </summary>
    public static bool SaveData(DataTable DtData, string TemplateId)
    {
        bool blnSuccess = true;
        // Set only when the import data contains DISTRIBUTORMASTER. It gates every place where a
        // pass swaps dsImportData and TemplateId for the customer, item or original set.
        bool blnHasMasters = false;
        string strQuery = string.Empty;
        string strCols = string.Empty;
        string strValues = string.Empty;
        string strAuditMsg = string.Empty;
        string strTableName = string.Empty;
        string strBaseTable = string.Empty;
        string strBaseTableColumn = string.Empty;
        string strReferenceTable = string.Empty;
        string strReferenceColumn = string.Empty;
        string strSequence = string.Empty;
        string strIdValue = string.Empty;
        string strCustomerMaster = string.Empty;
        string strProductMaster = string.Empty;
        string strSecondaryTable = string.Empty;
        string strTargetId = string.Empty;
        string dist = string.Empty;
        string dcode = string.Empty;
        string strcustomerid = string.Empty;
        string strQry = string.Empty;
        List<string> lstValues = new List<string>();
        DataTable dtCustomerMaster = new DataTable();
        DataTable dtProdctMaster = new DataTable();
        DataTable dtImportSequence = new DataTable();
        DataSet dsImportData = new DataSet();
        DataSet dsIPrimaryMasteData = new DataSet();
        DataSet dsIProductMasteData = new DataSet();
        DataSet dsSecondaryData = new DataSet();
        // Master audit rows are placed at position SrNo - 1, so each uploaded record gets one row
        // whose Value collects the audit text of every table it touched, joined by "<>". The
        // details table gets one row per scheme slab row. Both are written out at the end of each
        // insert pass.
        DataTable dtAuditLogForMasterTables = new DataTable();
        dtAuditLogForMasterTables.Columns.Add("MasterId");
        dtAuditLogForMasterTables.Columns.Add("Value");
        DataTable dtAuditLogForDetailsTables = new DataTable();
        dtAuditLogForDetailsTables.Columns.Add("MasterId");
        dtAuditLogForDetailsTables.Columns.Add("Value");
        GenClass objGenClass = new GenClass();
        Export objExp = new Export();
        #region AuditLog Variables
        // CustomerId is one running ID counter shared by all master-type tables in a pass, not
        // only customers. UserId plays the same part for USERMASTER rows.
        int CustomerId = 0;
        int UserId = 0;
        int noOfImportedRecords = 0;
        int intSrNoForAudit = 0;
        int noOfDetailsIterations = 0;
        int noOfIterations = 0;
        int noOfMasterTemplates = 0;
        #endregion
        // dtIssue is a static member, so it is replaced on every call. Its rows reach WriteToLog
        // in the finally block of the insert phase.
        dtIssue = new DataTable();
        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        // One connection and one command carry every insert and update in the transaction. The
        // command's parameters must therefore be cleared before each reuse, which
        // SetCommandParameters does.
        OdbcCommand objCmd = new OdbcCommand();
        OdbcTransaction objTrans = null;
        OdbcConnection objODBCcon = new OdbcConnection();

        // GenClass helpers receive this connection string rather than the connection itself, so
        // their lookups and the GetNextID numbers below are not read through the transaction
        // opened later.
        objODBCcon.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        int ID = 1;
        dtAuditLog = new DataTable();

        dtIssue.Rows.Clear();
        dtAuditLog.Columns.Add("ColumnName");
        dtAuditLog.Columns.Add("OldValue");
        dtAuditLog.Columns.Add("NewValue");
        string GroupId = string.Empty;
        string SubGroupId = string.Empty;
        try
        {
            long lngTemplateId;
            // A non-numeric id raises FormatException here. The outer catch turns it into a false
            // return, with Msg set to the CSV import error text.
            if (!long.TryParse(TemplateId, out lngTemplateId))
            {
                throw new FormatException("Template id must be numeric.");
            }
            // The database server clock supplies one timestamp, formatted as MM/dd/yyyy HH:mm:ss.
            // Every date audit column of every inserted row receives this same value.
            string strCurrentDate = Convert.ToDateTime(objGenClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()")).ToString("MM/dd/yyyy HH:mm:ss");
            // The template name becomes both the label of the audit log entries and
            // strSelectedMasterName. strSelectedMasterName later picks which master table supplies
            // strMasterId.
            string importMasterName = Convert.ToString(objGenClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select TemplateName From SelsalixTemplateMaster where id=" + TemplateId + " "));
            strSelectedMasterName = importMasterName;
            // The qualified name writes the static strQuery field. The local strQuery declared
            // above shadows it, so the two hold different query text.
            SelsalixTemplate.strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId + "' order by Sequence";
            DataSet dsColumnLength = objGenClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", SelsalixTemplate.strQuery);
            // CreateImportData turns the upload rows into a DataSet whose tables are looked up by
            // target table name. It builds them from the template's detail rows in Sequence order.
            // A null result skips the database work and goes to the error branch at the end.
            dsImportData = CreateImportData(dsColumnLength.Tables[0], DtData, TemplateId);
            // The upload row count. It is later divided into the details row count and decides
            // when the master audit table holds one row per record.
            noOfImportedRecords = DtData.Rows.Count;
            if (dsImportData != null)
            {
                // Only a distributor import brings in the extra customer and item master
                // templates. ReturnScaler yields one template id, and an empty result skips that
                // master entirely.
                if (dsImportData.Tables.Contains("DISTRIBUTORMASTER"))
                {
                    blnHasMasters = true;
                    SelsalixTemplate.strQuery = "select distinct TemplateMasterId from zylemtemplatedetails where basetable='CustomerMaster'";
                    #region customer Master
                    strCustomerMaster = objGenClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], SelsalixTemplate.strQuery);
                    if (strCustomerMaster != "")
                    {
                        SelsalixTemplate.strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + strCustomerMaster + "' order by Sequence";
                        DataSet dsColumnLength1 = objGenClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", SelsalixTemplate.strQuery);
                        // CreateDefaultPartyData derives customer rows from the same upload rows.
                        // The UNKCustomerId mapping further down looks up customer Ids by each
                        // distributor row's SrNo, so every distributor SrNo must also appear among
                        // these rows, or that lookup throws KeyNotFoundException.
                        dtCustomerMaster = CreateDefaultPartyData(strCustomerMaster, DtData, TemplateId);
                        dsIPrimaryMasteData = CreateImportData(dsColumnLength1.Tables[0], dtCustomerMaster, strCustomerMaster);
                    }
                    #endregion customer Master
                    #region PRODUCT MAster
                    SelsalixTemplate.strQuery = "select distinct TemplateMasterId from zylemtemplatedetails where basetable='ItemMaster'";
                    strProductMaster = objGenClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], SelsalixTemplate.strQuery);
                    if (strProductMaster != "")
                    {
                        SelsalixTemplate.strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + strProductMaster + "' order by Sequence";
                        DataSet dsColumnLength1 = objGenClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", SelsalixTemplate.strQuery);
                        // The item master set is built the same way. Its SrNo values must likewise
                        // cover every distributor SrNo for the UNKItemId mapping further down.
                        dtProdctMaster = CreateDefaultProductData(strProductMaster, DtData, TemplateId);
                        dsIProductMasteData = CreateImportData(dsColumnLength1.Tables[0], dtProdctMaster, strProductMaster);
                    }
                    #endregion PRODUCT MAster
                }
                // Finding either master template switches to three passes: 3 for the customer set,
                // 2 for the item set and 1 for the original data. The original data is kept in
                // dsSecondaryData under the original TemplateId. If only one of the two templates
                // was found, the other pass works on an empty DataSet with an empty TemplateId.
                if (strCustomerMaster != "" || strProductMaster != "")
                {
                    dsSecondaryData = dsImportData.Copy();
                    strSecondaryTable = TemplateId;
                    noOfMasterTemplates = 3;
                    noOfIterations = 3;
                }
                else
                {
                    noOfMasterTemplates = 1;
                    noOfIterations = 1;
                }
                // UserId starts at the value GetIntID returns for MAX(ID) of USERMASTER. It is
                // handed out to new user rows one by one in the second loop of each pass.
                strQuery = "select MAX(ID) from USERMASTER";
                UserId = objGenClass.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                // Counting down matters here. Pass 3 copies the new customer Ids into
                // dsSecondaryData and pass 2 the new item Ids, so pass 1 works on distributor rows
                // that already carry both.
                for (; noOfMasterTemplates > 0; noOfMasterTemplates--)
                {
                    if (blnHasMasters)
                    {
                        if (noOfMasterTemplates == 3)
                        {
                            dsImportData = null;
                            dsImportData = dsIPrimaryMasteData.Copy();
                            TemplateId = strCustomerMaster;
                        }
                        else if (noOfMasterTemplates == 2)
                        {
                            dsImportData = null;
                            dsImportData = dsIProductMasteData.Copy();
                            TemplateId = strProductMaster;
                        }
                        else if (noOfMasterTemplates == 1)
                        {
                            dsImportData = null;
                            dsImportData = dsSecondaryData.Copy();
                            TemplateId = strSecondaryTable;
                        }
                    }
                    // DefineSequence returns one row per table to import, with its SeqNo and the
                    // table name in column 1. Sorting by SeqNo fixes the order in which IDs are
                    // assigned and parent keys are copied.
                    dtImportSequence = DefineSequence(dsImportData);
                    DataView dvDoc = dtImportSequence.DefaultView;
                    dvDoc.Sort = "SeqNo";
                    DataTable dtImportableTables = dvDoc.ToTable();
                    // Each master-type table overwrites CustomerId with its own GetIntID result.
                    // The counter used for every master table in the second loop therefore starts
                    // from the value of the last such table in SeqNo order.
                    for (int intCount = 0; intCount < dtImportableTables.Rows.Count; intCount++)
                    {
                        strTableName = dtImportableTables.Rows[intCount][1].ToString().ToUpper();
                        if (strTableName == "CUSTOMERMASTER" || strTableName == "DISTRIBUTORMASTER" || strTableName == "SUPPLIERMASTER" || strTableName == "ITEMMASTER" || strTableName == "SUBGROUPMASTER" || strTableName == "SCHEMEMASTER")
                        {
                            strQuery = "select MAX(ID) from " + strTableName;
                            CustomerId = objGenClass.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                        }

                    }

                    // CreateRelations supplies the parent-child links, read here through
                    // TemplateId, BaseTable, BaseTableColumn, RefrenceTable and ReferenceColumn.
                    // It is called again in every pass.
                    DataTable dtMasterRelations = CreateRelations();
                    // When the settings row ISMDMAPPLICABLE reads TRUE in any case, a relation is
                    // added for the current TemplateId. It lets ZYLEMCUSTOMERMDMINTEGRATION rows
                    // receive the new CustomerMaster Id in CustomerID, matched by SrNo like the
                    // template relations.
                    if (dsImportData.Tables.Contains("CUSTOMERMASTER"))
                    {
                        SelsalixTemplate.strQuery = "select name from settings where id ='ISMDMAPPLICABLE'";
                        string mdmApplicable = objGenClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], SelsalixTemplate.strQuery);
                        if (mdmApplicable.ToUpper() == "TRUE")
                        {
                            dtMasterRelations.Select("RefrenceTable = 'ZYLEMCUSTOMERMDMINTEGRATION' AND TemplateId ='" + TemplateId + "'");
                            DataRow drRelation = dtMasterRelations.NewRow();
                            drRelation["TemplateId"] = TemplateId;
                            drRelation["BaseTable"] = "CustomerMaster";
                            drRelation["BaseTableColumn"] = "Id";
                            drRelation["RefrenceTable"] = "ZYLEMCUSTOMERMDMINTEGRATION";
                            drRelation["ReferenceColumn"] = "CustomerID";
                            dtMasterRelations.Rows.Add(drRelation);
                        }
                    }

                    // For each table in SeqNo order, IDs are assigned first and then keys are
                    // copied in from parent tables. A base table must sort before any table that
                    // references it, or the child copies the parent's key before it is reassigned.
                    for (int cntImportable = 0; cntImportable < dtImportableTables.Rows.Count; cntImportable++)
                    {
                        strTableName = dtImportableTables.Rows[cntImportable][1].ToString().ToUpper();
                        if (strTableName == "USERMASTER")
                        {
                            for (int cntRows = 0; cntRows < dsImportData.Tables[strTableName].Rows.Count; cntRows++)
                            {
                                // IDs are stored as 15-character zero-padded text. For example,
                                // UserId 42 becomes 000000000000042, and the counter moves to 43
                                // for the next row.
                                dsImportData.Tables[strTableName].Rows[cntRows]["ID"] = UserId.ToString().Trim().PadLeft(15, '0');
                                UserId++;
                            }
                        }
                        // One counter spans all these master tables. If CUSTOMERMASTER rows take
                        // 000000000000100 and 000000000000101, the first ITEMMASTER row in the
                        // same pass continues at 000000000000102.
                        if (strTableName == "CUSTOMERMASTER" || strTableName == "DISTRIBUTORMASTER" || strTableName == "SUPPLIERMASTER" || strTableName == "ITEMMASTER" || strTableName == "SUBGROUPMASTER" || strTableName == "SCHEMEMASTER")
                        {
                            for (int cntRows = 0; cntRows < dsImportData.Tables[strTableName].Rows.Count; cntRows++)
                            {
                                dsImportData.Tables[strTableName].Rows[cntRows]["ID"] = CustomerId.ToString().Trim().PadLeft(15, '0');
                                CustomerId++;
                            }
                        }

                        // Turning off case sensitivity lets the upper-cased table name match
                        // relation rows however their RefrenceTable and TemplateId values are
                        // cased.
                        dtMasterRelations.CaseSensitive = false;
                        // Relations are looked up by child table. Each match names a BaseTable
                        // whose BaseTableColumn value is copied into the ReferenceColumn of the
                        // current table's rows.
                        DataRow[] drRelations = dtMasterRelations.Select("RefrenceTable = '" + strTableName + "' AND TemplateId ='" + TemplateId + "'");
                        if (drRelations != null)
                        {
                            if (drRelations.Length > 0)
                            {
                                for (int intRelationsCount = 0; intRelationsCount < drRelations.Length; intRelationsCount++)
                                {
                                    strBaseTable = drRelations[intRelationsCount]["BaseTable"].ToString();
                                    strBaseTableColumn = drRelations[intRelationsCount]["BaseTableColumn"].ToString();
                                    strReferenceTable = drRelations[intRelationsCount]["RefrenceTable"].ToString();
                                    strReferenceColumn = drRelations[intRelationsCount]["ReferenceColumn"].ToString();

                                    DataView dvParentTable = new DataView(dsImportData.Tables[strBaseTable]);
                                    Dictionary<string, string> dictKeyValue = new Dictionary<string, string>();
                                    WriteToSelsalixAuditLog("drRelation in for view Count : " + dvParentTable.Count + " For  dsImportData.Tables[" + strBaseTable + "]");
                                    if (dvParentTable.Count > 0)
                                    {
                                        // Distinct (SrNo, key) pairs map each upload record to its
                                        // parent key. Two parent rows with the same SrNo but
                                        // different keys make Add throw ArgumentException, which
                                        // aborts the import through the outer catch.
                                        DataTable dtDistinctKeys = dvParentTable.ToTable(true, "SrNo", strBaseTableColumn);
                                        for (int intKeycount = 0; intKeycount < dtDistinctKeys.Rows.Count; intKeycount++)
                                        {
                                            dictKeyValue.Add(dtDistinctKeys.Rows[intKeycount]["SrNo"].ToString(), dtDistinctKeys.Rows[intKeycount][1].ToString());
                                        }
                                    }
                                    // Every child row takes its parent key by its own SrNo. For
                                    // example, a child row with SrNo 2 gets the key of the parent
                                    // row whose SrNo is 2. A child SrNo with no parent row throws
                                    // KeyNotFoundException.
                                    for (int intRowcount = 0; intRowcount < dsImportData.Tables[strTableName].Rows.Count; intRowcount++)
                                    {
                                        strSequence = dsImportData.Tables[strReferenceTable].Rows[intRowcount]["SrNo"].ToString();
                                        dsImportData.Tables[strReferenceTable].Rows[intRowcount][strReferenceColumn] = dictKeyValue[strSequence];
                                    }
                                }
                            }
                        }
                    }
                    // Accepting changes marks the reassigned IDs and copied keys as the rows'
                    // current values before the set is stored back for the insert passes.
                    dsImportData.AcceptChanges();
                    // After each master pass, the processed set is stored back into its slot. The
                    // insert passes then copy sets that already carry the assigned IDs and keys.
                    if (blnHasMasters)
                    {
                        if (noOfMasterTemplates == 3)
                        {
                            // Pass 3 maps each customer SrNo to its new Id. It writes that Id into
                            // UNKCustomerId of the distributor row with the same SrNo in
                            // dsSecondaryData, which pass 1 processes later.
                            DataView dvCustomerMaster = new DataView(dsImportData.Tables["CUSTOMERMASTER"]);
                            Dictionary<string, string> dictCustomer = new Dictionary<string, string>();
                            DataTable dtDistinctCustomerKeys = dvCustomerMaster.ToTable(true, "SrNo", "Id");
                            for (int intKeycount = 0; intKeycount < dtDistinctCustomerKeys.Rows.Count; intKeycount++)
                            {
                                dictCustomer.Add(dtDistinctCustomerKeys.Rows[intKeycount]["SrNo"].ToString(), dtDistinctCustomerKeys.Rows[intKeycount][1].ToString());
                            }
                            for (int intRowcount = 0; intRowcount < dsSecondaryData.Tables["DISTRIBUTORMASTER"].Rows.Count; intRowcount++)
                            {
                                strSequence = dsSecondaryData.Tables["DISTRIBUTORMASTER"].Rows[intRowcount]["SrNo"].ToString();
                                dsSecondaryData.Tables["DISTRIBUTORMASTER"].Rows[intRowcount]["UNKCustomerId"] = dictCustomer[strSequence];
                            }
                            dsSecondaryData.AcceptChanges();
                            dsIPrimaryMasteData = null;
                            dsIPrimaryMasteData = dsImportData.Copy();

                        }
                        else if (noOfMasterTemplates == 2)
                        {
                            // Pass 2 does the same with the new item-master Ids, filling UNKItemId
                            // of the distributor rows by SrNo.
                            DataView dvItemMaster = new DataView(dsImportData.Tables["ITEMMASTER"]);
                            Dictionary<string, string> dictCustomer = new Dictionary<string, string>();
                            DataTable dtDistinctCustomerKeys = dvItemMaster.ToTable(true, "SrNo", "Id");
                            for (int intKeycount = 0; intKeycount < dtDistinctCustomerKeys.Rows.Count; intKeycount++)
                            {
                                dictCustomer.Add(dtDistinctCustomerKeys.Rows[intKeycount]["SrNo"].ToString(), dtDistinctCustomerKeys.Rows[intKeycount][1].ToString());
                            }
                            for (int intRowcount = 0; intRowcount < dsSecondaryData.Tables["DISTRIBUTORMASTER"].Rows.Count; intRowcount++)
                            {
                                strSequence = dsSecondaryData.Tables["DISTRIBUTORMASTER"].Rows[intRowcount]["SrNo"].ToString();
                                dsSecondaryData.Tables["DISTRIBUTORMASTER"].Rows[intRowcount]["UNKItemId"] = dictCustomer[strSequence];
                            }
                            dsSecondaryData.AcceptChanges();
                            dsIProductMasteData = null;
                            dsIProductMasteData = dsImportData.Copy();
                        }
                        // Pass 1 stores its processed set back, so the insert pass for the
                        // original template works on its assigned IDs and copied keys.
                        if (noOfMasterTemplates == 1)
                        {
                            dsSecondaryData = null;
                            dsSecondaryData = dsImportData.Copy();
                        }
                    }

                }
                #region inserting into Import tables
                try
                {
                    // The pass counter is reset so the insert phase visits the same sets in the
                    // same 3-2-1 order as the preparation phase.
                    noOfMasterTemplates = noOfIterations;
                    objODBCcon.Open();
                    // All inserts and updates of every pass run inside this one transaction. A
                    // failure in any pass therefore rolls back the work of the passes before it.
                    objTrans = objODBCcon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    objCmd.Connection = objODBCcon;
                    objCmd.Transaction = objTrans;
                    #region Start of Process
                    for (; noOfMasterTemplates > 0; noOfMasterTemplates--)
                    {
                        if (blnHasMasters)
                        {
                            if (noOfMasterTemplates == 3)
                            {
                                dsImportData = null;
                                // The insert passes copy the sets stored back during preparation,
                                // together with the template id each set belongs to.
                                dsImportData = dsIPrimaryMasteData.Copy();
                                TemplateId = strCustomerMaster;
                            }
                            else if (noOfMasterTemplates == 2)
                            {
                                dsImportData = null;
                                dsImportData = dsIProductMasteData.Copy();
                                TemplateId = strProductMaster;
                            }
                            else if (noOfMasterTemplates == 1)
                            {
                                dsImportData = null;
                                dsImportData = dsSecondaryData.Copy();
                                TemplateId = strSecondaryTable;
                            }
                        }
                        WriteToSelsalixAuditLog("Logging in for " + importMasterName + " master importing through SelsalixTemplateI");
                        DataTable dtddlUniKeyRel = new DataTable();
                        // This lookup runs through the class's da adapter and odbcconn connection,
                        // not the transactional connection. It yields RefrenceTable and
                        // ReferenceColumn pairs for the current template, which GetDict turns into
                        // the lookup searched by table name further down.
                        strQry = "select RefrenceTable,ReferenceColumn from [dbo].[SelsalixMasterRelation] where templateid=?";
                        da = new OdbcDataAdapter(strQry, odbcconn);
                        da.SelectCommand.Parameters.AddWithValue("@p0", TemplateId);
                        da.Fill(dtddlUniKeyRel);
                        Dictionary<string, object> LookUpcolDict = GetDict(dtddlUniKeyRel);
                        int intRow = 0;
                        string strAuditLogValue = "";
                        // Marks a details block that was just closed and still waits to be
                        // appended to its record's audit row.
                        bool isDetailsTable = false;
                        // Tables are inserted in the DataSet's own collection order, not the SeqNo
                        // order used in preparation. A table whose rows receive a RouteId must
                        // therefore come after ROUTEMASTER in that collection.
                        for (int intTableCount = 0; intTableCount < dsImportData.Tables.Count; intTableCount++)
                        {
                            strAuditLogNewValue = "";
                            for (int intRowCount = 0; intRowCount < dsImportData.Tables[intTableCount].Rows.Count; intRowCount++)
                            {
                                strTableName = dsImportData.Tables[intTableCount].TableName.ToString();
                                // Detail rows per record come from integer division: 12 detail
                                // rows for 4 uploaded records give 3. The details audit text is
                                // closed each time that many detail rows have been counted. With
                                // zero uploaded records, a details table makes this division throw
                                // DivideByZeroException.
                                if (strTableName.Contains("DETAILS"))
                                {
                                    intDetailsRowCount = dsImportData.Tables[strTableName].Rows.Count;
                                    noOfDetailsIterations = intDetailsRowCount / noOfImportedRecords;
                                }
                                strCols = string.Empty;
                                strValues = string.Empty;
                                lstValues.Clear();
                                // intRow is the record's SrNo and selects, as intRow - 1, the
                                // master audit row this table row adds to. intSrNoForAudit is the
                                // 1-based position within the current table, used in the error
                                // report.
                                intRow = Convert.ToInt32(dsImportData.Tables[intTableCount].Rows[intRowCount]["SrNo"]);
                                strAuditMsg = "Import " + dsImportData.Tables[intTableCount].TableName + " through SelsalixTemplate page with values,";
                                intSrNoForAudit = intRowCount + 1;
                                strTableName = dsImportData.Tables[intTableCount].TableName.ToString().ToUpper();
                                if (strTableName == "USERMASTER" || strTableName == "CUSTOMERMASTER" || strTableName == "DISTRIBUTORMASTER" || strTableName == "SUPPLIERMASTER" || strTableName == "ITEMMASTER" || strTableName == "SUBGROUPMASTER" || strTableName == "SCHEMEMASTER")
                                {
                                    // strMasterId keeps the Id of the last row seen from the
                                    // master table matching the template's name. It serves as
                                    // MasterId for audit rows until a later branch overwrites it.
                                    if (strSelectedMasterName.Trim().ToUpper() == strTableName)
                                    {
                                        strMasterId = dsImportData.Tables[intTableCount].Rows[intRowCount]["ID"].ToString();
                                    }
                                }
                                // CUSTOMERLINK rows only update existing link rows. An empty ID
                                // means the targets are addressed by distributor and code;
                                // otherwise they are addressed by link ID.
                                if (dsImportData.Tables[intTableCount].TableName.ToString().ToUpper() == "CUSTOMERLINK")
                                {
                                    strcustomerid = dsImportData.Tables[intTableCount].Rows[intRowCount]["ID"].ToString().Trim();
                                    // DistributorId and Code hold pipe-separated lists paired by
                                    // position. For example, "5|6" with "A|B" checks distributor
                                    // 000000000000005 with code A, then distributor
                                    // 000000000000006 with code B. Code needs at least as many
                                    // entries as DistributorId, or the index throws.
                                    if (strcustomerid == "")
                                    {
                                        dist = dsImportData.Tables[intTableCount].Rows[intRowCount]["DistributorId"].ToString();
                                        dcode = dsImportData.Tables[intTableCount].Rows[intRowCount]["Code"].ToString();
                                        string[] ac = (dist).Split('|');
                                        string[] sc = dcode.Split('|');

                                        for (int cnt = 0; cnt < ac.Count(); cnt++)
                                        {

                                            strQuery = "select  count(*) from CUSTOMERLINK where DistributorId=? and  Code=? ";
                                            objCmd.CommandText = strQuery;
                                            objCmd.CommandTimeout = 0;
                                            SetCommandParameters(objCmd, (dist.Split('|')[cnt]).ToString().PadLeft(15, '0'), (dcode.Split('|')[cnt]).ToString());
                                            int i = Convert.ToInt32(objCmd.ExecuteScalar());
                                            // Only pairs that already exist in CUSTOMERLINK are
                                            // updated. A pair with no matching row is passed over
                                            // without an issue entry.
                                            if (i != 0)
                                            {
                                                strQuery = "Update CUSTOMERLINK set TargetId=?,IsLinkUpdated=1 where DistributorId=? and  Code=? ";
                                                objCmd.CommandText = strQuery;
                                                objCmd.CommandTimeout = 0;
                                                SetCommandParameters(objCmd, dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"].ToString(), (dist.Split('|')[cnt]).ToString().PadLeft(15, '0'), (dcode.Split('|')[cnt]).ToString());
                                                objCmd.ExecuteNonQuery();
                                                strAuditMsg = "SelsalixTemplate:Update CUSTOMERLINK set TargetId=" + dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"] + ",IsLinkUpdated=1 where" +
                                                        " DistributorId=" + (dist.Split('|')[cnt]).ToString().PadLeft(15, '0') + " and  Code=" + (dcode.Split('|')[cnt]).ToString() + " ";
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) " +
                                                   "values('" + (System.Web.HttpContext.Current.Session.SessionID) + "','" + (string)System.Web.HttpContext.Current.Session["UserId"] + "','" + strAuditMsg + "',convert(varchar,getdate(),120))";
                                                objCmd.CommandText = strQuery;
                                                strMasterId = (dist.Split('|')[cnt]).ToString().PadLeft(15, '0') + ":" + ((dcode.Split('|')[cnt]).ToString());
                                                strAuditLogNewValue = "CustomerLink_U_[TargetId:" + dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"] + ";" +
                                                    "IsLinkUpdated=1]";
                                                // The update is recorded through
                                                // WriteToSelsalixAuditLog, with the
                                                // "distributor:code" pair as MasterId.
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");

                                            }
                                        }
                                    }
                                    else
                                    {
                                        // IDs are pipe-separated too, and an empty entry reuses
                                        // the previous ID. So "5||7" updates link 5, then 5 again,
                                        // then 7, and a leading empty entry uses 0. A non-numeric
                                        // entry throws FormatException and rolls back the whole
                                        // import.
                                        string[] st = strcustomerid.Split('|');
                                        strTargetId = dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"].ToString();
                                        int intcustomerid = 0;
                                        for (int cnt = 0; cnt < st.Count(); cnt++)
                                        {
                                            if ((st[cnt]).ToString() != "")
                                            {
                                                intcustomerid = Convert.ToInt32((st[cnt]).ToString());
                                            }
                                            strQuery = "select  count(*) from CUSTOMERLINK where ID=? ";
                                            objCmd.CommandText = strQuery;
                                            objCmd.CommandTimeout = 0;
                                            SetCommandParameters(objCmd, Convert.ToString(intcustomerid));
                                            int i = Convert.ToInt32(objCmd.ExecuteScalar());
                                            if (i != 0)
                                            {
                                                strQuery = "Update CUSTOMERLINK set TargetId=?,IsLinkUpdated=1 where ID=? ";
                                                objCmd.CommandText = strQuery;
                                                objCmd.CommandTimeout = 0;
                                                SetCommandParameters(objCmd, strTargetId, Convert.ToString(intcustomerid));
                                                objCmd.ExecuteNonQuery();
                                                strAuditMsg = "SelsalixTemplate:Update CUSTOMERLINK set TargetId=" + strTargetId + ",IsLinkUpdated=1 where ID=" + (Convert.ToString(intcustomerid));
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) " +
                                                   "values('" + (System.Web.HttpContext.Current.Session.SessionID) + "','" + (string)System.Web.HttpContext.Current.Session["UserId"] + "','" + strAuditMsg + "',convert(varchar,getdate(),120))";
                                                objCmd.CommandText = strQuery;
                                                objCmd.CommandTimeout = 0;
                                                strMasterId = (Convert.ToString(intcustomerid)).ToString();
                                                strAuditLogNewValue = "CustomerLink_U_[TargetId:" + strTargetId + ";" +
                                                "IsLinkUpdated:1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                        }
                                    }
                                }
                                else if (dsImportData.Tables[intTableCount].TableName.ToString().ToUpper() == "CUSTOMERLINKEXCEPTION")
                                {
                                    strcustomerid = dsImportData.Tables[intTableCount].Rows[intRowCount]["ID"].ToString().Trim();
                                    if (strcustomerid == "")
                                    {
                                        dist = dsImportData.Tables[intTableCount].Rows[intRowCount]["DistributorId"].ToString();
                                        dcode = dsImportData.Tables[intTableCount].Rows[intRowCount]["Code"].ToString();
                                        GroupId = dsImportData.Tables[intTableCount].Rows[intRowCount]["GroupId"].ToString();
                                        SubGroupId = dsImportData.Tables[intTableCount].Rows[intRowCount]["SubGroupId"].ToString();
                                        string[] ac = (dist).Split('|');
                                        string[] sc = dcode.Split('|');

                                        for (int cnt = 0; cnt < ac.Count(); cnt++)
                                        {

                                            strQuery = "select  count(*) from CUSTOMERLINKEXCEPTION where DistributorId=? and  Code=? and GroupId=? and SubGroupId=?";
                                            objCmd.CommandText = strQuery;
                                            objCmd.CommandTimeout = 0;
                                            SetCommandParameters(objCmd, (dist.Split('|')[cnt]).ToString().PadLeft(15, '0'), (dcode.Split('|')[cnt]).ToString(), GroupId, SubGroupId.PadLeft(15, '0'));
                                            int i = Convert.ToInt32(objCmd.ExecuteScalar());
                                            if (i != 0)
                                            {
                                                strQuery = "Update CUSTOMERLINKEXCEPTION set TargetId=?,IsLinkUpdated=1 where DistributorId=? and  Code=? and GroupId=? and SubGroupId=?";
                                                objCmd.CommandText = strQuery;
                                                objCmd.CommandTimeout = 0;
                                                SetCommandParameters(objCmd, dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"].ToString(), (dist.Split('|')[cnt]).ToString().PadLeft(15, '0'), (dcode.Split('|')[cnt]).ToString(), GroupId, SubGroupId.PadLeft(15, '0'));
                                                objCmd.ExecuteNonQuery();
                                                strAuditMsg = "SelsalixTemplate:Update CUSTOMERLINKEXCEPTION set TargetId=" + dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"] + ",IsLinkUpdated=1 where" +
                                                        " DistributorId=" + (dist.Split('|')[cnt]).ToString().PadLeft(15, '0') + " and  Code=" + (dcode.Split('|')[cnt]).ToString() + " and GroupId=" + GroupId + " and SubGroupId=" + GroupId.PadLeft(15, '0');
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) " +
                                                   "values('" + (System.Web.HttpContext.Current.Session.SessionID) + "','" + (string)System.Web.HttpContext.Current.Session["UserId"] + "','" + strAuditMsg + "',convert(varchar,getdate(),120))";
                                                objCmd.CommandText = strQuery;
                                                strMasterId = (dist.Split('|')[cnt]).ToString().PadLeft(15, '0') + ":" + ((dcode.Split('|')[cnt]).ToString());
                                                strAuditLogNewValue = "CustomerLinkException_U_[TargetId:" + dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"] + ";" +
                                                    "IsLinkUpdated:1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                            else
                                            {
                                                // The new exception row copies name, licence, pin
                                                // code, address and sales data from the CustomerLink
                                                // row with the same distributor and code. FromDate
                                                // comes from that row's InsertDate and ToDate from
                                                // the server clock. When no CustomerLink row
                                                // matches, the statement inserts nothing.
                                                strQuery = "Insert into CUSTOMERLINKEXCEPTION(DistributorId,Code,Name,LicenceType,LicenceNumber,PinCode,Address,TargetId,HasSales,FromDate,ToDate,IsLinkUpdated,GroupId,SubgroupId)" +
                                                    " select [DistributorId],[Code],[Name],[LicenceType],[LicenceNo],[PinCode],[Address],?,[HasSales],[InsertDate],getdate(),1,?,? from CustomerLink where DistributorId = ? and Code = ?";
                                                objCmd.CommandText = strQuery;
                                                objCmd.CommandTimeout = 0;
                                                SetCommandParameters(objCmd, dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"].ToString(), GroupId, SubGroupId.PadLeft(15, '0'), (dist.Split('|')[cnt]).ToString().PadLeft(15, '0'), (dcode.Split('|')[cnt]).ToString());
                                                objCmd.ExecuteNonQuery();

                                                strAuditMsg = "SelsalixTemplate:Update CUSTOMERLINKEXCEPTION Insert  DistributorId=" + (dist.Split('|')[cnt]).ToString().PadLeft(15, '0') + ", Code=" + (dcode.Split('|')[cnt]).ToString() + ",GroupId=" + GroupId + ", SubGroupId=" + GroupId +
                                                    " ,TargetId=" + dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"] + ",IsLinkUpdated=1" +
                                                    " where" +
                                                        " DistributorId=" + (dist.Split('|')[cnt]).ToString().PadLeft(15, '0') + " and  Code=" + (dcode.Split('|')[cnt]).ToString() +
                                                        " and GroupId=" + GroupId + " and SubGroupId=" + GroupId.PadLeft(15, '0');
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) " +
                                                   "values('" + (System.Web.HttpContext.Current.Session.SessionID) + "','" + (string)System.Web.HttpContext.Current.Session["UserId"] + "','" + strAuditMsg + "',convert(varchar,getdate(),120))";
                                                objCmd.CommandText = strQuery;
                                                strMasterId = (dist.Split('|')[cnt]).ToString().PadLeft(15, '0') + ":" + ((dcode.Split('|')[cnt]).ToString());
                                                strAuditLogNewValue = "CustomerLinkException_I_[DistributorId:" + (dist.Split('|')[cnt]).ToString().PadLeft(15, '0') + ";Code:" + (dcode.Split('|')[cnt]).ToString() + ";GroupId:" + GroupId + ";SubGroupId:" + GroupId + ";" +
                                                    "TargetId:" + dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"] + ";" +
                                                    "IsLinkUpdated:1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Addressing by ID works as for CUSTOMERLINK. Empty
                                        // entries reuse the previous ID, and IDs with no existing
                                        // row are passed over without an insert.
                                        string[] st = strcustomerid.Split('|');
                                        strTargetId = dsImportData.Tables[intTableCount].Rows[intRowCount]["TargetId"].ToString();
                                        int intcustomerid = 0;
                                        for (int cnt = 0; cnt < st.Count(); cnt++)
                                        {
                                            if ((st[cnt]).ToString() != "")
                                            {
                                                intcustomerid = Convert.ToInt32((st[cnt]).ToString());
                                            }
                                            strQuery = "select  count(*) from CUSTOMERLINKEXCEPTION where ID=? ";
                                            objCmd.CommandText = strQuery;
                                            objCmd.CommandTimeout = 0;
                                            SetCommandParameters(objCmd, Convert.ToString(intcustomerid));
                                            int i = Convert.ToInt32(objCmd.ExecuteScalar());
                                            if (i != 0)
                                            {
                                                strQuery = "Update CUSTOMERLINKEXCEPTION set TargetId=?,IsLinkUpdated=1 where ID=? ";
                                                objCmd.CommandText = strQuery;
                                                objCmd.CommandTimeout = 0;
                                                SetCommandParameters(objCmd, strTargetId, Convert.ToString(intcustomerid));
                                                objCmd.ExecuteNonQuery();
                                                strAuditMsg = "SelsalixTemplate:Update CUSTOMERLINKEXCEPTION set TargetId=" + strTargetId + ",IsLinkUpdated=1 where ID=" + (Convert.ToString(intcustomerid));
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) " +
                                                   "values('" + (System.Web.HttpContext.Current.Session.SessionID) + "','" + (string)System.Web.HttpContext.Current.Session["UserId"] + "','" + strAuditMsg + "',convert(varchar,getdate(),120))";
                                                objCmd.CommandText = strQuery;
                                                objCmd.CommandTimeout = 0;
                                                strMasterId = (Convert.ToString(intcustomerid)).ToString();
                                                strAuditLogNewValue = "CustomerLinkException_U_[TargetId:" + strTargetId + ";" +
                                                "IsLinkUpdated=1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    strAuditLogNewValue = "";
                                    // For every other table, one INSERT is built per row. Column
                                    // names go into strCols, and each value becomes either a
                                    // literal or a ? marker. Each marker's value is appended to
                                    // lstValues in the same order, since ODBC binds markers by
                                    // position.
                                    for (int intColCount = 0; intColCount < dsImportData.Tables[intTableCount].Columns.Count; intColCount++)
                                    {
                                        if (dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToUpper() == "SRNO")
                                        {
                                            // strIdValue keeps the row's SrNo, so the route child
                                            // rows of this record can be found after a ROUTEMASTER
                                            // insert.
                                            strIdValue = dsImportData.Tables[intTableCount].Rows[intRowCount]["SrNo"].ToString();
                                        }

                                        // SrNo and TemplateId are left out of the INSERT. Every
                                        // other column of the DataTable is named in it and so must
                                        // exist in the target table.
                                        if (!(dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToUpper() == "SRNO"
                                            || dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToUpper() == "TEMPLATEID"))
                                        {
                                            strCols += dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName + ",";
                                            // Date audit columns take the shared server timestamp
                                            // and creator columns the session's UserId, whatever
                                            // the upload held. ValidatedOn is always inserted as
                                            // NULL.
                                            if (dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToUpper() == "LASTEDITDATE" || dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToUpper() == "CREATIONDATE" || dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToUpper() == "MDMLASTEDITDATE" || dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToUpper() == "INSERTDATE")
                                            {
                                                strValues += "'" + strCurrentDate + "',";
                                            }
                                            else if (dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToUpper() == "INSERTEDBY" || dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToUpper() == "CREATEDBY")
                                            {
                                                strValues += "'" + (string)System.Web.HttpContext.Current.Session["UserId"] + "',";
                                            }
                                            else if (dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToUpper() == "VALIDATEDON")
                                            {
                                                strValues += "NULL,";
                                            }
                                            else if (dsImportData.Tables[intTableCount].Rows[intRowCount][intColCount].ToString() == "NULL")
                                            {
                                                strValues += "NULL,";
                                            }
                                            else
                                            {
                                                strValues += "?,";
                                                lstValues.Add(dsImportData.Tables[intTableCount].Rows[intRowCount][intColCount].ToString());
                                                strAuditMsg = strAuditMsg + dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName + " : " + dsImportData.Tables[intTableCount].Rows[intRowCount][intColCount].ToString() + ",";
                                            }
                                            // uniKey is the ReferenceColumn recorded for this
                                            // table in LookUpcolDict, and the last match wins. It
                                            // is compared case-sensitively with column names. An
                                            // empty uniKey leaves only ID out of the audit text.
                                            string uniKey = "";
                                            foreach (var item in LookUpcolDict.Where(m => m.Key.ToString().ToUpper() == strTableName))
                                            {
                                                uniKey = item.Value.ToString();
                                            }
                                            // Audit text leaves out ID and the key column and is
                                            // routed three ways: details tables to
                                            // strDetailsValue, scheme slab tables to
                                            // strSlabValues, and all others to
                                            // strAuditLogNewValue. Each value is added as "Column
                                            // : value;".
                                            if (dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName.ToString().ToUpper() != "ID" && uniKey != dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName)
                                            {
                                                if (strTableName.ToUpper().Contains("DETAILS"))
                                                {
                                                    strDetailsValue = strDetailsValue + dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName + " : " + dsImportData.Tables[intTableCount].Rows[intRowCount][intColCount].ToString() + ";";
                                                }
                                                else if (strTableName.ToUpper().Contains("SCHEMESLABS"))
                                                {
                                                    // The row's uniKey value becomes the slab's
                                                    // MasterId. A scheme slab table therefore needs a
                                                    // relation entry for its template, since an empty
                                                    // uniKey makes this column lookup throw.
                                                    strSlabMasterId = dsImportData.Tables[intTableCount].Rows[intRowCount][uniKey].ToString();
                                                    strSlabValues = strSlabValues + dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName + " : " + dsImportData.Tables[intTableCount].Rows[intRowCount][intColCount].ToString() + ";";
                                                }
                                                else
                                                {
                                                    strAuditLogNewValue = strAuditLogNewValue + dsImportData.Tables[intTableCount].Columns[intColCount].ColumnName + " : " + dsImportData.Tables[intTableCount].Rows[intRowCount][intColCount].ToString() + ";";
                                                }
                                            }
                                        }
                                    }
                                    // Each list was built with a trailing comma, which is cut off
                                    // here. A table with only SrNo and TemplateId columns leaves
                                    // both lists empty.
                                    if (strCols.Length > 0)
                                    {
                                        strCols = strCols.Substring(0, strCols.Length - 1);
                                    }
                                    if (strValues.Length > 0)
                                    {
                                        strValues = strValues.Substring(0, strValues.Length - 1);
                                    }
                                    if (strAuditMsg.Length > 0)
                                    {
                                        strAuditMsg = strAuditMsg.Substring(0, strAuditMsg.Length - 1);
                                    }

                                    strTableName = dsImportData.Tables[intTableCount].TableName;
                                    // ROUTEMASTER is inserted with SCOPE_IDENTITY appended, so
                                    // ExecuteScalar returns the generated key. That key goes into
                                    // the RouteId of ROUTEOUTLETMASTER and ROUTEAREAMAPPING rows
                                    // sharing the route's SrNo. This only takes effect for those
                                    // tables if they are inserted later in this loop.
                                    if (dsImportData.Tables[intTableCount].TableName.ToString().ToUpper() == "ROUTEMASTER")
                                    {
                                        strQuery = "Insert into " + dsImportData.Tables[intTableCount].TableName + " (" + strCols + ") Values(" + strValues + ") ;SELECT SCOPE_IDENTITY();";
                                        objCmd.CommandText = strQuery;
                                        objCmd.CommandTimeout = 0;
                                        SetCommandParameters(objCmd, lstValues.ToArray());
                                        ID = Convert.ToInt32(objCmd.ExecuteScalar());
                                        if (dsImportData.Tables.Contains("ROUTEOUTLETMASTER"))
                                        {
                                            foreach (DataRow dr in dsImportData.Tables["ROUTEOUTLETMASTER"].Select("SrNo = '" + strIdValue + "'"))
                                            {
                                                dr["RouteId"] = ID;
                                            }
                                        }
                                        if (dsImportData.Tables.Contains("ROUTEAREAMAPPING"))
                                        {
                                            foreach (DataRow dr in dsImportData.Tables["ROUTEAREAMAPPING"].Select("SrNo = '" + strIdValue + "'"))
                                            {
                                                dr["RouteID"] = ID;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Other tables are inserted as they stand. Their ID
                                        // values, where present, were already set in the
                                        // preparation passes.
                                        strQuery = "Insert into " + dsImportData.Tables[intTableCount].TableName +
                                            " (" + strCols + ") Values(" + strValues + ") ";
                                        objCmd.CommandText = strQuery;
                                        objCmd.CommandTimeout = 0;
                                        SetCommandParameters(objCmd, lstValues.ToArray());
                                        objCmd.ExecuteNonQuery();
                                    }
                                    // The audit text loses its trailing semicolon and is wrapped
                                    // with the table name. For example, "Code : A1;Name : Pen;" in
                                    // ITEMMASTER becomes ITEMMASTER_I_[Code : A1;Name : Pen].
                                    if (!string.IsNullOrEmpty(strAuditLogNewValue))
                                    {

                                        strAuditLogNewValue = strAuditLogNewValue.Substring(0, strAuditLogNewValue.Length - 1);
                                        strAuditLogNewValue = dsImportData.Tables[intTableCount].TableName + "_I_" + "[" + strAuditLogNewValue + "]";

                                    }
                                    strAuditLogValue = "";
                                    // intDetailsCount is a static counter of detail rows since the
                                    // last closed block. When it reaches noOfDetailsIterations,
                                    // the detail text gathered for one record is compacted and
                                    // wrapped.
                                    if (strTableName.ToUpper().Contains("DETAILS"))
                                    {
                                        intDetailsCount = intDetailsCount + 1;
                                    }
                                    if (intDetailsCount != 0 && noOfDetailsIterations == intDetailsCount)
                                    {
                                        if (!strTableName.ToUpper().Contains("SCHEMEDETAILS"))
                                        {
                                            // For non-scheme details, every "GroupId :" is
                                            // removed. "GroupId : CLASS;SubGroupId : 12;" becomes
                                            // " CLASS;Sub 12;", then ";Sub" turns into ":", and
                                            // cutting the last character leaves " CLASS: 12".
                                            strDetailsValue = strDetailsValue.Replace("GroupId :", "");
                                            strDetailsValue = strDetailsValue.Replace(";Sub", ":");
                                            strDetailsValue = strDetailsValue.Substring(0, strDetailsValue.Length - 1);
                                        }
                                        else if (strTableName.ToUpper().Contains("SCHEMEDETAILS"))
                                        {
                                            // For scheme details, "ControlId : 3;ControlValue :
                                            // 50;" loses "ControlId :" to give " 3;ControlValue :
                                            // 50;". It then loses ";ControlValue" to give " 3 :
                                            // 50;", and cutting the last character leaves " 3 :
                                            // 50".
                                            strDetailsValue = strDetailsValue.Replace("ControlId :", "");
                                            strDetailsValue = strDetailsValue.Replace(";ControlValue", "");
                                            strDetailsValue = strDetailsValue.Replace(";:", ";");
                                            strDetailsValue = strDetailsValue.Substring(0, strDetailsValue.Length - 1);
                                        }

                                        strDetailsValue = dsImportData.Tables[intTableCount].TableName + "_I_" + "[" + strDetailsValue + "]";
                                        intDetailsCount = 0;
                                        isDetailsTable = true;
                                    }

                                    // Once the master audit table holds one row per uploaded
                                    // record, later tables append their text to the row of their
                                    // SrNo. Until then, rows are inserted at SrNo - 1, and
                                    // InsertAt adds to the end when that position is past the
                                    // current count.
                                    if (noOfImportedRecords == dtAuditLogForMasterTables.Rows.Count)
                                    {
                                        strAuditLogValue = dtAuditLogForMasterTables.Rows[intRow - 1]["Value"].ToString();
                                    }
                                    if (!string.IsNullOrEmpty(strAuditLogValue))
                                    {
                                        if (strTableName.ToUpper().Contains("DETAILS"))
                                        {
                                            // Details text joins the record's audit row only right
                                            // after a block was closed. It is then cleared, so the
                                            // next record's details start empty.
                                            if (isDetailsTable)
                                            {
                                                dtAuditLogForMasterTables.Rows[intRow - 1]["Value"] = strAuditLogValue + "<>" + strDetailsValue;
                                                strDetailsValue = "";
                                                isDetailsTable = false;
                                            }

                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(strAuditLogNewValue))
                                            {
                                                dtAuditLogForMasterTables.Rows[intRow - 1]["Value"] = strAuditLogValue + "<>" + strAuditLogNewValue;
                                            }
                                            // MasterId is filled only while still empty, so the
                                            // first master Id recorded for a record is kept.
                                            if (string.IsNullOrEmpty(dtAuditLogForMasterTables.Rows[intRow - 1]["MasterId"].ToString()))
                                            {
                                                dtAuditLogForMasterTables.Rows[intRow - 1]["MasterId"] = strMasterId;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        DataRow dr = dtAuditLogForMasterTables.NewRow();
                                        dr["Value"] = strAuditLogNewValue;
                                        dr["MasterId"] = strMasterId;

                                        dtAuditLogForMasterTables.Rows.InsertAt(dr, intRow - 1);
                                    }
                                    // Each scheme slab row becomes its own audit row in
                                    // dtAuditLogForDetailsTables. Its MasterId joins the key value
                                    // and the Slab column, for example 7:2, and the row is placed
                                    // at its position within its table.
                                    if (!string.IsNullOrEmpty(strSlabValues))
                                    {
                                        strSlabMasterId = strSlabMasterId + ":" + dsImportData.Tables[intTableCount].Rows[intRowCount]["Slab"].ToString();
                                        DataRow dr = dtAuditLogForDetailsTables.NewRow();
                                        if (!string.IsNullOrEmpty(strSlabValues))
                                        {
                                            strSlabValues = strSlabValues.Substring(0, strSlabValues.Length - 1);
                                        }
                                        strSlabValues = dsImportData.Tables[intTableCount].TableName + "_I_" + "[" + strSlabValues + "]";
                                        dr["Value"] = strSlabValues;
                                        dr["MasterId"] = strSlabMasterId;
                                        dtAuditLogForDetailsTables.Rows.InsertAt(dr, intRowCount);
                                        strSlabValues = "";
                                        intSchemeSlabs = intSchemeSlabs + 1;
                                    }
                                    strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) " +
                                      "values('" + (System.Web.HttpContext.Current.Session.SessionID) + "','" + (string)System.Web.HttpContext.Current.Session["UserId"] + "','" + strAuditMsg + "',convert(varchar,getdate(),120))";

                                    objCmd.CommandText = strQuery;
                                    // New SUBGROUPMASTER rows of group CUSTOMERCLASS or OCTROIZONE
                                    // also get a display order row, and ITEMSIZE rows a size
                                    // sequence row. GetNextID receives the connection string, not
                                    // this transaction's command, to find the next number.
                                    if (dsImportData.Tables[intTableCount].TableName.ToString().ToUpper() == "SUBGROUPMASTER")
                                    {
                                        string strDisOrderColName = dsImportData.Tables[intTableCount].Rows[intRowCount]["GroupId"].ToString();
                                        if (strDisOrderColName.ToUpper() == "CUSTOMERCLASS" || strDisOrderColName.ToUpper() == "OCTROIZONE")
                                        {
                                            // The table text passed to GetNextID joins the
                                            // sequence table to SUBGROUPMASTER, filtered on this
                                            // row's GroupId.
                                            string strSequenceTable = "subgroupmastersequence,SUBGROUPMASTER where SUBGROUPMASTER.Id = SubGroupMasterSequence.SubGroupId and SUBGROUPMASTER.GroupId ='" + strDisOrderColName + "'";
                                            int intDisOrder = objGenClass.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], strSequenceTable, "Displayorder");
                                            strQuery = "insert into subgroupmastersequence values(?,?)";
                                            objCmd.CommandText = strQuery;
                                            objCmd.CommandTimeout = 0;
                                            SetCommandParameters(objCmd, dsImportData.Tables[intTableCount].Rows[intRowCount]["ID"].ToString(), intDisOrder.ToString());
                                            objCmd.ExecuteNonQuery();
                                            strMasterId = dsImportData.Tables[intTableCount].Rows[intRowCount]["ID"].ToString();
                                            strAuditLogNewValue = "SubgroupMasterSequence_I_[SubgroupId:" + strMasterId + ";DisplayOrder:" + intDisOrder + "]";
                                            WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Insert");
                                        }
                                        else if (strDisOrderColName.ToUpper() == "ITEMSIZE")
                                        {
                                            int displayOrder = objGenClass.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], "SIZESEQUENCE", "SEQUENCE");
                                            strQuery = "insert into SIZESEQUENCE values(?,?)";
                                            objCmd.CommandText = strQuery;
                                            objCmd.CommandTimeout = 0;
                                            SetCommandParameters(objCmd, dsImportData.Tables[intTableCount].Rows[intRowCount]["ID"].ToString(), displayOrder.ToString());
                                            objCmd.ExecuteNonQuery();
                                            strMasterId = dsImportData.Tables[intTableCount].Rows[intRowCount]["ID"].ToString();
                                            strAuditLogNewValue = "SizeSequence_I_[Subgroupid:" + strMasterId + ";Sequence:" + displayOrder + "]";
                                            WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Insert");
                                        }

                                    }
                                }
                            }
                        }
                        // Audit rows gathered so far are written only after every table of the
                        // pass has been inserted. Neither audit table is cleared between passes.
                        for (int intRow2 = 0; intRow2 < dtAuditLogForMasterTables.Rows.Count; intRow2++)
                        {
                            WriteToSelsalixAuditLog("", dtAuditLogForMasterTables.Rows[intRow2]["MasterId"].ToString(), "", dtAuditLogForMasterTables.Rows[intRow2]["Value"].ToString(), "Insert");
                        }
                        for (int intRow3 = 0; intRow3 < dtAuditLogForDetailsTables.Rows.Count; intRow3++)
                        {
                            WriteToSelsalixAuditLog("", dtAuditLogForDetailsTables.Rows[intRow3]["MasterId"].ToString(), "", dtAuditLogForDetailsTables.Rows[intRow3]["Value"].ToString(), "Insert");
                        }

                        WriteToSelsalixAuditLog("Logging out for " + importMasterName + " master importing through Selsalix Template");
                    }
                    // The commit happens once, after every pass has run. The dtIssue row added
                    // next marks that saving finished.
                    if (blnSuccess)
                    {
                        objTrans.Commit();
                        dtIssue.Rows.Add("Save Data", "", "", "After saving data tables.");
                        noOfMasterTemplates = noOfIterations;
                        // Post-process SQL runs after the commit, one pass per template in the
                        // same 3-2-1 order, with each template's statements taken in Sequence
                        // order. A failure is logged and put in Msg and skips the remaining
                        // statements. It cannot undo the committed import and leaves the return
                        // value true.
                        try
                        {
                            for (; noOfMasterTemplates > 0; noOfMasterTemplates--)
                            {
                                if (blnHasMasters)
                                {
                                    if (noOfMasterTemplates == 3)
                                    {
                                        TemplateId = strCustomerMaster;
                                    }
                                    else if (noOfMasterTemplates == 2)
                                    {
                                        TemplateId = strProductMaster;
                                    }
                                    else if (noOfMasterTemplates == 1)
                                    {
                                        TemplateId = strSecondaryTable;
                                    }
                                }
                                strQuery = "select * from SelsalixTemplatePostProcess where TemplateMasterId='" + TemplateId + "' order by Sequence";
                                DataSet dsPostProComlengths = objGenClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                for (int intCounter = 0; intCounter < dsPostProComlengths.Tables[0].Rows.Count; intCounter++)
                                {
                                    strQuery = dsPostProComlengths.Tables[0].Rows[intCounter]["PostProcessExecutable"].ToString();
                                    // Each statement gets its own command on the open connection
                                    // with no transaction, since the import transaction has
                                    // already been committed.
                                    OdbcCommand objCmdcop = new OdbcCommand(strQuery, objODBCcon);
                                    objCmdcop.CommandTimeout = 0;
                                    objCmdcop.ExecuteNonQuery();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            int line;
                            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out line);
                            objExp.WriteToLog("SelsalixTemplate page, SaveData", "Query:" + strQuery + ".Error:" + ex.Message + " Line No : " + line);
                            Msg = "Error while Executing Post Process.";
                        }
                    }
                    else
                    {
                        if (objTrans != null)
                        {
                            objTrans.Rollback();
                        }
                    }
                    #endregion End of Process
                }
                catch (Exception ex)
                {
                    // Any exception in the transactional phase rolls everything back. It adds an
                    // issue row naming the table and the 1-based row position being processed,
                    // then logs the message and the last query text.
                    blnSuccess = false;
                    if (objTrans != null)
                    {
                        objTrans.Rollback();
                    }
                    dtIssue.Rows.Add("Save Data in " + strTableName, intSrNoForAudit.ToString(), "", "Application Error : " + ex.Message);
                    int line;
                    int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out line);
                    objExp.WriteToLog("SelsalixTemplate page, SaveData", ex.Message + " Line No " + line);
                    objExp.WriteToLog("SelsalixTemplate page, SaveData", strQuery);
                }
                finally
                {
                    // The connection is closed whether the inserts succeeded or not. Any issue
                    // rows, including the success marker, go to WriteToLog.
                    if (objODBCcon.State == ConnectionState.Open)
                    {
                        objODBCcon.Close();
                    }
                    if (dtIssue.Rows.Count > 0)
                    {
                        WriteToLog(dtIssue);
                    }
                }
                #endregion inserting into Import tables
            }
            else
            {
                // A null from CreateImportData ends the import here, after only the template
                // lookups have reached the database.
                Msg = "Error while Creating Import Data from File";
                blnSuccess = false;
            }
        }
        catch (Exception ex)
        {
            // Errors outside the transactional phase land here and return false with Msg set.
            // Examples are a non-numeric TemplateId, a failed lookup, or a missing key during
            // in-memory mapping.
            int line;
            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out line);
            objExp.WriteToLog("SelsalixTemplate page, SaveData", ex.Message + " Line No " + line);
            Msg = "Error while Importing CSV File";
            blnSuccess = false;
        }
        return blnSuccess;
    }

    private static void SetCommandParameters(OdbcCommand objCommand, params object[] arrValues)
    {
        objCommand.Parameters.Clear();
        for (int intParam = 0; intParam < arrValues.Length; intParam++)
        {
            objCommand.Parameters.AddWithValue("@p" + intParam, arrValues[intParam]);
        }
    }
}
