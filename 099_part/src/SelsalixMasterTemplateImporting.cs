/*
 * Imports uploaded master-data rows into the database according to a stored template. SaveData
 * reads the template's column configuration, builds one DataTable per target table, assigns
 * zero-padded IDs in memory and copies parent keys into child tables by shared SrNo, then inserts
 * every row inside one ODBC transaction. A distributor template is split into four passes:
 * supplier, customer and item companion data come first and the distributor data last, so the IDs
 * made in the first three can be written into the distributor rows. Audit text is gathered per
 * uploaded record and written after each pass, and each template's post-process SQL runs after the
 * commit.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Security.Principal;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
{
    /// <summary>
    /// Runs a query whose single positional ODBC parameter is bound to the template id and returns
    /// the filled DataSet; callers read the result from Tables[0]. The adapter is built from the
    /// configured connection string, so Fill opens and closes its own connection outside the import
    /// transaction. The using block disposes the adapter even when Fill throws. The SQL text is
    /// expected to hold one '?' marker, because only one parameter is added.
    /// </summary>
    private DataSet FillByTemplateId(string strSql, string strTemplateId)
    {
        DataSet ds = new DataSet();
        using (OdbcDataAdapter da = new OdbcDataAdapter(strSql, ConfigurationSettings.AppSettings["ConnectionString"]))
        {
            da.SelectCommand.Parameters.AddWithValue("?", strTemplateId);
            da.Fill(ds);
        }
        return ds;
    }

    /// <summary>
    /// Imports the rows of DtData with template TemplateId and returns true once the insert
    /// transaction commits, or false when building the import data or any insert fails. A failed
    /// insert rolls back every pass together, records the table and 1-based row number in dtIssue
    /// and binds it to dgIssueGrid. Failures before the transaction only set errInsertLbl. A
    /// post-process failure after the commit is shown in errInsertLbl, but the method still returns
    /// true. TemplateId is reassigned per pass, so the caller's value is kept in
    /// strTemplateDataTable.
    /// </summary>
    public bool SaveData(DataTable DtData, string TemplateId)
    {
        bool blnTran = true;
        bool blnDistributorTemplate = false;
        string strCheckCase = string.Empty;
        string sqlQuery = string.Empty;
        string sqlQuery1 = string.Empty;
        string sqlQuery2 = string.Empty;
        string strfields = string.Empty;
        string strFieldValue = string.Empty;
        string strAuditLogId = string.Empty;
        string columnAudit = string.Empty;
        string strAuditLogNewValue = string.Empty;
        string strAuditLogOldValue = string.Empty;
        string strMasterId = string.Empty;
        string strOrgMasterId = string.Empty;
        string strSlabMasterId = string.Empty;
        string strSlabValues = "";
        string strAllColumnNames = string.Empty;
        string strTableName = string.Empty;
        string tmpstring = string.Empty;
        string strConfigBasedValue = string.Empty;
        string strDefaultId = string.Empty;
        string strAssortTarget = string.Empty;
        string strAssortment = string.Empty;
        string strSchemeSlab = string.Empty;
        DataTable dtData = new DataTable();
        DataTable dt = new DataTable();
        DataSet dsSubData;
        DataSet dsAllData;
        DataSet dsDynamicData;
        DataSet dsFinalData = new DataSet();
        DataSet dscustomerData = new DataSet();
        DataSet dsitemData = new DataSet();
        DataSet dssupplierData = new DataSet();
        // Local audit buffers. dtAuditLog holds one row per uploaded record at index SrNo - 1, and
        // its Value grows as each table of that record is inserted. dtAuditLogSlab holds one row
        // per scheme slab. Inside this method the plain name dtAuditLog means this local table;
        // the page field of the same name is reached only through this.dtAuditLog.
        DataTable dtAuditLog = new DataTable();
        dtAuditLog.Columns.Add("MasterId");
        dtAuditLog.Columns.Add("Value");
        DataTable dtAuditLogSlab = new DataTable();
        dtAuditLogSlab.Columns.Add("MasterId");
        dtAuditLogSlab.Columns.Add("Value");
        int intDetailsRowCount = 0;
        int intDetailsCount = 0;
        int intSchemeSlabs = 0;
        int mintSessionId = 0;
        int intCustomerId = 0;
        int intDistributorId = 0;
        int intSupplierId = 0;
        int intItemId = 0;
        List<string> lstFieldValues = new List<string>();

        // dtIssue collects the outcome rows shown in dgIssueGrid and passed to WriteToLog. Its
        // four columns match the argument order of the dtIssue.Rows.Add calls further down:
        // action, row number, column name and message. Rows.Clear drops earlier rows but leaves
        // existing columns on the table.
        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        // The connection, command and transaction are only created here. They are opened inside
        // the inner try, so the finally block there can close the connection and its catch can
        // roll back whatever the transaction holds.
        OdbcTransaction odbctran = null;
        OdbcCommand odbccomm = new OdbcCommand();
        OdbcConnection odbcconn = new OdbcConnection();
        odbcconn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        // Overwritten below by the value GetIntID derives from MAX(ID) of USERMASTER. That read
        // happens once, before the pass loop, so user IDs keep counting upward across all passes
        // instead of restarting for each one.
        int intMainId = 1; // For User Master.  Default it to 1 for starting.     
        int intTableId = 0;
        int intSubId = 0;

        // These columns go onto the page field this.dtAuditLog, not onto the local dtAuditLog
        // declared above. Every later unqualified dtAuditLog in this method refers to the local
        // table.
        this.dtAuditLog.Columns.Add("ColumnName");
        this.dtAuditLog.Columns.Add("OldValue");
        this.dtAuditLog.Columns.Add("NewValue");

        string strTemplateDataTable = string.Empty;
        string strValidationRule = string.Empty;
        string strDefaultValues = string.Empty;
        DateTime strCurrentDate;

        try
        {
            // The database server time is read once, before any pass. Every LastEditDate,
            // CreationDate, MDMLastEditDate, InsertDate and InsertedDate column of every inserted
            // row later receives this same timestamp, not the time of its own insert.
            strCurrentDate = Convert.ToDateTime(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));

            // This creates input skelton get the file.
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? order by Sequence";
            // Template detail rows are read in Sequence order and handed to CreateImportData
            // together with the uploaded rows. CreateImportData returns one DataTable per target
            // table, or null, which the else branch at the end handles. TotalRecordCount is the
            // uploaded row count. It is later used to split detail rows per record and to tell
            // when the audit buffer holds one row per record.
            DataSet dsConfig = FillByTemplateId(strQuery, TemplateId);
            dsAllData = CreateImportData(dsConfig.Tables[0], DtData, TemplateId);
            int TotalRecordCount = 0;
            TotalRecordCount = DtData.Rows.Count;

            if (dsAllData != null)
            {
                string strSubTemplateId = string.Empty;
                string strOrgTemplateId = string.Empty;
                string strOrgTemplateId1 = string.Empty;
                string strOrgTemplateId2 = string.Empty;
                int intCount = 0;
                int intCount1 = 0;
                int intTemplateCounter = 0;
                int intCounter = 0;
                int intCounter2 = 0;
                int intCounter3 = 0;
                int intCounter4 = 0;
                int intCounter5 = 0;
                int intCounter6 = 0;
                int intCounter7 = 0;
                int intCounter8 = 0;
                DataTable dtCur;

                // A DISTRIBUTORMASTER table marks a distributor template. For each of the
                // customer, item and supplier base tables, the template id registered for that
                // base table is looked up. When one is found, its detail rows are read and a
                // companion DataSet is built from the same uploaded rows. A base table with no
                // registered template leaves its companion as the empty DataSet created at the top
                // of the method.
                if (dsAllData.Tables.Contains("DISTRIBUTORMASTER"))
                {
                    blnDistributorTemplate = true;
                    //This gets Customer Template Id.

                    strQuery = "select distinct TemplateMasterId from zylemtemplatedetails where basetable='CustomerMaster'";
                    strSubTemplateId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strSubTemplateId != "")
                    {
                        strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? order by Sequence";
                        DataSet dsConfig1 = FillByTemplateId(strQuery, strSubTemplateId);
                        // The customer companion rows are derived from the uploaded distributor
                        // rows by CreateDefaultPartyData for the customer template, then shaped by
                        // that template's details in the same way as the main data. The item and
                        // supplier blocks below follow the same two steps with their own
                        // CreateDefault methods.
                        dt = CreateDefaultPartyData(strSubTemplateId, DtData, TemplateId);
                        dscustomerData = CreateImportData(dsConfig1.Tables[0], dt, strSubTemplateId);
                    }

                    // This gets Item Template Id.
                    strQuery = "select distinct TemplateMasterId from zylemtemplatedetails where basetable='ItemMaster'";
                    strOrgTemplateId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strOrgTemplateId != "")
                    {
                        strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? order by Sequence";
                        DataSet dsConfig2 = FillByTemplateId(strQuery, strOrgTemplateId);
                        dt = CreateDefaultProductData(strOrgTemplateId, DtData, TemplateId);
                        dsitemData = CreateImportData(dsConfig2.Tables[0], dt, strOrgTemplateId);
                    }

                    //This gets Supplier Template Id.

                    strQuery = "select distinct TemplateMasterId from zylemtemplatedetails where basetable='SupplierMaster'";
                    strOrgTemplateId2 = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strOrgTemplateId2 != "")
                    {
                        strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? order by Sequence";
                        DataSet dsConfig3 = FillByTemplateId(strQuery, strOrgTemplateId2);
                        dt = CreateDefaultSupplierData(strOrgTemplateId2, DtData, TemplateId);
                        dssupplierData = CreateImportData(dsConfig3.Tables[0], dt, strOrgTemplateId2);
                    }

                }
                // The three sub-template ids can only be non-empty after the distributor branch
                // above. A distributor template therefore gets four passes (supplier, customer,
                // item, distributor) and any other template gets one. dsFinalData keeps the
                // distributor DataSet and strTemplateDataTable the original TemplateId, because
                // dsAllData and TemplateId are overwritten on each pass. intCounter2 stores the
                // pass count so the insert and post-process loops can replay the same passes.
                if (strSubTemplateId != "" || strOrgTemplateId != "" || strOrgTemplateId2 != "")
                {
                    dsFinalData = dsAllData.Copy();
                    strTemplateDataTable = TemplateId;
                    intTemplateCounter = 4;
                    intCounter2 = 4;
                }
                else
                {
                    intTemplateCounter = 1;
                    intCounter2 = 1;
                }
                bool dsFlag = false;
                int intCounterValue = 0;

                strQuery = "select MAX(ID) from USERMASTER";
                intMainId = objGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);

                // First of three loops over the passes, counting down: 4 is supplier, 3 customer,
                // 2 item and 1 distributor. This loop works only in memory, assigning IDs and
                // copying keys between tables; nothing reaches the database until the second loop.
                // For a non-distributor template the selection block below is skipped, so the
                // single pass keeps the dsAllData built from the caller's template.
                for (; intTemplateCounter > 0; intTemplateCounter--)
                {
                    if (blnDistributorTemplate)
                    {
                        // Each pass works on a copy of its stored DataSet. The processed copy is
                        // stored back after the pass, so the stored sets end up holding the
                        // assigned IDs that the insert loop later reads.
                        if (intTemplateCounter == 4)
                        {
                            dsAllData = null;
                            dsAllData = dssupplierData.Copy();
                            TemplateId = strOrgTemplateId2;
                        }
                        else if (intTemplateCounter == 3)
                        {
                            dsAllData = null;
                            dsAllData = dscustomerData.Copy();
                            TemplateId = strSubTemplateId;
                        }
                        else if (intTemplateCounter == 2)
                        {
                            dsAllData = null;
                            dsAllData = dsitemData.Copy();
                            TemplateId = strOrgTemplateId;
                        }
                        else if (intTemplateCounter == 1)
                        {
                            dsAllData = null;
                            dsAllData = dsFinalData.Copy();
                            TemplateId = strTemplateDataTable;
                        }
                    }

                    // DefineSequence lists the DataSet's tables with a SeqNo and the table name in
                    // column 1. Sorting by SeqNo lets parent tables receive their IDs before the
                    // tables that reference them are reached in the numbering and relation loop
                    // below.
                    DataTable dtTableSequence = DefineSequence(dsAllData);
                    DataView dvs = dtTableSequence.DefaultView;
                    dvs.Sort = "SeqNo";
                    DataTable sortedDt = dvs.ToTable();

                    // Sets the starting ID for the master tables listed here from MAX(ID) of that
                    // table. When more than one listed table is present, the one latest in
                    // sequence order decides the start. All listed tables then draw from this
                    // single intTableId counter in the numbering loop below.
                    for (intCount1 = 0; intCount1 < sortedDt.Rows.Count; intCount1++)
                    {
                        strTableName = sortedDt.Rows[intCount1][1].ToString().ToUpper();
                        if (strTableName == "CUSTOMERMASTER" || strTableName == "DISTRIBUTORMASTER" || strTableName == "SUPPLIERMASTER"
                            || strTableName == "ITEMMASTER" || strTableName == "SUBGROUPMASTER" || strTableName == "SCHEMEMASTER")
                        {
                            strQuery = "select MAX(ID) from " + strTableName;
                            intTableId = objGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                        }
                    }

                    DataTable dtRelation = CreateRelations();

                    // When the ISMDMAPPLICABLE setting reads TRUE in any letter case, a relation
                    // row is added so that the MDM integration table's CustomerID column receives
                    // the CustomerMaster Id. It uses the same SrNo copy as the other relations.
                    if (dsAllData.Tables.Contains("CUSTOMERMASTER"))
                    {
                        strQuery = "select name from settings where id ='ISMDMAPPLICABLE'";
                        string strMDMApplicable = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (strMDMApplicable.ToUpper() == "TRUE")
                        {
                            dtRelation.Select("RefrenceTable = 'ZYLEMCUSTOMERMDMINTEGRATION' AND TemplateId ='" + TemplateId + "'");
                            DataRow dr = dtRelation.NewRow(); dr["TemplateId"] = TemplateId; dr["BaseTable"] = "CustomerMaster";
                            dr["BaseTableColumn"] = "Id"; dr["RefrenceTable"] = "ZYLEMCUSTOMERMDMINTEGRATION";
                            dr["ReferenceColumn"] = "CustomerID";
                            dtRelation.Rows.Add(dr);
                        }
                    }

                    for (intCount = 0; intCount < sortedDt.Rows.Count; intCount++)
                    {
                        strTableName = sortedDt.Rows[intCount][1].ToString().ToUpper();

                        // Each USERMASTER row gets the next intMainId, and each row of the other
                        // listed master tables gets the next intTableId, written as a 15-character
                        // zero-padded string. Example: with intTableId at 120 and three
                        // CUSTOMERMASTER rows, the IDs become 000000000000120, 000000000000121 and
                        // 000000000000122, and the counter ends at 123.
                        if (strTableName == "USERMASTER")
                        {
                            for (int intCount2 = 0; intCount2 < dsAllData.Tables[strTableName].Rows.Count; intCount2++)
                            {
                                dsAllData.Tables[strTableName].Rows[intCount2]["ID"] = Convert.ToString(intMainId).Trim().PadLeft(15, '0');
                                intMainId++;
                            }
                        }
                        else if (strTableName == "CUSTOMERMASTER" || strTableName == "DISTRIBUTORMASTER" || strTableName == "SUPPLIERMASTER"
                            || strTableName == "ITEMMASTER" || strTableName == "SUBGROUPMASTER" || strTableName == "SCHEMEMASTER")
                        {
                            for (int intCount2 = 0; intCount2 < dsAllData.Tables[strTableName].Rows.Count; intCount2++)
                            {
                                dsAllData.Tables[strTableName].Rows[intCount2]["ID"] = Convert.ToString(intTableId).Trim().PadLeft(15, '0');
                                intTableId++;
                            }
                        }

                        // The relation filter compares uppercase table names such as
                        // CUSTOMERMASTER with the mixed-case names stored in dtRelation, so it has
                        // to ignore case. DataSet lookups by name, such as Tables[baseTableName],
                        // also ignore case when no two tables differ only by case.
                        dtRelation.CaseSensitive = false;

                        // For every relation in which the current table is the referencing table,
                        // the base table's SrNo-to-value pairs are loaded into oData. Each row of
                        // the current table then gets the base value with the same SrNo. Example:
                        // if CUSTOMERMASTER row SrNo 2 holds Id 000000000000121, every referencing
                        // row with SrNo 2 receives 000000000000121 in its reference column. A base
                        // table with two different values for one SrNo makes oData.Add throw, and
                        // a referencing SrNo absent from the base table makes the lookup throw.
                        // Either case ends in the outer catch.
                        DataRow[] filterDataRow = dtRelation.Select("RefrenceTable = '" + strTableName + "' AND TemplateId ='" + TemplateId + "'");
                        if (filterDataRow != null && filterDataRow.Length > 0)
                        {
                            for (int intCount2 = 0; intCount2 < filterDataRow.Length; intCount2++)
                            {
                                string baseTableName = filterDataRow[intCount2]["BaseTable"].ToString();
                                string baseTableColumn = filterDataRow[intCount2]["BaseTableColumn"].ToString();
                                string refrenceTable = filterDataRow[intCount2]["RefrenceTable"].ToString();
                                string refrenceColumn = filterDataRow[intCount2]["ReferenceColumn"].ToString();

                                DataView dvw = new DataView(dsAllData.Tables[baseTableName]);
                                Dictionary<string, string> oData = new Dictionary<string, string>();
                                // ToTable(true, ...) keeps only distinct SrNo/value pairs. Several
                                // base rows that share one SrNo and the same value therefore
                                // collapse into a single dictionary entry instead of colliding.
                                DataTable baseData = dvw.ToTable(true, "SrNo", baseTableColumn);
                                for (int intCount3 = 0; intCount3 < baseData.Rows.Count; intCount3++)
                                {
                                    oData.Add(baseData.Rows[intCount3]["SrNo"].ToString(), baseData.Rows[intCount3][1].ToString());
                                }

                                for (int intCount3 = 0; intCount3 < dsAllData.Tables[strTableName].Rows.Count; intCount3++)
                                {
                                    // refrenceTable names the current table, because the filter
                                    // above matched it. The loop bound over Tables[strTableName]
                                    // and the table indexed here are therefore the same rows, even
                                    // when their letter case differs.
                                    strOrgMasterId = dsAllData.Tables[refrenceTable].Rows[intCount3]["SrNo"].ToString() ;
                                    dsAllData.Tables[refrenceTable].Rows[intCount3][refrenceColumn] = oData[strOrgMasterId];
                                }
                            }
                        }
                    }
                    // Marks the edited rows as unchanged before the DataSet is copied onward; the
                    // copies keep the assigned values.
                    dsAllData.AcceptChanges();

                    // After a companion pass, its newly numbered Ids are copied into
                    // DISTRIBUTORMASTER in dsFinalData by SrNo: supplier Ids go into
                    // UNKSUPPLIERId, customer Ids into UNKCustomerId and item Ids into UNKItemId.
                    // Example: if the supplier row with SrNo 1 received Id 000000000000301, the
                    // distributor row with SrNo 1 gets UNKSUPPLIERId 000000000000301. The
                    // processed copy then replaces the stored companion set. Every distributor
                    // SrNo has to exist in the companion table, or the dictionary lookup throws.
                    if (blnDistributorTemplate)
                    {
                        if (intTemplateCounter == 4)
                        {
                            DataView dvs1 = new DataView(dsAllData.Tables["SUPPLIERMASTER"]);
                            Dictionary<string, string> oData1 = new Dictionary<string, string>();
                            DataTable dtb1 = dvs1.ToTable(true, "SrNo", "Id");
                            for (int intCount5 = 0; intCount5 < dtb1.Rows.Count; intCount5++)
                            {
                                oData1.Add(dtb1.Rows[intCount5]["SrNo"].ToString(), dtb1.Rows[intCount5][1].ToString());
                            }

                            for (int intCount8 = 0; intCount8 < dsFinalData.Tables["DISTRIBUTORMASTER"].Rows.Count; intCount8++)
                            {
                                strOrgMasterId = dsFinalData.Tables["DISTRIBUTORMASTER"].Rows[intCount8]["SrNo"].ToString();
                                dsFinalData.Tables["DISTRIBUTORMASTER"].Rows[intCount8]["UNKSUPPLIERId"] = oData1[strOrgMasterId];
                            }
                            dsFinalData.AcceptChanges();

                            dssupplierData = null;
                            dssupplierData = dsAllData.Copy();
                        }
                        else if (intTemplateCounter == 3)
                        {
                            DataView dvs1 = new DataView(dsAllData.Tables["CUSTOMERMASTER"]);
                            Dictionary<string, string> oData1 = new Dictionary<string, string>();
                            DataTable dtb1 = dvs1.ToTable(true, "SrNo", "Id");
                            for (int intCount5 = 0; intCount5 < dtb1.Rows.Count; intCount5++)
                            {
                                oData1.Add(dtb1.Rows[intCount5]["SrNo"].ToString(), dtb1.Rows[intCount5][1].ToString());
                            }

                            for (int intCount8 = 0; intCount8 < dsFinalData.Tables["DISTRIBUTORMASTER"].Rows.Count; intCount8++)
                            {
                                strOrgMasterId = dsFinalData.Tables["DISTRIBUTORMASTER"].Rows[intCount8]["SrNo"].ToString();
                                dsFinalData.Tables["DISTRIBUTORMASTER"].Rows[intCount8]["UNKCustomerId"] = oData1[strOrgMasterId];
                            }
                            dsFinalData.AcceptChanges();

                            dscustomerData = null;
                            dscustomerData = dsAllData.Copy();
                        }
                        else if (intTemplateCounter == 2)
                        {
                            DataView dvs2 = new DataView(dsAllData.Tables["ITEMMASTER"]);
                            Dictionary<string, string> oData2 = new Dictionary<string, string>();
                            DataTable dtb2 = dvs2.ToTable(true, "SrNo", "Id");
                            for (int intCount6 = 0; intCount6 < dtb2.Rows.Count; intCount6++)
                            {
                                oData2.Add(dtb2.Rows[intCount6]["SrNo"].ToString(), dtb2.Rows[intCount6][1].ToString());
                            }
                            for (int intCount7 = 0; intCount7 < dsFinalData.Tables["DISTRIBUTORMASTER"].Rows.Count; intCount7++)
                            {
                                strOrgMasterId = dsFinalData.Tables["DISTRIBUTORMASTER"].Rows[intCount7]["SrNo"].ToString();
                                dsFinalData.Tables["DISTRIBUTORMASTER"].Rows[intCount7]["UNKItemId"] = oData2[strOrgMasterId];
                            }
                            dsFinalData.AcceptChanges();

                            dsitemData = null;
                            dsitemData = dsAllData.Copy();
                        }
                        // The last pass copies the distributor data back into dsFinalData. By then
                        // it carries its own numbered Ids and the three foreign Ids.
                        if (intTemplateCounter == 1)
                        {
                            dsFinalData = null;
                            dsFinalData = dsAllData.Copy();
                        }
                    }
                }
                try
                {
                    // Second pass loop. The counter is reset to the stored pass count and the same
                    // DataSets are selected again, this time to be inserted. One connection and
                    // one ReadUncommitted transaction cover every pass, so the companion inserts
                    // and the distributor inserts commit or roll back together.
                    intTemplateCounter = intCounter2;
                    odbcconn.Open();
                    odbctran = odbcconn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    odbccomm.Connection = odbcconn;
                    odbccomm.Transaction = odbctran;
                    for (; intTemplateCounter > 0; intTemplateCounter--)
                    {
                        if (blnDistributorTemplate)
                        {
                            if (intTemplateCounter == 4)
                            {
                                dsAllData = null;
                                dsAllData = dssupplierData.Copy();
                                TemplateId = strOrgTemplateId2;
                            }
                            else if (intTemplateCounter == 3)
                            {
                                dsAllData = null;
                                dsAllData = dscustomerData.Copy();
                                TemplateId = strSubTemplateId;
                            }
                            else if (intTemplateCounter == 2)
                            {
                                dsAllData = null;
                                dsAllData = dsitemData.Copy();
                                TemplateId = strOrgTemplateId;
                            }
                            else if (intTemplateCounter == 1)
                            {
                                dsAllData = null;
                                dsAllData = dsFinalData.Copy();
                                TemplateId = strTemplateDataTable;
                            }
                        }

                        // Each pass is bracketed in the audit log by a logging-in entry and a
                        // logging-out entry that name the template selected in rblTemplates.
                        WriteToSelsalixAuditLog("Logging in for " + rblTemplates.SelectedItem.Text + " master importing through SelsalixMasterTemplateImporting");

                        DataTable dt2 = new DataTable();
                        // The master-relation rows for this pass's template are loaded into
                        // RelationRef. Below, it gives each table name the column that carries the
                        // parent key, and that column is left out of the audit text. This adapter
                        // uses the page's odbcconn field, not the local transactional connection.
                        string strQueryRef = "select RefrenceTable,ReferenceColumn" +
                              " from [dbo].[SelsalixMasterRelation] where templateid=?";

                        OdbcDataAdapter da = new OdbcDataAdapter(strQueryRef, this.odbcconn);
                        da.SelectCommand.Parameters.AddWithValue("?", TemplateId);
                        da.Fill(dt2);
                        Dictionary<string, object> RelationRef = GetDict(dt2);
                        int intAuditValue = 0;
                        string strAuditLogValue = "";
                        bool blnDetailsValue = false;

                        // Tables are inserted in the DataSet's own table order, not in the SeqNo
                        // order used for numbering, and rows in row order. Each row takes one of
                        // four routes. CUSTOMERLINK, SUPPLIERLINK and CUSTOMERLINKEXCEPTION rows
                        // change existing link records, while every other table gets a plain
                        // insert.
                        for (intCount = 0; intCount < dsAllData.Tables.Count; intCount++)
                        {
                            strAuditLogNewValue = "";
                            for (int intCount2 = 0; intCount2 < dsAllData.Tables[intCount].Rows.Count; intCount2++)
                            {
                                strTableName = dsAllData.Tables[intCount].TableName.ToString();

                                // For a details table, intCounter3 is the number of detail rows
                                // per uploaded record, found by integer division. Example: 12
                                // detail rows for 4 uploaded records gives 3, so the detail audit
                                // text is closed after every third detail row.
                                if (strTableName.Contains("DETAILS"))
                                {
                                    intDetailsRowCount = dsAllData.Tables[strTableName].Rows.Count;
                                    intCounter3 = intDetailsRowCount / TotalRecordCount;
                                }
                                strfields = string.Empty;
                                strFieldValue = string.Empty;
                                lstFieldValues.Clear();
                                // SrNo is the 1-based position of the uploaded record that this
                                // row came from. It has to be numeric, and it later indexes the
                                // audit buffer as SrNo - 1. intCounter8 is the 1-based row number
                                // reported if this row's insert fails.
                                intAuditValue = Convert.ToInt32(dsAllData.Tables[intCount].Rows[intCount2]["SrNo"]);
                                columnAudit = "Import " + dsAllData.Tables[intCount].TableName + " through SelsalixMasterTemplateImporting page with values,";

                                intCounter8 = intCount2 + 1;

                                strTableName = dsAllData.Tables[intCount].TableName.ToString().ToUpper();
                                if ((strTableName == "USERMASTER") || (strTableName == "CUSTOMERMASTER") || (strTableName == "DISTRIBUTORMASTER")
                                    || (strTableName == "SUPPLIERMASTER") || (strTableName == "ITEMMASTER") || (strTableName == "SUBGROUPMASTER") || (strTableName == "SCHEMEMASTER"))
                                {
                                    // Only the master chosen for the import in
                                    // strSelectedMasterName supplies strMasterId, the key under
                                    // which the record's audit text is stored.
                                    if (strSelectedMasterName.Trim().ToUpper() == strTableName)
                                    {
                                        strMasterId = dsAllData.Tables[intCount].Rows[intCount2]["ID"].ToString();
                                    }
                                }
                                // Link rows are matched, not inserted. With an empty ID,
                                // DistributorId and Code hold '|'-separated lists paired by
                                // position, and each distributor is padded to 15 characters.
                                // Example: DistributorId 12|7 with Code C1|C2 checks
                                // (000000000000012, C1) and (000000000000007, C2). Each pair that
                                // already exists gets the row's TargetId and IsLinkUpdated 1, and
                                // pairs with no record are skipped. A Code list shorter than the
                                // DistributorId list makes the indexing throw.
                                if (dsAllData.Tables[intCount].TableName.ToString().ToUpper() == "CUSTOMERLINK")
                                {
                                    strAssortTarget = dsAllData.Tables[intCount].Rows[intCount2]["ID"].ToString().Trim();
                                    if (strAssortTarget == "")
                                    {
                                        strDefaultId = dsAllData.Tables[intCount].Rows[intCount2]["DistributorId"].ToString();
                                        strAssortment = dsAllData.Tables[intCount].Rows[intCount2]["Code"].ToString();
                                        String[] strSlit = strDefaultId.Split('|');
                                        String[] strAssortSplit = strAssortment.Split('|');

                                        for (intCounter = 0; intCounter < strSlit.Count(); intCounter++)
                                        {
                                            strQuery = "select  count(*) from CUSTOMERLINK where DistributorId=? and  Code=? ";
                                            odbccomm.CommandText = strQuery;
                                            odbccomm.CommandTimeout = 0;
                                            odbccomm.Parameters.Clear();
                                            odbccomm.Parameters.AddWithValue("?", strSlit[intCounter].ToString().PadLeft(15, '0'));
                                            odbccomm.Parameters.AddWithValue("?", strAssortSplit[intCounter].ToString());
                                            // The existence check and the update both run on
                                            // odbccomm inside the open transaction, so they also
                                            // see rows inserted earlier in this same import.
                                            int intCustomerRecordExits = Convert.ToInt32(odbccomm.ExecuteScalar());
                                            if (intCustomerRecordExits != 0)
                                            {
                                                strQuery = "Update CUSTOMERLINK set TargetId=?,IsLinkUpdated=1 where DistributorId=? and  Code=? ";
                                                strQuery = "Update CUSTOMERLINK set TargetId=?" +
                                                    ",IsLinkUpdated=1 where DistributorId=?" +
                                                    " and  Code=? ";
                                                odbccomm.CommandText = strQuery;
                                                odbccomm.CommandTimeout = 0;
                                                odbccomm.Parameters.Clear();
                                                odbccomm.Parameters.AddWithValue("?", dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString());
                                                odbccomm.Parameters.AddWithValue("?", strSlit[intCounter].ToString().PadLeft(15, '0'));
                                                odbccomm.Parameters.AddWithValue("?", strAssortSplit[intCounter].ToString());
                                                odbccomm.ExecuteNonQuery();
                                                columnAudit = "SelsalixMasterTemplateImporting:Update CUSTOMERLINK set TargetId=" + dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + strSlit[intCounter].ToString().PadLeft(15, '0') + " and  Code=" + strAssortSplit[intCounter].ToString() + " ";
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + columnAudit + "',convert(varchar,getdate(),120))";

                                                odbccomm.CommandText = strQuery;
                                                // Audit entries for link updates are keyed as
                                                // DistributorId:Code and written at once as Update
                                                // entries, not through the per-record buffer.
                                                strMasterId = strSlit[intCounter].ToString().PadLeft(15, '0') + ":" + strAssortSplit[intCounter].ToString();
                                                strAuditLogNewValue = "CustomerLink_U_[TargetId:" + dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString() + ";IsLinkUpdated=1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With a non-empty ID, the column holds a '|'-separated
                                        // list of link record IDs, and each one that exists is
                                        // updated to the row's TargetId. An empty entry reuses the
                                        // previous number, which starts at 0, so 5||9 checks 5, 5
                                        // and 9. A non-numeric entry makes Convert.ToInt32 throw,
                                        // which rolls back the import.
                                        String[] strSlit = strAssortTarget.Split('|');
                                        strDefaultValues = dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString();
                                        int strTest = 0;
                                        for (intCounter = 0; intCounter < strSlit.Count(); intCounter++)
                                        {
                                            if (strSlit[intCounter].ToString() != "")
                                            {
                                                strTest = Convert.ToInt32(strSlit[intCounter].ToString());
                                            }
                                            strQuery = "select  count(*) from CUSTOMERLINK where ID='" + Convert.ToString(strTest) + "' ";
                                            odbccomm.CommandText = strQuery;
                                            odbccomm.CommandTimeout = 0;
                                            odbccomm.Parameters.Clear();
                                            int intCustomerRecordExits = Convert.ToInt32(odbccomm.ExecuteScalar());

                                            if (intCustomerRecordExits != 0)
                                            {
                                                strQuery = "Update CUSTOMERLINK set TargetId=?,IsLinkUpdated=1 where ID='" + Convert.ToString(strTest) + "' ";
                                                odbccomm.CommandText = strQuery;
                                                odbccomm.CommandTimeout = 0;
                                                odbccomm.Parameters.Clear();
                                                odbccomm.Parameters.AddWithValue("?", strDefaultValues);
                                                odbccomm.ExecuteNonQuery();
                                                columnAudit = "SelsalixMasterTemplateImporting:Update CUSTOMERLINK set TargetId=" + strDefaultValues + ",IsLinkUpdated=1 where ID=" + Convert.ToString(strTest);
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + columnAudit + "',convert(varchar,getdate(),120))";
                                                odbccomm.CommandText = strQuery;
                                                odbccomm.CommandTimeout = 0;
                                                strMasterId = Convert.ToString(strTest);
                                                strAuditLogNewValue = "CustomerLink_U_[TargetId:" + strDefaultValues + ";IsLinkUpdated:1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                        }
                                    }
                                }
                                else if (dsAllData.Tables[intCount].TableName.ToString().ToUpper() == "SUPPLIERLINK")
                                {
                                    // Uses the same matching as the customer-link branch, against
                                    // SUPPLIERLINK. When ID is empty, the DistributorId and Code
                                    // lists are paired by position. Otherwise ID holds a
                                    // '|'-separated list of record IDs. Only existing records are
                                    // updated.
                                    strAssortTarget = dsAllData.Tables[intCount].Rows[intCount2]["ID"].ToString().Trim();
                                    if (strAssortTarget == "")
                                    {
                                        strDefaultId = dsAllData.Tables[intCount].Rows[intCount2]["DistributorId"].ToString();
                                        strAssortment = dsAllData.Tables[intCount].Rows[intCount2]["Code"].ToString();
                                        String[] strSlit = strDefaultId.Split('|');
                                        String[] strAssortSplit = strAssortment.Split('|');

                                        for (intCounter4 = 0; intCounter4 < strSlit.Count(); intCounter4++)
                                        {
                                            strQuery = "select  count(*) from SUPPLIERLINK where DistributorId=? and  Code=? ";
                                            odbccomm.CommandText = strQuery;
                                            odbccomm.CommandTimeout = 0;
                                            odbccomm.Parameters.Clear();
                                            odbccomm.Parameters.AddWithValue("?", strSlit[intCounter4].ToString().PadLeft(15, '0'));
                                            odbccomm.Parameters.AddWithValue("?", strAssortSplit[intCounter4].ToString());
                                            int intCustomerRecordExits = Convert.ToInt32(odbccomm.ExecuteScalar());
                                            if (intCustomerRecordExits != 0)
                                            {
                                                strQuery = "Update SUPPLIERLINK set TargetId=?" +
                                                    ",IsLinkUpdated=1 where DistributorId=?" +
                                                    " and  Code=? ";
                                                odbccomm.CommandText = strQuery;
                                                odbccomm.CommandTimeout = 0;
                                                odbccomm.Parameters.Clear();
                                                odbccomm.Parameters.AddWithValue("?", dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString());
                                                odbccomm.Parameters.AddWithValue("?", strSlit[intCounter4].ToString().PadLeft(15, '0'));
                                                odbccomm.Parameters.AddWithValue("?", strAssortSplit[intCounter4].ToString());
                                                odbccomm.ExecuteNonQuery();
                                                columnAudit = "SelsalixMasterTemplateImporting:Update SUPPLIERLINK set TargetId=" + dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + strSlit[intCounter4].ToString().PadLeft(15, '0') + " and  Code=" + strAssortSplit[intCounter4].ToString() + " ";
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + columnAudit + "',convert(varchar,getdate(),120))";

                                                odbccomm.CommandText = strQuery;
                                                strMasterId = strSlit[intCounter4].ToString().PadLeft(15, '0') + ":" + strAssortSplit[intCounter4].ToString();
                                                strAuditLogNewValue = "SupplierLink_U_[TargetId:" + dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString() + ";IsLinkUpdated=1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        String[] strSlit = strAssortTarget.Split('|');
                                        strDefaultValues = dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString();
                                        int strTest = 0;
                                        for (intCounter4 = 0; intCounter4 < strSlit.Count(); intCounter4++)
                                        {
                                            if (strSlit[intCounter4].ToString() != "")
                                            {
                                                strTest = Convert.ToInt32(strSlit[intCounter4].ToString());
                                            }
                                            strQuery = "select  count(*) from SUPPLIERLINK where ID='" + Convert.ToString(strTest) + "' ";
                                            odbccomm.CommandText = strQuery;
                                            odbccomm.CommandTimeout = 0;
                                            odbccomm.Parameters.Clear();
                                            int intCustomerRecordExits = Convert.ToInt32(odbccomm.ExecuteScalar());

                                            if (intCustomerRecordExits != 0)
                                            {
                                                strQuery = "Update SUPPLIERLINK set TargetId=?,IsLinkUpdated=1 where ID='" + Convert.ToString(strTest) + "' ";
                                                odbccomm.CommandText = strQuery;
                                                odbccomm.CommandTimeout = 0;
                                                odbccomm.Parameters.Clear();
                                                odbccomm.Parameters.AddWithValue("?", strDefaultValues);
                                                odbccomm.ExecuteNonQuery();
                                                columnAudit = "SelsalixMasterTemplateImporting:Update SUPPLIERLINK set TargetId=" + strDefaultValues + ",IsLinkUpdated=1 where ID=" + Convert.ToString(strTest);
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + columnAudit + "',convert(varchar,getdate(),120))";
                                                odbccomm.CommandText = strQuery;
                                                odbccomm.CommandTimeout = 0;
                                                strMasterId = Convert.ToString(strTest);
                                                strAuditLogNewValue = "SupplierLink_U_[TargetId:" + strDefaultValues + ";IsLinkUpdated:1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                        }
                                    }
                                }
                                else if (dsAllData.Tables[intCount].TableName.ToString().ToUpper() == "CUSTOMERLINKEXCEPTION")
                                {
                                    // Exception records are keyed by DistributorId, Code, GroupId
                                    // and SubGroupId. The row's single GroupId and its
                                    // 15-character padded SubGroupId apply to every
                                    // DistributorId/Code pair in the lists. Unlike the two link
                                    // branches, a pair with no existing exception record is
                                    // inserted instead of skipped.
                                    strAssortTarget = dsAllData.Tables[intCount].Rows[intCount2]["ID"].ToString().Trim();
                                    if (strAssortTarget == "")
                                    {
                                        strDefaultId = dsAllData.Tables[intCount].Rows[intCount2]["DistributorId"].ToString();
                                        strAssortment = dsAllData.Tables[intCount].Rows[intCount2]["Code"].ToString();
                                        String strGroupIds = dsAllData.Tables[intCount].Rows[intCount2]["GroupId"].ToString();
                                        String strSubgroupIds = dsAllData.Tables[intCount].Rows[intCount2]["SubGroupId"].ToString();
                                        String[] strSlit = strDefaultId.Split('|');
                                        String[] strAssortSplit = strAssortment.Split('|');

                                        for (intCounter4 = 0; intCounter4 < strSlit.Count(); intCounter4++)
                                        {
                                            strQuery = "select  count(*) from CUSTOMERLINKEXCEPTION where DistributorId=? and  Code=? and GroupId=? and SubGroupId=?";
                                            odbccomm.CommandText = strQuery;
                                            odbccomm.CommandTimeout = 0;
                                            odbccomm.Parameters.Clear();
                                            odbccomm.Parameters.AddWithValue("?", strSlit[intCounter4].ToString().PadLeft(15, '0'));
                                            odbccomm.Parameters.AddWithValue("?", strAssortSplit[intCounter4].ToString());
                                            odbccomm.Parameters.AddWithValue("?", strGroupIds);
                                            odbccomm.Parameters.AddWithValue("?", strSubgroupIds.PadLeft(15, '0'));
                                            int intCustomerRecordExits = Convert.ToInt32(odbccomm.ExecuteScalar());
                                            if (intCustomerRecordExits != 0)
                                            {
                                                strQuery = "Update CUSTOMERLINKEXCEPTION set TargetId=?,IsLinkUpdated=1 where DistributorId=? and  Code=? and GroupId=? and SubGroupId=?";
                                                odbccomm.CommandText = strQuery;
                                                odbccomm.CommandTimeout = 0;
                                                odbccomm.Parameters.Clear();
                                                odbccomm.Parameters.AddWithValue("?", dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString());
                                                odbccomm.Parameters.AddWithValue("?", strSlit[intCounter4].ToString().PadLeft(15, '0'));
                                                odbccomm.Parameters.AddWithValue("?", strAssortSplit[intCounter4].ToString());
                                                odbccomm.Parameters.AddWithValue("?", strGroupIds);
                                                odbccomm.Parameters.AddWithValue("?", strSubgroupIds.PadLeft(15, '0'));
                                                odbccomm.ExecuteNonQuery();
                                                columnAudit = "SelsalixMasterTemplateImporting:Update CUSTOMERLINKEXCEPTION set TargetId=" + dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + strSlit[intCounter4].ToString().PadLeft(15, '0') + " and  Code=" + strAssortSplit[intCounter4].ToString() + " and GroupId=" + strGroupIds + " and SubGroupId=" + strGroupIds.PadLeft(15, '0');
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + columnAudit + "',convert(varchar,getdate(),120))";
                                                odbccomm.CommandText = strQuery;
                                                strMasterId = strSlit[intCounter4].ToString().PadLeft(15, '0') + ":" + strAssortSplit[intCounter4].ToString();
                                                strAuditLogNewValue = "CustomerLinkException_U_[TargetId:" + dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString() + ";IsLinkUpdated:1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                            else
                                            {
                                                // The new exception row is copied from the
                                                // CustomerLink record with the same DistributorId
                                                // and Code. Its name, licence, pin code, address and
                                                // sales fields are taken over, its InsertDate
                                                // becomes FromDate, and ToDate is the server time.
                                                // TargetId, GroupId and SubGroupId come from the
                                                // uploaded row. If CustomerLink has no such record,
                                                // the SELECT returns nothing and no row is inserted.
                                                strQuery = "Insert into CUSTOMERLINKEXCEPTION(DistributorId,Code,Name,LicenceType,LicenceNumber,PinCode,Address,TargetId,HasSales,FromDate,ToDate,IsLinkUpdated,GroupId,SubgroupId) select [DistributorId],[Code],[Name],[LicenceType],[LicenceNo],[PinCode],[Address],?,[HasSales],[InsertDate],getdate(),1,?,? from CustomerLink where DistributorId = ? and Code = ?";
                                                odbccomm.CommandText = strQuery;
                                                odbccomm.CommandTimeout = 0;
                                                odbccomm.Parameters.Clear();
                                                odbccomm.Parameters.AddWithValue("?", dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString());
                                                odbccomm.Parameters.AddWithValue("?", strGroupIds);
                                                odbccomm.Parameters.AddWithValue("?", strSubgroupIds.PadLeft(15, '0'));
                                                odbccomm.Parameters.AddWithValue("?", strSlit[intCounter4].ToString().PadLeft(15, '0'));
                                                odbccomm.Parameters.AddWithValue("?", strAssortSplit[intCounter4].ToString());
                                                odbccomm.ExecuteNonQuery();
                                                columnAudit = "SelsalixMasterTemplateImporting:Update CUSTOMERLINKEXCEPTION Insert  DistributorId=" + strSlit[intCounter4].ToString().PadLeft(15, '0') + ", Code=" + strAssortSplit[intCounter4].ToString() + ",GroupId=" + strGroupIds + ", SubGroupId=" + strSubgroupIds + " ,TargetId=" + dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + strSlit[intCounter4].ToString().PadLeft(15, '0') + " and  Code=" + strAssortSplit[intCounter4].ToString() + " and GroupId=" + strGroupIds + " and SubGroupId=" + strSubgroupIds.PadLeft(15, '0');
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + columnAudit + "',convert(varchar,getdate(),120))";
                                                odbccomm.CommandText = strQuery;
                                                strMasterId = strSlit[intCounter4].ToString().PadLeft(15, '0') + ":" + strAssortSplit[intCounter4].ToString();
                                                strAuditLogNewValue = "CustomerLinkException_I_[DistributorId:" + strSlit[intCounter4].ToString().PadLeft(15, '0') + ";Code:" + strAssortSplit[intCounter4].ToString() + ";GroupId:" + strGroupIds + ";SubGroupId:" + strGroupIds + ";TargetId:" + dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString() + ";IsLinkUpdated:1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With a non-empty ID, only the listed exception records
                                        // are updated and missing IDs are skipped. The same
                                        // empty-entry rule applies as in the link branches.
                                        String[] strSlit = strAssortTarget.Split('|');
                                        strDefaultValues = dsAllData.Tables[intCount].Rows[intCount2]["TargetId"].ToString();
                                        int strTest = 0;
                                        for (intCounter4 = 0; intCounter4 < strSlit.Count(); intCounter4++)
                                        {
                                            if (strSlit[intCounter4].ToString() != "")
                                            {
                                                strTest = Convert.ToInt32(strSlit[intCounter4].ToString());
                                            }
                                            strQuery = "select  count(*) from CUSTOMERLINKEXCEPTION where ID='" + Convert.ToString(strTest) + "' ";
                                            odbccomm.CommandText = strQuery;
                                            odbccomm.CommandTimeout = 0;
                                            odbccomm.Parameters.Clear();
                                            int intCustomerRecordExits = Convert.ToInt32(odbccomm.ExecuteScalar());
                                            if (intCustomerRecordExits != 0)
                                            {
                                                strQuery = "Update CUSTOMERLINKEXCEPTION set TargetId=?,IsLinkUpdated=1 where ID='" + Convert.ToString(strTest) + "' ";
                                                odbccomm.CommandText = strQuery;
                                                odbccomm.CommandTimeout = 0;
                                                odbccomm.Parameters.Clear();
                                                odbccomm.Parameters.AddWithValue("?", strDefaultValues);
                                                odbccomm.ExecuteNonQuery();
                                                columnAudit = "SelsalixMasterTemplateImporting:Update CUSTOMERLINKEXCEPTION set TargetId=" + strDefaultValues + ",IsLinkUpdated=1 where ID=" + Convert.ToString(strTest);
                                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + columnAudit + "',convert(varchar,getdate(),120))";
                                                odbccomm.CommandText = strQuery;
                                                odbccomm.CommandTimeout = 0;
                                                strMasterId = Convert.ToString(strTest);
                                                strAuditLogNewValue = "CustomerLinkException_U_[TargetId:" + strDefaultValues + ";IsLinkUpdated=1]";
                                                WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Plain insert: the column list and the VALUES list are built
                                    // side by side, skipping SrNo and TemplateId. Date-stamp
                                    // columns get the import's server time as a quoted literal,
                                    // and InsertedBy and CreatedBy get the session user, or an
                                    // empty string if there is none. ValidatedOn and any cell
                                    // whose text is NULL become SQL NULL. Every other value
                                    // becomes a '?' marker whose value is appended to
                                    // lstFieldValues, and ODBC binds these by position.
                                    strAuditLogNewValue = "";
                                    for (intCounter = 0; intCounter < dsAllData.Tables[intCount].Columns.Count; intCounter++)
                                    {
                                        if (dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() == "SRNO")
                                        {
                                            tmpstring = dsAllData.Tables[intCount].Rows[intCount2]["SrNo"].ToString();
                                        }
                                        if (dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() != "SRNO" && dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() != "TEMPLATEID")
                                        {
                                            // Example: columns SrNo, ID, Name, CreatedBy and
                                            // ValidatedOn give the fields
                                            // ID,Name,CreatedBy,ValidatedOn and the values
                                            // ?,?,?,NULL, with parameters ID, Name and the session
                                            // user, once the trailing commas are trimmed below.
                                            strfields += dsAllData.Tables[intCount].Columns[intCounter].ColumnName + ",";

                                            if (dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() == "LASTEDITDATE"
                                                || dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() == "CREATIONDATE"
                                                || dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() == "MDMLASTEDITDATE" || dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() == "INSERTDATE" || dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() == "INSERTEDDATE")
                                            {
                                                // The timestamp goes into the SQL text as a quoted
                                                // MM/dd/yyyy HH:mm:ss literal, not as a parameter,
                                                // and it is not added to columnAudit.
                                                strFieldValue += "'" + strCurrentDate.ToString("MM/dd/yyyy HH:mm:ss") + "',";
                                            }
                                            else if (dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() == "INSERTEDBY"
                                                || dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() == "CREATEDBY")
                                            {
                                                strFieldValue += "?,";
                                                lstFieldValues.Add((string)Session["UserId"] ?? "");
                                            }
                                            else if (dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToUpper() == "VALIDATEDON")
                                            {
                                                strFieldValue += "NULL" + ",";
                                            }
                                            else if (dsAllData.Tables[intCount].Rows[intCount2][intCounter].ToString() == "NULL")
                                            {
                                                strFieldValue += "NULL" + ",";
                                            }
                                            else
                                            {
                                                strFieldValue += "?,";
                                                lstFieldValues.Add(dsAllData.Tables[intCount].Rows[intCount2][intCounter].ToString());
                                                columnAudit += dsAllData.Tables[intCount].Columns[intCounter].ColumnName + " : " + dsAllData.Tables[intCount].Rows[intCount2][intCounter].ToString() + ",";
                                            }

                                            // RelationRef's entry for this table names its
                                            // parent-key column, and when several keys match, the
                                            // last one wins. That column and ID are kept out of
                                            // the audit text. The rest goes to strDetailsValue for
                                            // details tables, to the slab text for scheme-slab
                                            // tables (keyed by the parent-key value), and to the
                                            // record's own audit text otherwise. strTableName is
                                            // uppercase at this point.
                                            string strValue = "";
                                            var dict34 = RelationRef;
                                            foreach (var pair in dict34.Where(m => m.Key.ToString().ToUpper() == strTableName))
                                            {
                                                strValue = pair.Value.ToString();
                                            }
                                            if (dsAllData.Tables[intCount].Columns[intCounter].ColumnName.ToString().ToUpper() != "ID" && strValue != dsAllData.Tables[intCount].Columns[intCounter].ColumnName)
                                            {

                                                if (strTableName.ToUpper().Contains("DETAILS"))
                                                {
                                                    strDetailsValue += dsAllData.Tables[intCount].Columns[intCounter].ColumnName + " : " + dsAllData.Tables[intCount].Rows[intCount2][intCounter].ToString() + ";";
                                                }
                                                else if (strTableName.ToUpper().Contains("SCHEMESLABS"))
                                                {
                                                    strSlabMasterId = dsAllData.Tables[intCount].Rows[intCount2][strValue].ToString();
                                                    strSlabValues += dsAllData.Tables[intCount].Columns[intCounter].ColumnName + " : " + dsAllData.Tables[intCount].Rows[intCount2][intCounter].ToString() + ";";
                                                }
                                                else
                                                {
                                                    strAuditLogNewValue += dsAllData.Tables[intCount].Columns[intCounter].ColumnName + " : " + dsAllData.Tables[intCount].Rows[intCount2][intCounter].ToString() + ";";
                                                }
                                            }
                                        }
                                    }

                                    // Each list was built with a trailing comma, so one character
                                    // is cut from each non-empty string. columnAudit always
                                    // carries at least the comma from its fixed prefix.
                                    if (strfields.Length > 0)
                                    {
                                        strfields = strfields.Substring(0, strfields.Length - 1);
                                    }
                                    if (strFieldValue.Length > 0)
                                    {
                                        strFieldValue = strFieldValue.Substring(0, strFieldValue.Length - 1);
                                    }
                                    if (columnAudit.Length > 0)
                                    {
                                        columnAudit = columnAudit.Substring(0, columnAudit.Length - 1);
                                    }

                                    // strTableName goes back to the DataSet's own spelling. The
                                    // checks below uppercase it, and the error handler reports
                                    // this name.
                                    strTableName = dsAllData.Tables[intCount].TableName;
                                    // ROUTEMASTER is the only table whose generated key is read
                                    // back. The batch ends in SELECT SCOPE_IDENTITY(), and the new
                                    // key is written into RouteId of the ROUTEOUTLETMASTER and
                                    // ROUTEAREAMAPPING rows that share this row's SrNo
                                    // (tmpstring). Those tables receive the key only if they come
                                    // after ROUTEMASTER in the DataSet's table order.
                                    if (dsAllData.Tables[intCount].TableName.ToString().ToUpper() == "ROUTEMASTER")
                                    {
                                        sqlQuery = "Insert into " + dsAllData.Tables[intCount].TableName + " (" + strfields + ") Values(" + strFieldValue + ") ;SELECT SCOPE_IDENTITY();";
                                        odbccomm.CommandText = sqlQuery;
                                        odbccomm.CommandTimeout = 0;
                                        odbccomm.Parameters.Clear();
                                        foreach (string strParamValue in lstFieldValues)
                                        {
                                            // Parameters are added in lstFieldValues order, which
                                            // matches the '?' markers from left to right.
                                            odbccomm.Parameters.AddWithValue("?", strParamValue);
                                        }
                                        intSubId = Convert.ToInt32(odbccomm.ExecuteScalar());

                                        // Update other tables which have RouteId as Column.   
                                        if (dsAllData.Tables.Contains("ROUTEOUTLETMASTER"))
                                        {
                                            foreach (DataRow dr in dsAllData.Tables["ROUTEOUTLETMASTER"].Select("SrNo = '" + tmpstring + "'"))
                                                dr["RouteId"] = intSubId;
                                        }
                                        if (dsAllData.Tables.Contains("ROUTEAREAMAPPING"))
                                        {
                                            foreach (DataRow dr in dsAllData.Tables["ROUTEAREAMAPPING"].Select("SrNo = '" + tmpstring + "'"))
                                                dr["RouteID"] = intSubId;
                                        }
                                    }
                                    else
                                    { //OLD SQL Query without Scope_Identity
                                        // Other tables are inserted without reading a key back.
                                        // Their ID, where they have one, was assigned in memory
                                        // during the first loop.
                                        sqlQuery = "Insert into " + dsAllData.Tables[intCount].TableName + " (" + strfields + ") Values(" + strFieldValue + ") ";
                                        odbccomm.CommandText = sqlQuery;
                                        odbccomm.CommandTimeout = 0;
                                        odbccomm.Parameters.Clear();
                                        foreach (string strParamValue in lstFieldValues)
                                        {
                                            odbccomm.Parameters.AddWithValue("?", strParamValue);
                                        }
                                        odbccomm.ExecuteNonQuery();
                                    }

                                    // for inserting Password into PasswordPolicy Tbl
                                    if (dsAllData.Tables[intCount].TableName.ToString().ToUpper() == "USERMASTER" && dsAllData.Tables[intCount].Rows[intCount2]["Password"].ToString() != "" && dsAllData.Tables[intCount].Rows[intCount2]["Login"].ToString() != "" && dsAllData.Tables[1].TableName.ToString().ToUpper() != "DISTRIBUTORMASTER")
                                    {
                                        // After a USERMASTER row with both a Login and a Password
                                        // is inserted, the ApplyPasswordPolicy setting decides
                                        // what follows, unless the DataSet's second table is
                                        // DISTRIBUTORMASTER. FALSE queues a password mail through
                                        // tmi.sendMailAboutPassword and logs whether the entry was
                                        // added. TRUE registers the user with
                                        // PasswordPolicyRepository; when msg contains
                                        // "successfully", the returned MailMessage is mailed to
                                        // the row's EmailId if both are non-empty. Other values do
                                        // nothing.
                                        string blnPasswordPolicyChk = "";
                                        strQuery = "select name from settings where id = 'ApplyPasswordPolicy'";
                                        blnPasswordPolicyChk = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                        if (blnPasswordPolicyChk != null || blnPasswordPolicyChk != "")
                                        {
                                            if (blnPasswordPolicyChk.ToUpper().Equals("FALSE"))
                                            {
                                                bool mailSend = tmi.sendMailAboutPassword(dsAllData.Tables[intCount].Rows[intCount2]["EmailId"].ToString(), dsAllData.Tables[intCount].Rows[intCount2]["Password"].ToString(), dsAllData.Tables[intCount].Rows[intCount2]["Name"].ToString(), dsAllData.Tables[intCount].Rows[intCount2]["Login"].ToString());
                                                if (mailSend)
                                                {
                                                    exp.WriteToLog("Entry added in PendingMail XML", "");
                                                }
                                                else
                                                {
                                                    exp.WriteToLog("Error To Added Entry in PendingMail XML", "");
                                                }
                                            }
                                            else if (blnPasswordPolicyChk.ToUpper().Equals("TRUE"))
                                            {
                                                PasswordPolicyCL.PasswordPolicyRepository PPRep = new PasswordPolicyCL.PasswordPolicyRepository();
                                                PPRep.AddNewUserInPasswordPolicy((string)Session["UserId"], false, dsAllData.Tables[intCount].Rows[intCount2]["Login"].ToString(), dsAllData.Tables[intCount].Rows[intCount2]["Name"].ToString(), dsAllData.Tables[intCount].Rows[intCount2]["Password"].ToString(), ref msg, ref MailMessage);
                                                if (msg.Contains("successfully"))
                                                {
                                                    exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :Adding new User in PasswordPolicy_ User get Added in UserMaster and  PaasswordPolicy tbl of PasswordPolicy ", "");
                                                    if (!string.IsNullOrEmpty(MailMessage) && dsAllData.Tables[intCount].Rows[intCount2]["EmailId"].ToString() != "")
                                                    {
                                                        PasswordPolicyCL.SelsalixDetails zd = new PasswordPolicyCL.SelsalixDetails();
                                                        zd.SendMail(new PasswordPolicyCL.MailDetails()
                                                        {
                                                            ToEmailID = dsAllData.Tables[intCount].Rows[intCount2]["EmailId"].ToString(),
                                                            Subject = "Registration",
                                                            MessageBody = MailMessage
                                                        });
                                                    }
                                                }
                                                else
                                                {
                                                    exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :Adding new User in PasswordPolicy_ User ", "'" + msg + "'");
                                                }
                                            }
                                        }

                                    }

                                    // The record's audit text is closed: the last semicolon is
                                    // dropped and the text is wrapped with the table name and _I_.
                                    // Example: Name : A;Code : B; becomes CUSTOMERMASTER_I_[Name :
                                    // A;Code : B].
                                    if (!string.IsNullOrEmpty(strAuditLogNewValue))
                                    {
                                        strAuditLogNewValue = strAuditLogNewValue.Substring(0, strAuditLogNewValue.Length - 1);
                                        strAuditLogNewValue = dsAllData.Tables[intCount].TableName + "_I_[" + strAuditLogNewValue + "]";
                                    }

                                    string strfieldValue = "";
                                    // Detail rows are counted until intCounter3 of them, one
                                    // record's share, have been inserted. The gathered detail text
                                    // is then compacted and wrapped, the counter restarts, and
                                    // blnDetailsValue marks the text as ready to be merged.
                                    if (strTableName.ToUpper().Contains("DETAILS"))
                                    {
                                        intDetailsCount += 1;
                                    }
                                    if (intDetailsCount != 0 && intCounter3 == intDetailsCount)
                                    {
                                        if (!strTableName.ToUpper().Contains("SCHEMEDETAILS"))
                                        {
                                            // For ordinary details the group pairs are shortened.
                                            // Example: GroupId : 5;SubGroupId : 7; loses both
                                            // "GroupId :" labels, including the one inside
                                            // SubGroupId, giving " 5;Sub 7;". The ";Sub" then
                                            // becomes a colon, giving " 5: 7;", and the last
                                            // character is cut, leaving " 5: 7".
                                            strDetailsValue = strDetailsValue.Replace("GroupId :", "");
                                            strDetailsValue = strDetailsValue.Replace(";Sub", ":");
                                            strDetailsValue = strDetailsValue.Substring(0, strDetailsValue.Length - 1);
                                        }
                                        else if (strTableName.ToUpper().Contains("SCHEMEDETAILS"))
                                        {
                                            // For scheme details the ControlId and ControlValue
                                            // labels are removed. Example: ControlId :
                                            // 3;ControlValue : X; becomes " 3 : X;", and then " 3
                                            // : X" once the last character is cut.
                                            strDetailsValue = strDetailsValue.Replace("ControlId :", ""); strDetailsValue = strDetailsValue.Replace(";ControlValue", "");
                                            strDetailsValue = strDetailsValue.Replace(";:", ";"); strDetailsValue = strDetailsValue.Substring(0, strDetailsValue.Length - 1);
                                        }
                                        strDetailsValue = dsAllData.Tables[intCount].TableName + "_I_[" + strDetailsValue + "]";
                                        intDetailsCount = 0;
                                        blnDetailsValue = true;
                                    }

                                    // Until the buffer holds one row per uploaded record, each
                                    // row's text is inserted at index SrNo - 1; InsertAt past the
                                    // end appends. Once the count equals TotalRecordCount, a later
                                    // table's text is appended to the record's entry after a <>
                                    // separator. Detail tables append only when a full set of
                                    // detail rows is ready. Example: with three records, the first
                                    // table fills entries 0 to 2, and the next table's text for
                                    // SrNo 2 becomes first<>second in entry 1. A MasterId is
                                    // filled only while it is still empty.
                                    if (TotalRecordCount == dtAuditLog.Rows.Count)
                                    {
                                        // intAuditValue - 1 turns the 1-based SrNo into the buffer
                                        // index, so an SrNo of 0 or one above the record count
                                        // falls outside the buffer here.
                                        strfieldValue = dtAuditLog.Rows[intAuditValue - 1]["Value"].ToString();
                                    }

                                    if (!string.IsNullOrEmpty(strfieldValue))
                                    {
                                        if (strTableName.ToUpper().Contains("DETAILS"))
                                        {
                                            if (blnDetailsValue == true)
                                            {
                                                dtAuditLog.Rows[intAuditValue - 1]["Value"] = strfieldValue + "<>" + strDetailsValue;
                                                strDetailsValue = "";
                                                blnDetailsValue = false;
                                            }
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(strAuditLogNewValue))
                                            {
                                                dtAuditLog.Rows[intAuditValue - 1]["Value"] = strfieldValue + "<>" + strAuditLogNewValue;
                                            }
                                            if (string.IsNullOrEmpty(dtAuditLog.Rows[intAuditValue - 1]["MasterId"].ToString()))
                                            {
                                                dtAuditLog.Rows[intAuditValue - 1]["MasterId"] = strMasterId;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        DataRow dr = dtAuditLog.NewRow();
                                        dr["Value"] = strAuditLogNewValue;
                                        dr["MasterId"] = strMasterId;
                                        dtAuditLog.Rows.InsertAt(dr, intAuditValue - 1);
                                    }

                                    // Scheme-slab text is stored per slab rather than per record.
                                    // Its key is the parent-key value plus the Slab number, for
                                    // example 000000000000045:2. The row is inserted at the
                                    // current row index, or appended when that index is past the
                                    // end.
                                    if (!string.IsNullOrEmpty(strSlabValues))
                                    {
                                        strSlabMasterId = strSlabMasterId + ":" + dsAllData.Tables[intCount].Rows[intCount2]["Slab"].ToString();
                                        DataRow dr = dtAuditLogSlab.NewRow();
                                        if (!string.IsNullOrEmpty(strSlabValues))
                                        {
                                            strSlabValues = strSlabValues.Substring(0, strSlabValues.Length - 1);
                                        }
                                        strSlabValues = dsAllData.Tables[intCount].TableName + "_I_[" + strSlabValues + "]";
                                        dr["Value"] = strSlabValues;
                                        dr["MasterId"] = strSlabMasterId;
                                        dtAuditLogSlab.Rows.InsertAt(dr, intCount2);
                                        strSlabValues = "";
                                        intSchemeSlabs = 0;
                                    }

                                    strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)Session["UserId"] + "','" + columnAudit + "',convert(varchar,getdate(),120))";

                                    odbccomm.CommandText = strQuery;

                                    // New subgroups in the CUSTOMERCLASS or OCTROIZONE groups also
                                    // get a subgroupmastersequence row with the next Displayorder
                                    // within that group. ITEMSIZE subgroups get a SIZESEQUENCE row
                                    // with the next SEQUENCE. Both inserts run inside the
                                    // transaction and are audited at once as Insert entries.
                                    if (dsAllData.Tables[intCount].TableName.ToString().ToUpper() == "SUBGROUPMASTER")
                                    {
                                        strOrgMasterId = dsAllData.Tables[intCount].Rows[intCount2]["GroupId"].ToString();
                                        if (strOrgMasterId.ToUpper() == "CUSTOMERCLASS" || strOrgMasterId.ToUpper() == "OCTROIZONE")
                                        {
                                            strQuery = "subgroupmastersequence,SUBGROUPMASTER where SUBGROUPMASTER.Id = SubGroupMasterSequence.SubGroupId and SUBGROUPMASTER.GroupId ='" + strOrgMasterId + "'";
                                            int intNextID = objGen.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, "Displayorder");
                                            sqlQuery1 = "insert into subgroupmastersequence values(?,?)";
                                            odbccomm.CommandText = sqlQuery1;
                                            odbccomm.CommandTimeout = 0;
                                            odbccomm.Parameters.Clear();
                                            odbccomm.Parameters.AddWithValue("?", dsAllData.Tables[intCount].Rows[intCount2]["ID"].ToString());
                                            odbccomm.Parameters.AddWithValue("?", intNextID.ToString());
                                            odbccomm.ExecuteNonQuery();
                                            strMasterId = dsAllData.Tables[intCount].Rows[intCount2]["ID"].ToString();
                                            strAuditLogNewValue = "SubgroupMasterSequence_I_[SubgroupId:" + strMasterId + ";DisplayOrder:" + intNextID + "]";
                                            WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Insert");
                                        }
                                        if (strOrgMasterId.ToUpper() == "ITEMSIZE")
                                        {
                                            strQuery = "SIZESEQUENCE";
                                            int intNextID = objGen.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, "SEQUENCE");
                                            sqlQuery2 = "insert into SIZESEQUENCE values(?,?)";
                                            odbccomm.CommandText = sqlQuery2;
                                            odbccomm.CommandTimeout = 0;
                                            odbccomm.Parameters.Clear();
                                            odbccomm.Parameters.AddWithValue("?", dsAllData.Tables[intCount].Rows[intCount2]["ID"].ToString());
                                            odbccomm.Parameters.AddWithValue("?", intNextID.ToString());
                                            odbccomm.ExecuteNonQuery();
                                            strMasterId = dsAllData.Tables[intCount].Rows[intCount2]["ID"].ToString();
                                            strAuditLogNewValue = "SizeSequence_I_[Subgroupid:" + strMasterId + ";Sequence:" + intNextID + "]";
                                            WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Insert");
                                        }
                                    }
                                }
                            }
                        }
                        // After all tables of a pass, each buffered record entry and each slab
                        // entry is written to the audit log as an Insert.
                        for (int intCount2 = 0; intCount2 < dtAuditLog.Rows.Count; intCount2++)
                        {
                            WriteToSelsalixAuditLog("", dtAuditLog.Rows[intCount2]["MasterId"].ToString(), "", dtAuditLog.Rows[intCount2]["Value"].ToString(), "Insert");
                        }

                        for (int intCount2 = 0; intCount2 < dtAuditLogSlab.Rows.Count; intCount2++)
                        { //Inserts Scheme Slabs
                            WriteToSelsalixAuditLog("", dtAuditLogSlab.Rows[intCount2]["MasterId"].ToString(), "", dtAuditLogSlab.Rows[intCount2]["Value"].ToString(), "Insert");
                        }

                        WriteToSelsalixAuditLog("Logging out for " + rblTemplates.SelectedItem.Text + " master importing through SelsalixMasterTemplateImporting");
                    }

                    // All passes have been inserted, and a single commit makes them permanent. The
                    // Save Data row added next also makes the finally block write dtIssue to the
                    // log after a successful import.
                    if (blnTran)
                    {
                        odbctran.Commit();

                        dtIssue.Rows.Add("Save Data", "", "", "After saving data tables.");

                        // Third pass loop, in which only TemplateId is switched per pass. Each
                        // template's post-process statements are read in Sequence order and run as
                        // plain SQL on the open connection after the commit, outside any
                        // transaction. A failure here leaves the imported data in place. The loop
                        // stops at the first failing statement, which is logged with its SQL, and
                        // the method still returns true.
                        intTemplateCounter = intCounter2;
                        try
                        {
                            for (; intTemplateCounter > 0; intTemplateCounter--)
                            {
                                if (blnDistributorTemplate)
                                {
                                    if (intTemplateCounter == 4) { TemplateId = strOrgTemplateId2; }
                                    else if (intTemplateCounter == 3) { TemplateId = strSubTemplateId; }
                                    else if (intTemplateCounter == 2) { TemplateId = strOrgTemplateId; }
                                    else if (intTemplateCounter == 1)
                                    {
                                        TemplateId = strTemplateDataTable;
                                    }
                                }

                                strQuery = "select * from SelsalixTemplatePostProcess where TemplateMasterId=? order by Sequence";
                                DataSet dsPostProcess = FillByTemplateId(strQuery, TemplateId);

                                for (intCounter7 = 0; intCounter7 < dsPostProcess.Tables[0].Rows.Count; intCounter7++)
                                {
                                    strQuery = dsPostProcess.Tables[0].Rows[intCounter7]["PostProcessExecutable"].ToString();
                                    OdbcCommand odbccomm2 = new OdbcCommand(strQuery, odbcconn);
                                    odbccomm2.CommandTimeout = 0;
                                    odbccomm2.ExecuteNonQuery();
                                }
                            }
                        }
                        catch (Exception errPostProcess)
                        {
                            exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", "Query:" + strQuery + ".Error:" + errPostProcess.Message);
                            errInsertLbl.Text = "Error while Executing Post Process.";
                            lblInsertMessage.Text = "";
                        }
                    }
                    else
                    {
                        if (odbctran != null)
                            odbctran.Rollback();
                    }
                }
                catch (Exception err)
                {
                    // Any failure during the inserts rolls back every pass, because they share one
                    // transaction. The issue row names the table being processed and the 1-based
                    // row number from intCounter8. The last SQL text held in strQuery is logged
                    // with the message; strQuery is also reused for lookups, so it may not be the
                    // statement that failed.
                    blnTran = false;
                    if (odbctran != null)
                        odbctran.Rollback();

                    dtIssue.Rows.Add("Save Data in " + strTableName, intCounter8.ToString(), "", "Application Error : " + err.Message);
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();
                    exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", err.Message);
                    exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", strQuery);
                }
                finally
                {
                    // The connection is closed whether the transaction committed or rolled back,
                    // and dtIssue is logged whenever it has rows.
                    if (odbcconn.State == ConnectionState.Open)
                        odbcconn.Close();
                    if (dtIssue.Rows.Count > 0)
                        WriteToLog(dtIssue);
                }

            }
            else
            {

                // CreateImportData returned null, so nothing was numbered or inserted.
                errInsertLbl.Text = "Error while Creating Import Data from File";
                lblInsertMessage.Text = "";
                blnTran = false;

            }
        }
        catch (Exception err)
        {
            // Failures before the transaction starts end here, such as reading the template,
            // building companion data, allocating IDs or copying keys by SrNo. The message is
            // logged and the generic CSV import error is shown.
            exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", err.Message);
            errInsertLbl.Text = ("Error while Importing CSV File");
            lblInsertMessage.Text = "";
            blnTran = false;
        }
        return blnTran;
    }
}
