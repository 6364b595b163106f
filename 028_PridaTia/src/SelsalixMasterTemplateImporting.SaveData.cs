/*
 * Imports the rows of an uploaded master template into the database. SaveData reads the template
 * layout and turns the file rows into a DataSet of target tables. It numbers new master rows with
 * 15-digit zero-padded IDs above each table's current maximum, copies those IDs into related
 * tables by SrNo, then inserts or updates every row on one ODBC transaction. When the import holds
 * DISTRIBUTORMASTER, DBSR, supplier, customer and item sets are built too and run as passes 5 down
 * to 1. AssignDistributorLinkIds writes each pass's new IDs into the distributor rows before the
 * distributor pass. After commit, a customer follow-up or the template's stored procedures run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using GenReportSystem;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Text;
using PasswordPolicyCL;
namespace PridaTia
{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Returns true only when the rows were written and committed. It returns false when the
        /// import data could not be built, when USERMASTER has no maximum ID, when any step before
        /// the save phase throws, or when a save step throws and the transaction is rolled back. A
        /// failed master-ID lookup also ends in a rollback and false. Errors in the post-process
        /// stored procedures are caught on their own and leave the result true, because the data is
        /// committed by then. The method needs a selected item in rblTemplates and the page fields
        /// conUrl, odbcconn, dtIssue and dtAuditLog.
        /// </summary>
        public bool SaveData(DataTable DtData, string TemplateId)
        {
            // blnIsMultiple turns on distributor mode, in which five import sets are numbered and
            // saved one after another. blnSaveData stays true until a master-ID lookup fails or
            // the save phase throws.
            bool blnSaveData = true, blnIsMultiple = false;
            string strQuery = string.Empty, strTableName = string.Empty;
            // These hold one relation at a time: the base table and column whose value is copied,
            // and the referencing table and column that receive it.
            string strRelDbTable = string.Empty, strRelDbCol = string.Empty, strRelCsvTable = string.Empty, strRelCsvCol = string.Empty;
            string strColumns = string.Empty, strValues = string.Empty, strAuditLogMessage = string.Empty, strLogMessage = string.Empty;
            // Template IDs of the secondary imports found in distributor mode. An empty string
            // means no template was found for that base table, and its import set stays the empty
            // DataSet created below.
            string strCustomerTemplateId = string.Empty, strSupplierTemplateId = string.Empty, strItemTemplateId = string.Empty;
            string strDBSRTemplateId = string.Empty, strDistributorTemplateId = string.Empty;
            string strSrNo = string.Empty, strvTargetId = string.Empty, strDistributorId = string.Empty, strcode = string.Empty, strTargetId = string.Empty;
            string strSaveData1 = string.Empty, strIsMDMApplicable = string.Empty;
            // Every page-level table and set used by the passes is replaced here, so nothing left
            // from an earlier call on the same page object is carried into this import.
            dtCustomer = new DataTable();
            dtItem = new DataTable();
            dtSupplier = new DataTable();
            dtDBSR = new DataTable();
            dtDBSRMaster = new DataTable();
            dtSequence = new DataTable();
            dsImportData = new DataSet();
            dsCustomerImportData = new DataSet();
            dsItemImportData = new DataSet();
            dsSupplierImportData = new DataSet();
            dsDBSRImportData = new DataSet();
            dsDBSRMasterImportData = new DataSet();
            dsDistributorImportData = new DataSet();

            // ds receives the relation rows (referencing table and column) for the template of the
            // current save pass.
            DataTable ds;
            // The loop indexes are shared by nested loops in different sections, and each section
            // resets the index it uses before looping.
            int i, j, k, n1, n2, linkId;

            // Holds one audit entry per file row: the entry for SrNo n sits at index n - 1. Text
            // from later tables of the same source row is merged into that entry before it is
            // written out.
            dtSelsalixAuditLogEntry = new DataTable();
            dtSelsalixAuditLogEntry.Columns.Add("MasterId");
            dtSelsalixAuditLogEntry.Columns.Add("Value");
            // MasterDT gathers one audit entry per scheme-slab row, keyed as referenceValue:Slab,
            // and is written after the per-row entries.
            DataTable MasterDT = new DataTable();
            MasterDT.Columns.Add("MasterId");
            MasterDT.Columns.Add("Value");
            // MasterInvolvedtable collects CUSTOMERLINK rows (link ID, code, target) when the
            // CustomerLink_BulkUpdate setting is TRUE. Those rows are not updated one by one; they
            // are handed to BulkUpdate_CustomerLink after commit, and only under the customer
            // template.
            DataTable MasterInvolvedtable = new DataTable();
            MasterInvolvedtable.Columns.Add("DistributorId");
            MasterInvolvedtable.Columns.Add("Code");
            MasterInvolvedtable.Columns.Add("TargetId");
            MasterInvolvedtable.Columns.Add("GroupId");
            MasterInvolvedtable.Columns.Add("SubGroupId");
            MasterInvolvedtable.Columns.Add("UniqueId");
            MasterInvolvedtable.Columns.Add("TableName");
            MasterInvolvedtable.Columns.Add("FromDate");
            MasterInvolvedtable.Columns.Add("ToDate");
            MasterInvolvedtable.Columns.Add("Remark");
            MasterInvolvedtable.Columns.Add("IsDelete");

            // intTables is the number of file rows. It splits detail-table rows evenly per master
            // row and tells when every file row already has an audit entry.
            int intTables = 0;
            // intUMId is the next USERMASTER ID, read once and carried through all passes, so
            // users created in different passes get distinct IDs. intMasterId, by contrast, is
            // re-read per master table in each pass.
            int intUMId = 0;
            int intMasterId = 0;
            // ipCount counts passes down to zero; iCount keeps the starting count so the save loop
            // and the post-process loop can replay the same passes.
            int ipCount = 0;
            int iCount = 0;
            // num is the 1-based row number inside the current table, reported if the save phase
            // throws. m is the number of detail rows per file row.
            int num = 0;
            int m = 0;

            // dtIssue collects rows for the issue grid and the file log; anything in it is written
            // to the log in the save block's finally.
            dtIssue.Rows.Clear();
            dtIssue.Columns.Add("Action");
            dtIssue.Columns.Add("RowNo");
            dtIssue.Columns.Add("ColumnName");
            dtIssue.Columns.Add("Error");

            // conn carries the transaction for all inserts and updates. conUrl serves the template
            // metadata and setting reads and is closed in the finally blocks.
            command = new OdbcCommand();
            OdbcTransaction transaction1 = null;
            conn = new OdbcConnection();
            conn.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            // intRouteId holds the identity returned by the last ROUTEMASTER insert and is written
            // into that route's outlet and area rows.
            int intRouteId = 1;

            dtAuditLog.Columns.Add("ColumnName");
            dtAuditLog.Columns.Add("OldValue");
            dtAuditLog.Columns.Add("NewValue");
            string sricol = string.Empty;
            string strGroupId = string.Empty;
            string strSubGroupId = string.Empty;
            string pass = string.Empty;

            // dtCustomerData receives the new ID of each CUSTOMERMASTER row inserted under the
            // customer template, for SaveDataPCustomer after commit.
            dtCustomerData = new DataTable();
            try
            {
                // conUrl stays open through all metadata and setting reads of this method until a
                // finally block closes it.
                if (conUrl.State != ConnectionState.Open)
                {
                    conUrl.Open();
                }

                // Dt_now comes from the database server's clock and is read once. The same value
                // is stamped on CreatedDate and every date column, so all rows of one import carry
                // one timestamp.
                DateTime Dt_now = Convert.ToDateTime(objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select getdate()"));
                #region Get Required tables from database according to template selected
                //Get same column names and its index from csv file from table zylemtemplatedetails
                if (rblTemplates.SelectedItem.ToString().ToUpper() == "CUSTOMERMASTER")
                {
                    // Only the customer template collects inserted IDs, and it needs this column
                    // before any rows are added.
                    dtCustomerData.Columns.Add("CustomerId", typeof(string));
                }
                //This is to get the Default Structure as per templateid
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? order by Sequence";
                // Template details are read in Sequence order, and CreateImportData lays the
                // file's columns out against this structure.
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                GloballyDa = new OdbcDataAdapter(cm);
                DataSet DsTemplateDetails = new DataSet();
                GloballyDa.Fill(DsTemplateDetails);

                //This is to create a new table for Csv Data which will handle the relations
                dsImportData = CreateImportData(DsTemplateDetails.Tables[0], DtData, TemplateId);

                // intTables is taken from the file rows before any secondary set is derived from
                // them.
                intTables = DtData.Rows.Count;
                // A null result means the file rows could not be turned into table data; the else
                // branch at the end reports it and returns false.
                if (dsImportData != null)
                {
                    //Get the Records for CustomerMapping,ItemMapping ,SupplierMapping Dbsr 
                    //In Case Of  Distributor Master Template Import
                    if (dsImportData.Tables.Contains("DISTRIBUTORMASTER"))
                    {
                        // Distributor mode: each secondary template is found by its base table.
                        // Its import set is built from the same file rows DtData, with the
                        // distributor TemplateId passed along.
                        blnIsMultiple = true;

                        //Customer Template Selection
                        strQuery = "select distinct TemplateMasterId from zylemtemplatedetails where basetable=?";
                        cm = new OdbcCommand(strQuery, conUrl);
                        cm.Parameters.Add(new OdbcParameter("basetable", OdbcType.VarChar)).Value = "CustomerMaster";
                        // ExecuteScalar returns the first TemplateMasterId found. No row gives
                        // null, which Convert.ToString turns into an empty string, so the customer
                        // set is skipped.
                        strCustomerTemplateId = Convert.ToString(cm.ExecuteScalar());
                        if (strCustomerTemplateId != "")
                        {
                            //This is to get the Default Structure as per templateid
                            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? order by Sequence";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = strCustomerTemplateId;
                            GloballyDa = new OdbcDataAdapter(cm);
                            DataSet DsTemplateCustomerDetails = new DataSet();
                            GloballyDa.Fill(DsTemplateCustomerDetails);

                            // The table returned by CreateDefaultPartyData takes the place of the
                            // file rows when the customer layout builds the customer import set.
                            dtCustomer = CreateDefaultPartyData(strCustomerTemplateId, DtData, TemplateId);

                            //This is to create a new table for Csv Data which will handle the relations
                            dsCustomerImportData = CreateImportData(DsTemplateCustomerDetails.Tables[0], dtCustomer, strCustomerTemplateId);
                        }

                        //Product Template Selection
                        strQuery = "select distinct TemplateMasterId from zylemtemplatedetails where basetable=?";
                        cm = new OdbcCommand(strQuery, conUrl);
                        cm.Parameters.Add(new OdbcParameter("basetable", OdbcType.VarChar)).Value = "ItemMaster";
                        strItemTemplateId = Convert.ToString(cm.ExecuteScalar());
                        if (strItemTemplateId != "")
                        {
                            //This is to get the Default Structure as per templateid
                            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? order by Sequence";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = strItemTemplateId;
                            GloballyDa = new OdbcDataAdapter(cm);
                            DataSet DsTemplateItemDetails = new DataSet();
                            GloballyDa.Fill(DsTemplateItemDetails);

                            // The table returned by CreateDefaultProductData takes the place of
                            // the file rows when the item layout builds the item import set for
                            // pass 2.
                            dtItem = CreateDefaultProductData(strItemTemplateId, DtData, TemplateId);

                            //This is to create a new table for Csv Data which will handle the relations
                            dsItemImportData = CreateImportData(DsTemplateItemDetails.Tables[0], dtItem, strItemTemplateId);
                        }

                        //DBSR Template Selection
                        strQuery = "select distinct TemplateMasterId from zylemtemplatedetails where basetable='DistributorSalesRepresentativeMaster'";
                        // The DBSR template is looked up through objGen with the base table
                        // written into the query text. An empty result skips the DBSR set, as in
                        // the other branches.
                        strDBSRTemplateId = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                        if (strDBSRTemplateId != "")
                        {
                            //This is to get the Default Structure as per templateid
                            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + strDBSRTemplateId + "' order by Sequence";
                            DataSet DsTemplateDBSRDetails = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

                            // The DBSR set built from this table is expected to hold USERMASTER,
                            // which pass 5 reads when it links IDs to the distributor rows.
                            dtDBSR = CreateDBSRUserData(strDBSRTemplateId, DtData, TemplateId);

                            //This is to create a new table for Csv Data which will handle the relations
                            dsDBSRImportData = CreateImportData(DsTemplateDBSRDetails.Tables[0], dtDBSR, strDBSRTemplateId);
                        }

                        //Supplier Template Selection
                        strQuery = "select distinct TemplateMasterId from zylemtemplatedetails where basetable='SupplierMaster'";
                        strSupplierTemplateId = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                        if (strSupplierTemplateId != "")
                        {
                            //This is to get the Default Structure as per templateid
                            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? order by Sequence";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = strSupplierTemplateId;
                            GloballyDa = new OdbcDataAdapter(cm);
                            DataSet DsTemplateSupplierDetails = new DataSet();
                            GloballyDa.Fill(DsTemplateSupplierDetails);

                            // The table returned by CreateDefaultSupplierData takes the place of
                            // the file rows for the supplier import set used in pass 4.
                            dtSupplier = CreateDefaultSupplierData(strSupplierTemplateId, DtData, TemplateId);

                            //This is to create a new table for Csv Data which will handle the relations
                            dsSupplierImportData = CreateImportData(DsTemplateSupplierDetails.Tables[0], dtSupplier, strSupplierTemplateId);
                        }
                    }

                    // Five passes run only when at least one secondary template exists.
                    // dsDistributorImportData then holds a copy of the distributor set, and
                    // strDistributorTemplateId keeps the original TemplateId, because TemplateId
                    // itself is overwritten in each pass.
                    if (strCustomerTemplateId != "" || strItemTemplateId != "" || strSupplierTemplateId != "" || strDBSRTemplateId != "")
                    {
                        dsDistributorImportData = dsImportData.Copy();
                        strDistributorTemplateId = TemplateId;

                        ipCount = 5;
                        iCount = 5;
                    }
                    else
                    {
                        // With one pass, dsImportData is used as built and TemplateId is never
                        // switched.
                        ipCount = 1;
                        iCount = 1;
                    }

                    //FindMax Id
                    strQuery = "select max(Cast(Id as bigint)) from USERMASTER";
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // CommandTimeout 0 lets the query run without a time limit. The connection is
                    // closed again right away because the save phase opens it anew.
                    object objId = new OdbcCommand(strQuery, conn) { CommandTimeout = 0 }.ExecuteScalar();
                    conn.Close();
                    // IDs are stored as text, hence the bigint cast, and the next ID is max + 1: a
                    // maximum of 000000000000042 gives intUMId 43. An empty USERMASTER yields
                    // NULL, which ends the import here with false. A maximum above int.MaxValue
                    // makes Convert.ToInt32 throw into the outer catch.
                    if (objId != null && objId != DBNull.Value)
                    {
                        intUMId = Convert.ToInt32(objId);
                        intUMId = intUMId + 1;
                    }
                    else
                    {
                        errInsertLbl.Text = "Error while Creating Import Data from File";
                        lblInsertMessage.Text = "";
                        exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", "When execute query  :" + strQuery + " then returns null value ");
                        return false;
                    }

                    // A negative maximum, which leaves intUMId at zero or below, also stops the
                    // import before anything is numbered.
                    if (intUMId <= 0)
                    {
                        errInsertLbl.Text = "Error while Creating Import Data from File";
                        lblInsertMessage.Text = "";
                        return false;
                    }
                    #endregion

                    #region Assign Ids and relations
                    // Numbering passes. With five passes the order is DBSR (5), supplier (4),
                    // customer (3), item (2), then distributor (1). The distributor pass comes
                    // last so the IDs from the earlier passes are already in its link columns.
                    while (ipCount > 0)
                    {
                        #region Multiple Masters Assignment
                        if (blnIsMultiple)
                        {
                            // Each pass works on a copy of its stored set, and TemplateId is
                            // switched so the relation lookups match that template. The numbered
                            // copy is stored back at the end of the pass.
                            if (ipCount == 5)
                            {
                                dsImportData = null;
                                dsImportData = dsDBSRImportData.Copy();
                                TemplateId = strDBSRTemplateId;
                            }
                            if (ipCount == 4)
                            {
                                dsImportData = null;
                                dsImportData = dsSupplierImportData.Copy();
                                TemplateId = strSupplierTemplateId;
                            }
                            else if (ipCount == 3)
                            {
                                dsImportData = null;
                                dsImportData = dsCustomerImportData.Copy();
                                TemplateId = strCustomerTemplateId;
                            }
                            else if (ipCount == 2)
                            {
                                dsImportData = null;
                                dsImportData = dsItemImportData.Copy();
                                TemplateId = strItemTemplateId;
                            }
                            else if (ipCount == 1)
                            {
                                dsImportData = null;
                                dsImportData = dsDistributorImportData.Copy();
                                TemplateId = strDistributorTemplateId;
                            }
                        }
                        #endregion

                        // DefineSequence gives each table of the set a SeqNo, and sorting on it
                        // fixes the order in which tables are numbered. A relation can only copy
                        // base-table IDs that were assigned earlier in that order.
                        dtSequence = DefineSequence(dsImportData);
                        // The view sorts a copy; dtSequence itself keeps its original row order.
                        DataView dvSequence = dtSequence.DefaultView;
                        dvSequence.Sort = "SeqNo";
                        DataTable dtSortedSequence = dvSequence.ToTable();

                        //Find the next Id of every master table that is imported
                        for (i = 0; i < dtSortedSequence.Rows.Count; i++)
                        {
                            // Column 1 of the sequence table holds the table name. It is
                            // upper-cased so all comparisons below match regardless of the stored
                            // case.
                            strTableName = dtSortedSequence.Rows[i][1].ToString().ToUpper();
                            // Under the customer template, strTableNames gathers a
                            // comma-terminated list such as "CUSTOMERMASTER,CUSTOMERLINK,", later
                            // passed to SaveDataPCustomer.
                            if (rblTemplates.SelectedItem.ToString().ToUpper() == "CUSTOMERMASTER")
                            {
                                strTableNames = strTableNames + strTableName + ",";
                            }
                            // Only these master tables take their next ID from their own maximum
                            // here. USERMASTER uses intUMId, and other tables get no number in
                            // this loop.
                            if (strTableName == "CUSTOMERMASTER" || strTableName == "DISTRIBUTORMASTER" || strTableName == "SUPPLIERMASTER" || strTableName == "ITEMMASTER" || strTableName == "SUBGROUPMASTER"
                                || strTableName == "SCHEMEMASTER")
                            {
                                strQuery = "select max(Cast(Id as bigint)) from " + strTableName;
                                if (conn.State == ConnectionState.Closed)
                                {
                                    conn.Open();
                                }
                                objId = new OdbcCommand(strQuery, conn) { CommandTimeout = 0 }.ExecuteScalar();
                                conn.Close();
                                // A NULL maximum (an empty table) marks the import as failed. The
                                // rows are still numbered and inserted, but the transaction is
                                // rolled back at the end and false is returned.
                                if (objId != null && objId != DBNull.Value)
                                {
                                    intMasterId = Convert.ToInt32(objId);
                                    intMasterId = intMasterId + 1;
                                }
                                else
                                {
                                    errInsertLbl.Text = "Error while Creating Import Data from File";
                                    lblInsertMessage.Text = "";
                                    exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", "When execute query  :" + strQuery + " then returns null value ");
                                    blnSaveData = false;
                                }
                            }
                            // The first failed lookup ends the scan for this pass.
                            if (!blnSaveData)
                            {
                                break;
                            }
                        }

                        // CreateRelations returns the template relations (TemplateId, BaseTable,
                        // BaseTableColumn, RefrenceTable, ReferenceColumn) that drive the ID
                        // copying below.
                        DataTable dtRelations = CreateRelations();
                        if (dsImportData.Tables.Contains("CUSTOMERMASTER"))
                        {
                            strQuery = "select name from settings where id =?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = "ISMDMAPPLICABLE";
                            string strMDMSetting = Convert.ToString(cm.ExecuteScalar());
                            // With the ISMDMAPPLICABLE setting TRUE in any case, an extra relation
                            // copies each CustomerMaster Id into
                            // ZYLEMCUSTOMERMDMINTEGRATION.CustomerID for the row with the same
                            // SrNo.
                            if (strMDMSetting.ToUpper() == "TRUE")
                            {
                                DataRow drRelation = dtRelations.NewRow();
                                drRelation["TemplateId"] = TemplateId;
                                drRelation["BaseTable"] = "CustomerMaster";
                                drRelation["BaseTableColumn"] = "Id";
                                drRelation["RefrenceTable"] = "ZYLEMCUSTOMERMDMINTEGRATION";
                                drRelation["ReferenceColumn"] = "CustomerID";
                                dtRelations.Rows.Add(drRelation);
                            }

                            strQuery = "select name from settings where id =?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = "CustomerLink_BulkUpdate";
                            strIsMDMApplicable = Convert.ToString(cm.ExecuteScalar());
                            // strIsMDMApplicable keeps the CustomerLink_BulkUpdate setting. TRUE
                            // in any case stays as read, any other non-empty value becomes
                            // "False", and a missing setting stays empty. Only TRUE sends
                            // CUSTOMERLINK rows into MasterInvolvedtable later.
                            if (strIsMDMApplicable != "" && strIsMDMApplicable.ToUpper() != "TRUE")
                            {
                                strIsMDMApplicable = "False";
                            }
                        }

                        //Assign the new Ids and fill the related columns
                        for (i = 0; i < dtSortedSequence.Rows.Count; i++)
                        {
                            strTableName = dtSortedSequence.Rows[i][1].ToString().ToUpper();
                            // USERMASTER rows are numbered from intUMId: 43 becomes
                            // "000000000000043", then 44 for the next row. The counter is not
                            // reset between passes.
                            if (strTableName == "USERMASTER")
                            {
                                for (j = 0; j < dsImportData.Tables[strTableName].Rows.Count; j++)
                                {
                                    dsImportData.Tables[strTableName].Rows[j]["ID"] = intUMId.ToString().Trim().PadLeft(15, '0');
                                    intUMId++;
                                    dsImportData.Tables[strTableName].Rows[j]["CreatedDate"] = Dt_now.ToString("MM/dd/yyyy HH:mm:ss");
                                }
                            }
                            else if (strTableName == "CUSTOMERMASTER" || strTableName == "DISTRIBUTORMASTER" || strTableName == "SUPPLIERMASTER" || strTableName == "ITEMMASTER" || strTableName == "SUBGROUPMASTER"
                                || strTableName == "SCHEMEMASTER")
                            {
                                // Each master table numbers its rows upward from intMasterId,
                                // padded to 15 digits. CreatedDate is set only where the table has
                                // that column.
                                for (j = 0; j < dsImportData.Tables[strTableName].Rows.Count; j++)
                                {
                                    dsImportData.Tables[strTableName].Rows[j]["ID"] = intMasterId.ToString().Trim().PadLeft(15, '0');
                                    intMasterId++;
                                    if (dsImportData.Tables[strTableName].Columns.Contains("CreatedDate"))
                                    {
                                        dsImportData.Tables[strTableName].Rows[j]["CreatedDate"] = Dt_now.ToString("MM/dd/yyyy HH:mm:ss");
                                    }
                                }
                            }
                            else if (strTableName == "USERAREAMAPPING")
                            {
                                // USERAREAMAPPING rows get a UserId that starts at intUMId - 1 and
                                // goes up by one each time SrNo differs from the previous row.
                                // With a start of 44 and SrNo values 1, 1, 2, the rows get 44, 44
                                // and 45. The first row never increments, since there is no
                                // previous SrNo, and rows must be grouped by SrNo for this to
                                // hold.
                                long lngUserId = intUMId - 1;
                                object objPreviousSrNo = null;
                                for (j = 0; j < dsImportData.Tables[strTableName].Rows.Count; j++)
                                {
                                    object objSrNo = dsImportData.Tables[strTableName].Rows[j]["SrNo"];
                                    if (objPreviousSrNo != null && objSrNo.ToString() != objPreviousSrNo.ToString())
                                    {
                                        lngUserId++;
                                    }
                                    dsImportData.Tables[strTableName].Rows[j]["UserId"] = lngUserId.ToString().Trim().PadLeft(15, '0');
                                    objPreviousSrNo = objSrNo;
                                }
                            }

                            // CaseSensitive false lets the upper-cased strTableName match relation
                            // rows stored in any case. The filter puts the table name and
                            // TemplateId inside quotes as literal text.
                            dtRelations.CaseSensitive = false;
                            DataRow[] drRelations = dtRelations.Select("RefrenceTable = '" + strTableName + "' AND TemplateId ='" + TemplateId + "'");
                            if (drRelations != null && drRelations.Length > 0)
                            {
                                // For each relation in which the current table is the referencing
                                // side, the base column's value is copied over by matching SrNo.
                                for (k = 0; k < drRelations.Length; k++)
                                {
                                    strRelDbTable = drRelations[k]["BaseTable"].ToString();
                                    strRelDbCol = drRelations[k]["BaseTableColumn"].ToString();
                                    strRelCsvTable = drRelations[k]["RefrenceTable"].ToString();
                                    strRelCsvCol = drRelations[k]["ReferenceColumn"].ToString();
                                    DataView dvBaseTable = new DataView(dsImportData.Tables[strRelDbTable]);
                                    Dictionary<string, string> dictRelation = new Dictionary<string, string>();
                                    // Takes the distinct SrNo/value pairs of the base table. An
                                    // SrNo that appears with two different values makes
                                    // Dictionary.Add throw an ArgumentException, which reaches the
                                    // outer catch and returns false.
                                    DataTable dtBaseValues = dvBaseTable.ToTable(true, "SrNo", strRelDbCol);
                                    for (n1 = 0; n1 < dtBaseValues.Rows.Count; n1++)
                                    {
                                        dictRelation.Add(dtBaseValues.Rows[n1]["SrNo"].ToString(), dtBaseValues.Rows[n1][1].ToString());
                                    }
                                    // strRelCsvTable names the same table as strTableName, because
                                    // the relation was selected on RefrenceTable, so the row
                                    // counts agree. A referencing row whose SrNo has no base row
                                    // makes the dictionary lookup throw KeyNotFoundException.
                                    for (n2 = 0; n2 < dsImportData.Tables[strTableName].Rows.Count; n2++)
                                    {
                                        strSrNo = dsImportData.Tables[strRelCsvTable].Rows[n2]["SrNo"].ToString();
                                        dsImportData.Tables[strRelCsvTable].Rows[n2][strRelCsvCol] = dictRelation[strSrNo];
                                    }
                                }
                            }
                        }
                        // Marks the new IDs and copied values as the current row values before the
                        // set is copied and stored.
                        dsImportData.AcceptChanges();

                        // After numbering, each secondary pass writes its new master IDs into one
                        // link column of the distributor rows (UNKDBSRID, UNKSUPPLIERId,
                        // UNKCustomerId, UNKItemId). It then stores its numbered set for the save
                        // phase.
                        if (blnIsMultiple)
                        {
                            // The DBSR pass links only when its set has tables and USERMASTER has
                            // rows.
                            if (ipCount == 5 && dsImportData.Tables.Count > 0 && dsImportData.Tables["USERMASTER"].Rows.Count > 0)
                            {
                                AssignDistributorLinkIds(dsImportData.Tables["USERMASTER"], "UNKDBSRID");
                                dsDBSRImportData = dsImportData.Copy();
                            }
                            if (ipCount == 4)
                            {
                                AssignDistributorLinkIds(dsImportData.Tables["SUPPLIERMASTER"], "UNKSUPPLIERId");
                                dsSupplierImportData = dsImportData.Copy();
                            }
                            else if (ipCount == 3)
                            {
                                AssignDistributorLinkIds(dsImportData.Tables["CUSTOMERMASTER"], "UNKCustomerId");
                                dsCustomerImportData = dsImportData.Copy();
                            }
                            else if (ipCount == 2)
                            {
                                AssignDistributorLinkIds(dsImportData.Tables["ITEMMASTER"], "UNKItemId");
                                dsItemImportData = dsImportData.Copy();
                            }
                            if (ipCount == 1)
                            {
                                // The numbered distributor set, now holding all link IDs, is
                                // stored for the save phase.
                                dsDistributorImportData = dsImportData.Copy();
                            }
                        }
                        ipCount--;
                    }
                    #endregion

                    // Save phase: one connection and one ReadUncommitted transaction span all
                    // passes, so a single failure rolls back what every pass wrote. Each command
                    // on conn in this phase is given transaction1, which ADO.NET requires while a
                    // local transaction is pending.
                    try
                    {
                        try
                        {
                            ipCount = iCount;
                            conn.Open();
                            transaction1 = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                            while (ipCount > 0)
                            {
                                #region Multiple Masters Assignment
                                // The same passes are replayed, each loading the numbered set
                                // stored during the numbering phase.
                                if (blnIsMultiple)
                                {
                                    if (ipCount == 5)
                                    {
                                        dsImportData = null;
                                        dsImportData = dsDBSRImportData.Copy();
                                        TemplateId = strDBSRTemplateId;
                                    }
                                    if (ipCount == 4)
                                    {
                                        dsImportData = null;
                                        dsImportData = dsSupplierImportData.Copy();
                                        TemplateId = strSupplierTemplateId;
                                    }
                                    else if (ipCount == 3)
                                    {
                                        dsImportData = null;
                                        dsImportData = dsCustomerImportData.Copy();
                                        TemplateId = strCustomerTemplateId;
                                    }
                                    else if (ipCount == 2)
                                    {
                                        dsImportData = null;
                                        dsImportData = dsItemImportData.Copy();
                                        TemplateId = strItemTemplateId;
                                    }
                                    else if (ipCount == 1)
                                    {
                                        dsImportData = null;
                                        dsImportData = dsDistributorImportData.Copy();
                                        TemplateId = strDistributorTemplateId;
                                    }
                                }
                                #endregion

                                // This start marker is written once per pass and uses the web
                                // server's DateTime.Now, not Dt_now.
                                string WriteSelsalixLog = "Logging in for" + " " + rblTemplates.SelectedItem.Text + " master importing through SelsalixMasterTemplateImporting. Start Date : " + DateTime.Now;
                                WriteToSelsalixAuditLog(WriteSelsalixLog);
                                #region  Get CustomerCode remove Trim
                                ds = new DataTable();
                                int templateid;
                                // A TemplateId that does not parse to a positive integer is sent
                                // as NULL instead of 0.
                                int.TryParse(TemplateId ?? "", out templateid);
                                strSaveData1 = "select RefrenceTable,ReferenceColumn from [dbo].[SelsalixMasterRelation] where templateid=?";
                                // Reads, through odbcconn and outside transaction1, the reference
                                // column listed for each table of this template.
                                cm = new OdbcCommand(strSaveData1, odbcconn);
                                cm.Parameters.Add(new OdbcParameter("templateid", OdbcType.Int)).Value = templateid > 0 ? templateid : (object)DBNull.Value;
                                da = new OdbcDataAdapter(cm);
                                da.Fill(ds);
                                // GetDict turns the relation rows into key/value pairs, searched
                                // below by table name to find the column that ties a table to its
                                // master.
                                var dict = GetDict(ds);
                                // sr is the SrNo of the current row; audit entries for that row
                                // sit at index sr - 1.
                                int sr = 0;
                                string ExtraCommaRouteNamesDais = "";
                                bool blnDetail = false;
                                // deletedLinks remembers the UserIds whose old USERAREAMAPPING
                                // rows were already deleted in this pass. Each user's mappings are
                                // cleared once and then rebuilt from all of its file rows.
                                HashSet<string> deletedLinks = new HashSet<string>();
                                #endregion
                                #region insert rows from Datatable to Database
                                // Tables are saved in the DataSet's own order, not the SeqNo order
                                // used for numbering. A table that receives a value during saving,
                                // such as a route's RouteId, must come after its source table.
                                for (i = 0; i < dsImportData.Tables.Count; i++)
                                {
                                    //This is to save audit log information of Import data
                                    strAuditLogNewValue = string.Empty;
                                    for (j = 0; j < dsImportData.Tables[i].Rows.Count; j++)
                                    {
                                        strTableName = dsImportData.Tables[i].TableName.ToString();
                                        // For detail tables, m is the number of detail rows per
                                        // file row, by integer division: 12 rows over 4 file rows
                                        // gives 3, and 13 rows also gives 3.
                                        if (strTableName.Contains("DETAILS"))
                                        {
                                            intDetailsRowCount = dsImportData.Tables[strTableName].Rows.Count;
                                            m = intDetailsRowCount / intTables;
                                        }
                                        strColumns = string.Empty;
                                        strValues = string.Empty;

                                        // SrNo must convert to an integer; a non-numeric value
                                        // throws and rolls the whole save back.
                                        sr = Convert.ToInt32(dsImportData.Tables[i].Rows[j]["SrNo"]);
                                        strAuditLogMessage = "Import " + dsImportData.Tables[i].TableName + " through SelsalixMasterTemplateImporting page with values,";
                                        num = j + 1;

                                        strTableName = dsImportData.Tables[i].TableName.ToString().ToUpper();
                                        if (strTableName == "USERMASTER" || strTableName == "CUSTOMERMASTER" || strTableName == "DISTRIBUTORMASTER" || strTableName == "SUPPLIERMASTER" || strTableName == "ITEMMASTER" || strTableName == "SUBGROUPMASTER"
                                            || strTableName == "SCHEMEMASTER")
                                        {
                                            // strMasterId is taken only from the master table the
                                            // user selected. It then labels the audit entries of
                                            // every later row until another such row replaces it.
                                            if (strSelectedMasterName.Trim().ToUpper() == strTableName)
                                            {
                                                strMasterId = dsImportData.Tables[i].Rows[j]["ID"].ToString();
                                            }
                                        }

                                        if (strTableName == "CUSTOMERMASTER" && rblTemplates.SelectedItem.ToString().ToUpper() == "CUSTOMERMASTER")
                                        {
                                            dtCustomerData.Rows.Add(strMasterId);
                                        }

                                        // CUSTOMERLINK rows update existing links rather than
                                        // inserting. A blank ID means the links are found by
                                        // DistributorId and Code; otherwise they are found by the
                                        // link IDs in the ID column.
                                        if (dsImportData.Tables[i].TableName.ToString().ToUpper() == "CUSTOMERLINK")
                                        {
                                            strTargetId = dsImportData.Tables[i].Rows[j]["ID"].ToString().Trim();
                                            if (strTargetId == "")
                                            {
                                                strDistributorId = dsImportData.Tables[i].Rows[j]["DistributorId"].ToString();
                                                strcode = dsImportData.Tables[i].Rows[j]["Code"].ToString();

                                                // Both columns may hold several values joined by
                                                // '|', paired by position. A Code list shorter than
                                                // the DistributorId list throws
                                                // IndexOutOfRangeException and rolls the save back.
                                                string[] strArrdistributorid = strDistributorId.Split('|');
                                                string[] strArrcode = strcode.Split('|');
                                                for (int k1 = 0; k1 < strArrdistributorid.Count(); k1++)
                                                {
                                                    strQuery = "select  count(*) from CUSTOMERLINK where DistributorId=? and  Code=? ";
                                                    command = new OdbcCommand(strQuery, conn, transaction1);
                                                    command.CommandTimeout = 0;
                                                    // DistributorIds are padded to 15 digits to match
                                                    // the stored form: "123" becomes "000000000000123".
                                                    command.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strArrdistributorid[k1].ToString().PadLeft(15, '0');
                                                    command.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = strArrcode[k1].ToString();
                                                    int checkalreadyexists = Convert.ToInt32(command.ExecuteScalar());
                                                    // Only existing links are updated; a
                                                    // DistributorId/Code pair with no link row is
                                                    // skipped without an insert.
                                                    if (checkalreadyexists != 0)
                                                    {
                                                        strQuery = "Update CUSTOMERLINK set TargetId=?,IsLinkUpdated=? where DistributorId=? and  Code=? ";
                                                        command = new OdbcCommand(strQuery, conn, transaction1);
                                                        command.CommandTimeout = 0;
                                                        command.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = dsImportData.Tables[i].Rows[j]["TargetId"].ToString();
                                                        command.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.VarChar)).Value = 1;
                                                        command.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strArrdistributorid[k1].ToString().PadLeft(15, '0');
                                                        command.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = strArrcode[k1].ToString();
                                                        command.ExecuteNonQuery();

                                                        strLogMessage = "SelsalixMasterTemplateImporting:Update CUSTOMERLINK set TargetId=" + dsImportData.Tables[i].Rows[j]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + strArrdistributorid[k1].ToString().PadLeft(15, '0') + " and  Code=" + strArrcode[k1].ToString() + " ";
                                                        strSaveData1 = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + Session["UserId"] + "','" + strLogMessage + "',convert(varchar,getdate(),120))";
                                                        command.CommandText = strSaveData1;
                                                        // The audit key is DistributorId:Code, such as
                                                        // "000000000000123:C01", and the entry is written at
                                                        // once with action Update.
                                                        strMasterId = strArrdistributorid[k1].ToString().PadLeft(15, '0') + ":" + strArrcode[k1].ToString();
                                                        strAuditLogNewValue = "CustomerLink_U_[TargetId:" + dsImportData.Tables[i].Rows[j]["TargetId"].ToString() + ";IsLinkUpdated=1]";
                                                        WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                string[] strArrid = strTargetId.Split('|');
                                                // Unless CustomerLink_BulkUpdate is TRUE, each
                                                // listed link ID is updated now. With TRUE, the IDs
                                                // are only collected for BulkUpdate_CustomerLink
                                                // after commit.
                                                if (!string.Equals(strIsMDMApplicable, "TRUE", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    strvTargetId = dsImportData.Tables[i].Rows[j]["TargetId"].ToString();
                                                    linkId = 0;
                                                    for (n2 = 0; n2 < strArrid.Count(); n2++)
                                                    {
                                                        // An empty segment leaves linkId at its previous
                                                        // value (0 before the first number). A non-numeric
                                                        // segment makes Convert.ToInt32 throw.
                                                        if (strArrid[n2].ToString() != "")
                                                            linkId = Convert.ToInt32(strArrid[n2].ToString());
                                                        strQuery = "select  count(*) from CUSTOMERLINK where ID=? ";
                                                        command = new OdbcCommand(strQuery, conn, transaction1);
                                                        command.CommandTimeout = 0;
                                                        // The ID is bound as Numeric from its string form; a
                                                        // link ID with no matching row is skipped.
                                                        command.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = Convert.ToString(linkId);
                                                        int checkalreadyexists = Convert.ToInt32(command.ExecuteScalar());
                                                        if (checkalreadyexists != 0)
                                                        {
                                                            strQuery = "Update CUSTOMERLINK set TargetId=?,IsLinkUpdated=? where ID=? ";
                                                            command = new OdbcCommand(strQuery, conn, transaction1);
                                                            command.CommandTimeout = 0;
                                                            command.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = strvTargetId;
                                                            command.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = 1;
                                                            command.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = Convert.ToString(linkId);
                                                            command.ExecuteNonQuery();
                                                            strLogMessage = "SelsalixMasterTemplateImporting:Update CUSTOMERLINK set TargetId=" + strvTargetId + ",IsLinkUpdated=1 where ID=" + Convert.ToString(linkId);
                                                            strSaveData1 = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + Session["UserId"] + "','" + strLogMessage + "',convert(varchar,getdate(),120))";
                                                            command.CommandText = strSaveData1;
                                                            command.CommandTimeout = 0;
                                                            strMasterId = Convert.ToString(linkId);
                                                            strAuditLogNewValue = "CustomerLink_U_[TargetId:" + strvTargetId + ";IsLinkUpdated:1]";
                                                            WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    strvTargetId = dsImportData.Tables[i].Rows[j]["TargetId"].ToString();
                                                    // Each non-empty ID becomes one MasterInvolvedtable
                                                    // row with IsDelete "0" and the row's Code and
                                                    // TargetId. Nothing is written to the database in
                                                    // this branch.
                                                    for (k = 0; k < strArrid.Count(); k++)
                                                    {
                                                        if (!string.IsNullOrEmpty(strArrid[k].ToString()))
                                                        {
                                                            n1 = Convert.ToInt32(strArrid[k].ToString());

                                                            DataRow dr;
                                                            dr = MasterInvolvedtable.NewRow();
                                                            dr["DistributorId"] = "";
                                                            dr["Code"] = dsImportData.Tables[i].Rows[j]["Code"].ToString();
                                                            dr["TargetId"] = strvTargetId;
                                                            dr["GroupId"] = "";
                                                            dr["SubGroupId"] = "";
                                                            dr["UniqueId"] = Convert.ToString(n1);
                                                            dr["TableName"] = "CUSTOMERLINK";
                                                            dr["FromDate"] = "";
                                                            dr["ToDate"] = "";
                                                            dr["Remark"] = "";
                                                            dr["IsDelete"] = "0";
                                                            MasterInvolvedtable.Rows.Add(dr);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (dsImportData.Tables[i].TableName.ToString().ToUpper() == "SUPPLIERLINK")
                                        {
                                            strTargetId = dsImportData.Tables[i].Rows[j]["ID"].ToString().Trim();
                                            if (strTargetId == "")
                                            {
                                                strDistributorId = dsImportData.Tables[i].Rows[j]["DistributorId"].ToString();
                                                strcode = dsImportData.Tables[i].Rows[j]["Code"].ToString();
                                                string[] strArrdistributorid = strDistributorId.Split('|');
                                                string[] strArrcode = strcode.Split('|');
                                                for (int k1 = 0; k1 < strArrdistributorid.Count(); k1++)
                                                {
                                                    strQuery = "select  count(*) from SUPPLIERLINK where DistributorId=? and  Code=? ";
                                                    command = new OdbcCommand(strQuery, conn, transaction1);
                                                    command.CommandTimeout = 0;
                                                    command.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strArrdistributorid[k1].ToString().PadLeft(15, '0');
                                                    command.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = strArrcode[k1].ToString();
                                                    int checkalreadyexists = Convert.ToInt32(command.ExecuteScalar());
                                                    if (checkalreadyexists != 0)
                                                    {
                                                        strQuery = "Update SUPPLIERLINK set TargetId=?,IsLinkUpdated=? where DistributorId=? and  Code=? ";
                                                        command = new OdbcCommand(strQuery, conn, transaction1);
                                                        command.CommandTimeout = 0;
                                                        command.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = dsImportData.Tables[i].Rows[j]["TargetId"].ToString();
                                                        command.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = 1;
                                                        command.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strArrdistributorid[k1].ToString().PadLeft(15, '0');
                                                        command.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = strArrcode[k1].ToString();
                                                        command.ExecuteNonQuery();

                                                        strLogMessage = "SelsalixMasterTemplateImporting:Update SUPPLIERLINK set TargetId=" + dsImportData.Tables[i].Rows[j]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + strArrdistributorid[k1].ToString().PadLeft(15, '0') + " and  Code=" + strArrcode[k1].ToString() + " ";
                                                        strSaveData1 = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + Session["UserId"] + "','" + strLogMessage + "',convert(varchar,getdate(),120))";
                                                        command.CommandText = strSaveData1;
                                                        strMasterId = strArrdistributorid[k1].ToString().PadLeft(15, '0') + ":" + strArrcode[k1].ToString();
                                                        strAuditLogNewValue = "SupplierLink_U_[TargetId:" + dsImportData.Tables[i].Rows[j]["TargetId"].ToString() + ";IsLinkUpdated=1]";
                                                        WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");

                                                    }
                                                }
                                            }
                                            else
                                            {
                                                string[] strArrid = strTargetId.Split('|');
                                                strvTargetId = dsImportData.Tables[i].Rows[j]["TargetId"].ToString();
                                                linkId = 0;
                                                for (n2 = 0; n2 < strArrid.Count(); n2++)
                                                {
                                                    if (strArrid[n2].ToString() != "")
                                                        linkId = Convert.ToInt32(strArrid[n2].ToString());
                                                    strQuery = "select  count(*) from SUPPLIERLINK where ID=? ";
                                                    command = new OdbcCommand(strQuery, conn, transaction1);
                                                    command.CommandTimeout = 0;
                                                    command.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = Convert.ToString(linkId);
                                                    int checkalreadyexists = Convert.ToInt32(command.ExecuteScalar());
                                                    if (checkalreadyexists != 0)
                                                    {
                                                        strQuery = "Update SUPPLIERLINK set TargetId=?,IsLinkUpdated=? where ID=? ";
                                                        command = new OdbcCommand(strQuery, conn, transaction1);
                                                        command.CommandTimeout = 0;
                                                        // ODBC binds '?' placeholders by position, so this
                                                        // parameter fills TargetId whatever its name.
                                                        command.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = strvTargetId;
                                                        command.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = 1;
                                                        command.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = Convert.ToString(linkId);
                                                        command.ExecuteNonQuery();
                                                        strLogMessage = "SelsalixMasterTemplateImporting:Update SUPPLIERLINK set TargetId=" + strvTargetId + ",IsLinkUpdated=1 where ID=" + Convert.ToString(linkId);
                                                        strSaveData1 = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + Session["UserId"] + "','" + strLogMessage + "',convert(varchar,getdate(),120))";
                                                        command.CommandText = strSaveData1;
                                                        command.CommandTimeout = 0;
                                                        strMasterId = Convert.ToString(linkId);
                                                        strAuditLogNewValue = "SupplierLink_U_[TargetId:" + strvTargetId + ";IsLinkUpdated:1]";
                                                        WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                                    }
                                                }
                                            }
                                        }
                                        //Customer link Exception
                                        else if (dsImportData.Tables[i].TableName.ToString().ToUpper() == "CUSTOMERLINKEXCEPTION")
                                        {
                                            strTargetId = dsImportData.Tables[i].Rows[j]["ID"].ToString().Trim();
                                            // With a blank ID, exceptions are matched by
                                            // DistributorId, Code, GroupId and a 15-digit padded
                                            // SubGroupId. Existing ones get the new TargetId, and
                                            // missing ones are inserted.
                                            if (strTargetId == "")
                                            {
                                                strDistributorId = dsImportData.Tables[i].Rows[j]["DistributorId"].ToString();
                                                strcode = dsImportData.Tables[i].Rows[j]["Code"].ToString();
                                                strGroupId = dsImportData.Tables[i].Rows[j]["GroupId"].ToString();
                                                strSubGroupId = dsImportData.Tables[i].Rows[j]["SubGroupId"].ToString();
                                                string[] strArrdistributorid = strDistributorId.Split('|');
                                                string[] strArrcode = strcode.Split('|');
                                                for (int k1 = 0; k1 < strArrdistributorid.Count(); k1++)
                                                {
                                                    strQuery = "select  count(*) from CUSTOMERLINKEXCEPTION where DistributorId=? and  Code=? and GroupId=? and SubGroupId=?";
                                                    command = new OdbcCommand(strQuery, conn, transaction1);
                                                    command.CommandTimeout = 0;
                                                    command.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strArrdistributorid[k1].ToString().PadLeft(15, '0');
                                                    command.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = strArrcode[k1].ToString();
                                                    command.Parameters.Add(new OdbcParameter("GroupId", OdbcType.VarChar)).Value = strGroupId;
                                                    command.Parameters.Add(new OdbcParameter("SubGroupId", OdbcType.VarChar)).Value = strSubGroupId.PadLeft(15, '0');
                                                    int checkalreadyexists = Convert.ToInt32(command.ExecuteScalar());
                                                    if (checkalreadyexists != 0)
                                                    {
                                                        strQuery = "Update CUSTOMERLINKEXCEPTION set TargetId=?,IsLinkUpdated=? where DistributorId=? and  Code=? and GroupId=? and SubGroupId=?";
                                                        command = new OdbcCommand(strQuery, conn, transaction1);
                                                        command.CommandTimeout = 0;
                                                        command.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = dsImportData.Tables[i].Rows[j]["TargetId"].ToString();
                                                        command.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = 1;
                                                        command.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strArrdistributorid[k1].ToString().PadLeft(15, '0');
                                                        command.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = strArrcode[k1].ToString();
                                                        command.Parameters.Add(new OdbcParameter("GroupId", OdbcType.VarChar)).Value = strGroupId;
                                                        command.Parameters.Add(new OdbcParameter("SubGroupId", OdbcType.VarChar)).Value = strSubGroupId.PadLeft(15, '0');
                                                        command.ExecuteNonQuery();

                                                        strLogMessage = "SelsalixMasterTemplateImporting:Update CUSTOMERLINKEXCEPTION set TargetId=" + dsImportData.Tables[i].Rows[j]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + strArrdistributorid[k1].ToString().PadLeft(15, '0') + " and  Code=" + strArrcode[k1].ToString() + " and GroupId=" + strGroupId + " and SubGroupId=" + strGroupId.PadLeft(15, '0') + "";
                                                        strSaveData1 = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + Session["UserId"] + "','" + strLogMessage + "',convert(varchar,getdate(),120))";
                                                        command.CommandText = strSaveData1;
                                                        strMasterId = strArrdistributorid[k1].ToString().PadLeft(15, '0') + ":" + strArrcode[k1].ToString();
                                                        strAuditLogNewValue = "CustomerLinkException_U_[TargetId:" + dsImportData.Tables[i].Rows[j]["TargetId"].ToString() + ";IsLinkUpdated:1]";
                                                        WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");

                                                    }
                                                    else
                                                    {
                                                        // The new exception copies its fields from the
                                                        // CustomerLink row with the same DistributorId and
                                                        // Code, taking FromDate from its InsertDate and
                                                        // ToDate from getdate(). With no such CustomerLink
                                                        // row, the INSERT ... SELECT adds nothing. The five
                                                        // parameters are added in placeholder order: three
                                                        // in the select list, then two in WHERE.
                                                        strQuery = "INSERT INTO CUSTOMERLINKEXCEPTION(DistributorId, Code, Name,  LicenceType, LicenceNumber, PinCode, Address, TargetId, HasSales, FromDate, ToDate, IsLinkUpdated, GroupId, SubgroupId) " +
                                                    "SELECT DistributorId ,Code, Name, LicenceType, LicenceNo, PinCode,  Address, ?, HasSales, InsertDate , getdate(), 1, ?, ? FROM CustomerLink " +
                                                 " WHERE DistributorId = ? AND Code = ?";
                                                        command = new OdbcCommand(strQuery, conn, transaction1);
                                                        command.CommandTimeout = 0;
                                                        command.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = dsImportData.Tables[i].Rows[j]["TargetId"].ToString();
                                                        command.Parameters.Add(new OdbcParameter("GroupId", OdbcType.VarChar)).Value = strGroupId;
                                                        command.Parameters.Add(new OdbcParameter("SubgroupId", OdbcType.VarChar)).Value = strSubGroupId.PadLeft(15, '0');
                                                        command.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strArrdistributorid[k1].ToString().PadLeft(15, '0');
                                                        command.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = strArrcode[k1].ToString();
                                                        command.ExecuteNonQuery();

                                                        strLogMessage = "SelsalixMasterTemplateImporting:Update CUSTOMERLINKEXCEPTION Insert  DistributorId=" + strArrdistributorid[k1].ToString().PadLeft(15, '0')
                                                            + ", Code=" + strArrcode[k1].ToString() + ",GroupId=" + strGroupId + ", SubGroupId=" + strGroupId + " ,TargetId=" + dsImportData.Tables[i].Rows[j]["TargetId"].ToString() + ",IsLinkUpdated=1 where DistributorId=" + strArrdistributorid[k1].ToString().PadLeft(15, '0') + " and  Code=" + strArrcode[k1].ToString() + " and GroupId=" + strGroupId + " and SubGroupId=" + strGroupId.PadLeft(15, '0');
                                                        strSaveData1 = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + Session["UserId"] + "','" + strLogMessage + "',convert(varchar,getdate(),120))";
                                                        command.CommandText = strSaveData1;
                                                        strMasterId = strArrdistributorid[k1].ToString().PadLeft(15, '0') + ":" + strArrcode[k1].ToString();
                                                        strAuditLogNewValue = "CustomerLinkException_I_[DistributorId:" + strArrdistributorid[k1].ToString().PadLeft(15, '0') + ";Code:" + strArrcode[k1].ToString() + ";GroupId:" + strGroupId + ";SubGroupId:" + strGroupId + ";TargetId:" + dsImportData.Tables[i].Rows[j]["TargetId"].ToString() + ";IsLinkUpdated:1]";
                                                        WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");

                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // When IDs are given, each '|'-separated exception
                                                // ID that exists gets the new TargetId, the same way
                                                // as for CUSTOMERLINK.
                                                string[] strArrid = strTargetId.Split('|');
                                                strvTargetId = dsImportData.Tables[i].Rows[j]["TargetId"].ToString();
                                                linkId = 0;
                                                for (n2 = 0; n2 < strArrid.Count(); n2++)
                                                {
                                                    if (strArrid[n2].ToString() != "")
                                                        linkId = Convert.ToInt32(strArrid[n2].ToString());
                                                    strQuery = "select  count(*) from CUSTOMERLINKEXCEPTION where ID=? ";
                                                    command = new OdbcCommand(strQuery, conn, transaction1);
                                                    command.CommandTimeout = 0;
                                                    command.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = Convert.ToString(linkId);
                                                    int checkalreadyexists = Convert.ToInt32(command.ExecuteScalar());
                                                    if (checkalreadyexists != 0)
                                                    {
                                                        strQuery = "Update CUSTOMERLINKEXCEPTION set TargetId=?,IsLinkUpdated=? where ID=? ";
                                                        command = new OdbcCommand(strQuery, conn, transaction1);
                                                        command.CommandTimeout = 0;
                                                        command.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = strvTargetId;
                                                        command.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = 1;
                                                        command.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = Convert.ToString(linkId);
                                                        command.ExecuteNonQuery();
                                                        strLogMessage = "SelsalixMasterTemplateImporting:Update CUSTOMERLINKEXCEPTION set TargetId=" + strvTargetId + ",IsLinkUpdated=1 where ID=" + Convert.ToString(linkId);
                                                        strSaveData1 = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + Session["UserId"] + "','" + strLogMessage + "',convert(varchar,getdate(),120))";
                                                        command.CommandText = strSaveData1;
                                                        command.CommandTimeout = 0;
                                                        strMasterId = Convert.ToString(linkId);
                                                        strAuditLogNewValue = "CustomerLinkException_U_[TargetId:" + strvTargetId + ";IsLinkUpdated=1]";
                                                        WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Update");
                                                    }
                                                }
                                            }
                                        }
                                        else if (dsImportData.Tables[i].TableName.ToString().ToUpper() == "USERAREAMAPPING")
                                        {
                                            // For each UserId, the first row in this pass deletes
                                            // that user's existing mappings, and every row then
                                            // inserts one UserAreaId. Two rows for one user give
                                            // one delete and two inserts.
                                            string strUserAreaMappingUserId = dsImportData.Tables[i].Rows[j]["UserId"].ToString();
                                            if (!deletedLinks.Contains(strUserAreaMappingUserId))
                                            {
                                                strQuery = "Delete from USERAREAMAPPING where UserId = ?";
                                                command = new OdbcCommand(strQuery, conn, transaction1);
                                                command.CommandTimeout = 0;
                                                command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strUserAreaMappingUserId;
                                                command.ExecuteNonQuery();
                                                deletedLinks.Add(strUserAreaMappingUserId);
                                            }
                                            strQuery = @"insert into USERAREAMAPPING (UserId, UserAreaId) values (?, ?)";
                                            command = new OdbcCommand(strQuery, conn, transaction1);
                                            command.CommandTimeout = 0;
                                            command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strUserAreaMappingUserId;
                                            command.Parameters.Add(new OdbcParameter("UserAreaId", OdbcType.VarChar)).Value = dsImportData.Tables[i].Rows[j]["UserAreaId"].ToString();
                                            command.ExecuteNonQuery();
                                        }
                                        else
                                        {
                                            strAuditLogNewValue = "";
                                            List<object> lstValues = new List<object>();
                                            for (k = 0; k < dsImportData.Tables[i].Columns.Count; k++)
                                            {
                                                // sricol keeps the current row's SrNo so a
                                                // ROUTEMASTER insert can find its outlet and area
                                                // rows.
                                                if (dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "SRNO")
                                                {
                                                    sricol = dsImportData.Tables[i].Rows[j]["SrNo"].ToString();
                                                }
                                                if (!(dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "SRNO") && !(dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "TEMPLATEID"))
                                                {
                                                    strColumns = strColumns + "[" + dsImportData.Tables[i].Columns[k].ColumnName + "],";
                                                    // Date columns get Dt_now and the creator columns
                                                    // get the session UserId, whatever the file holds.
                                                    if (dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE" || dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATIONDATE"
                                                        || dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "MDMLASTEDITDATE" || dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "INSERTDATE" ||
                                                        dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "INSERTEDDATE")
                                                    {
                                                        strValues = strValues + "?,";
                                                        lstValues.Add(Dt_now.ToString("MM/dd/yyyy HH:mm:ss"));
                                                    }
                                                    else if (dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "INSERTEDBY" || dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                                                    {
                                                        strValues = strValues + "?,";
                                                        lstValues.Add(Convert.ToString(Session["UserId"]));
                                                    }
                                                    else if (dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "VALIDATEDON")
                                                    {
                                                        // VALIDATEDON is always NULL, as is any other cell
                                                        // whose text is exactly NULL, including a password.
                                                        strValues = strValues + "NULL,";
                                                    }
                                                    else if (dsImportData.Tables[i].Rows[j][k].ToString() == "NULL")
                                                    {
                                                        strValues = strValues + "NULL,";
                                                    }
                                                    else if (dsImportData.Tables[i].Columns[k].ColumnName.ToUpper() == "PASSWORD")
                                                    {
                                                        // The password is stored as the lowercase hex of the
                                                        // MD5 hash of its ASCII bytes, 32 characters in all.
                                                        // "x2" writes each byte as two digits, so 0x0A
                                                        // becomes "0a". Non-ASCII characters are encoded as
                                                        // '?' before hashing.
                                                        MD5 md5Hash = new MD5CryptoServiceProvider();
                                                        md5Hash.ComputeHash(Encoding.ASCII.GetBytes(dsImportData.Tables[i].Rows[j]["Password"].ToString()));
                                                        byte[] hash = md5Hash.Hash;
                                                        StringBuilder strBuilder = new StringBuilder();
                                                        for (int count = 0; count < hash.Length; count++)
                                                        {
                                                            strBuilder.Append(hash[count].ToString("x2"));
                                                        }
                                                        pass = strBuilder.ToString();

                                                        strValues = strValues + "?,";
                                                        lstValues.Add(pass);
                                                    }
                                                    else
                                                    {
                                                        strValues = strValues + "?,";
                                                        lstValues.Add(dsImportData.Tables[i].Rows[j][k].ToString());
                                                        // Only values taken from the file unchanged go into
                                                        // the plain auditlog message.
                                                        strAuditLogMessage = strAuditLogMessage + "" + dsImportData.Tables[i].Columns[k].ColumnName + " : "
                                                            + dsImportData.Tables[i].Rows[j][k].ToString() + ",";
                                                    }
                                                    // strIsTableExist becomes the reference column
                                                    // listed for this table, with the last match
                                                    // winning, or stays empty. strTableName is
                                                    // upper-case at this point, as the comparison needs.
                                                    string strIsTableExist = "";
                                                    foreach (var item in dict.Where(pair => pair.Key.ToString().ToUpper() == strTableName))
                                                    {
                                                        strIsTableExist = item.Value.ToString();
                                                    }

                                                    // Every column except ID and the reference column
                                                    // feeds audit text as "Column : value;". Detail
                                                    // tables go into strDetailsValue, scheme-slab tables
                                                    // into strSlabValues with the reference column's
                                                    // value as the slab key, and other tables into
                                                    // strAuditLogNewValue.
                                                    if (dsImportData.Tables[i].Columns[k].ColumnName.ToString().ToUpper() != "ID")
                                                    {
                                                        if (strIsTableExist != dsImportData.Tables[i].Columns[k].ColumnName)
                                                        {
                                                            if (strTableName.ToUpper().Contains("DETAILS"))
                                                            {
                                                                strDetailsValue = strDetailsValue + "" + dsImportData.Tables[i].Columns[k].ColumnName + " : "
                                                                    + dsImportData.Tables[i].Rows[j][k].ToString() + ";";
                                                            }
                                                            else if (strTableName.ToUpper().Contains("SCHEMESLABS"))
                                                            {
                                                                strSlabMasterId = dsImportData.Tables[i].Rows[j][strIsTableExist].ToString();
                                                                strSlabValues = strSlabValues + "" + dsImportData.Tables[i].Columns[k].ColumnName + " : "
                                                                    + dsImportData.Tables[i].Rows[j][k].ToString() + ";";
                                                            }
                                                            else
                                                            {
                                                                strAuditLogNewValue = strAuditLogNewValue + "" + dsImportData.Tables[i].Columns[k].ColumnName + " : "
                                                                    + dsImportData.Tables[i].Rows[j][k].ToString() + ";";
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Trailing commas are cut, so "[Code],[Name]," becomes
                                            // "[Code],[Name]".
                                            if (strColumns.Length > 0)
                                            {
                                                strColumns = strColumns.Substring(0, strColumns.Length - 1);
                                            }
                                            if (strValues.Length > 0)
                                            {
                                                strValues = strValues.Substring(0, strValues.Length - 1);
                                            }
                                            if (strAuditLogMessage.Length > 0)
                                            {
                                                strAuditLogMessage = strAuditLogMessage.Substring(0, strAuditLogMessage.Length - 1);
                                            }
                                            // The DataSet's own table name, with its casing, goes
                                            // into the SQL.
                                            strTableName = dsImportData.Tables[i].TableName;
                                            // ROUTEMASTER is inserted together with SELECT
                                            // SCOPE_IDENTITY() in one batch. The new identity is
                                            // written into the ROUTEOUTLETMASTER and
                                            // ROUTEAREAMAPPING rows with the same SrNo, and those
                                            // rows reach the database with it only if their tables
                                            // come later in dsImportData.
                                            if (dsImportData.Tables[i].TableName.ToString().ToUpper() == "ROUTEMASTER")
                                            {

                                                strQuery = "Insert into " + dsImportData.Tables[i].TableName + " (" + strColumns + ") Values(" + strValues + ") " +
                                                     ";SELECT SCOPE_IDENTITY();";
                                                command = new OdbcCommand(strQuery, conn, transaction1);
                                                command.CommandTimeout = 0;
                                                foreach (object objValue in lstValues)
                                                {
                                                    command.Parameters.Add(new OdbcParameter("Value", OdbcType.VarChar)).Value = objValue;
                                                }

                                                // Execute the command and get the newly inserted identity value
                                                intRouteId = Convert.ToInt32(command.ExecuteScalar());
                                                if (dsImportData.Tables.Contains("ROUTEOUTLETMASTER"))
                                                {
                                                    foreach (DataRow dr in dsImportData.Tables["ROUTEOUTLETMASTER"].Select("SrNo = '" + sricol + "'"))
                                                    {
                                                        dr["RouteId"] = intRouteId;
                                                    }
                                                }
                                                if (dsImportData.Tables.Contains("ROUTEAREAMAPPING"))
                                                {
                                                    foreach (DataRow dr in dsImportData.Tables["ROUTEAREAMAPPING"].Select("SrNo = '" + sricol + "'"))
                                                    {
                                                        dr["RouteID"] = intRouteId;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // All values are bound as VarChar, which leaves the
                                                // conversion to the column types to the database.
                                                strQuery = "Insert into " + dsImportData.Tables[i].TableName + " (" + strColumns + ") Values(" + strValues + ") ";
                                                command = new OdbcCommand(strQuery, conn, transaction1);
                                                command.CommandTimeout = 0;
                                                foreach (object objValue in lstValues)
                                                {
                                                    command.Parameters.Add(new OdbcParameter("Value", OdbcType.VarChar)).Value = objValue;
                                                }
                                                command.ExecuteNonQuery();
                                            }

                                            // A USERMASTER row with both Password and Login is
                                            // also registered with the password policy, using the
                                            // plain password from the file. This is skipped when
                                            // the set's second table is DISTRIBUTORMASTER. The
                                            // ApplyPasswordPolicy setting is read through objGen
                                            // for each such row.
                                            if (dsImportData.Tables[i].TableName.ToString().ToUpper() == "USERMASTER" && dsImportData.Tables[i].Rows[j]["Password"].ToString() != "" && dsImportData.Tables[i].Rows[j]["Login"].ToString() != ""
                                                && dsImportData.Tables[1].TableName.ToString().ToUpper() != "DISTRIBUTORMASTER")
                                            {
                                                var pe = new PasswordPolicyRepository();
                                                string checkPasswordPolicy = "";
                                                strQuery = "select name from settings where id = \'ApplyPasswordPolicy\'";
                                                checkPasswordPolicy = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                if (checkPasswordPolicy != null || checkPasswordPolicy != "")
                                                {
                                                    // FALSE: the user is registered and a password mail
                                                    // is queued through tmi.sendMailAboutPassword, whose
                                                    // result is only logged.
                                                    if (checkPasswordPolicy.ToUpper().Equals("FALSE"))
                                                    {
                                                        pe.AddNewUserInPasswordPolicy(dsImportData.Tables[i].Rows[j]["Id"].ToString()
                                                    , false, dsImportData.Tables[i].Rows[j]["Login"].ToString()
                                                    , dsImportData.Tables[i].Rows[j]["Name"].ToString()
                                                    , dsImportData.Tables[i].Rows[j]["Password"].ToString(), ref msg, ref MailMessage);
                                                        bool value1 = tmi.sendMailAboutPassword(dsImportData.Tables[i].Rows[j]["EmailId"].ToString(), dsImportData.Tables[i].Rows[j]["Password"].ToString()
                                                            , dsImportData.Tables[i].Rows[j]["Name"].ToString(), dsImportData.Tables[i].Rows[j]["Login"].ToString());
                                                        if (value1)
                                                        {
                                                            exp.WriteToLog("Entry added in PendingMail XML", "");
                                                        }
                                                        else
                                                        {
                                                            exp.WriteToLog("Error To Added Entry in PendingMail XML", "");
                                                        }
                                                    }
                                                    else if (checkPasswordPolicy.ToUpper().Equals("TRUE"))
                                                    {
                                                        pe.AddNewUserInPasswordPolicy(dsImportData.Tables[i].Rows[j]["Id"].ToString()
                                                            , false, dsImportData.Tables[i].Rows[j]["Login"].ToString()
                                                            , dsImportData.Tables[i].Rows[j]["Name"].ToString()
                                                            , dsImportData.Tables[i].Rows[j]["Password"].ToString(), ref msg, ref MailMessage);// trying to create new password of user
                                                                                                                                               // on insertion 
                                                        if (msg.Contains("successfully"))
                                                        {
                                                            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :" +
                                                            "Adding new User in PasswordPolicy_ User get Added in UserMaster and " +
                                                            " PaasswordPolicy tbl of PasswordPolicy ", "");
                                                            //also Mail Password to user

                                                            //Sending Mail 
                                                            if (!string.IsNullOrEmpty(MailMessage)
                                                                 && dsImportData.Tables[i].Rows[j]["EmailId"].ToString() != "")
                                                            {
                                                                var v = new SelsalixDetails();
                                                                v.SendMail(new MailDetails()
                                                                {
                                                                    ToEmailID = dsImportData.Tables[i].Rows[j]["EmailId"].ToString(),
                                                                    Subject = "Registration",
                                                                    MessageBody = MailMessage
                                                                });

                                                            }
                                                        }
                                                        else
                                                        {
                                                            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :" +
                                                           "Adding new User in PasswordPolicy_ User ", "'" + msg + "'");
                                                        }
                                                    }
                                                }
                                            }
                                            // The row's audit text is wrapped with the table name
                                            // and action after the trailing ';' is cut, giving for
                                            // example "CustomerMaster_I_[Code : C1;Name : N1]".
                                            if (!string.IsNullOrEmpty(strAuditLogNewValue))
                                            {
                                                strAuditLogNewValue = strAuditLogNewValue.Substring(0, strAuditLogNewValue.Length - 1);
                                                strAuditLogNewValue = dsImportData.Tables[i].TableName + "_I_[" + strAuditLogNewValue + "]";
                                            }
                                            ExtraCommaRouteNamesDais = "";
                                            // Each detail row adds one to the count. When the
                                            // count reaches m, all detail rows of one file row are
                                            // in strDetailsValue and the text is finished.
                                            if (strTableName.ToUpper().Contains("DETAILS"))
                                            {
                                                intDetailsCount = intDetailsCount + 1;
                                            }

                                            if (intDetailsCount != 0 && (m == intDetailsCount))
                                            {
                                                // Trace for a GroupId/SubGroupId detail: "GroupId :
                                                // G1;SubGroupId : S1;" loses both "GroupId :"
                                                // labels, giving " G1;Sub S1;". Then ";Sub" becomes
                                                // ":" for " G1: S1;", and cutting the last character
                                                // leaves " G1: S1".
                                                if (!strTableName.ToUpper().Contains("SCHEMEDETAILS"))
                                                {
                                                    strDetailsValue = strDetailsValue.Replace("GroupId :", "");
                                                    strDetailsValue = strDetailsValue.Replace(";Sub", ":");
                                                    strDetailsValue = strDetailsValue.Substring(0, strDetailsValue.Length - 1);
                                                }
                                                else if (strTableName.ToUpper().Contains("SCHEMEDETAILS"))
                                                {
                                                    // Scheme details drop the ControlId and ControlValue
                                                    // labels, so "ControlId : C1;ControlValue : V1;"
                                                    // ends as " C1 : V1".
                                                    strDetailsValue = strDetailsValue.Replace("ControlId :", "");
                                                    strDetailsValue = strDetailsValue.Replace(";ControlValue", "");
                                                    strDetailsValue = strDetailsValue.Replace(";:", ";");
                                                    strDetailsValue = strDetailsValue.Substring(0, strDetailsValue.Length - 1);
                                                }
                                                // blnDetail tells the merge below that a finished
                                                // detail text is ready; the counter restarts for the
                                                // next file row.
                                                strDetailsValue = dsImportData.Tables[i].TableName + "_I_[" + strDetailsValue + "]";
                                                intDetailsCount = 0;
                                                blnDetail = true;
                                            }

                                            // Once every file row has an entry (the count equals
                                            // intTables), later tables merge their text into the
                                            // entry at sr - 1 instead of adding a new one.
                                            if (intTables == dtSelsalixAuditLogEntry.Rows.Count)
                                            {
                                                ExtraCommaRouteNamesDais = dtSelsalixAuditLogEntry.Rows[sr - 1]["Value"].ToString();

                                            }
                                            // Merged text is joined with "<>", as in
                                            // "A_I_[..]<>B_I_[..]". Detail text is merged only
                                            // when it is finished, and MasterId is filled if it is
                                            // still empty.
                                            if (!string.IsNullOrEmpty(ExtraCommaRouteNamesDais))
                                            {
                                                if (strTableName.ToUpper().Contains("DETAILS"))
                                                {
                                                    if (blnDetail)
                                                    {

                                                        dtSelsalixAuditLogEntry.Rows[sr - 1]["Value"] = ExtraCommaRouteNamesDais + "<>" + strDetailsValue;
                                                        strDetailsValue = "";
                                                        blnDetail = false;
                                                    }
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrEmpty(strAuditLogNewValue))
                                                    {
                                                        dtSelsalixAuditLogEntry.Rows[sr - 1]["Value"] = ExtraCommaRouteNamesDais + "<>" + strAuditLogNewValue;
                                                    }
                                                    if (string.IsNullOrEmpty(dtSelsalixAuditLogEntry.Rows[sr - 1]["MasterId"].ToString()))
                                                    {
                                                        dtSelsalixAuditLogEntry.Rows[sr - 1]["MasterId"] = strMasterId;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Until every file row has an entry, each row
                                                // inserts its entry at index sr - 1;
                                                // DataRowCollection.InsertAt appends when that index
                                                // is past the end.
                                                DataRow dr = dtSelsalixAuditLogEntry.NewRow();
                                                dr["Value"] = strAuditLogNewValue;
                                                dr["MasterId"] = strMasterId;
                                                dtSelsalixAuditLogEntry.Rows.InsertAt(dr, sr - 1);
                                            }
                                            // A scheme-slab row adds its own entry to MasterDT,
                                            // keyed referenceValue:Slab and inserted at the row's
                                            // index j. intSchemeSlabs counts these entries.
                                            if (!string.IsNullOrEmpty(strSlabValues))
                                            {
                                                strSlabMasterId = strSlabMasterId + ":" + dsImportData.Tables[i].Rows[j]["Slab"].ToString();
                                                DataRow dr = MasterDT.NewRow();

                                                if (!string.IsNullOrEmpty(strSlabValues))
                                                {
                                                    strSlabValues = strSlabValues.Substring(0, strSlabValues.Length - 1);
                                                }
                                                strSlabValues = dsImportData.Tables[i].TableName + "_I_[" + strSlabValues + "]";
                                                dr["Value"] = strSlabValues;
                                                dr["MasterId"] = strSlabMasterId;
                                                MasterDT.Rows.InsertAt(dr, j);
                                                strSlabValues = "";
                                                intSchemeSlabs = intSchemeSlabs + 1;
                                            }
                                            strLogMessage = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','"
                                                                + Session["UserId"] + "','" + strAuditLogMessage + "',convert(varchar,getdate(),120))";

                                            command.CommandText = strLogMessage;

                                            // New subgroups of the CUSTOMERCLASS or OCTROIZONE
                                            // groups get a subgroupmastersequence row, whose
                                            // display order GetNextID computes from the subgroups
                                            // already in that group. ITEMSIZE subgroups get a
                                            // SIZESEQUENCE row instead. Both inserts run in the
                                            // transaction and log an Insert audit entry at once.
                                            if (dsImportData.Tables[i].TableName.ToString().ToUpper() == "SUBGROUPMASTER")
                                            {
                                                string importCustomerClassOctroiZone = dsImportData.Tables[i].Rows[j]["GroupId"].ToString();
                                                if (importCustomerClassOctroiZone.ToUpper() == "CUSTOMERCLASS" || importCustomerClassOctroiZone.ToUpper() == "OCTROIZONE")
                                                {
                                                    string strQuery1 = "subgroupmastersequence,SUBGROUPMASTER where SUBGROUPMASTER.Id = SubGroupMasterSequence.SubGroupId" +
                                                  " and SUBGROUPMASTER.GroupId ='" + importCustomerClassOctroiZone + "'";
                                                    var popularity = objGen.GetNextID(ConfigurationManager.AppSettings["ConnectionString"], strQuery1, "Displayorder");
                                                    strQuery = "insert into subgroupmastersequence values('" + dsImportData.Tables[i].Rows[j]["ID"].ToString()
                                                        + "','" + popularity + "')";
                                                    command = new OdbcCommand(strQuery, conn, transaction1);
                                                    command.CommandTimeout = 0;
                                                    command.ExecuteNonQuery();
                                                    strMasterId = dsImportData.Tables[i].Rows[j]["ID"].ToString();
                                                    strAuditLogNewValue = "SubgroupMasterSequence_I_[SubgroupId:" + strMasterId + ";DisplayOrder:" + popularity + "]";
                                                    WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Insert");
                                                }
                                                if (importCustomerClassOctroiZone.ToUpper() == "ITEMSIZE")
                                                {
                                                    var popularity = objGen.GetNextID(ConfigurationManager.AppSettings["ConnectionString"], "SIZESEQUENCE", "SEQUENCE");//popularity take max from db
                                                    strQuery = "insert into SIZESEQUENCE values('" + dsImportData.Tables[i].Rows[j]["ID"].ToString()
                                                        + "','" + popularity + "')";
                                                    command = new OdbcCommand(strQuery, conn, transaction1);
                                                    command.CommandTimeout = 0;
                                                    command.ExecuteNonQuery();
                                                    strMasterId = dsImportData.Tables[i].Rows[j]["ID"].ToString();
                                                    strAuditLogNewValue = "SizeSequence_I_[Subgroupid:" + strMasterId + ";Sequence:"
                                                        + popularity + "]";
                                                    WriteToSelsalixAuditLog("", strMasterId, "", strAuditLogNewValue, "Insert");
                                                }
                                            }
                                        }
                                    }
                                }
                                // After all tables of the pass, every buffered row entry and then
                                // every slab entry is written with action Insert.
                                for (int x = 0; x < dtSelsalixAuditLogEntry.Rows.Count; x++)
                                {
                                    WriteToSelsalixAuditLog("", dtSelsalixAuditLogEntry.Rows[x]["MasterId"].ToString(), "", dtSelsalixAuditLogEntry.Rows[x]["Value"].ToString(), "Insert");
                                }
                                for (int x = 0; x < MasterDT.Rows.Count; x++)
                                {
                                    WriteToSelsalixAuditLog("", MasterDT.Rows[x]["MasterId"].ToString(), "", MasterDT.Rows[x]["Value"].ToString(), "Insert");
                                }

                                string WriteLog = "Logging out for" + " " + rblTemplates.SelectedItem.Text + " master importing through SelsalixMasterTemplateImporting";
                                WriteToSelsalixAuditLog(WriteLog);
                                #endregion
                                ipCount--;
                            }

                            // Commits only when no master-ID lookup failed; otherwise everything
                            // written in all passes is rolled back. The dtIssue note makes the
                            // finally block write a log entry even on success.
                            if (blnSaveData)
                            {
                                transaction1.Commit();
                                dtIssue.Rows.Add("Save Data", "", "", "After saving data tables.");
                                #region Post Process

                                ipCount = iCount;
                                // The customer template ends with SaveDataPCustomer on the
                                // inserted IDs and table list, plus BulkUpdate_CustomerLink when
                                // CustomerLink_BulkUpdate is TRUE. It runs no post-process
                                // procedures.
                                if (rblTemplates.SelectedItem.ToString().ToUpper() == "CUSTOMERMASTER")
                                {
                                    SaveDataPCustomer(dtCustomerData, strTableNames, "INSERT");
                                    if (string.Equals(strIsMDMApplicable, "TRUE", StringComparison.OrdinalIgnoreCase))
                                    {
                                        BulkUpdate_CustomerLink(MasterInvolvedtable);
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Other templates replay the passes and run each stored
                                        // procedure named in SelsalixTemplatePostProcess for the
                                        // pass's template, in Sequence order. They run on conn
                                        // after the commit, so they are not part of the import
                                        // transaction.
                                        while (ipCount > 0)
                                        {
                                            #region Multiple Masters Assignment

                                            if (blnIsMultiple)
                                            {
                                                if (ipCount == 5 && strDBSRTemplateId != "")
                                                {
                                                    TemplateId = strDBSRTemplateId;
                                                }
                                                if (ipCount == 4 && strSupplierTemplateId != "")
                                                {
                                                    TemplateId = strSupplierTemplateId;
                                                }
                                                if (ipCount == 3)
                                                {
                                                    TemplateId = strCustomerTemplateId;
                                                }

                                                if (ipCount == 2)
                                                {
                                                    TemplateId = strItemTemplateId;
                                                }
                                                else if (ipCount == 1)
                                                {
                                                    TemplateId = strDistributorTemplateId;
                                                }
                                            }
                                            #endregion

                                            //This is to Execute Extra PostImportProcess like SP or any Executable Command
                                            strQuery = "select * from SelsalixTemplatePostProcess where TemplateMasterId=? order by Sequence";
                                            cm = new OdbcCommand(strQuery, conUrl);
                                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                                            GloballyDa = new OdbcDataAdapter(cm);
                                            DataSet DsTemplatePostProcess = new DataSet();
                                            GloballyDa.Fill(DsTemplatePostProcess);
                                            for (i = 0; i < DsTemplatePostProcess.Tables[0].Rows.Count; i++)
                                            {
                                                strQuery = DsTemplatePostProcess.Tables[0].Rows[i]["PostProcessExecutable"].ToString();
                                                new OdbcCommand(strQuery, conn) { CommandTimeout = 0, CommandType = CommandType.StoredProcedure }.ExecuteNonQuery();
                                            }
                                            ipCount--;
                                        }
                                    }
                                    catch (Exception E)
                                    {
                                        // A failing procedure stops the remaining ones and shows a
                                        // message, but the import stays committed and SaveData
                                        // still returns true.
                                        exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", "Query:" + strQuery + ".Error:" + E.Message);
                                        errInsertLbl.Text = "Error while Executing Post Process.";
                                        lblInsertMessage.Text = "";
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                // Reached when a master-ID lookup failed during numbering.
                                if (transaction1 != null)
                                {
                                    transaction1.Rollback();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any error in the save phase rolls back all passes. The issue row
                            // names the current table and its 1-based row number, and the
                            // exception and last query text are logged.
                            blnSaveData = false;
                            if (transaction1 != null)
                            {
                                transaction1.Rollback();
                            }
                            dtIssue.Rows.Add("Save Data in " + strTableName, num.ToString(), "", "Application Error : " + ex.Message);
                            dgIssueGrid.DataSource = dtIssue;
                            dgIssueGrid.DataBind();
                            exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", ex.ToString());
                            exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", strQuery);
                        }
                    }
                    finally
                    {
                        // Runs whether or not the save succeeded: both connections are closed and
                        // any collected issues go to the log.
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
                    // Reached when CreateImportData returned null for the file rows.
                    errInsertLbl.Text = "Error while Creating Import Data from File";
                    lblInsertMessage.Text = "";
                    return false;
                }
            }
            catch (Exception E)
            {
                // Errors before the save phase, such as in template reads, numbering or relation
                // copying, end here with false. Save-phase errors are handled by the inner catch
                // and do not reach this one.
                exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveData", E.Message);
                errInsertLbl.Text = "Error while Importing CSV File";
                lblInsertMessage.Text = "";
                return false;
            }
            finally
            {
                // Closes conUrl on every exit, including the early returns above.
                if (conUrl.State == ConnectionState.Open) { conUrl.Close(); }

            }
            // True after a commit, false after a rollback in the save phase.
            return blnSaveData;
        }

        /// <summary>
        /// Builds an SrNo-to-Id map from the given master table and writes each distributor row's
        /// matching Id into strLinkColumn. For example, a customer with SrNo 1 and Id
        /// 000000000000051 puts that Id into UNKCustomerId of distributor row SrNo 1. Every
        /// distributor SrNo must appear in dtMaster, or the lookup throws KeyNotFoundException, and
        /// an SrNo with two different Ids makes Dictionary.Add throw. It edits
        /// dsDistributorImportData in place, and the distributor pass copies that set later.
        /// </summary>
        private void AssignDistributorLinkIds(DataTable dtMaster, string strLinkColumn)
        {
            DataTable dtMasterIds = new DataView(dtMaster).ToTable(true, "SrNo", "Id");
            Dictionary<string, string> dictMasterIds = new Dictionary<string, string>();
            for (int x = 0; x < dtMasterIds.Rows.Count; x++)
            {
                dictMasterIds.Add(dtMasterIds.Rows[x]["SrNo"].ToString(), dtMasterIds.Rows[x][1].ToString());
            }
            DataTable dtDistributor = dsDistributorImportData.Tables["DISTRIBUTORMASTER"];
            for (int x = 0; x < dtDistributor.Rows.Count; x++)
            {
                dtDistributor.Rows[x][strLinkColumn] = dictMasterIds[dtDistributor.Rows[x]["SrNo"].ToString()];
            }
            dsDistributorImportData.AcceptChanges();
        }
    }
}
