/*
 * Loads the import program's configuration and then imports the distributor data files waiting in
 * the inspected folder. The constructor reads each named value from the database SETTINGS table,
 * records any missing setting or folder, checks that the listed import tables and procedures
 * exist, and only then loads the company's settings XML into the layout tables and settings
 * fields. ImportSplittedFiles relies on those fields: for each file it works out the file type and
 * distributor, looks up that distributor's format and today's approval, splits and imports
 * approved files, and moves them to the whole-file folder. The two methods share the ODBC
 * connections, flagAllSettings and strMissingSettings, so the constructor must finish before
 * importing.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.Configuration;

namespace AltaTec
{
    public partial class AltaTecClass
    {
        string IMPORTAT = "";

        string COMPANYALIAS = "";

        string DIST_ERPCODE = "";

        string DIST_ID = "";

        string CUSTOMER = "";

        string FOLDERPATH = "";

        string IFIToolEXEPath = "";

        string ImportPath = "";

        string InspectedFilePath = "";

        string BackupTxtPath = "";

        string COLUMNSEPARATOR = "";

        string FIELDSEPARATOR = "";

        string ITEM = "";

        string PURCHASE = "";

        string SALES = "";

        string OTHERTRNS = "";

        string DATEFORMATVERIFY = "";

        string DATEVERIFY = "";


        string FINYEARMONTH = "";

        bool flagAD = false;
        bool flagPR = false;
        bool flagDN = false;
        bool flagIN = false;
        bool flagOT = false;
        bool flagBL = false;
        bool flagOS = false;
        bool flagCL = false;
        bool flagINReturn = false;
        bool flag = false;

        bool DataflagIN = false;
        bool DataFlagOT = false;
        bool flagAllFiles = true;  //checks whether all files in the folder passed the file naming validation

        string validName = "";
        int noOfFiles = 0;

        string WHOLEFILEFOLDERPATH = "";
        string VERIFYNUMERIC = "";

        string FILENAMING = "";


        string TOTALFILES = "";

        string VERIFYINTEGER = "";

        string SPLITFILEPERIOD = "";

        string FILETYPE = "";

        string ClosingStockFileFormat = "";
        string ClosingStockFileFormat2Columns = "";

        string VERIFIEDFOLDERPATH = "";

        string CHECKFILESEQUENCE = "";

        string DATEPERIOD = "";

        string MailErrorBody = "";

        string SENDMAILFLAG = "";

        string CHECKBYPRODUCT = "";

        string YEAREXTENSION = "";

        string SMTPSERVER = "";

        string SMTPSERVERPORT = "";

        string SMTPUSERID = "";

        string SMTPPWD = "";

        string TOEMAILID = "";

        string FILEEXTENSION = "";

        /// <summary>
        /// Holds the CHECKFILESEQUENCE setting split on commas; the import catch block uses it with
        /// cnt to name the file in its log line.
        /// </summary>
        string[] strArrVERIFYNUMERIC;

        string[] strArrDATEFORMATVERIFY;

        string[] strArrValidDates;

        string[] strArrFileSequence;

        string[] strArrVERIFYINTEGER;

        string[] strArrDATEVERIFY;

        string POSTDATECHECK = "";

        static FileStream writer;
        StreamWriter streamWriter;
        StreamReader fileReader;
        System.Text.Encoding _Detected;

        DirectoryInfo inspectedDirectory;

        /// <summary>
        /// Shared helper that writes the application and import logs and carries the run date and
        /// date formats that this class copies into it.
        /// </summary>
        TextToDataTable txtToDt = new TextToDataTable();

        /// <summary>
        /// Settings table from the company XML; only its first row is read for the settings fields.
        /// </summary>
        DataTable dtXML = new DataTable();

        DataTable dtDistXML = new DataTable();

        /// <summary>
        /// The following tables each hold one file type's column layout from the company XML;
        /// ImportSplittedFiles picks one of them into dtCommon for each file.
        /// </summary>
        DataTable dtXMLRetailer;

        DataTable dtXMLProduct;

        DataTable dtXMLSales;

        DataTable dtXMLPurchase;

        DataTable dtXMLOtherTrans;

        DataTable dtXMLOutstanding;

        DataTable dtXMLBill;

        DataTable dtXMLClosingStock;

        DataTable dtXMLReturn;

        DataSet dsXML = new DataSet();

        DataSet dsDistXML = new DataSet();

        DataTable dtPRODUCT;

        DataTable dtRETAILER;

        DataTable dtSALES;

        DataTable dtBILL;

        /// <summary>
        /// conn serves the settings reads and the per-file lookups, and conn1 is used by
        /// checkAllTablesExists; both start as empty connections until the constructor rebuilds
        /// them from ConString.
        /// </summary>
        OdbcConnection conn = new OdbcConnection();

        OdbcConnection conn1 = new OdbcConnection();


        string ConString = "";

        //used to validate whether the flat file is corrupted
        string[] validParameters;

        string test_string = "\x1BW";

        private bool firstSplitImport = false;

        /// <summary>
        /// Filled from the LOGFILEMAILID setting.
        /// </summary>
        private string emailIdFromSettings = "";
        private string distName = "";

        private string InspectedPath = ""; //"InspectedFilePath" punch in settings

        private string PeriodRejectedDiffPath = "";
        private string PeriodRejectedSplitPath = "";
        private string PeriodRejectedOldPath = "";
        private string strClosingFilePath = "";

        /// <summary>
        /// Limits read from ADUNKLimit and PRUNKLimit; they stay 0 when the setting exists but is
        /// blank.
        /// </summary>
        private int intADUNKLimit = 0;
        private int intPRUNKLimit = 0;

        /// <summary>
        /// Date format of the distributor whose file is being imported, taken from
        /// DistributorFileTypeSettings and passed on to txtToDt.
        /// </summary>
        private string DISTDATEFORMAT = "";


        string FileType = "";
        string myPath = "";
        string logFilePath = "";

        int cnt = 0;
        int cntFlag = 0;
        int cntValidFiles = 0;
        bool debugMode = false;
        /// <summary>
        /// Set from the CREATE_AD_PR setting, which must be the text True or False or bool.Parse
        /// throws.
        /// </summary>
        bool boolCREATE_AD_PR = false;

        string strServerdateFormat = "";
        string strDistDateFormat = "";

        string strCommonDateFormat = "dd/MMM/yyyy";

        string fileBeingImported = "";

        DataTable dt_cur = new DataTable();
        DataTable dt_prev = new DataTable();
        DataTable dt_insert = new DataTable();
        DataTable dt_delete = new DataTable();

        /// <summary>
        /// Layout table for the file currently being imported; it points at one of the dtXML tables
        /// chosen by file type and is not a copy.
        /// </summary>
        DataTable dtCommon = new DataTable();

        string commaSeperatedLength = "";

        DateTime StartDate;
        DateTime EndDate;
        string backupFilePath = "";
        string receivedFilesPath = "";
        string logErrorFile = "";

        /// <summary>
        /// Both getters return the closing stock layout table read from the company XML, so a
        /// caller that changes it changes the shared table.
        /// </summary>
        public DataTable getClosingStockDtCommon()
        {
            return this.dtXMLClosingStock;
        }
        public DataTable getClosingStockXMLDtCommon()
        {
            return this.dtXMLClosingStock;
        }

        public bool IsDistWisePostData = false;

        DateTime FileStartDate;
        DateTime FileToDate;
        DateTime dtToday;

        /// <summary>
        /// Reads every setting first, then the XML, because the XML file name and its location come
        /// from the COMPANYALIAS and IFIToolEXEPath settings. The whole body sits in one try block,
        /// so a bad value such as non-numeric ADUNKLimit text stops all reads after it; the error
        /// is logged and the object is returned with only the fields set up to that point.
        /// </summary>
        public AltaTecClass(DateTime dtTodayDate)
        {
            try
            {
                // The run date is handed to the log helper before anything is logged, so its
                // entries use the same date as this class.
                txtToDt.dtToday = dtTodayDate;
                dtToday = dtTodayDate;

                txtToDt.WriteToAppLogFile("importFiles ", " : constructor ");

                // The connection string comes from the app.config appSettings key
                // ConnectionString; a missing key makes ToString throw, which the catch below
                // logs.
                ConString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();

                txtToDt.WriteToAppLogFile("importFiles ", " : " + ConString);

                // With an empty connection string no database setting is read.
                if (ConString != "")
                {
                    conn = new OdbcConnection(ConString);
                    conn1 = new OdbcConnection(ConString);
                    conn.Open();

                    txtToDt.WriteToAppLogFile("importFiles ", " : Open conn ");
                    // Each setting is one row in SETTINGS, found by ID, whose value is in the NAME
                    // column. ExecuteScalar returns null when there is no row and DBNull when NAME
                    // is null; both are treated as missing, which clears flagAllSettings and
                    // appends the ID to strMissingSettings. The same pattern repeats for every
                    // setting below.
                    OdbcCommand objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'FIRSTSPLITIMP'", conn);
                    object ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        // The stored value must read True or False in any letter case; any other
                        // text makes bool.Parse throw and ends the constructor.
                        firstSplitImport = bool.Parse(ofrstSplit.ToString());
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "FIRSTSPLITIMP,";
                    }

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IFIToolEXEPath'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                        IFIToolEXEPath = ofrstSplit.ToString();
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "IFIToolEXEPath,";
                    }
                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LOGFILEMAILID'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                        emailIdFromSettings = ofrstSplit.ToString();
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "LOGFILEMAILID,";
                    }

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'ADUNKLimit'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    // A present but empty value is accepted and leaves the limit at 0, while a
                    // missing row counts as a missing setting.
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        if (ofrstSplit.ToString() != string.Empty)
                        {
                            intADUNKLimit = int.Parse(ofrstSplit.ToString());
                        }
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "ADUNKLimit,";
                    }

                    
                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'PRUNKLimit'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        if (ofrstSplit.ToString() != string.Empty)
                        {
                            intPRUNKLimit = int.Parse(ofrstSplit.ToString());
                        }
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "PRUNKLimit,";
                    }

                    #region folder paths from settings

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTPATH'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                        ImportPath = ofrstSplit.ToString();
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "IMPORTPATH,";
                    }

                    if (!Directory.Exists(myPath + "//RECEIVE"))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders += "RECEIVE, ";
                    }
                    
                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'InspectedFilePath'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    // Reads the folder that holds incoming files waiting to be imported;
                    // ImportSplittedFiles scans it, and FOLDERPATH is later set to it.
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        InspectedPath = ofrstSplit.ToString();
                        if (InspectedPath.Substring(InspectedPath.Length - 1, 1) != "\"")
                            InspectedPath = InspectedPath + @"\";
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "InspectedFilePath,";
                    }

                    if (!Directory.Exists(InspectedFilePath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + InspectedFilePath;
                    }

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedDiffPath'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        PeriodRejectedDiffPath = ofrstSplit.ToString();
                        if (PeriodRejectedDiffPath.Substring(PeriodRejectedDiffPath.Length - 1, 1) != "\"")
                            PeriodRejectedDiffPath = PeriodRejectedDiffPath + @"\";
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "PeriodRejectedDiffPath,";
                    }

                    if (!Directory.Exists(PeriodRejectedDiffPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + PeriodRejectedDiffPath;
                    }

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedOldPath'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        PeriodRejectedOldPath = ofrstSplit.ToString();
                        if (PeriodRejectedOldPath.Substring(PeriodRejectedOldPath.Length - 1, 1) != "\"")
                            PeriodRejectedOldPath = PeriodRejectedOldPath + @"\";
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "PeriodRejectedOldPath,";
                    }
                    if (!Directory.Exists(PeriodRejectedOldPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + PeriodRejectedOldPath;
                    }

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedSplitPath'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        PeriodRejectedSplitPath = ofrstSplit.ToString();
                        if (PeriodRejectedSplitPath.Substring(PeriodRejectedSplitPath.Length - 1, 1) != "\"")
                            PeriodRejectedSplitPath = PeriodRejectedSplitPath + @"\";
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "PeriodRejectedSplitPath,";
                    }

                    if (!Directory.Exists(PeriodRejectedSplitPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + PeriodRejectedSplitPath;
                    }
                    
                    // Receive
                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'RECEIVEPATH'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        receivedFilesPath = ofrstSplit.ToString();
                        if (receivedFilesPath.Substring(receivedFilesPath.Length - 1, 1) != "\"")
                            receivedFilesPath = receivedFilesPath + @"\";
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "RECEIVEPATH,";
                    }

                    if (!Directory.Exists(receivedFilesPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + receivedFilesPath;
                    }

                    // BackupTxtPath
                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'BACKUPTXTPATH'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        backupFilePath = ofrstSplit.ToString();
                        if (backupFilePath.Substring(backupFilePath.Length - 1, 1) != "\"")
                            backupFilePath = backupFilePath + @"\";
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "BACKUPTXTPATH,";
                    }
                    
                    if (!Directory.Exists(BackupTxtPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + BackupTxtPath;
                    }

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'CREATE_AD_PR'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                        boolCREATE_AD_PR = bool.Parse(ofrstSplit.ToString());
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "CREATE_AD_PR,";
                    }

                    // IMPORTPATH is read a second time here to set myPath, from which the Log
                    // folder path is built as myPath plus \Log.
                    objOdbcCmd = new OdbcCommand("select name from settings where id='IMPORTPATH'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        myPath = ofrstSplit.ToString();
                        logFilePath = myPath + @"\Log";
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "IMPORTPATH,";
                    }

                    objOdbcCmd = new OdbcCommand("select name from settings where id='CLOSINGFILEPATH'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        strClosingFilePath = ofrstSplit.ToString();
                        if (strClosingFilePath.Substring(strClosingFilePath.Length - 1, 1) != "\"")
                            strClosingFilePath = strClosingFilePath + @"\";
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "CLOSINGFILEPATH,";
                    }
                    #endregion

                    // The server date format is copied into the log helper as well, so its date
                    // handling uses the same setting.
                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'DateFormat'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        strServerdateFormat = ofrstSplit.ToString();
                        txtToDt.strServerdateFormat = strServerdateFormat;
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "DateFormat,";
                    }

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                        COMPANYALIAS = ofrstSplit.ToString();
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "COMPANYALIAS,";
                    }

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'ClosingStockFileFormat'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                        ClosingStockFileFormat = ofrstSplit.ToString();
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "ClosingStockFileFormat,";
                    }

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'ClosingStockFileFormat2Columns'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                        ClosingStockFileFormat2Columns = ofrstSplit.ToString();
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "ClosingStockFileFormat2Columns,";
                    }

                    objOdbcCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'OLDBackUpTxtPath'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                    {
                        OldBackupTxtPath = ofrstSplit.ToString();
                        if (OldBackupTxtPath.Substring(OldBackupTxtPath.Length - 1, 1) == "\"")
                            OldBackupTxtPath = OldBackupTxtPath.Substring(0, OldBackupTxtPath.Length - 1);

                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "OLDBackUpTxtPath,";
                    }

                    // ImpImportTables and ImpImportProcedures each hold a comma-separated list of
                    // database object names that checkAllTablesExists looks for.
                    objOdbcCmd = new OdbcCommand("select name from settings where id='ImpImportTables'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();

                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                        strImpImportTables = ofrstSplit.ToString();
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "ImpImportTables,";
                    }

                    objOdbcCmd = new OdbcCommand("select name from settings where id='ImpImportProcedures'", conn);
                    ofrstSplit = objOdbcCmd.ExecuteScalar();
                    if (ofrstSplit != null && ofrstSplit != DBNull.Value)
                        strImpImportProcedures = ofrstSplit.ToString();
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "ImpImportProcedures,";
                    }

                    // The table and procedure check runs only when both lists were read. Because
                    // checkAllTablesExists only ever clears the flag and then returns it, a false
                    // set earlier by a missing setting survives this assignment.
                    if (!string.IsNullOrEmpty(strImpImportTables) && !string.IsNullOrEmpty(strImpImportProcedures))
                    {
                        flagAllSettings = checkAllTablesExists(strImpImportTables, strImpImportProcedures);
                        txtToDt.WriteToAppLogFile("flagAllSettings ", flagAllSettings.ToString());
                    }


                    #region BeforeImportBackup Creation
                    // Creates the BeforeImportBackup folder under the import path if needed, then
                    // a subfolder named by the run date in dd-MMM-yyyy form, so each day's backups
                    // go into their own folder.
                    if (!Directory.Exists(myPath + "//BeforeImportBackup"))
                    {
                        Directory.CreateDirectory(myPath + "//BeforeImportBackup");
                    }

                    if (Directory.Exists(myPath + "//BeforeImportBackup"))
                    {
                        if (!Directory.Exists(myPath + "//BeforeImportBackup//" + dtToday.ToString("dd-MMM-yyyy")))
                        {
                            Directory.CreateDirectory(myPath + "//BeforeImportBackup//" + dtToday.ToString("dd-MMM-yyyy"));
                        }
                    }
                    #endregion

                    // The settings connection is closed here; ImportSplittedFiles reopens conn
                    // whenever it finds it closed.
                    conn.Close();
                    conn.Dispose();
                }

                // The XML is loaded only when every setting and database object was found;
                // otherwise the dtXML tables stay unset and the missing names are logged instead.
                if (flagAllSettings)
                {
                    txtToDt.WriteToAppLogFile("IFIToolEXEPath ", IFIToolEXEPath);

                    // The settings file is IFIToolEXEPath\<COMPANYALIAS>_Settings.xml; with no
                    // tool path, Settings.xml is read relative to the current directory.
                    if (IFIToolEXEPath != "")
                        dsXML.ReadXml(IFIToolEXEPath + "\\" + COMPANYALIAS + "_Settings.xml");
                    else
                        dsXML.ReadXml("Settings.xml");

                    txtToDt.WriteToAppLogFile(COMPANYALIAS + "Settings.xml ", "Read ");

                    // Each layout table is fetched by its element name; a table absent from the
                    // XML leaves the matching field null.
                    dtXML = dsXML.Tables["Settings"];
                    dtXMLRetailer = dsXML.Tables["RETAILER"];
                    dtXMLProduct = dsXML.Tables["PRODUCT"];
                    dtXMLPurchase = dsXML.Tables["PURCHASE"];
                    dtXMLSales = dsXML.Tables["SALES"];
                    dtXMLOtherTrans = dsXML.Tables["OTHERTRANS"];
                    dtXMLOutstanding = dsXML.Tables["OUTSTANDING"];
                    dtXMLBill = dsXML.Tables["BILL"];
                    dtXMLClosingStock = dsXML.Tables["CLOSINGSTOCK"];
                    dtXMLReturn = dsXML.Tables["RETURNS"];

                    //=========================Settings Tags========
                    IMPORTAT = dtXML.Rows[0]["IMPORTAT"].ToString();

                    FINYEARMONTH = dtXML.Rows[0]["FINYEARMONTH"].ToString();

                    VERIFIEDFOLDERPATH = dtXML.Rows[0]["VERIFIEDFOLDERPATH"].ToString();

                    COLUMNSEPARATOR = dtXML.Rows[0]["COLUMNSEPARATOR"].ToString();

                    FIELDSEPARATOR = dtXML.Rows[0]["FIELDSEPARATOR"].ToString();

                    WHOLEFILEFOLDERPATH = dtXML.Rows[0]["WHOLEFILEFOLDERPATH"].ToString();

                    POSTDATECHECK = dtXML.Rows[0]["POSTDATECHECK"].ToString();

                    DIST_ERPCODE = dtXML.Rows[0]["DIST_ERPCODE"].ToString();

                    DIST_ID = dtXML.Rows[0]["DIST_ID"].ToString();

                    CHECKFILESEQUENCE = dtXML.Rows[0]["CHECKFILESEQUENCE"].ToString();

                    FILENAMING = dtXML.Rows[0]["FILENAMING"].ToString();


                    strArrFileSequence = CHECKFILESEQUENCE.Split(',');


                    // CSV and TXT are defaults only; ImportSplittedFiles replaces FILETYPE and
                    // FILEEXTENSION with each distributor's stored values when those are found.
                    FILETYPE = "CSV";

                    FILEEXTENSION = "TXT";

                    // Import helpers receive FOLDERPATH, so they work in the same inspected folder
                    // that ImportSplittedFiles scans.
                    FOLDERPATH = InspectedPath;
                    txtToDt.WriteToAppLogFile(COMPANYALIAS + "Settings.xml ", "Read All tags");  
                }
                else
                {
                    // Both lists are logged and then cleared, so names found in this run are not
                    // repeated in later log lines.
                    txtToDt.WriteToLogFile("MainForm_Load ", "Folder does not Exist :" + strMissingFolders);
                    txtToDt.WriteToLogFile("MainForm_Load ", "Settings does not Exist :" + strMissingSettings);
                    strMissingSettings = "";
                    strMissingFolders = "";
                }
            }
            catch (Exception ex)
            {
                txtToDt.WriteToAppLogFile("AltaTecClass constructor ", ex.Message);
            }
        }

        /// <summary>
        /// Counts matches for each name in INFORMATION_SCHEMA.TABLES and in sys.procedures; a count
        /// of 0 clears flagAllSettings and appends that table or procedure to strMissingSettings.
        /// It returns the shared flag, so a false set before the call stays false. A database error
        /// is logged and the flag is returned unchanged from that point.
        /// </summary>
        public bool checkAllTablesExists(string strImpImportTables, string strImpImportProcedures)
        {
            // Builds its own connection in conn1 from the same config key as the constructor, so
            // it can be called without the constructor's open connection.
            ConString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            txtToDt.WriteToLogFile("Start Process : checkAllTablesExists() ", "Start");
            conn1 = new OdbcConnection(ConString);
            try
            {
                conn1.Open();
                string[] strImpTables = strImpImportTables.Split(',');
                // The loop stops one element short of the split length, so the text after the last
                // comma is never checked; a list such as A,B, checks A and B and skips the empty
                // last entry.
                for (int i = 0; i < strImpTables.Length - 1; i++)
                {
                    OdbcCommand objCmdImpTables = new OdbcCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE  TABLE_NAME = ?", conn1);
                    // The name is passed as a parameter; ODBC binds the ? markers by position, so
                    // the parameter's name here is only a label.
                    objCmdImpTables.Parameters.AddWithValue("@TableName", strImpTables[i]);
                    object oTables = objCmdImpTables.ExecuteScalar();
                    if (oTables != null && oTables != DBNull.Value)
                    {
                        if (int.Parse(oTables.ToString()) == 0)
                        {
                            flagAllSettings = false;
                            strMissingSettings = strMissingSettings + "Table :" + strImpTables[i] + ", ";
                        }
                    }
                }

                string[] strImpProcedures = strImpImportProcedures.Split(',');
                // Same rule as the table loop: the last comma-separated entry is not checked.
                for (int p = 0; p < strImpProcedures.Length - 1; p++)
                {
                    OdbcCommand objCmdImpProcedures = new OdbcCommand("select COUNT(*) from sys.procedures where NAME=?", conn1);
                    objCmdImpProcedures.Parameters.AddWithValue("@ProcedureName", strImpProcedures[p]);
                    object oProc = objCmdImpProcedures.ExecuteScalar();
                    if (oProc != null && oProc != DBNull.Value)
                    {
                        if (int.Parse(oProc.ToString()) == 0)
                        {
                            flagAllSettings = false;
                            strMissingSettings = strMissingSettings + "Procedure :" + strImpProcedures[p] + ", ";
                        }
                    }
                }

                // Close and Dispose run only when every query succeeds; after an exception the
                // catch logs it and conn1 stays as it was.
                conn1.Close();
                conn1.Dispose();
            }
            catch (Exception ex)
            {
                txtToDt.WriteToAppLogFile("checkAllTablesExists() ", ex.Message);
            }
            return flagAllSettings;
        }

        /// <summary>
        /// Processes each file in the inspected folder in turn. A file is imported only when
        /// FileWiseHashCode has an Approved value of true for it today; unapproved files, and files
        /// without such a row, are left in the folder untouched. The whole loop is in one try, so
        /// an exception on one file stops every file after it and is logged once.
        /// </summary>
        public void ImportSplittedFiles()
        {
            try
            {
                txtToDt.WriteToLogFile("Start Process : ImportSplittedFiles() ", " called " );
                if (InspectedPath != "")
                    inspectedDirectory = new DirectoryInfo(InspectedPath);

                OdbcCommand cmdDistIDSettings;
                object oDistIDSettings;
                string FileType = "";

                // Only the top level of the inspected folder is scanned; schema.ini, the text
                // driver's column description file, is skipped.
                foreach (FileInfo fi in inspectedDirectory.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly))
                {
                    bool isValidFile = false;
                    if (fi.Name != "schema.ini")
                    {
                        // Names with an underscore are parsed as <prefix>_<ERP code>_<type>.<ext>.
                        // For X_D01_SALE.txt the part before the first dot is X_D01_SALE; the
                        // underscore position in the full name is 5, so the text after it gives
                        // SALE. The ERP code is the text between the last two underscores, D01.
                        if (fi.Name.Contains("_"))
                        {
                            FileType = fi.Name.ToString().Substring(0, fi.Name.IndexOf('.'));

                            FileType = FileType.Substring(fi.Name.LastIndexOf('_') + 1);

                            DIST_ERPCODE = fi.Name.ToString().Substring(0, fi.Name.LastIndexOf('_'));
                            DIST_ERPCODE = DIST_ERPCODE.Substring(DIST_ERPCODE.LastIndexOf('_') + 1);

                            // The connection is reopened on demand because the constructor and the
                            // previous approved file both leave conn closed.
                            if (conn.State == ConnectionState.Closed) { conn.ConnectionString = ConString; conn.Open(); }
                            cmdDistIDSettings = new OdbcCommand("SELECT distributorid FROM pdistributor WHERE ERPCode = ?", conn);
                            cmdDistIDSettings.Parameters.AddWithValue("@ERPCode", DIST_ERPCODE);
                            oDistIDSettings = cmdDistIDSettings.ExecuteScalar();
                            // When the ERP code is not in pdistributor, DIST_ID keeps its previous
                            // value, which may be the last file's distributor or the one from the
                            // XML.
                            if (oDistIDSettings != null && oDistIDSettings != DBNull.Value)
                            {
                                DIST_ID = oDistIDSettings.ToString();
                            }

                            // Maps the long type word in the name to the two-letter code used by
                            // the import methods and selects that type's layout table. A word not
                            // listed leaves FileType as the raw word and dtCommon as set by the
                            // previous file.
                            switch (FileType)
                            {
                                case "RETAILER":
                                    FileType = "AD";
                                    dtCommon = dtXMLRetailer;
                                    break;
                                case "PRODUCT":
                                    FileType = "PR";
                                    dtCommon = dtXMLProduct;
                                    break;
                                case "SALE":
                                    FileType = "IN";
                                    dtCommon = dtXMLSales;
                                    break;
                                case "PURCHASE":
                                    FileType = "DN";
                                    dtCommon = dtXMLPurchase;
                                    break;
                                case "ADJUSTMENT":
                                    FileType = "OT";
                                    dtCommon = dtXMLOtherTrans;
                                    break;
                                case "OUTSTANDING":
                                    FileType = "OS";
                                    dtCommon = dtXMLOutstanding;
                                    break;
                                case "BILL":
                                    FileType = "BL";
                                    dtCommon = dtXMLBill;
                                    break;
                                case "CLOSINGSTOCK":
                                    FileType = "CL";
                                    dtCommon = dtXMLClosingStock;
                                    break;
                                case "RETURNS":
                                    FileType = "RT";
                                    dtCommon = dtXMLReturn;
                                    break;
                            }
                        }
                        else
                        {
                            // Names without an underscore carry the type code in their first two
                            // characters and the distributor id in the next two, so IN12x.txt
                            // gives type IN and distributor 12.
                            if (conn.State == ConnectionState.Closed) { conn.ConnectionString = ConString; conn.Open(); }
                            FileType = fi.Name.ToString().Substring(0, 2);

                            DIST_ID = fi.Name.ToString().Substring(2, 2);
                        }

                        // FINDOUT THE FILE TYPE / VALID DATE FORMATS \ EXTSNTION
                        cmdDistIDSettings = new OdbcCommand("select a.ControlId +','+b.ControlId +','+dateformat  from DistributorFileTypeSettings, FileTypeMaster a , FileTypeMaster b where " +
                              "DistributorFileTypeSettings.DistributorId=? and FileType = a.Id and FileExtension=b.id", conn);
                        cmdDistIDSettings.Parameters.AddWithValue("@DistributorId", DIST_ID);

                        oDistIDSettings = cmdDistIDSettings.ExecuteScalar();
                        if (oDistIDSettings != null && oDistIDSettings != DBNull.Value)
                        {
                            validParameters = oDistIDSettings.ToString().Split(',');

                            FILETYPE = validParameters[0];

                            FILEEXTENSION = validParameters[1];

                            DISTDATEFORMAT = validParameters[2];
                            txtToDt.strDistDateFormat = DISTDATEFORMAT;
                        }

                        // Checks whether today's most recent hash record for this file,
                        // distributor and type, with no WinAppImportTime yet, was approved. The
                        // date test compares the yyyy-mm-dd text of lastimportdate with the
                        // server's current date, so records from other days are ignored.
                        cmdDistIDSettings = new OdbcCommand("SELECT Approved FROM FileWiseHashCode WHERE FileName = ? and distributorid=? and FileType=? and WinAppImportTime is NULL " +
                           " and  CONVERT(varchar(10),lastimportdate,120) = CONVERT(varchar(10),getdate(),120) order by LastImportDate desc ", conn);
                        cmdDistIDSettings.Parameters.AddWithValue("@FileName", fi.Name);
                        cmdDistIDSettings.Parameters.AddWithValue("@DistributorId", DIST_ID);
                        cmdDistIDSettings.Parameters.AddWithValue("@FileType", FileType);

                        oDistIDSettings = cmdDistIDSettings.ExecuteScalar();
                        // No row or a null Approved leaves isValidFile false; a value other than
                        // True or False makes bool.Parse throw and ends the loop.
                        if (oDistIDSettings != null && oDistIDSettings != DBNull.Value)
                        {
                            if (!(bool.Parse(oDistIDSettings.ToString())))
                            {
                                isValidFile = false;
                            }
                            else
                                isValidFile = true;
                        }

                        if (isValidFile)
                        {
                            conn.Close();

                            // Row-by-row types (AD, PR, IN, DN, OT, RT) go through
                            // splitFileDaywiseNewNaming, while OS, BL and CL go through the BILL
                            // variant, which is not passed the verified folder. Any other code
                            // reaches the import call below without being split.
                            if (FileType == "AD" || FileType == "PR" || FileType == "IN" || FileType == "DN" || FileType == "OT" || FileType == "RT")
                                splitFileDaywiseNewNaming(FOLDERPATH, fi.Name, DIST_ID, dtCommon, FileType, VERIFIEDFOLDERPATH);
                            else if (FileType == "OS" || FileType == "BL" || FileType == "CL")
                                splitFileDaywiseNewNamingBILL(FOLDERPATH, fi.Name, DIST_ID, dtCommon, FileType);

                            // The import runs on the output of the split just made, so it must
                            // follow the split for the same file.
                            ImportINFile(ConString, FileType, "");

                            // Copy then delete moves the source file into the whole-file folder,
                            // overwriting a same-named file there, so an imported file is not
                            // found again on the next run.
                            File.Copy(InspectedPath + "/" + fi.Name, WHOLEFILEFOLDERPATH + "/" + fi.Name, true);
                            File.Delete(InspectedPath + "/" + fi.Name);
                        }
                    }
                }
                txtToDt.WriteToLogFile("End Process : ImportSplittedFiles() ", Environment.NewLine);
            }
            catch (Exception ex)
            {
                // Logs the exception message together with the distributor ERP code and the
                // current entry of the file sequence list chosen by cnt.
                txtToDt.WriteToAppLogFile("importFiles " + (strArrFileSequence != null ? strArrFileSequence[cnt] : "") + " : " + DIST_ERPCODE + " ", ex.Message);
            }
        }
    }
}
