/*
 * Loads fixed-width text and CSV files into DataTables, either through an OLE DB text driver that
 * takes each file's column layout from a schema.ini beside it, or by splitting CSV lines itself.
 * An iniFileCreation method writes that schema.ini, and most of its CSV variants also reset the
 * shared dtColumns template, so it has to run before the reader for the same file. The Selection
 * string picks each reader's query and cleanup by prefix. Failures are mostly caught and logged
 * through WriteToLogFile, usually leaving the reader's result null. The CompareDataTables methods
 * then subtract one loaded table from another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using OleDbExcel; // the OLE DB providers' stand-in (stubs/OleDbExcel, its text driver): Mono's System.Data.OleDb is not implemented
using System.IO;
using System.Globalization;
using System.Data.Odbc;

namespace AltaTec
{
    /// <summary>
    /// Keeps state across calls. The caller sets the date formats, delimiter and dtToday. One
    /// method fills dtColumns or the file date range and another reads it. All three log methods
    /// share the writer fields. Calls for two different files on one instance therefore overwrite
    /// each other's column template. Because writer is static, log calls from separate instances
    /// also share that one file handle.
    /// </summary>
    public class TextToDataTable
    {
        /// <summary>
        /// Static handle to the open log file. WriteToLogFile, WriteToAppLogFile and
        /// WriteToErrorLogFile each assign it, write one line and close it in their finally blocks,
        /// so between calls it refers to a stream that is already closed.
        /// </summary>
        private static FileStream writer;
        /// <summary>
        /// Name of the fixed log file used by WriteToAppLogFile. It starts with a backslash because
        /// it is appended directly to the folder path plus \Log, with no separator added in
        /// between.
        /// </summary>
        string strAppLogFile = "\\AppErrorLog.txt";
        /// <summary>
        /// Text writer wrapped around writer for a single log line. Closing it flushes the buffered
        /// line to disk, which is why each finally block closes it before the underlying stream.
        /// </summary>
        private StreamWriter streamWriter;
        /// <summary>
        /// Folder read only by WriteToErrorLogFile. WriteToLogFile and WriteToAppLogFile declare a
        /// local of the same name that hides this field. Nothing in this class assigns it after its
        /// empty initial value.
        /// </summary>
        private string logFilePath = "";
        /// <summary>
        /// Date format set by the caller for ReadCSVToTableImporting. It formats the DateTime(1900,
        /// 1, 1) placeholder written into blank expiry and challan dates, and also the today stamp
        /// appended to each line. For example, yyyy-MM-dd gives 1900-01-01 for the placeholder.
        /// </summary>
        public string strServerdateFormat = "";
        /// <summary>
        /// Second format that ReadCSVToTableImporting tries when a Voucherdate, chalandate or
        /// ExpiryDate value does not parse as dd/MMM/yyyy. A value that matches is rewritten in
        /// dd/MMM/yyyy. A value matching neither format is left exactly as it was read.
        /// </summary>
        public string strDistDateFormat = "";
        /// <summary>
        /// Quote character around each CSV field for ReadCSVToTable and ReadCSVToTableImporting,
        /// which split on this value, a comma, then this value again. Set to a double quote, they
        /// split on the three characters quote, comma, quote; left empty, they split on bare
        /// commas. The CSV iniFileCreation methods take a parameter of the same name that hides
        /// this field, so calling them does not set it.
        /// </summary>
        public string delimiter = "";
        /// <summary>
        /// Common date pattern for ReadCSVToTableImporting: a two-digit day, an abbreviated month
        /// name and a four-digit year, 11 characters in all. Dates are tried in this form first,
        /// and every date that is recognised is written back in it.
        /// </summary>
        string strCommonDateFormat = "dd/MMM/yyyy";
        /// <summary>
        /// Column-name template shared between methods. The CSV iniFileCreation methods clear and
        /// refill it. getDtColumns adds to it without clearing. ReadCSVToTable takes names from it
        /// by position, and ReadCSVToTableImporting copies all of its columns in order. Only names
        /// are given, so every column has the default string type.
        /// </summary>
        System.Data.DataTable dtColumns = new System.Data.DataTable();
        /// <summary>
        /// Set by ReadCSVToTable from any line that is not a quoted data row. It takes the 11
        /// characters between the quotes of that line's second comma-separated field.
        /// </summary>
        public string strFileFromDate = "";
        /// <summary>
        /// Set alongside strFileFromDate: the 11 characters after the quote that opens the third
        /// field. Both values stay as they are until another ReadCSVToTable call overwrites them.
        /// </summary>
        public string strFileToDate = "";
        /// <summary>
        /// Reference day supplied by the caller. ReadCSVToTableImporting formats it with
        /// strServerdateFormat and stamps it onto every line it reads. Until the caller sets it, it
        /// holds DateTime.MinValue.
        /// </summary>
        public DateTime dtToday = new DateTime();
        //function to return the data in the passed text file in a table
        public System.Data.DataTable returnTable(string dirName, string fileName, string distid, string Selection)
        {
            // Reads fileName from folder dirName through the text driver, after the matching
            // fixed-width iniFileCreation method has written schema.ini there. The query depends
            // on Selection, quotes in the key text columns are rewritten, and the table comes back
            // with no pending changes. If the connection fails to open, null is returned. Once the
            // table has been created, any later failure returns it as far as it got, which may be
            // empty.
            System.Data.DataTable schemaref = null;//this represents the datatable to be returned
            try
            {
                string queryString; //to hold query for fetching the values from the file
                // The folder acts as the data source and each file in it is a table, which is why
                // fileName appears in brackets after FROM. MaxScanRows=0 is passed in the extended
                // properties; the Importing variant below leaves it out.
                using (OleDbConnection odbcref = new OleDbConnection(@"Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + dirName + ";Extended Properties=\"Text;MaxScanRows=0;\""))//This will read the values from the text file.
                {
                    // The branches below are tested in order, and the first one that matches wins.
                    // Most of them test a prefix, so for example any Selection starting with OS
                    // gets the three-column query. A value matching no branch gets the final else
                    // query, which supplies the vendorcode, productcode and chalannumber columns
                    // that the rewrite for IN, DN and OT selections expects.
                    odbcref.Open();

                    // PREV_AD is tested by exact match first because it starts with PR, so the
                    // prefix tests would otherwise hand it the product query. Its filter, code +
                    // name is not null, asks the driver to drop rows where either field is null,
                    // since + in this SQL yields null when one side is null. The plain AD query
                    // here keeps such rows.
                    if (Selection == "PREV_AD")
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber, ltrim(rtrim(pincode)) as pincode, ltrim(rtrim(address)) as address  FROM [" + fileName + "]  ";
                    else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status FROM [" + fileName + "] ";
                    else if (Selection.StartsWith("SU"))
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("BL"))
                        queryString = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno,FORMAT(paymentdate,'dd/MM/yyyy') as paymentdate,paymentamount,bankname,discountamount FROM [" + fileName + "]  ";
                    else if (Selection.StartsWith("OS"))
                        queryString = "SELECT ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("CL"))
                        queryString = "SELECT ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("RT"))
                        queryString = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,salequantity,freequantity,chalannumber,iif(expirydate is null , '01/01/1900',  iif(expirydate='0         ', '01/01/1900', iif(expirydate='', '01/01/1900', iif(expirydate='  /  /    ', '01/01/1900', iif(expirydate='12:00:00 A', '01/01/1900', expirydate))))) as chalandate,packing,prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'dd/MM/yyyy') as lasteditdate FROM [" + fileName + "]  ";
                    else
                        queryString = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,format(salequantity,'0.0000') as salequantity,format(freequantity,'0.0000') as freequantity,chalannumber,iif(expirydate is null , '01/01/1900',  iif(expirydate='0         ', '01/01/1900', iif(expirydate='', '01/01/1900', iif(expirydate='  /  /    ', '01/01/1900', iif(expirydate='12:00:00 A', '01/01/1900', expirydate))))) as chalandate,packing,format(prst,'0.00') as prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'dd/MM/yyyy') as lasteditdate FROM [" + fileName + "]  ";
                    // For RT and the final else, chalandate is built from expirydate. Null and
                    // blank forms such as '  /  /    ', '0         ' or '12:00:00 A', each exactly
                    // 10 characters like the fixed-width field, become '01/01/1900'; anything else
                    // passes through. The final else also asks for quantities with four decimals
                    // and prst with two, so a quantity of 12.5 comes back as the text 12.5000. The
                    // filled table is named Customer whatever the Selection.
                    using (OleDbDataAdapter Adapterref = new OleDbDataAdapter(queryString, odbcref))
                    {
                        schemaref = new System.Data.DataTable("Customer");
                        Adapterref.Fill(schemaref);
                    }
                    // After Fill the rows are already held in schemaref, so the connection is
                    // closed before the rewrite loops below.
                    odbcref.Close();
                    // Each single quote in the listed text columns becomes two backticks, so a
                    // code A'B is stored as A``B. These branches repeat the query's Selection
                    // tests, so each one touches only columns its query produced. PREV_AD starts
                    // with PR and lands in the product branch below, which rewrites its code and
                    // name but not its address.
                    if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                    {
                        foreach (DataRow r in schemaref.Rows)
                        {
                            r["code"] = r["code"].ToString().Replace("'", "``");
                            r["name"] = r["name"].ToString().Replace("'", "``");
                            r["address"] = r["address"].ToString().Replace("'", "``");
                        }
                    }
                    else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                    {
                        foreach (DataRow r in schemaref.Rows)
                        {
                            r["code"] = r["code"].ToString().Replace("'", "``");
                            r["name"] = r["name"].ToString().Replace("'", "``");
                        }
                    }
                    else if (Selection.StartsWith("IN") || Selection.Contains("SALE") || Selection.StartsWith("DN") || Selection.Contains("PURCHASE") || Selection.StartsWith("OT") || Selection.Contains("ADJUSTMENT"))
                    {
                        foreach (DataRow r in schemaref.Rows)
                        {
                            r["vendorcode"] = r["vendorcode"].ToString().Replace("'", "``");
                            r["productcode"] = r["productcode"].ToString().Replace("'", "``");
                            r["Vouchernumber"] = r["Vouchernumber"].ToString().Replace("'", "``");
                            r["chalannumber"] = r["chalannumber"].ToString().Replace("'", "``");
                        }
                    }
                    // Edits made in the loops leave rows marked Modified. AcceptChanges resets
                    // them to Unchanged, so callers that look at row states see the table as
                    // freshly read.
                    schemaref.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and control then falls through to the
                // return below with whatever schemaref holds.
                WriteToLogFile("inside  returnTable exception ", ex.Message);
            }
            return schemaref;//this returns the datatable
        }
        //function to return the data in the passed text file in a table
        public System.Data.DataTable returnTableImporting(string dirName, string fileName, string distid, string Selection)
        {
            // Same read as returnTable, but every query puts distid in as a constant distributorid
            // first column, and most also add today's date as insertdate, deletedate, InsertDate,
            // TimeStamp or lasteditdate. No quotes are rewritten and AcceptChanges is not called.
            // Failure is logged. The result is null if the connection fails to open, otherwise it
            // is the table as far as Fill got.
            System.Data.DataTable schemaref = null;//this represents the datatable to be returned
            try
            {
                // distid is pasted into every query as a quoted literal, so each single quote in
                // it is doubled: A'B becomes 'A''B' in the SQL. A null distid stays null and
                // concatenates as the empty literal ''.
                if (distid != null) distid = distid.Replace("'", "''");
                string queryString; //to hold query for fetching the values from the file
                // Same folder-as-database connection as returnTable, but the extended properties
                // carry only Text, without MaxScanRows.
                using (OleDbConnection odbcref = new OleDbConnection(@"Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + dirName + ";Extended Properties=\"Text;\""))//This will read the values from the text file.
                {
                    odbcref.Open();

                    // PREV_AD and PREV_PR are exact matches, tested before the prefix branches
                    // because both start with PR; they stamp deletedate, while the AD and PR
                    // branches stamp insertdate. Unlike returnTable, the AD and PR queries here
                    // drop rows where code + name is null, and the BL, RT and final queries drop
                    // rows with a null vouchernumber. OS, BL, CL and RT also accept the longer
                    // prefixes OUTSTANDING, BILL, CLOSINGSTOCK and RETUTNS.
                    if (Selection == "PREV_AD")
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as deletedate FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection == "PREV_PR")
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status, format(date(),'yyyy-mm-dd') as deletedate FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as insertdate FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status, format(date(),'yyyy-mm-dd') as insertdate FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("SU"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("OS") || Selection.StartsWith("OUTSTANDING"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("BL") || Selection.StartsWith("BILL"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno, iif(paymentdate is null , null, format(paymentdate,'yyyy-mm-dd')) as paymentdate,paymentamount,bankname,discountamount,format(date(),'yyyy-mm-dd') as [TimeStamp] FROM [" + fileName + "] where vouchernumber is not null ";
                    else if (Selection.StartsWith("CL") || Selection.StartsWith("CLOSINGSTOCK"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("RT") || Selection.StartsWith("RETUTNS"))
                        queryString = "SELECT '" + distid + "' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [" + fileName + "] where vouchernumber is not null ";
                    else
                        queryString = "SELECT '" + distid + "' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,salequantity,freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [" + fileName + "] where vouchernumber is not null ";

                    // Here Voucherdate, paymentdate and chalandate are requested as yyyy-mm-dd
                    // text, while expirydate itself stays dd/MM/yyyy. Null payment and expiry
                    // dates stay null instead of becoming 01/01/1900 as they do in returnTable.
                    using (OleDbDataAdapter Adapterref = new OleDbDataAdapter(queryString, odbcref))
                    {
                        schemaref = new System.Data.DataTable("Customer");
                        Adapterref.Fill(schemaref);

                        // A timestamp line is logged after each fill that completes, so the log
                        // grows during normal runs and not only when errors occur.
                        WriteToLogFile("inside  returnTableImporting  ", DateTime.Now.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs only the message, under the same label text the schema.ini methods use,
                // then returns whatever schemaref holds.
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
            return schemaref;//this returns the datatable
        }
        //function to return the data in the passed text file in a table
        public System.Data.DataTable returnTableUnicode(string dirName, string fileName, string distid, string Selection)
        {
            // Same flow as returnTable for files opened with CharacterSet=UNICODE: a query chosen
            // by Selection, the quote rewrite, then AcceptChanges. There is no PREV_AD branch, so
            // that value starts with PR and takes the product query. The BL query asks for
            // yyyy-mm-dd dates and drops rows without a vouchernumber. The final query fills blank
            // chalandate values with 01-01-1900, using dashes instead of slashes.
            System.Data.DataTable schemaref = null;//this represents the datatable to be returned
            try
            {
                string queryString; //to hold query for fetching the values from the file
                // Column layout still comes from the schema.ini section for fileName; only the
                // character set differs from returnTable.
                using (OleDbConnection odbcref = new OleDbConnection(@"Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + dirName + ";Extended Properties=\"Text;CharacterSet=UNICODE;\""))//This will read the values from the text file.
                {
                    odbcref.Open();

                    if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber, ltrim(rtrim(pincode)) as pincode, ltrim(rtrim(address)) as address  FROM [" + fileName + "]  ";
                    else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status FROM [" + fileName + "] ";
                    else if (Selection.StartsWith("SU"))
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("BL"))
                        queryString = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno,FORMAT(paymentdate,'yyyy-mm-dd') as paymentdate,paymentamount,bankname,discountamount FROM [" + fileName + "] where vouchernumber is not null ";
                    else if (Selection.StartsWith("OS"))
                        queryString = "SELECT ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("CL"))
                        queryString = "SELECT ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("RT"))
                        queryString = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,salequantity,freequantity,chalannumber,iif(expirydate is null , '01/01/1900',  iif(expirydate='0         ', '01/01/1900', iif(expirydate='', '01/01/1900', iif(expirydate='  /  /    ', '01/01/1900', iif(expirydate='12:00:00 A', '01/01/1900', expirydate))))) as chalandate,packing,prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'dd/MM/yyyy') as lasteditdate FROM [" + fileName + "]  ";
                    else
                        queryString = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,format(salequantity,'0.0000') as salequantity,format(freequantity,'0.0000') as freequantity,chalannumber,iif(expirydate is null , '01-01-1900',  iif(expirydate='0         ', '01-01-1900', iif(expirydate='', '01-01-1900', iif(expirydate='  /  /    ', '01-01-1900', iif(expirydate='12:00:00 A', '01-01-1900', expirydate))))) as chalandate,packing,format(prst,'0.00') as prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'dd/MM/yyyy') as lasteditdate FROM [" + fileName + "]  ";

                    using (OleDbDataAdapter Adapterref = new OleDbDataAdapter(queryString, odbcref))
                    {
                        schemaref = new System.Data.DataTable("Customer");
                        Adapterref.Fill(schemaref);

                        // The connection is closed inside the adapter's using block, before the
                        // rows are rewritten; by then the rows already live in schemaref.
                        odbcref.Close();
                        if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                        {
                            foreach (DataRow r in schemaref.Rows)
                            {
                                r["code"] = r["code"].ToString().Replace("'", "``");
                                r["name"] = r["name"].ToString().Replace("'", "``");
                                r["address"] = r["address"].ToString().Replace("'", "``");
                            }
                        }
                        else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                        {
                            foreach (DataRow r in schemaref.Rows)
                            {
                                r["code"] = r["code"].ToString().Replace("'", "``");
                                r["name"] = r["name"].ToString().Replace("'", "``");
                            }
                        }
                        else if (Selection.StartsWith("IN") || Selection.Contains("SALE") || Selection.StartsWith("DN") || Selection.Contains("PURCHASE") || Selection.StartsWith("OT") || Selection.Contains("ADJUSTMENT"))
                        {
                            foreach (DataRow r in schemaref.Rows)
                            {
                                r["vendorcode"] = r["vendorcode"].ToString().Replace("'", "``");
                                r["productcode"] = r["productcode"].ToString().Replace("'", "``");
                                r["Vouchernumber"] = r["Vouchernumber"].ToString().Replace("'", "``");
                                r["chalannumber"] = r["chalannumber"].ToString().Replace("'", "``");
                            }
                        }
                        schemaref.AcceptChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
            return schemaref;//this returns the datatable
        }
        /// <summary>
        /// Unicode counterpart of returnTableImporting: the same quoted distid, the exact PREV_AD
        /// and PREV_PR branches, the prefix branches and the date stamps, with no quote rewrite and
        /// no AcceptChanges. Its final query differs only in asking for prst with two decimals.
        /// Failure is logged, and schemaref is returned as it stands: null if the connection never
        /// opened, otherwise the table as far as Fill got.
        /// </summary>
        public System.Data.DataTable returnTableUnicodeImporting(string dirName, string fileName, string distid, string Selection)
        {
            System.Data.DataTable schemaref = null;//this represents the datatable to be returned
            try
            {
                if (distid != null) distid = distid.Replace("'", "''");
                string queryString; //to hold query for fetching the values from the file
                using (OleDbConnection odbcref = new OleDbConnection(@"Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + dirName + ";Extended Properties=\"Text;CharacterSet=UNICODE;\""))//This will read the values from the text file.
                {
                    odbcref.Open();

                    if (Selection == "PREV_AD")
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as deletedate FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection == "PREV_PR")
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status, format(date(),'yyyy-mm-dd') as deletedate FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as insertdate FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status, format(date(),'yyyy-mm-dd') as insertdate FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("SU"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("OS") || Selection.StartsWith("OUTSTANDING"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("BL") || Selection.StartsWith("BILL"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno, iif(paymentdate is null , null, format(paymentdate,'yyyy-mm-dd')) as paymentdate,paymentamount,bankname,discountamount,format(date(),'yyyy-mm-dd') as [TimeStamp] FROM [" + fileName + "] where vouchernumber is not null ";
                    else if (Selection.StartsWith("CL") || Selection.StartsWith("CLOSINGSTOCK"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("RT") || Selection.StartsWith("RETUTNS"))
                        queryString = "SELECT '" + distid + "' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [" + fileName + "] where vouchernumber is not null ";
                    else
                        queryString = "SELECT '" + distid + "' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,salequantity,freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,format(prst,'0.00') as prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [" + fileName + "] where vouchernumber is not null ";

                    using (OleDbDataAdapter Adapterref = new OleDbDataAdapter(queryString, odbcref))
                    {
                        schemaref = new System.Data.DataTable("Customer");
                        Adapterref.Fill(schemaref);
                        odbcref.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
            return schemaref;//this returns the datatable
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationPR(string dirName, string filenm)
        {
            // Writes the fixed-width layout for a product file: code in the first 10 characters,
            // name in the next 100, bpc in 3 and status in 10, so each record is 123 characters
            // wide. FileMode.Create replaces any existing schema.ini, so the folder ends up
            // describing only filenm, and any other file there loses its layout until its own
            // method runs again. Exceptions are not caught here and reach the caller.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    // The section name has to equal the fileName later placed in FROM [..],
                    // because the driver finds a file's layout by its name. A mismatch leaves the
                    // file without this layout.
                    sw.WriteLine("[" + filenm + "]");
                    // ColNameHeader=False makes the first line a data row, and the columns take
                    // the names given in the Col entries below.
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text Width 10");
                    sw.WriteLine("Col2=name Text Width 100");
                    sw.WriteLine("Col3=bpc Double Width 3");
                    sw.WriteLine("Col4=status Double Width 10");
                    // The explicit Close and Dispose flush the writer before the using blocks end;
                    // the second dispose at the end of each using adds nothing. Closing the
                    // StreamWriter also closes fst, so the fst calls that follow act on a stream
                    // that is already closed.
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
        }
        /// <summary>
        /// Writes a delimited layout for a product CSV and sets dtColumns for
        /// ReadCSVToTableImporting. Format=Delimited(x) names the separator for the text driver;
        /// here x is this method's own delimiter parameter, so a comma gives Format=Delimited(,).
        /// The ini lists five columns, the last being InsertDate.
        /// </summary>
        public void iniFileCreationPRCSVImport(string dirName, string filenm, string delimiter)
        {
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text");
                    sw.WriteLine("Col2=name Text");
                    sw.WriteLine("Col3=bpc Double");
                    sw.WriteLine("Col4=status Double");
                    sw.WriteLine("Col5=InsertDate Text");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
            // Six names, one more than the ini's five, because ReadCSVToTableImporting prefixes
            // each line with distid and appends one today stamp for a product selection. A file
            // line holding code, name, bpc and status therefore fills all six columns, with the
            // stamp landing in InsertDate. A line with one field more would give seven values and
            // stop the read.
            dtColumns.Columns.Clear();
            dtColumns.Columns.Add("distributorid");
            dtColumns.Columns.Add("code");
            dtColumns.Columns.Add("name");
            dtColumns.Columns.Add("bpc");
            dtColumns.Columns.Add("status");
            dtColumns.Columns.Add("InsertDate");
        }
        /// <summary>
        /// Adds the fourteen closing-stock column names to the shared dtColumns without clearing
        /// it, and returns that same instance. It works only when dtColumns holds none of these
        /// names: DataColumnCollection rejects a duplicate name with DuplicateNameException, so
        /// calling it twice, or after iniFileCreationCLCSVFormat2 or any method that added code,
        /// throws. The caller receives the shared table itself, so any change it makes shows up in
        /// later reads of dtColumns.
        /// </summary>
        public System.Data.DataTable getDtColumns()
        {
            dtColumns.Columns.Add("DistributorId");
            dtColumns.Columns.Add("code");
            dtColumns.Columns.Add("ClosingAsOnDate");
            dtColumns.Columns.Add("ClosingStock");
            dtColumns.Columns.Add("StockInTransit");
            dtColumns.Columns.Add("TrucksWaiting");
            dtColumns.Columns.Add("InterDepotTransfer");
            dtColumns.Columns.Add("Demand");
            dtColumns.Columns.Add("PendingIndent");
            dtColumns.Columns.Add("UnloadedTruckInfo");
            dtColumns.Columns.Add("NetEligibility");
            dtColumns.Columns.Add("NetEligibilityPercent");
            dtColumns.Columns.Add("BillNo");
            dtColumns.Columns.Add("LastEditDate");
            return dtColumns;
        }
        /// <summary>
        /// Same schema.ini as iniFileCreationPRCSVImport, but dtColumns gets only the five file
        /// column names. ReadCSVToTable adds no distid and names its columns from dtColumns by
        /// position, so there is no leading distributorid here.
        /// </summary>
        public void iniFileCreationPRCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text");
                    sw.WriteLine("Col2=name Text");
                    sw.WriteLine("Col3=bpc Double");
                    sw.WriteLine("Col4=status Double");
                    sw.WriteLine("Col5=InsertDate Text");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
            dtColumns.Columns.Clear();
            dtColumns.Columns.Add("code");
            dtColumns.Columns.Add("name");
            dtColumns.Columns.Add("bpc");
            dtColumns.Columns.Add("status");
            dtColumns.Columns.Add("InsertDate");
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationOS(string dirName, string filenm)
        {
            // Fixed-width outstanding layout, 40 characters per record: code in 10, outstanding as
            // a Double in 20, and its as-on date as Text in 10. dtColumns is not touched.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text Width 10");
                    sw.WriteLine("Col2=outstanding Double Width 20");
                    sw.WriteLine("Col3=outstandingasondate Text Width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationCL(string dirName, string filenm)
        {
            // Fixed-width closing-stock layout, 30 characters per record: code, then ClosingStock,
            // then ClosingAsOnDate, 10 characters each. The CSV layouts below put ClosingAsOnDate
            // before ClosingStock, so the fixed and delimited orders differ for this data.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text Width 10");
                    sw.WriteLine("Col2=ClosingStock Double Width 10");
                    sw.WriteLine("Col3=ClosingAsOnDate Text Width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationCLCSV(string dirName, string filenm, string delimiter)
        {
            // Delimited closing-stock layout with six columns. Its DateTimeFormat is dd/MMM/yyyy,
            // not the dd/MM/yyyy used by the other layouts, and the date column itself is typed
            // Text.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MMM/yyyy");
                    sw.WriteLine("Col1=code Text");
                    sw.WriteLine("Col2=ClosingAsOnDate Text");
                    sw.WriteLine("Col3=ClosingStock Double");
                    sw.WriteLine("Col4=StockInTransit Double");
                    sw.WriteLine("Col5=TrucksWaiting Double");
                    sw.WriteLine("Col6=InterDepotTransfer Double");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
            // Seven names: DistributorId plus the six file columns. For a CL selection not set to
            // FORMAT2, ReadCSVToTableImporting adds the configured extra columns and LastEditDate
            // after these. With no extras, a six-field line becomes distid, six values and today's
            // stamp: eight values for eight columns.
            dtColumns.Columns.Clear();
            dtColumns.Columns.Add("DistributorId");
            dtColumns.Columns.Add("code");
            dtColumns.Columns.Add("ClosingAsOnDate");
            dtColumns.Columns.Add("ClosingStock");
            dtColumns.Columns.Add("StockInTransit");
            dtColumns.Columns.Add("TrucksWaiting");
            dtColumns.Columns.Add("InterDepotTransfer");
        }
        /// <summary>
        /// Twelve-column closing-stock layout for the FORMAT2 setting that ReadCSVToTableImporting
        /// reads from the database. dtColumns gets DistributorId, the twelve file columns and
        /// LastEditDate, 14 names in all. For FORMAT2 that reader adds no columns of its own, so
        /// distid, twelve fields and one today stamp fill them exactly. Use this method when the
        /// stored setting is FORMAT2, and iniFileCreationCLCSV otherwise.
        /// </summary>
        public void iniFileCreationCLCSVFormat2(string dirName, string filenm, string delimiter)
        {
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MMM/yyyy");
                    sw.WriteLine("Col1=code Text");
                    sw.WriteLine("Col2=ClosingAsOnDate Text");
                    sw.WriteLine("Col3=ClosingStock Double");
                    sw.WriteLine("Col4=StockInTransit Double");
                    sw.WriteLine("Col5=TrucksWaiting Double");
                    sw.WriteLine("Col6=InterDepotTransfer Double");
                    sw.WriteLine("Col7=Demand Double");
                    sw.WriteLine("Col8=PendingIndent Double");
                    sw.WriteLine("Col9=UnloadedTruckInfo Double");
                    sw.WriteLine("Col10=NetEligibility Double");
                    sw.WriteLine("Col11=NetEligibilityPercent Double");
                    sw.WriteLine("Col12=BillNo Text");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
            dtColumns.Columns.Clear();
            dtColumns.Columns.Add("DistributorId");
            dtColumns.Columns.Add("code");
            dtColumns.Columns.Add("ClosingAsOnDate");
            dtColumns.Columns.Add("ClosingStock");
            dtColumns.Columns.Add("StockInTransit");
            dtColumns.Columns.Add("TrucksWaiting");
            dtColumns.Columns.Add("InterDepotTransfer");
            dtColumns.Columns.Add("Demand");
            dtColumns.Columns.Add("PendingIndent");
            dtColumns.Columns.Add("UnloadedTruckInfo");
            dtColumns.Columns.Add("NetEligibility");
            dtColumns.Columns.Add("NetEligibilityPercent");
            dtColumns.Columns.Add("BillNo");
            dtColumns.Columns.Add("LastEditDate");
        }
        /// <summary>
        /// Delimited outstanding layout with the same three columns as iniFileCreationOS. It leaves
        /// dtColumns as the previous method left it.
        /// </summary>
        public void iniFileCreationOSCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text");
                    sw.WriteLine("Col2=outstanding Double");
                    sw.WriteLine("Col3=outstandingasondate Text");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
        }

        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationIN(string dirName, string filenm)
        {
            // Fixed-width layout for transaction files: ten fields, 93 characters per record, with
            // packing 3 wide and the rest 10. Voucherdate and expirydate are read as Text, so the
            // returnTable queries compare expirydate against blank forms written out at that
            // 10-character width.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text Width 10");
                    sw.WriteLine("Col2=Voucherdate Text Width 10");
                    sw.WriteLine("Col3=vendorcode Text Width 10");
                    sw.WriteLine("Col4=productcode Text Width 10");
                    sw.WriteLine("Col5=salequantity Double Width 10");
                    sw.WriteLine("Col6=freequantity Double Width 10");
                    sw.WriteLine("Col7=chalannumber Text Width 10");
                    sw.WriteLine("Col8=expirydate Text Width 10");
                    sw.WriteLine("Col9=packing Double Width 3");
                    sw.WriteLine("col10=prst Double width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
        }

        //schema.ini for csv file format
        public void iniFileCreationINCSV(string dirName, string filenm, string delimiter)
        {
            // Delimited transaction layout for ReadCSVToTable, with the same ten columns in the
            // same order as the fixed-width one.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate Text");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=expirydate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
            // Ten names, with no distributorid. ReadCSVToTable assigns them by position to the
            // first data line's fields, then looks up salequantity, freequantity, prst and
            // expirydate by name, so those four have to stay in this list.
            dtColumns.Columns.Clear();
            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("vendorcode");
            dtColumns.Columns.Add("productcode");
            dtColumns.Columns.Add("salequantity");
            dtColumns.Columns.Add("freequantity");
            dtColumns.Columns.Add("chalannumber");
            dtColumns.Columns.Add("expirydate");
            dtColumns.Columns.Add("packing");
            dtColumns.Columns.Add("prst");
        }
        /// <summary>
        /// Twelve-column delimited transaction layout with Voucherdate and LastEditDate typed
        /// DateTime. dtColumns is set to distributorid plus the twelve names.
        /// </summary>
        public void iniFileCreationINCSVImport(string dirName, string filenm, string delimiter)
        {
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate DateTime");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=chalandate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.WriteLine("Col11=ExpiryDate Text");
                    sw.WriteLine("Col12=LastEditDate DateTime");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
            // For transaction selections, ReadCSVToTableImporting puts distid in front and two
            // today stamps at the end. A ten-field file line therefore fills all thirteen columns:
            // the eighth field lands in chalandate, and the stamps fill ExpiryDate and
            // LastEditDate. A line with more than ten fields gives more values than columns and
            // stops the read at that line.
            dtColumns.Columns.Clear();
            dtColumns.Columns.Add("distributorid");
            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("vendorcode");
            dtColumns.Columns.Add("productcode");
            dtColumns.Columns.Add("salequantity");
            dtColumns.Columns.Add("freequantity");
            dtColumns.Columns.Add("chalannumber");
            dtColumns.Columns.Add("chalandate");
            dtColumns.Columns.Add("packing");
            dtColumns.Columns.Add("prst");
            dtColumns.Columns.Add("ExpiryDate");
            dtColumns.Columns.Add("LastEditDate");
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationRT(string dirName, string filenm)
        {
            // Fixed-width returns layout: the ten transaction fields of iniFileCreationIN plus
            // remarks, 150 wide, for 243 characters per record. The RT queries in the reader
            // methods select this remarks column.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text Width 10");
                    sw.WriteLine("Col2=Voucherdate Text Width 10");
                    sw.WriteLine("Col3=vendorcode Text Width 10");
                    sw.WriteLine("Col4=productcode Text Width 10");
                    sw.WriteLine("Col5=salequantity Double Width 10");
                    sw.WriteLine("Col6=freequantity Double Width 10");
                    sw.WriteLine("Col7=chalannumber Text Width 10");
                    sw.WriteLine("Col8=expirydate Text Width 10");
                    sw.WriteLine("Col9=packing Double Width 3");
                    sw.WriteLine("col10=prst Double width 10");
                    sw.WriteLine("col11=remarks Text width 150");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationCOMDNCSV(string dirName, string filenm, string delimiter)
        {

            // Delimited layout with the ten transaction columns plus itemname and erpcode, the two
            // extra columns read by the CP queries.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate DateTime");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=expirydate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.WriteLine("Col11=itemname Text");
                    sw.WriteLine("col12=erpcode Text");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
            // Thirteen names: distributorid and the twelve file columns. For a CP or transaction
            // selection, ReadCSVToTableImporting adds distid in front and two today stamps at the
            // end, so a line of ten file fields fills all thirteen, and a longer line stops the
            // read.
            dtColumns.Columns.Clear();
            dtColumns.Columns.Add("distributorid");
            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("vendorcode");
            dtColumns.Columns.Add("productcode");
            dtColumns.Columns.Add("salequantity");
            dtColumns.Columns.Add("freequantity");
            dtColumns.Columns.Add("chalannumber");
            dtColumns.Columns.Add("expirydate");
            dtColumns.Columns.Add("packing");
            dtColumns.Columns.Add("prst");
            dtColumns.Columns.Add("itemname");
            dtColumns.Columns.Add("erpcode");
        }
        /// <summary>
        /// Delimited returns layout: the ten transaction columns plus remarks. dtColumns is left
        /// unchanged.
        /// </summary>
        public void iniFileCreationRTCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate Text");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=expirydate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.WriteLine("col11=remarks Text");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationBILL(string dirName, string filenm)
        {
            // Fixed-width payment layout, 180 characters per record: eight fields of 10 and
            // bankname of 100. paymentdate is the only DateTime column and is parsed as
            // dd/MM/yyyy. The amounts are Text, so the BL queries trim them as strings.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text Width 10");
                    sw.WriteLine("Col2=Voucherdate Text Width 10");
                    sw.WriteLine("Col3=invoiceAmount Text Width 10");
                    sw.WriteLine("Col4=paymentmode Text Width 10");
                    sw.WriteLine("Col5=paymentrefno Text Width 10");
                    sw.WriteLine("Col6=paymentdate DateTime Width 10");
                    sw.WriteLine("Col7=paymentamount Text Width 10");
                    sw.WriteLine("Col8=bankname Text Width 100");
                    sw.WriteLine("Col9=discountamount Text Width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
        }

        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationBILLCSV(string dirName, string filenm, string delimiter)
        {
            // Delimited payment layout. Here Voucherdate is also typed DateTime, which the BL
            // queries then reformat with FORMAT. dtColumns is not changed.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate DateTime");
                    sw.WriteLine("Col3=invoiceAmount Text");
                    sw.WriteLine("Col4=paymentmode Text");
                    sw.WriteLine("Col5=paymentrefno Text");
                    sw.WriteLine("Col6=paymentdate DateTime");
                    sw.WriteLine("Col7=paymentamount Text");
                    sw.WriteLine("Col8=bankname Text");
                    sw.WriteLine("Col9=discountamount Text");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationDN(string dirName, string filenm)
        {
            // Same as iniFileCreationIN except that chalannumber is 15 wide, which makes each
            // record 98 characters.
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text Width 10");
                    sw.WriteLine("Col2=Voucherdate Text Width 10");
                    sw.WriteLine("Col3=vendorcode Text Width 10");
                    sw.WriteLine("Col4=productcode Text Width 10");
                    sw.WriteLine("Col5=salequantity Double Width 10");
                    sw.WriteLine("Col6=freequantity Double Width 10");
                    sw.WriteLine("Col7=chalannumber Text Width 15");
                    sw.WriteLine("Col8=expirydate Text Width 10");
                    sw.WriteLine("Col9=packing Double Width 3");
                    sw.WriteLine("col10=prst Double width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
        }
        /// <summary>
        /// Delimited layout with the transaction columns plus itemname and erpcode, the same as
        /// iniFileCreationCOMDNCSV. Its dtColumns list is longer: after those thirteen names it
        /// adds ExpiryDate and LastEditDate, fifteen in all.
        /// </summary>
        public void iniFileCreationCDNCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate DateTime");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=expirydate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.WriteLine("Col11=itemname Text");
                    sw.WriteLine("col12=erpcode Text");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
            dtColumns.Columns.Clear();
            dtColumns.Columns.Add("distributorid");
            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("vendorcode");
            dtColumns.Columns.Add("productcode");
            dtColumns.Columns.Add("salequantity");
            dtColumns.Columns.Add("freequantity");
            dtColumns.Columns.Add("chalannumber");
            dtColumns.Columns.Add("expirydate");
            dtColumns.Columns.Add("packing");
            dtColumns.Columns.Add("prst");
            dtColumns.Columns.Add("itemname");
            dtColumns.Columns.Add("erpcode");
            dtColumns.Columns.Add("ExpiryDate");
            dtColumns.Columns.Add("LastEditDate");
        }
        /// <summary>
        /// Delimited transaction layout whose last two columns are ExpiryDate and LastEditDate.
        /// dtColumns is set to the same twelve names without distributorid, matching
        /// ReadCSVToTable, which adds no distid.
        /// </summary>
        public void iniFileCreationDNCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate DateTime");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=expirydate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.WriteLine("Col11=ExpiryDate Text");
                    sw.WriteLine("Col12=LastEditDate DateTime");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
            dtColumns.Columns.Clear();
            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("vendorcode");
            dtColumns.Columns.Add("productcode");
            dtColumns.Columns.Add("salequantity");
            dtColumns.Columns.Add("freequantity");
            dtColumns.Columns.Add("chalannumber");
            dtColumns.Columns.Add("expirydate");
            dtColumns.Columns.Add("packing");
            dtColumns.Columns.Add("prst");
            dtColumns.Columns.Add("ExpiryDate");
            dtColumns.Columns.Add("LastEditDate");
        }
        /// <summary>
        /// Same layout and the same dtColumns as iniFileCreationINCSVImport: distributorid and
        /// twelve names, with chalandate as the eighth file column.
        /// </summary>
        public void iniFileCreationDNCSVImport(string dirName, string filenm, string delimiter)
        {
            using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
            {
                using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate DateTime");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=chalandate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.WriteLine("Col11=ExpiryDate Text");
                    sw.WriteLine("Col12=LastEditDate DateTime");
                    sw.Close();
                    sw.Dispose();
                }
                fst.Close();
                fst.Dispose();
            }
            dtColumns.Columns.Clear();
            dtColumns.Columns.Add("distributorid");
            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("vendorcode");
            dtColumns.Columns.Add("productcode");
            dtColumns.Columns.Add("salequantity");
            dtColumns.Columns.Add("freequantity");
            dtColumns.Columns.Add("chalannumber");
            dtColumns.Columns.Add("chalandate");
            dtColumns.Columns.Add("packing");
            dtColumns.Columns.Add("prst");
            dtColumns.Columns.Add("ExpiryDate");
            dtColumns.Columns.Add("LastEditDate");
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationAD(string dirName, string filenm)
        {
            // Fixed-width retailer layout, 302 characters per record: code 10, name 115,
            // licencetype 10, licncenumber 10, pincode 7 and address 150. Unlike the layout
            // methods above, it catches its own exceptions and logs them, so a failed write shows
            // up only in the log and not to the caller.
            try
            {
                using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
                {
                    using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                    {
                        sw.WriteLine("[" + filenm + "]");
                        sw.WriteLine("ColNameHeader=False");
                        sw.WriteLine("Format=FixedLength ");
                        sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                        sw.WriteLine("Col1=code Text Width 10");
                        sw.WriteLine("Col2=name Text Width 115");
                        sw.WriteLine("Col3=licencetype Text Width 10");
                        sw.WriteLine("Col4=licncenumber Text Width 10");
                        sw.WriteLine("Col5=pincode Text Width 7");
                        sw.WriteLine("Col6=address Text Width 150");
                        sw.Close();
                        sw.Dispose();
                    }
                    fst.Close();
                    fst.Dispose();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
        }
        /// <summary>
        /// Delimited retailer layout for ReadCSVToTableImporting, with InsertDate typed DateTime.
        /// dtColumns gets distributorid, code, name, licencetype, licncenumber, pincode, address
        /// and InsertDate. A six-field line, with distid in front and one today stamp after, fills
        /// all eight columns, the stamp landing in InsertDate. Failures are logged, not thrown.
        /// </summary>
        public void iniFileCreationADCSVImport(string dirName, string filenm, string delimiter)
        {
            try
            {
                using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
                {
                    using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                    {
                        sw.WriteLine("[" + filenm + "]");
                        sw.WriteLine("ColNameHeader=False");
                        sw.WriteLine("Format=Delimited(" + delimiter + ")");
                        sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                        sw.WriteLine("Col1=code Text");
                        sw.WriteLine("Col2=name Text");
                        sw.WriteLine("Col4=licencetype Text");
                        sw.WriteLine("Col5=licncenumber Text");
                        sw.WriteLine("Col6=pincode Text");
                        sw.WriteLine("Col7=address Text");
                        sw.WriteLine("Col8=InsertDate DateTime");
                        sw.Close();
                        sw.Dispose();
                    }
                    fst.Close();
                    fst.Dispose();
                }
                dtColumns.Columns.Clear();
                dtColumns.Columns.Add("distributorid");
                dtColumns.Columns.Add("code");
                dtColumns.Columns.Add("name");
                dtColumns.Columns.Add("licencetype");
                dtColumns.Columns.Add("licncenumber");
                dtColumns.Columns.Add("pincode");
                dtColumns.Columns.Add("address");
                dtColumns.Columns.Add("InsertDate");
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationADCSV(string dirName, string filenm, string delimiter)
        {
            // Delimited retailer layout that includes location as its third column, which the AD
            // queries of the Unicode CSV readers join onto name. dtColumns gets the eight file
            // names without distributorid, as ReadCSVToTable expects. Failures are logged, not
            // thrown.
            try
            {
                using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
                {
                    using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                    {
                        sw.WriteLine("[" + filenm + "]");
                        sw.WriteLine("ColNameHeader=False");
                        sw.WriteLine("Format=Delimited(" + delimiter + ")");
                        sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                        sw.WriteLine("Col1=code Text");
                        sw.WriteLine("Col2=name Text");
                        sw.WriteLine("Col3=location Text");
                        sw.WriteLine("Col4=licencetype Text");
                        sw.WriteLine("Col5=licncenumber Text");
                        sw.WriteLine("Col6=pincode Text");
                        sw.WriteLine("Col7=address Text");
                        sw.WriteLine("Col8=InsertDate DateTime");
                        sw.Close();
                        sw.Dispose();
                    }
                    fst.Close();
                    fst.Dispose();
                }
                dtColumns.Columns.Clear();
                dtColumns.Columns.Add("code");
                dtColumns.Columns.Add("name");
                dtColumns.Columns.Add("location");
                dtColumns.Columns.Add("licencetype");
                dtColumns.Columns.Add("licncenumber");
                dtColumns.Columns.Add("pincode");
                dtColumns.Columns.Add("address");
                dtColumns.Columns.Add("InsertDate");
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
        }
        //to create the schema.ini with the column details of the file to be imported
        public void iniFileCreationSU(string dirName, string filenm)
        {
            // Fixed-width layout, 70 characters per record: code 10, name 40, licencetype 10 and
            // licncenumber 10, the four columns the SU queries read. Failures are logged, not
            // thrown.
            try
            {
                using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
                {
                    using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                    {
                        sw.WriteLine("[" + filenm + "]");
                        sw.WriteLine("ColNameHeader=False");
                        sw.WriteLine("Format=FixedLength ");
                        sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                        sw.WriteLine("Col1=code Text Width 10");
                        sw.WriteLine("Col2=name Text Width 40");
                        sw.WriteLine("Col3=licencetype Text Width 10");
                        sw.WriteLine("Col4=licncenumber Text Width 10");
                        sw.Close();
                        sw.Dispose();
                    }
                    fst.Close();
                    fst.Dispose();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
        }
        /// <summary>
        /// Delimited form of the same four columns. dtColumns is not changed, and failures are
        /// logged.
        /// </summary>
        public void iniFileCreationSUCSV(string dirName, string filenm, string delimiter)
        {
            try
            {
                using (FileStream fst = new FileStream(dirName + "\\schema.ini", FileMode.Create, FileAccess.Write))//If the file already exists it will be overwritten 
                {
                    using (StreamWriter sw = new StreamWriter(fst))//will create the file into the specified directory
                    {
                        sw.WriteLine("[" + filenm + "]");
                        sw.WriteLine("ColNameHeader=False");
                        sw.WriteLine("Format=Delimited(" + delimiter + ")");
                        sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                        sw.WriteLine("Col1=code Text");
                        sw.WriteLine("Col2=name Text");
                        sw.WriteLine("Col3=licencetype Text");
                        sw.WriteLine("Col4=licncenumber Text");
                        sw.Close();
                        sw.Dispose();
                    }
                    fst.Close();
                    fst.Dispose();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
        }

        //function to write the errors occurred during file syncing process to log file
        public void WriteToLogFile(string FunctionName, string message)
        {
            // Appends one line to a daily file under a Log folder: the current time, the
            // FunctionName text and the message, joined by ' : ' and ' ### '. The folder's parent
            // comes from the IMPORTPATH row of a SETTINGS table, reached through the ODBC
            // ConnectionString app setting; if no path is found, the current directory is used.
            // Failures inside the inner try are swallowed, so the readers' catch blocks can call
            // it without further handling.
            try
            {
                try
                {
                    // The log file name is dated from dtToday, not the clock. Until dtToday is set
                    // it stays at year 1, giving WinAltaTecLog_00010101.txt.
                    string filename = "\\WinAltaTecLog_" + dtToday.ToString("yyyyMMdd") + ".txt";

                    OdbcConnection odbcConn;

                    string odbcconnectstring = "";
                    string odbcsql = "";
                    // A local that hides the logFilePath field. It starts empty and is set only
                    // from the database.
                    string logFilePath = "";
                    // AppSettings returns null for a missing key, and calling ToString on that
                    // throws, which the inner catch swallows. So without a ConnectionString entry
                    // nothing is logged at all.
                    odbcconnectstring = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
                    // An empty setting skips the database and goes straight to the relative .\Log
                    // folder.
                    if (odbcconnectstring != "")
                    {
                        // A new ODBC connection is opened and closed for every line that is
                        // logged.
                        odbcConn = new OdbcConnection(odbcconnectstring);
                        odbcConn.Open();
                        // ExecuteScalar returns the first column of the first row, or null when no
                        // row matches.
                        OdbcCommand comm = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTPATH'", odbcConn);
                        object obj = comm.ExecuteScalar();
                        // No matching row gives null and a NULL NAME gives DBNull; either one
                        // leaves logFilePath empty and selects the fallback folder.
                        if (obj != null && obj != System.DBNull.Value)
                        {
                            odbcsql = obj.ToString();
                            logFilePath = odbcsql;
                        }
                        odbcConn.Close();
                    }
                    // With a path, the file is IMPORTPATH\Log followed by filename, which already
                    // begins with a backslash.
                    if (logFilePath != "")
                    {
                        // CreateDirectory is called only when the folder is missing, and it also
                        // creates any missing parent folders.
                        if (!Directory.Exists(logFilePath + @"\Log"))
                        {
                            Directory.CreateDirectory(logFilePath + @"\Log");
                        }
                        // File.Create makes the file for the first line written under that name.
                        // Later calls open it in Append mode, which starts at the end so earlier
                        // lines are kept. FileShare.ReadWrite lets other handles keep the file
                        // open meanwhile.
                        if (!File.Exists(logFilePath + @"\Log" + filename))
                        {
                            writer = File.Create(logFilePath + @"\Log" + filename);
                        }
                        else
                        {
                            writer = File.Open(logFilePath + @"\Log" + filename, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                        }
                        // For example, a call with 'Error : ' and 'x' writes the current time
                        // followed by ' : Error :  ### x'. The text stays in the StreamWriter's
                        // buffer until the finally block closes it.
                        streamWriter = new StreamWriter(writer);
                        streamWriter.WriteLine(System.DateTime.Now.ToString() + " : " + FunctionName + " ### " + message);
                    }
                    else
                    {
                        // Fallback: .\Log is resolved against the process's current directory,
                        // which need not be the executable's folder.
                        if (!Directory.Exists(@".\Log"))
                        {
                            Directory.CreateDirectory(@".\Log");
                        }
                        if (!File.Exists(@".\Log" + filename))
                        {
                            writer = File.Create(@".\Log" + filename);
                        }
                        else
                        {
                            writer = File.Open(@".\Log" + filename, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                        }
                        streamWriter = new StreamWriter(writer);
                        streamWriter.WriteLine(System.DateTime.Now.ToString() + " : " + FunctionName + " ### " + message);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, whether from missing configuration, the database or the file
                    // system, stops here. Its message is kept in a local and not reported
                    // anywhere.
                    string strEX = ex.Message;
                }
            }
            finally
            {
                // Runs on success and on failure. Because writer and streamWriter are fields, a
                // call that failed before assigning them closes the previous call's already closed
                // objects, which has no further effect. Closing streamWriter flushes the line and
                // also closes writer.
                if (streamWriter != null) streamWriter.Close();
                if (writer != null) writer.Close();
            }
        }

        //function to write the errors occurred during file syncing process to log file
        public void WriteToAppLogFile(string FunctionName, string message)
        {
            // Same ODBC lookup and line format as WriteToLogFile, but the file is AppErrorLog.txt
            // under the Log folder, and there is no separate branch for an empty path.
            try
            {
                try
                {
                    OdbcConnection odbcConn;

                    string odbcconnectstring = "";
                    string odbcsql = "";
                    string logFilePath = "";
                    // A missing ConnectionString key throws here and is swallowed, so nothing is
                    // written.
                    odbcconnectstring = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
                    if (odbcconnectstring != "")
                    {
                        odbcConn = new OdbcConnection(odbcconnectstring);
                        odbcConn.Open();
                        OdbcCommand comm = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTPATH'", odbcConn);
                        object obj = comm.ExecuteScalar();
                        if (obj != null && obj != System.DBNull.Value)
                        {
                            odbcsql = obj.ToString();
                            logFilePath = odbcsql;
                        }
                        odbcConn.Close();
                    }


                    // With no IMPORTPATH the path is just \Log, which Windows resolves to a Log
                    // folder at the root of the current drive rather than under the current
                    // directory.
                    if (!Directory.Exists(logFilePath + @"\Log"))
                    {
                        Directory.CreateDirectory(logFilePath + @"\Log");
                    }
                    if (!File.Exists(logFilePath + @"\Log" + strAppLogFile))
                    {
                        writer = File.Create(logFilePath + @"\Log" + strAppLogFile);
                    }
                    else
                    {
                        writer = File.Open(logFilePath + @"\Log" + strAppLogFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    }
                    streamWriter = new StreamWriter(writer);
                    streamWriter.WriteLine(System.DateTime.Now.ToString() + " : " + FunctionName + " ### " + message);
                }
                catch (Exception ex)
                {
                    string strEX = ex.Message;
                }
            }
            finally
            {
                if (streamWriter != null) streamWriter.Close();
                if (writer != null) writer.Close();
            }
        }
        //fuction to return the datatable with the csv file contents
        public System.Data.DataTable ReadCSVToTable(string path, string fileName, string Selection, string DISTDATEFORMAT)
        {
            // Reads a quoted CSV file line by line into a table of string columns named from
            // dtColumns, so the matching CSV iniFileCreation method must run first; the schema.ini
            // it writes is not used here. Transaction rows then get normalised numbers and expiry
            // placeholders, and product rows get status 1. Any failure, including one inside the
            // read loop, is logged and null is returned.
            System.Data.DataTable schemaref = null;//this represents the datatable
            try
            {
                // toDate1 is the DateTime(1900, 1, 1) placeholder written in the caller's
                // DISTDATEFORMAT under the invariant culture; with dd/MM/yyyy it is 01/01/1900. An
                // invalid format string throws here, and the method returns null.
                DateTime date1 = new DateTime(1900, 1, 1);
                string toDate1 = date1.ToString(DISTDATEFORMAT, CultureInfo.InvariantCulture);
                if (delimiter == "\"") delimiter = "\"";

                System.Data.DataTable dtCSV = new System.Data.DataTable();
                string Fulltext;
                // Number of columns created so far. Zero means the columns have not been built
                // yet, so the first data line decides how many there are.
                int v = 0;
                try
                {
                    using (StreamReader sr = File.OpenText(path + "\\" + fileName))
                    {
                        while ((Fulltext = sr.ReadLine()) != null)
                        {
                            // Only lines that open with a double quote and do not carry the
                            // DATERANGE marker are data rows. Any other line, the header included,
                            // goes to the else branch, which reads the file's from and to dates.
                            // Empty lines are skipped. Any other failure ends the read, and the
                            // outer catch logs it and returns null.
                            if (Fulltext.Length == 0) continue;
                            if (Fulltext.Substring(0, 1) == "\"" && !Fulltext.Contains("DATERANGE"))
                            {
                                // Drops the first and last characters, the outer quotes. With
                                // delimiter set to a double quote, the line "A","B" becomes A","B,
                                // and the split below gives A and B. If delimiter is empty, the
                                // split runs on bare commas and the inner quotes stay in the
                                // values, giving A" and "B.
                                Fulltext = Fulltext.Substring(1, Fulltext.Length - 2);
                                // Each single quote becomes one backtick here, not the two
                                // backticks the OLE DB readers use, and the replacement covers the
                                // whole line, so every column is affected.
                                Fulltext = Fulltext.Replace("'", "`");
                                // StringSplitOptions.None keeps empty fields, so "A","","B" yields
                                // three values with an empty middle one.
                                string[] rows = Fulltext.Split(new string[] { delimiter + "," + delimiter }, StringSplitOptions.None);
                                if (rows.Length != 0)
                                {
                                    // Runs only for the first data line: one column per field,
                                    // named from dtColumns.Columns[0], [1] and so on. If that line
                                    // has more fields than dtColumns has columns, the positional
                                    // lookup throws and the method returns null.
                                    if (v == 0)
                                    {
                                        foreach (string rowData in rows)
                                        {
                                            dtCSV.Columns.Add(dtColumns.Columns[v].ColumnName.ToString());
                                            v += 1;
                                        }
                                    }
                                    System.Data.DataRow dr = dtCSV.NewRow();
                                    // A later line with more fields than the first one makes this
                                    // assignment throw, ending the read with a null result. A line
                                    // with fewer fields is accepted.
                                    dr.ItemArray = rows;
                                    dtCSV.Rows.Add(dr);
                                }
                            }
                            else
                            {
                                // For the line "DATERANGE","AAAAAAAAAAA","BBBBBBBBBBB", the text
                                // after the first comma begins with the quoted A's. The from date
                                // is the 11 characters between those quotes, and the to date is
                                // the 11 characters starting two past the next comma, the B's. A
                                // non-data line with fewer than two commas, or too short for those
                                // 11 characters, makes these Substring calls throw, and the method
                                // returns null.
                                string strdatefilter = Fulltext.Substring(Fulltext.IndexOf(",") + 1);
                                strFileFromDate = strdatefilter.Substring(1, strdatefilter.IndexOf(",") - 2);
                                strFileToDate = strdatefilter.Substring(strdatefilter.IndexOf(",") + 2, 11);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                // IN, DN and OT selections, and those naming SALE, PURCHASE or ADJUSTMENT, need
                // salequantity, freequantity, prst and expirydate in dtColumns. The lookups by
                // name below throw otherwise, and the method returns null.
                if (Selection.StartsWith("IN") || Selection.Contains("SALE") || Selection.StartsWith("DN") || Selection.Contains("PURCHASE") || Selection.StartsWith("OT") || Selection.Contains("ADJUSTMENT"))
                {
                    for (int i = 0; i < dtCSV.Rows.Count; i++)
                    {
                        // Non-empty quantities are parsed and rewritten with four decimals, and
                        // prst with two, all in the current culture: 3 becomes 3.0000, and a prst
                        // of 12.5 becomes 12.50. Text that is not a number throws FormatException,
                        // and the whole table is lost to the outer catch.
                        if (dtCSV.Rows[i]["salequantity"].ToString() != "") dtCSV.Rows[i]["salequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(dtCSV.Rows[i]["salequantity"].ToString()));
                        if (dtCSV.Rows[i]["freequantity"].ToString() != "") dtCSV.Rows[i]["freequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(dtCSV.Rows[i]["freequantity"].ToString()));
                        if (dtCSV.Rows[i]["prst"].ToString() != "") dtCSV.Rows[i]["prst"] = string.Format("{0:0.00}", Convert.ToDouble(dtCSV.Rows[i]["prst"].ToString()));
                        // Known blank or zero forms of an expiry date, with and without padding,
                        // are replaced by toDate1. The match is exact, so the same form with
                        // different spacing is kept as it was read.
                        switch (dtCSV.Rows[i]["expirydate"].ToString())
                        {
                            case "":
                                dtCSV.Rows[i]["expirydate"] = toDate1;
                                break;
                            case "12:00:00 A":
                                dtCSV.Rows[i]["expirydate"] = toDate1;
                                break;
                            case "0         ":
                                dtCSV.Rows[i]["expirydate"] = toDate1;
                                break;
                            case "  /  /    ":
                                dtCSV.Rows[i]["expirydate"] = toDate1;
                                break;
                            case "12:00:00 AM":
                                dtCSV.Rows[i]["expirydate"] = toDate1;
                                break;
                            case "0":
                                dtCSV.Rows[i]["expirydate"] = toDate1;
                                break;
                            case "/  /":
                                dtCSV.Rows[i]["expirydate"] = toDate1;
                                break;
                            case "-  -":
                                dtCSV.Rows[i]["expirydate"] = toDate1;
                                break;
                            case "00:00:00":
                                dtCSV.Rows[i]["expirydate"] = toDate1;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                {
                    for (int i = 0; i < dtCSV.Rows.Count; i++)
                    {
                        // status is set to 1 on every product row, whatever the file held.
                        dtCSV.Rows[i]["status"] = "1";
                    }
                }
                // Resets the rewritten rows to Unchanged before the table is handed back.
                dtCSV.AcceptChanges();
                schemaref = dtCSV;
            }
            catch (Exception ex)
            {
                WriteToLogFile("Error : ", ex.Message);
            }
            return schemaref; //this returns the datatable
        }
        /// <summary>
        /// Counts characters up to and including the n-th occurrence of c, which gives that
        /// occurrence's zero-based index plus one: for "a,b,c" with ',' and n = 2 it returns 4.
        /// With at least one but fewer than n matches, it runs to the end and returns the length of
        /// s. With no match at all, it returns -1.
        /// </summary>
        private int IndexOf(string s, char c, int n)
        {
            int result = 0;
            int count = 0;
            foreach (char current in s)
            {
                result++;
                if (current == c) count++;
                if (count == n)
                {
                    break;
                }
            }
            if (count == 0) result = -1;
            return result;
        }
        //fuction to return the datatable with the csv file contents
        public System.Data.DataTable ReadCSVToTableImporting(string path, string fileName, string Selection, string distid)
        {
            // Reads a quoted CSV file line by line like ReadCSVToTable, but builds all columns up
            // front from dtColumns, wraps every line with distid in front and today's date behind,
            // then normalises numbers and dates. For CL selections it first reads two SETTINGS
            // rows that decide the closing-stock column set. Errors while reading lines are logged
            // and the rows read so far are kept; other failures are logged and give null.
            System.Data.DataTable schemaref = null;//this represents the datatable
            try
            {
                // FORMAT1 is the default. Only a CL selection can replace it, from the
                // ClosingStockFileFormat setting.
                string strCSVFormat = "FORMAT1";
                string strColumnMatch = "";
                if (Selection.StartsWith("CL"))
                {
                    // A missing ConnectionString key throws here and the method returns null. Only
                    // CL selections make this lookup; the others skip it.
                    string strSQLiteConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
                    if (strSQLiteConn != "")
                    {
                        OdbcConnection Conn = new OdbcConnection(strSQLiteConn);
                        Conn.Open();
                        OdbcCommand queryCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'ClosingStockFileFormat'", Conn);
                        Object getval = queryCmd.ExecuteScalar();
                        if (getval != null && getval != System.DBNull.Value)
                        {
                            strCSVFormat = getval.ToString();
                        }
                        // ClosingStockFileFormat2Columns holds a comma-separated list of extra
                        // column names for files not set to FORMAT2, for example
                        // Demand,PendingIndent.
                        queryCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'ClosingStockFileFormat2Columns'", Conn);
                        getval = queryCmd.ExecuteScalar();
                        if (getval != null && getval != System.DBNull.Value)
                        {
                            strColumnMatch = getval.ToString();
                        }
                    }
                }
                // Collects one "0", entry per extra column name. It is inserted into each line
                // just before the today stamp.
                string addString = string.Empty;
                DateTime date1 = new DateTime(1900, 1, 1);

                // Holds the DateTime(1900, 1, 1) placeholder text in strServerdateFormat, for
                // example 1900-01-01 for yyyy-MM-dd. It is used below for blank expiry and challan
                // dates.
                string ServerdateFormat = date1.ToString(strServerdateFormat, CultureInfo.InvariantCulture);
                if (delimiter == "\"") delimiter = "\"";

                System.Data.DataTable dtCSV = new System.Data.DataTable();
                string Fulltext;
                // Columns come from dtColumns in order, so the matching Import iniFileCreation
                // method must already have run. Only the names are copied.
                for (int j = 0; j < dtColumns.Columns.Count; j++)
                {
                    dtCSV.Columns.Add(dtColumns.Columns[j].ColumnName.ToString());
                }
                // For CL files not set to FORMAT2, compared without regard to case, each
                // configured extra name becomes a column after the dtColumns ones, followed by
                // LastEditDate. With Demand,PendingIndent this adds three columns, and addString
                // becomes "0","0",. FORMAT2 files rely on dtColumns alone, whose FORMAT2 list
                // already ends with LastEditDate.
                if (Selection.StartsWith("CL"))
                {
                    if (!strCSVFormat.ToUpper().Equals("FORMAT2"))
                    {
                        if (!strCSVFormat.ToUpper().Equals("FORMAT2"))
                        {
                            if (!string.IsNullOrEmpty(strColumnMatch))
                            {
                                string[] strMatch = strColumnMatch.Split(',');
                                for (int j = 0; j < strMatch.Length; j++)
                                {
                                    dtCSV.Columns.Add(strMatch[j]);
                                    addString += "\"0\",";
                                }
                            }
                            dtCSV.Columns.Add("LastEditDate");
                        }
                    }
                }
                // Today's stamp: dtToday is turned into text, parsed back in the current culture,
                // then written with strServerdateFormat. Left at its default, dtToday gives year
                // 1.
                string disttoday = Convert.ToDateTime(dtToday.ToString()).ToString(strServerdateFormat);
                try
                {
                    using (StreamReader sr = File.OpenText(path + "\\" + fileName))
                    {
                        while ((Fulltext = sr.ReadLine()) != null)
                        {
                            // Wraps the raw line. With distid D1, an empty addString and today T,
                            // the file line "A","B" becomes "D1","A","B","T", which the strip and
                            // split below turn into D1, A, B and T. An empty file line is not
                            // skipped: it becomes "D1",,"T", which contains no separator and
                            // yields one value holding all of that text.
                            Fulltext = "\"" + distid + "\"" + "," + Fulltext + "," + addString + "\"" + disttoday + "\"";
                            // Transaction and CP lines get a second today stamp, so two date
                            // values follow the file fields and fill the last two template
                            // columns.
                            if (Selection.StartsWith("IN") || Selection.Contains("SALE") || Selection.StartsWith("DN") || Selection.Contains("PURCHASE") || Selection.StartsWith("OT") ||  Selection.Contains("ADJUSTMENT") || Selection.Contains("CP"))
                            {
                                {
                                    Fulltext = Fulltext + ",\"" + disttoday + "\"";
                                }
                            }
                            Fulltext = Fulltext.Substring(1, Fulltext.Length - 2);
                            Fulltext = Fulltext.Replace("'", "`");
                            string[] rows = Fulltext.Split(new string[] { delimiter + "," + delimiter }, StringSplitOptions.None);
                            if (rows.Length != 0)
                            {
                                System.Data.DataRow dr = dtCSV.NewRow();                              
                                // More values than columns makes this assignment throw. The catch
                                // below logs it, and reading stops at that line, keeping the rows
                                // already added.
                                dr.ItemArray = rows;
                                dtCSV.Rows.Add(dr);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged and not rethrown, so a partly read file still goes through the
                    // cleanup below and is returned.
                    WriteToLogFile("Error reading file : ", ex.Message);
                }
                // Same numeric and blank-expiry cleanup as ReadCSVToTable, with CP selections
                // included and the placeholder taken from ServerdateFormat instead of toDate1.
                if (Selection.StartsWith("IN") || Selection.Contains("SALE") || Selection.StartsWith("DN") || Selection.Contains("PURCHASE") || Selection.StartsWith("OT") || Selection.Contains("ADJUSTMENT") || Selection.Contains("CP"))
                {
                    for (int i = 0; i < dtCSV.Rows.Count; i++)
                    {
                        if (dtCSV.Rows[i]["salequantity"].ToString() != "") dtCSV.Rows[i]["salequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(dtCSV.Rows[i]["salequantity"].ToString()));
                        if (dtCSV.Rows[i]["freequantity"].ToString() != "") dtCSV.Rows[i]["freequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(dtCSV.Rows[i]["freequantity"].ToString()));
                        if (dtCSV.Rows[i]["prst"].ToString() != "") dtCSV.Rows[i]["prst"] = string.Format("{0:0.00}", Convert.ToDouble(dtCSV.Rows[i]["prst"].ToString()));
                        switch (dtCSV.Rows[i]["expirydate"].ToString())
                        {
                            case "":
                                dtCSV.Rows[i]["expirydate"] = ServerdateFormat;
                                break;
                            case "12:00:00 A":
                                dtCSV.Rows[i]["expirydate"] = ServerdateFormat;
                                break;
                            case "0         ":
                                dtCSV.Rows[i]["expirydate"] = ServerdateFormat;
                                break;
                            case "  /  /    ":
                                dtCSV.Rows[i]["expirydate"] = ServerdateFormat;
                                break;
                            case "12:00:00 AM":
                                dtCSV.Rows[i]["expirydate"] = ServerdateFormat;
                                break;
                            case "0":
                                dtCSV.Rows[i]["expirydate"] = ServerdateFormat;
                                break;
                            case "/  /":
                                dtCSV.Rows[i]["expirydate"] = ServerdateFormat;
                                break;
                            case "-  -":
                                dtCSV.Rows[i]["expirydate"] = ServerdateFormat;
                                break;
                            case "00:00:00":
                                dtCSV.Rows[i]["expirydate"] = ServerdateFormat;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                {
                    for (int i = 0; i < dtCSV.Rows.Count; i++)
                    {
                        dtCSV.Rows[i]["status"] = "1";
                    }
                }
                else if (Selection.StartsWith("SALE") || Selection.StartsWith("PURCHASE") || Selection.StartsWith("ADJUSTMENT"))
                {
                    for (int j = 0; j < dtCSV.Rows.Count; j++)
                    {
                        dtCSV.Rows[j]["distributorid"] = distid;
                    }
                }
                // Second pass over every cell. Columns named exactly Voucherdate, chalandate or
                // ExpiryDate (the == comparison is case-sensitive) are parsed first as
                // dd/MMM/yyyy, then as strDistDateFormat, and any match is rewritten as
                // dd/MMM/yyyy. That ToString uses the current culture, so the month abbreviation
                // follows the machine's language. Values matching neither format are left as they
                // are.
                for (int i = 0; i < dtCSV.Rows.Count; i++)
                {
                    for (int j = 0; j < dtCSV.Rows[i].ItemArray.Length; j++)
                    {
                        if (dtCSV.Columns[j].ColumnName == "Voucherdate")
                        {
                            string strvalued;
                            DateTime valtr;
                            strvalued = dtCSV.Rows[i][j].ToString();
                            if (DateTime.TryParseExact(strvalued, strCommonDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out valtr))
                            {
                                dtCSV.Rows[i][j] = valtr.ToString(strCommonDateFormat);
                            }
                            else if (DateTime.TryParseExact(strvalued, strDistDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out valtr))
                            {
                                dtCSV.Rows[i][j] = valtr.ToString(strCommonDateFormat);
                            }
                        }
                        if (dtCSV.Columns[j].ColumnName == "chalandate")
                        {
                            string strvalued;
                            DateTime valtr;
                            strvalued = dtCSV.Rows[i][j].ToString();
                            if (DateTime.TryParseExact(strvalued, strCommonDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out valtr))
                            {
                                dtCSV.Rows[i][j] = valtr.ToString(strCommonDateFormat);
                            }
                            else if (DateTime.TryParseExact(strvalued, strDistDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out valtr))
                            {
                                dtCSV.Rows[i][j] = valtr.ToString(strCommonDateFormat);
                            }
                            // After the parse attempts, two more blank forms of chalandate are
                            // replaced with the 1900 placeholder; the other blank forms handled
                            // for expirydate are not checked in this column.
                            if (dtCSV.Rows[i][j].ToString() == "-  -")
                                dtCSV.Rows[i][j] = ServerdateFormat;
                            if (dtCSV.Rows[i][j].ToString() == "00:00:00")
                                dtCSV.Rows[i][j] = ServerdateFormat;
                        }
                        if (dtCSV.Columns[j].ColumnName == "ExpiryDate")
                        {
                            string strvalued; 
                            DateTime valtr;
                            strvalued = dtCSV.Rows[i][j].ToString();
                            if (DateTime.TryParseExact(strvalued, strCommonDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out valtr))
                            {
                                dtCSV.Rows[i][j] = valtr.ToString(strCommonDateFormat);
                            }
                            else if (DateTime.TryParseExact(strvalued, strDistDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out valtr))
                            {
                                dtCSV.Rows[i][j] = valtr.ToString(strCommonDateFormat);
                            }
                        }
                    }
                }
                dtCSV.AcceptChanges();
                schemaref = dtCSV;
            }
            catch (Exception ex)
            {
                // Failures outside the read loop, such as a bad number or a missing column during
                // cleanup, are logged and null is returned.
                WriteToLogFile("Error : ", ex.Message);
            }
            return schemaref; //this returns the datatable
        }

        //fuction to return the datatable with the csv file contents
        public System.Data.DataTable ReadCSVToTableUNICODE(string path, string fileName, string distid, string Selection)
        {
            // Reads a delimited Unicode file through the text driver, taking its layout from the
            // schema.ini of a CSV iniFileCreation method, with the query picked by Selection.
            // Retailer, product and transaction rows get the same quote-to-two-backticks rewrite
            // as returnTable. schemaref is set only at the very end, so any failure is logged and
            // null is returned.
            System.Data.DataTable schemaref = null;//this represents the datatable
            try
            {
                string queryString;
                string YourCSVFolder = string.Empty;
                // path is the folder, not the file. HDR=NO and FMT=Delimited are passed as well,
                // while the column names and separator come from schema.ini.
                YourCSVFolder = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Extended Properties='text;CharacterSet=UNICODE;HDR=NO;FMT=Delimited';";
                OleDbConnection XcelConn = new OleDbConnection(YourCSVFolder);
                try
                {
                    if (XcelConn.State == ConnectionState.Open) XcelConn.Close();
                    // XcelConn is opened here, but the adapter below is built from the connection
                    // string, not from XcelConn.
                    XcelConn.Open();

                    // The queries carry {0} where the file name goes, filled in by string.Format
                    // below, so any literal brace added to a query has to be doubled or Format
                    // throws. The AD query joins trimmed name and location into a single name
                    // column, which needs the location column that iniFileCreationADCSV declares.
                    // The CP branch reads itemname and erpcode.
                    if (Selection == "PREV_AD")
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address FROM [{0}] where code + name is not null ";
                    else if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name))+ltrim(rtrim(location)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address FROM [{0}] where code + name is not null ";
                    else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status FROM [{0}] where code + name is not null ";
                    else if (Selection.StartsWith("SU"))
                        queryString = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [{0}] where code + name is not null ";
                    else if (Selection.StartsWith("OS") || Selection.StartsWith("OUTSTANDING"))
                        queryString = "SELECT ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate FROM [{0}] where code is not null ";
                    else if (Selection.StartsWith("BL") || Selection.StartsWith("BILL"))
                        queryString = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno, iif(paymentdate is null , null, format(paymentdate,'yyyy-mm-dd')) as paymentdate,paymentamount,bankname,discountamount FROM [{0}] where vouchernumber is not null ";
                    else if (Selection.StartsWith("CL") || Selection.StartsWith("CLOSINGSTOCK"))
                        queryString = "SELECT ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate FROM [{0}] where code is not null ";
                    else if (Selection.StartsWith("RT") || Selection.StartsWith("RETUTNS"))
                        queryString = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate FROM [{0}] where vouchernumber is not null ";
                    else if(Selection.StartsWith("CP"))
                        queryString = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,itemname,erpcode,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'dd/MM/yyyy') as lasteditdate FROM [{0}]  ";
                    else
                        queryString = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,format(salequantity,'0.0000') as salequantity,format(freequantity,'0.0000') as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,format(prst,'0.00') as prst,format(expirydate,'dd/MM/yyyy') as expirydate FROM [{0}] where vouchernumber is not null ";
                    string sqlString = string.Format(queryString, fileName);

                    OleDbDataAdapter myCommand = new OleDbDataAdapter(sqlString, YourCSVFolder);
                    DataSet csvData = new DataSet();
                    myCommand.Fill(csvData);
                    // Same quote rewrite as returnTable, applied to the first table of the
                    // DataSet. PREV_AD starts with PR and gets the product rewrite.
                    if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                    {
                        foreach (DataRow dr in csvData.Tables[0].Rows)
                        {
                            dr["code"] = dr["code"].ToString().Replace("'", "``");
                            dr["name"] = dr["name"].ToString().Replace("'", "``");
                            dr["address"] = dr["address"].ToString().Replace("'", "``");
                        }
                    }
                    else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                    {
                        foreach (DataRow dr in csvData.Tables[0].Rows)
                        {
                            dr["code"] = dr["code"].ToString().Replace("'", "``");
                            dr["name"] = dr["name"].ToString().Replace("'", "``");
                        }
                    }
                    else if (Selection.StartsWith("IN") || Selection.Contains("SALE") || Selection.StartsWith("DN") || Selection.Contains("PURCHASE") || Selection.StartsWith("OT") || Selection.Contains("ADJUSTMENT"))
                    {
                        foreach (DataRow dr in csvData.Tables[0].Rows)
                        {
                            dr["vendorcode"] = dr["vendorcode"].ToString().Replace("'", "``");
                            dr["productcode"] = dr["productcode"].ToString().Replace("'", "``");
                            dr["Vouchernumber"] = dr["Vouchernumber"].ToString().Replace("'", "``");
                            dr["chalannumber"] = dr["chalannumber"].ToString().Replace("'", "``");
                        }
                    }
                    csvData.Tables[0].AcceptChanges();
                    schemaref = csvData.Tables[0];
                }
                finally
                {
                    // Disposes XcelConn whether or not the query succeeded.
                    XcelConn.Dispose();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("Error : ", ex.Message);
            }
            return schemaref; //this returns the datatable
        }
        //fuction to return the datatable with the csv file contents
        public System.Data.DataTable ReadCSVToTableUNICODEImporting(String path, string fileName, string distid, string Selection)
        {
            // Unicode CSV counterpart of returnTableUnicodeImporting: distid is quoted into each
            // query, date stamps are added, and there is no quote rewrite and no AcceptChanges. It
            // also has a CP branch, whose lasteditdate is date() without formatting, and its AD
            // query joins name and location like ReadCSVToTableUNICODE. schemaref is set only
            // after Fill, so failures are logged and null is returned.
            System.Data.DataTable schemaref = null;//this represents the datatable
            try
            {
                if (distid != null) distid = distid.Replace("'", "''");
                string queryString;
                string YourCSVFolder = string.Empty;

                YourCSVFolder = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Extended Properties='text;CharacterSet=UNICODE;HDR=NO;FMT=Delimited';";
                OleDbConnection XcelConn = new OleDbConnection(YourCSVFolder);
                try
                {
                    if (XcelConn.State == ConnectionState.Open) XcelConn.Close();
                    XcelConn.Open();

                    if (Selection == "PREV_AD")
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as deletedate FROM [{0}] where code + name is not null ";
                    else if (Selection == "PREV_PR")
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status, format(date(),'yyyy-mm-dd') as deletedate FROM [{0}] where code + name is not null ";
                    else if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name))+ltrim(rtrim(location)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as insertdate FROM [{0}] where code + name is not null ";
                    else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status, format(date(),'yyyy-mm-dd') as insertdate FROM [{0}] where code + name is not null ";
                    else if (Selection.StartsWith("SU"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [{0}] where code + name is not null ";
                    else if (Selection.StartsWith("OS") || Selection.StartsWith("OUTSTANDING"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [{0}] where code is not null ";
                    else if (Selection.StartsWith("BL") || Selection.StartsWith("BILL"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno, iif(paymentdate is null , null, format(paymentdate,'yyyy-mm-dd')) as paymentdate,paymentamount,bankname,discountamount,format(date(),'yyyy-mm-dd') as [TimeStamp] FROM [{0}] where vouchernumber is not null ";
                    else if (Selection.StartsWith("CL") || Selection.StartsWith("CLOSINGSTOCK"))
                        queryString = "SELECT '" + distid + "' as distributorid ,ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [{0}] where code is not null ";
                    else if (Selection.StartsWith("RT") || Selection.StartsWith("RETUTNS"))
                        queryString = "SELECT '" + distid + "' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [{0}] where vouchernumber is not null ";
                    else if(Selection.StartsWith("CP"))
                        queryString = "SELECT '" + distid + "' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,itemname,erpcode,format(expirydate,'dd/MM/yyyy') as expirydate,date() as lasteditdate FROM [{0}] where vouchernumber is not null ";
                    else
                        queryString = "SELECT '" + distid + "' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,salequantity,freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [{0}] where vouchernumber is not null ";
                    // distid was concatenated into queryString before this call, so any brace in
                    // distid is read as format syntax here, alongside the {0} for fileName.
                    string sqlString = string.Format(queryString, fileName);

                    OleDbDataAdapter myCommand = new OleDbDataAdapter(sqlString, YourCSVFolder);
                    DataSet csvData = new DataSet();
                    myCommand.Fill(csvData);
                    schemaref = csvData.Tables[0];
                }
                finally
                {
                    XcelConn.Dispose();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("Error : ", ex.Message);
            }
            return schemaref; //this returns the datatable
        }

        public DataTable CompareDataTables(DataTable first, DataTable second)
        {
            // Renames the caller's tables in place, so both arguments come back named FirstTable
            // and SecondTable. This is needed because both tables often share a name, such as
            // Customer from the readers, and a DataSet rejects two tables with the same name.
            first.TableName = "FirstTable";
            second.TableName = "SecondTable";

            //Create Empty Table 
            System.Data.DataTable table = new System.Data.DataTable("Difference");

            // Copies are added because a DataTable can belong to only one DataSet; the copies also
            // keep the caller's tables out of the relation below.
            try
            {
                //Must use a Dataset to make use of a DataRelation object 
                using (DataSet ds = new DataSet())
                {
                    //Add tables 
                    ds.Tables.AddRange(new DataTable[] { first.Copy(), second.Copy() });

                    //Get Columns for DataRelation 
                    DataColumn[] firstColumns = new DataColumn[ds.Tables[0].Columns.Count];
                    // Every column takes part in the key: column i of the first table is paired
                    // with column i of the second. Both tables therefore need the same number of
                    // columns with matching types, or the DataRelation constructor throws and the
                    // exception reaches the caller.
                    for (int i = 0; i < firstColumns.Length; i++)
                    {
                        firstColumns[i] = ds.Tables[0].Columns[i];
                    }

                    DataColumn[] secondColumns = new DataColumn[ds.Tables[1].Columns.Count];
                    for (int i = 0; i < secondColumns.Length; i++)
                    {
                        secondColumns[i] = ds.Tables[1].Columns[i];
                    }

                    //Create DataRelation 
                    DataRelation r = new DataRelation(string.Empty, firstColumns, secondColumns, false);
                    // createConstraints is false, so no unique or foreign-key constraint is added,
                    // and duplicate rows are allowed on both sides.
                    ds.Relations.Add(r);

                    //Create columns for return table 
                    for (int i = 0; i < first.Columns.Count; i++)
                    {
                        // The result gets the first table's column names and types, but none of
                        // its constraints or keys.
                        table.Columns.Add(first.Columns[i].ColumnName, first.Columns[i].DataType);
                    }

                    //If FirstTable Row not in SecondTable, Add to return table. 
                    table.BeginLoadData();

                    foreach (DataRow parentrow in ds.Tables[0].Rows)
                    {
                        // Child rows are the rows of the second copy whose values equal this row's
                        // in every key column. With first holding (A,1) and (B,2) and second
                        // holding (A,1), only (B,2) has no children and is copied out.
                        DataRow[] childrows = parentrow.GetChildRows(r);
                        if (childrows == null || childrows.Length == 0)
                        {
                            // LoadDataRow with true adds the values as a new row and accepts it,
                            // so result rows are Unchanged. BeginLoadData above suspends
                            // constraint checks and index upkeep until EndLoadData.
                            table.LoadDataRow(parentrow.ItemArray, true);
                        }
                    }

                    table.EndLoadData();
                }
            }
            catch (Exception ex)
            {
                // Passes the failure on to the caller; the renaming of the arguments is not
                // undone.
                throw ex;
            }

            return table;
        }
        /// <summary>
        /// Same difference as CompareDataTables, except that the last column of each table is left
        /// out of the key. For the Importing OS query that column is InsertDate, so rows with equal
        /// distributorid, code, Outstanding and OutstandingAsOnDate count as matches even if
        /// stamped on different days. A result row still carries the first table's value in that
        /// last column.
        /// </summary>
        public DataTable CompareDataTablesOS(DataTable first, DataTable second)
        {
            first.TableName = "FirstTable";
            second.TableName = "SecondTable";

            //Create Empty Table 
            System.Data.DataTable table = new System.Data.DataTable("Difference");

            try
            {
                //Must use a Dataset to make use of a DataRelation object 
                using (DataSet ds = new DataSet())
                {
                    //Add tables 
                    ds.Tables.AddRange(new DataTable[] { first.Copy(), second.Copy() });

                    //Get Columns for DataRelation 
                    DataColumn[] firstColumns = new DataColumn[ds.Tables[0].Columns.Count-1];
                    // Count - 1 columns only: for a five-column table, the key is columns 0 to 3.
                    for (int i = 0; i < firstColumns.Length; i++)
                    {
                        firstColumns[i] = ds.Tables[0].Columns[i];
                    }

                    DataColumn[] secondColumns = new DataColumn[ds.Tables[1].Columns.Count-1];
                    for (int i = 0; i < secondColumns.Length; i++)
                    {
                        secondColumns[i] = ds.Tables[1].Columns[i];
                    }

                    //Create DataRelation 
                    DataRelation r = new DataRelation(string.Empty, firstColumns, secondColumns, false);
                    ds.Relations.Add(r);

                    //Create columns for return table 
                    for (int i = 0; i < first.Columns.Count; i++)
                    {
                        table.Columns.Add(first.Columns[i].ColumnName, first.Columns[i].DataType);
                    }

                    //If FirstTable Row not in SecondTable, Add to return table. 
                    table.BeginLoadData();

                    foreach (DataRow parentrow in ds.Tables[0].Rows)
                    {
                        DataRow[] childrows = parentrow.GetChildRows(r);
                        if (childrows == null || childrows.Length == 0)
                        {
                            table.LoadDataRow(parentrow.ItemArray, true);
                        }
                    }

                    table.EndLoadData();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return table;
        }
        /// <summary>
        /// Renames both arguments like the other comparers, then returns the first table object
        /// itself, now named FirstTable, with all its rows; any change made to the result also
        /// changes the argument.
        /// </summary>
        public DataTable CompareDataTablesCL(DataTable first, DataTable second)
        {
            first.TableName = "FirstTable";
            second.TableName = "SecondTable";            

            //Create Empty Table 
            System.Data.DataTable table = new System.Data.DataTable("Difference");

            try
            {
                table = first;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return table;
        }
        /// <summary>
        /// Appends one line in the same format as WriteToLogFile to logFilePath followed directly
        /// by logErrorFile, with no separator added. When logFilePath names a folder, logErrorFile
        /// needs its own leading backslash, as strAppLogFile has. No database lookup is made;
        /// failures inside are swallowed, and the shared log handles are closed in finally.
        /// </summary>
        public void WriteToErrorLogFile(string FunctionName, string message, string logErrorFile)
        {
            try
            {
                try
                {
                    if (!Directory.Exists(logFilePath))
                    {
                        Directory.CreateDirectory(logFilePath);
                    }
                    if (!File.Exists(logFilePath + logErrorFile))
                    {
                        writer = File.Create(logFilePath + logErrorFile);
                    }
                    else
                    {
                        writer = File.Open(logFilePath + logErrorFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    }
                    streamWriter = new StreamWriter(writer);
                    streamWriter.WriteLine(System.DateTime.Now.ToString() + " : " + FunctionName + " ### " + message);
                }
                catch (Exception ex)
                {
                    string strEX = ex.Message;
                }
            }
            finally
            {
                if (streamWriter != null) streamWriter.Close();
                if (writer != null) writer.Close();
            }
        }
    }
}
