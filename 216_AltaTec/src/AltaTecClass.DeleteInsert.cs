/*
 * Splits a distributor's incoming data files by day, deletes single files, and re-imports rejected
 * period files. Both import methods work out a file type code and distributor from the file name,
 * then look up the distributor's settings over ODBC. They store the results in shared fields such
 * as DIST_ID, DIST_ERPCODE, dtCommon, FILETYPE, FILEEXTENSION and DISTDATEFORMAT, and later steps
 * in the same call read these back. The re-import path then clears the old period data in the
 * database and in the backup folder, loads the split files, and moves the cutoff date back. Each
 * method catches its own exceptions, logs them and returns false.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.Threading;
using System.Diagnostics;
namespace AltaTec
{
    public partial class AltaTecClass
    {
        /// <summary>
        /// Picks the file type and distributor from the name, loads their settings into shared
        /// fields, and splits only transaction types. It returns true once all steps finish and
        /// false on any caught error, such as an unknown ERP code.
        /// </summary>
        public bool SplitApprovedBlankFiles(String strFileName, String strFolderPath)
        {
            string strFileType = "";
            bool result = false;
            try
            {
                txtToDt.WriteToLogFile("Start Process : SplitApprovedBlankFiles() ", " called ");
                // When strFolderPath is empty, inspectedDirectory keeps whatever value it had
                // before.
                if (strFolderPath != "")
                    inspectedDirectory = new DirectoryInfo(strFolderPath);



                OdbcCommand cmd;
                object oresult;

                // Names with an underscore use the pattern prefix_ERPCODE_TYPE.ext. Other names
                // carry a two-letter type and a two-character distributor id at the front.
                if (strFileName.Contains("_"))
                {
                    // Worked example for "ABC_D123_SALE.csv": cutting at the first '.' gives
                    // "ABC_D123_SALE". The last '_' in the full name is at index 8, so the type
                    // becomes "SALE".
                    strFileType = strFileName.ToString().Substring(0, strFileName.IndexOf('.'));
                    strFileType = strFileType.Substring(strFileName.LastIndexOf('_') + 1);
                    // Same example: the text before the last '_' is "ABC_D123", and the text after
                    // its own last '_' gives the ERP code "D123".
                    DIST_ERPCODE = strFileName.ToString().Substring(0, strFileName.LastIndexOf('_'));
                    DIST_ERPCODE = DIST_ERPCODE.Substring(DIST_ERPCODE.LastIndexOf('_') + 1);

                    conn = new OdbcConnection(ConString);
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();

                    // The ERP code is sent as a positional ODBC parameter, so it is bound to the
                    // '?' marker rather than joined into the SQL text.
                    cmd = new OdbcCommand("SELECT distributorid FROM pdistributor WHERE ERPCode = ?", conn);
                    cmd.Parameters.AddWithValue("@ERPCode", DIST_ERPCODE ?? "");

                    oresult = cmd.ExecuteScalar();

                    // If no distributor matches, the file is not processed.
                    if (!(oresult == null || oresult == System.DBNull.Value))
                    {
                        DIST_ID = oresult.ToString();
                    }
                    else
                    {
                        conn.Close();
                        // Thrown after closing the connection. The general catch below logs it and
                        // the method returns false, so nothing is split.
                        throw new Exception("No distributor found for ERP code " + DIST_ERPCODE);
                    }

                    cmd = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = ?", conn);
                    cmd.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");

                    oresult = cmd.ExecuteScalar();

                    // If the distributor has no settings row, strDistDateFormat keeps its earlier
                    // value.
                    if (!(oresult == null || oresult == System.DBNull.Value))
                    {
                        strDistDateFormat = oresult.ToString();
                    }

                    // Maps the word in the file name to the two-letter code used by later steps,
                    // and picks the matching XML-defined table as dtCommon. There is no default
                    // case, so an unknown word stays as it is and dtCommon keeps its earlier
                    // table.
                    switch (strFileType)
                    {
                        case "RETAILER":
                            strFileType = "AD";
                            dtCommon = dtXMLRetailer;
                            break;
                        case "PRODUCT":
                            strFileType = "PR";
                            dtCommon = dtXMLProduct;
                            break;
                        case "SALE":
                            strFileType = "IN";
                            dtCommon = dtXMLSales;
                            break;
                        case "PURCHASE":
                            strFileType = "DN";
                            dtCommon = dtXMLPurchase;
                            break;
                        case "ADJUSTMENT":
                            strFileType = "OT";
                            dtCommon = dtXMLOtherTrans;
                            break;
                        case "OUTSTANDING":
                            strFileType = "OS";
                            dtCommon = dtXMLOutstanding;
                            break;
                        case "BILL":
                            strFileType = "BL";
                            dtCommon = dtXMLBill;
                            break;
                        case "CLOSINGSTOCK":
                            strFileType = "CL";
                            dtCommon = dtXMLClosingStock;
                            break;
                        case "RETURNS":
                            strFileType = "RT";
                            dtCommon = dtXMLReturn;
                            break;
                    }
                }
                else
                {
                    conn = new OdbcConnection(ConString);
                    conn.Open();
                    // Worked example for "IN05x.txt": the type is "IN" and DIST_ID is "05". The
                    // switch is not used here, so dtCommon is not changed.
                    strFileType = strFileName.ToString().Substring(0, 2);
                    DIST_ID = strFileName.ToString().Substring(2, 2);
                }
                // Returns one string that joins the file-type control id, the extension control id
                // and the date format with commas. The split below then reads them in that order.
                cmd = new OdbcCommand("select a.ControlId +','+b.ControlId +','+dateformat  from DistributorFileTypeSettings, FileTypeMaster a , FileTypeMaster b where DistributorFileTypeSettings.DistributorId=? and FileType = a.Id and FileExtension=b.id", conn);
                cmd.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");
                oresult = cmd.ExecuteScalar();

                // When no row comes back, FILETYPE, FILEEXTENSION and DISTDATEFORMAT keep the
                // values from an earlier call.
                if (!(oresult == null || oresult == System.DBNull.Value))
                {
                    validParameters = oresult.ToString().Split(',');
                    FILETYPE = validParameters[0];
                    FILEEXTENSION = validParameters[1];
                    DISTDATEFORMAT = validParameters[2];
                }

                conn.Close();
                conn.Dispose();


                // Only sales, purchase, other-transaction and return files are split by day here.
                // Retailer, product, outstanding, bill and closing-stock files only get their
                // settings loaded.
                if (strFileType == "IN" || strFileType == "DN" || strFileType == "OT" || strFileType == "RT")
                {
                    splitBlankFileDaywise(strFolderPath, strFileName, DIST_ID, dtCommon, strFileType, receivedFilesPath);
                }

                // Opens a fresh connection on the shared conn field, so conn is open when the
                // method returns successfully.
                conn = new OdbcConnection(ConString);
                conn.Open();

                result = true;
                txtToDt.WriteToLogFile("End Process : SplitApprovedBlankFiles() ", System.Environment.NewLine);
            }
            catch (ThreadAbortException tae)
            {
                txtToDt.WriteToLogFile("SplitApprovedBlankFiles() failed ", tae.ToString());
                txtToDt.WriteToAppLogFile("SplitApprovedBlankFiles() failed for " + strFileType + " : " + DIST_ERPCODE + " ", tae.ToString());
            }
            catch (Exception exc)
            {
                result = false;
                txtToDt.WriteToAppLogFile("SplitApprovedBlankFiles " + strFileType + " : " + DIST_ERPCODE + " ", exc.Message);
            }
            return result;
        }
        /// <summary>
        /// Returns true when the file was deleted and also when it did not exist. It returns false
        /// only if checking or deleting throws, and that error goes to the app log.
        /// </summary>
        public bool DeleteFileFromFolder(String strFileName, String strFolderPath)
        {
            bool blnFile = false;
            String strFile = String.Empty;
            // Folder and name are joined with "//", for example "C:\in" and "a.txt" give
            // "C:\in//a.txt".
            strFile = strFolderPath + "//" + strFileName;
            try
            {

                FileInfo objDelFile = new FileInfo(strFile);
                if (objDelFile.Exists)
                {
                    objDelFile.Delete();
                    txtToDt.WriteToLogFile("File deleted successfully -  " + strFileName + " ", "");
                }
                blnFile = true;
            }
            catch (Exception exc)
            {
                blnFile = false;
                txtToDt.WriteToAppLogFile("File not deleted or error in file -  " + strFileName + " ", exc.Message);
            }
            return blnFile;
        }
        /// <summary>
        /// Re-imports every file for one distributor found in PeriodRejectedDiffPath. For each file
        /// it splits it, clears the old data for its date range and loads it again. After the loop
        /// it can post data, moves the cutoff date back to the earliest start date, and moves the
        /// files to WHOLEFILEFOLDERPATH. It returns true only if at least one file was imported in
        /// its period and all steps after that finish.
        /// </summary>
        public bool ImportSplittedFilesOldDeleteInsert(String strDistERPCode, string DiffCutOffDate)
        {
            string strFileType = "";
            bool IsMonthProcessed = false;
            // The same command object is reused for every statement below. Because ODBC binds '?'
            // markers by position, the parameter list is cleared before each new statement.
            OdbcCommand cmdInsertFiles = new OdbcCommand();
            DateTime minDate = new DateTime();
            // minDate starts at today's date and is lowered to the earliest StartDate of any file
            // imported below. It later becomes the new cutoff date.
            minDate = dtToday.Date;
            bool result = false;
            // StartDate values before this floor send the file to WHOLEFILEFOLDERPATH without
            // importing it.
            DateTime MinPostDate = new DateTime(1900, 1, 1);
            try
            {
                txtToDt.WriteToLogFile("Start Process : ImportSplittedFilesOldDeleteInsert() ", " called ");
                if (PeriodRejectedDiffPath != "")
                    inspectedDirectory = new DirectoryInfo(PeriodRejectedDiffPath);



                OdbcCommand cmd;
                object oresult;
                // Only top-level files named companyalias_ERPcode_anything are picked up, so files
                // of other distributors in the same folder are skipped.
                foreach (FileInfo fi in inspectedDirectory.GetFiles(COMPANYALIAS + "_" + strDistERPCode + "_*.*", SearchOption.TopDirectoryOnly))
                {
                    if (fi.Name != "schema.ini")
                    {

                        if (fi.Name.Contains("_"))
                        {
                            strFileType = fi.Name.ToString().Substring(0, fi.Name.IndexOf('.'));
                            strFileType = strFileType.Substring(fi.Name.LastIndexOf('_') + 1);
                            DIST_ERPCODE = fi.Name.ToString().Substring(0, fi.Name.LastIndexOf('_'));
                            DIST_ERPCODE = DIST_ERPCODE.Substring(DIST_ERPCODE.LastIndexOf('_') + 1);

                            conn = new OdbcConnection(ConString);
                            if (conn.State == ConnectionState.Closed)
                                conn.Open();

                            cmd = new OdbcCommand("SELECT distributorid FROM pdistributor WHERE ERPCode = ?", conn);
                            cmd.Parameters.AddWithValue("@ERPCode", DIST_ERPCODE ?? "");

                            oresult = cmd.ExecuteScalar();

                            // Unlike SplitApprovedBlankFiles, an unknown ERP code does not stop
                            // the run. DIST_ID keeps its earlier value.
                            if (!(oresult == null || oresult == System.DBNull.Value))
                            {
                                DIST_ID = oresult.ToString();
                            }

                            cmd = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = ?", conn);
                            cmd.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");

                            oresult = cmd.ExecuteScalar();

                            if (!(oresult == null || oresult == System.DBNull.Value))
                            {
                                strDistDateFormat = oresult.ToString();
                            }

                            switch (strFileType)
                            {
                                case "RETAILER":
                                    strFileType = "AD";
                                    dtCommon = dtXMLRetailer;
                                    break;
                                case "PRODUCT":
                                    strFileType = "PR";
                                    dtCommon = dtXMLProduct;
                                    break;
                                case "SALE":
                                    strFileType = "IN";
                                    dtCommon = dtXMLSales;
                                    break;
                                case "PURCHASE":
                                    strFileType = "DN";
                                    dtCommon = dtXMLPurchase;
                                    break;
                                case "ADJUSTMENT":
                                    strFileType = "OT";
                                    dtCommon = dtXMLOtherTrans;
                                    break;
                                case "OUTSTANDING":
                                    strFileType = "OS";
                                    dtCommon = dtXMLOutstanding;
                                    break;
                                case "BILL":
                                    strFileType = "BL";
                                    dtCommon = dtXMLBill;
                                    break;
                                case "CLOSINGSTOCK":
                                    strFileType = "CL";
                                    dtCommon = dtXMLClosingStock;
                                    break;
                                case "RETURNS":
                                    strFileType = "RT";
                                    dtCommon = dtXMLReturn;
                                    break;
                            }
                        }
                        else
                        {
                            // The name is parsed the same way as in SplitApprovedBlankFiles:
                            // two-letter type, then a two-character id.
                            conn.Open();
                            strFileType = fi.Name.ToString().Substring(0, 2);
                            DIST_ID = fi.Name.ToString().Substring(2, 2);
                        }
                        cmd = new OdbcCommand("select a.ControlId +','+b.ControlId +','+dateformat  from DistributorFileTypeSettings, FileTypeMaster a , FileTypeMaster b where DistributorFileTypeSettings.DistributorId=? and FileType = a.Id and FileExtension=b.id", conn);
                        cmd.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");
                        oresult = cmd.ExecuteScalar();

                        if (!(oresult == null || oresult == System.DBNull.Value))
                        {
                            validParameters = oresult.ToString().Split(',');
                            FILETYPE = validParameters[0];
                            FILEEXTENSION = validParameters[1];
                            DISTDATEFORMAT = validParameters[2];
                        }

                        conn.Close();
                        conn.Dispose();
                        // Master and transaction types are split by day into
                        // PeriodRejectedSplitPath. Outstanding, bill and closing-stock files go
                        // through the BILL variant, which is given no target path. Other codes are
                        // not split.
                        if (strFileType == "AD" || strFileType == "PR" || strFileType == "IN" || strFileType == "DN" || strFileType == "OT" || strFileType == "RT")
                        {
                            splitFileDaywiseNewNaming(PeriodRejectedDiffPath, fi.Name, DIST_ID, dtCommon, strFileType, PeriodRejectedSplitPath);

                        }
                        else if (strFileType == "OS" || strFileType == "BL" || strFileType == "CL")
                        {
                            splitFileDaywiseNewNamingBILL(PeriodRejectedDiffPath, fi.Name, DIST_ID, dtCommon, strFileType);

                        }

                        conn = new OdbcConnection(ConString);
                        conn.Open();
                        // StartDate and EndDate are shared fields and are read here right after
                        // the split step.
                        if (StartDate >= MinPostDate)
                        {


                            // prDeleteUnlinkedSales is run both before and after the period row is
                            // rewritten. In between, the DistributorDeletePeriod row for this
                            // distributor and type is replaced.
                            cmdInsertFiles.Parameters.Clear();
                            cmdInsertFiles.CommandText = "exec prDeleteUnlinkedSales ?, ?";
                            cmdInsertFiles.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");
                            cmdInsertFiles.Parameters.AddWithValue("@FileType", strFileType ?? "");
                            cmdInsertFiles.Connection = conn;
                            // A timeout of zero lets these statements run with no time limit.
                            cmdInsertFiles.CommandTimeout = 0;
                            txtToDt.WriteToLogFile("command::", "Delete Unlinked " + strFileType);
                            cmdInsertFiles.ExecuteNonQuery();

                            cmdInsertFiles.Parameters.Clear();
                            cmdInsertFiles.CommandText = "Delete DistributorDeletePeriod where Distributorid=? and FileType = ?";
                            cmdInsertFiles.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");
                            cmdInsertFiles.Parameters.AddWithValue("@FileType", strFileType ?? "");
                            cmdInsertFiles.Connection = conn;
                            cmdInsertFiles.CommandTimeout = 0;

                            cmdInsertFiles.ExecuteNonQuery();

                            cmdInsertFiles.Parameters.Clear();
                            // The four parameters fill the first four columns in table order:
                            // distributor, start, end and file type. The fifth column is fixed to
                            // 'false'.
                            cmdInsertFiles.CommandText = "insert into DistributorDeletePeriod values (?,?,?,?,'false')";
                            cmdInsertFiles.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");
                            // Dates are sent as text in the invariant dd/MMM/yyyy form: a
                            // two-digit day, an English three-letter month and a four-digit year.
                            // This keeps the format the same whatever the machine's culture is.
                            cmdInsertFiles.Parameters.AddWithValue("@StartDate", StartDate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                            cmdInsertFiles.Parameters.AddWithValue("@EndDate", EndDate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                            cmdInsertFiles.Parameters.AddWithValue("@FileType", strFileType ?? "");
                            cmdInsertFiles.Connection = conn;
                            cmdInsertFiles.CommandTimeout = 0;

                            cmdInsertFiles.ExecuteNonQuery();



                            cmdInsertFiles.Parameters.Clear();
                            cmdInsertFiles.CommandText = "exec prDeleteUnlinkedSales ?, ?";
                            cmdInsertFiles.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");
                            cmdInsertFiles.Parameters.AddWithValue("@FileType", strFileType ?? "");
                            cmdInsertFiles.Connection = conn;
                            cmdInsertFiles.CommandTimeout = 0;
                            txtToDt.WriteToLogFile("command::", "Delete Unlinked " + strFileType);
                            cmdInsertFiles.ExecuteNonQuery();


                            // Removes the stored backup split file for each day in the period so
                            // the re-import can create it again. Only the first match per day is
                            // deleted.
                            foreach (DateTime date in EachDay(StartDate, EndDate))
                            {
                                DirectoryInfo dir = new DirectoryInfo(backupFilePath);
                                // Worked example: type "IN", DIST_ID "007" and extension "csv"
                                // give "IN_7_" followed by the yyyyMMdd day and "_*.csv", because
                                // int.Parse drops the leading zeros. A non-numeric DIST_ID throws,
                                // and the general catch then returns false.
                                String filtername = strFileType + "_" + int.Parse(DIST_ID) + "_" + date.Date.ToString("yyyyMMdd") + "_*." + FILEEXTENSION + "";
                                FileInfo[] files = dir.GetFiles(filtername);
                                if (files.Length > 0)
                                {
                                    File.Delete(backupFilePath + "\\" + files[0].Name);
                                }
                            }

                            cmdInsertFiles.Parameters.Clear();
                            // Clears the split-file records for the same distributor, type and
                            // inclusive date range before the split files are imported.
                            cmdInsertFiles.CommandText = "Delete SPLITFILEINFO where Distributor=? and FileType = ? and Date>=? and Date<=? ";
                            cmdInsertFiles.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");
                            cmdInsertFiles.Parameters.AddWithValue("@FileType", strFileType ?? "");
                            cmdInsertFiles.Parameters.AddWithValue("@StartDate", StartDate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                            cmdInsertFiles.Parameters.AddWithValue("@EndDate", EndDate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                            cmdInsertFiles.Connection = conn;
                            cmdInsertFiles.CommandTimeout = 0;
                            txtToDt.WriteToLogFile("command::", "Delete SPLITFILEINFO " + strFileType);

                            cmdInsertFiles.ExecuteNonQuery();


                            // Loads the split files for this distributor and type from
                            // PeriodRejectedSplitPath, after the old rows above have been removed.
                            ImportINFileAsOldDeleteInsert(ConString, strFileType, "", DIST_ID, PeriodRejectedSplitPath);
                            conn.Close();
                            conn.Dispose();
                            IsMonthProcessed = true;

                            txtToDt.WriteToLogFile("command:: flagImportPosting = ", IsMonthProcessed.ToString());
                            // Worked example: if an earlier file set minDate to its StartDate and
                            // this file starts three days earlier, minDate moves back three days.
                            if (minDate > StartDate)
                            {
                                minDate = StartDate;
                            }
                            txtToDt.WriteToLogFile("command:: minDate = ", minDate.ToString());
                        }
                        else
                        {
                            // Copies with overwrite and then deletes the source, which moves an
                            // out-of-range file to WHOLEFILEFOLDERPATH.
                            File.Copy(PeriodRejectedDiffPath + "/" + fi.Name, WHOLEFILEFOLDERPATH + "/" + fi.Name, true);
                            File.Delete(PeriodRejectedDiffPath + "/" + fi.Name);
                        }
                    }
                }

                // Skipped when no file was imported, so the cutoff date is not touched and the
                // remaining files stay in place.
                if (IsMonthProcessed)
                {
                    // Data is posted here only when no cutoff date was passed in and posting is
                    // not done per distributor.
                    if (DiffCutOffDate == "" && !IsDistWisePostData)
                    {
                        PostDataDeleteInsert();
                    }
                    txtToDt.WriteToLogFile("command :: PostDataDeleteInsert ", " Done ");

                    conn = new OdbcConnection(ConString);
                    conn.Open();
                    // DIST_ID here is the distributor of the last file processed in the loop.
                    OdbcCommand cmdCheckIsDiffImport = new OdbcCommand("select DiffCutOffDate from DistributorFileTypeSettings where DistributorId=? ", conn);
                    cmdCheckIsDiffImport.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");
                    Object objDiffCutOffDate = cmdCheckIsDiffImport.ExecuteScalar();
                    // A non-empty stored cutoff is only moved back, never forward. The update
                    // matches only when IsDifferentialImport is 'true' and the stored date is
                    // later than minDate. A stored empty string leads to no update at all.
                    if (objDiffCutOffDate != null && objDiffCutOffDate != DBNull.Value)
                    {
                        String strDiffCutOffDate = objDiffCutOffDate.ToString();
                        if (strDiffCutOffDate != "")
                        {
                            cmdInsertFiles.Parameters.Clear();
                            cmdInsertFiles.CommandText = "update DistributorFileTypeSettings set DiffCutOffDate = ? where IsDifferentialImport='true' and Distributorid=? and DiffCutOffDate > ?";
                            cmdInsertFiles.Parameters.AddWithValue("@DiffCutOffDate", minDate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                            cmdInsertFiles.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");
                            cmdInsertFiles.Parameters.AddWithValue("@MinDate", minDate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                            cmdInsertFiles.Connection = conn;
                            cmdInsertFiles.CommandTimeout = 0;

                            cmdInsertFiles.ExecuteNonQuery();

                        }
                    }
                    else
                    {
                        //Nothing or empty is there in the DiffCutOffDate column then run the code 
                        if (Convert.ToString(objDiffCutOffDate) == "")
                        {
                            cmdInsertFiles.Parameters.Clear();
                            // A cutoff passed in by the caller is stored and also turns
                            // differential import on. Otherwise minDate is written, but only where
                            // differential import is already 'true'.
                            if (DiffCutOffDate != "")
                            {
                                cmdInsertFiles.CommandText = "update DistributorFileTypeSettings set DiffCutOffDate = ?,IsDifferentialImport='true' where  Distributorid=? ";
                                cmdInsertFiles.Parameters.AddWithValue("@DiffCutOffDate", DiffCutOffDate ?? "");
                                cmdInsertFiles.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");

                            }
                            else
                            {
                                cmdInsertFiles.CommandText = "update DistributorFileTypeSettings set DiffCutOffDate = ? where IsDifferentialImport='true' and Distributorid=? ";
                                cmdInsertFiles.Parameters.AddWithValue("@DiffCutOffDate", minDate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                                cmdInsertFiles.Parameters.AddWithValue("@DistributorId", DIST_ID ?? "");

                            }
                            cmdInsertFiles.Connection = conn;
                            cmdInsertFiles.CommandTimeout = 0;
                            cmdInsertFiles.ExecuteNonQuery();
                        }
                    }
                    txtToDt.WriteToLogFile("command :: set DiffCutOffDate ", " Done ");

                    result = true;
                    // This pattern has no '_' after the ERP code, so it can match more names than
                    // the loop's pattern. Each match is moved to WHOLEFILEFOLDERPATH, overwriting
                    // files there with the same name.
                    foreach (FileInfo fi in inspectedDirectory.GetFiles(COMPANYALIAS + "_" + strDistERPCode + "*.*", SearchOption.TopDirectoryOnly))
                    {
                        File.Copy(PeriodRejectedDiffPath + "/" + fi.Name, WHOLEFILEFOLDERPATH + "/" + fi.Name, true);
                        File.Delete(PeriodRejectedDiffPath + "/" + fi.Name);
                    }

                    conn.Close();
                    conn.Dispose();
                }


                txtToDt.WriteToLogFile("End Process : ImportSplittedFilesOldDeleteInsert() ", System.Environment.NewLine);
            }
            catch (ThreadAbortException tae)
            {
                txtToDt.WriteToLogFile("PostDataDeleteInsert() failed ", tae.ToString());
                txtToDt.WriteToAppLogFile("PostDataDeleteInsert() failed for " + strFileType + " : " + DIST_ERPCODE + " ", tae.ToString());
            }
            catch (Exception exc)
            {
                // Any other error is written to the app log with the last file type and ERP code
                // handled, and the method returns false.
                result = false;
                txtToDt.WriteToAppLogFile("importFiles " + strFileType + " : " + DIST_ERPCODE + " ", exc.Message);
            }
            return result;
        }
    }
}
