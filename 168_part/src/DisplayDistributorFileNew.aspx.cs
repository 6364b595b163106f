/*
 * Shows distributor files in a grid on an ASP.NET page: either the latest inspection log block for
 * one ERP code, or the parsed rows of one received data file. Page_Load reads folder paths and
 * import flags from the settings table into fields. On the first request it then calls the
 * radio-list handler, which depends on those fields. The handler picks a folder from the selected
 * radio item, checks that the requested name stays inside that folder, and derives distributor id,
 * file format and record type from the name. It has FileToDatatable parse the file, trims blank
 * edge rows, swaps apostrophes, drops bookkeeping columns and binds the table to grdControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using UO_DeviceData;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Text;


public partial class DisplayDistributorFile : System.Web.UI.Page
{
    private bool loginStatus;
    private string strConn;

    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    /// <summary>
    /// The file handler sets this command's Connection to con; every query there runs through cmd
    /// instead.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    private string strSqlConn;
    /// <summary>
    /// Import root read from the IMPORTPATH setting; when differential import is off, the backup
    /// folder is built beneath it.
    /// </summary>
    private string myPath = "";


    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    private string strCon;
    private bool IsActive;
    private bool UPC;
    private string strLoginId, strAreaId, strSql;
    
   
    private static string uid = "";

    private System.Data.DataTable dt_insert;
    

    /// <summary>
    /// Parser used in two steps: an iniFileCreation* call prepares the layout for one record type,
    /// then a returnTable or ReadCSV call builds the DataTable for the same folder and name.
    /// </summary>
    FileToDatatable filetodt = new FileToDatatable();
    private StreamReader r;
    private Encoding _Detected;
    /// <summary>
    /// The controlid looked up for the distributor; "TXT" or "CSV" picks the parser family. With no
    /// matching setting row it stays "" and neither parser branch runs.
    /// </summary>
    private string FileType = "";



    /// <summary>
    /// Folder the requested file is read from, always ending in a backslash after Page_Load; the
    /// handler replaces it with a backup folder when the second radio item is selected.
    /// </summary>
    private string InspectedFilePath = "";
    private string WholeFileBackupPath = "";
    private string RejectedFilePath = "";
    private string logFilePath = "";
    private string IFIToolEXEPath = "";

    /// <summary>
    /// Opened and closed by Page_Load for the settings reads, then reopened by the handler for its
    /// lookups.
    /// </summary>
    private OdbcConnection con;
    private OdbcCommand cmd;

    /// <summary>
    /// Read from the IsDifferentialImport setting; picks which backup folder the second radio item
    /// shows.
    /// </summary>
    private bool IsDiffImport;
    private bool IsApproval;

    private void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = (string)Session["LoginId"];
        con = new OdbcConnection(strConn);
        // Any exception here is logged and skips the remaining settings reads and the
        // first-request grid fill; the finally block still closes the connection and sets the
        // cache headers.
        try
        {
            con.Open();


            //code to get the import path from settings
            cmd = new OdbcCommand("select name from settings where id='IMPORTPATH'", con);
            // ExecuteScalar gives null when no row matches and DBNull when the column is null;
            // either case leaves the field at its default.
            object value1 = cmd.ExecuteScalar();
            if (value1 != null && value1 != DBNull.Value)
            {
                myPath = value1.ToString();
            }

            cmd = new OdbcCommand("select name from settings where id='IFIToolEXEPath'", con);
            value1 = cmd.ExecuteScalar();
            if (value1 != null && value1 != DBNull.Value)
            {
                IFIToolEXEPath = value1.ToString();
                // A trailing backslash is added so later code can append file names directly, e.g.
                // "D:\Tool" becomes "D:\Tool\", to which "Log\InspectionLog.txt" is appended.
                if (IFIToolEXEPath.ToString().Substring(IFIToolEXEPath.Length - 1, 1) != "\\")
                {
                    IFIToolEXEPath = IFIToolEXEPath + "\\";
                }
            }

            cmd = new OdbcCommand("select name from settings where id='IsDifferentialImport'", con);
            value1 = cmd.ExecuteScalar();
            if (value1 != null && value1 != DBNull.Value)
            {
                // bool.Parse accepts only "True" or "False" in any letter case; any other text
                // throws into the catch below.
                IsDiffImport = bool.Parse(value1.ToString());
            }

            cmd = new OdbcCommand("select name from settings where id='ApprovalRequired'", con);
            value1 = cmd.ExecuteScalar();
            if (value1 != null && value1 != DBNull.Value)
            {
                IsApproval = bool.Parse(value1.ToString());
            }

            cmd = new OdbcCommand("select name from settings where id='InspectedFilePath'", con);
            value1 = cmd.ExecuteScalar();
            if (value1 != null && value1 != DBNull.Value)
            {
                InspectedFilePath = value1.ToString();
                if (InspectedFilePath.ToString().Substring(InspectedFilePath.Length - 1, 1) != "\\")
                {
                    InspectedFilePath = InspectedFilePath + "\\";
                }
            }

            cmd = new OdbcCommand("select name from settings where id='WholeFileBackupPath'", con);
            value1 = cmd.ExecuteScalar();
            if (value1 != null && value1 != DBNull.Value)
            {
                WholeFileBackupPath = value1.ToString();
                if (WholeFileBackupPath.ToString().Substring(WholeFileBackupPath.Length - 1, 1) != "\\")
                {
                    WholeFileBackupPath = WholeFileBackupPath + "\\";
                }
            }

            cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'RejectedFilePath'", con);
            value1 = cmd.ExecuteScalar();
            if (value1 != null && value1 != DBNull.Value)
            {
                RejectedFilePath = value1.ToString();
                if (RejectedFilePath.ToString().Substring(RejectedFilePath.Length - 1, 1) != "\\")
                {
                    RejectedFilePath = RejectedFilePath + "\\";
                }
            }

            // Closed here so the handler, which calls con.Open itself, does not find it already
            // open.
            con.Close();
            
            // On the first request the handler is called directly, so the grid is filled for the
            // default radio selection without any user action.
            if (!Page.IsPostBack)
            {
                    RadioButtonList1_SelectedIndexChanged(sender, e);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            // Covers the case where an exception was thrown before the Close call above.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // These headers mark the response as already expired and not cacheable, so the browser
            // fetches the file view again instead of showing an older copy.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
    }

    protected override void OnInit(EventArgs e)
    {
        // Page_Load is attached before base.OnInit raises Init, so it is in place when the Load
        // event fires.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Both paths are resolved to absolute form and the file's path must start with the folder's
    /// path. For example, folder "D:\In\" with "..\x.txt" resolves to "D:\x.txt", which does not
    /// start with "D:\In\", so the check fails.
    /// </summary>
    private static bool IsWithinFolder(string folder, string fileName)
    {
        // An empty or null folder is treated as the current working directory.
        string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            // The separator is appended so that a sibling such as "D:\Inbox" does not pass the
            // prefix test for "D:\In".
            basePath += Path.DirectorySeparatorChar;
        }
        // The path is built by the same plain concatenation used to open the file, so the check
        // covers exactly the path that is read.
        string fullPath = Path.GetFullPath(folder + fileName);
        return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    private void InitializeComponent()
    {
        this.Load += new EventHandler(Page_Load);
    }

    /// <summary>
    /// Fills the grid according to the selected radio item and the FileFolder, ErpCode and FileName
    /// query values. The fields set by Page_Load must already be filled before this runs.
    /// </summary>
    protected void RadioButtonList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        
        int ctr = 0;
        string FileFolder = Request.QueryString["FileFolder"].ToString();
        // Rows for the log view; replaced by the selected log block when the first radio item is
        // chosen for the Distributor folder.
        string[] str = new string[1000];
        string ErpCode = Request.QueryString["ErpCode"].ToString();

        #region Log and path selection
        // The first radio item shows inspection log lines, and the second switches the file view
        // to a backup folder.
        if (RadioButtonList1.Items[0].Selected)
        {
            if (FileFolder == "Distributor")
            {
                string[] LogFile = File.ReadAllLines(IFIToolEXEPath + "Log\\InspectionLog.txt");

                List<string> importLog = new List<string>();
                List<string> previousLog = new List<string>();

                // ctr tracks log blocks: 0 means outside a block, 1 means inside one, and 2 means
                // a closing marker was just seen. Each marker line for the ErpCode opens a new
                // block when ctr is 0 and closes it when ctr is 1.
                foreach (string line in LogFile)
                {
                    // The state after a closing marker lasts one line only, so the next marker
                    // line can start a new block.
                    if (ctr == 2)
                    {
                        ctr = 0;
                    }

                    if (ctr == 0 || ctr == 1)
                    {
                        // Started and Ended markers are treated alike, and the Ended text is
                        // matched both with and without a space after the code.
                        if (line.Contains("MainForm_Load  ### " + ErpCode + " Inspection Started") || line.Contains("MainForm_Load  ### " + ErpCode + " Inspection Ended") || line.Contains("MainForm_Load  ### " + ErpCode + "Inspection Ended"))
                        {
                            if (ctr == 0)
                            {
                                // The finished block is kept before a fresh list starts, so after
                                // the loop previousLog holds the block before the last one.
                                previousLog = importLog;
                                importLog = new List<string>();
                                ctr = 1;
                            }
                            else if (ctr == 1)
                            {
                                // The closing marker line is not collected, because ctr is no
                                // longer 1 when the collection check below runs.
                                ctr = 2;
                            }
                        }
                        if (ctr == 1)
                        {
                            // Marker lines and missing-file or file-count messages are left out,
                            // so only the remaining inspection lines are shown.
                            if (!line.Contains("file not present") && !line.Contains("No. of Files does not match requirement")
                                && !line.Contains("Inspection Started") && !line.Contains("Inspection Ended"))
                            {
                                importLog.Add(line);
                            }
                        }
                    }
                }

                // If the last block collected no lines, for example because all its lines were
                // filtered out, the block before it is shown.
                if (importLog.Count == 0)
                {
                    str = previousLog.ToArray();
                }
                else
                {
                    str = importLog.ToArray();
                }
            }
        }
        else if (RadioButtonList1.Items[1].Selected)
        {
            if (IsDiffImport)
            {
                // Differential imports keep whole-file backups in their own folder; otherwise the
                // backup folder sits under the import root.
                InspectedFilePath = WholeFileBackupPath;
            }
            else
            {
                InspectedFilePath = myPath + "\\BACKUPTXTPATH\\";
            }
        }
        #endregion

        #region Decision making
        // Progress markers are stored in session state and updated as the handler advances.
        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :Page_Load()";
        Session["ErrorPosition"] = "Before fillCombo()";
        try
        {
            if (FileFolder == "Receive")
            {
                string DistCode = "";
                string erpCode = "";
                // An empty FileName skips the lookup, leaving the grid as it was.
                if (Request.QueryString["FileName"] != "")
                {
                    con.Open();
                    cm.Connection = con;
                    Session["ErrorPosition"] = "Before SELECT Query";
                    string FileName = Request.QueryString["FileName"].ToString();

                    if (FileFolder == "Reject")
                    {
                        FileName = Request.QueryString["FileName"].ToString();
                        FileName = FileName.Substring(0, FileName.IndexOf(".")) + "*";
                    }
                    // Used only for the file name shown in the label after a successful load.
                    FileInfo finfo = new FileInfo(InspectedFilePath + FileName.ToString());
                    // The containment check runs before the existence check, so a name that
                    // escapes the folder is reported as missing and never opened.
                    if (IsWithinFolder(InspectedFilePath, FileName) && System.IO.File.Exists(InspectedFilePath + FileName.ToString()))
                    {
                        #region cmd query

                        string EncodingFound = "";

                        // The reader starts with the system default code page and switches only if
                        // it finds a byte order mark while reading. CurrentEncoding therefore
                        // shows either that default or the encoding named by the mark, and this
                        // decides which parser is used below.
                        using (r = new StreamReader(InspectedFilePath + FileName.ToString(), System.Text.Encoding.Default))
                        {
                            r.ReadToEnd();
                            _Detected = r.CurrentEncoding;
                            EncodingFound = _Detected.WebName;
                        }
                        r.Close();
                        r.Dispose();

                        string type = "";
                        // Long names carry the ERP code between the first two underscores and the
                        // type after the last one.
                        if (FileName.ToUpper().Contains("SALE") || FileName.ToUpper().Contains("PURCHASE") || FileName.ToUpper().Contains("RETAILER") || FileName.ToUpper().Contains("PRODUCT") || FileName.ToUpper().Contains("ADJUSTMENT"))
                        {
                            erpCode = FileName.Substring(FileName.IndexOf('_') + 1);
                            erpCode = erpCode.Substring(0, erpCode.IndexOf('_'));
                            // ODBC uses positional ? placeholders, so parameter order matters and
                            // the "@" names are not matched.
                            cmd = new OdbcCommand("SELECT distributorId FROM Pdistributor WHERE erpcode = ?", con);
                            cmd.Parameters.AddWithValue("@erpcode", erpCode);
                            object value1 = cmd.ExecuteScalar();
                            if (value1 != null && value1 != DBNull.Value)
                            {
                                DistCode = value1.ToString();
                            }
                            // The inner select must return a single FileType for the distributor
                            // for the = comparison to work.
                            cmd = new OdbcCommand("select controlid from FileTypeMaster where ID = " +
                                                   "(select FileType from DistributorFileTypeSettings where DistributorId= ?)", con);
                            cmd.Parameters.AddWithValue("@DistributorId", DistCode);
                            value1 = cmd.ExecuteScalar();
                            if (value1 != null && value1 != DBNull.Value)
                            {
                                FileType = value1.ToString();
                            }

                            // For example, in "X_ERP1_SALE.txt" the ERP code is "ERP1", t is
                            // "X_ERP1_SALE", the last underscore is at index 6, and type becomes
                            // "SALE".
                            string t = FileName.Substring(0, FileName.IndexOf('.'));
                            type = t.Substring(FileName.LastIndexOf('_') + 1);
                        }
                        else
                        {
                            // Short names hold a two-character code at positions 2 and 3, padded
                            // to 15 characters. For example, "INAB01.txt" gives "0000000000000AB",
                            // and its type is "IN".
                            DistCode = FileName.Substring(2, 2).PadLeft(15, '0');

                            cmd = new OdbcCommand("select controlid from FileTypeMaster where ID = " +
                           "(select FileType from DistributorFileTypeSettings where DistributorId= ?)", con);
                            cmd.Parameters.AddWithValue("@DistributorId", DistCode);
                            object value1 = cmd.ExecuteScalar();
                            if (value1 != null && value1 != DBNull.Value)
                            {
                                FileType = value1.ToString();
                            }
                            type = FileName.Substring(0, 2);
                        }

                        if (FileType.ToUpper() == "TXT")        //if file controlid is txt
                        {
                            // The IN test stands apart from the chain below. An IN or SALE file
                            // becomes "IN", which matches none of the later prefixes, so only one
                            // parser is prepared.
                            if (type.StartsWith("IN") || type == "SALE")
                            {
                                filetodt.iniFileCreationIN(InspectedFilePath, FileName);
                                type = "IN";
                            }
                            // OT and ADJUSTMENT files use the same layout as IN, but keep "OT" as
                            // their type.
                            if (type.StartsWith("OT") || type == "ADJUSTMENT")
                            {
                                filetodt.iniFileCreationIN(InspectedFilePath, FileName);
                                type = "OT";
                            }
                            else if (type.StartsWith("DN") || type == "PURCHASE")
                            {
                                filetodt.iniFileCreationDN(InspectedFilePath, FileName);
                                type = "DN";
                            }
                            else if (type.StartsWith("AD") || type == "RETAILER")
                            {
                                filetodt.iniFileCreationAD(InspectedFilePath, FileName);
                                type = "AD";
                            }
                            else if (type.StartsWith("PR") || type == "PRODUCT")
                            {
                                filetodt.iniFileCreationPR(InspectedFilePath, FileName);
                                type = "PR";
                            }
                            else if (type.StartsWith("SU"))
                            {
                                filetodt.iniFileCreationSU(InspectedFilePath, FileName);
                            }
                            else if (type.StartsWith("BL"))
                            {
                                filetodt.iniFileCreationBILL(InspectedFilePath, FileName);
                            }
                            else if (type.StartsWith("OS"))
                            {
                                filetodt.iniFileCreationOUTSTANDING(InspectedFilePath, FileName);
                            }
                            else if (type.StartsWith("CL"))
                            {
                                filetodt.iniFileCreationCLOSINGSTOCK(InspectedFilePath, FileName);
                            }
                            else if (type.StartsWith("RT"))
                            {
                                filetodt.iniFileCreationRETURNS(InspectedFilePath, FileName);
                            }

                            // Files with no byte order mark keep the Windows-1252 default and use
                            // the ANSI parser; files whose mark changed the encoding use the
                            // Unicode parser.
                            if (string.Equals(EncodingFound, "Windows-1252", StringComparison.OrdinalIgnoreCase))
                            {
                                dt_insert = new System.Data.DataTable();
                                dt_insert = filetodt.returnTable(InspectedFilePath, FileName.ToString(), DistCode, type);
                            }
                            else
                            {
                                dt_insert = new System.Data.DataTable();
                                dt_insert = filetodt.returnTableUnicode(InspectedFilePath, FileName.ToString(), DistCode, type);
                            }
                        }
                        else if (FileType.ToUpper() == "CSV")       //if file controlid is csv
                        {
                            if (type.StartsWith("IN") || type == "SALE")
                            {
                                filetodt.iniFileCreationINCSV(InspectedFilePath, FileName);
                                type = "IN";
                            }
                            if (type.StartsWith("OT") || type == "ADJUSTMENT")
                            {
                                filetodt.iniFileCreationINCSV(InspectedFilePath, FileName);
                                type = "OT";
                            }
                            else if (type.StartsWith("DN") || type == "PURCHASE")
                            {
                                filetodt.iniFileCreationDNCSV(InspectedFilePath, FileName);
                                type = "DN";
                            }
                            else if (type.StartsWith("AD") || type == "RETAILER")
                            {
                                filetodt.iniFileCreationADCSV(InspectedFilePath, FileName);
                                type = "AD";
                            }
                            else if (type.StartsWith("PR") || type == "PRODUCT")
                            {
                                filetodt.iniFileCreationPRCSV(InspectedFilePath, FileName);
                                type = "PR";
                            }
                            else if (type.StartsWith("SU"))
                            {
                                filetodt.iniFileCreationSUCSV(InspectedFilePath, FileName);
                            }
                            else if (type.StartsWith("BL"))
                            {
                                filetodt.iniFileCreationBILLCSV(InspectedFilePath, FileName);
                            }
                            else if (type.StartsWith("OS"))
                            {
                                filetodt.iniFileCreationOSCSV(InspectedFilePath, FileName);
                            }
                            else if (type.StartsWith("CL"))
                            {
                                filetodt.iniFileCreationCLOSINGSTOCKCSV(InspectedFilePath, FileName);
                            }
                            else if (type.StartsWith("RT"))
                            {
                                filetodt.iniFileCreationRETURNSCSV(InspectedFilePath, FileName);
                            }
                            if (string.Equals(EncodingFound, "Windows-1252", StringComparison.OrdinalIgnoreCase))
                            {
                                dt_insert = new System.Data.DataTable();
                                dt_insert = filetodt.ReadCSVToTable(InspectedFilePath, FileName.ToString(), DistCode, type);
                            }
                            else
                            {
                                dt_insert = new System.Data.DataTable();
                                dt_insert = filetodt.ReadCSVToTableUNICODE(InspectedFilePath, FileName.ToString(), DistCode, type);
                            }
                        }

                        // Transaction-style files have rows with voucher fields; blank rows at
                        // either end of the table are removed.
                        if (type.StartsWith("IN") || type.StartsWith("OT") || type == "SALE" || type.StartsWith("DN") || type == "PURCHASE" || type == "ADJUSTMENT")
                        {
                            // Each pass checks the current first row, so at most three leading
                            // rows are removed. For example, with blank, blank, data at the top,
                            // two rows go and the third pass finds data.
                            if (dt_insert.Rows.Count > 2)
                            {
                                for (int l = 0; l <= 2; l++)
                                {
                                    if (dt_insert.Rows.Count > 0)
                                    {
                                        if (dt_insert.Rows[0]["Vouchernumber"].ToString() == "" || dt_insert.Rows[0]["VoucherDate"].ToString() == "")
                                        {
                                            dt_insert.Rows.Remove(dt_insert.Rows[0]);
                                        }
                                    }
                                }
                            }

                            // Up to three trailing rows lacking a voucher number or date are
                            // removed in the same way.
                            if (dt_insert.Rows.Count > 2)
                            {
                                for (int l = 0; l <= 2; l++)
                                {
                                    if (dt_insert.Rows.Count > 0)
                                    {
                                        if (dt_insert.Rows[dt_insert.Rows.Count - 1]["Vouchernumber"].ToString() == "" || dt_insert.Rows[dt_insert.Rows.Count - 1]["VoucherDate"].ToString() == "")
                                        {
                                            dt_insert.Rows.Remove(dt_insert.Rows[dt_insert.Rows.Count - 1]);
                                        }
                                    }
                                }
                            }

                            // Apostrophes become backticks in columns 1, 3 and 4, chosen by
                            // position rather than by name.
                            for (int i = 0; i < dt_insert.Rows.Count; i++)
                            {
                                if (dt_insert.Rows[i][1].ToString().Contains("'"))
                                    dt_insert.Rows[i][1] = dt_insert.Rows[i][1].ToString().Replace("'", "`");

                                if (dt_insert.Rows[i][3].ToString().Contains("'"))
                                    dt_insert.Rows[i][3] = dt_insert.Rows[i][3].ToString().Replace("'", "`");

                                if (dt_insert.Rows[i][4].ToString().Contains("'"))
                                    dt_insert.Rows[i][4] = dt_insert.Rows[i][4].ToString().Replace("'", "`");
                            }
                            // These columns are dropped before binding, so they do not appear in
                            // the grid.
                            dt_insert.Columns.Remove("distributorid");
                            dt_insert.Columns.Remove("expirydate");
                            dt_insert.Columns.Remove("lasteditdate");
                            // Marks the edited and removed rows as committed, so the bound table
                            // holds no pending changes.
                            dt_insert.AcceptChanges();
                        }
                        else if (type.StartsWith("PR") || type.StartsWith("AD") || type == "RETAILER" || type == "PRODUCT")
                        {
                            if (dt_insert.Rows.Count > 2)
                            {
                                for (int l = 0; l <= 2; l++)
                                {
                                    // A leading row is removed only when both CODE and NAME are
                                    // blank.
                                    if (dt_insert.Rows.Count > 0 && dt_insert.Rows[0]["CODE"].ToString() == "" && dt_insert.Rows[0]["NAME"].ToString() == "")
                                    {
                                        dt_insert.Rows.Remove(dt_insert.Rows[0]);
                                    }
                                }
                            }
                            // At the end a blank CODE alone is enough, and trimming runs whenever
                            // any rows remain rather than only when more than two do.
                            if (dt_insert.Rows.Count > 0)
                            {
                                for (int l = 0; l <= 2; l++)
                                {
                                    if (dt_insert.Rows.Count > 0 && dt_insert.Rows[dt_insert.Rows.Count - 1]["CODE"].ToString() == "")
                                    {
                                        dt_insert.Rows.Remove(dt_insert.Rows[dt_insert.Rows.Count - 1]);
                                    }
                                }
                            }

                            for (int i = 0; i < dt_insert.Rows.Count; i++)
                            {
                                if (dt_insert.Rows[i][0].ToString().Contains("'"))
                                    dt_insert.Rows[i][0] = dt_insert.Rows[i][0].ToString().Replace("'", "`");

                                if (dt_insert.Rows[i][1].ToString().Contains("'"))
                                    dt_insert.Rows[i][1] = dt_insert.Rows[i][1].ToString().Replace("'", "`");
                            }
                            dt_insert.Columns.Remove("distributorid");
                            dt_insert.Columns.Remove("insertdate");

                            dt_insert.AcceptChanges();
                        }


                        // The grid shows whatever table the parser returned after the trimming and
                        // column removal above.
                        grdControl.DataSource = dt_insert;
                        grdControl.HeaderStyle.Font.Bold = true;
                        grdControl.DataBind();
                        // The label shows the folder in use, which may be a backup folder,
                        // followed by the file's name.
                        lblErroMessage.Text = "File : " + InspectedFilePath + finfo.Name.ToString();
                        lblErroMessage.ForeColor = System.Drawing.Color.Green;
                        #endregion
                    }
                    else
                    {
                        // Also reached when the name resolves outside the folder; the grid is
                        // cleared.
                        lblErroMessage.Text = "File Does not Exists";
                        lblErroMessage.ForeColor = System.Drawing.Color.Red;
                        grdControl.DataSource = null;
                        grdControl.DataBind();
                    }
                }
            }
            else if (FileFolder == "Distributor")
            {
                // The log view hides the radio list and binds the selected log lines.
                RadioButtonList1.Visible = false;
                grdControl.DataSource = str;
                grdControl.DataBind();
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            // The connection is closed after both the file view and the log view.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        #endregion
    }
}
