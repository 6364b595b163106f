/*
 * Reads text data files from a directory into DataTables through an OLE DB text driver. Before a
 * read, one of the iniFileCreation methods writes dirName\schema.ini with a single section named
 * after the file. That section gives each column a name, a type and either comma-delimited or
 * fixed-width layout. Every schema sets ColNameHeader=False, so the column names the SELECT
 * statements use (code, name, Vouchernumber and so on) come only from its ColN lines. The matching
 * schema writer must therefore run on the same directory and file name just before the reader.
 * Selection chooses which SELECT is built, distid is stamped on every row as a constant
 * distributorid column, and the readers return null when something fails.
 */
using System;
using System.Data;
using System.IO;
using OleDbExcel; // the OLE DB providers' stand-in (stubs/OleDbExcel, its text driver): Mono's System.Data.OleDb is not implemented

/// <summary>
/// Each reader opens and disposes its own connection per call, so one instance can serve many files
/// in turn, provided schema.ini is rewritten for each file before it is read.
/// </summary>
public class FileToDatatable
{
    /// <summary>
    /// Logger for returnTable, returnTableUnicode and the fixed-width AD, PR and SU schema writers;
    /// only the exception message is passed to it. The other methods either ignore failures or let
    /// them reach the caller.
    /// </summary>
    Export exp = new Export();
    string commaSeperatedLength = "";

    public FileToDatatable()
    {
    }

    /// <summary>
    /// The file name is pasted between square brackets as the table name, and a ']' in it would
    /// close that bracket early, so such names are rejected with ArgumentException. Null and all
    /// other names come back unchanged. Every caller runs this inside its try block, so the
    /// exception ends as a null or unlogged result rather than reaching the caller.
    /// </summary>
    private static string CheckTableName(string fileName)
    {
        if (fileName != null && fileName.IndexOf(']') >= 0)
        {
            throw new ArgumentException("The file name cannot be used as a table name.", "fileName");
        }
        return fileName;
    }

