/*
 * Loads distributor data files from the drop folder into SQL Server. After the first file for a
 * key, it sends only the rows that changed. Each file name gives a type, a distributor id, a date
 * and a hash; ODBC lookups give the distributor's format and extension, and SPLITFILEINFO keeps
 * the last hash for each key. A key with no record is loaded whole and then recorded, unless
 * firstSplitImport is set. A changed hash flags its record 'False', which leads to comparing the
 * file with its backed-up predecessor, loading the added and removed rows, and storing the new
 * hash. Processed files are moved into backupFilePath.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Data.Odbc;
using Microsoft.Win32;

namespace AltaTec
{
    public partial class AltaTecClass
    {
        #region "ImportInFile"
        /// <summary>
        /// Selection is either empty or a two-letter type prefix, and inside the loop it is reused
        /// as the current file's type. connectionstring opens the ODBC connection that carries
        /// every lookup and every SPLITFILEINFO write, while the bulk loads use the
        /// SqlConnectionString app setting instead. Files are handled one at a time, in the order
        /// GetFileSystemInfos returns them. A failure in one file is logged and the next file is
        /// tried, but the early return inside the difference import stops the whole call.
        /// </summary>
        public void ImportINFile(string connectionstring, string Selection, string user)
        {
            // BACKUPTXTPATH is where the previous copy of each file is looked up for comparison.
            DirectoryInfo prevImportBackupFilePath = new DirectoryInfo(myPath + @"\BACKUPTXTPATH");
		    // PRIMARYBACKUP is created up front because a later step may copy into it.
		    if (!Directory.Exists(myPath + @"//PRIMARYBACKUP")) 
            {
	            Directory.CreateDirectory(myPath + @"//PRIMARYBACKUP");
            }
            // oldHash, like name, erpCode and fileExtension, is declared outside the loop. A file
            // that finds no SPLITFILEINFO record therefore sees whatever value an earlier file
            // left behind. oldHash is read in three places: the flagging update, the IMPORTFLAG
            // lookup and the final hash comparison that decides whether the record gets the new
            // hash.
            string oldHash = "";
            // name first holds a wildcard pattern for the previous copy of the current file. It is
            // then overwritten with the actual name of the matched backup file, and that name is
            // used both for the BeforeImportBackup copy and for deleting the old copy from
            // backupFilePath after the new file is moved in.
            string name = null;
            string errorString = "";
            string errDetails1 = "";
            string erpCode = "";
            // fileType is cleared for each file before its lookup, but fileExtension is only
            // overwritten when a setting is found. A distributor with no extension setting
            // therefore builds its backup search pattern with the extension of an earlier file in
            // the same run, or with an empty extension if no earlier file set one.
            string fileType = "";
            string fileExtension = "";
	        string[] tokens;
            // Each bulk load opens its own SQL Server connection from this connection string,
            // separate from the ODBC connection used for SPLITFILEINFO. A bulk load and the record
            // updates around it are therefore not in one transaction. If a later step fails, the
            // rows already written stay in their tables.
            string SQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"].ToString();
            // This one ODBC connection is shared by every lookup, update and delete in the run and
            // is opened only once. A connection that drops partway through makes each later
            // command fail, and those failures are then handled per file by the catches below.
            OdbcConnection con = new OdbcConnection();
            con.ConnectionString = connectionstring;
            // The connection is opened before the try block. The finally block closes it on every
            // exit, including the early return.
            con.Open();
            // myCmd is replaced by a new command for most lookups, but it is reused with its text
            // changed for the updates and deletes. Each reuse must clear the old parameters before
            // adding new ones, because ODBC fills the ? markers by position and ignores parameter
            // names.
            OdbcCommand myCmd = new OdbcCommand();
            myCmd.Connection = con;
            DateTime d1 = new DateTime();
            DateTime d2 = new DateTime();
            DateTime d3 = new DateTime();
            DateTime d4 = new DateTime();
            // Writes a marker to the log file so that each run's entries can be told apart from
            // the previous run's.
            txtToDt.WriteToLogFile("ImportINFile ", "");
            try
            {
                // filePath below is built as receivedFilesPath followed directly by the file name,
                // with no separator added, so receivedFilesPath has to end with a path separator
                // for the paths to resolve.
                DirectoryInfo directory1 = new DirectoryInfo(receivedFilesPath);
            // An empty Selection scans every file, with the pattern "*.*". A type such as "IN"
            // becomes "IN_*.*", which limits the scan to files of that type.
            if (Selection == "")
                Selection = "*.";
            else
                Selection = Selection + "_*.";
                // GetFileSystemInfos builds its array once, before the first iteration. Files
                // moved into backup or deleted during the loop therefore do not change which
                // entries are visited, and a file that arrives during the run waits for the next
                // call.
                foreach (FileInfo fileinfo1 in directory1.GetFileSystemInfos(Selection + "*"))
                {
                    // All the work for one file runs inside this try. A bad name, a failed lookup
                    // or a failed first import is logged by the catch at the end of the loop, the
                    // file stays where it is, and the next file is tried.
                    try
                    {
                        // schema.ini sits in the drop folder for the text driver. It does not
                        // follow the data file name format, so it must be skipped.
                        if (fileinfo1.Name != "schema.ini")
                        {
                            // Data file names are split on '_' into type, distributor id, date and
                            // hash, as in "IN_123_yyyyMMdd_<hash>". A name with fewer than four
                            // parts, or with a date part shorter than eight characters, throws
                            // here, and the per-file catch below logs it and moves on to the next
                            // file.
                            tokens = fileinfo1.Name.Split('_');
                            // myHash is reset for each file. If the fourth name part is shorter
                            // than 32 characters, Substring throws ArgumentOutOfRangeException, so
                            // the file is skipped by the per-file catch and left in the drop
                            // folder for a later run.
                            string myHash = "";
                            // The distributor id in the file name is unpadded, but the tables are
                            // keyed on a 15-character zero-padded id. For example, "123" becomes
                            // "000000000000123", which is twelve zeros and then the three digits.
                            string id = tokens[1].PadLeft(15, '0');
                            // The date is built as "yyyy,MM,dd" and parsed again with
                            // DateTime.Parse for the DATE values written below. The parse
                            // therefore depends on the current culture accepting that form.
                            string date = tokens[2].Substring(0, 4) + "," + tokens[2].Substring(4, 2) + "," + tokens[2].Substring(6, 2);
                            // A date part that is not a valid calendar date throws here, and the
                            // file is skipped by the per-file catch.
                            DateTime actualDate = new DateTime(int.Parse(tokens[2].Substring(0, 4)), int.Parse(tokens[2].Substring(4, 2)), int.Parse(tokens[2].Substring(6, 2)));
                            // Only the first 32 characters after the third underscore are kept as
                            // the file's hash. Anything after them in that part, such as the
                            // extension, is ignored. This value is what decides whether a file has
                            // changed since the last import.
                            myHash = tokens[3].Substring(0, 32);
                            // From here on, Selection holds the two-letter file type, such as
                            // "IN", "DN" or "AD", and no longer the search pattern. The pattern
                            // was already used when the foreach loop was set up, so this
                            // reassignment does not change which files are visited.
                            Selection = fileinfo1.Name.Substring(0, 2);
		                    // ExecuteScalar returns the first column of the first row, or null
		                    // when the query returns no row. The checks below treat null the same
		                    // as a database NULL, so a distributor that is missing from
		                    // PDISTRIBUTOR is not an error here.
		                    myCmd = new OdbcCommand("SELECT ERPCODE FROM PDISTRIBUTOR WHERE DISTRIBUTORID = ?", con);
                            myCmd.Parameters.AddWithValue("@id", id);
		                    Object objerpcode = myCmd.ExecuteScalar();
		                    // erpCode keeps its previous value when this distributor has none. It
		                    // is used only to name the debug output files.
		                    if (objerpcode != null && objerpcode != DBNull.Value) 
                            {
                                erpCode = objerpcode.ToString();
		                    }
                            // strDistDateFormat is only overwritten when a format is found. A
                            // distributor without its own format is therefore read with the format
                            // set for an earlier file in the run, or with whatever the field held
                            // before the call.
                            myCmd = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = ?", con);
                            myCmd.Parameters.AddWithValue("@id", id);
						    Object objdatefrmt = myCmd.ExecuteScalar();
						    // Any date format found is passed on to the converter, which uses it
						    // to read this distributor's files.
						    if (objdatefrmt != null && objdatefrmt != DBNull.Value)
						    {
						        strDistDateFormat = objdatefrmt.ToString();
						        // The converter keeps its own copy of the date format, so both
						        // fields are set here, before any of the converter's readers run
						        // for this file.
						        txtToDt.strDistDateFormat = strDistDateFormat;
						    }
                            // The file format, TXT or CSV, chooses the reader used below. Any
                            // other value loads nothing.
                            myCmd = new OdbcCommand("select controlid from FileTypeMaster where ID = (select FileType from DistributorFileTypeSettings where DistributorId= ?)",con);
                            myCmd.Parameters.AddWithValue("@id", id);
				            // fileType is cleared for each file. A distributor with no FileType
				            // setting then matches neither TXT nor CSV, and on a first import
				            // dt_cur stays the new empty table, so only the hash gets recorded.
				            fileType = "";
				            Object objfiletype = myCmd.ExecuteScalar();
				            if (objfiletype != null && objfiletype != DBNull.Value) 
                            {
				                fileType = objfiletype.ToString();
				            }

                            // The extension is resolved through FileTypeMaster in the same way as
                            // the format. It is used only to build the search pattern for the
                            // previous copy in the difference import, not to pick a reader.
                            myCmd = new OdbcCommand("select controlid from FileTypeMaster where ID = (select FileExtension from DistributorFileTypeSettings where DistributorId= ?)",con);
                            myCmd.Parameters.AddWithValue("@id", id);
                            Object objfileextn = myCmd.ExecuteScalar();
                            if (objfileextn != null && objfileextn != DBNull.Value) 
                            {
                                    fileExtension = objfileextn.ToString();
                            }
                            // filePath is the full path of the current file in the drop folder. It
                            // is the source of the move into backup and the target of the deletion
                            // at the end of the loop.
                            string filePath = receivedFilesPath + fileinfo1.Name.ToString();
                            // updateFilePath stays empty unless a previous copy is found for a
                            // file other than closing stock. File.Exists returns false for an
                            // empty path, so in that case the BeforeImportBackup copy is skipped.
                            string updateFilePath = "";
                            // importFlag starts false and is set only when an IMPORTFLAG record is
                            // read. When a record is found with the flag false, the deletion at
                            // the end of the loop keeps the file in the drop folder.
                            bool importFlag = false;
                            // Customer (AD), outstanding (OS), item (PR) and closing stock (CL)
                            // files keep one SPLITFILEINFO record per distributor and type,
                            // whatever their date. Every other type keeps one record per
                            // distributor, type and file date. The same four-type split is
                            // repeated in every SPLITFILEINFO query below, so all of those queries
                            // must stay in step.
                            if ((Selection == "AD") || (Selection == "OS") || (Selection == "PR") || (Selection == "CL"))
                                myCmd = new OdbcCommand("SELECT HASHCODE FROM SPLITFILEINFO WHERE DISTRIBUTOR = ? and FILETYPE = ?", con);
                            else
                                myCmd = new OdbcCommand("SELECT HASHCODE FROM SPLITFILEINFO WHERE DISTRIBUTOR = ? and FILETYPE = ? and DATE = '" + (actualDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)) + "'", con);
                            // With InvariantCulture, the '/' in "yyyy/MM/dd" stays a slash, so the
                            // DATE literal has the same form on any machine. The two parameters
                            // fill the ? markers in order, DISTRIBUTOR and then FILETYPE, so their
                            // order here must follow the query text.
                            myCmd.Parameters.AddWithValue("@id", id);
                            myCmd.Parameters.AddWithValue("@fileType", Selection);
                           
                            // A null result means there is no record for this key, and the file
                            // goes down the first-import branch. A non-null result is compared
                            // with the file's own hash.
                            Object storedHash = myCmd.ExecuteScalar();
                            // A record already exists for this key. If the stored hash differs
                            // from the file's hash, the record is flagged 'False', which makes the
                            // IMPORTFLAG check further down do a difference import against the
                            // previous file. If the hashes match, the flag stays 'True', nothing
                            // is loaded, and the file is only deleted at the end of the loop.
                            if (storedHash != null && storedHash != DBNull.Value)
                            {
                                oldHash = storedHash.ToString();
                                if (oldHash != myHash)
                                {
                                    string query = "";
                                    if ((Selection == "AD") || (Selection == "OS") || (Selection == "PR") || (Selection == "CL"))
                                        query = "update SPLITFILEINFO set IMPORTFLAG = 'False' where DISTRIBUTOR = ? and FILETYPE = ? and HASHCODE = ?";
                                    else
                                        query = "update SPLITFILEINFO set IMPORTFLAG = 'False' where DISTRIBUTOR = ? and FILETYPE = ? and DATE = '" + (DateTime.Parse(date).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)) + "' and HASHCODE = ?";
                                       // The command still carries the two parameters from the
                                       // SELECT. Clearing them lets the three added here line up
                                       // with the three ? markers. The HASHCODE condition limits
                                       // the update to the record that holds the old hash.
                                       myCmd.Connection = con;
                                        myCmd.CommandText = query;
                                        myCmd.Parameters.Clear();
                                        myCmd.Parameters.AddWithValue("@id", id);
                                        myCmd.Parameters.AddWithValue("@fileType", Selection);
                                        myCmd.Parameters.AddWithValue("@hash", oldHash);

                                        // Only the flag changes here. The stored hash keeps its
                                        // old value until the difference import finishes, so the
                                        // IMPORTFLAG lookup below, which filters on oldHash, can
                                        // still find this record.
                                        myCmd.ExecuteNonQuery();
                                }
                            }
                            else
                            {
                                // No record exists yet, so this is the first file for this key.
                                // When firstSplitImport is set, the rows are not loaded, but the
                                // hash is still recorded and the file is still moved to backup.
                                // That run therefore only sets the baseline that later files are
                                // compared against.
                                if (!firstSplitImport)
                                {
                                    // dt_cur, dt_prev, dt_insert and dt_delete are fields rather
                                    // than locals. After the call they hold the tables of the last
                                    // file processed, and each step below replaces them rather
                                    // than clearing them.
                                    dt_cur = new DataTable();
                                    // ToUpper makes the format comparison case-insensitive, so a
                                    // setting of "txt" or "Txt" picks this reader just as "TXT"
                                    // does.
                                    if (fileType.ToUpper() == "TXT")
                                    {
                                        // Selection is exactly the first two characters of the
                                        // file name, so each StartsWith test here works as an
                                        // equality check. Sales (IN) and other transaction (OT)
                                        // files share one layout description.
                                        if (Selection.StartsWith("IN") || Selection.StartsWith("OT"))
                                        {
                                            txtToDt.iniFileCreationIN(receivedFilesPath, fileinfo1.Name.ToString());
                                        }
                                        else if (Selection.StartsWith("DN"))
                                        {
                                            txtToDt.iniFileCreationDN(receivedFilesPath, fileinfo1.Name.ToString());
                                        }
                                        else if (Selection.StartsWith("AD"))
                                        {
                                            txtToDt.iniFileCreationAD(receivedFilesPath, fileinfo1.Name.ToString());
                                        }
                                        else if (Selection.StartsWith("PR"))
                                        {
                                            txtToDt.iniFileCreationPR(receivedFilesPath, fileinfo1.Name.ToString());
                                        }
                                        else if (Selection.StartsWith("SU"))
                                        {
                                            txtToDt.iniFileCreationSU(receivedFilesPath, fileinfo1.Name.ToString());
                                        }
                                        else if (Selection.StartsWith("BL"))
                                        {
                                            txtToDt.iniFileCreationBILL(receivedFilesPath, fileinfo1.Name.ToString());
                                        }
                                        else if (Selection.StartsWith("OS"))
                                        {

                                            txtToDt.iniFileCreationOS(receivedFilesPath, fileinfo1.Name.ToString());
                                        }
                                        else if (Selection.StartsWith("CL"))
                                        {
                                            txtToDt.iniFileCreationCL(receivedFilesPath, fileinfo1.Name.ToString());
                                        }
                                        else if (Selection.StartsWith("RT"))
                                        {
                                            txtToDt.iniFileCreationRT(receivedFilesPath, fileinfo1.Name.ToString());
                                        }
                                        else if (Selection.StartsWith("PR"))
                                        {
                                            txtToDt.iniFileCreationPR(receivedFilesPath, fileinfo1.Name.ToString());
                                        }
                                        // A TXT file whose type matches none of the tests above,
                                        // such as a company purchase (CP) file, gets no
                                        // iniFileCreation call before it is read.
                                        dt_cur = new DataTable();
                                        // The converter writes the ini description for the file
                                        // first, then reads the file through it into dt_cur.
                                        dt_cur = txtToDt.returnTableImporting(receivedFilesPath, fileinfo1.Name.ToString(), id, Selection);
                                    }
                                    else if (fileType.ToUpper() == "CSV")
                                    {
                                        if (Selection.StartsWith("IN") || Selection.StartsWith("OT"))
                                        {
                                            // The CSV layout calls take FIELDSEPARATOR, while the
                                            // reader further down uses COLUMNSEPARATOR through
                                            // txtToDt.delimiter. The two are separate class fields
                                            // and each must suit the distributor's files.
                                            txtToDt.iniFileCreationINCSVImport(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                        }
                                        else if (Selection.StartsWith("DN"))
                                        {
                                            txtToDt.iniFileCreationDNCSVImport(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                        }
                                        else if (Selection.StartsWith("AD"))
                                        {
                                            txtToDt.iniFileCreationADCSVImport(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);

                                        }
                                        else if (Selection.StartsWith("PR"))
                                        {
                                            txtToDt.iniFileCreationPRCSVImport(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                        }
                                        else if (Selection.StartsWith("SU"))
                                        {
                                            txtToDt.iniFileCreationSUCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);


                                        }
                                        else if (Selection.StartsWith("BL"))
                                        {
                                            txtToDt.iniFileCreationBILLCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);

                                        }

                                        else if (Selection.StartsWith("OS"))
                                        {
                                            txtToDt.iniFileCreationOSCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                        }
                                        else if (Selection.StartsWith("CL"))
                                        {
                                            // Closing stock CSV files come in two layouts, chosen
                                            // by the ClosingStockFileFormat setting.
                                            if (ClosingStockFileFormat.ToUpper().Equals("FORMAT2"))
                                                txtToDt.iniFileCreationCLCSVFormat2(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                            else
                                                txtToDt.iniFileCreationCLCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                        }
                                        else if (Selection.StartsWith("RT"))
                                        {
                                            txtToDt.iniFileCreationRTCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                        }
                                        else if (Selection.StartsWith("PR"))
                                        {
                                            txtToDt.iniFileCreationPRCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                        }
                                        else if (Selection.StartsWith("CP"))
                                        {
                                            // Company purchase (CP) files have a layout step only
                                            // in CSV form; there is no CP case in the TXT chain
                                            // above.
                                            txtToDt.iniFileCreationCDNCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                        }
                                        // The column separator must be set before
                                        // ReadCSVToTableImporting runs.
                                        txtToDt.delimiter = COLUMNSEPARATOR;
                                        dt_cur = new DataTable();
                                        dt_cur = txtToDt.ReadCSVToTableImporting(receivedFilesPath, fileinfo1.Name.ToString(), Selection, id);
                                    }

                                    // An empty file loads nothing, but its hash is still recorded
                                    // below.
                                    if (dt_cur.Rows.Count > 0)
                                    {
                                        // Only a non-empty table reaches this point. The bulk copy
                                        // writes to whichever table the chain below picks. A type
                                        // missing from the chain leaves DestinationTableName
                                        // unset, WriteToServer then throws, and the per-file catch
                                        // logs the error.
                                        SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                        // Setting BatchSize to the row count sends the table as a
                                        // single batch. For example, 1,200 rows give a BatchSize
                                        // of 1200 and one batch.
                                        bulkCopy.BatchSize = dt_cur.Rows.Count;
                                        if (Selection.StartsWith("IN"))
                                        {
                                            // Sales, purchase and other transaction rows are
                                            // appended to their tables. Nothing is cleared first,
                                            // unlike the customer and item staging tables.
                                            bulkCopy.DestinationTableName = "dbo.unlinkedsales";
                                            txtToDt.WriteToLogFile("Import IN File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                        }
                                        else if (Selection.StartsWith("DN"))
                                        {
                                            bulkCopy.DestinationTableName = "dbo.unlinkedpurchases";
                                            txtToDt.WriteToLogFile("Import DN File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                        }
                                        else if (Selection.StartsWith("OT"))
                                        {
                                            bulkCopy.DestinationTableName = "dbo.unlinkedothertransaction";
                                            txtToDt.WriteToLogFile("Import OT File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                        }
                                       else if (Selection.StartsWith("AD"))
                                        {

                                            // This clears the staging rows for this distributor
                                            // only, so that the table ends up holding just this
                                            // file. A CommandTimeout of 0 means the delete has no
                                            // time limit.
                                            myCmd.CommandText = "delete from DISTRIBUTORSCUSTOMERMASTER_BULKINSERT where  distributorid = ?";
                                            // The parameters are cleared because myCmd still holds
                                            // the two from the SPLITFILEINFO lookup. Without
                                            // clearing them, the id would land in the wrong
                                            // position.
                                            myCmd.Parameters.Clear();
                                            myCmd.Parameters.AddWithValue("@id", id);
                                            myCmd.Connection = con;
                                            myCmd.CommandTimeout = 0;
                                            myCmd.ExecuteNonQuery();
                                            bulkCopy.DestinationTableName = "dbo.DISTRIBUTORSCUSTOMERMASTER_BULKINSERT";
                                            txtToDt.WriteToLogFile("Import AD File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                            // Every row is stamped with the same run time,
                                            // dtToday.
                                            for (int i = 0; i < dt_cur.Rows.Count; i++)
                                                dt_cur.Rows[i]["InsertDate"] = dtToday;
                                        }
                                        else if (Selection.StartsWith("PR"))
                                        {

                                            // Item files go through the same clear-then-load steps
                                            // as customer files, but on the item staging table,
                                            // and they are stamped with the same run time.
                                            myCmd.CommandText = "delete from DISTRIBUTORSITEMMASTER_BULKINSERT where  distributorid = ?";
                                            myCmd.Parameters.Clear();
                                            myCmd.Parameters.AddWithValue("@id", id);
                                            myCmd.Connection = con;
                                            myCmd.CommandTimeout = 0;
                                            myCmd.ExecuteNonQuery();
                                            bulkCopy.DestinationTableName = "dbo.DISTRIBUTORSITEMMASTER_BULKINSERT";
                                            txtToDt.WriteToLogFile("Import PR File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                            for (int i = 0; i < dt_cur.Rows.Count; i++)
                                                dt_cur.Rows[i]["InsertDate"] = dtToday;
                                        }
                                        else if (Selection.StartsWith("SU"))
                                        {
                                            // Supplier rows are appended as read, with no
                                            // timestamp column set and no log line written.
                                            bulkCopy.DestinationTableName = "dbo.DISTRIBUTORSSUPPLIERMASTER";

                                        }
                                        else if (Selection.StartsWith("BL"))
                                        {
                                            // Bill rows take the run time in their TimeStamp
                                            // column rather than in InsertDate.
                                            bulkCopy.DestinationTableName = "dbo.TorrarixBillingDetails";
                                            for (int i = 0; i < dt_cur.Rows.Count; i++)
                                                dt_cur.Rows[i]["TimeStamp"] = dtToday;
                                            txtToDt.WriteToLogFile("Import BILL File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());

                                        }
                                        else if (Selection.StartsWith("OS"))
                                        {
                                            // Outstanding rows are stamped with the run time in
                                            // InsertDate before they are loaded.
                                            bulkCopy.DestinationTableName = "dbo.TorrarixOutstanding";
                                            for (int i = 0; i < dt_cur.Rows.Count; i++)
                                                dt_cur.Rows[i]["InsertDate"] = dtToday;
                                            txtToDt.WriteToLogFile("Import BILL File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                        }
                                        else if (Selection.StartsWith("CL"))
                                        {
                                            // Closing stock rows are loaded exactly as the reader
                                            // produced them, with no stamping.
                                            bulkCopy.DestinationTableName = "dbo.UnlinkedClosingStock";
                                            txtToDt.WriteToLogFile("Import ClosingStock File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                        }
                                        else if (Selection.StartsWith("RT"))
                                        {
                                            bulkCopy.DestinationTableName = "dbo.TorrarixSalesReturn";
                                            txtToDt.WriteToLogFile("Import SalesReturn File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                        }
                                        else if (Selection.StartsWith("CP"))
                                        {
                                            bulkCopy.DestinationTableName = "dbo.unlinkedcompanypurchases";
                                            txtToDt.WriteToLogFile("Import CP File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                        }
                                        // A BulkCopyTimeout of 0 lets the bulk load run without a
                                        // time limit.
                                        bulkCopy.BulkCopyTimeout = 0;
                                            // If this write fails, the SPLITFILEINFO insert below
                                            // never runs and the file is not moved. The next run
                                            // then finds no record for the key and treats the file
                                            // as new again.
                                            bulkCopy.WriteToServer(dt_cur);
                                            txtToDt.WriteToLogFile("NO Previous File For Distributor " + id, "Insert Count::" + dt_cur.Rows.Count.ToString());
                                        // Only sales files produce debug output, and only when
                                        // debugMode is set, so the other types have no file-level
                                        // record of what was loaded.
                                        if (Selection.StartsWith("IN"))
                                        {
                                            if (debugMode)
                                            {
                                                if (!Directory.Exists(myPath + "//DebugMode"))
                                                {
                                                    Directory.CreateDirectory(myPath + "//DebugMode");
                                                }
                                                // In debug mode the loaded sales rows are written
                                                // out as a file named
                                                // "<erpCode>_INSERT_<yyyyMMdd>_<time without
                                                // colons>.<True|False>". The extension is the
                                                // firstSplitImport flag.
                                                WriteDtToTextFile(dt_cur, myPath + "//DebugMode//" + erpCode + "_INSERT_" + actualDate.Date.ToString("yyyyMMdd") + "_" + DateTime.Now.ToLongTimeString().Replace(":", "") + "." + firstSplitImport.ToString());
                                                txtToDt.WriteToLogFile("For Distributor " + erpCode, ", Insert File: " + erpCode + "_INSERT_" + actualDate.Date.ToString("yyyyMMdd") + "_" + DateTime.Now.ToLongTimeString().Replace(":", "") + "." + firstSplitImport.ToString());
                                            }
                                        }
                                    }
                                }

                                // The values are positional and cover all eleven columns, so their
                                // order must match the SPLITFILEINFO column order. The new record
                                // starts with IMPORTFLAG 'True', so a file with the same hash is
                                // skipped on later runs.
                                string query = "insert into SPLITFILEINFO values(?,?,'" + (DateTime.Parse(date).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)) + "',?,'True','" + dtToday.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "',null,null,null,null,null)";
                                // The three parameters fill the ? markers in order: distributor
                                // id, file type, then hash. The date and the run timestamp are not
                                // parameters; they are written into the statement text as
                                // invariant-culture literals.
                                myCmd.Connection = con;
                                myCmd.CommandText = query;
                                myCmd.Parameters.Clear();
                                myCmd.Parameters.AddWithValue("@id", id);
                                myCmd.Parameters.AddWithValue("@fileType", Selection);
                                myCmd.Parameters.AddWithValue("@hash", myHash);
                                // After this insert the key has a record. A later file for the
                                // same key with a different hash takes the flagging path instead
                                // of this one.
                                myCmd.ExecuteNonQuery();

                                // SQL Server date style 106 gives "dd mon yyyy". With spaces
                                // replaced by '/', TRANSFERCODE holds the form "dd/mon/yyyy".
                                OdbcCommand myCmd2 = new OdbcCommand("UPDATE DISTRIBUTORMASTER SET TRANSFERCODE=replace(convert(NVARCHAR, getdate(), 106), ' ', '/') WHERE ID=?", con);
                                // TRANSFERCODE is stamped with the server's current date whenever
                                // a file is registered here or a difference import finishes
                                // further down.
                                myCmd2.Parameters.AddWithValue("@id", id);
		                        myCmd2.ExecuteNonQuery();

                                // The processed file is moved into backupFilePath, so it is no
                                // longer in the drop folder when the loop's final deletion runs.
                                DirectoryInfo dbbackfolder = new DirectoryInfo(backupFilePath);
                                string dbbacksearchfilename = fileinfo1.Name.ToString();
                                // GetFiles with the plain file name as its pattern matches only
                                // the file with exactly that name, because file names cannot
                                // contain the wildcard characters.
                                FileInfo[] dbfiles = dbbackfolder.GetFiles(dbbacksearchfilename);
                                // File.Move throws if the destination already exists, so any older
                                // copy with the same name is removed first.
                                if ((dbfiles.Length != 0)) 
                                {
                                File.Delete(backupFilePath + @"\" + dbfiles[0].Name);
                                }
                                File.Move(filePath, backupFilePath + @"\" +fileinfo1.Name.ToString());
                                // After the move the source file is gone, so this call finds
                                // nothing to delete.
                                File.Delete(filePath);


                            }
                           	// This check runs for every file, including one that was just
                           	// registered above. It is filtered on oldHash, which is declared
                           	// outside the loop and so keeps the value from an earlier file in the
                           	// same run, or "" if no earlier file set it. Only a record whose flag
                           	// is 'False' leads into the difference import below.
                           	if ((Selection == "AD") || (Selection == "CL") || (Selection == "OS") || (Selection == "PR")) 
                            {
								// For the four undated types, the flag is looked up by
								// distributor, type and hash. All other types also match on the
								// file's date.
								myCmd = new OdbcCommand("SELECT IMPORTFLAG FROM SPLITFILEINFO WHERE DISTRIBUTOR = ? and FILETYPE = ? and HASHCODE =?", con);
							} 
                            else 
                            {
								myCmd = new OdbcCommand("SELECT IMPORTFLAG FROM SPLITFILEINFO WHERE DISTRIBUTOR = ? and FILETYPE = ? and DATE = '" + (actualDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)) + "' and HASHCODE =?", con);
							}
                            myCmd.Parameters.AddWithValue("@id", id);
                            myCmd.Parameters.AddWithValue("@fileType", Selection);
                            // The hash used here is oldHash, the stored value found near the top
                            // of the loop when a record existed, not the hash of the current file.
                            myCmd.Parameters.AddWithValue("@hash", oldHash);

                            // A null result skips the difference import, and the file is then
                            // deleted at the end of the loop.
                            Object obj = myCmd.ExecuteScalar();
                            
                            if (obj != null && obj != DBNull.Value)
                            {
                                // Boolean.Parse accepts only "True" or "False", ignoring case.
                                // These are the values this method writes; any other stored value
                                // throws and is handled by the per-file catch.
                                importFlag = Boolean.Parse(obj.ToString());

                                // A flag of false means the record was flagged near the top of
                                // this iteration, or by an earlier run whose difference import did
                                // not finish.
                                if (!importFlag)
                                {
                                    // fileBeingImported is a field, so after the call it names the
                                    // last file that entered the difference import.
                                    fileBeingImported = filePath;
                                    // This return ends the whole run, not just the current file,
                                    // so any remaining files wait for the next call. The finally
                                    // block still closes the connection.
                                    if (!File.Exists(filePath))
                                    {
                                        return;
                                    }
					               
                                        int j = 0;
                                    // Failures inside this try go to the catch below. That catch
                                    // sets IMPORTERROR, and the file stays in the drop folder
                                    // because importFlag is false, so the final deletion skips it.
                                    try
                                    {
                                        // The current file is read again with the same reader
                                        // selection as in the first-import branch, so a change to
                                        // one chain needs the same change in the other.
                                        if (fileType.ToUpper() == "TXT")
                                        {
                                            if (Selection.StartsWith("IN") || Selection.StartsWith("OT"))
                                            {
                                                txtToDt.iniFileCreationIN(receivedFilesPath, fileinfo1.Name.ToString());
                                            }
                                            else if (Selection.StartsWith("DN"))
                                            {
                                                txtToDt.iniFileCreationDN(receivedFilesPath, fileinfo1.Name.ToString());
                                            }
                                            else if (Selection.StartsWith("AD"))
                                            {
                                                txtToDt.iniFileCreationAD(receivedFilesPath, fileinfo1.Name.ToString());
                                            }
                                            else if (Selection.StartsWith("PR"))
                                            {
                                                txtToDt.iniFileCreationPR(receivedFilesPath, fileinfo1.Name.ToString());
                                            }
                                            else if (Selection.StartsWith("SU"))
                                            {
                                                txtToDt.iniFileCreationSU(receivedFilesPath, fileinfo1.Name.ToString());
                                            }
                                            else if (Selection.StartsWith("BL"))
                                            {
                                                txtToDt.iniFileCreationBILL(receivedFilesPath, fileinfo1.Name.ToString());
                                            }
                                            else if (Selection.StartsWith("OS"))
                                            {
                                                txtToDt.iniFileCreationOS(receivedFilesPath, fileinfo1.Name.ToString());
                                            }
                                            else if (Selection.StartsWith("CL"))
                                            {
                                                txtToDt.iniFileCreationCL(receivedFilesPath, fileinfo1.Name.ToString());
                                            }
                                            else if (Selection.StartsWith("RT"))
                                            {
                                                txtToDt.iniFileCreationRT(receivedFilesPath, fileinfo1.Name.ToString());
                                            }
                                            dt_cur = new DataTable();
                                            dt_cur = txtToDt.returnTableImporting(receivedFilesPath, fileinfo1.Name.ToString(), id, Selection);
                                        }
                                        else if (fileType.ToUpper() == "CSV")
                                        {
                                            if (Selection.StartsWith("IN") || Selection.StartsWith("OT"))
                                            {
                                                txtToDt.iniFileCreationINCSVImport(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                            }
                                            else if (Selection.StartsWith("DN"))
                                            {
                                                txtToDt.iniFileCreationDNCSVImport(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                            }
                                            else if (Selection.StartsWith("AD"))
                                            {
                                                txtToDt.iniFileCreationADCSVImport(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);

                                            }
                                            else if (Selection.StartsWith("PR"))
                                            {
                                                txtToDt.iniFileCreationPRCSVImport(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                            }
                                            else if (Selection.StartsWith("SU"))
                                            {
                                                txtToDt.iniFileCreationSUCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);

                                            }
                                            else if (Selection.StartsWith("BL"))
                                            {
                                                txtToDt.iniFileCreationBILLCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);

                                            }

                                            else if (Selection.StartsWith("OS"))
                                            {

                                                txtToDt.iniFileCreationOSCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);

                                            }
                                            else if (Selection.StartsWith("CL"))
                                            {
                                                if (ClosingStockFileFormat.ToUpper().Equals("FORMAT2"))
                                                    txtToDt.iniFileCreationCLCSVFormat2(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                                else
                                                    txtToDt.iniFileCreationCLCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                            }
                                            else if (Selection.StartsWith("RT"))
                                            {
                                                txtToDt.iniFileCreationRTCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                            }
                                            else if (Selection.StartsWith("CP"))
                                            {
                                                txtToDt.iniFileCreationCDNCSV(receivedFilesPath, fileinfo1.Name.ToString(), FIELDSEPARATOR);
                                            }
                                            txtToDt.delimiter = COLUMNSEPARATOR;
                                            dt_cur = new DataTable();
                                            dt_cur = txtToDt.ReadCSVToTableImporting(receivedFilesPath, fileinfo1.Name.ToString(), Selection, id);
                                        }
                                        // This builds the search pattern for the previously
                                        // imported copy of the same file. For AD, OS, PR and CL
                                        // the eight-digit date is cut off too, so
                                        // "AD_123_yyyyMMdd_<hash>" becomes "AD_123_*.ext" and
                                        // matches a copy of any date. For other types the date is
                                        // kept, so "IN_123_yyyyMMdd_<hash>" becomes
                                        // "IN_123_yyyyMMdd_*.ext". The extension comes from
                                        // DistributorFileTypeSettings.
                                        if ((Selection == "AD") || (Selection == "OS") || (Selection == "PR") || (Selection == "CL"))
                                            name = fileinfo1.Name.Substring(0, fileinfo1.Name.LastIndexOf('_') - 8).ToString() + "*." + fileExtension;
                                        else
                                            name = fileinfo1.Name.Substring(0, fileinfo1.Name.LastIndexOf('_') + 1).ToString() + "*." + fileExtension;
                                  
                                        // Tracing the pattern just built for
                                        // "AD_123_yyyyMMdd_<hash>.ext": the last '_' is at index
                                        // 15, and 15 - 8 = 7, so the kept prefix is "AD_123_". For
                                        // an IN file, 15 + 1 = 16 keeps "IN_123_yyyyMMdd_". The
                                        // subtraction counts back from the last underscore, so a
                                        // longer distributor id still drops exactly the date
                                        // digits and the underscore after them.
                                        OdbcCommand myCmd2;
                                        // Closing stock files skip the comparison and take the
                                        // else branch further down.
                                        if (Selection != "CL")
                                        {
                                            // The match is searched for in BACKUPTXTPATH, but it
                                            // is read from backupFilePath under the same name, so
                                            // both folders are expected to hold it. If nothing
                                            // matches, f[0] throws, and the catch below logs the
                                            // error and sets the IMPORTERROR setting.
                                            FileInfo[] f = prevImportBackupFilePath.GetFiles(name);
                                            // GetFiles returns files in no set order. When several
                                            // backups match the pattern, the one returned first is
                                            // used as the previous file.
                                            FileInfo file = f[0];
                                            name = file.Name.ToString();
                                            // updateFilePath joins backupFilePath and the name
                                            // without a separator, so backupFilePath is expected
                                            // to end with one. This is the path that gets copied
                                            // to BeforeImportBackup.
                                            updateFilePath = backupFilePath + name;
                                            // file was returned by GetFiles just above, so Exists
                                            // normally holds. The else-if further down covers the
                                            // case where it does not.
                                            if (file.Exists)
                                            {
                                                string previousfiledetail = backupFilePath + file.Name.ToString();

                                                // The previous file is read from backupFilePath with
                                                // the same layout call as the current type, so
                                                // dt_prev is shaped like dt_cur. Closing stock has
                                                // no case here because it never reaches this branch.
                                                if (fileType.ToUpper() == "TXT")
                                                {
                                                    if (Selection.StartsWith("IN") || Selection.StartsWith("OT"))
                                                    {
                                                        txtToDt.iniFileCreationIN(backupFilePath, file.Name.ToString());
                                                        dt_prev = txtToDt.returnTableImporting(backupFilePath, file.Name.ToString(), id, Selection);
                                                    }
                                                    else if (Selection.StartsWith("DN"))
                                                    {
                                                        txtToDt.iniFileCreationDN(backupFilePath, file.Name.ToString());
                                                        dt_prev = txtToDt.returnTableImporting(backupFilePath, file.Name.ToString(), id, Selection);
                                                    }
                                                    else if (Selection.StartsWith("AD"))
                                                    {
                                                        txtToDt.iniFileCreationAD(backupFilePath, file.Name.ToString());
                                                        dt_prev = txtToDt.returnTableImporting(backupFilePath, file.Name.ToString(), id, Selection);
                                                    }
                                                    else if (Selection.StartsWith("PR"))
                                                    {
                                                        txtToDt.iniFileCreationPR(backupFilePath, file.Name.ToString());
                                                        dt_prev = txtToDt.returnTableImporting(backupFilePath, file.Name.ToString(), id, Selection);
                                                    }
                                                    else if (Selection.StartsWith("SU"))
                                                    {
                                                        txtToDt.iniFileCreationSU(backupFilePath, file.Name.ToString());
                                                        dt_prev = txtToDt.returnTableImporting(backupFilePath, file.Name.ToString(), id, Selection);
                                                    }
                                                    else if (Selection.StartsWith("BL"))
                                                    {
                                                        txtToDt.iniFileCreationBILL(backupFilePath, file.Name.ToString());
                                                        dt_prev = txtToDt.returnTableImporting(backupFilePath, file.Name.ToString(), id, Selection);
                                                        // Previous bill rows get the same TimeStamp as the
                                                        // current rows before the two are compared.
                                                        for (int i = 0; i < dt_prev.Rows.Count; i++)
                                                            dt_prev.Rows[i]["TimeStamp"] = dtToday;
                                                    }
                                                    else if (Selection.StartsWith("OS"))
                                                    {
                                                        txtToDt.iniFileCreationOS(backupFilePath, file.Name.ToString());
                                                        dt_prev = txtToDt.returnTableImporting(backupFilePath, file.Name.ToString(), id, Selection);
                                                        for (int i = 0; i < dt_prev.Rows.Count; i++)
                                                            dt_prev.Rows[i]["DeleteDate"] = dtToday;
                                                    }
                                                    else if (Selection.StartsWith("RT"))
                                                    {
                                                        txtToDt.iniFileCreationRT(backupFilePath, file.Name.ToString());
                                                        dt_prev = txtToDt.returnTableImporting(backupFilePath, file.Name.ToString(), id, Selection);
                                                    }
                                                }
                                                else if (fileType.ToUpper() == "CSV")
                                                {
                                                    // The separator is set before any of the backup
                                                    // readers run.
                                                    txtToDt.delimiter = COLUMNSEPARATOR;
                                                    if (Selection.StartsWith("IN") || Selection.StartsWith("OT"))
                                                    {
                                                        txtToDt.iniFileCreationINCSVImport(backupFilePath, file.Name.ToString(), FIELDSEPARATOR);
                                                        dt_prev = txtToDt.ReadCSVToTableImporting(backupFilePath, file.Name.ToString(), Selection, id);
                                                    }
                                                    else if (Selection.StartsWith("DN"))
                                                    {
                                                        txtToDt.iniFileCreationDNCSVImport(backupFilePath, file.Name.ToString(), FIELDSEPARATOR);
                                                        dt_prev = txtToDt.ReadCSVToTableImporting(backupFilePath, file.Name.ToString(), Selection, id);
                                                    }
                                                    else if (Selection.StartsWith("CP"))
                                                    {
                                                        txtToDt.iniFileCreationCDNCSV(backupFilePath, file.Name.ToString(), FIELDSEPARATOR);
                                                        dt_prev = txtToDt.ReadCSVToTableImporting(backupFilePath, file.Name.ToString(), Selection, id);
                                                    }
                                                    else if (Selection.StartsWith("AD"))
                                                    {
                                                        txtToDt.iniFileCreationADCSVImport(backupFilePath, file.Name.ToString(), FIELDSEPARATOR);
                                                        dt_prev = txtToDt.ReadCSVToTableImporting(backupFilePath, file.Name.ToString(), Selection, id);
                                                    }
                                                    else if (Selection.StartsWith("PR"))
                                                    {
                                                        txtToDt.iniFileCreationPRCSVImport(backupFilePath, file.Name.ToString(), FIELDSEPARATOR);
                                                        dt_prev = txtToDt.ReadCSVToTableImporting(backupFilePath, file.Name.ToString(), Selection, id);
                                                    }
                                                    else if (Selection.StartsWith("SU"))
                                                    {
                                                        txtToDt.iniFileCreationSUCSV(backupFilePath, file.Name.ToString(), FIELDSEPARATOR);
                                                        dt_prev = txtToDt.ReadCSVToTableImporting(backupFilePath, file.Name.ToString(), Selection, id);
                                                    }
                                                    else if (Selection.StartsWith("BL"))
                                                    {
                                                        txtToDt.iniFileCreationBILLCSV(backupFilePath, file.Name.ToString(), FIELDSEPARATOR);
                                                        dt_prev = txtToDt.ReadCSVToTableImporting(backupFilePath, file.Name.ToString(), Selection, id);
                                                        for (int i = 0; i < dt_prev.Rows.Count; i++)
                                                            dt_prev.Rows[i]["TimeStamp"] = dtToday;
                                                    }
                                                    else if (Selection.StartsWith("OS"))
                                                    {
                                                        txtToDt.iniFileCreationOSCSV(backupFilePath, file.Name.ToString(), FIELDSEPARATOR);
                                                        dt_prev = txtToDt.ReadCSVToTableImporting(backupFilePath, file.Name.ToString(), Selection, id);
                                                        for (int i = 0; i < dt_prev.Rows.Count; i++)
                                                            dt_prev.Rows[i]["InsertDate"] = dtToday;
                                                    }
                                                    else if (Selection.StartsWith("RT"))
                                                    {
                                                        txtToDt.iniFileCreationRTCSV(backupFilePath, file.Name.ToString(), FIELDSEPARATOR);
                                                        dt_prev = txtToDt.ReadCSVToTableImporting(backupFilePath, file.Name.ToString(), Selection, id);
                                                    }
                                                }
                                                // Outstanding files use their own comparer; every
                                                // other type uses CompareDataTables. Each comparer
                                                // is called twice with the arguments swapped. The
                                                // first result is loaded as new rows and the second
                                                // goes to the matching _DEL table.
                                                if (Selection.StartsWith("OS"))
                                                {
                                                    dt_insert = new DataTable();
                                                    dt_insert = txtToDt.CompareDataTablesOS(dt_cur, dt_prev);

                                                    dt_delete = new DataTable();
                                                    dt_delete = txtToDt.CompareDataTablesOS(dt_prev, dt_cur);

                                                }
                                                else
                                                {

                                                    dt_insert = new DataTable();
                                                    dt_insert = txtToDt.CompareDataTables(dt_cur, dt_prev);

                                                    dt_delete = new DataTable();
                                                    dt_delete = txtToDt.CompareDataTables(dt_prev, dt_cur);

                                                }
                                                // Each type below writes its new rows first and its
                                                // removed rows second, using one SqlBulkCopy and
                                                // changing DestinationTableName between the two
                                                // calls. If the second write fails, the first write
                                                // stays in the database and the record remains
                                                // 'False'.
                                                if (Selection.StartsWith("IN"))
                                                {
                                                    // Sales and customer files wrap their bulk copy in a
                                                    // try that writes the failure to the error log and
                                                    // then rethrows. The rethrow reaches the catch
                                                    // below, which sets IMPORTERROR and keeps the file.
                                                    try
                                                    {
                                                        SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                        // A BatchSize equal to the row count sends
                                                        // everything in one batch. When there are no new
                                                        // rows the value is 0, which SqlBulkCopy also treats
                                                        // as a single batch.
                                                        bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                        bulkCopy.DestinationTableName = "dbo.unlinkedsales";
                                                        bulkCopy.BulkCopyTimeout = 0;
                                                        bulkCopy.WriteToServer(dt_insert);

                                                        bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                        bulkCopy.DestinationTableName = "dbo.unlinkedsales_del";
                                                        bulkCopy.BulkCopyTimeout = 0;
                                                        bulkCopy.WriteToServer(dt_delete);
                                                        // Both counts are logged, so the number of new and
                                                        // removed sales rows can be checked for each
                                                        // distributor and file.
                                                        txtToDt.WriteToLogFile("For Distributor " + id + " Insert Count::" + dt_insert.Rows.Count.ToString(), "Delete Count::" + dt_delete.Rows.Count.ToString());
                                                        txtToDt.WriteToLogFile("Import IN File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());

                                                    }
                                                    catch (Exception e)
                                                    {
                                                        txtToDt.WriteToLogFile("BulkCopyException IN : ", e.Message);
                                                        txtToDt.WriteToErrorLogFile(Environment.NewLine + "Error In File ", fileinfo1.Name.ToString(), logErrorFile);
                                                        txtToDt.WriteToErrorLogFile("BulkCopyException IN: ", e.Message, logErrorFile);
                                                        // A throw with no argument keeps the original stack
                                                        // trace for the outer catch.
                                                        throw;
                                                    }
                                                }
                                                else if (Selection.StartsWith("DN"))
                                                {
                                                    // Purchase (DN) files follow the same two-table
                                                    // pattern: new rows go to UNLINKEDPURCHASES and
                                                    // removed rows to its _DEL table. There is no
                                                    // separate try around these writes.
                                                    SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                    bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.UNLINKEDPURCHASES";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_insert);

                                                    bulkCopy.BatchSize = dt_delete.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.UNLINKEDPURCHASES_DEL";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_delete);
                                                    txtToDt.WriteToLogFile("For Distributor " + id + " Insert Count::" + dt_insert.Rows.Count.ToString(), "Delete Count::" + dt_delete.Rows.Count.ToString());
                                                    txtToDt.WriteToLogFile("Import DN File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }
                                                else if (Selection.StartsWith("OT"))
                                                {
                                                    // Other transaction (OT) files use the same
                                                    // two-table pattern: new rows go to the main table
                                                    // and removed rows to the _DEL table.
                                                    SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                    bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.UNLINKEDOTHERTRANSACTION";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_insert);

                                                    bulkCopy.BatchSize = dt_delete.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.UNLINKEDOTHERTRANSACTION_DEL";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_delete);
                                                    txtToDt.WriteToLogFile("For Distributor " + id + " Insert Count::" + dt_insert.Rows.Count.ToString(), "Delete Count::" + dt_delete.Rows.Count.ToString());
                                                    txtToDt.WriteToLogFile("Import OT File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }
                                                else if (Selection.StartsWith("AD"))
                                                {
                                                    try
                                                    {
                                                        // Customer and item staging tables are cleared for
                                                        // this distributor before the load. Only the new
                                                        // rows are loaded; the computed deleted rows are
                                                        // counted in the log but never written.
                                                        for (int i = 0; i < dt_insert.Rows.Count; i++)
                                                            dt_insert.Rows[i]["InsertDate"] = dtToday;
                                                        // The staging table is emptied for this distributor
                                                        // and refilled with only the rows from the
                                                        // comparison. After a difference import it therefore
                                                        // holds those rows, not the whole file.
                                                        myCmd.CommandText = "delete from DISTRIBUTORSCUSTOMERMASTER_BULKINSERT where  distributorid = ?";
                                                        myCmd.Parameters.Clear();
                                                        myCmd.Parameters.AddWithValue("@id", id);
                                                        myCmd.Connection = con;
                                                        myCmd.CommandTimeout = 0;
                                                        myCmd.ExecuteNonQuery();
                                                        SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                        bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                        bulkCopy.DestinationTableName = "dbo.DISTRIBUTORSCUSTOMERMASTER_BULKINSERT";
                                                        bulkCopy.BulkCopyTimeout = 0;
                                                        bulkCopy.WriteToServer(dt_insert);
                                                        txtToDt.WriteToLogFile("For Distributor " + id + " Insert Count::" + dt_insert.Rows.Count.ToString(), "Delete Count::" + dt_delete.Rows.Count.ToString());
                                                        txtToDt.WriteToLogFile("Import AD File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        txtToDt.WriteToLogFile("BulkCopyException AD : ", e.Message);
                                                        txtToDt.WriteToErrorLogFile(Environment.NewLine + "Error In File ", fileinfo1.Name.ToString(), logErrorFile);
                                                        txtToDt.WriteToErrorLogFile("BulkCopyException AD: ", e.Message, logErrorFile);
                                                        throw;
                                                    }
                                                }
                                                else if (Selection.StartsWith("PR"))
                                                {
                                                    // Item rows are stamped with the run time in
                                                    // InsertDate, then the item staging table is cleared
                                                    // for the distributor and refilled with only the new
                                                    // rows.
                                                    for (int i = 0; i < dt_insert.Rows.Count; i++)
                                                        dt_insert.Rows[i]["InsertDate"] = dtToday;

                                                    myCmd.CommandText = "delete from DISTRIBUTORSITEMMASTER_BULKINSERT where  distributorid = ?";
                                                    myCmd.Parameters.Clear();
                                                    myCmd.Parameters.AddWithValue("@id", id);
                                                    myCmd.Connection = con;
                                                    myCmd.CommandTimeout = 0;
                                                    myCmd.ExecuteNonQuery();
                                                    SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                    bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.DISTRIBUTORSITEMMASTER_BULKINSERT";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_insert);
                                                    txtToDt.WriteToLogFile("For Distributor " + id + " Insert Count::" + dt_insert.Rows.Count.ToString(), "Delete Count::" + dt_delete.Rows.Count.ToString());
                                                    txtToDt.WriteToLogFile("Import PR File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }                                               
                                                else if (Selection.StartsWith("SU"))
                                                {
                                                    // Supplier rows go to the supplier table and its
                                                    // _DEL table. The bracketed names refer to the same
                                                    // tables as the unbracketed names used elsewhere.
                                                    SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                    bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.[DISTRIBUTORSSUPPLIERMASTER]";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_insert);

                                                    bulkCopy.BatchSize = dt_delete.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.[DISTRIBUTORSSUPPLIERMASTER_DEL]";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_delete);
                                                    txtToDt.WriteToLogFile("For Distributor " + id + " Insert Count::" + dt_insert.Rows.Count.ToString(), "Delete Count::" + dt_delete.Rows.Count.ToString());

                                                }
                                                else if (Selection.StartsWith("BL"))
                                                {

                                                    // Bills are loaded as new rows only; no delete table
                                                    // is written for them.
                                                    SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                    bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.TorrarixBillingDetails";
                                                    for (int i = 0; i < dt_insert.Rows.Count; i++)
                                                        dt_insert.Rows[i]["TimeStamp"] = dtToday;
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_insert);
                                                    txtToDt.WriteToLogFile("For Distributor " + id + " Insert Count::" + dt_insert.Rows.Count.ToString(), "");
                                                    txtToDt.WriteToLogFile("Import BILL File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }
                                                else if (Selection.StartsWith("OS"))
                                                {
                                                    // Outstanding files stamp InsertDate on the new rows
                                                    // and DeleteDate on the removed rows, so the two
                                                    // tables show when each change was seen.
                                                    SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                    bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.TorrarixOutstanding";
                                                    for (int i = 0; i < dt_insert.Rows.Count; i++)
                                                        dt_insert.Rows[i]["InsertDate"] = dtToday;
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_insert);

                                                    bulkCopy.BatchSize = dt_delete.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.TorrarixOutstanding_del";
                                                    // The time a row was seen as removed is stored in
                                                    // DeleteDate before the rows go to
                                                    // TorrarixOutstanding_del.
                                                    for (int i = 0; i < dt_delete.Rows.Count; i++)
                                                        dt_delete.Rows[i]["DeleteDate"] = dtToday;
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_delete);
                                                    txtToDt.WriteToLogFile("For Distributor " + id + " Insert Count::" + dt_insert.Rows.Count.ToString(), "Delete Count::" + dt_delete.Rows.Count.ToString());
                                                    txtToDt.WriteToLogFile("Import OS File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }
                                                else if (Selection.StartsWith("RT"))
                                                {
                                                    // Sales return (RT) rows use the same pattern,
                                                    // writing new rows to the main table and removed
                                                    // rows to its _del table.
                                                    SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                    bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.TorrarixSalesReturn";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_insert);

                                                    bulkCopy.BatchSize = dt_delete.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.TorrarixSalesReturn_del";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_delete);
                                                    txtToDt.WriteToLogFile("For Distributor " + id + " Insert Count::" + dt_insert.Rows.Count.ToString(), "Delete Count::" + dt_delete.Rows.Count.ToString());
                                                    txtToDt.WriteToLogFile("Import OS File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }
                                                else if (Selection.StartsWith("CP"))
                                                {
                                                    // Company purchase (CP) rows use the same pattern,
                                                    // with their own main and _DEL tables.
                                                    SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                    bulkCopy.BatchSize = dt_insert.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.UNLINKEDCOMPANYPURCHASES";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_insert);

                                                    bulkCopy.BatchSize = dt_delete.Rows.Count;
                                                    bulkCopy.DestinationTableName = "dbo.UNLINKEDCOMPANYPURCHASES_DEL";
                                                    bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_delete);
                                                    txtToDt.WriteToLogFile("For Distributor " + id + " Insert Count::" + dt_insert.Rows.Count.ToString(), "Delete Count::" + dt_delete.Rows.Count.ToString());
                                                    txtToDt.WriteToLogFile("Import CP File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }
                                                // As on a first import, only sales files produce
                                                // debug output, and only in debug mode.
                                                if (Selection.StartsWith("IN")) 
                                                {
                                                    if (debugMode)
                                                    {
                                                        if (!Directory.Exists(myPath + "//DebugMode"))
                                                        {
                                                            Directory.CreateDirectory(myPath + "//DebugMode");
                                                        }
                                                       // The debug output holds both new and removed sales
                                                       // rows, under _INSERT_ and _DELETE_ names that
                                                       // differ only in that word.
                                                       WriteDtToTextFile(dt_insert, myPath + "//DebugMode//" + erpCode + "_INSERT_" + actualDate.Date.ToString("yyyyMMdd") + "_" + DateTime.Now.ToLongTimeString().Replace(":", "") + "." + firstSplitImport.ToString());
                                                        txtToDt.WriteToLogFile("For Distributor " + erpCode, ", Insert File: " + erpCode + "_INSERT_" + actualDate.Date.ToString("yyyyMMdd") + "_" + DateTime.Now.ToLongTimeString().Replace(":", "") + "." + firstSplitImport.ToString());
                                                       WriteDtToTextFile(dt_delete, myPath + "//DebugMode//" + erpCode + "_DELETE_" + actualDate.Date.ToString("yyyyMMdd") + "_" + DateTime.Now.ToLongTimeString().Replace(":", "") + "." + firstSplitImport.ToString());
                                                        txtToDt.WriteToLogFile("For Distributor " + erpCode, ", Delete File: " + erpCode + "_DELETE_" + actualDate.Date.ToString("yyyyMMdd") + "_" + DateTime.Now.ToLongTimeString().Replace(":", "") + "." + firstSplitImport.ToString());
                                                    }
                                                }
                                            }
                                            else if (dt_cur.Rows.Count > 0)
                                            {
                                                // This branch is reached only when the matched
                                                // backup file no longer exists. The whole current
                                                // file is then loaded with the same destination
                                                // chain as a first import.
                                                SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                bulkCopy.BatchSize = dt_cur.Rows.Count;
                                                if (Selection.StartsWith("IN"))
                                                {
                                                    bulkCopy.DestinationTableName = "dbo.unlinkedsales";
                                                    txtToDt.WriteToLogFile("Import IN File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }
                                                else if (Selection.StartsWith("DN"))
                                                {
                                                    bulkCopy.DestinationTableName = "dbo.unlinkedpurchases";
                                                    txtToDt.WriteToLogFile("Import DN File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }
                                                else if (Selection.StartsWith("OT"))
                                                {
                                                    bulkCopy.DestinationTableName = "dbo.unlinkedothertransaction";
                                                    txtToDt.WriteToLogFile("Import OT File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }
                                                else if (Selection.StartsWith("AD"))
                                                {
                                                    myCmd.CommandText = "delete from DISTRIBUTORSCUSTOMERMASTER_BULKINSERT where  distributorid = ?";
                                                    myCmd.Parameters.Clear();
                                                    myCmd.Parameters.AddWithValue("@id", id);
                                                    myCmd.Connection = con;
                                                    myCmd.CommandTimeout = 0;
                                                    myCmd.ExecuteNonQuery();
                                                    bulkCopy.DestinationTableName = "dbo.DISTRIBUTORSCUSTOMERMASTER_BULKINSERT";
                                                    txtToDt.WriteToLogFile("Import AD File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                    for (int i = 0; i < dt_cur.Rows.Count; i++)
                                                        dt_cur.Rows[i]["InsertDate"] = dtToday;
                                                }
                                                else if (Selection.StartsWith("PR"))
                                                {
                                                    myCmd.CommandText = "delete from DISTRIBUTORSITEMMASTER_BULKINSERT where  distributorid = ?";
                                                    myCmd.Parameters.Clear();
                                                    myCmd.Parameters.AddWithValue("@id", id);
                                                    myCmd.Connection = con;
                                                    myCmd.CommandTimeout = 0;
                                                    myCmd.ExecuteNonQuery();
                                                    bulkCopy.DestinationTableName = "dbo.DISTRIBUTORSITEMMASTER_BULKINSERT";
                                                    txtToDt.WriteToLogFile("Import PR File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                    for (int i = 0; i < dt_cur.Rows.Count; i++)
                                                        dt_cur.Rows[i]["InsertDate"] = dtToday;
                                                }
                                                else if (Selection.StartsWith("SU"))
                                                {
                                                    bulkCopy.DestinationTableName = "dbo.DISTRIBUTORSSUPPLIERMASTER";
                                                }
                                                else if (Selection.StartsWith("BL"))
                                                {
                                                    bulkCopy.DestinationTableName = "dbo.TorrarixBillingDetails";
                                                    // Here bill and outstanding rows take DateTime.Now,
                                                    // read once for each row, instead of dtToday.
                                                    for (int i = 0; i < dt_cur.Rows.Count; i++)
                                                        dt_cur.Rows[i]["TimeStamp"] = System.DateTime.Now;
                                                }
                                                else if (Selection.StartsWith("OS"))
                                                {
                                                    bulkCopy.DestinationTableName = "dbo.TorrarixOutstanding";
                                                    for (int i = 0; i < dt_cur.Rows.Count; i++)
                                                        dt_cur.Rows[i]["InsertDate"] = System.DateTime.Now;
                                                }
                                                else if (Selection.StartsWith("CL"))
                                                {
                                                    bulkCopy.DestinationTableName = "dbo.UnlinkedClosingStock";
                                                }
                                                else if (Selection.StartsWith("RT"))
                                                {
                                                    bulkCopy.DestinationTableName = "dbo.TorrarixSalesReturn";
                                                }
                                                else if (Selection.StartsWith("CP"))
                                                {
                                                    bulkCopy.DestinationTableName = "dbo.unlinkedcompanypurchases";
                                                    txtToDt.WriteToLogFile("Import CP File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                }
                                                bulkCopy.BulkCopyTimeout = 0;
                                                    bulkCopy.WriteToServer(dt_cur);
                                                    // The log uses the same "NO Previous File" text as a
                                                    // first import, since no previous rows were
                                                    // compared.
                                                    txtToDt.WriteToLogFile("NO Previous File For Distributor " + id, "Insert Count::" + dt_cur.Rows.Count.ToString());
                                                if (Selection.StartsWith("IN"))
                                                {
                                                    if (debugMode)
                                                    {
                                                        if (!Directory.Exists(myPath + "//DebugMode"))
                                                        {
                                                            Directory.CreateDirectory(myPath + "//DebugMode");
                                                        }
                                                        if (dt_cur.Rows.Count > 0)
                                                        {
                                                            WriteDtToTextFile(dt_cur, myPath + "//DebugMode//" + erpCode + "_INSERT_" + actualDate.Date.ToString("yyyyMMdd") + "_" + DateTime.Now.ToLongTimeString().Replace(":", "") + "." + firstSplitImport.ToString());
                                                            txtToDt.WriteToLogFile("For Distributor " + erpCode, ", Insert File: " + erpCode + "_INSERT_" + actualDate.Date.ToString("yyyyMMdd") + "_" + DateTime.Now.ToLongTimeString().Replace(":", "") + "." + firstSplitImport.ToString());
                                                        }
                                                    }
                                                }
                                                
                                                 
                                            }
                                        }
                                        else
                                        {
                                            // Closing stock is never compared. The whole current
                                            // file is appended to UnlinkedClosingStock on each
                                            // change, and the earlier copy is only looked up so
                                            // that its name can be used for the backup copies
                                            // below.
                                            if (Selection.StartsWith("CL"))
                                            {
                                                // If no previous closing stock file matches, f[0]
                                                // throws and the catch below sets IMPORTERROR,
                                                // keeping the file in the drop folder.
                                                // updateFilePath stays empty for closing stock, so
                                                // no BeforeImportBackup copy is made.
                                                FileInfo[] f = prevImportBackupFilePath.GetFiles(name);
                                                FileInfo file1 = f[0];
                                                name = file1.Name.ToString();
                                                SqlBulkCopy bulkCopy = new SqlBulkCopy(SQLConn, SqlBulkCopyOptions.Default);
                                                // The whole current table is appended to
                                                // UnlinkedClosingStock, even when it has no rows.
                                                bulkCopy.BatchSize = dt_cur.Rows.Count;
                                                bulkCopy.DestinationTableName = "dbo.UnlinkedClosingStock";
                                                bulkCopy.BulkCopyTimeout = 0;
                                                bulkCopy.WriteToServer(dt_cur);
                                                txtToDt.WriteToLogFile("Import ClosingStock File --->> " + fileinfo1.Name.ToString(), DateTime.Now.ToString());
                                                txtToDt.WriteToLogFile("File For Distributor " + id, "Insert Count::" + dt_cur.Rows.Count.ToString());
                                            }
                                        }

				                       // Before the new file replaces it, the previous copy is
				                       // kept under BeforeImportBackup in a folder named by
				                       // dtToday as dd-MMM-yyyy.
				                       if (File.Exists(updateFilePath))
		                                 File.Copy(updateFilePath, myPath + "//BeforeImportBackup//" + dtToday.ToString("dd-MMM-yyyy") + "//" + name, true);

                                            // d1 and d3 are never assigned in this method and keep
                                            // their default value, so this comparison is false and
                                            // the else branch runs.
                                            if (d1 > d3)
                                            {
                                                File.Copy(filePath, myPath + "//PRIMARYBACKUP//" + name, true);
                                            }
                                            else
                                            {
                                                // The new file is moved in the same way as on a
                                                // first import, with the same removal of any copy of
                                                // that name beforehand.
                                                DirectoryInfo dbbackfolder = new DirectoryInfo(backupFilePath);
                                                string dbbacksearchfilename = fileinfo1.Name.ToString();
                                                FileInfo[] dbfiles = dbbackfolder.GetFiles(dbbacksearchfilename);
                                                if ((dbfiles.Length != 0)) 
                                                {
                                                File.Delete(backupFilePath + @"\" + dbfiles[0].Name);
                                                }
                                                // The new file takes the place of the previous copy
                                                // in backupFilePath, and the previous copy is then
                                                // deleted by name.
                                                File.Move(filePath, backupFilePath + fileinfo1.Name.ToString());
                                                // name holds the previous file's name, so this
                                                // removes the old copy from backupFilePath once the
                                                // new one is in place.
                                                File.Delete(backupFilePath + name);
                                            }

                                        j++;
                                        // TRANSFERCODE is stamped again for the distributor after
                                        // the files have been moved.
                                        myCmd2 = new OdbcCommand("UPDATE DISTRIBUTORMASTER SET TRANSFERCODE=replace(convert(NVARCHAR, getdate(), 106), ' ', '/') WHERE ID=?", con);
                                        myCmd2.Parameters.AddWithValue("@id", id);
		                                myCmd2.ExecuteNonQuery();
                                        // The hash is written only after the rows are loaded. If
                                        // an exception escapes earlier, the record stays 'False'
                                        // with the old hash, and the next run compares and imports
                                        // the file again. This update moves only records still
                                        // flagged 'False', so it runs after the reset made near
                                        // the top of the loop.
                                        if (oldHash != myHash)
                                        {
                                            string query = "";
                                            if ((Selection == "AD") || (Selection == "CL") || (Selection == "OS") || (Selection == "PR"))
                                                query = "update SPLITFILEINFO set HASHCODE = ?, IMPORTFLAG = 'True', TIMESTAMP = '" + dtToday.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "' where DISTRIBUTOR = ? and FILETYPE = ? and IMPORTFLAG = 'False' ";
                                            else
                                                query = "update SPLITFILEINFO set HASHCODE = ?, IMPORTFLAG = 'True', TIMESTAMP = '" + dtToday.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "' where DISTRIBUTOR = ? and FILETYPE = ? and DATE = '" + (DateTime.Parse(date).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)) + "' and IMPORTFLAG = 'False' ";
                                            myCmd.Connection = con;
                                            myCmd.CommandText = query;
                                            myCmd.Parameters.Clear();
                                            // The hash comes first because its ? is in the SET
                                            // clause, ahead of the distributor and type markers in
                                            // the WHERE clause. The date, when used, is a literal
                                            // in the statement text.
                                            myCmd.Parameters.AddWithValue("@hash", myHash);
                                            myCmd.Parameters.AddWithValue("@id", id);
                                            myCmd.Parameters.AddWithValue("@fileType", Selection);
                                            myCmd.ExecuteNonQuery();
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Any failure in the difference import lands here. The
                                        // message goes to both logs, IMPORTERROR is set, the loop
                                        // continues, and the file stays for a later run.
                                        txtToDt.WriteToLogFile("Exception ", e.Message);
                                        // The IMPORTERROR setting is set to '0' so that something
                                        // outside this method can see that an import failed.
                                        OdbcCommand myCmdOne = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTERROR'", con);
		                                // This update uses the shared ODBC connection. If that
		                                // connection is what failed, this update throws too, and
		                                // the per-file catch handles it.
		                                myCmdOne.ExecuteNonQuery();
                                        txtToDt.WriteToLogFile("Error", e.Message + " Line ");
                                        txtToDt.WriteToErrorLogFile(Environment.NewLine + "Error In File ", fileinfo1.Name.ToString(), logErrorFile);
                                        txtToDt.WriteToErrorLogFile("Error", e.Message + " Line ", logErrorFile);
                                    }
                                }
                            }
                            // The file is removed from the drop folder unless its difference
                            // import failed, so that it can be imported again. File.Delete does
                            // not throw if the file is no longer there.
                            if (obj == null || obj == DBNull.Value || importFlag)
                                File.Delete(filePath);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure in one file is logged, and the loop goes on to the next file.
                        string errDetails = e.ToString();
                        // The full exception text, with its stack trace, goes to the console, the
                        // log and the error log. Only the error log also gets the file name.
                        Console.WriteLine("The process failed: {0}", e.ToString());
                        txtToDt.WriteToLogFile("The process failed: {0} ", e.ToString());
                        txtToDt.WriteToErrorLogFile(Environment.NewLine + "Error In File ", fileinfo1.Name.ToString(), logErrorFile);
                        txtToDt.WriteToErrorLogFile("The process failed: {0} ", e.ToString(), logErrorFile);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors outside the per-file handling, such as a missing receivedFilesPath, end
                // the whole run.
                string errDetails = e.ToString();
                // Only the exception text is logged here, because no single file is being handled
                // at this point.
                Console.WriteLine("The process failed: {0}", e.ToString());
                txtToDt.WriteToLogFile("The process failed: {0} ", e.ToString());
                txtToDt.WriteToErrorLogFile("The process failed: {0} ", e.ToString(), logErrorFile);
            }
            finally
            {
                // Checking State means Close is only called on a connection that is open.
                if (con.State == ConnectionState.Open)
                    con.Close(); 
            }
           
        }
        #endregion "ImportInFile"
    }
}
