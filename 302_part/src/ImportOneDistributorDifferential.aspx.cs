/*
 * Lets a user import one distributor's pending files from two folders and shows which distributors
 * have files waiting. Page_Load reads the IMPORTINGPROCESS flag from SETTINGS. Only when it is "0"
 * does the page fill the distributor dropdown and call listOfDistributors, which scans the
 * differential and old folders and binds one grid for each. The import button sets the flag to "1"
 * as a lock, reads folder paths and the company alias, and runs the AltaTec import calls on the
 * differential files and then on the old files. It then sets the flag back to "0". The conn field,
 * the path fields and COMPANYALIAS are shared by these methods and are filled again on each
 * request.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using AltaTec;

public partial class ImportOneDistributorDifferential : System.Web.UI.Page
{
    #region "Global Variable"
    /// <summary>
    /// Used only for getLabelName, which supplies the text of the distributor prompt.
    /// </summary>
    GenClass dtGen = new GenClass();
    /// <summary>
    /// Log writer used for database errors in Page_Load and listOfDistributors, and for the result
    /// of the transaction-flag procedure.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Set in Page_Load from the ConnectionString app setting and passed to zyl.ImportINFile, so
    /// Page_Load must run before the import handler.
    /// </summary>
    private String strConnString = "";
    /// <summary>
    /// Filled only through CopyToDatatable.
    /// </summary>
    private DataTable dtErrorList = new DataTable();
    /// <summary>
    /// Old-import folder. btnImport_Click sets it with a trailing backslash added, and
    /// listOfDistributors sets it to the raw setting value.
    /// </summary>
    private string PeriodRejectedOldPath = "";
    /// <summary>
    /// Differential folder, filled the same two ways as the old-import path. Files whose names
    /// match the company alias are scanned here and fed to the differential import.
    /// </summary>
    private string PeriodRejectedDiffPath = "";
    /// <summary>
    /// File-name prefix. Every file search is built as COMPANYALIAS + "_" + ERP code + "_*.*".
    /// </summary>
    private string COMPANYALIAS = "";
    /// <summary>
    /// Copy of the IMPORTINGPROCESS setting, read anew in each Page_Load. "0" means no import is
    /// running. Any other value, including the empty default left when the row is missing, blocks
    /// both the dropdown and the import.
    /// </summary>
    private string strIMPORTINGPROCESS = "";
    /// <summary>
    /// Destination for differential files whose combined size is zero. They are copied here and
    /// then removed from the differential folder.
    /// </summary>
    private string WHOLEFILEFOLDERPATH = "";
    #endregion

    /// <summary>
    /// Taken from the session and used as the UserId parameter that limits the distributors to the
    /// user's areas.
    /// </summary>
    private string strLoginId;
    private string strQuery;
    /// <summary>
    /// Shared by every method. listOfDistributors replaces it with a new connection, so after that
    /// call this field no longer points to the object opened earlier.
    /// </summary>
    private OdbcConnection conn;

    #region "Protected Events"
    /// <summary>
    /// In the ASP.NET page lifecycle this handler runs before button click events, so
    /// strIMPORTINGPROCESS and strConnString are already set when btnImport_Click checks them.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // These session values give any error page a location. The position is updated once the
        // dropdown is bound, which shows how far the load got.
        Session["ErrorLocation"] = "Error in ImportOneDistributor.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the ddlDistributor dropdownlist";
        try
        {
            strConnString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            OdbcCommand SelcmdProcessEnabled = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTINGPROCESS'", conn);
            Object objProcessEnabled = SelcmdProcessEnabled.ExecuteScalar();
            // A missing row or a database null leaves the flag at "", which the check below treats
            // as "running".
            if ((objProcessEnabled != null) && (objProcessEnabled != DBNull.Value))
            {
                strIMPORTINGPROCESS = objProcessEnabled.ToString();
            }
            conn.Close();

            if (strIMPORTINGPROCESS == "0")
            {
                // The dropdown is built only on the first request. Postbacks keep its items and
                // selection through view state, which btnImport_Click depends on.
                if (this.Page.IsPostBack == false)
                {
                    lblDistributor.Text = "Select " + dtGen.getLabelName("DISTRIBUTOR");
                    conn.Open();
                    string areaId = (string)Session["UserAreaID"];
                    // ID joins DISTRIBUTORID and ERPCODE with no separator. The import handler
                    // treats the first 15 characters as the distributor id and the rest as the ERP
                    // code, e.g. "000000000000042ERP7" splits into "000000000000042" and "ERP7".
                    // The area filter keeps distributors whose area has any of the user's mapped
                    // areas inside its AreaParentId text.
                    strQuery = "SELECT PDISTRIBUTOR.DISTRIBUTORID+ERPCODE as ID, " +
                                "DISTRIBUTOR+'('+ERPCODE+')' as NAME FROM PDISTRIBUTOR,DistributorFileTypeSettings " +
                                "WHERE ISACTIVE = 1 and pdistributor.distributorid=DistributorFileTypeSettings.distributorid "+
                                "and DistributorFileTypeSettings.IsDifferentialImport='true' "+
                                " and pdistributor.areaid in (select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') " +
                                "ORDER BY DISTRIBUTOR ";
                    OdbcDataAdapter da = new OdbcDataAdapter(strQuery, conn);
                    // A null login id is sent as a database null rather than leaving the
                    // positional parameter unset.
                    da.SelectCommand.Parameters.AddWithValue("@UserId", (object)strLoginId ?? DBNull.Value);
                    DataSet ds = new DataSet();
                    // A timeout of 0 lets the fill wait with no time limit.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds, "DISTRIBUTORMASTER");
                    conn.Close();
                    ddlDistributor.DataSource = ds;
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    Session["ErrorPosition"] = "After binding of the ddlDistributor dropdownlist";
                    // The prompt item goes at index 0 and uses the label text with its last two
                    // characters dropped as both text and value. Its value is what Substring(15)
                    // sees if the prompt stays selected.
                    ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    ddlDistributor.Visible = true;
                    lblDistributor.Visible = true;
                    // Binds the differential and old grids, and enables the import button only
                    // when either grid has rows.
                    listOfDistributors();
                }
            }
            else
            {
                // The page stays up but without a bound dropdown or grids while another import
                // holds the lock.
                lblMessage.Text = "Importing Running, Can not import files now ";
                lblMessage.ForeColor = System.Drawing.Color.Red;
                lblMessage.Font.Size = 10;
            }
        }
        catch (OdbcException OdEx)
        {
            // Only ODBC errors are logged here. Other exceptions pass to the page's error
            // handling, and the finally still closes the connection.
            exp.WriteToLog("ImportOneDistributor.aspx.cs:In Page_Load Function", OdEx.ToString());
        }
        finally
        {
            // The connection may still be open if a query inside the try threw before its Close
            // call.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Attaches the click handler before base.OnInit so the event is wired before the postback
    /// events are raised.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
    }

    // calling import from file and associated events if any
    private void btnImport_Click(object sender, System.EventArgs e)
    {
        // The flag was read by this request's Page_Load. If another import started in between, the
        // button does nothing.
        if (strIMPORTINGPROCESS == "0")
        {
            // The AltaTec worker is created with today's date and used for every import step
            // below.
            AltaTec.AltaTecClass zyl = new AltaTec.AltaTecClass(System.DateTime.Today);
            CLImport.FileAddToDB flDB = new CLImport.FileAddToDB();
            CLImport.FileImport flIMP = new CLImport.FileImport();
            DataTable dt = new DataTable();
            // The connection stays open through the settings reads and the differential steps
            // until the old-import branch or the finally closes it.
            conn.Open();
            // The lock is taken before any setting is read. Every path after this point must set
            // it back to '0': the end of the try block and the catch both do, so a failure while
            // reading the settings releases it too.
            OdbcCommand UpdateProcessStarted = new OdbcCommand("UPDATE SETTINGS SET NAME='1' where id='IMPORTINGPROCESS'", conn);
            UpdateProcessStarted.ExecuteNonQuery();
            try
            {
                // Each folder path gets a backslash appended unless its last character is a double
                // quote, e.g. "D:\Diff" becomes "D:\Diff\". An empty value makes Substring throw,
                // which goes to the catch and releases the lock.
                OdbcCommand PeriodRejected = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedOldPath'", conn);
                Object objOfficialAddress = PeriodRejected.ExecuteScalar();
                if ((objOfficialAddress != null) && (objOfficialAddress != DBNull.Value))
                {
                    PeriodRejectedOldPath = objOfficialAddress.ToString();
                    if (PeriodRejectedOldPath.Substring(PeriodRejectedOldPath.Length - 1, 1) != @"""")
                    {
                        PeriodRejectedOldPath = PeriodRejectedOldPath + @"\";
                    }
                }
                PeriodRejected = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedDiffPath'", conn);
                objOfficialAddress = PeriodRejected.ExecuteScalar();
                if ((objOfficialAddress != null) && (objOfficialAddress != DBNull.Value))
                {
                    PeriodRejectedDiffPath = objOfficialAddress.ToString();
                    if (PeriodRejectedDiffPath.Substring(PeriodRejectedDiffPath.Length - 1, 1) != @"""")
                    {
                        PeriodRejectedDiffPath = PeriodRejectedDiffPath + @"\";
                    }
                }

                OdbcCommand WHOLEFILEBACKUPPATH = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'WholeFileBackupPath'", conn);
                objOfficialAddress = WHOLEFILEBACKUPPATH.ExecuteScalar();
                if ((objOfficialAddress != null) && (objOfficialAddress != DBNull.Value))
                {
                    WHOLEFILEFOLDERPATH = objOfficialAddress.ToString();
                    if (WHOLEFILEFOLDERPATH.Substring(WHOLEFILEFOLDERPATH.Length - 1, 1) != @"""")
                    {
                        WHOLEFILEFOLDERPATH = WHOLEFILEFOLDERPATH + @"\";
                    }
                }

                // The alias is read again here, so the file patterns below use the current setting
                // and not a value left from an earlier request.
                OdbcCommand SelecCompanyAlias = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
                Object objCompanyAlias = SelecCompanyAlias.ExecuteScalar();
                if ((objCompanyAlias != null) && (objCompanyAlias != DBNull.Value))
                {
                    COMPANYALIAS = objCompanyAlias.ToString();
                }

                // Holds the result of the differential import and decides whether the success or
                // the failure message is shown.
                bool isNewFilePresent = false;
                // Selected letter is at the end of distributorID+Erpcode
                if (ddlDistributor.SelectedValue.ToString().Substring(15) != "")
                {
                    // Get ID from ERPCODE
                    string dist_Id = "";
                    // The same split as in the dropdown query: the text after character 15 is the
                    // ERP code and is used for the lookup and the file patterns.
                    string strDistId = ddlDistributor.SelectedValue.ToString();
                    string strErpCode = strDistId.Substring(15);
                    // If no distributor has this ERP code, dist_Id stays empty and the next calls
                    // receive just "AD_" and "PR_".
                    OdbcCommand SelecCompanyAliasfrIDbERP = new OdbcCommand("SELECT cast(distributorid as int) FROM Pdistributor WHERE ERPCode = ?", conn);
                    SelecCompanyAliasfrIDbERP.Parameters.AddWithValue("@ERPCode", strErpCode);
                    Object objdistID = SelecCompanyAliasfrIDbERP.ExecuteScalar();
                    if ((objdistID != null) && (objdistID != DBNull.Value))
                    {
                        dist_Id = objdistID.ToString();
                    }
                    flDB.WriteToLogFile("Import Start Time (NEW) For " + ddlDistributor.SelectedItem.ToString(), DateTime.Now.ToString());
                    // The AD_ call comes first and the PR_ call second, and both finish before any
                    // file in the folders is read.
                    zyl.ImportINFile(strConnString, "AD_" + dist_Id, "");

                    zyl.ImportINFile(strConnString, "PR_" + dist_Id, "");

                    flDB.WriteToLogFile("Import Masters Completed " + ddlDistributor.SelectedItem.ToString(), DateTime.Now.ToString());
                    DirectoryInfo selectedDirectory = new DirectoryInfo(PeriodRejectedDiffPath);
                    // Only files in the top folder for this alias and ERP code match, e.g.
                    // "XYZ_ERP7_*.*" finds "XYZ_ERP7_SALES.csv".
                    FileInfo[] FileList = selectedDirectory.GetFiles(COMPANYALIAS + "_" + strErpCode + "_*.*", SearchOption.TopDirectoryOnly);
                    // Check if any file exists and total size is greater than 0
                    if (FileList.Length > 0)
                    {
                        // The sizes are summed so one decision covers all files: any non-zero
                        // total goes to the import, and a total of zero moves them away.
                        long soureceFileSize = 0;
                        for (int intfile = 0; intfile < FileList.Length; intfile++)
                        {
                            FileInfo fileinfo = FileList[intfile];
                            soureceFileSize = soureceFileSize + fileinfo.Length;
                        }
                        if (soureceFileSize > 0)
                        {
                            // The worker's boolean result decides the message. A thrown exception
                            // goes to the catch instead.
                            isNewFilePresent = zyl.ImportSplittedFilesOldDeleteInsert(strErpCode, "");

                            if (isNewFilePresent)
                            {
                                lblMessage.Text = "Import Data For " + ddlDistributor.SelectedItem.ToString() + " Distributor with Differential Import Completed";
                                lblMessage.ForeColor = System.Drawing.Color.Green;
                            }
                            else
                            {
                                lblMessage.Text = "Import Data For " + ddlDistributor.SelectedItem.ToString() + " Distributor with Differential Import Failed";
                                lblMessage.ForeColor = System.Drawing.Color.Red;
                            }
                        }
                        else
                        {
                            // Each zero-length file is copied over any file of the same name in
                            // the whole-file folder and then deleted. It will not be listed or
                            // imported again.
                            for (int intfile = 0; intfile < FileList.Length; intfile++)
                            {
                                System.IO.File.Copy(PeriodRejectedDiffPath + "/" + FileList[intfile].Name, WHOLEFILEFOLDERPATH + "/" + FileList[intfile].Name, true);
                                System.IO.File.Delete(PeriodRejectedDiffPath + "/" + FileList[intfile].Name);
                            }
                            lblMessage.Text = "0 KB Files, Can Not Import Data For " + ddlDistributor.SelectedItem.ToString() + " Distributor with Differential";
                            lblMessage.ForeColor = System.Drawing.Color.Red;
                        }
                    }

                    // The old folder is checked whatever the differential step did, so one click
                    // can run both imports.
                    selectedDirectory = new DirectoryInfo(PeriodRejectedOldPath);
                    FileList = selectedDirectory.GetFiles(COMPANYALIAS + "_" + strErpCode + "_*.*", SearchOption.TopDirectoryOnly);

                    if (FileList.Length > 0)
                    {
                        // This is a static field, so the folder is set for every AltaTecClass user
                        // in the process and must be assigned before ImportADFile_New runs.
                        AltaTec.AltaTecClass.strFolderPath = PeriodRejectedOldPath;
                        DateTime dt1 = new DateTime();
                        dt1 = DateTime.Today.Date;
                        // This call receives the first 15 characters of the dropdown value as the
                        // distributor id, the ERP code and today's date with no time part.
                        zyl.ImportADFile_New(ConfigurationSettings.AppSettings["connectionstring"], strDistId.Substring(0, 15), strErpCode, dt1);

                        flDB.WriteToLogFile("--------Import Linking from UI Start-------", DateTime.Now.ToString());
                        // The linking step runs after the old-file import, between the two log
                        // lines that mark it.
                        zyl.PostDataDeleteInsert();
                        flDB.WriteToLogFile("--------Import Linking from UI End-------", DateTime.Now.ToString());
                        string strSQL = "";

                        // Opened only when closed, so this works whatever state the earlier steps
                        // left the connection in.
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        // Counts SQL Server procedures (type P, or PC for CLR) with this name. The
                        // procedure is called only if it exists.
                        strSQL = "SELECT count(*) FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[prUpdateCustomerItemHasTransactionFlag]') AND type in (N'P', N'PC')";
                        OdbcCommand Cmd_CheckProcedurePresent = new OdbcCommand(strSQL, conn);
                        int ProcedurePresent = Convert.ToInt32(Cmd_CheckProcedurePresent.ExecuteScalar());
                        if (ProcedurePresent > 0)
                        {
                            // A failure here is logged and swallowed, so the old import still
                            // reports completion and the lock is still released.
                            try
                            {
                                strSQL = "exec prUpdateCustomerItemHasTransactionFlag";
                                OdbcCommand Mycmnd = new OdbcCommand(strSQL, conn);
                                Mycmnd.CommandTimeout = 0;
                                Mycmnd.ExecuteNonQuery();
                                exp.WriteToLog("Completed Updating Has Transaction Flag ", DateTime.Now.ToString());
                            }
                            catch (Exception Ex)
                            {
                                exp.WriteToLog("WinAltaTec:StartProcess(),Error while executing prUpdateCustomerItemHasTransactionFlag procedure, Error:" + Ex.Message, DateTime.Now.ToString());
                            }
                        }
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }

                        // This replaces any message from the differential step, so when both
                        // folders had files only the old-import result is shown.
                        lblMessage.Text = "Import Data For " + ddlDistributor.SelectedItem.ToString() + " Distributor with Old Import Completed";
                    }

                    flDB.WriteToLogFile("Import End Time (NEW) " + ddlDistributor.SelectedItem.ToString(), DateTime.Now.ToString());
                    // Refreshes both grids after the import. This swaps conn for a new, closed
                    // connection, which is why it is reopened below.
                    listOfDistributors();

                }
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                // Releases the lock set at the start. It runs only when the whole try succeeds.
                UpdateProcessStarted = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTINGPROCESS'", conn);
                UpdateProcessStarted.ExecuteNonQuery();
            }
            catch (Exception Ex)
            {
                // The catch runs after any failure, including one inside listOfDistributors that
                // left conn closed, so it reopens before clearing the flag.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                UpdateProcessStarted = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTINGPROCESS'", conn);
                UpdateProcessStarted.ExecuteNonQuery();
                lblMessage.Text = "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + ".";
                // Message and stack trace go to the import log, and the user sees only the generic
                // error text.
                flDB.WriteToLogFile("btnImport_Click", Ex.Message + Ex.StackTrace);
               
            }
            finally
            {
                // Closes whichever connection object conn holds by now, which may be the one
                // created inside listOfDistributors.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }

            // Logged after the finally, once per click that passed the lock check, whether the
            // import succeeded or failed.
            flDB.WriteToLogFile("-------------Import One Distributor End Time-----------", DateTime.Now.ToString());
        }
    }

    /* concatenates datatable for error list*/
    private void CopyToDatatable(DataTable dtData)
    {
        // check if existing error list is empty
        if (dtErrorList.Rows.Count == 0)
        {
            // existing one is blank, so assign new one to master table
            dtErrorList = dtData;
        }
        else
        {
            // if not blank, copy the part of the table
            foreach (DataRow dr in dtData.Rows)
            {
                // Rows are copied by value through ItemArray, so dtData's columns must line up by
                // position with dtErrorList. When dtErrorList is empty, the incoming table object
                // itself is adopted.
                dtErrorList.Rows.Add(dr.ItemArray);
            }
        }
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {

    }

    // bind the listing of distributors with pending import files
    private void listOfDistributors()
    {
        // Builds two grids. The differential grid has one row per known distributor whose files
        // are in the differential folder and pass the file-type rule. The old grid has one row per
        // known distributor with files in the old folder.
        try
        {
            // A new connection is created on every call and stored in the shared field, replacing
            // the one the caller was using.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcCommand OdbcCmd = null;

            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            strQuery = "SELECT top 1 Name from dbo.SETTINGS where id='COMPANYALIAS' ";
            OdbcCmd = new OdbcCommand(strQuery, conn);
            // Convert.ToString turns a missing row into "", so the patterns become "_*.*" and the
            // like instead of throwing.
            COMPANYALIAS = Convert.ToString(OdbcCmd.ExecuteScalar());
            conn.Close();

            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            strQuery = "SELECT top 1 Name from dbo.SETTINGS where id='EXCLUDEFILES' ";
            OdbcCmd = new OdbcCommand(strQuery, conn);
            // Comma-separated file types to ignore when checking which types a distributor must
            // send.
            String strExcludeFiles = Convert.ToString(OdbcCmd.ExecuteScalar());
            conn.Close();

            OdbcCmd = new OdbcCommand("SELECT NAME FROM  dbo.SETTINGS WHERE ID = 'PeriodRejectedDiffPath'", conn);
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            // Paths are used here as stored, with no trailing backslash added, since DirectoryInfo
            // accepts either form.
            PeriodRejectedDiffPath = Convert.ToString(OdbcCmd.ExecuteScalar());
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

            OdbcCmd = new OdbcCommand("SELECT NAME FROM  dbo.SETTINGS WHERE ID = 'PeriodRejectedOldPath'", conn);
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            PeriodRejectedOldPath = Convert.ToString(OdbcCmd.ExecuteScalar());
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

            // The old-folder grid is built inside this block too, so an empty differential path
            // leaves both grids unbound.
            if (!String.IsNullOrEmpty(PeriodRejectedDiffPath))
            {
                DirectoryInfo selectedDirectory = new DirectoryInfo(PeriodRejectedDiffPath);

                // Distinct ERP codes, in the order they are first found, each looked up once
                // below.
                List<string> DistErpCodeList = new List<string>();
                DataTable dtDiffer = new DataTable();
                dtDiffer.Columns.Add("DistributorId", typeof(string));
                dtDiffer.Columns.Add("Name", typeof(string));
                dtDiffer.Columns.Add("ErpCode", typeof(string));
                dtDiffer.Columns.Add("NoOfFiles", typeof(int));
                dtDiffer.Columns.Add("FileName(FileSize)", typeof(string));
                dtDiffer.Columns.Add("DiffCutOffDate", typeof(string));
                FileInfo[] FileList = selectedDirectory.GetFiles(COMPANYALIAS + "_*.*", SearchOption.TopDirectoryOnly);
                foreach (FileInfo logFile in FileList)
                {
                    {
                        if (logFile.Name != "schema.ini" && logFile.Name.Contains("_"))
                        {
                            // Names are split as alias_ERP_TYPE.ext. For "XYZ_ERP7_SALES.csv", the
                            // text before the dot is "XYZ_ERP7_SALES" and the part after its last
                            // "_" is "SALES". The text before the last "_" is "XYZ_ERP7", giving
                            // ERP code "ERP7".
                            string fileExtn = logFile.Name.ToString().Substring(0, logFile.Name.IndexOf('.'));
                            fileExtn = fileExtn.Substring(logFile.Name.LastIndexOf('_') + 1);
                            string strErpCode = logFile.Name.ToString().Substring(0, logFile.Name.LastIndexOf('_'));
                            strErpCode = strErpCode.Substring(strErpCode.LastIndexOf('_') + 1);
                            // Several files for one distributor add the ERP code only once.
                            if (!DistErpCodeList.Contains(strErpCode))
                            {
                                DistErpCodeList.Add(strErpCode);
                            }
                        }
                    }
                }
                foreach (string distErpCode in DistErpCodeList)
                {
                    string distID = string.Empty;
                    string distName = string.Empty;
                    OdbcCmd = new OdbcCommand("SELECT DistributorId,Distributor from dbo.PDistributor where ERPCode=?", conn);
                    OdbcCmd.Parameters.AddWithValue("@ERPCode", distErpCode);
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    OdbcDataReader Dr = OdbcCmd.ExecuteReader();
                    // If several distributors share an ERP code, the last row read wins.
                    while (Dr.Read())
                    {
                        distID = Convert.ToString(Dr["DistributorId"]);
                        distName = Convert.ToString(Dr["Distributor"]);
                    }
                    Dr.Close();
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    // ERP codes with no matching distributor are left out of the grid.
                    if (!string.IsNullOrEmpty(distID))
                    {
                        string diffCutDate = string.Empty;
                        string filesequence = string.Empty;
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        OdbcCmd = new OdbcCommand("select filesequence,diffCutOffDate from dbo.DistributorFileTypeSettings where DistributorId=?", conn);
                        OdbcCmd.Parameters.AddWithValue("@DistributorId", distID);
                        Dr = OdbcCmd.ExecuteReader();
                        // With more than one settings row, the values from the last row read are
                        // kept.
                        while (Dr.Read())
                        {
                            diffCutDate = Convert.ToString(Dr["diffCutOffDate"]);
                            filesequence = Convert.ToString(Dr["filesequence"]);
                        }
                        Dr.Close();
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        // A distributor with no file sequence configured is left out of the grid.
                        if (!String.IsNullOrEmpty(filesequence))
                        {
                            // An empty EXCLUDEFILES value splits into one empty string, so the
                            // loop runs but removes nothing real. Remove drops only the first
                            // match of each excluded type.
                            List<string> excludeFileList = new List<string>(strExcludeFiles.Split(','));
                            List<string> fileTypeList = new List<string>(filesequence.Split(','));
                            if (excludeFileList.Count > 0 && fileTypeList.Count > 0)
                            {
                                foreach (string exl in excludeFileList)
                                {
                                    if (fileTypeList.Contains(exl))
                                    {
                                        fileTypeList.Remove(exl);
                                    }
                                }
                            }
                            if (fileTypeList.Count > 0)
                            {
                                int totalFileCount = 0;
                                int totalFileUploadedCount = 0;
                                string strFilesList = string.Empty;
                                // Lists only this distributor's files. totalFileCount counts every
                                // file, and totalFileUploadedCount counts those whose type is
                                // still required.
                                foreach (FileInfo logFile in selectedDirectory.GetFiles(COMPANYALIAS + "_" + distErpCode + "_*.*", SearchOption.TopDirectoryOnly))
                                {
                                    {
                                        if (logFile.Name != "schema.ini" && logFile.Name.Contains("_"))
                                        {
                                            string fileSize = string.Empty;
                                            string fileExtn = logFile.Name.ToString().Substring(0, logFile.Name.IndexOf('.'));
                                            fileExtn = fileExtn.Substring(logFile.Name.LastIndexOf('_') + 1);
                                            double length = logFile.Length;
                                            fileSize = GetFileSize(length);
                                            // Builds the display text as "name(size), name(size)".
                                            // The separator is added only after the first file.
                                            strFilesList = strFilesList + (totalFileCount > 0 ? ", " : "") + Convert.ToString(logFile.Name) + "(" + fileSize + ")";
                                            totalFileCount++;
                                            if (fileTypeList.Contains(fileExtn))
                                            {
                                                totalFileUploadedCount++;
                                            }
                                        }
                                    }
                                }
                                // With a cut-off date any file is enough. Without one, every file
                                // must be a required type and the counts must match. For sequence
                                // "SALES,STOCK,CUST" with CUST excluded, files SALES and STOCK
                                // give 2, 2 and 2, so a row marked "NOT SET" is added. SALES alone
                                // gives 1 against 2 required and is skipped.
                                if (totalFileCount > 0)
                                {
                                    if (!string.IsNullOrEmpty(diffCutDate))
                                    {
                                        dtDiffer.Rows.Add(distID, distName, distErpCode, totalFileCount, strFilesList, diffCutDate);
                                    }
                                    else
                                    {
                                        if (totalFileCount == totalFileUploadedCount && fileTypeList.Count == totalFileCount)
                                        {
                                            dtDiffer.Rows.Add(distID, distName, distErpCode, totalFileCount, strFilesList, "NOT SET");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The table is created above and is never null. The button is only enabled here,
                // never disabled, so it keeps its markup state when there are no rows.
                if (dtDiffer != null)
                {
                    dgIssueGrid.DataSource = dtDiffer;
                    dgIssueGrid.DataBind();
                    if (dtDiffer.Rows.Count > 0)
                    {
                        btnImport.Enabled = true;
                    }
                }

                if (!String.IsNullOrEmpty(PeriodRejectedOldPath))
                {
                    DirectoryInfo selectedOldDirectory = new DirectoryInfo(PeriodRejectedOldPath);

                    List<string> oldDistErpCodeList = new List<string>();
                    DataTable dtOld = new DataTable();
                    dtOld.Columns.Add("DistributorId", typeof(string));
                    dtOld.Columns.Add("Name", typeof(string));
                    dtOld.Columns.Add("ErpCode", typeof(string));
                    // The same alias pattern and name parsing as the differential scan. No
                    // file-type or cut-off check applies, so one known ERP code is enough for a
                    // row.
                    FileInfo[] oldFileList = selectedOldDirectory.GetFiles(COMPANYALIAS + "_*.*", SearchOption.TopDirectoryOnly);
                    foreach (FileInfo logFile in oldFileList)
                    {
                        {
                            if (logFile.Name != "schema.ini" && logFile.Name.Contains("_"))
                            {
                                string fileExtn = logFile.Name.ToString().Substring(0, logFile.Name.IndexOf('.'));
                                fileExtn = fileExtn.Substring(logFile.Name.LastIndexOf('_') + 1);
                                string strErpCode = logFile.Name.ToString().Substring(0, logFile.Name.LastIndexOf('_'));
                                strErpCode = strErpCode.Substring(strErpCode.LastIndexOf('_') + 1);
                                if (!oldDistErpCodeList.Contains(strErpCode))
                                {
                                    oldDistErpCodeList.Add(strErpCode);
                                }
                            }
                        }
                    }
                    foreach (string oldDistErpCode in oldDistErpCodeList)
                    {
                        string distID = string.Empty;
                        string distName = string.Empty;
                        OdbcCmd = new OdbcCommand("SELECT DistributorId,Distributor from dbo.PDistributor where ERPCode=?", conn);
                        OdbcCmd.Parameters.AddWithValue("@ERPCode", oldDistErpCode);
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        OdbcDataReader Dr = OdbcCmd.ExecuteReader();
                        // If the ERP code matches several distributors, the last row read gives
                        // the id and name.
                        while (Dr.Read())
                        {
                            distID = Convert.ToString(Dr["DistributorId"]);
                            distName = Convert.ToString(Dr["Distributor"]);
                        }
                        Dr.Close();
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        if (!String.IsNullOrEmpty(distID))
                        {
                            dtOld.Rows.Add(distID, distName, oldDistErpCode);
                        }
                    }

                    if (dtOld != null)
                    {
                        dgIssueGridOld.DataSource = dtOld;
                        dgIssueGridOld.DataBind();
                        // Either grid having rows is enough to enable the import button.
                        if (dtOld.Rows.Count > 0)
                        {
                            btnImport.Enabled = true;
                        }
                    }
                }
            }
        }
        catch (OdbcException OdEx)
        {
            // Only ODBC errors are logged. Other errors, such as a file name with no dot or "_" in
            // the expected places, reach the caller and, during an import, its catch.
            exp.WriteToLog("ImportOneDistributorDifferential.aspx.cs:In Page_Load Function listOfDistributors", OdEx.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Uses binary units of 1024. 500 gives "500 Bytes", 1536 gives "1.5 KB" and 1048576 gives "1
    /// MB". Zero or a negative count keeps "0 Bytes". The "##.##" format keeps at most two decimals
    /// and drops trailing zeros.
    /// </summary>
    string GetFileSize(double byteCount)
    {
        string size = "0 Bytes";
        if (byteCount >= 1073741824.0)
            size = String.Format("{0:##.##}", byteCount / 1073741824.0) + " GB";
        else if (byteCount >= 1048576.0)
            size = String.Format("{0:##.##}", byteCount / 1048576.0) + " MB";
        else if (byteCount >= 1024.0)
            size = String.Format("{0:##.##}", byteCount / 1024.0) + " KB";
        else if (byteCount > 0 && byteCount < 1024.0)
            size = byteCount.ToString() + " Bytes";

        return size;
    }
    #endregion
}
