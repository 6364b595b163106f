/*
 * Imports distributor split files into SQL Server and then moves each one into a backup folder.
 * For each matching file, the code reads the distributor id, date and time from the file name and
 * looks up that distributor's settings over ODBC. Unless firstSplitImport is set, it parses the
 * file into dt_cur and bulk-copies it into a table chosen by the two-letter prefix. It then
 * records the file in SPLITFILEINFO and stamps DISTRIBUTORMASTER. If no file failed, a last update
 * marks the distributor's file type as complete. A second method copies a received file into a
 * dated backup folder and deletes the original.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using System.Globalization;
namespace AltaTec
{
    public partial class AltaTecClass
    {
        public void ImportINFileAsOldDeleteInsert(string connectionstring, string Selection, string user, string DistributorId, string SPLITFILEPATH)
        {
            DirectoryInfo folder = new DirectoryInfo(myPath + "\\BACKUPTXTPATH");
            // CreateDirectory does nothing when the folder already exists, so this is safe to
            // repeat on every call.
            Directory.CreateDirectory(myPath + "//PRIMARYBACKUP");

            string strExtension = "";
            string strFileType = "";
            string strERPBatchCode = "";
            string[] strFileArr;

            // This read is outside the try, so a missing key throws a NullReferenceException
            // straight to the caller.
            string SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"].ToString();
            OdbcConnection conn = new OdbcConnection();
            OdbcCommand cmd = new OdbcCommand();
            SqlConnection SqlConn = new SqlConnection(SqlConnectionString);
            // Set to true when any file fails, and the DistributorDeletePeriod update after the
            // loop then does not run.
            bool isFileCompleted = false;

            string Distid = "";
            // This parse sits before the try, so a non-numeric DistributorId throws
            // FormatException to the caller instead of being logged.
            int distid = int.Parse(DistributorId);

            try
            {
                DirectoryInfo ary = new DirectoryInfo(SPLITFILEPATH);

                if (Selection == "") Selection = "*";

                // Files are matched as <prefix>_<distributor id>_<date>_<time part>; an empty
                // Selection becomes "*" so the pattern still carries the distributor id.
                foreach (FileInfo fileInfo in ary.GetFileSystemInfos(Selection + "_" + distid.ToString() + "_*"))
                {
                    // The connection strings are assigned again on every pass, because the finally
                    // block below closes and disposes both connections after each file.
                    conn.ConnectionString = connectionstring;
                    SqlConn.ConnectionString = SqlConnectionString;
                    try
                    {
                        conn.Open();
                        SqlConn.Open();
                        SqlBulkCopy objbulkcopy = new SqlBulkCopy(SqlConn);
                        // A file named schema.ini is passed over, but both connections are still
                        // opened and closed for it.
                        if (fileInfo.Name != "schema.ini")
                        {
                            strFileArr = fileInfo.Name.Split('_');
                            string dtpstime = "";
                            // The second name segment is the distributor id, left-padded with
                            // zeros to 15 characters to match the stored keys; "123" becomes
                            // "000000000000123".
                            Distid = strFileArr[1].PadLeft(15, '0');

                            string strDtPSTime = strFileArr[2].Substring(0, 4) + "," + strFileArr[2].Substring(4, 2) + "," + strFileArr[2].Substring(6, 2);
                            // Throws if the date segment is shorter than eight characters or not
                            // numeric, and the inner catch then logs the file and leaves it in
                            // place.
                            DateTime dtDtPSTime = new DateTime(int.Parse(strFileArr[2].Substring(0, 4)), int.Parse(strFileArr[2].Substring(4, 2)), int.Parse(strFileArr[2].Substring(6, 2)));
                            // The fourth segment must be at least 32 characters long; otherwise
                            // Substring throws and the file counts as failed.
                            dtpstime = strFileArr[3].Substring(0, 32);
                            // From here on, Selection holds the file's two-letter prefix instead
                            // of the caller's pattern. The file list was already fetched, so only
                            // later uses of Selection change.
                            Selection = fileInfo.Name.Substring(0, 2);

                            // Each lookup overwrites its value only when a non-null result comes
                            // back. Otherwise the value from an earlier file, or for
                            // strDistDateFormat an earlier call, stays in force.
                            OdbcCommand cmdchk = new OdbcCommand("SELECT ERPCODE FROM PDISTRIBUTOR WHERE DISTRIBUTORID = ?", conn);
                            cmdchk.Parameters.AddWithValue("@DistributorId", Distid);
                            object objERPBatchCode = cmdchk.ExecuteScalar(); ;
                            if (objERPBatchCode != null && objERPBatchCode != System.DBNull.Value)
                            {
                                strERPBatchCode = objERPBatchCode.ToString();
                            }
                            cmdchk = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = ?", conn);
                            cmdchk.Parameters.AddWithValue("@DistributorId", Distid);
                            objERPBatchCode = cmdchk.ExecuteScalar();
                            if (objERPBatchCode != null && objERPBatchCode != System.DBNull.Value)
                            {
                                strDistDateFormat = objERPBatchCode.ToString();
                                // The date format is copied into txtToDt so that its parsing below
                                // uses this distributor's format.
                                txtToDt.strDistDateFormat = strDistDateFormat;
                            }

                            // The subquery must return at most one row for the distributor, or the
                            // query fails and the file is treated as failed.
                            cmdchk = new OdbcCommand("select controlid from FileTypeMaster where ID = (select FileType from DistributorFileTypeSettings where DistributorId= ?)", conn);
                            cmdchk.Parameters.AddWithValue("@DistributorId", Distid);
                            objERPBatchCode = cmdchk.ExecuteScalar();
                            if (objERPBatchCode != null && objERPBatchCode != System.DBNull.Value)
                            {
                                strFileType = objERPBatchCode.ToString();
                            }
                            cmdchk = new OdbcCommand("select controlid from FileTypeMaster where ID = (select FileExtension from DistributorFileTypeSettings where DistributorId= ?)", conn);
                            cmdchk.Parameters.AddWithValue("@DistributorId", Distid);
                            objERPBatchCode = cmdchk.ExecuteScalar();
                            if (objERPBatchCode != null && objERPBatchCode != System.DBNull.Value)
                            {
                                strExtension = objERPBatchCode.ToString();
                            }

                            string strSourceFile = SPLITFILEPATH + fileInfo.Name.ToString();

                            // When firstSplitImport is set, no data is parsed or inserted. The
                            // file is still logged in SPLITFILEINFO and moved to backup.
                            if (!firstSplitImport)
                            {
                                dt_cur = new DataTable();
                                if (strFileType.ToUpper() == "TXT")
                                {
                                    // The prefix picks which layout call runs before the read. A
                                    // prefix with no branch here goes straight to the read with no
                                    // layout call first.
                                    if (Selection.StartsWith("IN") || Selection.StartsWith("OT"))
                                    {
                                        txtToDt.iniFileCreationIN(SPLITFILEPATH, fileInfo.Name.ToString());
                                    }
                                    else if (Selection.StartsWith("DN"))
                                    {
                                        txtToDt.iniFileCreationDN(SPLITFILEPATH, fileInfo.Name.ToString());
                                    }
                                    else if (Selection.StartsWith("AD"))
                                    {
                                        txtToDt.iniFileCreationAD(SPLITFILEPATH, fileInfo.Name.ToString());
                                    }
                                    else if (Selection.StartsWith("PR"))
                                    {
                                        txtToDt.iniFileCreationPR(SPLITFILEPATH, fileInfo.Name.ToString());
                                    }
                                    else if (Selection.StartsWith("SU"))
                                    {
                                        txtToDt.iniFileCreationSU(SPLITFILEPATH, fileInfo.Name.ToString());
                                    }
                                    else if (Selection.StartsWith("BL"))
                                    {
                                        txtToDt.iniFileCreationBILL(SPLITFILEPATH, fileInfo.Name.ToString());
                                    }
                                    else if (Selection.StartsWith("OS"))
                                    {
                                        txtToDt.iniFileCreationOS(SPLITFILEPATH, fileInfo.Name.ToString());
                                    }
                                    else if (Selection.StartsWith("CL"))
                                    {
                                        txtToDt.iniFileCreationCL(SPLITFILEPATH, fileInfo.Name.ToString());
                                    }
                                    else if (Selection.StartsWith("RT"))
                                    {
                                        txtToDt.iniFileCreationRT(SPLITFILEPATH, fileInfo.Name.ToString());
                                    }
                                    else if (Selection.StartsWith("PR"))
                                    {
                                        txtToDt.iniFileCreationPR(SPLITFILEPATH, fileInfo.Name.ToString());
                                    }
                                    dt_cur = new DataTable();
                                    dt_cur = txtToDt.returnTableImporting(SPLITFILEPATH, fileInfo.Name.ToString(), Distid, Selection);
                                }
                                else if (strFileType.ToUpper() == "CSV")
                                {
                                    if (Selection.StartsWith("IN") || Selection.StartsWith("OT"))
                                    {
                                        txtToDt.iniFileCreationINCSVImport(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    else if (Selection.StartsWith("DN"))
                                    {
                                        txtToDt.iniFileCreationDNCSVImport(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    else if (Selection.StartsWith("AD"))
                                    {
                                        txtToDt.iniFileCreationADCSVImport(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    else if (Selection.StartsWith("PR"))
                                    {
                                        txtToDt.iniFileCreationPRCSVImport(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    else if (Selection.StartsWith("SU"))
                                    {
                                        txtToDt.iniFileCreationSUCSV(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    else if (Selection.StartsWith("BL"))
                                    {
                                        txtToDt.iniFileCreationBILLCSV(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    else if (Selection.StartsWith("OS"))
                                    {
                                        txtToDt.iniFileCreationOSCSV(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    else if (Selection.StartsWith("CL"))
                                    {
                                        // FORMAT2 is compared after ToUpper, so any letter case
                                        // picks the alternate closing-stock layout.
                                        if (ClosingStockFileFormat.ToUpper().Equals("FORMAT2"))
                                            txtToDt.iniFileCreationCLCSVFormat2(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                        else
                                            txtToDt.iniFileCreationCLCSV(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    else if (Selection.StartsWith("RT"))
                                    {
                                        txtToDt.iniFileCreationRTCSV(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    else if (Selection.StartsWith("PR"))
                                    {
                                        txtToDt.iniFileCreationPRCSV(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    else if (Selection.StartsWith("CP"))
                                    {
                                        txtToDt.iniFileCreationCDNCSV(SPLITFILEPATH, fileInfo.Name.ToString(), FIELDSEPARATOR);
                                    }
                                    // The layout call received FIELDSEPARATOR, but the reader's
                                    // delimiter is set to COLUMNSEPARATOR just before reading.
                                    txtToDt.delimiter = COLUMNSEPARATOR;
                                    dt_cur = new DataTable();
                                    dt_cur = txtToDt.ReadCSVToTableImporting(SPLITFILEPATH, fileInfo.Name.ToString(), Selection, Distid);
                                }

                                // An empty table skips the bulk copy, but the SPLITFILEINFO
                                // record, the stamp and the move below still happen.
                                if (dt_cur.Rows.Count > 0)
                                {
                                    // Setting BatchSize to the row count sends the whole table as
                                    // a single batch.
                                    objbulkcopy.BatchSize = dt_cur.Rows.Count;
                                    // The prefix picks the destination table. If no branch
                                    // matches, DestinationTableName stays unset, WriteToServer
                                    // throws, and the inner catch logs the file as failed.
                                    if (Selection.StartsWith("IN"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.unlinkedsales";
                                        txtToDt.WriteToLogFile("Import IN File --->> " + fileInfo.Name.ToString(), System.DateTime.Now.ToString());
                                    }
                                    else if (Selection.StartsWith("DN"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.unlinkedpurchases";
                                        txtToDt.WriteToLogFile("Import DN File --->> " + fileInfo.Name.ToString(), System.DateTime.Now.ToString());
                                    }
                                    else if (Selection.StartsWith("OT"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.unlinkedothertransaction";
                                        txtToDt.WriteToLogFile("Import OT File --->> " + fileInfo.Name.ToString(), System.DateTime.Now.ToString());
                                    }
                                    else if (Selection.StartsWith("AD"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.DISTRIBUTORSCUSTOMERMASTER_BULKINSERT";
                                        txtToDt.WriteToLogFile("Import AD File --->> " + fileInfo.Name.ToString(), System.DateTime.Now.ToString());
                                        // Every row gets the run date dtToday in InsertDate, so
                                        // the parsed table must contain that column or the indexer
                                        // throws.
                                        for (int i = 0; i < dt_cur.Rows.Count; i++)
                                            dt_cur.Rows[i]["InsertDate"] = dtToday;
                                    }
                                    else if (Selection.StartsWith("PR"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.DISTRIBUTORSITEMMASTER_BULKINSERT";
                                        txtToDt.WriteToLogFile("Import PR File --->> " + fileInfo.Name.ToString(), System.DateTime.Now.ToString());
                                        for (int i = 0; i < dt_cur.Rows.Count; i++)
                                            dt_cur.Rows[i]["InsertDate"] = dtToday;
                                    }
                                    else if (Selection.StartsWith("SU"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.DISTRIBUTORSSUPPLIERMASTER";
                                    }
                                    else if (Selection.StartsWith("BL"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.TorrarixBillingDetails";
                                        for (int i = 0; i < dt_cur.Rows.Count; i++)
                                            dt_cur.Rows[i]["TimeStamp"] = dtToday;
                                        txtToDt.WriteToLogFile("Import BILL File --->> " + fileInfo.Name.ToString(), System.DateTime.Now.ToString());
                                    }
                                    else if (Selection.StartsWith("OS"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.TorrarixOutstanding";
                                        for (int i = 0; i < dt_cur.Rows.Count; i++)
                                            dt_cur.Rows[i]["InsertDate"] = dtToday;
                                        txtToDt.WriteToLogFile("Import BILL File --->> " + fileInfo.Name.ToString(), System.DateTime.Now.ToString());
                                    }
                                    else if (Selection.StartsWith("CL"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.UnlinkedClosingStock";
                                        txtToDt.WriteToLogFile("Import ClosingStock File --->> " + fileInfo.Name.ToString(), System.DateTime.Now.ToString());
                                    }
                                    else if (Selection.StartsWith("RT"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.TorrarixSalesReturn";
                                        txtToDt.WriteToLogFile("Import SalesReturn File --->> " + fileInfo.Name.ToString(), System.DateTime.Now.ToString());
                                    }
                                    else if (Selection.StartsWith("CP"))
                                    {
                                        objbulkcopy.DestinationTableName = "dbo.unlinkedcompanypurchases";
                                        txtToDt.WriteToLogFile("Import CP File --->> " + fileInfo.Name.ToString(), System.DateTime.Now.ToString());
                                    }
                                    // A timeout of 0 lets the bulk copy run with no time limit.
                                    objbulkcopy.BulkCopyTimeout = 0;
                                    // No column mappings are set, so columns are matched by
                                    // ordinal position and dt_cur's column order must match the
                                    // destination table.
                                    objbulkcopy.WriteToServer(dt_cur);
                                    txtToDt.WriteToLogFile("NO Previous File For Distributor " + Distid, "Insert Count::" + dt_cur.Rows.Count.ToString());
                                    if (Selection.StartsWith("IN"))
                                    {
                                        // In debug mode, the rows just inserted from an IN file
                                        // are also written to a text file under DebugMode.
                                        if (debugMode)
                                        {
                                            if (!Directory.Exists(myPath + "//DebugMode"))
                                            {
                                                Directory.CreateDirectory(myPath + "//DebugMode");
                                            }
                                            // The name is built from the ERP code, the file date,
                                            // the current time with colons removed (14:05:09
                                            // becomes 140509) and firstSplitImport as the
                                            // extension, which is always False inside this branch.
                                            WriteDtToTextFile(dt_cur, myPath + "//DebugMode//" + strERPBatchCode + "_INSERT_" + dtDtPSTime.Date.ToString("yyyyMMdd") + "_" + System.DateTime.Now.ToLongTimeString().Replace(":", "") + "." + firstSplitImport.ToString());
                                            txtToDt.WriteToLogFile("For Distributor " + strERPBatchCode, ", Insert File: " + strERPBatchCode + "_INSERT_" + dtDtPSTime.Date.ToString("yyyyMMdd") + "_" + System.DateTime.Now.ToLongTimeString().Replace(":", "") + "." + firstSplitImport.ToString());
                                        }
                                    }
                                }

                            }

                            // ODBC binds the ? markers by position, so the parameter names are
                            // ignored. The values fill columns in this order: distributor, type,
                            // file date, file time, the literal True, import date, and then five
                            // nulls.
                            string strInsertQuery = "insert into SPLITFILEINFO values(?,?,?,?,'True',?,null,null,null,null,null)";

                            cmd.Connection = conn;
                            cmd.CommandText = strInsertQuery;
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@DistributorId", Distid);
                            cmd.Parameters.AddWithValue("@FileType", Selection);
                            cmd.Parameters.AddWithValue("@FileDate", DateTime.Parse(strDtPSTime).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                            cmd.Parameters.AddWithValue("@FileTime", dtpstime);
                            cmd.Parameters.AddWithValue("@ImportDate", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
                            cmd.ExecuteNonQuery();

                            // SQL Server style 106 gives dd mon yyyy, and replacing the spaces
                            // with slashes yields a dd/Mon/yyyy stamp of today's date.
                            OdbcCommand cmdupdate = new OdbcCommand("UPDATE DISTRIBUTORMASTER SET TRANSFERCODE=replace(convert(NVARCHAR, getdate(), 106), ' ', '/') WHERE ID=?", conn);
                            cmdupdate.Parameters.AddWithValue("@DistributorId", Distid);
                            cmdupdate.ExecuteNonQuery();


                            // Any backup already stored under the same name is deleted first,
                            // since File.Move throws when the destination exists.
                            DirectoryInfo dirInfo = new DirectoryInfo(backupFilePath);
                            string fname = fileInfo.Name.ToString();
                            FileInfo[] fi = dirInfo.GetFiles(fname);
                            if (fi.Length != 0)
                            {
                                File.Delete(backupFilePath + "\\" + fi[0].Name);
                            }
                            // Moving the file out of SPLITFILEPATH is what stops a later run from
                            // importing it again.
                            File.Move(strSourceFile, backupFilePath + "\\" + fileInfo.Name.ToString());
                            File.Delete(strSourceFile);
                        }

                        // Both connections are closed per file, and the finally block also
                        // disposes them.
                        SqlConn.Close();

                        conn.Close();
                        conn.Dispose();
                    }
                    catch (Exception ex)
                    {
                        string strEx = ex.ToString();
                        Console.WriteLine("The process failed: {0}", ex.ToString());

                        txtToDt.WriteToLogFile("The process failed: {0} ", ex.ToString());
                        txtToDt.WriteToErrorLogFile(Environment.NewLine + "Error In File ", fileInfo.Name.ToString(), logErrorFile);
                        txtToDt.WriteToErrorLogFile("The process failed: {0} ", ex.ToString(), logErrorFile);
                        isFileCompleted = true;
                    }
                    finally
                    {
                        // Runs after every file, whether it succeeded or failed, so no connection
                        // stays open between iterations.
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                            conn.Dispose();
                        }
                        
                        if (SqlConn.State == ConnectionState.Open)
                        {
                            SqlConn.Close();
                            SqlConn.Dispose();
                        }
                    }

                } // foreach

                // Actualiza la tabla DistributorDeletePeriod
                // para reflejar que los archivos fueron importados correctamente
                if (!isFileCompleted)
                {
                    // Distid and Selection are the values left by the last processed file. With no
                    // matching files, Distid is still empty and Selection is the caller's value or
                    // "*".
                    conn.ConnectionString = connectionstring;
                    conn.Open();
                    cmd.CommandText = "Update DistributorDeletePeriod set IsFileComplete='true' where Distributorid=? and FileType = ?";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@DistributorId", Distid);
                    cmd.Parameters.AddWithValue("@FileType", Selection);
                    cmd.Connection = conn;
                    // A command timeout of 0 removes the time limit for this update.
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                    conn.Close();
                    conn.Dispose();

                    SqlConn.Close();
                    SqlConn.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-file handling, such as enumerating the folder
                // or the final update. These are logged and not rethrown.
                string strEx = ex.ToString();
                Console.WriteLine("The process failed: {0}", ex.ToString());
                txtToDt.WriteToLogFile("The process failed: {0} ", ex.ToString());
                txtToDt.WriteToErrorLogFile("The process failed: {0} ", ex.ToString(), logErrorFile);
            }
            finally
            {
                // Runs once at the end and closes any connection still open after an outer
                // failure.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                    conn.Dispose();
                }

                if (SqlConn.State == ConnectionState.Open)
                {
                    SqlConn.Close();
                    SqlConn.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies filename from receivedFilesPath into a backup subfolder of strClosingFilePath
        /// named after dtToday, then deletes the source file.
        /// </summary>
        public void fileBackup(string filename)
        {
            DateTime dt = dtToday.Date;
            // The folder name uses ddMMMyyyy, so the month part is the current culture's month
            // abbreviation.
            string datestr = dt.Date.ToString("ddMMMyyyy");

            if (!System.IO.Directory.Exists(strClosingFilePath + @"\BACKUP\" + datestr))
            {
                System.IO.Directory.CreateDirectory(strClosingFilePath + @"\BACKUP\" + datestr);
            }

            // The last four characters are taken to be the extension and dropped, and a timestamp
            // plus .txt is added. For example, "CL_data.csv" becomes "CL_data_<yyyyMMddHHmm>.txt".
            // A name shorter than four characters makes Substring throw.
            string backuppath = filename.Substring(0, filename.Length - 4) + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";

            // The copy overwrites any backup of the same name from the same minute, and the source
            // is deleted only after the copy succeeds.
            System.IO.File.Copy(receivedFilesPath + @"\" + filename, strClosingFilePath + @"\BACKUP\" + datestr + @"\" + backuppath, true);
            System.IO.File.Delete(receivedFilesPath + @"\" + filename);
        }

    }//class
}