    /// <summary>
    /// Queries the file with the connection that the adapter also uses, filling a table named
    /// "Customer". The schema written for the file decides whether it is read as fixed-width or
    /// delimited.
    /// </summary>
    public DataTable returnTable(string dirName, string fileName,string distid,string Selection)
    {
        DataTable ptable = null;

        try
        {
            // Null becomes empty, and each single quote is doubled so the value stays inside the
            // quoted literal it is pasted into: A'B is written as 'A''B' in the SELECT list.
            distid = (distid ?? string.Empty).Replace("'", "''");
            // Data Source is the directory, not the file: the text driver treats each file in it
            // as a table and looks for schema.ini in that same directory.
            string connectionString = "Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + dirName + ";Extended Properties=\"Text;\"";
            fileName = CheckTableName(fileName);
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
        
                con.Open();
                string sql = null;
                // The first test that matches wins. The exact "PREV_AD" check comes first, then
                // prefix or substring tests, so "ADPRODUCT" takes the AD query and "RETAILER_X"
                // does too through Contains. Any Selection that matches nothing, for example "IN"
                // or "DN", falls to the final voucher query. A null Selection passes the equality
                // test as false and then throws on StartsWith, which the catch turns into a null
                // result.
                if (Selection == "PREV_AD")
                {
                    // Same columns as the AD query, but today's date is labelled deletedate
                    // instead of insertdate. In this SQL, '+' gives Null if either side is Null,
                    // so the filter drops any row missing code or name, such as blank trailing
                    // lines. In Format, mm means month.
                    sql = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as deletedate FROM [" + fileName + "] where code + name is not null ";
                }
                else if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                {
                    // Reads the six columns the fixed-width AD schema defines; this query has no
                    // location column, unlike the delimited readers' AD query.
                    sql = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as insertdate FROM [" + fileName + "] where code + name is not null ";
                }
                else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                {
                    // Every product column is trimmed, which also hides the padding a fixed-width
                    // layout leaves in short values.
                    sql = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,ltrim(rtrim(openingstock)) as openingstock, format(date(),'yyyy-mm-dd') as insertdate FROM [" + fileName + "] where code + name is not null ";
                }
                else if (Selection.StartsWith("SU")) //SU = Supplier
                {
                    // Unlike the other master-data branches, this one adds no date column.
                    sql = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [" + fileName + "] where code + name is not null ";
                }
                else if (Selection.StartsWith("OS") || Selection.StartsWith("OUTSTANDING"))
                {
                    // Outstanding and OutstandingAsOnDate pass through untrimmed, with the types
                    // schema.ini gave them, and only code has to be non-null here.
                    sql = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [" + fileName + "] where code is not null ";
                }
                else if (Selection.StartsWith("BL") || Selection.StartsWith("BILL"))
                {
                    // "BILL" is tested separately because it does not start with "BL". iif keeps a
                    // missing paymentdate as Null instead of passing it to format.
                    sql = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno, iif(paymentdate is null , null, format(paymentdate,'yyyy-mm-dd')) as paymentdate,paymentamount,bankname,discountamount,format(date(),'yyyy-mm-dd') as [TimeStamp] FROM [" + fileName + "] where vouchernumber is not null ";
                }
                else if (Selection.StartsWith("CL") || Selection.StartsWith("CLOSINGSTOCK"))  
                {
                    // Shaped like the OS branch: code is trimmed, while the stock figure and its
                    // date are passed through as typed by the schema.
                    sql = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [" + fileName + "] where code is not null ";
                }
                else if (Selection.StartsWith("RT") || Selection.StartsWith("RETUTNS"))
                {
                    // Differs from the final branch only by the remarks column. chalandate is
                    // derived from expirydate and is Null when expirydate is Null, while
                    // expirydate itself is formatted again as dd/MM/yyyy.
                    sql = @"SELECT '" + distid + @"' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [" + fileName + "] where vouchernumber is not null ";
                }
                else
                {
                    // Default voucher query for any other Selection; it matches the ten-column IN
                    // and DN schemas, which have no remarks column.
                    sql = @"SELECT '" + distid + @"' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [" + fileName + "] where vouchernumber is not null ";
                }
       
                // The adapter uses the already open con; leaving the outer using closes that
                // connection once the fill is done.
                using (OleDbDataAdapter adp = new OleDbDataAdapter(sql, con))
                {
                    // The table is created before Fill, so if Fill throws part way the method
                    // still returns this table with whatever rows were loaded, not null.
                    ptable = new DataTable("Customer");
                    adp.Fill(ptable);
                }
            }

        }
        catch (Exception ex)
        {
            // On any failure only the message is logged, and ptable is returned as it stood, null
            // if the failure came before the table was created.
            exp.WriteToLog("inside  iniFileCreationAD exception ", ex.Message);
        }
        return ptable;
    }

    /// <summary>
    /// Delimited reader. The connection string carries HDR=NO and FMT=Delimited, and the schema
    /// written by the CSV writers supplies the column names. Unlike returnTable, the file name is
    /// put into a {0} placeholder after the branch is chosen. Any exception, including the one from
    /// CheckTableName, returns null and nothing is logged.
    /// </summary>
    public DataTable ReadCSVToTable(string path,string fileName,string distid, string Selection)
    {
        DataTable ptable = null;
        try
        {
            distid = (distid ?? string.Empty).Replace("'", "''");
            string connectionString = string.Empty;
            {
                // Extended Properties is quoted with single quotes here, so its inner semicolons
                // stay part of that one property.
                connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Extended Properties='text;HDR=NO;FMT=Delimited';";
                fileName = CheckTableName(fileName);
            }


            using (OleDbConnection oledbConnection = new OleDbConnection(connectionString))
            {

                if (oledbConnection.State == ConnectionState.Open)
                {
                    oledbConnection.Close();
                }
                oledbConnection.Open();
                string sqlString = null;
                // Same branch order and the same first-match rule as in returnTable; a null
                // Selection likewise ends in the catch.
                if (Selection == "PREV_AD")
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as deletedate FROM [{0}] where code + name is not null ";
                }
                else if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                {
                    // Appends location to name with a space between them, and iif turns a Null
                    // location into '' so the name survives. "Shop" and "Town" give "Shop Town",
                    // and with no location the result is "Shop " with a trailing space. The
                    // location column exists only in the schema from iniFileCreationADCSV.
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name))+' '+iif(location is null ,'', ltrim(rtrim(location))) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as insertdate FROM [{0}] where code + name is not null ";
                }
                else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,ltrim(rtrim(openingstock)) as openingstock, format(date(),'yyyy-mm-dd') as insertdate FROM [{0}] where code + name is not null ";
                }
                else if (Selection.StartsWith("SU")) //SU = Supplier
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [{0}] where code + name is not null ";
                }
                else if (Selection.StartsWith("OS") || Selection.StartsWith("OUTSTANDING"))
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [{0}] where code is not null ";
                }
                else if (Selection.StartsWith("BL") || Selection.StartsWith("BILL"))
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno, iif(paymentdate is null , null, format(paymentdate,'yyyy-mm-dd')) as paymentdate,paymentamount,bankname,discountamount,format(date(),'yyyy-mm-dd') as [TimeStamp] FROM [{0}] where vouchernumber is not null ";
                }
                else if (Selection.StartsWith("CL") || Selection.StartsWith("CLOSINGSTOCK"))
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [{0}] where code is not null ";
                }
                else if (Selection.StartsWith("RT") || Selection.StartsWith("RETUTNS"))
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [{0}] where vouchernumber is not null ";
                }
                else
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [{0}] where vouchernumber is not null ";
                }
                // Only the table name goes through string.Format; distid was already concatenated
                // into the text when the branch was built.
                string q = string.Format(sqlString, fileName);
                // The adapter is given the connection string rather than oledbConnection, so it
                // opens and closes its own connection for the fill.
                OleDbDataAdapter oleda = new OleDbDataAdapter(q, connectionString);
                DataSet ds = new DataSet();
                oleda.Fill(ds);
                // Fill creates one table in the new DataSet; a query that matches no rows still
                // yields that table, only empty.
                ptable = ds.Tables[0];
            }
        }
        catch (Exception)
        {
        }
        // Null here means the name check, the connection or the query failed; the caller gets no
        // other sign of which one.
        return ptable;

    }

    /// <summary>
    /// Same as ReadCSVToTable except that the file is read with CharacterSet=UNICODE and the AD
    /// query joins name and location differently.
    /// </summary>
    public DataTable ReadCSVToTableUNICODE(string path,string fileName,string distid, string Selection)
    {
        DataTable ptable = null;
        try
        {
            distid = (distid ?? string.Empty).Replace("'", "''");
            string connectionString = string.Empty;
            {
                connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Extended Properties='text;CharacterSet=UNICODE;HDR=NO;FMT=Delimited';";
                fileName = CheckTableName(fileName);
            }


            using (OleDbConnection oledbConnection = new OleDbConnection(connectionString))
            {

                if (oledbConnection.State == ConnectionState.Open)
                {
                    oledbConnection.Close();
                }
                oledbConnection.Open();
                string sqlString = null;
                if (Selection == "PREV_AD")
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as deletedate FROM [{0}] where code + name is not null ";
                }
                else if (Selection.StartsWith("AD") || Selection.Contains("RETAILER"))
                {
                    // Name and location are joined with no separator and no iif, so "Shop" and
                    // "Town" give "ShopTown". Because '+' gives Null if either side is Null, a row
                    // with no location ends up with a Null name.
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name))+ltrim(rtrim(location)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber,ltrim(rtrim(pincode)) as pincode,ltrim(rtrim(address)) as address, format(date(),'yyyy-mm-dd') as insertdate FROM [{0}] where code + name is not null ";
                }
                else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,ltrim(rtrim(openingstock)) as openingstock, format(date(),'yyyy-mm-dd') as insertdate FROM [{0}] where code + name is not null ";
                }
                else if (Selection.StartsWith("SU")) //SU = Supplier
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [{0}] where code + name is not null ";
                }
                else if (Selection.StartsWith("OS") || Selection.StartsWith("OUTSTANDING"))
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [{0}] where code is not null ";
                }
                else if (Selection.StartsWith("BL") || Selection.StartsWith("BILL"))
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno, iif(paymentdate is null , null, format(paymentdate,'yyyy-mm-dd')) as paymentdate,paymentamount,bankname,discountamount,format(date(),'yyyy-mm-dd') as [TimeStamp] FROM [{0}] where vouchernumber is not null ";
                }
                else if (Selection.StartsWith("CL") || Selection.StartsWith("CLOSINGSTOCK") )
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid ,ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate,format(date(),'yyyy-mm-dd') as InsertDate FROM [{0}] where code is not null ";
                }
                else if (Selection.StartsWith("RT") || Selection.StartsWith("RETUTNS") )
                {
                    sqlString = @"SELECT '" + distid + @"' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [{0}] where vouchernumber is not null ";
                }
                else
                { 
                    sqlString = @"SELECT '" + distid + @"' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,ltrim(rtrim(salequantity)) as salequantity,ltrim(rtrim(freequantity)) as freequantity,chalannumber, iif(expirydate is null , null, format(expirydate,'yyyy-mm-dd')) as chalandate,ltrim(rtrim(packing)) as packing,ltrim(rtrim(prst)) as prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [{0}] where vouchernumber is not null ";
                }
                string q = string.Format(sqlString, fileName);
                OleDbDataAdapter oleda = new OleDbDataAdapter(q, connectionString);
                DataSet ds = new DataSet();
                oleda.Fill(ds);
                // As in ReadCSVToTable, this is the single table Fill added, empty when no rows
                // match.
                ptable = ds.Tables[0];
            }
        }
        catch (Exception)
        {
        }
        return ptable;

    }

    #region Created for CSV Format
    /// <summary>
    /// Writes the delimited supplier layout: four Text columns named as in the SU query. Any
    /// failure is caught and dropped, so the caller cannot tell whether schema.ini was written.
    /// </summary>
    public void iniFileCreationSUCSV(string dirName,string filenm)
    {
        try
        {
            // FileMode.Create truncates an existing schema.ini. Only this one section survives,
            // and a later call for another file replaces it.
            using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    // The section name has to match the file name that the reader puts in FROM
                    // [...], or the driver will not apply these settings to that file.
                    sw.WriteLine("[" + filenm + "]");
                    // With no header row the first line is read as data, and the ColN lines below
                    // are the only source of column names.
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=CSVDelimited ");
                    // Governs how fields typed DateTime are parsed; all four columns here are
                    // Text, so it has no field to act on in this layout.
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text");
                    sw.WriteLine("Col2=name Text");
                    sw.WriteLine("Col3=licencetype Text");
                    sw.WriteLine("Col4=licncenumber Text");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }
        catch (Exception e)
        {

        }
    }
    /// <summary>
    /// Delimited retailer layout with seven columns, including location, which the AD branch of
    /// both delimited readers concatenates onto name.
    /// </summary>
    public void iniFileCreationADCSV(string dirName, string filenm)
    {
        commaSeperatedLength = "10,100,15,10,10,7,150";
        try
        {
            using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=CSVDelimited ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text");
                    sw.WriteLine("Col2=name Text");
                    sw.WriteLine("Col3=location Text");
                    sw.WriteLine("Col4=licencetype Text");
                    sw.WriteLine("Col5=licncenumber Text");
                    sw.WriteLine("Col6=pincode Text");
                    sw.WriteLine("Col7=address Text");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }
        catch (Exception e)
        {

        }
    }
    /// <summary>
    /// Delimited voucher layout matching the final branch's query: ten columns, no remarks. Both
    /// dates are Text here, and the four quantity fields are Double. There is no try block, so IO
    /// errors reach the caller.
    /// </summary>
    public void iniFileCreationDNCSV(string dirName, string filenm)
    {
        commaSeperatedLength = "10,10,10,10,10,10,15,10,3,10";
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=CSVDelimited ");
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
            fs.Close();
            fs.Dispose();
        }
    }
    /// <summary>
    /// Delimited bill layout. Voucherdate and paymentdate are typed DateTime, so the DateTimeFormat
    /// line decides how those two fields are parsed before the BL query formats them.
    /// </summary>
    public void iniFileCreationBILLCSV(string dirName, string filenm)
    {
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=CSVDelimited ");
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
            fs.Close();
            fs.Dispose();
        }
    }
    /// <summary>
    /// Writes schema lines identical to iniFileCreationDNCSV; the same ten voucher columns serve
    /// the default query.
    /// </summary>
    public void iniFileCreationINCSV(string dirName, string filenm)
    {
        commaSeperatedLength = "10,10,10,10,10,10,10,10,3,10";
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=CSVDelimited ");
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
            fs.Close();
            fs.Dispose();
        }
    }
    /// <summary>
    /// Same ten voucher columns plus col11 remarks, which only the RT query reads.
    /// </summary>
    public void iniFileCreationRETURNSCSV(string dirName, string filenm)
    {
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=CSVDelimited ");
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
            fs.Close();
            fs.Dispose();
        }
    }
    /// <summary>
    /// Delimited outstanding layout. The driver's SQL matches column names without regard to case,
    /// so outstanding here serves the query's Outstanding, typed Double.
    /// </summary>
    public void iniFileCreationOSCSV(string dirName, string filenm)
    {
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=CSVDelimited ");
                sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                sw.WriteLine("Col1=code Text");
                sw.WriteLine("Col2=outstanding Double");
                sw.WriteLine("Col3=outstandingasondate Text");
                sw.Close();
                sw.Dispose();
            }
            fs.Close();
            fs.Dispose();
        }
    }
    /// <summary>
    /// Three-column closing-stock layout feeding the CL query; ClosingStock is numeric and its
    /// as-on date stays Text.
    /// </summary>
    public void iniFileCreationCLOSINGSTOCKCSV(string dirName, string filenm)
    {
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=CSVDelimited ");
                sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                sw.WriteLine("Col1=code Text");
                sw.WriteLine("Col2=ClosingStock Double");
                sw.WriteLine("Col3=ClosingAsOnDate Text");
                sw.Close();
                sw.Dispose();
            }
            fs.Close();
            fs.Dispose();
        }
    }
    /// <summary>
    /// Delimited product layout; bpc and openingstock are typed Double here, while the fixed-width
    /// PR schema types them Text.
    /// </summary>
    public void iniFileCreationPRCSV(string dirName, string filenm)
    {
        commaSeperatedLength = "10,100,3,10";
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=CSVDelimited ");
                sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                sw.WriteLine("Col1=code Text");
                sw.WriteLine("Col2=name Text");
                sw.WriteLine("Col3=bpc Double");
                sw.WriteLine("Col4=openingstock Double");
                sw.Close();
                sw.Dispose();
            }
            fs.Close();
            fs.Dispose();
        }
    }

    #endregion
    
    /// <summary>
    /// Reads the file as Unicode and always runs the voucher query, whatever Selection says. The
    /// file can be fixed-width or delimited, as schema.ini sets. Failures are logged, with the same
    /// null or partly filled result as returnTable.
    /// </summary>
    public DataTable returnTableUnicode(string dirName, string fileName,string distid, string Selection)
    {
        DataTable ptable=null;

        try
        {
            distid = (distid ?? string.Empty).Replace("'", "''");
            string connectionString = "Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + dirName + ";Extended Properties=\"Text;CharacterSet=UNICODE;\"";
            fileName = CheckTableName(fileName);
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
                con.Open();
                string sql = null;
                // Unlike the other readers, chalandate falls back to the formatted Voucherdate
                // when expirydate is Null, so a row with no expirydate gets its voucher date as
                // chalandate. The quantity, packing and prst columns pass through untrimmed.
                sql = @"SELECT '" + distid + @"' as distributorid,ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,salequantity,freequantity,chalannumber,iif(expirydate is null , FORMAT(Voucherdate,'yyyy-mm-dd'), format(expirydate,'yyyy-mm-dd')) as chalandate,packing,prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'yyyy-mm-dd') as lasteditdate FROM [" + fileName + "] where vouchernumber is not null ";

                using (OleDbDataAdapter adp = new OleDbDataAdapter(sql, con))
                {
                    ptable = new DataTable("Customer");
                    adp.Fill(ptable);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("inside  returnTable exception ", ex.Message);
        }
        return ptable;
    }

    /// <summary>
    /// Fixed-width voucher layout: eight 10-character fields (80), then packing 3 and prst 10, for
    /// 93 characters per record. packing occupies positions 81–83 and prst 84–93.
    /// </summary>
    public void iniFileCreationIN(string dirName, string filenm)
    {
        commaSeperatedLength = "10,10,10,10,10,10,10,10,3,10";
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                // In FixedLength format fields are cut purely by the Width values, in Col order,
                // with no delimiters.
                sw.WriteLine("Format=FixedLength ");
                sw.WriteLine("DateTimeFormat=dd/mm/yyyy");
                sw.WriteLine("Col1=Vouchernumber Text Width 10");
                // Typed DateTime, so the DateTimeFormat line above decides how these 10 characters
                // are parsed.
                sw.WriteLine("Col2=Voucherdate DateTime Width 10");
                sw.WriteLine("Col3=vendorcode Text Width 10");
                sw.WriteLine("Col4=productcode Text Width 10");
                sw.WriteLine("Col5=salequantity Double Width 10");
                sw.WriteLine("Col6=freequantity Double Width 10");
                sw.WriteLine("Col7=chalannumber Text Width 10");
                sw.WriteLine("Col8=expirydate DateTime Width 10");
                sw.WriteLine("Col9=packing Double Width 3");
                sw.WriteLine("col10=prst Double width 10");
                sw.Close();
                sw.Dispose();
            }
            fs.Close();
            fs.Dispose();
        }
    }
    /// <summary>
    /// The 93-character voucher layout plus a 150-character remarks field, 243 per record. The
    /// numeric fields are typed Decimal here rather than Double.
    /// </summary>
    public void iniFileCreationRETURNS(string dirName, string filenm)
    {
        commaSeperatedLength = "10,10,10,10,10,10,10,10,3,10,150";
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=FixedLength ");
                sw.WriteLine("DateTimeFormat=dd/mm/yyyy");
                sw.WriteLine("Col1=Vouchernumber Text Width 10");
                sw.WriteLine("Col2=Voucherdate DateTime Width 10");
                sw.WriteLine("Col3=vendorcode Text Width 10");
                sw.WriteLine("Col4=productcode Text Width 10");
                sw.WriteLine("Col5=salequantity Decimal Width 10");
                sw.WriteLine("Col6=freequantity Decimal Width 10");
                sw.WriteLine("Col7=chalannumber Text Width 10");
                sw.WriteLine("Col8=expirydate DateTime Width 10");
                sw.WriteLine("Col9=packing Decimal Width 3");
                sw.WriteLine("col10=prst Decimal width 10");
                sw.WriteLine("col11=remarks Text width 150");
                sw.Close();
                sw.Dispose();
            }
            fs.Close();
            fs.Dispose();
        }
    }
    /// <summary>
    /// Like iniFileCreationIN but chalannumber is 15 wide and expirydate is Text: chalannumber
    /// takes positions 61–75, expirydate 76–85, and a record is 98 characters.
    /// </summary>
    public void iniFileCreationDN(string dirName, string filenm)
    {
        commaSeperatedLength = "10,10,10,10,10,10,15,10,3,10";
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=FixedLength ");
                sw.WriteLine("DateTimeFormat=dd/mm/yyyy");
                sw.WriteLine("Col1=Vouchernumber Text Width 10");
                sw.WriteLine("Col2=Voucherdate DateTime Width 10");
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
            fs.Close();
            fs.Dispose();
        }
    }
    /// <summary>
    /// Fixed-width retailer layout of 302 characters: code 1–10, name 11–125, licencetype 126–135,
    /// licncenumber 136–145, pincode 146–152, address 153–302. It has no location field, matching
    /// the AD query in returnTable. Failures are logged, not thrown.
    /// </summary>
    public void iniFileCreationAD(string dirName, string filenm)
    {
        commaSeperatedLength = "10,100,15,10,10,7,150";
        try
        {
            using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/mm/yyyy");
                    sw.WriteLine("Col1=code Text Width 10");
                    sw.WriteLine("Col2=name Text Width 115");
                    sw.WriteLine("Col3=licencetype Text Width 10");
                    sw.WriteLine("Col4=licncenumber Text Width 10");
                    sw.WriteLine("Col5=pincode Text Width 7");
                    sw.WriteLine("Col6=address Text Width 150");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("inside  iniFileCreationAD exception ", ex.Message);
        }
    }
    /// <summary>
    /// Fixed-width product layout of 123 characters: code 10, name 100, bpc 3, openingstock 10.
    /// Both numbers are Text here and are trimmed by the PR query. Failures are logged.
    /// </summary>
    public void iniFileCreationPR(string dirName, string filenm)
    {
        commaSeperatedLength = "10,100,3,10";
        try
        {
            using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/mm/yyyy");
                    sw.WriteLine("Col1=code Text Width 10");
                    sw.WriteLine("Col2=name Text Width 100");
                    sw.WriteLine("Col3=bpc Text Width 3");
                    sw.WriteLine("Col4=openingstock Text Width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("inside  iniFileCreationAD exception ", ex.Message);
        }
    }
    /// <summary>
    /// Fixed-width supplier layout of 70 characters, with name only 40 wide (positions 11–50).
    /// Failures are logged.
    /// </summary>
    public void iniFileCreationSU(string dirName, string filenm)
    {
        try
        {
            using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/mm/yyyy");
                    sw.WriteLine("Col1=code Text Width 10");
                    sw.WriteLine("Col2=name Text Width 40");
                    sw.WriteLine("Col3=licencetype Text Width 10");
                    sw.WriteLine("Col4=licncenumber Text Width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("inside  iniFileCreationAD exception ", ex.Message);
        }
    }
    /// <summary>
    /// Fixed-width bill layout of 172 characters. paymentmode is 2 wide (positions 41–42) and
    /// bankname 100 wide (positions 63–162). Exceptions reach the caller.
    /// </summary>
    public void iniFileCreationBILL(string dirName, string filenm)
    {
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=FixedLength ");
                sw.WriteLine("DateTimeFormat=dd/mm/yyyy");
                sw.WriteLine("Col1=Vouchernumber Text Width 10");
                sw.WriteLine("Col2=Voucherdate DateTime Width 10");
                sw.WriteLine("Col3=invoiceAmount Text Width 10");
                sw.WriteLine("Col4=paymentmode Text Width 2");
                sw.WriteLine("Col5=paymentrefno Text Width 10");
                sw.WriteLine("Col6=paymentdate DateTime Width 10");
                sw.WriteLine("Col7=paymentamount Text Width 10");
                sw.WriteLine("Col8=bankname Text Width 100");
                sw.WriteLine("Col9=discountamount Text Width 10");
                sw.Close();
                sw.Dispose();
            }
            fs.Close();
            fs.Dispose();
        }
    }
    /// <summary>
    /// Fixed-width outstanding layout of 40 characters: code 1–10, Outstanding 11–30 as Text,
    /// OutstandingAsOnDate 31–40 parsed as DateTime.
    /// </summary>
    public void iniFileCreationOUTSTANDING(string dirName, string filenm)
    {
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=FixedLength ");
                sw.WriteLine("DateTimeFormat=dd/mm/yyyy");
                sw.WriteLine("Col1=code Text Width 10");
                sw.WriteLine("Col2=Outstanding Text Width 20");
                sw.WriteLine("Col3=OutstandingAsOnDate DateTime Width 10");
                sw.Close();
                sw.Dispose();
            }
            fs.Close();
            fs.Dispose();
        }
    }
   
    /// <summary>
    /// Fixed-width closing-stock layout of 30 characters: code 1–10, ClosingStock 11–20 as Double,
    /// ClosingAsOnDate 21–30 as DateTime.
    /// </summary>
    public void iniFileCreationCLOSINGSTOCK(string dirName, string filenm)
    {
        using (FileStream fs = new FileStream(dirName + @"\schema.ini", FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine("[" + filenm + "]");
                sw.WriteLine("ColNameHeader=False");
                sw.WriteLine("Format=FixedLength ");
                sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                sw.WriteLine("Col1=code Text Width 10");
                sw.WriteLine("Col2=ClosingStock Double Width 10");
                sw.WriteLine("Col3=ClosingAsOnDate DateTime Width 10");
                sw.Close();
                sw.Dispose();
            }
            fs.Close();
            fs.Dispose();
        }
    }
}
