/*
 * Lets a user run the import for one distributor that is set up for differential import. Page_Load
 * reads the IMPORTINGPROCESS flag from SETTINGS on every request. Only when that flag is "0" does
 * the first request fill the distributor drop-down and call listOfDistributors, which scans the
 * differential and old folders and binds two grids of distributors with files waiting.
 * btnImport_Click depends on the same flag. It sets the flag to "1", runs the master imports, the
 * differential import and the old delete-insert posting through AltaTecClass, and then sets the
 * flag back to "0". The methods share the conn field and the path and alias fields, and each call
 * to listOfDistributors replaces conn with a new connection object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using AltaTec;
using CLImport;

/// <summary>
/// Page to import only One Distributor.
/// </summary>
public partial class ImportOneDistributorDifferential : System.Web.UI.Page
{
    /// <summary>
    /// Supplies display label names; here it gives the distributor label used for the caption and
    /// the drop-down placeholder.
    /// </summary>
    GenClass dtGen = new GenClass();

    string strLoginId;
    string strQuery = "";
    /// <summary>
    /// Shared by every method of the page and opened and closed around each use rather than held
    /// open. listOfDistributors assigns a new connection object, so any code that runs after it
    /// works on that new, closed connection.
    /// </summary>
    OdbcConnection conn;
    Export exp = new Export();
    string strConnString = "";
    /// <summary>
    /// Filled only through CopyToDatatable and starts with no columns.
    /// </summary>
    DataTable dtErrorList = new DataTable();
    /// <summary>
    /// These folder fields are filled from SETTINGS twice. btnImport_Click adds a trailing
    /// separator under the last-character check. listOfDistributors stores the values exactly as
    /// they are in SETTINGS.
    /// </summary>
    string PeriodRejectedOldPath = "";
    string PeriodRejectedDiffPath = "";
    string COMPANYALIAS = "";
    /// <summary>
    /// Set by Page_Load on each request. If SETTINGS has no IMPORTINGPROCESS row it stays empty,
    /// and that counts as busy because both Page_Load and btnImport_Click proceed only on "0".
    /// </summary>
    string strIMPORTINGPROCESS = "";
    string WHOLEFILEFOLDERPATH="";
    /// <summary>
    /// Runs on every request, including the postback that fires btnImport_Click. The flag read here
    /// is therefore what the click handler checks later in the same request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        strLoginId = (string)Session["LoginId"];
        Session["ErrorLocation"] = "Error in ImportOneDistributor.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the ddlDistributor dropdownlist";
        try
        {
            strConnString = ConfigurationSettings.AppSettings["ConnectionString"];

            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            // ExecuteScalar returns null when no row matches, and DBNull when the column is null.
            // Both leave strIMPORTINGPROCESS empty.
            OdbcCommand cmd = new OdbcCommand(@"SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTINGPROCESS'", conn);
            object PeriodRejectedObj = cmd.ExecuteScalar();
            if (PeriodRejectedObj != null && PeriodRejectedObj != DBNull.Value)
            {
                strIMPORTINGPROCESS = PeriodRejectedObj.ToString();
            }
            conn.Close();




            // Any value other than "0", a missing row included, shows the busy message in red and
            // leaves the drop-down and grids unbound.
            if (strIMPORTINGPROCESS == "0")
            {

                if (!IsPostBack)
                {
                    lblDistributor.Text = "Select " + dtGen.getLabelName("DISTRIBUTOR");

                    conn.Open();
                    string strUserAreaId = (string)Session["UserAreaID"];

                    // Each item's value joins DISTRIBUTORID and ERPCODE into one string, and
                    // btnImport_Click later splits it at character 15. Only active distributors
                    // flagged for differential import are listed. The area filter keeps a
                    // distributor when its area's AreaParentId contains one of the user's mapped
                    // area ids as a substring.
                    strQuery = "SELECT PDISTRIBUTOR.DISTRIBUTORID+ERPCODE as ID, DISTRIBUTOR+'('+ERPCODE+')' as NAME FROM PDISTRIBUTOR,DistributorFileTypeSettings WHERE ISACTIVE = 1 and pdistributor.distributorid=DistributorFileTypeSettings.distributorid and DistributorFileTypeSettings.IsDifferentialImport='true' and pdistributor.areaid in (select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR ";



                    OdbcDataAdapter da = new OdbcDataAdapter(strQuery, conn);
                    // ODBC binds parameters by position to the ?, so the name given here is not
                    // used. A missing login id is sent as DBNull, and then no UserAreaMapping row
                    // can match.
                    da.SelectCommand.Parameters.AddWithValue("@UserId", (object)strLoginId ?? DBNull.Value);
                    DataSet dstemp = new DataSet();
                    // A timeout of 0 lets the query run without a time limit.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(dstemp, "DISTRIBUTORMASTER");
                    conn.Close();

                    ddlDistributor.DataSource = dstemp;
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    Session["ErrorPosition"] = "After binding of the ddlDistributor dropdownlist";
                    // The placeholder item is the label text with its last two characters removed.
                    // It is inserted after binding so that it sits at index 0.
                    ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    ddlDistributor.Visible = true;
                    lblDistributor.Visible = true;
                    // The file grids are built only on the first request, so a plain postback
                    // keeps the grid contents from view state.
                    listOfDistributors();
                }
            }
            else
            {
                lblMessage.Text = "Importing Running, Can not import files now ";
                lblMessage.ForeColor = Color.Red;
                lblMessage.Font.Size = 10;
            }



        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ImportOneDistributor.aspx.cs:In Page_Load Function", ex.ToString());
        }
        finally
        {
            // Reached even when the flag read fails, so the connection is never left open by this
            // method.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }


    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
    }
    #endregion
    /// <summary>
    /// Does nothing unless Page_Load found the flag at "0" in this same request. It takes the lock
    /// by writing "1", reads folder and alias settings, and imports masters. It then imports the
    /// differential files for the chosen distributor and posts its old-folder files. The messages
    /// written to lblMessage tell the user which of these steps ran and how they ended.
    /// </summary>
    private void btnImport_Click(object sender, System.EventArgs e)
    {
        if (strIMPORTINGPROCESS == "0")
        {
            AltaTec.AltaTecClass objFile = new AltaTec.AltaTecClass(System.DateTime.Today);
            CLImport.FileAddToDB updFile = new CLImport.FileAddToDB();
            CLImport.FileImport wt = new CLImport.FileImport();

            DataTable dtOldDiff = new DataTable();

            // This is the connection Page_Load created. Page_Load closed it in its finally block,
            // so it is opened again here.
            conn.Open();
            // The lock is taken before any work. Every path through the try below, the settings
            // reads included, resets it to "0".
            OdbcCommand cmd = new OdbcCommand(@"UPDATE SETTINGS SET NAME='1' where id='IMPORTINGPROCESS'", conn);
            cmd.ExecuteNonQuery();
            try
            {

                // If a path setting is present but empty, Substring(-1) throws. The catch then
                // resets the lock and reports an error.
                cmd = new OdbcCommand(@"SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedOldPath'", conn);
                object PeriodRejectedObj = cmd.ExecuteScalar();
                if (PeriodRejectedObj != null && PeriodRejectedObj != DBNull.Value)
                {
                    PeriodRejectedOldPath = PeriodRejectedObj.ToString();
                    if (PeriodRejectedOldPath.Substring(PeriodRejectedOldPath.Length - 1, 1) != "\"")
                    {
                        PeriodRejectedOldPath = PeriodRejectedOldPath + "\\";
                    }
                }
                cmd = new OdbcCommand(@"SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedDiffPath'", conn);
                PeriodRejectedObj = cmd.ExecuteScalar();
                if (PeriodRejectedObj != null && PeriodRejectedObj != DBNull.Value)
                {
                    PeriodRejectedDiffPath = PeriodRejectedObj.ToString();
                    if (PeriodRejectedDiffPath.Substring(PeriodRejectedDiffPath.Length - 1, 1) != "\"")
                    {
                        PeriodRejectedDiffPath = PeriodRejectedDiffPath + "\\";
                    }
                }
                cmd = new OdbcCommand(@"SELECT NAME FROM SETTINGS WHERE ID = 'WholeFileBackupPath'", conn);
                PeriodRejectedObj = cmd.ExecuteScalar();
                if (PeriodRejectedObj != null && PeriodRejectedObj != DBNull.Value)
                {
                    WHOLEFILEFOLDERPATH = PeriodRejectedObj.ToString();
                    if (WHOLEFILEFOLDERPATH.Substring(WHOLEFILEFOLDERPATH.Length - 1, 1) != "\"")
                    {
                        WHOLEFILEFOLDERPATH = WHOLEFILEFOLDERPATH + "\\";
                    }
                }
                // Used without a separator as the file-name prefix in every folder search below.
                cmd = new OdbcCommand(@"SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
                PeriodRejectedObj = cmd.ExecuteScalar();
                if (PeriodRejectedObj != null && PeriodRejectedObj != DBNull.Value)
                {
                    COMPANYALIAS = PeriodRejectedObj.ToString();

                }

                Boolean success = false;

                // The drop-down value is split at character 15: the rest is treated as the ERP
                // code. For a value "000000000000042D001", the ERP code is "D001" and the first 15
                // characters are passed on as the distributor part.
                if (ddlDistributor.SelectedValue.ToString().Substring(15) != "")
                {
                    string strDistributorId = "";
                    string DisId = ddlDistributor.SelectedValue.ToString().ToString();
                    string strErpCode = DisId.Substring(15);

                    // Resolves the ERP code to the numeric distributor id. If no row matches,
                    // strDistributorId stays empty and the master imports receive just "AD_" and
                    // "PR_".
                    cmd = new OdbcCommand("SELECT cast(distributorid as int) FROM Pdistributor WHERE ERPCode = ?", conn);
                    cmd.Parameters.AddWithValue("@ERPCode", strErpCode);
                    PeriodRejectedObj = cmd.ExecuteScalar();
                    if (PeriodRejectedObj != null && PeriodRejectedObj != DBNull.Value)
                    {
                        strDistributorId = PeriodRejectedObj.ToString();

                    }

                    updFile.WriteToLogFile("Import Start Time (NEW) For " + ddlDistributor.SelectedItem.ToString(), System.DateTime.Now.ToString());
                    // Import Masters
                    objFile.ImportINFile(strConnString, "AD_" + strDistributorId, "");
                    objFile.ImportINFile(strConnString, "PR_" + strDistributorId, "");
                    updFile.WriteToLogFile("Import Masters Completed " + ddlDistributor.SelectedItem.ToString(), System.DateTime.Now.ToString());
                    //Differential Import
                    DirectoryInfo di = new DirectoryInfo(PeriodRejectedDiffPath);
                    // Only the top level of the differential folder is searched. With alias "XYZ"
                    // and ERP code "D001", the pattern "XYZ_D001_*.*" matches files such as
                    // XYZ_D001_SALES.csv.
                    FileInfo[] diSelectedFiles = di.GetFiles(COMPANYALIAS + "_" + strErpCode + "_*.*", SearchOption.TopDirectoryOnly);
                    if (diSelectedFiles.Length > 0)
                    {
                        // Sizes are summed in a long, so the total cannot overflow for any
                        // realistic number of files.
                        long filesSize = 0;

                        for (int i = 0; i < diSelectedFiles.Length; i++)
                        {
                            FileInfo fi = diSelectedFiles[i];
                            filesSize = filesSize + fi.Length;
                        }
                        // If even one file has content, the whole set goes to
                        // ImportSplittedFilesOldDeleteInsert, and its boolean result chooses the
                        // green or red message.
                        if (filesSize > 0)
                        {
                            success = objFile.ImportSplittedFilesOldDeleteInsert(strErpCode, "");
                            if (success)
                            {
                                lblMessage.Text = "Import Data For " + ddlDistributor.SelectedItem.ToString() + " Distributor with Differential Import Completed";
                                lblMessage.ForeColor = Color.Green;
                            }
                            else
                            {
                                lblMessage.Text = "Import Data For " + ddlDistributor.SelectedItem.ToString() + " Distributor with Differential Import Failed";
                                lblMessage.ForeColor = Color.Red;
                            }
                        }
                        else
                        {
                            // When every matched file is 0 bytes, each one is copied to the
                            // whole-file backup folder, overwriting any file of the same name
                            // there, and then deleted. Together this moves them out of the
                            // differential folder.
                            for (int i = 0; i < diSelectedFiles.Length; i++)
                            {
                                File.Copy(PeriodRejectedDiffPath + @"/" + diSelectedFiles[i].Name, WHOLEFILEFOLDERPATH + @"/" + diSelectedFiles[i].Name, true);
                                File.Delete(PeriodRejectedDiffPath + @"/" + diSelectedFiles[i].Name);
                            }
                            lblMessage.Text = "0 KB Files, Can Not Import Data For " + ddlDistributor.SelectedItem.ToString() + " Distributor with Differential";
                            lblMessage.ForeColor = Color.Red;
                        }
                    }

                    //OLD Files Delete Insert Posting
                    di = new DirectoryInfo(PeriodRejectedOldPath);
                    // The old-folder posting runs whether or not differential files were found or
                    // imported successfully.
                    FileInfo[] diSelectedFiles1 = di.GetFiles(COMPANYALIAS + "_" + strErpCode + "_*.*", SearchOption.TopDirectoryOnly);
                    if (diSelectedFiles1.Length > 0)
                    {
                        // This static path is shared by every AltaTecClass user in the
                        // process, so it has to be set before ImportADFile_New.
                        AltaTec.AltaTecClass.strFolderPath = PeriodRejectedOldPath;
                        DateTime dt;
                        dt = System.DateTime.Today.Date;
                        // The first 15 characters of the drop-down value go in as the distributor
                        // part, next to the ERP code and today's date without time.
                        objFile.ImportADFile_New(ConfigurationSettings.AppSettings["connectionstring"], DisId.Substring(0, 15), strErpCode, dt);

                        updFile.WriteToLogFile("--------Import Linking from UI Start-------", System.DateTime.Now.ToString());
                        // Posting runs after ImportADFile_New. The log lines around it mark where
                        // the posting starts and ends.
                        objFile.PostDataDeleteInsert();
                        updFile.WriteToLogFile("--------Import Linking from UI End-------", System.DateTime.Now.ToString());

                        string sqlstrz = "";

                        // Reopened only when closed, so this works whatever state the preceding
                        // library calls left the connection in.
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }

                        // The count from sys.objects, for types P and PC, shows whether the
                        // procedure exists. When it is absent, the flag update is skipped without
                        // an error.
                        sqlstrz = "SELECT count(*) FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[prUpdateCustomerItemHasTransactionFlag]') AND type in (N'P', N'PC')";
                        OdbcCommand cmdflag = new OdbcCommand(sqlstrz, conn);
                        int workingComp = Convert.ToInt32(cmdflag.ExecuteScalar());

                        if (workingComp > 0)
                        {
                            // A failure inside the procedure is logged and swallowed, so the
                            // import still reports "Old Import Completed" below.
                            try
                            {
                                sqlstrz = "exec prUpdateCustomerItemHasTransactionFlag";
                                OdbcCommand cmd4 = new OdbcCommand(sqlstrz, conn);
                                cmd4.CommandTimeout = 0;

                                cmd4.ExecuteNonQuery();
                                exp.WriteToLog("Completed Updating Has Transaction Flag ", System.DateTime.Now.ToString());
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("WinAltaTec:StartProcess(),Error while executing prUpdateCustomerItemHasTransactionFlag procedure, Error:" + ex.Message, System.DateTime.Now.ToString());
                            }
                        }


                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }

                        // Overwrites any differential message written earlier. ForeColor is not
                        // set here, so the text keeps the color of the last message.
                        lblMessage.Text = "Import Data For " + ddlDistributor.SelectedItem.ToString() + " Distributor with Old Import Completed";

                    }


                    updFile.WriteToLogFile("Import End Time (NEW) " + ddlDistributor.SelectedItem.ToString(), System.DateTime.Now.ToString());
                    // Rebuilds both grids after the files have been processed. This replaces conn
                    // with a new, closed connection object.
                    listOfDistributors();
                }

                // Needed because listOfDistributors may have swapped in a closed connection. The
                // flag reset must run on an open connection.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                // Releases the lock so later requests can import again.
                cmd = new OdbcCommand(@"UPDATE SETTINGS SET NAME='0' where id='IMPORTINGPROCESS'", conn);
                cmd.ExecuteNonQuery();


            }
            catch (Exception ex)
            {
                // The exception may come from any step above, so the connection state is checked
                // again before the lock is released.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd = new OdbcCommand(@"UPDATE SETTINGS SET NAME='0' where id='IMPORTINGPROCESS'", conn);
                cmd.ExecuteNonQuery();

                lblMessage.Text = "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + ".";
                // The full stack trace goes only to the log file. The user sees just the
                // distributor name in the error message.
                updFile.WriteToLogFile("btnImport_Click", ex.Message + ex.StackTrace);
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            // Written on both the success and failure paths, after the connection has been closed.
            updFile.WriteToLogFile("-------------Import One Distributor End Time-----------", System.DateTime.Now.ToString());
        }
    }

    /// <summary>
    /// On the first call the passed table itself becomes dtErrorList, by reference. Later calls
    /// append copies of each row's values, which requires the same column layout as that first
    /// table.
    /// </summary>
    private void CopyToDatatable(DataTable dtData)
    {
        if (dtErrorList.Rows.Count == 0)
        {
            dtErrorList = dtData;
        }
        else
        {
            foreach (DataRow dr in dtData.Rows)
            {
                dtErrorList.Rows.Add(dr.ItemArray);
            }
        }
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
    }
    /// <summary>
    /// Reads the company alias, the EXCLUDEFILES list and both folder paths from SETTINGS. It
    /// groups the files in each folder by ERP code and binds one grid for the differential folder
    /// and one for the old folder. It sets btnImport.Enabled to true when either grid has rows and
    /// never sets it to false. Only ODBC errors are caught and logged. Other exceptions, such as a
    /// configured folder that does not exist, leave the method.
    /// </summary>
    private void listOfDistributors()
    {

        try
        {
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcCommand cmd = null;
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            strQuery = "SELECT top 1 Name from dbo.SETTINGS where id='COMPANYALIAS' ";
            cmd = new OdbcCommand(strQuery, conn);

            // A missing setting becomes an empty string. The search pattern is then "_*.*".
            COMPANYALIAS = Convert.ToString(cmd.ExecuteScalar());
            conn.Close();
            if (conn.State == ConnectionState.Closed)
                conn.Open();

            strQuery = "SELECT top 1 Name from dbo.SETTINGS where id='EXCLUDEFILES' ";
            cmd = new OdbcCommand(strQuery, conn);

            OdbcDataReader myReader;
            // EXCLUDEFILES is read as a comma-separated list of file types to drop from each
            // distributor's expected set.
            string excFiles = Convert.ToString(cmd.ExecuteScalar());
            conn.Close();

            cmd = new OdbcCommand(@"SELECT NAME FROM  dbo.SETTINGS WHERE ID = 'PeriodRejectedDiffPath'", conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            PeriodRejectedDiffPath = Convert.ToString(cmd.ExecuteScalar());
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            cmd = new OdbcCommand(@"SELECT NAME FROM  dbo.SETTINGS WHERE ID = 'PeriodRejectedOldPath'", conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            PeriodRejectedOldPath = Convert.ToString(cmd.ExecuteScalar());

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            //Differential Import
            if (!String.IsNullOrEmpty(PeriodRejectedDiffPath))
            {

                DirectoryInfo di = new DirectoryInfo(PeriodRejectedDiffPath);
                DirectoryInfo diasd = new DirectoryInfo(PeriodRejectedDiffPath);

                List<string> fil = new List<string>();

                DataTable dtfiles = new DataTable();
                dtfiles.Columns.Add("DistributorId", typeof(string));
                dtfiles.Columns.Add("Name", typeof(string));
                dtfiles.Columns.Add("ErpCode", typeof(string));
                dtfiles.Columns.Add("NoOfFiles", typeof(int));
                dtfiles.Columns.Add("FileName(FileSize)", typeof(string));
                dtfiles.Columns.Add("DiffCutOffDate", typeof(string));

                // The ERP code is the segment between the last two underscores before the
                // extension. For "XYZ_D001_SALES.csv", cutting at the last '_' gives "XYZ_D001",
                // and the part after its last '_' is "D001". Each code is kept once.
                foreach (FileInfo fi in di.GetFiles(COMPANYALIAS + "_*.*", SearchOption.TopDirectoryOnly))
                {
                    // A name without an underscore would make LastIndexOf return -1 and break the
                    // substring steps, so such names are skipped along with schema.ini.
                    if (fi.Name != "schema.ini" && fi.Name.Contains("_"))
                    {
                        string ss = fi.Name.ToString().Substring(0, fi.Name.IndexOf('.'));
                        ss = ss.Substring(fi.Name.LastIndexOf('_') + 1);
                        string sss = fi.Name.ToString().Substring(0, fi.Name.LastIndexOf('_'));
                        sss = sss.Substring(sss.LastIndexOf('_') + 1);
                        if (!fil.Contains(sss))
                        {
                            fil.Add(sss);
                        }
                    }
                }

                foreach (string fil1 in fil)
                {
                    String DistFilter = string.Empty; // this actually means the Primary Key
                    String DistSeqId = string.Empty;
                    cmd = new OdbcCommand("SELECT DistributorId,Distributor from dbo.PDistributor where ERPCode=?", conn);
                    cmd.Parameters.AddWithValue("@ERPCode", fil1);

                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    myReader = cmd.ExecuteReader();

                    // If several distributors share an ERP code, the last row read wins.
                    while (myReader.Read())
                    {
                        DistFilter = Convert.ToString(myReader["DistributorId"]);
                        DistSeqId = Convert.ToString(myReader["Distributor"]);
                    }

                    myReader.Close();

                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }

                    // ERP codes that match no distributor are left out of the grid.
                    if (!String.IsNullOrEmpty(DistFilter))
                    {
                        string strseq = string.Empty;
                        string diffCutOffDate = string.Empty;
                        if (conn.State == ConnectionState.Closed)
                            conn.Open();
                        // If several settings rows exist for the distributor, the values from the
                        // last row read are used.
                        cmd = new OdbcCommand("select filesequence,diffCutOffDate from dbo.DistributorFileTypeSettings where DistributorId=?", conn);
                        cmd.Parameters.AddWithValue("@DistributorId", DistFilter);
                        myReader = cmd.ExecuteReader();

                        while (myReader.Read())
                        {
                            diffCutOffDate = Convert.ToString(myReader["diffCutOffDate"]);
                            strseq = Convert.ToString(myReader["filesequence"]);

                        }
                        myReader.Close();
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }

                        if (!String.IsNullOrEmpty(strseq))
                        {
                            // Builds the expected file types for this distributor. With
                            // filesequence "SALES,STOCK,CUST" and EXCLUDEFILES "CUST", dFciles
                            // becomes SALES and STOCK. Remove deletes only the first occurrence,
                            // so a type listed twice stays once.
                            List<string> dContainssss = new System.Collections.Generic.List<string>(excFiles.Split(','));
                            List<string> dFciles = new System.Collections.Generic.List<string>(strseq.Split(','));
                            if (dContainssss.Count > 0 && dFciles.Count > 0)
                            {
                                foreach (string d1 in dContainssss)
                                {
                                    if (dFciles.Contains(d1))
                                    {
                                        dFciles.Remove(d1);
                                    }
                                }
                            }
                            if (dFciles.Count > 0)
                            {
                                int NoOfFiles = 0;
                                int FileContain = 0;
                                string FilesList = string.Empty;


                                // Re-scans the folder for this one code so that the count and size
                                // list cover only its files.
                                foreach (FileInfo fi in di.GetFiles(COMPANYALIAS + "_" + fil1 + "_*.*", SearchOption.TopDirectoryOnly))
                                {
                                    if (fi.Name != "schema.ini" && fi.Name.Contains("_"))
                                    {
                                        string filesize = string.Empty;
                                        // Extracts the file type, the segment after the last
                                        // underscore. For "XYZ_D001_SALES.csv", cutting at the '.'
                                        // (index 14) gives "XYZ_D001_SALES", and the part after
                                        // index 8 is "SALES". A '.' earlier in the name would
                                        // break this.
                                        string ss = fi.Name.ToString().Substring(0, fi.Name.IndexOf('.'));
                                        ss = ss.Substring(fi.Name.LastIndexOf('_') + 1);
                                        long fileSize = fi.Length;
                                        filesize = GetFileSize(fileSize);
                                        // Builds a list such as "XYZ_D001_SALES.csv(1.5 KB),
                                        // XYZ_D001_STOCK.csv(2 KB)". The separator is added only
                                        // after the first entry.
                                        FilesList = FilesList + (NoOfFiles > 0 ? ", " : "") + @System.Convert.ToString(fi.Name + "(" + filesize + ")");
                                        NoOfFiles++;
                                        // Counts the files whose type is in the expected set. That
                                        // count decides eligibility when no cut-off date is set.
                                        if (dFciles.Contains(ss))
                                        {
                                            FileContain++;
                                        }
                                    }
                                }
                                if (NoOfFiles > 0)
                                {
                         
                                    // With a cut-off date set, the distributor is listed whatever
                                    // files are present. Without one, every file must be an
                                    // expected type and the file count must equal the expected
                                    // count. For example, SALES and STOCK expected with both
                                    // present gives a row marked "NOT SET", while SALES alone
                                    // gives no row.
                                    if (!string.IsNullOrEmpty(diffCutOffDate))
                                    {
                                        dtfiles.Rows.Add(DistFilter, DistSeqId, fil1, NoOfFiles, FilesList, diffCutOffDate);
                                    }
                                    else if (NoOfFiles == FileContain && dFciles.Count == NoOfFiles)
                                    {
                                        dtfiles.Rows.Add(DistFilter, DistSeqId, fil1, NoOfFiles, FilesList, "NOT SET");
                                    }
                                }
                            }
                        }
                    }
                }              

                if (dtfiles != null)
                {
                    dgIssueGrid.DataSource = dtfiles;
                    dgIssueGrid.DataBind();
                    // Only enables the button. An empty grid leaves it in whatever state it
                    // already had.
                    if (dtfiles.Rows.Count > 0)
                    {
                        btnImport.Enabled = true;
                    }
                }
            }

            //Old Import
            if (!String.IsNullOrEmpty(PeriodRejectedOldPath))
            {

                DirectoryInfo di = new DirectoryInfo(PeriodRejectedOldPath);
                DirectoryInfo diasd = new DirectoryInfo(PeriodRejectedOldPath);

                List<string> fil = new System.Collections.Generic.List<string>();

                DataTable dtfilesOld = new DataTable();
                dtfilesOld.Columns.Add("DistributorId", typeof(string));
                dtfilesOld.Columns.Add("Name", typeof(string));
                dtfilesOld.Columns.Add("ErpCode", typeof(string));

                foreach (FileInfo fi in di.GetFiles(COMPANYALIAS + "_*.*", SearchOption.TopDirectoryOnly))
                {
                    if (fi.Name != "schema.ini" && fi.Name.Contains("_"))
                    {
                        string ss = fi.Name.ToString().Substring(0, fi.Name.IndexOf('.'));
                        ss = ss.Substring(fi.Name.LastIndexOf('_') + 1);
                        string sss = fi.Name.ToString().Substring(0, fi.Name.LastIndexOf('_'));
                        sss = sss.Substring(sss.LastIndexOf('_') + 1);
                        if (!fil.Contains(sss))
                        {
                            fil.Add(sss);
                        }
                    }
                }

                foreach (string fil1 in fil)
                {
                    String DistFilter = string.Empty; // this actually means the Primary Key
                    String DistSeqId = string.Empty;
                    cmd = new OdbcCommand("SELECT DistributorId,Distributor from dbo.PDistributor where ERPCode=?", conn);
                    cmd.Parameters.AddWithValue("@ERPCode", fil1);

                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    myReader = cmd.ExecuteReader();

                    while (myReader.Read())
                    {
                        DistFilter = Convert.ToString(myReader["DistributorId"]);
                        DistSeqId = Convert.ToString(myReader["Distributor"]);
                    }

                    myReader.Close();

                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }

                    if (!String.IsNullOrEmpty(DistFilter))
                    {
                        // One row per ERP code that resolves to a distributor. Codes with no
                        // distributor are skipped, as in the differential grid.
                        dtfilesOld.Rows.Add(DistFilter, DistSeqId, fil1);           
                    }
                }


                if (dtfilesOld != null)
                {
                    dgIssueGridOld.DataSource = dtfilesOld;
                    dgIssueGridOld.DataBind();
                    if (dtfilesOld.Rows.Count > 0)
                    {
                        btnImport.Enabled = true;
                    }
                }
            }


        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ImportOneDistributorDifferential.aspx.cs:In Page_Load Function listOfDistributors", ex.ToString());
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
    /// Picks the largest unit the byte count reaches and divides by 1024 to that power. The "##.##"
    /// format drops trailing zeros, so 1536 becomes "1.5 KB" and 2048 becomes "2 KB". A count of
    /// zero or less stays "0 Bytes".
    /// </summary>
    private string GetFileSize(double byteCount)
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


}
