/*
 * Splits a distributor's uploaded TXT or CSV file into output files named
 * selection_distributor_yyyyMMdd_md5 in a verified or split folder. Each input is first opened
 * with a StreamReader only to learn its encoding, whose WebName chooses either the Windows-1252
 * reader or the Unicode reader on txtToDt. Date-bearing selections get one output file per day
 * that EachDay yields between the earliest and latest voucher dates, and each of these replaces
 * the file already there for that day. Other selections get a single file stamped with dtToday.
 * Every output file is first written under a hash-less name, closed, and then renamed to carry the
 * MD5 of its row text. The class fields fileReader, streamWriter, _Detected, StartDate and EndDate
 * are reassigned on every call, so calls on one instance share them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;
namespace AltaTec
{
    public partial class AltaTecClass
    {
        /// <summary>
        /// Handles both TXT and CSV input and writes to VERIFIEDFOLDERPATH. For selection "BL" it
        /// writes fixed-width day files, padding column i of each data row to the WIDTH held in row
        /// i of dtCommon, so dtCommon's row order must match the table's column order. For any
        /// other selection it copies the source file unchanged under a name stamped with dtToday
        /// and an MD5 suffix. A FILETYPE other than TXT or CSV produces nothing.
        /// </summary>
        private void splitFileDaywiseNewNamingBILL(string FOLDERPATH, string filename, string DIST_ID, DataTable dtCommon, string selection)
        {
            // The comparison upper-cases FILETYPE first, so "txt" and "Txt" also take this branch.
            if (FILETYPE.ToUpper() == "TXT")
            {
                // rowdata holds one output line while it is being built. rowValue accumulates
                // every line of the current output file so the MD5 can be taken over it, and it is
                // reset after each file.
                string rowdata = ""; string md5; string rowValue = "";
                txtToDt.WriteToLogFile("splitFileDaywiseNewNamingBILL ", " called ");
                DataTable dtRead = new DataTable();
                #region Read data
                string UnicodeOrASCII = ""; string textUPLOAD = "";
                // This reader is opened only to learn the encoding. StreamReader detects byte
                // order marks by default, so after ReadToEnd CurrentEncoding reflects a BOM if the
                // file has one and otherwise stays Encoding.Default. The comparison with
                // "Windows-1252" below is exact and case-sensitive.
                using (fileReader = new StreamReader(FOLDERPATH + "/" + filename, Encoding.Default))
                {
                    textUPLOAD = fileReader.ReadToEnd();
                    _Detected = fileReader.CurrentEncoding;
                    UnicodeOrASCII = _Detected.WebName;
                }
                // The using block has already disposed fileReader. Calling Close and Dispose again
                // on a disposed StreamReader does not throw.
                fileReader.Close();
                fileReader.Dispose();
                textUPLOAD = ""; //release the file text, no need to keep it in memory
                // The two txtToDt readers build dtRead from the same path. The only thing that
                // differs between them is the encoding handling chosen by the check above.
                if (UnicodeOrASCII == "Windows-1252")
                {
                    dtRead = txtToDt.returnTable(FOLDERPATH, filename, DIST_ID, selection);
                }
                else
                {
                    dtRead = txtToDt.returnTableUnicode(FOLDERPATH, filename, DIST_ID, selection);
                }

                if (selection == "BL")
                {
                    // Removes leading blank rows from the top of the table, but only when it has
                    // more than two rows. Each of the three passes removes row 0 if its
                    // Vouchernumber or VoucherDate is empty. Because a non-blank row 0 stays put,
                    // removal stops at the first real row. Example: rows [blank, blank, data,
                    // data] lose exactly two rows.
                    if (dtRead.Rows.Count > 2)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dtRead.Rows.Count > 0)
                            if (dtRead.Rows[0]["Vouchernumber"].ToString() == "" || dtRead.Rows[0]["VoucherDate"].ToString() == "")
                                dtRead.Rows.Remove(dtRead.Rows[0]);
                        }
                    }

                    // Does the same for trailing rows, removing at most three from the end. The
                    // inner Count check stops it from indexing into a table emptied by the earlier
                    // removals.
                    if (dtRead.Rows.Count > 0)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dtRead.Rows.Count > 0)
                            if (dtRead.Rows[dtRead.Rows.Count - 1]["Vouchernumber"].ToString() == "" || dtRead.Rows[dtRead.Rows.Count - 1]["VoucherDate"].ToString() == "")
                                dtRead.Rows.Remove(dtRead.Rows[dtRead.Rows.Count - 1]);
                        }
                    }

                    #endregion

                    // Cuts the name at the first '.', so "a.b.txt" becomes "a". A name with no dot
                    // makes IndexOf return -1, and Substring then throws
                    // ArgumentOutOfRangeException.
                    filename = filename.Substring(0, filename.IndexOf('.'));

                    // The output folder is created on first use.
                    if (!Directory.Exists(VERIFIEDFOLDERPATH))
                    {
                        Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                    }

                    #region write row
                    if (dtRead.Rows.Count > 0)
                    {
                        // DateStr is a temporary typed column. It lets Compute take MIN and MAX as
                        // dates rather than as strings, and it is removed again once both are
                        // read.
                        dtRead.Columns.Add("DateStr", typeof(System.DateTime));

                        foreach (System.Data.DataRow dr in dtRead.Rows)
                        {

                            // Reads Voucherdate by fixed positions: day from characters 0-1, month
                            // from 3-4 and year from 6-9. Only a dd?MM?yyyy layout with leading
                            // zeros parses, and any other value throws out of this method.
                            DateTime dt = new DateTime(Convert.ToInt32(dr["Voucherdate"].ToString().Substring(6, 4), 10), Convert.ToInt32(dr["Voucherdate"].ToString().Substring(3, 2), 10), Convert.ToInt32(dr["Voucherdate"].ToString().Substring(0, 2), 10));
                            dr["DateStr"] = dt;
                        }

                        // Compute returns the earliest date as an object. The value goes through
                        // current-culture ToString and Convert.ToDateTime, is formatted as
                        // dd/MMM/yyyy, and is parsed again below. This round trip therefore
                        // depends on the current culture.
                        string startdt = Convert.ToDateTime(dtRead.Compute("MIN(DateStr)", "").ToString()).ToString("dd/MMM/yyyy");
                        string enddt = Convert.ToDateTime(dtRead.Compute("MAX(DateStr)", "").ToString()).ToString("dd/MMM/yyyy");
                        dtRead.Columns.Remove("DateStr");

                        // If either string were empty, the matching bound would keep the default
                        // DateTime value.
                        DateTime StartDate = new System.DateTime();
                        DateTime EndDate = new System.DateTime();
                        if (startdt != "")
                        {
                            StartDate = System.DateTime.Parse(startdt);
                        }
                        if (enddt != "")
                        {
                            EndDate = System.DateTime.Parse(enddt);
                        }

                        // Each day from EachDay gets its own output file, whether or not any rows
                        // carry that date.
                        foreach (DateTime day in EachDay(StartDate, EndDate))
                        {
                            FileStream fs1;
                            // The wildcard matches an earlier output for the same selection,
                            // distributor and day, whatever its hash was.
                            // int.Parse(DIST_ID).ToString() drops leading zeros, so "0042" becomes
                            // "42". A DIST_ID that is not numeric throws FormatException.
                            string strFilesearchCriteria = selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_*.txt";
                            DirectoryInfo dir = new DirectoryInfo(VERIFIEDFOLDERPATH);
                            FileInfo[] files = dir.GetFiles(strFilesearchCriteria);

                            // Only the first match is deleted. The new file is always created
                            // under the hash-less name and renamed once it is written.
                            if (files.Length == 0)
                                fs1 = File.Create(VERIFIEDFOLDERPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + ".txt");
                            else
                            {
                                File.Delete(VERIFIEDFOLDERPATH + "\\" + files[0].Name); //NOT EMPTY FOLDER THEN , DELETE
                                fs1 = File.Create(VERIFIEDFOLDERPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + ".txt");
                            }
                            streamWriter = new StreamWriter(fs1);

                            // Matches rows by string equality against the day formatted as
                            // dd/MM/yyyy with the invariant culture, so values must carry leading
                            // zeros in exactly that form. Column lookup in the filter is
                            // case-insensitive, which is why "voucherdate" finds the Voucherdate
                            // column.
                            DataRow[] dtResult = dtRead.Select(" voucherdate = '" + day.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "'", "vouchernumber ASC,voucherdate ASC");

                            foreach (DataRow row in dtResult)
                            {
                                for (int i = 0; i < dtCommon.Rows.Count; i++)
                                {
                                    // PadRight pads but never truncates. Example: "AB" at width 5
                                    // becomes "AB   ", while a value longer than its WIDTH pushes
                                    // every later column to the right. WIDTH must parse as an int.
                                    rowdata += row[i].ToString().PadRight(int.Parse(dtCommon.Rows[i]["WIDTH"].ToString()));
                                }
                                streamWriter.WriteLine(rowdata);
                                // Lines are concatenated without newlines, so the hash covers the
                                // row text only and not the exact file bytes.
                                rowValue = rowValue + rowdata;
                                rowdata = "";
                            }
                            // The stream is closed before the rename because the file cannot be
                            // moved while it is still open. A day with no rows leaves an empty
                            // file, and its name is hashed from an empty rowValue.
                            streamWriter.Close(); fs1.Close();
                            md5 = getMd5Hash(rowValue);
                            // The final name is the hash-less name with "_" and the hash inserted
                            // before ".txt".
                            File.Move(VERIFIEDFOLDERPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + ".txt", VERIFIEDFOLDERPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_" + md5 + ".txt");
                            rowValue = "";
                        }
                    }
                    #endregion
                }
                else
                {
                    // For selections other than BL, up to three leading and three trailing rows
                    // with an empty CODE are trimmed using the same rules as above. The trimmed
                    // table only decides whether the source gets copied.
                    if (dtRead.Rows.Count > 2)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dtRead.Rows.Count > 0)
                            if (dtRead.Rows[0]["CODE"].ToString() == "")
                                dtRead.Rows.Remove(dtRead.Rows[0]);
                        }
                    }
                    if (dtRead.Rows.Count > 0)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dtRead.Rows.Count > 0)
                            if (dtRead.Rows[dtRead.Rows.Count - 1]["CODE"].ToString() == "")
                                dtRead.Rows.Remove(dtRead.Rows[dtRead.Rows.Count - 1]);
                        }
                    }

                    // Strips the extension at the first dot, with the same behaviour on dotless
                    // names as in the BL branch.
                    filename = filename.Substring(0, filename.IndexOf('.'));

                    if (!Directory.Exists(VERIFIEDFOLDERPATH))
                    {
                        Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                    }

                    #region write row
                    if (dtRead.Rows.Count > 0)
                    {
                        // The source path is rebuilt from the stripped name plus ".txt". The whole
                        // text is read so its MD5 can name the copy.
                        StreamReader re = File.OpenText(FOLDERPATH+"\\" + filename + ".txt");
                        rowdata = re.ReadToEnd();
                        re.Close();

                        md5 = getMd5Hash(rowdata);
                        // The copy is stamped with dtToday rather than with any voucher date.
                        // Overwrite is true, so identical content on the same day replaces the
                        // earlier copy. Different content gives a different hash, and the earlier
                        // file for that day remains.
                        File.Copy(FOLDERPATH + "\\" + filename + ".txt", VERIFIEDFOLDERPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + dtToday.Date.ToString("yyyyMMdd") + "_" + md5 + ".txt", true);
                        rowValue = "";
                    }
                    #endregion
                }

            }
            else if (FILETYPE.ToUpper() == "CSV")
            {
                // sourceFile keeps the name with its extension, because filename is stripped later
                // and the non-BL copy still needs the full original name.
                string rowdata = ""; string md5; string rowValue = "";
                string sourceFile = filename;
                txtToDt.WriteToLogFile("splitFileDaywiseNewNamingBILL ", " called ");
                #region Read data
                // Only OS and CL get a preparation call on txtToDt before reading in this method.
                // For CL, a ClosingStockFileFormat of "FORMAT2" (compared upper-cased) selects the
                // alternate call.
                if (selection == "OS")
                    txtToDt.iniFileCreationOSCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                if (selection == "CL")
                {
                    if (ClosingStockFileFormat.ToUpper().Equals("FORMAT2"))
                        txtToDt.iniFileCreationCLCSVFormat2(FOLDERPATH, filename, FIELDSEPARATOR);
                    else
                        txtToDt.iniFileCreationCLCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                }
                DataTable dtRead = new DataTable();
                string UnicodeOrASCII = ""; string textUPLOAD = "";
                using (fileReader = new StreamReader(FOLDERPATH + "/" + filename, Encoding.Default))
                {
                    textUPLOAD = fileReader.ReadToEnd();
                    _Detected = fileReader.CurrentEncoding;
                    UnicodeOrASCII = _Detected.WebName;
                }
                fileReader.Close();
                fileReader.Dispose();
                textUPLOAD = ""; //release the file text, no need to keep it in memory

                // COLUMNSEPARATOR is handed to txtToDt before either CSV reader runs.
                txtToDt.delimiter = COLUMNSEPARATOR;
                if (UnicodeOrASCII == "Windows-1252")
                {
                    dtRead = txtToDt.ReadCSVToTable(FOLDERPATH, filename, selection, DIST_ID);
                }
                else
                {
                    dtRead = txtToDt.ReadCSVToTableUNICODE(FOLDERPATH, filename, selection, DIST_ID);
                }


                // Trims blank header and trailer rows exactly as the TXT BL branch does, keyed on
                // Vouchernumber and VoucherDate.
                if (selection == "BL")
                {
                    if (dtRead.Rows.Count > 2)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dtRead.Rows.Count > 0)
                            if (dtRead.Rows[0]["Vouchernumber"].ToString() == "" || dtRead.Rows[0]["VoucherDate"].ToString() == "")
                                dtRead.Rows.Remove(dtRead.Rows[0]);
                        }
                    }

                    if (dtRead.Rows.Count > 0)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dtRead.Rows.Count > 0)
                            if (dtRead.Rows[dtRead.Rows.Count - 1]["Vouchernumber"].ToString() == "" || dtRead.Rows[dtRead.Rows.Count - 1]["VoucherDate"].ToString() == "")
                                dtRead.Rows.Remove(dtRead.Rows[dtRead.Rows.Count - 1]);
                        }
                    }



                    #endregion

                    filename = filename.Substring(0, filename.IndexOf('.'));

                    if (!Directory.Exists(VERIFIEDFOLDERPATH))
                    {
                        Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                    }

                    #region write row
                    if (dtRead.Rows.Count > 0)
                    {
                        // This is the same temporary DateStr column used for MIN and MAX, removed
                        // once both are read.
                        dtRead.Columns.Add("DateStr", typeof(System.DateTime));

                        foreach (System.Data.DataRow dr in dtRead.Rows)
                        {

                            // Uses the same fixed positions as the TXT branch: day 0-1, month 3-4,
                            // year 6-9.
                            DateTime dt = new DateTime(Convert.ToInt32(dr["voucherdate"].ToString().Substring(6, 4), 10), Convert.ToInt32(dr["voucherdate"].ToString().Substring(3, 2), 10), Convert.ToInt32(dr["voucherdate"].ToString().Substring(0, 2), 10));
                            dr["DateStr"] = dt;
                        }

                        string startdt = Convert.ToDateTime(dtRead.Compute("MIN(DateStr)", "").ToString()).ToString("dd/MMM/yyyy");
                        string enddt = Convert.ToDateTime(dtRead.Compute("MAX(DateStr)", "").ToString()).ToString("dd/MMM/yyyy");
                        dtRead.Columns.Remove("DateStr");

                        DateTime StartDate = new System.DateTime();
                        DateTime EndDate = new System.DateTime();
                        if (startdt != "")
                        {
                            StartDate = System.DateTime.Parse(startdt);
                        }
                        if (enddt != "")
                        {
                            EndDate = System.DateTime.Parse(enddt);
                        }

                        foreach (DateTime day in EachDay(StartDate, EndDate))
                        {
                            FileStream fs1;

                            string strFilesearchCriteria = selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_*.txt";
                            DirectoryInfo dir = new DirectoryInfo(VERIFIEDFOLDERPATH);
                            FileInfo[] files = dir.GetFiles(strFilesearchCriteria);

                            if (files.Length == 0)
                                fs1 = File.Create(VERIFIEDFOLDERPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + ".txt");
                            else
                            {
                                File.Delete(VERIFIEDFOLDERPATH + "\\" + files[0].Name); //NOT EMPTY FOLDER THEN , DELETE
                                fs1 = File.Create(VERIFIEDFOLDERPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + ".txt");
                            }

                            streamWriter = new StreamWriter(fs1);

                            DataRow[] dtResult = dtRead.Select(" voucherdate = '" + day.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "'", "vouchernumber ASC,voucherdate ASC");


                            foreach (DataRow row in dtResult)
                            {
                                for (int i = 0; i < dtCommon.Rows.Count; i++)
                                {
                                    // Even though the input is CSV, the BL output is written
                                    // fixed-width with a .txt extension.
                                    rowdata += row[i].ToString().PadRight(int.Parse(dtCommon.Rows[i]["WIDTH"].ToString()));
                                }
                                streamWriter.WriteLine(rowdata);
                                rowValue = rowValue + rowdata;
                                rowdata = "";
                            }
                            // The stream is closed before hashing and renaming, as in the TXT
                            // branch.
                            streamWriter.Close(); fs1.Close();
                            md5 = getMd5Hash(rowValue);
                            File.Move(VERIFIEDFOLDERPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + ".txt", VERIFIEDFOLDERPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_" + md5 + ".txt");
                            rowValue = "";
                        }
                    }
                    #endregion
                }
                else
                {
                    if (dtRead.Rows.Count > 2)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dtRead.Rows.Count > 0)                           
                            if (dtRead.Rows[0]["CODE"].ToString() == "")
                                dtRead.Rows.Remove(dtRead.Rows[0]);
                        }
                    }
                    if (dtRead.Rows.Count > 0)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dtRead.Rows.Count > 0)                            
                            if (dtRead.Rows[dtRead.Rows.Count - 1]["CODE"].ToString() == "")
                                dtRead.Rows.Remove(dtRead.Rows[dtRead.Rows.Count - 1]);
                        }
                    }

                    filename = filename.Substring(0, filename.IndexOf('.'));

                    if (!Directory.Exists(VERIFIEDFOLDERPATH))
                    {
                        Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                    }

                    #region write row
                    if (dtRead.Rows.Count > 0)
                    {
                        // This branch reads and copies using sourceFile, the original name with
                        // its extension.
                        StreamReader re = File.OpenText(FOLDERPATH + "\\" + sourceFile);
                        rowdata = re.ReadToEnd();
                        re.Close();

                        md5 = getMd5Hash(rowdata);
                        
                        // The name uses dtToday and the MD5 of the source text, with overwrite
                        // enabled.
                        File.Copy(FOLDERPATH + "\\" + sourceFile, VERIFIEDFOLDERPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + dtToday.Date.ToString("yyyyMMdd") + "_" + md5 + ".txt", true);
                        rowValue = "";
                    }
                    #endregion
                }

            }



        }
        /// <summary>
        /// Handles only CSV input and writes delimited output to SPLITFILEPATH using FILEEXTENSION.
        /// For IN, DN, OT, RT and CP, voucher dates are parsed with DISTDATEFORMAT, rows are
        /// rewritten in strCommonDateFormat, and they are split into per-day files across the data
        /// range, which may be widened by txtToDt's declared file range. Every other selection
        /// produces one file stamped with dtToday. Any exception is logged by message only, so
        /// files written before the failure remain.
        /// </summary>
        public void splitFileDaywiseNewNaming(string FOLDERPATH, string filename, string DIST_ID, DataTable dtCommon, string selection, string SPLITFILEPATH)
        {
            try
            {
                if (FILETYPE.ToUpper() == "CSV")
                {
                    FileStream fs;
                    string rowdata = ""; string md5; string rowValue = "";
                    txtToDt.WriteToLogFile("splitFileDaywiseNewNaming ", " called ");

                    #region Read data
                    // The preparation call on txtToDt depends on the selection. IN and OT share
                    // one call, CP uses the COMDN variant, and any other selection value gets
                    // none.
                    if (selection == "AD")
                        txtToDt.iniFileCreationADCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "PR")
                        txtToDt.iniFileCreationPRCSV(FOLDERPATH, filename, FIELDSEPARATOR); 
                    if (selection == "IN" || selection == "OT")
                        txtToDt.iniFileCreationINCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "DN")
                        txtToDt.iniFileCreationDNCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "OS")
                        txtToDt.iniFileCreationOSCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "CL")
                    {
                        if (ClosingStockFileFormat.ToUpper().Equals("FORMAT2"))
                            txtToDt.iniFileCreationCLCSVFormat2(FOLDERPATH, filename, FIELDSEPARATOR);
                        else
                            txtToDt.iniFileCreationCLCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    }
                    if (selection == "RT")
                        txtToDt.iniFileCreationRTCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "CP")
                        txtToDt.iniFileCreationCOMDNCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    DataTable dtRead = new DataTable();
                    string UnicodeOrASCII = ""; string textUPLOAD = "";
                    // This reader is used only for encoding detection, as in
                    // splitFileDaywiseNewNamingBILL.
                    using (fileReader = new StreamReader(FOLDERPATH + "/" + filename, Encoding.Default))
                    {
                        textUPLOAD = fileReader.ReadToEnd();
                        _Detected = fileReader.CurrentEncoding;
                        UnicodeOrASCII = _Detected.WebName;
                    }
                    fileReader.Close();
                    fileReader.Dispose();
                    textUPLOAD = ""; //release the file text, no need to keep it in memory

                    // The delimiter must be set before either reader is called.
                    txtToDt.delimiter = COLUMNSEPARATOR;
                    if (UnicodeOrASCII == "Windows-1252")
                    {
                        // Here the fourth argument to the readers is DISTDATEFORMAT.
                        dtRead = txtToDt.ReadCSVToTable(FOLDERPATH, filename, selection, DISTDATEFORMAT);
                    }
                    else
                    {
                        dtRead = txtToDt.ReadCSVToTableUNICODE(FOLDERPATH, filename, selection, DISTDATEFORMAT);
                    }
                    #endregion
                    // These selections carry voucher dates and get split by day. All others go to
                    // the single-file branch below.
                    if (selection == "IN" || selection == "DN" || selection == "OT" || selection == "RT"||selection=="CP")
                    {
                        filename = filename.Substring(0, filename.IndexOf('.'));

                        if (!Directory.Exists(SPLITFILEPATH))
                        {
                            Directory.CreateDirectory(SPLITFILEPATH);
                        }

                        #region write row
                        if (dtRead.Rows.Count > 0)
                        {
                            // DateStr gives typed dates for MIN and MAX. It is filled before
                            // Voucherdate is reformatted.
                            dtRead.Columns.Add("DateStr", typeof(System.DateTime));
                            foreach (System.Data.DataRow dr in dtRead.Rows)
                            {
                                DateTime dt;
                                dt = new DateTime();
                                // ParseExact throws FormatException on any voucherdate that does
                                // not match DISTDATEFORMAT exactly. The catch below then ends the
                                // whole split for this file.
                                dt = DateTime.ParseExact(dr["voucherdate"].ToString(), DISTDATEFORMAT, CultureInfo.InvariantCulture);
                                dr["DateStr"] = dt;
                                // Every apostrophe in vendorcode is replaced with a backtick, so
                                // the written value differs from the input wherever one occurs.
                                if (dr["vendorcode"].ToString().Contains("'"))
                                {
                                    string vendor = dr["vendorcode"].ToString();
                                    dr["vendorcode"] = dr["vendorcode"].ToString().Replace("'", "`");
                                    vendor = dr["vendorcode"].ToString();
                                }
                                DateTime tempDate = new System.DateTime();
                                // Voucherdate is parsed again, this time with strDistDateFormat,
                                // and rewritten in strCommonDateFormat so it matches the filter
                                // used later. If parsing fails, the original text is kept. Such a
                                // row is then found by the day filter only if it was already in
                                // the common format.
                                if (DateTime.TryParseExact(dr["Voucherdate"].ToString(), strDistDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out tempDate))
                                {
                                    dr["Voucherdate"] = tempDate.ToString(strCommonDateFormat, CultureInfo.InvariantCulture);
                                }
                                // ExpiryDate is converted the same way, and a value that does not
                                // parse is left as it is.
                                if (DateTime.TryParseExact(dr["ExpiryDate"].ToString(), strDistDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out tempDate))
                                {
                                    dr["ExpiryDate"] = tempDate.ToString(strCommonDateFormat, CultureInfo.InvariantCulture);
                                }
                            }

                            // The bounds go through strCommonDateFormat and are parsed back below.
                            // This drops any part of the date that the common format does not
                            // carry.
                            string startdt = Convert.ToDateTime(dtRead.Compute("MIN(DateStr)", "").ToString()).ToString(strCommonDateFormat, CultureInfo.InvariantCulture);
                            string enddt = Convert.ToDateTime(dtRead.Compute("MAX(DateStr)", "").ToString()).ToString(strCommonDateFormat, CultureInfo.InvariantCulture);
                            dtRead.Columns.Remove("DateStr");

                            // StartDate and EndDate are class fields here rather than locals, so
                            // they keep these values after the method returns.
                            if (startdt != "")
                            {
                                StartDate = DateTime.ParseExact(startdt, strCommonDateFormat, CultureInfo.InvariantCulture);
                            }
                            if (enddt != "")
                            {
                                EndDate = DateTime.ParseExact(enddt, strCommonDateFormat, CultureInfo.InvariantCulture);
                                //Limit the EndDate to today in case the file has data for a future date
                                if (POSTDATECHECK.ToUpper().Equals("YES"))
                                {
                                    // When POSTDATECHECK is "YES" (compared upper-cased), the
                                    // latest data date is kept even if it is in the future.
                                    EndDate = DateTime.ParseExact(enddt, strCommonDateFormat, CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    // EndDate is clamped whenever it is on or after dtToday.Date.
                                    // Example: if the latest row is three days after dtToday,
                                    // EndDate becomes dtToday's date at midnight, and rows for
                                    // those three days get no file.
                                    if (EndDate >= dtToday.Date)
                                        EndDate = DateTime.ParseExact(dtToday.Date.ToString(strCommonDateFormat, CultureInfo.InvariantCulture), strCommonDateFormat, CultureInfo.InvariantCulture);
                                }
                            }

                            // txtToDt may supply a declared range for the file. Each non-empty
                            // bound is parsed with strCommonDateFormat, and an empty or null bound
                            // leaves the field at DateTime.MinValue.
                            if (!string.IsNullOrEmpty(txtToDt.strFileFromDate))
                                FileStartDate = DateTime.ParseExact(txtToDt.strFileFromDate, strCommonDateFormat, CultureInfo.InvariantCulture);
                            else FileStartDate = new System.DateTime();


                            if (!string.IsNullOrEmpty(txtToDt.strFileToDate))
                                FileToDate = DateTime.ParseExact(txtToDt.strFileToDate, strCommonDateFormat, CultureInfo.InvariantCulture);
                            else FileToDate = new System.DateTime();



                            // Builds unpadded month-year keys. Example: month 3 of year Y gives
                            // "3-Y". When the file's declared start and the earliest data date
                            // fall in the same month and year, the declared range can widen the
                            // day range. Otherwise the mismatch is only logged and the data range
                            // stands.
                            string fileMonthYr = FileStartDate.Month.ToString() + "-" + FileStartDate.Year.ToString();
                            string minDataMonthYr = StartDate.Month.ToString() + "-" + StartDate.Year.ToString();
                            if (fileMonthYr == minDataMonthYr)
                            {
                                // Widening happens only when both declared bounds were supplied,
                                // that is, when both are later than MinValue.
                                if (FileStartDate > DateTime.MinValue && FileToDate > DateTime.MinValue)
                                {
                                    if (FileStartDate < StartDate) StartDate = FileStartDate;
                                    // The range can only widen, never narrow. This step runs after
                                    // the clamp, so a FileToDate later than dtToday still extends
                                    // EndDate.
                                    if (FileToDate > EndDate) EndDate = FileToDate;
                                }
                            }
                            else
                            {
                                txtToDt.WriteToLogFile("splitFileDaywiseNewNaming ", "FileRangeMonthYear = '" + fileMonthYr + "' and FileDataMonthYear= '" + minDataMonthYr + "' of MinDate mismatched");
                            }

                            foreach (DateTime day in EachDay(StartDate, EndDate))
                            {
                                FileStream fs1;

                                // The pattern finds any earlier file for this selection,
                                // distributor and day, whatever its hash, with the configured
                                // extension.
                                string firstString = selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd")+ "_*."+ FILEEXTENSION;
                                DirectoryInfo dir = new DirectoryInfo(SPLITFILEPATH);
                                FileInfo[] files = dir.GetFiles(firstString);

                                if (files.Length == 0)
                                    fs1 = File.Create(SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd")+"."+ FILEEXTENSION);
                                else
                                {
                                    // Only the first match is deleted before the new file is
                                    // created under the hash-less name.
                                    File.Delete(SPLITFILEPATH + "\\" + files[0].Name); //NOT EMPTY FOLDER THEN , DELETE
                                    fs1 = File.Create(SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                                }
 
                                streamWriter = new StreamWriter(fs1);
                                DataRow[] dtResult;
                                // The filter compares voucherdate text against the day in
                                // strCommonDateFormat. Rows rewritten earlier therefore match. The
                                // sort keys put identical vouchers in a fixed order, so the same
                                // data yields the same hash.
                                dtResult = dtRead.Select(" voucherdate = '" + day.Date.ToString(strCommonDateFormat, CultureInfo.InvariantCulture) + "'", "vouchernumber ASC,voucherdate ASC,vendorcode ASC,productcode ASC,salequantity ASC");

                                foreach (DataRow row in dtResult)
                                {
                                    for (int i = 0; i < dtCommon.Rows.Count; i++)
                                    {
                                        // Wraps each value in COLUMNSEPARATOR and follows it with
                                        // FIELDSEPARATOR. Example: with a quote and a comma,
                                        // values A and B build "A","B", and the trailing comma is
                                        // removed below. If dtCommon has more rows than dtRead has
                                        // columns, row[i] throws.
                                        rowdata += COLUMNSEPARATOR + row[i].ToString() + COLUMNSEPARATOR + FIELDSEPARATOR;
                                    }
                                    // Removes exactly one character, which matches a one-character
                                    // FIELDSEPARATOR. If dtCommon has no rows, rowdata is empty
                                    // and Substring throws.
                                    rowdata = rowdata.Substring(0, rowdata.Length - 1);
                                    streamWriter.WriteLine(rowdata);
                                    // rowValue collects the lines without newlines for the MD5
                                    // that names this day's file.
                                    rowValue = rowValue + rowdata;
                                    rowdata = "";
                                }
                                streamWriter.Close(); fs1.Close();
                                md5 = getMd5Hash(rowValue);
                                // Renames the closed file to include its MD5 before the extension.
                                File.Move(SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION, SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_" + md5 + "." + FILEEXTENSION);
                                rowValue = "";
                            }
                        }
                        #endregion
                    }
                    else
                    {  
                        // Selections without voucher dates are written as a single file dated
                        // dtToday.
                        filename = filename.Substring(0, filename.IndexOf('.'));

                        if (!Directory.Exists(SPLITFILEPATH))
                        {
                            Directory.CreateDirectory(SPLITFILEPATH);
                        }

                        #region write row
                        if (dtRead.Rows.Count > 0)
                        {
                            DirectoryInfo dir = new DirectoryInfo(SPLITFILEPATH);
                            // The pattern has no date part, so it matches an earlier file of this
                            // selection and distributor from any day. Only the first match is
                            // deleted.
                            string firstString = selection + "_" + int.Parse(DIST_ID).ToString() + "_*." + FILEEXTENSION;
                            FileInfo[] files = dir.GetFiles(firstString);
                            

                            // The hash-less name is created first and renamed after writing.
                            if (files.Length == 0)
                                fs = File.Create(SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + dtToday.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                            else
                            {
                                File.Delete(SPLITFILEPATH + "\\" + files[0].Name); //NOT EMPTY FOLDER THEN , DELETE
                                fs = File.Create(SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + dtToday.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                            }
                            streamWriter = new StreamWriter(fs);
                            // Rows are written in the order they were read, with no filtering or
                            // sorting.
                            foreach (DataRow row in dtRead.Rows)
                            {
                                for (int i = 0; i < dtCommon.Rows.Count; i++)
                                {
                                    rowdata += COLUMNSEPARATOR + row[i].ToString() + COLUMNSEPARATOR + FIELDSEPARATOR;
                                }
                                rowdata = rowdata.Substring(0, rowdata.Length - 1);
                                streamWriter.WriteLine(rowdata);
                                rowValue = rowValue + rowdata;
                                rowdata = "";
                            }
                            streamWriter.Close(); fs.Close();
                            md5 = getMd5Hash(rowValue);
                            // The single file's final name carries dtToday's date and the MD5 of
                            // all its lines.
                            File.Move(SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + dtToday.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION, SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + dtToday.Date.ToString("yyyyMMdd") + "_" + md5 + "." + FILEEXTENSION);
                            rowValue = "";
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. Files renamed before the failure stay in
                // SPLITFILEPATH, and a file that was still open keeps its hash-less name.
                txtToDt.WriteToLogFile("splitFileDaywiseNewNaming ", ex.Message);
            }
            finally { }
        }

        /// <summary>
        /// Handles only CSV input and reads it through the same preparation and reader calls as
        /// splitFileDaywiseNewNaming. For IN, DN, OT, RT and CP, it writes an empty file for each
        /// day that EachDay yields between txtToDt.strFileFromDate and txtToDt.strFileToDate,
        /// replacing any earlier file for that day. Other selections produce no output. Failures
        /// are logged by message.
        /// </summary>
        public void splitBlankFileDaywise(string FOLDERPATH, string filename, string DIST_ID, DataTable dtCommon, string selection, string SPLITFILEPATH)
        {
            try
            {
                if (FILETYPE.ToUpper() == "CSV")
                {
                    FileStream fs;
                    string rowdata = ""; string md5; string rowValue = "";
                    txtToDt.WriteToLogFile("splitFileDaywiseNewNaming ", " called ");

                    #region Read data
                    // The preparation calls match splitFileDaywiseNewNaming for every selection.
                    if (selection == "AD")
                        txtToDt.iniFileCreationADCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "PR")
                        txtToDt.iniFileCreationPRCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "IN" || selection == "OT")
                        txtToDt.iniFileCreationINCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "DN")
                        txtToDt.iniFileCreationDNCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "OS")
                        txtToDt.iniFileCreationOSCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "CL")
                    {
                        if (ClosingStockFileFormat.ToUpper().Equals("FORMAT2"))
                            txtToDt.iniFileCreationCLCSVFormat2(FOLDERPATH, filename, FIELDSEPARATOR);
                        else
                            txtToDt.iniFileCreationCLCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    }
                    if (selection == "RT")
                        txtToDt.iniFileCreationRTCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    if (selection == "CP")
                        txtToDt.iniFileCreationCOMDNCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    DataTable dtRead = new DataTable();
                    string UnicodeOrASCII = ""; string textUPLOAD = "";
                    using (fileReader = new StreamReader(FOLDERPATH + "/" + filename, Encoding.Default))
                    {
                        textUPLOAD = fileReader.ReadToEnd();
                        _Detected = fileReader.CurrentEncoding;
                        UnicodeOrASCII = _Detected.WebName;
                    }
                    fileReader.Close();
                    fileReader.Dispose();
                    textUPLOAD = ""; //release the file text, no need to keep it in memory

                    txtToDt.delimiter = COLUMNSEPARATOR;
                    if (UnicodeOrASCII == "Windows-1252")
                    {
                        dtRead = txtToDt.ReadCSVToTable(FOLDERPATH, filename, selection, DISTDATEFORMAT);
                    }
                    else
                    {
                        dtRead = txtToDt.ReadCSVToTableUNICODE(FOLDERPATH, filename, selection, DISTDATEFORMAT);
                    }
                    #endregion
                    // Only the date-bearing selections are handled here, and there is no else
                    // branch.
                    if (selection == "IN" || selection == "DN" || selection == "OT" || selection == "RT" || selection == "CP")
                    {
                        filename = filename.Substring(0, filename.IndexOf('.'));

                        if (!Directory.Exists(SPLITFILEPATH))
                        {
                            Directory.CreateDirectory(SPLITFILEPATH);
                        }

                        #region write row
                        // The day range comes from txtToDt's declared file range rather than from
                        // the rows. A null, empty or differently formatted bound makes ParseExact
                        // throw, the catch logs it, and no files are written.
                        StartDate = DateTime.ParseExact(txtToDt.strFileFromDate, strCommonDateFormat, CultureInfo.InvariantCulture);
                        EndDate = DateTime.ParseExact(txtToDt.strFileToDate, strCommonDateFormat, CultureInfo.InvariantCulture);

                        // Each day in the range first has its earlier file with any hash deleted,
                        // and then gets a fresh file.
                        foreach (DateTime day in EachDay(StartDate, EndDate))
                        {
                            FileStream fs1;

                            string firstString = selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_*." + FILEEXTENSION;
                            DirectoryInfo dir = new DirectoryInfo(SPLITFILEPATH);
                            FileInfo[] files = dir.GetFiles(firstString);

                            if (files.Length == 0)
                                fs1 = File.Create(SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                            else
                            {
                                File.Delete(SPLITFILEPATH + "\\" + files[0].Name); //NOT EMPTY FOLDER THEN , DELETE
                                fs1 = File.Create(SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                            }

                            streamWriter = new StreamWriter(fs1);
                            // The writer is closed without writing anything, so the file is left
                            // empty.
                            streamWriter.Close(); fs1.Close();
                            // rowValue is still empty at this point, so every day's file from this
                            // method gets the same hash suffix.
                            md5 = getMd5Hash(rowValue);
                            File.Move(SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION, SPLITFILEPATH + "\\" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_" + md5 + "." + FILEEXTENSION);
                            rowValue = "";
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and any day files already renamed remain.
                txtToDt.WriteToLogFile("splitFileDaywiseNewNaming ", ex.Message);
            }
            finally { }
        }
    }
}
