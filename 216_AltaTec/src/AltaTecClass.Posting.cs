/*
 * Imports distributor text files into a database over ODBC and then runs chains of stored
 * procedures that post the imported rows. ImportADFile_New scans a folder for files named by
 * company alias and a name segment. It takes the record type from the text after the file name's
 * last underscore. For sale, purchase and adjustment files it first scans the transaction dates to
 * store a period. It then passes each line to a stored procedure for that type and returns a table
 * of per-file errors. PostData and PostDataDeleteInsert each run a fixed sequence of link, posting
 * and cleanup procedures on one connection, logging each step. All three methods log exceptions
 * instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Globalization;
using System.IO;

namespace AltaTec
{
    public partial class AltaTecClass
    {

        #region Variables
        public static bool flagAllSettings = true;
        public static bool flagAllFoldersExist = true;
        public static string strMissingSettings = "";
        public static string strMissingFolders = "";

        /// <summary>
        /// Target folder of the backup copy that ImportADFile_New makes of each processed file
        /// before deleting the source. The copy is named alias_name_type plus the original
        /// extension and overwrites any earlier copy of that name.
        /// </summary>
        public static string OldBackupTxtPath = "";

        public static string strImpImportTables = "";
        public static string strImpImportProcedures = "";

        /// <summary>
        /// When non-empty, ImportADFile_New assigns this to InspectedPath before scanning, so the
        /// override also stays in InspectedPath after the call.
        /// </summary>
        public static string strFolderPath = "";
        #endregion

        /// <summary>
        /// Runs the dated posting chain on the single connection ODC1. The steps are: optional
        /// unknown customer/item creation, the supplier, customer and item link diffs, and sales
        /// posting bracketed by before/after counts. Then come purchases, other transactions, a
        /// supplierlink backfill, company purchases and closing stock. Last, FileWiseHashCode rows
        /// are stamped with the trigger disabled. Any exception stops the remaining steps and is
        /// only written to the log.
        /// </summary>
        public void PostData()
        {

            try
            {
                // Both counts stay 0 when a COUNT query returns null or DBNull, so the log and the
                // POSTIMPORTERRORLOG row then show 0.
                int salesCount = 0;
                int salesDelCount = 0;

                txtToDt.WriteToLogFile("PostData() --->> ", System.DateTime.Now.ToString());
                OdbcConnection ODC1 = new OdbcConnection();
                ODC1.ConnectionString = ConString;
                ODC1.Open();

                OdbcCommand command = new OdbcCommand();
                command.Connection = ODC1;


                // When boolCREATE_AD_PR is set, SP_CreateUnkCustomerUnkItem runs before any link
                // diff. A CommandTimeout of 0 means the ODBC command waits with no time limit, and
                // every step below uses that setting.
                if (boolCREATE_AD_PR)
                {
                    OdbcCommand commandUnkCustomerUnkItem = new OdbcCommand("exec SP_CreateUnkCustomerUnkItem", ODC1);
                    commandUnkCustomerUnkItem.CommandTimeout = 0;
                    commandUnkCustomerUnkItem.ExecuteNonQuery();
                    txtToDt.WriteToLogFile("SP_CreateUnkCustomerUnkItem Successful --->> ", System.DateTime.Now.ToString());
                }

                // dtToday is formatted as dd/MMM/yyyy under the invariant culture, so the fifth
                // day of March renders as 05/Mar/ followed by the year, with an English month name
                // on any machine locale. The result is embedded as a quoted literal.
                command = new OdbcCommand("exec SP_SupplierLinkDiff '" + dtToday.ToString("dd/MMM/yyyy",
                                        CultureInfo.InvariantCulture) + "'", ODC1);
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("SupplierLink Successful --->> " + command.CommandText, System.DateTime.Now.ToString());

                command = new OdbcCommand("exec SP_CustomerLinkDiff '" + dtToday.ToString("dd/MMM/yyyy",
                                        CultureInfo.InvariantCulture) + "'", ODC1);
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();

                txtToDt.WriteToLogFile("CustomerLink Successful --->> " + command.CommandText, System.DateTime.Now.ToString());

                command = new OdbcCommand("exec SP_ItemLinkDiff '" + dtToday.ToString("dd/MMM/yyyy",
                                        CultureInfo.InvariantCulture) + "'", ODC1);
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("ItemLink Successful --->> " + command.CommandText, System.DateTime.Now.ToString());


                // Before count of unlinked sales. The command object is replaced here, and the
                // later CommandText-only assignments reuse whichever command was created last,
                // which stays bound to ODC1.
                command = new OdbcCommand("SELECT count(*) FROM UNLINKEDSALES ", ODC1);
                Object count = command.ExecuteScalar();
                if (count != null && count != DBNull.Value)
                {
                    salesCount = int.Parse(count.ToString());
                }

                txtToDt.WriteToLogFile("", "");
                txtToDt.WriteToLogFile("UNLINKEDSALES Record Count Before --->> " + salesCount.ToString(), System.DateTime.Now.ToString());

                command = new OdbcCommand("SELECT count(*) FROM UNLINKEDSALES_DEL ", ODC1);
                Object countdel = command.ExecuteScalar();
                if (countdel != null && countdel != DBNull.Value)
                {
                    salesDelCount = int.Parse(countdel.ToString());
                }

                txtToDt.WriteToLogFile("UNLINKEDSALES_DEL Record Count Before --->> " + salesDelCount.ToString(), System.DateTime.Now.ToString());

                // The VALUES list is positional: label, GETDATE(), the literal 0000 (sent as the
                // integer 0) and a text such as UNLINKEDSALES Count =12, UNLINKEDSALES_DEL Count
                // =3. The column order of POSTIMPORTERRORLOG must match it.
                command.CommandText = "INSERT INTO [POSTIMPORTERRORLOG] VALUES ('prPostLinkedDiffSales Before' , GETDATE(), 0000, 'UNLINKEDSALES Count =" + salesCount.ToString() + ", UNLINKEDSALES_DEL Count =" + salesDelCount.ToString() + "')";
    command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                // prPostLinkedDiffSales sits between the before and after counts, so the two
                // marker rows show how the posting changed the unlinked sales tables.
                command.CommandText = "exec prPostLinkedDiffSales '" + dtToday.ToString("dd/MMM/yyyy",
                                        CultureInfo.InvariantCulture) + "'";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("Posting Sales Successful --->> " + command.CommandText, System.DateTime.Now.ToString());

                // If this after count comes back null or DBNull, salesCount keeps the before
                // value, so the After log line then repeats the Before number.
                command = new OdbcCommand("SELECT count(*) FROM UNLINKEDSALES ", ODC1);
                count = command.ExecuteScalar();
                if (count != null && count != DBNull.Value)
                {
                    salesCount = int.Parse(count.ToString());
                }

                txtToDt.WriteToLogFile("UNLINKEDSALES Record Count After --->> " + salesCount.ToString(), System.DateTime.Now.ToString());

                command = new OdbcCommand("SELECT count(*) FROM UNLINKEDSALES_DEL ", ODC1);
                countdel = command.ExecuteScalar();
                if (countdel != null && countdel != DBNull.Value)
                {
                    salesDelCount = int.Parse(countdel.ToString());
                }

                txtToDt.WriteToLogFile("UNLINKEDSALES_DEL Record Count After --->> " + salesDelCount.ToString(), System.DateTime.Now.ToString());

                command.CommandText = "INSERT INTO [POSTIMPORTERRORLOG] VALUES ('prPostLinkedDiffSales After' , GETDATE(), 0000, 'UNLINKEDSALES Count =" + salesCount.ToString() + ", UNLINKEDSALES_DEL Count =" + salesDelCount.ToString() + "')";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();


                txtToDt.WriteToLogFile("", "");


                // Purchases and other transactions post after sales, on the same command with only
                // its text replaced.
                command.CommandText = "exec prPostLinkedDiffPurchases '" + dtToday.ToString("dd/MMM/yyyy",
                                        CultureInfo.InvariantCulture) + "'";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("Posting Purchases Successful --->> " + command.CommandText, System.DateTime.Now.ToString());

                command.CommandText = "exec prPostLinkedDiffOtherTransaction '" + dtToday.ToString("dd/MMM/yyyy",
                                        CultureInfo.InvariantCulture) + "'";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("Posting OtherTransaction Successful --->> " + command.CommandText, System.DateTime.Now.ToString());


                DateTime InsertTime;

                // Captured once, so InsertedDate and LastEditDate get the identical yyyy-MM-dd
                // HH:mm:ss value on every backfilled row.
                InsertTime = System.DateTime.Now;
                string strforsupplierlink = string.Empty;
                // Adds one supplierlink row per distinct distributor and supplier code found in
                // UNLINKEDCOMPANYPURCHASES and absent from supplierlink, each targeting the
                // distributor's UnkSupplierId with InsertDate fixed at 1900-01-01. Existing rows
                // are matched through the expression distributorid+code on both sides. The code is
                // not null filter keeps NULLs out of the NOT IN list, because one NULL there makes
                // NOT IN match no rows.
                strforsupplierlink = "insert into supplierlink (code,distributorid,name,InsertDate,InsertedDate,LastEditDate,targetid)" +
                                    "select distinct suppliercode,PDistributor.distributorid,'' as name, '1900-01-01'," +
                                    "'" + InsertTime.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                                    "'" + InsertTime.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                                    "PDistributor.UnkSupplierId as targetid from UNLINKEDCOMPANYPURCHASES,PDistributor where " +
                                    "UNLINKEDCOMPANYPURCHASES.erpcode=PDistributor.erpcode" +
                                    "   and PDistributor.distributorid+unlinkedcompanypurchases.suppliercode not in (select distinct distributorid+code from supplierlink where code is not null)";

                command.CommandText = strforsupplierlink;
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();

                txtToDt.WriteToLogFile("Posting Supplierlink Query for CompanyPurchases --->> " + strforsupplierlink, System.DateTime.Now.ToString());

                // Company purchases post only after the supplierlink backfill has run.
                command.CommandText = "exec prPostLinkedCompanyPurchases '" + dtToday.ToString("dd/MMM/yyyy",
                                        CultureInfo.InvariantCulture) + "'";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("Posting CompanyPurchases Successful --->> " + command.CommandText, System.DateTime.Now.ToString());

                // Closing stock takes no date argument, unlike the posting procedures above.
                command.CommandText = "exec prPostItemClosingStock";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("Posting ClosingStock Successful --->> ", System.DateTime.Now.ToString());

                //START EntryInFileWiseHashCode
                //DISABLE trigger
                string strTriggerExists = "SELECT count(*) FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[trgInsertFileWiseHashCode]') AND type in (N'TR')";
                // Checks sys.objects for an object of type TR named trgInsertFileWiseHashCode. A
                // count of 0 skips both the disable and the enable step.
                OdbcCommand ODCmdTriggerExists = new OdbcCommand(strTriggerExists, ODC1);
                int triggercountexists = Convert.ToInt32(ODCmdTriggerExists.ExecuteScalar());
                if (triggercountexists > 0)
                {
                    // A failure to disable is logged and swallowed, so the update below still runs
                    // with the trigger active.
                    try
                    {
                        string strDisableTrigger = "ALTER TABLE FileWiseHashCode DISABLE TRIGGER trgInsertFileWiseHashCode";
                        OdbcCommand ODCmdDisableTrigger = new OdbcCommand();
                        ODCmdDisableTrigger.Connection = ODC1;
                        ODCmdDisableTrigger.CommandText = strDisableTrigger;
                        ODCmdDisableTrigger.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        txtToDt.WriteToLogFile("PostData():EntryInFileWiseHashCode()," +
                                        "Error while DISABLING trgInsertFileWiseHashCode trigger, Error:" + ex.Message, System.DateTime.Now.ToString());
                    }
                }

                // The finally block attempts re-enabling even when the update throws; that
                // exception then reaches the outer catch after the finally has run.
                try
                {
                // Only rows flagged as imported and not yet stamped are set, so a rerun leaves
                // earlier WinAppImportTime values unchanged.
                command.CommandText = "update FileWiseHashCode set WinAppImportTime = GETDATE() where FlagImport='true' and WinAppImportTime is NULL";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("FileWiseHashCode Updated for FlagImport=true records  --->> ", System.DateTime.Now.ToString());

                //ENABLE trigger
                strTriggerExists = "SELECT count(*) FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[trgInsertFileWiseHashCode]') AND type in (N'TR')";
                ODCmdTriggerExists = new OdbcCommand(strTriggerExists, ODC1);
                // The re-query refreshes triggercountexists for the finally block. If the update
                // threw first, the finally block uses the count from the disable step.
                triggercountexists = Convert.ToInt32(ODCmdTriggerExists.ExecuteScalar());
                }
                finally
                {
                if (triggercountexists > 0)
                {
                    try
                    {
                        string strEnableTrigger = "ALTER TABLE FileWiseHashCode ENABLE TRIGGER trgInsertFileWiseHashCode";
                        OdbcCommand ODCmdEnableTrigger = new OdbcCommand();
                        ODCmdEnableTrigger.Connection = ODC1;
                        ODCmdEnableTrigger.CommandText = strEnableTrigger;
                        ODCmdEnableTrigger.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        txtToDt.WriteToLogFile("PostData():EntryInFileWiseHashCode()," +
                                        "Error while ENABLING trgInsertFileWiseHashCode trigger, Error:" + ex.Message, System.DateTime.Now.ToString());
                    }
                }
                }
                ODC1.Close();
            }
            catch (Exception e)
            {
                txtToDt.WriteToLogFile("PostData() failed ", e.ToString());
            }
        }

        /// <summary>
        /// Posting chain that passes the literal 'true' instead of a date. It runs optional unknown
        /// customer/item creation, then the customer and item link diffs (no supplier diff), and a
        /// supplierlink backfill from vw_LinkedPurchases. Then come purchases, other transactions
        /// and sales. Last, the HasTransaction flag procedure runs if it exists. Exceptions end the
        /// chain and are only logged.
        /// </summary>
        public void PostDataDeleteInsert()
        {

            try
            {

                OdbcConnection ODC1 = new OdbcConnection();
                ODC1.ConnectionString = ConString;
                ODC1.Open();

                OdbcCommand command = new OdbcCommand();
                command.Connection = ODC1;


                if (boolCREATE_AD_PR)
                {
                    OdbcCommand commandUnkCustomerUnkItem = new OdbcCommand("exec SP_CreateUnkCustomerUnkItem", ODC1);
                    commandUnkCustomerUnkItem.CommandTimeout = 0;
                    commandUnkCustomerUnkItem.ExecuteNonQuery();
                    txtToDt.WriteToLogFile("SP_CreateUnkCustomerUnkItem Successful --->> ", System.DateTime.Now.ToString());
                }

                // The link diffs run before the backfill and posting steps, each with the same
                // dd/MMM/yyyy invariant-culture date literal that PostData uses.
                command = new OdbcCommand("exec SP_CustomerLinkDiff '" + dtToday.ToString("dd/MMM/yyyy",
                                        CultureInfo.InvariantCulture) + "'", ODC1);
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("CustomerLink Diff Successful --->> ", System.DateTime.Now.ToString());

                command = new OdbcCommand("exec SP_ItemLinkDiff '" + dtToday.ToString("dd/MMM/yyyy",
                                        CultureInfo.InvariantCulture) + "'", ODC1);
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("ItemLink Diff Successful --->> ", System.DateTime.Now.ToString());

                DateTime InsertTime;

                InsertTime = System.DateTime.Now;

                // Backfills supplierlink from vw_LinkedPurchases rows whose supplierid is null,
                // mapping each distinct supplier code to the distributor's UnkSupplierId. This
                // query has no NOT IN check against existing supplierlink rows; only the null
                // supplierid filter limits it.
                command.CommandText = "insert into supplierlink (code,distributorid,name,InsertDate,InsertedDate,LastEditDate,targetid)" +
                                    "select distinct suppliercode,vw_LinkedPurchases.distributorid,'' as name, '1900-01-01'," +
                                    "'" + InsertTime.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                                    "'" + InsertTime.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                                    "PDistributor.UnkSupplierId as targetid from vw_LinkedPurchases,PDistributor where " +
                                    "supplierid is null and vw_LinkedPurchases.distributorid = PDistributor.DistributorId ";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("Supplierlink Query Successful --->> ", System.DateTime.Now.ToString());

                // The three posting procedures run in the order purchases, other transactions,
                // sales, each given the string 'true'.
                command.CommandText = "exec prPostLinkedPurchases 'true'";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("Posting Purchases 'true' Successful --->> ", System.DateTime.Now.ToString());

                command.CommandText = "exec prPostLinkedOtherTransaction 'true'";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("Posting OtherTransaction 'true' Successful --->> ", System.DateTime.Now.ToString());

                command.CommandText = "exec prPostLinkedSales 'true'";
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                txtToDt.WriteToLogFile("Posting Sales 'true' Successful --->> ", System.DateTime.Now.ToString());

                //==================Update HasTransaction flag starts=============
                string strUpdateFlag = "";
                // Types P and PC cover a SQL stored procedure and a CLR stored procedure, so
                // either form of prUpdateCustomerItemHasTransactionFlag counts as present.
                strUpdateFlag = "SELECT count(*) FROM sys.objects" +
                         " WHERE object_id = OBJECT_ID(N'[dbo].[prUpdateCustomerItemHasTransactionFlag]')" +
                         " AND type in (N'P', N'PC')";
                OdbcCommand ODCmdFlag = new OdbcCommand(strUpdateFlag, ODC1);
                int flagcexist = Convert.ToInt32(ODCmdFlag.ExecuteScalar());
                if (flagcexist > 0)
                {
                    // A failure here is logged and swallowed, so the connection is still closed
                    // after it.
                    try
                    {
                        strUpdateFlag = "exec prUpdateCustomerItemHasTransactionFlag";
                        OdbcCommand ODCmdUpdateFlag = new OdbcCommand(strUpdateFlag, ODC1);
                        ODCmdUpdateFlag.CommandTimeout = 0;
                        ODCmdUpdateFlag.ExecuteNonQuery();
                        txtToDt.WriteToLogFile("Completed Updating Has Transaction Flag ", System.DateTime.Now.ToString());
                    }
                    catch (Exception ex)
                    {
                        txtToDt.WriteToLogFile("WinAltaTec:StartProcess()," +
                                        "Error while executing prUpdateCustomerItemHasTransactionFlag procedure, Error:" + ex.Message, System.DateTime.Now.ToString());
                    }
                }
               //==================Update HasTransaction flag ends=============
                ODC1.Close();
            }
            catch (System.Threading.ThreadAbortException tae)
            {
                txtToDt.WriteToLogFile("PostDataDeleteInsert() failed ", tae.ToString());
            }
            catch (Exception e)
            {
                txtToDt.WriteToLogFile("PostDataDeleteInsert() failed ", e.ToString());
            }

        }

        /// <summary>
        /// Imports each file matching COMPANYALIAS_name_* from the inspected folder, using the
        /// distributor's file type and date format. Per file it optionally stores a date period,
        /// sends each line to a procedure and marks the period complete. For SALE files it updates
        /// the transfer code, then copies the file to the backup folder and deletes it. Errors are
        /// returned as FileName/Error rows, and an empty table means every file completed.
        /// dtTodayDate is not read; dtToday is used instead.
        /// </summary>
        public DataTable ImportADFile_New(string connectionstring, string Selection, string user, DateTime dtTodayDate)
        {
            OdbcConnection objConnection = new OdbcConnection(connectionstring);
            DataSet ds = new DataSet();
            OdbcCommand objCommand = new OdbcCommand();
            String txtFilenameFullPath = "";
            String txtFilenameOnly = "";
            String Load = "";
            String txtFilename = "";
            string txtFileType = "";
            // Each error adds a row here. A failing line can add two rows: one from the inner
            // catch and one from the per-file catch that receives the rethrow.
            DataTable dtImportErrors = new DataTable();
            dtImportErrors.Columns.Add("FileName");
            dtImportErrors.Columns.Add("Error");
            // Reset for each file. When set, it blocks the IsFileComplete update for that file.
            bool isImportError = false;
            bool boolFileHasData = false;
            string strDateFormat = string.Empty;

            try
            {

                // The parameter roles move here: user carries the file name segment and Selection
                // carries the distributor id (kept in Load). Both are then cleared, so the import
                // procedures receive an empty user and Selection is free to hold the record type.
                txtFilename = user;
                user = "";
                Load = Selection;
                Selection = "";
                if (strFolderPath !="") InspectedPath = strFolderPath;

                DirectoryInfo d = new DirectoryInfo(InspectedPath);
                String pattern = InspectedPath + "\\" + COMPANYALIAS + "_" + txtFilename + "_*.*";

                // For alias ABC and segment 123, the wildcard ABC_123_*.* matches files such as
                // ABC_123_SALE.txt.
                foreach (FileInfo file in d.GetFileSystemInfos(COMPANYALIAS + "_" + txtFilename + "_*.*"))
                {
                    isImportError = false;
                    boolFileHasData = false;
                    
                    txtToDt.WriteToLogFile("Import " + file.Name.ToString() + " Start Time", System.DateTime.Now.ToString());
                    DataSet dsFileType = new DataSet();

                    // The lookup is keyed on the distributor id in Load, so it returns the same
                    // rows for every file. Only the first row is used. With no rows, txtFileType
                    // and strDateFormat keep their previous values.
                    OdbcDataAdapter oDA = new OdbcDataAdapter("SELECT B.NAME,A.DateFormat FROM DistributorFileTypeSettings A, FileTypeMaster B WHERE A.FileType = B.ID AND A.DISTRIBUTORID=?", objConnection);
                    oDA.SelectCommand.Parameters.AddWithValue("?", Load);
                    oDA.Fill(dsFileType);

                    if (dsFileType.Tables[0].Rows.Count > 0)
                    {
                        txtFileType = dsFileType.Tables[0].Rows[0][0].ToString();
                        strDateFormat = dsFileType.Tables[0].Rows[0][1].ToString();
                    }

                    txtFilenameFullPath = InspectedPath + "\\" + file.Name.ToString();
                    // The record type is the text after the last underscore of the name without
                    // extension: ABC_123_SALE.txt becomes ABC_123_SALE, then SALE.
                    Selection = Path.GetFileNameWithoutExtension(txtFilenameFullPath);
                    Selection = Selection.Substring(Selection.LastIndexOf('_') + 1);

                    try
                    {
                        // A missing file returns immediately, skipping any files still left in the
                        // loop.
                        if (!File.Exists(txtFilenameFullPath))
                        {
                            return dtImportErrors;
                        }

                        StreamReader objStreamReader = File.OpenText(txtFilenameFullPath);
                        String ReadLine;
                        DateTime minimumDate = DateTime.Now;
                        DateTime maximumDate = DateTime.Now;
                        string dateToDate = "";


                        // Only these three types get the date pre-scan and the period reset.
                        // RETAILER and PRODUCT files go straight to the line import.
                        if (Selection == "SALE" || Selection == "PURCHASE" || Selection == "ADJUSTMENT")
                        {
                            while ((ReadLine = objStreamReader.ReadLine()) != null)
                            {
                                try
                                {
                                    // A line counts as data only if its trimmed text is longer
                                    // than 25 characters and has no DATERANGE marker, so shorter
                                    // lines never set boolFileHasData.
                                    if (ReadLine.Trim() != "" && ReadLine.Trim().Length>25 && !ReadLine.Contains("DATERANGE"))
                                    {
                                        boolFileHasData = true;
                                        String strTransactionDate;
                                        DateTime dtTransactionDate;

                                        // CSV rows are split on the quote-comma-quote sequence and
                                        // field index 1 holds the date; other rows take a
                                        // fixed-width date from characters 10 to 19. Leftover
                                        // quote characters are stripped before parsing.
                                        if (txtFileType.ToUpper() == "CSV")
                                        {
                                            String[] seperator = new String[] { "\",\"" };
                                            String[] texts = ReadLine.Split(seperator, StringSplitOptions.None);

                                            strTransactionDate = Convert.ToString(texts[1]);
                                        }
                                        else
                                            strTransactionDate = ReadLine.Substring(10, 10);

                                        strTransactionDate = strTransactionDate.Replace(@"""", string.Empty);

                                        // The date must match the distributor's stored format
                                        // exactly. A mismatch throws, and the catch below logs it,
                                        // adds an error row and rethrows, which abandons this
                                        // file.
                                        dtTransactionDate = DateTime.ParseExact(strTransactionDate, strDateFormat, CultureInfo.InvariantCulture);

                                        // dateToDate only marks that the first date was seen. The
                                        // first parsed date seeds both bounds, and later dates
                                        // widen them: lines dated the 3rd, 1st and 7th give a
                                        // minimum of the 1st and a maximum of the 7th.
                                        if (dateToDate == "")
                                        {
                                            dateToDate = dtTransactionDate.ToString();
                                            minimumDate = dtTransactionDate;
                                            maximumDate = dtTransactionDate;
                                        }
                                        else
                                        {
                                            if (minimumDate > dtTransactionDate)
                                            {
                                                minimumDate = dtTransactionDate;
                                            }
                                            if (maximumDate < dtTransactionDate)
                                            {
                                                maximumDate = dtTransactionDate;
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    dtImportErrors.Rows.Add(file.Name.ToString(), "Error While calculating date -- " + ex.Message);
                                    txtToDt.WriteToLogFile("Error while importing " + file.Name.ToString() + " while calculating date.", ex.Message);
                                    throw;
                                }
                            }

                            try
                            {
                                objConnection.Open();
                                // prDeleteUnlinkedSales runs both before and after the period row
                                // is replaced, with the same distributor and record type.
                                if (boolFileHasData)
                                {

                                    SetCommandText(objCommand, "exec prDeleteUnlinkedSales ?,?", Load, Selection);
                                    objCommand.Connection = objConnection;
                                    objCommand.CommandTimeout = 0;
                                    txtToDt.WriteToLogFile("command::", "Delete Unlinked " + Selection);
                                    objCommand.ExecuteNonQuery();

                                    //delete
                                    SetCommandText(objCommand, "Delete DistributorDeletePeriod where Distributorid=? and FileType = ?", Load, Selection);
                                    objCommand.Connection = objConnection;
                                    objCommand.CommandTimeout = 0;
                                    objCommand.ExecuteNonQuery();
                                    txtToDt.WriteToLogFile("command::", "Delete Query " + objCommand.CommandText);

                                    //insert
                                    SetCommandText(objCommand, "insert into DistributorDeletePeriod values (?,?,?,?,'false')", Load,
                                        minimumDate.ToString("dd/MMM/yyyy", CultureInfo.InvariantCulture), maximumDate.ToString("dd/MMM/yyyy", CultureInfo.InvariantCulture),
                                        Selection);
                                    objCommand.Connection = objConnection;
                                    objCommand.CommandTimeout = 0;
                                    objCommand.ExecuteNonQuery();
                                    txtToDt.WriteToLogFile("command::", "Insert Query " + objCommand.CommandText);

                                    SetCommandText(objCommand, "exec prDeleteUnlinkedSales ?,?", Load, Selection);
                                    objCommand.Connection = objConnection;
                                    objCommand.CommandTimeout = 0;
                                    txtToDt.WriteToLogFile("command::", "Delete Unlinked " + Selection);
                                    objCommand.ExecuteNonQuery();
                                }
                                else
                                    isImportError = true;

                                objConnection.Close();
                            }
                            catch (OdbcException ex1)
                            {
                                txtToDt.WriteToLogFile("Error While Deleting data For " + file.Name.ToString() + " File", ex1.Message);
                                dtImportErrors.Rows.Add(file.Name.ToString(), "Error While Deleting data For " + Selection + " File");
                                throw;
                            }
                            finally
                            {
                                if (objConnection.State == ConnectionState.Open) objConnection.Close();
                            }

                            // The scan consumed the reader, so the file is reopened and the import
                            // pass starts again from the first line.
                            objStreamReader.Close();
                            objStreamReader = File.OpenText(txtFilenameFullPath);

                        }

                        

                        // Counts only lines actually sent to a procedure; it is logged when the
                        // file finishes.
                        int intCounter = 0;
                        while ((ReadLine = objStreamReader.ReadLine()) != null)
                        {
                            try
                            {
                                // The connection is opened and closed around each line; the
                                // finally below closes it.
                                objConnection.Open();
                                objCommand.Connection = objConnection;
                                // Single quotes become backticks before the line is sent as a
                                // parameter.
                                if (ReadLine.IndexOf("'", 0) != -1)
                                {
                                    ReadLine = ReadLine.Replace("'", "`");
                                }
                                // Quoted CSV rows are rebuilt as plain comma text. A row
                                // "A","B","C" splits into "A, B, C"; joining with commas gives
                                // "A,B,C", (8 characters), and Substring(1, 5) leaves A,B,C.
                                if (ReadLine.IndexOf("\"", 0) != -1 && txtFileType.ToUpper() == "CSV")
                                {
                                    ReadLine = ReadLine.Trim();
                                    String[] seperator = new String[] { "\",\"" };
                                    String[] texts = ReadLine.Split(seperator, StringSplitOptions.None);
                                    ReadLine = "";
                                    for (int iCounter = 0; iCounter < texts.Length; iCounter++)
                                    {
                                        ReadLine = ReadLine + texts[iCounter].ToString() + ",";
                                    }
                                    ReadLine = ReadLine.Trim().Substring(1, ReadLine.Length - 3);
                                }

                                // DATERANGE lines are skipped for every type. No length filter
                                // applies here, so short and blank lines are still sent.
                                if (!ReadLine.Contains("DATERANGE"))
                                {
                                    if (Selection == "RETAILER")
                                    {
                                        SetCommandText(objCommand, "prDistributorsCustomer ?,?", ReadLine, Load);
                                    }
                                    else if (Selection == "PRODUCT")
                                    {
                                        SetCommandText(objCommand, "exec prDistributorsItem ?,?", ReadLine, Load);
                                    }
                                    else if (Selection == "PURCHASE")
                                    {
                                        // user is already empty at this point, so the third
                                        // argument is always an empty string.
                                        SetCommandText(objCommand, "exec prImportPurchase ?,?,?", ReadLine, Load, user);
                                    }
                                    else if (Selection == "SALE")
                                    {
                                        SetCommandText(objCommand, "exec prImportSales ?,?,?", ReadLine, Load, user);
                                    }
                                    else if (Selection == "ADJUSTMENT")
                                    {
                                        SetCommandText(objCommand, "exec prImportOtherTransaction ?,?,?", ReadLine, Load, user);
                                    }

                                    objCommand.CommandTimeout = 0;
                                    objCommand.ExecuteNonQuery();
                                    intCounter++;
                                }

                            }
                            catch (OdbcException ex)
                            {
                                // On a failing line, the IMPORTERROR row in SETTINGS is set to
                                // '0', the line is logged and the exception is rethrown. The rest
                                // of the file is then skipped: no completion flag, no backup copy,
                                // no delete. The connection is still open here because the finally
                                // runs after this catch.
                                OdbcCommand objcmdImport = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTERROR'", objConnection);
                                objcmdImport.ExecuteNonQuery();
                                dtImportErrors.Rows.Add(file.Name.ToString(), "Error while importing " + file.Name.ToString() + " for Line --" + ReadLine + "--");
                                txtToDt.WriteToLogFile("Error while importing " + file.Name.ToString() + " for Line ---" + ReadLine + "---", ex.Message);
                                isImportError = true;
                                throw;
                            }
                            catch (Exception ex1)
                            {
                                OdbcCommand objcmdImport = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTERROR'", objConnection);
                                objcmdImport.ExecuteNonQuery();
                                dtImportErrors.Rows.Add(file.Name.ToString(), "Error while importing " + file.Name.ToString() + " for Line --" + ReadLine + "--");
                                txtToDt.WriteToLogFile("Error while importing " + file.Name.ToString() + " for Line ---" + ReadLine + "---", ex1.Message);
                                isImportError = true;
                                throw;
                            }
                            finally
                            {
                                if (objConnection.State == ConnectionState.Open) objConnection.Close();
                            }
                        }
                        objStreamReader.Close();

                        // Only a file with no import error gets its DistributorDeletePeriod row
                        // marked complete.
                        if (objConnection.State == ConnectionState.Closed) objConnection.Open();

                            if (!isImportError)
                            {
                                SetCommandText(objCommand, "Update DistributorDeletePeriod set IsFileComplete='true' where Distributorid=?"
                                    + " and FileType = ?", Load, Selection);
                                objCommand.Connection = objConnection;
                                objCommand.CommandTimeout = 0;
                                objCommand.ExecuteNonQuery();
                            }

                            if (objConnection.State == ConnectionState.Open) objConnection.Close();
                            // For SALE files, DISTRIBUTORMASTER.TRANSFERCODE for this distributor
                            // is set to dtToday as dd-MM-yyyy. No culture argument is given, so
                            // the current culture is used.
                            if (Selection.StartsWith("SALE"))
                            {
                                if (objConnection.State == ConnectionState.Closed) objConnection.Open();
                                OdbcCommand objCommandTransferDate = new OdbcCommand("UPDATE DISTRIBUTORMASTER SET TRANSFERCODE=? WHERE ID=?", objConnection);
                                objCommandTransferDate.Parameters.AddWithValue("?", dtToday.ToString("dd-MM-yyyy"));
                                objCommandTransferDate.Parameters.AddWithValue("?", Load);
                                objCommandTransferDate.ExecuteNonQuery();
                            }
                            // The backup copy overwrites an existing file of the same name, and
                            // the source is deleted only after the copy succeeds.
                            File.Copy(txtFilenameFullPath, OldBackupTxtPath + "\\" + COMPANYALIAS + "_" + txtFilename + "_" + Selection + file.Extension, true);
                            File.Delete(txtFilenameFullPath);

                        txtToDt.WriteToLogFile("Count::", Selection + ":" + intCounter.ToString());
                        txtToDt.WriteToLogFile("Import " + file.Name.ToString() + " End Time", System.DateTime.Now.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Catches any failure inside one file, so the loop goes on to the next
                        // matching file.
                        txtToDt.WriteToLogFile("Error While Importing " + file.Name.ToString() + " File", ex.Message);
                        dtImportErrors.Rows.Add(file.Name.ToString(), "Error while importing " + file.Name.ToString() + " File " + ex.Message + "--");
                    }
                }


            }
            catch (Exception ex)
            {
                // The error row names the file from Selection as it stood at the failure, with a
                // .txt extension.
                txtToDt.WriteToLogFile("Import(NEW) The process failed: {0}", ex.ToString());
                dtImportErrors.Rows.Add(COMPANYALIAS + "_" + txtFilename + "_" + Selection + ".txt", "Import(NEW) The process failed:");               
            }
            finally
            {
                // Closes the connection if any path above left it open.
                if (objConnection.State == ConnectionState.Open) objConnection.Close();
            }

            return dtImportErrors;
        }

        /// <summary>
        /// Replaces the command's text and parameters. Clearing stops values from an earlier call
        /// from piling up. ODBC binds ? markers by position and ignores the parameter names, so the
        /// values must come in the same order as the markers.
        /// </summary>
        private static void SetCommandText(OdbcCommand command, string commandText, params object[] values)
        {
            command.CommandText = commandText;
            command.Parameters.Clear();
            foreach (object value in values)
            {
                command.Parameters.AddWithValue("?", value);
            }
        }

        /// <summary>
        /// Lazily yields each calendar day from from to thru inclusive, with the time parts
        /// dropped. A range from the 1st to the 3rd gives three days, and a thru earlier than from
        /// gives none.
        /// </summary>
        private IEnumerable<DateTime> eachDay(DateTime from, DateTime thru)
        {
            for (DateTime day = from.Date; day.Date <= thru.Date; day = day.AddDays(1))
                yield return day;
        }
    }
}
