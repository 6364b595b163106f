/*
 * Lets a user upload a comma-separated list of distributors with optional differential cut-off
 * dates, review each row, and then either re-import transaction files from a date or only set a
 * differential-import flag. Page_Load reads the folder, company alias and excluded-file settings
 * from the SETTINGS table on every request, because page fields are rebuilt on each postback.
 * btnImportExcel_click saves and parses the upload, looks up each distributor, and uses
 * getMinMaxDateFinal and getStartEndDate to find the date span of that distributor's files. It
 * then binds the annotated table to the grid and keeps it in Session. btnUpdate_Click must come
 * after that step: it walks the grid rows in the same order as the session table and deletes and
 * re-imports or flags each distributor, and btnPostData_Click then posts the imported data and
 * shows the last table held in Session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data;
using System.Configuration;
using System.IO;


public partial class DistributorDifferentialFlagAndDateCSV : System.Web.UI.Page
{
    /// <summary>
    /// Used only for WriteToLog in the catch blocks of this page.
    /// </summary>
    private GenClass genObj = new GenClass();
    private Export exp = new Export();
    private AreaTree areaObj = new AreaTree();
    private string targetId = string.Empty;
    /// <summary>
    /// Holds the padded id of the row being processed in btnImportExcel_click, and the catch blocks
    /// log it. btnUpdate_Click fills a local variable instead, so its log lines carry this field's
    /// value from the current request, which is empty on that postback.
    /// </summary>
    private string distributorId = string.Empty;
    private string code = string.Empty;
    private string Query = string.Empty;
    private string distId;
    private string itemCode;
    private string itemName;
    /// <summary>
    /// Folder scanned for distributor transaction files. It is filled from SETTINGS in Page_Load
    /// and used as a plain string prefix, so file paths are built by joining it directly to a file
    /// name.
    /// </summary>
    private string PeriodRejectedDiffPath = string.Empty;
    private string oldTargetId = string.Empty;
    private string itemId;
    private string itemBPC;
    Addlink link = new Addlink();
    string connectionString;
    string strPrefix = "";  //Company Alias to be added, whereever referred
    /// <summary>
    /// Alias read from SETTINGS. It begins every transaction file name searched for, in the form
    /// alias_erpcode and then a type suffix.
    /// </summary>
    string COMPANYALIAS = "";
    private string tableName;
    private string fromDate;
    private string toDate;
    private string strItem;
    private string module;
    /// <summary>
    /// Shared reader for transaction files; getMinMaxDateFinal sets its delimiter to a double quote
    /// before using it.
    /// </summary>
    AltaTec.TextToDataTable objImportClass = new AltaTec.TextToDataTable();
    /// <summary>
    /// Format used for every date this page writes to the grid or returns as text: two-digit day,
    /// three-letter month, four-digit year.
    /// </summary>
    string strCommonDateFormat = "dd/MMM/yyyy";
    private bool successFlag = false;
    private OdbcCommand cmd;
    private OdbcDataReader dataReader;
    private bool QuantityInCase;
    private bool UnitFromVolume;
    /// <summary>
    /// Comma-separated file-type names from the EXCLUDEFILES setting, which are removed from a
    /// distributor's expected file sequence. Convert.ToString turns a missing row into an empty
    /// string.
    /// </summary>
    private string strExcludeFiles = "";
    /// <summary>
    /// Two connections on the same string. con carries the per-row lookups of btnImportExcel_click,
    /// while getMinMaxDateFinal opens and closes conn inside that same loop, so the two must stay
    /// separate objects.
    /// </summary>
    private OdbcConnection con;
    private OdbcConnection conn;

    private int Oldds = 0;

    private int UniqueItemID = 0;
    private int OpeningStock = 0;
    private int PageCount = 0;
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        con = new OdbcConnection();
        con.ConnectionString = connectionString;
        conn = new OdbcConnection();
        conn.ConnectionString = connectionString;
        // conn is opened here only for the three settings reads and closed at the end; con stays
        // closed until a button handler opens it.
        conn.Open();
        OdbcCommand cmdGetSettings = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedDiffPath'", conn);
        object val = cmdGetSettings.ExecuteScalar();
        // A missing row gives null and a NULL column gives DBNull; both leave the path at its
        // empty default.
        if (val != null && val != DBNull.Value)
        {
            PeriodRejectedDiffPath = val.ToString();
            if (PeriodRejectedDiffPath.Substring(PeriodRejectedDiffPath.Length - 1, 1) != "\"")
            {
                PeriodRejectedDiffPath = PeriodRejectedDiffPath + @"\";
            }
        }
        cmdGetSettings = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
        val = cmdGetSettings.ExecuteScalar();
        if (val != null && val != DBNull.Value)
        {
            COMPANYALIAS = val.ToString();
        }

        //Added Exclude files 

        string strexcludeFiles = @"SELECT top 1 Name from dbo.SETTINGS where id='EXCLUDEFILES' ";
        cmdGetSettings = new OdbcCommand(strexcludeFiles, conn);
        strExcludeFiles = Convert.ToString(cmdGetSettings.ExecuteScalar());

        conn.Close();
    }

    /// <summary>
    /// Reads a delimited text file into a DataTable of string columns named after the first line.
    /// Each later line becomes a row only if it splits into exactly as many fields as the header,
    /// and other lines are dropped without notice. Splitting is plain, so a separator inside quotes
    /// still splits the field. On an empty file the first ReadLine returns null and Split throws.
    /// </summary>
    private DataTable DataSetGet(String filename, char separatorChar)
    {
        StreamReader sr = new StreamReader(filename);
        String[] headers = sr.ReadLine().Split(separatorChar);
        DataTable dt = new DataTable();
        foreach (string header in headers)
        {
            dt.Columns.Add(new DataColumn(header));
        }
        while (!sr.EndOfStream)
        {
            String[] rows = sr.ReadLine().Split(separatorChar);
            if (rows.Length == dt.Columns.Count)
            {
                DataRow dr = dt.NewRow();
                dr.ItemArray = rows;
                dt.Rows.Add(dr);
            }
        }
        sr.Close();
        sr.Dispose();
        return dt;
    }

    /// <summary>
    /// Builds the review table. For each uploaded row it pads the id, finds the distributor name
    /// and ERP code, the distributor's date format and any stored cut-off date, and writes the file
    /// date span and a status message into columns the upload does not have. btnUpdate_Click
    /// matches these Message texts literally, so changing a wording means changing it in both
    /// places.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        errLbl.Text = "";
        string distId = "";
        string diffCutOffDate = "";
        DateTime dt = new DateTime();
        string strDistDateFormat = "";
        // FileName is empty when no file was chosen, which leads straight to the 'Select File'
        // message.
        if (FileUpload1.FileName != "")
        {
            try
            {
                con.Open();
                DataTable dtResult = new DataTable();
                DataColumn column1 = new DataColumn("DistributorId", typeof(string));
                dtResult.Columns.Add(column1);
                DataColumn column2 = new DataColumn("DifferentialCutOffDate", typeof(string));
                dtResult.Columns.Add(column2);
                // Keeps only the uploaded base name and forces a .csv extension, so an upload
                // overwrites any earlier file of the same name in ManualExcelSheet.
                String g = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName)) + ".csv";
                String FName = Server.MapPath("ManualExcelSheet") + "\\" + g;
                FileUpload1.PostedFile.SaveAs(FName);
                DataTable dtData = DataSetGet(FName,',');

                // These columns are appended after the uploaded ones. The index-based writes below
                // (2 = Distributor, 3 = MinDate, 4 = MaxDate, 6 = Message) line up with these
                // names only when the upload has exactly two columns, id and then cut-off date.
                // Index 5, ValidDateFlag, is not written in this method.
                DataColumn column6 = new DataColumn("Distributor", typeof(string));
                dtData.Columns.Add(column6);
                DataColumn column7 = new DataColumn("MinDate", typeof(string));
                dtData.Columns.Add(column7);
                DataColumn column8 = new DataColumn("MaxDate", typeof(string));
                dtData.Columns.Add(column8);
                DataColumn column9 = new DataColumn("ValidDateFlag", typeof(string));
                dtData.Columns.Add(column9);
                DataColumn column10 = new DataColumn("Message", typeof(string));
                dtData.Columns.Add(column10);

                for (int i = 0; i <= dtData.Rows.Count - 1; i++)
                {
                    // Ids are left-padded with zeros to 15 characters, so 123 becomes
                    // 000000000000123, to match DISTRIBUTORID.
                    distributorId = dtData.Rows[i][0].ToString().PadLeft(15, '0');
                    OdbcCommand cmdDetails = new OdbcCommand("SELECT Distributor+'_'+erpcode FROM PDistributor WHERE DISTRIBUTORID = ?", con);
                    cmdDetails.Parameters.AddWithValue("@DistributorId", distributorId);
                    // The result has the form Name_ERPCODE, and the text after the first
                    // underscore is kept as the ERP code for the file-name prefix.
                    object resDL = cmdDetails.ExecuteScalar();
                    if (resDL != null && resDL != DBNull.Value)
                    {
                        dtData.Rows[i][2] = resDL.ToString();
                        strPrefix = resDL.ToString().Substring(resDL.ToString().IndexOf('_') + 1);
                    }
                    cmdDetails = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = ?", con);
                    cmdDetails.Parameters.AddWithValue("@DistributorId", distributorId);
                    resDL = cmdDetails.ExecuteScalar();
                    if (resDL != null && resDL != DBNull.Value)
                    {
                        strDistDateFormat = resDL.ToString();
                    }
                    // Builds the prefix alias_ERPCODE passed to getMinMaxDateFinal; with alias A
                    // and ERP code E1 it becomes A_E1.
                    strPrefix = COMPANYALIAS + "_" + strPrefix;
                    diffCutOffDate = dtData.Rows[i][1].ToString();
                    // An empty date cell means only the differential flag is wanted, which the
                    // final else branch records.
                    if (diffCutOffDate != "")
                    {
                        // The date must match dd/MMM/yyyy exactly under the invariant culture, so
                        // a numeric month or a two-digit year fails and the row is marked 'Date
                        // Not Valid'.
                        bool isvalid = DateTime.TryParseExact(diffCutOffDate, "dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None, out dt);

                        if (isvalid == true)
                        {
                            if (diffCutOffDate != "")
                            {
                                dt = DateTime.Parse(diffCutOffDate);
                                // Rewrites the cell in the common display format.
                                dtData.Rows[i][1] = dt.ToString("dd/MMM/yyyy");
                            }
                            string strGetCutOffDate = "";
                            cmdDetails = new OdbcCommand("SELECT DiffCutOffDate FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = ?", con);
                            cmdDetails.Parameters.AddWithValue("@DistributorId", distributorId);
                            resDL = cmdDetails.ExecuteScalar();
                            if (resDL != null && resDL != DBNull.Value)
                            {
                                strGetCutOffDate = resDL.ToString();
                            }
                            // A cut-off date already stored for the distributor takes priority:
                            // the row is marked and no file span is computed.
                            if (strGetCutOffDate == "")
                            {
                                // The result is 'min_max', 'Files Missing_' or 'Exception
                                // Occured'. After the split on '_', index 0 goes to MinDate and
                                // index 1, when present, to MaxDate. 'Files Missing_' splits into
                                // two parts with an empty second part, while the exception text
                                // gives one part and MaxDate is left blank.
                                var minMaxDates = getMinMaxDateFinal(distributorId, strPrefix, strDistDateFormat);
                                var validdate = minMaxDates.Split('_');
                                dtData.Rows[i][3] = validdate[0];
                                dtData.Rows[i][4] = validdate.Length > 1 ? validdate[1] : "";
                                // Only a real minimum date gets this far. The length check
                                // excludes the one-part exception text, and the Contains check
                                // keeps 'Files Missing' away from DateTime.Parse.
                                if (validdate.Length > 1 && !validdate[0].Contains("Files") && diffCutOffDate != "")  //Files Missing not in Cutoff date
                                {
                                    DateTime dtMinDate = DateTime.Parse(validdate[0]);
                                    DateTime dtCutOffDate = DateTime.Parse(diffCutOffDate);
                                    int salescount = 0;
                                    // When the requested cut-off is earlier than the first file
                                    // date, sales rows already stored between the two dates are
                                    // counted. A positive count produces the warning that
                                    // btnUpdate_Click detects by its opening words, and that
                                    // handler then deletes that range.
                                    if (dtCutOffDate < dtMinDate)
                                    {
                                        cmd = new OdbcCommand("SELECT count(*) FROM sales WHERE DISTRIBUTORID = ? and voucherdate>=? and voucherdate<=? ", con);
                                        cmd.Parameters.AddWithValue("@DistributorId", distributorId);
                                        cmd.Parameters.AddWithValue("@FromDate", dtCutOffDate.ToString());
                                        cmd.Parameters.AddWithValue("@ToDate", dtMinDate.ToString());
                                        object vr = cmd.ExecuteScalar();
                                        if (vr != null && vr != DBNull.Value)
                                        {
                                            salescount = int.Parse(vr.ToString());
                                        }
                                        if (salescount > 0)
                                        {
                                            dtData.Rows[i][6] = "Data will be deleted between '" + dtCutOffDate.ToString("dd/MMM/yyyy") + "' and '" + dtMinDate.ToString("dd/MMM/yyyy") + "'";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The stored cut-off replaces the uploaded one in the grid, so the
                                // reviewer sees the date already in effect.
                                DateTime dtcurdate = DateTime.Parse(strGetCutOffDate);
                                dtData.Rows[i][1] = dtcurdate.ToString("dd/MMM/yyyy");
                                dtData.Rows[i][6] = "Diff Cut Off Date already set";
                            }
                        }
                        else
                        {
                            dtData.Rows[i][6] = "Date Not Valid";
                        }
                    }
                    else
                    {
                        dtData.Rows[i][6] = "Only flag will be set, not Date";
                    }
                }
                dtResult.AcceptChanges();
                gvDiffCutOffCSV.DataSource = dtData;
                gvDiffCutOffCSV.DataBind();
                gvDiffCutOffCSV.Enabled = true;
                // Both keys receive this table: btnUpdate_Click reads and updates dtCSV, and
                // btnPostData_Click rebinds Data.
                Session["dtCSV"] = dtData;
                Session["Data"] = dtData;
                con.Close();
            }
            catch (Exception ax)
            {
                // The logged id is the row that failed, because the field is set at the start of
                // each iteration.
                exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, btnImportExcel_click method for dist " + distributorId, ax.Message);
                errLbl.Text = "Error While Imporing Excel Sheet.";
            }
            finally 
            {
                // Closes con even when an exception left it open partway through the loop.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        else
        {
            errLbl.Text = "Select File";
        }
    }

    /// <summary>
    /// Finds the earliest and latest voucher dates across a distributor's SALE, PURCHASE and
    /// ADJUSTMENT text files in the settings folder. It first reads the expected file sequence and
    /// ERP code, removes excluded types, and counts the files whose names start with alias_erpcode.
    /// Dates are computed only when isFileMissing ends up true; otherwise the method returns 'Files
    /// Missing_'. Any exception is logged and returned as 'Exception Occured'.
    /// </summary>
    public string getMinMaxDateFinal(string distributorid, string filename, string distDateFormat)
    {
        try
        {
            DateTime Mindate;
            DateTime Maxdate;
            // Mindate starts at today and Maxdate at the default DateTime, so each file can only
            // lower the first or raise the second. If no file has rows, the result pairs today's
            // date with the default value.
            Mindate = DateTime.Today;
            Maxdate = new DateTime();

            DateTime minDateTemp = new DateTime();
            DateTime maxDateTemp = new DateTime();
            string strminMaxDates = "";
            string[] strminmaxdate;
            bool isFileMissing = false;

            objImportClass.delimiter = "\"";
            // conn was closed in Page_Load. It is opened here and closed right after the two
            // lookups, before any file work starts.
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            cmd = new OdbcCommand("select filesequence from dbo.DistributorFileTypeSettings where DistributorId=?", conn);
            cmd.Parameters.AddWithValue("@DistributorId", distributorid);
            // filesequence is a comma-separated list of type names, compared below with the text
            // after the last underscore of each file name. A null column becomes an empty string
            // and skips the folder scan entirely.
            string files = Convert.ToString(cmd.ExecuteScalar());
            cmd = new OdbcCommand("select erpcode from dbo.Pdistributor where DistributorId=?", conn);
            cmd.Parameters.AddWithValue("@DistributorId", distributorid);
            string prefix = Convert.ToString(cmd.ExecuteScalar());
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

            if (!string.IsNullOrEmpty(files))
            {
                // Excluded types are removed from the expected list, and List.Remove drops one
                // occurrence per excluded name. An empty exclude setting splits into a single
                // empty string, which removes nothing unless the sequence holds an empty entry.
                List<string> efiles = strExcludeFiles.Split(',').ToList();

                List<string> filesList = files.Split(',').ToList();
                if(efiles.Count > 0 && filesList.Count > 0)
                    foreach (string objStr in efiles)
                    {
                        if (filesList.Contains(objStr))
                            filesList.Remove(objStr);
                    }
                DirectoryInfo d1 = new DirectoryInfo(PeriodRejectedDiffPath);

                var info1 = new DirectoryInfo(PeriodRejectedDiffPath);
                FileInfo[] fiarry1;

                // Only top-level files whose names start with alias_erpcode are considered.
                fiarry1 = info1.GetFiles(COMPANYALIAS + "_" + prefix + "*.*", SearchOption.TopDirectoryOnly); //Only Transaction files are taken
                if (filesList.Count > 0)
                {
                    int totalFilecnt = 0;
                    int finalFilecnt = 0;
                    foreach (System.IO.FileInfo file in fiarry1)
                    {
                        if (file.Name != @"schema.ini")
                        {
                            if (file.Name.Contains('_'))
                            {
                                // Takes the name up to the first dot, then the text after the last
                                // underscore, which gives the type name; A_E1_SALE.txt yields
                                // SALE.
                                string strFileName = file.Name.ToString().Substring(0, file.Name.IndexOf('.'));
                                strFileName = strFileName.Substring(file.Name.LastIndexOf('_') + 1);
                                totalFilecnt = totalFilecnt + 1;
                                if (filesList.Contains(strFileName))
                                {
                                    finalFilecnt = finalFilecnt + 1;
                                }
                            }
                        }
                    }
                    // isFileMissing becomes true only when at least one file was counted, every
                    // counted file's type is in the expected list, and the file count equals the
                    // number of expected types. For example, an expected list of SALE, PURCHASE
                    // and ADJUSTMENT with those three files present gives 3 = 3 = 3.
                    if (totalFilecnt > 0 && totalFilecnt == finalFilecnt && filesList.Count == totalFilecnt)
                    {
                        isFileMissing = true;
                    }
                }
            }
            if (isFileMissing)
            {
                // Each of the three files is read only if it exists. SALE and ADJUSTMENT use the
                // IN schema routine with type codes IN and OT, and PURCHASE uses the DN routine
                // and code.
                if (File.Exists(PeriodRejectedDiffPath + filename + "_SALE.txt") == true)
                {
                    objImportClass.iniFileCreationINCSV(PeriodRejectedDiffPath, filename + "_SALE.txt", "\"");
                    DataTable dtSales = objImportClass.ReadCSVToTable(PeriodRejectedDiffPath, filename + "_SALE.txt", "IN", distributorid);
                    if (dtSales.Rows.Count > 0)
                    {
                        // getStartEndDate returns 'first_last', or an empty string on error; in
                        // that case DateTime.Parse throws and the outer catch returns 'Exception
                        // Occured'.
                        strminMaxDates = getStartEndDate(dtSales, distDateFormat);
                        strminmaxdate = strminMaxDates.Split('_');
                        minDateTemp = DateTime.Parse(strminmaxdate[0]);
                        maxDateTemp = DateTime.Parse(strminmaxdate[1]);
                        // Widens the running span, keeping the earlier minimum and the later
                        // maximum.
                        if (Mindate > minDateTemp)
                            Mindate = minDateTemp;

                        if (Maxdate < maxDateTemp)
                        {
                            Maxdate = maxDateTemp;
                        }
                    }
                }

                if (File.Exists(PeriodRejectedDiffPath + filename + "_PURCHASE.txt") == true)
                {
                    objImportClass.iniFileCreationDNCSV(PeriodRejectedDiffPath, filename + "_PURCHASE.txt", "\"");
                    DataTable dtPurchase = objImportClass.ReadCSVToTable(PeriodRejectedDiffPath, filename + "_PURCHASE.txt", "DN", distributorid);
                    if (dtPurchase.Rows.Count > 0)
                    {
                        strminMaxDates = getStartEndDate(dtPurchase, distDateFormat);
                        strminmaxdate = strminMaxDates.Split('_');
                        minDateTemp = DateTime.Parse(strminmaxdate[0]);
                        maxDateTemp = DateTime.Parse(strminmaxdate[1]);
                        if (Mindate > minDateTemp)
                            Mindate = minDateTemp;

                        if (Maxdate < maxDateTemp)
                        {
                            Maxdate = maxDateTemp;
                        }
                    }
                }


                if (File.Exists(PeriodRejectedDiffPath + filename + "_ADJUSTMENT.txt") == true)
                {
                    objImportClass.iniFileCreationINCSV(PeriodRejectedDiffPath, filename + "_ADJUSTMENT.txt", "\"");
                    DataTable dtAdjust = objImportClass.ReadCSVToTable(PeriodRejectedDiffPath, filename + "_ADJUSTMENT.txt", "OT", distributorid);
                    if (dtAdjust.Rows.Count > 0)
                    {
                        strminMaxDates = getStartEndDate(dtAdjust, distDateFormat);
                        strminmaxdate = strminMaxDates.Split('_');
                        minDateTemp = DateTime.Parse(strminmaxdate[0]);
                        maxDateTemp = DateTime.Parse(strminmaxdate[1]);
                        if (Mindate > minDateTemp)
                            Mindate = minDateTemp;

                        if (Maxdate < maxDateTemp)
                        {
                            Maxdate = maxDateTemp;
                        }
                    }
                }
            }
            if (isFileMissing)
            {
                // Both ends use the common format, so the caller can split the result on the
                // underscore.
                return Mindate.ToString(strCommonDateFormat) + "_" + Maxdate.ToString(strCommonDateFormat);
            }
            else
            {
                return "Files Missing" + "_";
            }
        }
        catch (Exception ax)
        {
            exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, getMinMaxDateFinal method for dist " + distributorId, ax.Message);
            return "Exception Occured";
        }
    }
    /// <summary>
    /// Returns the earliest and latest voucherdate of a transaction table as 'first_last' in the
    /// common format. An empty table gives '_' and any failing row gives an empty string.
    /// Voucherdate is parsed with the distributor's own format into a temporary DateTime column so
    /// Compute can take MIN and MAX, and that column is removed afterwards. The method also
    /// rewrites rows of the table it receives: apostrophes in vendorcode become backticks, and
    /// Voucherdate and ExpiryDate are reformatted when they parse.
    /// </summary>
    public string getStartEndDate(DataTable dt, string strDistDateFormat)
    {
        try
        {
            string firstDate = "", lastDate = "";
            if (dt.Rows.Count > 0)
            {
                dt.Columns.Add("DateStr", typeof(System.DateTime));
                foreach (DataRow row in dt.Rows)
                {
                    DateTime voucherdate = new DateTime();
                    // ParseExact throws on any row whose voucherdate does not match the
                    // distributor's format, which abandons the whole table through the catch.
                    voucherdate = DateTime.ParseExact(row["voucherdate"].ToString(), strDistDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                    row["DateStr"] = voucherdate;

                    if (row["vendorcode"].ToString().Contains("'"))
                    {
                        row["vendorcode"].ToString();
                        row["vendorcode"] = row["vendorcode"].ToString().Replace("'", "`");
                        row["vendorcode"].ToString();
                    }
                    DateTime date = new DateTime();
                    // Reformatting happens after DateStr was filled from the original text, so MIN
                    // and MAX use the parsed values whatever the new text is.
                    if (DateTime.TryParseExact(row["Voucherdate"].ToString(), strDistDateFormat, System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None, out date))
                    {
                        row["Voucherdate"] = date.ToString(strCommonDateFormat);
                    }
                    // ExpiryDate values that do not parse are left unchanged.
                    if (DateTime.TryParseExact(row["ExpiryDate"].ToString(), strDistDateFormat, System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None, out date))
                    {
                        row["ExpiryDate"] = date.ToString(strCommonDateFormat);
                    }
                }
                // Compute returns DateTime values, which are turned into text and parsed back with
                // Convert.ToDateTime under the current culture before formatting.
                firstDate = Convert.ToDateTime(dt.Compute("MIN(DateStr)", "").ToString()).ToString(strCommonDateFormat);
                lastDate = Convert.ToDateTime(dt.Compute("MAX(DateStr)", "").ToString()).ToString(strCommonDateFormat);
                dt.Columns.Remove("DateStr");
            }
            return firstDate + "_" + lastDate;
        }
        catch (Exception ax)
        {
            exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, getStartEndDate method  ", ax.Message);
            return "";
        }
    }

    /// <summary>
    /// Applies the reviewed rows when the posted confirm_value is 'Yes'. Grid items and session
    /// rows are matched by position through the counter i, so the grid must still be bound to the
    /// table that btnImportExcel_click stored. Rows with a usable span are optionally cleared and
    /// then re-imported from a date. Rows with missing files, no date or a bad date get only the
    /// IsDifferentialImport flag, and any other row is left unchanged.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            string distribuorID = "";
            string confirmValue = Request.Form["confirm_value"];
            int i = 0;
            // If the session no longer holds the table, dtCSV is null and its first use throws
            // into the general catch.
            DataTable dtCSV = (DataTable)Session["dtCSV"];
            bool isIMportedDiff = false;
            AltaTec.AltaTecClass newImportClass = new AltaTec.AltaTecClass(DateTime.Today);
            if (confirmValue == "Yes")
            {
                string prefix = "";
                foreach (DataGridItem item in gvDiffCutOffCSV.Items)
                {
                    Label lblId = (Label)item.FindControl("lblID");
                    // Padded to 15 characters, as in btnImportExcel_click.
                    distribuorID = lblId.Text.PadLeft(15, '0');
                    Label lblName = (Label)item.FindControl("lblName");
                    CheckBox chkValid = (CheckBox)item.FindControl("chkValidDate");
                    Label message = (Label)item.FindControl("lblMessage");
                    Label lblMinDate = (Label)item.FindControl("lblMinDate");
                    CheckBox chkSetFlag = (CheckBox)item.FindControl("chkSetDiffFlag");
                    // The ERP code is the text after the first underscore of the Name_ERPCODE
                    // value shown in lblName.
                    prefix = lblName.Text.Substring(lblName.Text.IndexOf('_') + 1);
                    // A row is imported only if chkValidDate is ticked, a span was found and the
                    // message is none of the three that rule out a date import. These texts must
                    // exactly match the ones written by btnImportExcel_click.
                    if (chkValid.Checked && lblMinDate.Text != "Files Missing" && message.Text != "Diff Cut Off Date already set" && message.Text != "Only flag will be set, not Date" && message.Text != "Date Not Valid")
                    {
                        Label lblDiffCutOffDate = (Label)item.FindControl("lblDiffCutOffDate");
                        DateTime curDate = new DateTime();
                        DateTime oldDate = new DateTime();
                        DateTime minDate = new DateTime();
                        if(lblMinDate.Text != "")
                        { 
                            // MinDate is the first file date, and curDate starts there, so the
                            // import begins at the earliest file date when nothing is deleted.
                            minDate = DateTime.Parse(lblMinDate.Text);
                        }
                        curDate = minDate;
                        // For a warning row, stored data from the uploaded cut-off up to the file
                        // minimum is removed from SALES, PURCHASES and OTHERTRANSACTION, and the
                        // import starts at the cut-off instead.
                        if (message.Text.Contains("Data will be deleted between"))
                        {
                            if (lblDiffCutOffDate.Text != "")
                            {
                                oldDate = DateTime.Parse(lblDiffCutOffDate.Text);
                            }
                            curDate = oldDate;
                            conn.Open();
                            OdbcCommand cmdDel = new OdbcCommand()
                            {
                                CommandText = "Delete SALES where DistributorId=? and VoucherDate>=? and VoucherDate<=?;"
                                + "Delete PURCHASES where DistributorId=? and VoucherDate>=? and VoucherDate<=?;"
                                + "Delete OTHERTRANSACTION where DistributorId=? and VoucherDate>=? and VoucherDate<=?; ",
                                Connection = conn,
                                CommandTimeout = 0
                            };
                            // ODBC placeholders are positional, so the three id/from/to triples
                            // are added in statement order; the parameter names are only labels.
                            for (int k = 0; k < 3; k++)
                            {
                                cmdDel.Parameters.AddWithValue("@DistributorId" + k, distribuorID);
                                cmdDel.Parameters.AddWithValue("@FromDate" + k, oldDate.ToString("dd/MMM/yyyy"));
                                cmdDel.Parameters.AddWithValue("@ToDate" + k, minDate.ToString("dd/MMM/yyyy"));
                            }
                            cmdDel.ExecuteNonQuery();
                            conn.Close();
                        }
                        if (message.Text != "Diff Cut Off Date already set")
                        {
                            // Re-imports the distributor's split files from curDate. The result
                            // decides the status written to column 6, the Message column, of the
                            // session table.
                            isIMportedDiff = newImportClass.ImportSplittedFilesOldDeleteInsert(prefix, curDate.ToString("dd/MMM/yyyy"));

                            if (isIMportedDiff)
                            {
                                dtCSV.Rows[i][6] = "Imported";
                            }
                            else
                            {
                                dtCSV.Rows[i][6] = "Error While Importing";
                            }
                        }
                    }
                    else if (lblMinDate.Text == "Files Missing" || message.Text == "Only flag will be set, not Date" || message.Text == "Date Not Valid")
                    {
                        // These rows only get the flag; nothing is deleted or imported for them.
                        conn.Open();
                        OdbcCommand cmdupd = new OdbcCommand()
                        {
                            CommandText = "update DistributorFileTypeSettings set IsDifferentialImport='true' where  Distributorid=? ",
                            Connection = conn,
                            CommandTimeout = 0,

                        };
                        cmdupd.Parameters.AddWithValue("@DistributorId", distribuorID);
                        cmdupd.ExecuteNonQuery();
                        dtCSV.Rows[i][6] = "Flag Set";
                        conn.Close();
                    }
                    // i advances for every grid item, processed or not, which keeps it aligned
                    // with the session table rows.
                    i = i + 1;
                }
                dtCSV.AcceptChanges();
                gvDiffCutOffCSV.DataSource = dtCSV;
                gvDiffCutOffCSV.DataBind();
                Session["Data"] = dtCSV;
                gvDiffCutOffCSV.Enabled = false;
            }
            // This text is set whether or not confirm_value was 'Yes'.
            lblMessasge.Text = "CSV Imported, Click on PostData";
        }
        catch (System.Threading.ThreadAbortException tx)
        {
            exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, btnUpdate_Click method for dist " + distributorId, tx.Message);
        }
        catch (Exception ax)
        {
            exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, btnUpdate_Click method for dist " + distributorId, ax.Message);
        }
        finally 
        {
            // Closes conn if a delete or update failed partway through a row.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Posts the imported data through PostDataDeleteInsert and, if the session still holds the
    /// status table, shows it again in a disabled grid. Errors are only logged, so the user sees no
    /// message on the page.
    /// </summary>
    protected void btnPostData_Click(object sender, EventArgs e)
    {
        try
        {
            AltaTec.AltaTecClass newImportClass = new AltaTec.AltaTecClass(DateTime.Today);
            newImportClass.PostDataDeleteInsert();

            // Session['Data'] holds the table from the import step or the update step, whichever
            // ran last.
            if(Session["Data"] != null)
            {
                DataTable dt = new DataTable();
                dt = (DataTable)Session["Data"];
                gvDiffCutOffCSV.DataSource = dt;
                gvDiffCutOffCSV.DataBind();
                gvDiffCutOffCSV.Enabled = false;
            }

        }
        catch (Exception ax)
        {
            exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, btnPostData_Click method ", ax.Message);
        }
    }
}
