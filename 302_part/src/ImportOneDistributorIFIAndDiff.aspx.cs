/*
 * Lists distributors whose text files sit in the receive folder, runs an external file-inspection
 * executable, shows its daily log, and starts an import for one chosen distributor. Page_Load
 * reads the IMPORTINGPROCESS flag and the folder settings from the SETTINGS table on every
 * request. On first load, and only while that flag is "0", it fills the dropdown with IDs taken
 * from file names and calls listOfDistributors to fill the grid. The import handler sets the flag
 * to "1" for its run and writes "0" back both after the run and in its catch block, so pages
 * loaded meanwhile show the busy message. Each step opens and closes the shared conn field, and
 * listOfDistributors swaps in a fresh connection object.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class ImportOneDistributorIFIAndDiff : System.Web.UI.Page
{
    GenClass dtGen = new GenClass();
    Export exp = new Export();
    string strConnString = "";
    /// <summary>
    /// Collects rows through CopyToDatatable, which adopts the first non-empty table it is given
    /// and appends later rows into it.
    /// </summary>
    DataTable dtErrorList = new DataTable();
    string strLoginId;
    string ReceivePath = "";
    string ReceiveFinalPath = "";
    string COMPANYALIAS = "";
    string strQuery;
    OdbcConnection conn;
    /// <summary>
    /// Holds the IMPORTINGPROCESS setting, where "0" means no import is running; it stays "" when
    /// the row is missing.
    /// </summary>
    private string strIMPORTINGPROCESS = "";
    string IFIToolPath = "";

    protected HtmlHead Head1;
    protected Button btnRunIFI;
    protected Button btnShowIFILog;
    protected Label lblDistributor;
    protected DropDownList ddlDistributor;
    protected Button btnImport;
    protected Label lblProgressMessage;
    protected Label lblMessage;
    protected DataGrid dgIssueGrid;
    protected TextBox txtFileDisplay;
    protected HtmlForm Form1;

    /// <summary>
    /// Runs before any button handler on each request, so strIMPORTINGPROCESS, IFIToolPath and
    /// ReceiveFinalPath are already loaded when the handlers read them.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];

        Session["ErrorLocation"] = "Error in ImportOneDistributor.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the ddlDistributor dropdownlist";
                
        try
        {
            strConnString = ConfigurationSettings.AppSettings["ConnectionString"]; 
                      
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);                   
            conn.Open();            
            OdbcCommand owlCmd1 = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTINGPROCESS'", conn);
            object objlIMPORTINGPROCESS = owlCmd1.ExecuteScalar();
            if (objlIMPORTINGPROCESS != null)
            {
                if (objlIMPORTINGPROCESS != DBNull.Value)
                    strIMPORTINGPROCESS = objlIMPORTINGPROCESS.ToString();
            }

            #region checkPath
            owlCmd1 = new OdbcCommand("select name from settings where id='IFIToolEXEPath'", conn);
            object objlPath = owlCmd1.ExecuteScalar();
            if (objlPath != null)
            {
                IFIToolPath = (string)objlPath;
            }

            owlCmd1 = new OdbcCommand("select name from settings where id='RECEIVEPATH'", conn);
            objlPath = owlCmd1.ExecuteScalar();

            if (objlPath != null)
            {
                ReceiveFinalPath = (string)objlPath;
            }
            #endregion

            conn.Close();

            // Only the exact value "0" shows the selection controls; "1", an empty value or a
            // missing row all fall to the busy message below.
            if (strIMPORTINGPROCESS == "0")
            {        
                // Binding happens only on first load; on postback the dropdown keeps its items and
                // selection through view state, which the import handler relies on.
                if (!Page.IsPostBack)
                {
                    lblDistributor.Text = "Select " + dtGen.getLabelName("DISTRIBUTOR");

                    conn.Open();
                    string strPDISTRIBUTORDIFF = "";

                    #region Getdistributorlist
                    // ReceiveFinalPath holds the raw RECEIVEPATH setting here, without the
                    // separator that listOfDistributors appends.
                    DirectoryInfo dirPath = new DirectoryInfo(ReceiveFinalPath);

                    foreach (var fsfi in dirPath.GetFileSystemInfos("*.TXT"))
                    {
                        FileInfo fileInfo = (FileInfo)fsfi;

                        // Names with fewer than three '_' do not carry an ID in this form and are
                        // skipped.
                        if (fileInfo.Name.Split('_').Length < 4)
                            continue;
                        // Substring takes the rest of the name after the first '_'. For
                        // "X_123_A_B.TXT", this gives "123_A_B.TXT". The next line cuts this to
                        // "123_A", and the line after that gives "[123]".
                        string distributorFileId = fileInfo.Name.Substring(fileInfo.Name.IndexOf('_') + 1);
                        distributorFileId = distributorFileId.Substring(0, distributorFileId.LastIndexOf('_'));
                        string distributorId = "[" + distributorFileId.Substring(0, distributorFileId.LastIndexOf('_')) + "]";
                        // The brackets make the Contains test match whole IDs, so "[12]" is not
                        // found inside "[123]". With both present, the string becomes
                        // "[12],[123],".
                        if (!strPDISTRIBUTORDIFF.Contains(distributorId))
                        {
                            strPDISTRIBUTORDIFF = strPDISTRIBUTORDIFF + distributorId + ",";
                        }
                    }

                    // Removing brackets and the trailing comma turns "[12],[123]," into "12,123".
                    // When no file qualified, it stays empty and the split below gives one empty
                    // ID.
                    strPDISTRIBUTORDIFF = strPDISTRIBUTORDIFF.Replace("[", "");
                    strPDISTRIBUTORDIFF = strPDISTRIBUTORDIFF.Replace("]", "");
                    if (!string.IsNullOrEmpty(strPDISTRIBUTORDIFF))
                    {
                        strPDISTRIBUTORDIFF = strPDISTRIBUTORDIFF.Substring(0, strPDISTRIBUTORDIFF.Length - 1);
                    }
                    #endregion

                    string strUserRegion = (string)Session["UserAreaID"];

                    string[] distributorIdList = strPDISTRIBUTORDIFF.Split(',');
                    // ODBC binds "?" placeholders by position, so one "?" is made per ID and the
                    // parameters below must be added in the same order; their names are not used
                    // for matching.
                    string strPlaceholders = string.Join(",", distributorIdList.Select(id => "?").ToArray());

                    // ID joins DISTRIBUTORID and ERPCODE into one value; btnImport_Click later
                    // splits it at character 15 to recover the ERP code.
                    strQuery = "SELECT PDISTRIBUTOR.DISTRIBUTORID+ERPCODE as ID, DISTRIBUTOR as NAME FROM PDISTRIBUTOR,DistributorFileTypeSettings " +
                                " WHERE ISACTIVE = 1  and pdistributor.distributorid=DistributorFileTypeSettings.distributorid and " +
                                " DistributorFileTypeSettings.IsDifferentialImport='true' and pdistributor.distributorid in ("+ strPlaceholders + ") " +
                                " ORDER BY DISTRIBUTOR ";

                    OdbcDataAdapter dadDistributorMaster = new OdbcDataAdapter(strQuery, conn);
                    foreach (string distributorIdValue in distributorIdList)
                    {
                        long numericDistributorId;
                        // IDs that parse as numbers are bound as long values, anything else (such
                        // as the lone empty ID) as a string.
                        if (long.TryParse(distributorIdValue, out numericDistributorId))
                            dadDistributorMaster.SelectCommand.Parameters.AddWithValue("@DistributorId", numericDistributorId);
                        else
                            dadDistributorMaster.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorIdValue);
                    }
                    DataSet dstDistributorMaster = new DataSet();
                    // A timeout of zero lets the query run without a time limit.
                    dadDistributorMaster.SelectCommand.CommandTimeout = 0;
                    dadDistributorMaster.Fill(dstDistributorMaster, "DISTRIBUTORMASTER");
                    conn.Close();

                    ddlDistributor.DataSource = dstDistributorMaster;
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();

                    Session["ErrorPosition"] = "After binding of the ddlDistributor dropdownlist";
                    // The first item is the label text without its last two characters; its text
                    // and value are both that string.
                    ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    ddlDistributor.Visible = true;

                    lblDistributor.Visible = true;

                    // Fills the grid with the distributors found in the receive folder, using its
                    // own connection and settings reads.
                    listOfDistributors();
                }
            }
            else
            {
                lblMessage.Text = "Importing Running, Can not import files now ";
                lblMessage.ForeColor = System.Drawing.Color.Red;
                lblMessage.Font.Size = 10;
            }
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ImportOneDistributor.aspx.cs:In Page_Load Function", oexp.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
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

    private void btnImport_Click(object sender, System.EventArgs e)
    {
        // Uses the flag read by Page_Load on this same request, so an import started elsewhere
        // since the page was rendered blocks this click.
        if (strIMPORTINGPROCESS == "0")
        {
            AltaTec.AltaTecClass zlmImport = new AltaTec.AltaTecClass(DateTime.Today);
            CLImport.FileAddToDB clWrite = new CLImport.FileAddToDB();
            CLImport.FileImport clFileImport = new CLImport.FileImport();
            DataTable dtSubmitStatus = new DataTable();

            conn.Open();
            // Marks the import as running before the try block, so if this update fails the flag
            // is never set and nothing is imported.
            OdbcCommand owlCmd1 = new OdbcCommand("UPDATE SETTINGS SET NAME='1' where id='IMPORTINGPROCESS'", conn);
            owlCmd1.ExecuteNonQuery();

            try
            {
            OdbcCommand owlCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTPATH'", conn);
            object objlReceivePath = owlCmd.ExecuteScalar();
            if (objlReceivePath != null && objlReceivePath != DBNull.Value)
            {
                ReceivePath = objlReceivePath.ToString();
                // Unless the setting already ends with a double-quote character, a backslash is
                // appended, and "\\Receive" is then added in either case.
                if (ReceivePath.Substring(ReceivePath.Length - 1, 1) != "\"")
                {
                    ReceivePath = ReceivePath + "\\";
                }
                ReceivePath += "\\Receive";
            }

            owlCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
            object objlCOMPANYALIAS = owlCmd.ExecuteScalar();
            if (objlCOMPANYALIAS != null)
            {
                if (objlCOMPANYALIAS != DBNull.Value)
                    COMPANYALIAS = objlCOMPANYALIAS.ToString();
            }
                // The first 15 characters of the value are the distributor ID, and the rest is the
                // ERP code; "000000000000123ABC" gives "ABC". A value shorter than 15 characters
                // makes Substring throw, which goes to the catch block.
                if (ddlDistributor.SelectedValue.ToString().Substring(15) != "")
                {
                    string strDistributorId = "";
                    string strValue = ddlDistributor.SelectedValue.ToString();
                    string strERPCODE = strValue.Substring(15);
                    // Casting to int drops leading zeros, so "000000000000123" comes back as 123
                    // and strDistributorId becomes "*_123". An unknown ERP code leaves it as "*_".
                    owlCmd = new OdbcCommand("SELECT cast(distributorid as int) FROM Pdistributor WHERE ERPCode = ?", conn);
                    owlCmd.Parameters.AddWithValue("@ERPCode", strERPCODE);
                    object objlDistributorId = owlCmd.ExecuteScalar();
                    if (objlDistributorId != null)
                    {
                        if (objlDistributorId != DBNull.Value)
                        {
                            strDistributorId = objlDistributorId.ToString();
                        }
                    }

                    strDistributorId = "*_" + strDistributorId;
                    clWrite.WriteToLogFile("Import with IFI and Diff. Import Started " + ddlDistributor.SelectedItem.ToString(), DateTime.Now.ToString());
                    zlmImport.ImportINFile(strConnString, strDistributorId, "");
                    zlmImport.PostData();
                    // Closes the connection before listOfDistributors replaces conn with a new
                    // object; the reopen below then works on that new connection.
                    conn.Close();
                    listOfDistributors();
                    clWrite.WriteToLogFile("Import with IFI and Diff. Import Completed " + ddlDistributor.SelectedItem.ToString(), DateTime.Now.ToString());
                    lblProgressMessage.Text = lblProgressMessage.Text + "Import Completed for " + ddlDistributor.SelectedItem.ToString() + " ";
                }

                // Runs even when the selected value has no ERP part, so the flag returns to "0"
                // whether or not an import took place.
                conn.Open();
                owlCmd1 = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTINGPROCESS'", conn);
                owlCmd1.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception Ex)
            {
                // The exception may arrive with the connection closed, for example after
                // listOfDistributors, so it is reopened to write "0" back to the flag.
                if (conn.State != ConnectionState.Open)
                    conn.Open();
                OdbcCommand owlCmd2 = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTINGPROCESS'", conn);
                owlCmd2.ExecuteNonQuery();

                lblMessage.Text = "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + ".";
                clWrite.WriteToLogFile("btnImport_Click", Ex.Message + Ex.StackTrace);
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                    conn.Close();
            }

            clWrite.WriteToLogFile("-------------Import One Distributor End Time-----------", DateTime.Now.ToString() + Environment.NewLine);
        }
    }

    /// <summary>
    /// The first call with an empty error list keeps the passed table itself as dtErrorList. Later
    /// calls copy each row's values in, which requires the same column layout.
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
    /// Reads COMPANYALIAS, EXCLUDEFILES and RECEIVEPATH, collects distributor IDs from file names
    /// in the receive folder, looks each ID up in PDistributor and binds the result to the grid. It
    /// enables the import button only when at least one row was found.
    /// </summary>
    private void listOfDistributors()
    {
        try
        {
            // Replaces the shared conn field, so callers that use conn afterwards work with this
            // new, closed connection.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcCommand cmd = null;

            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            strQuery = "SELECT top 1 Name from dbo.SETTINGS where id='COMPANYALIAS' ";

            cmd = new OdbcCommand(strQuery, conn);
            COMPANYALIAS = Convert.ToString(cmd.ExecuteScalar());
            conn.Close();
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            strQuery = "SELECT top 1 Name from dbo.SETTINGS where id='EXCLUDEFILES' ";
            cmd = new OdbcCommand(strQuery, conn);
            String EXCLUDEFILES = Convert.ToString(cmd.ExecuteScalar());

            OdbcCommand owlCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'RECEIVEPATH'", conn);
            object objlReceivePath = owlCmd.ExecuteScalar();

            if (objlReceivePath != null && objlReceivePath != DBNull.Value)
            {
                ReceiveFinalPath = objlReceivePath.ToString();
                // Unless the path ends with a double-quote character, a backslash is appended so
                // that it can be used directly as a folder path.
                if (ReceiveFinalPath.Substring(ReceiveFinalPath.Length - 1, 1) != "\"" )
                {
                    ReceiveFinalPath = ReceiveFinalPath + "\\";
                }
            }
            conn.Close();
            if (conn.State == ConnectionState.Open)
                conn.Close();

            if (!string.IsNullOrEmpty(ReceiveFinalPath))
            {
                DirectoryInfo di = new DirectoryInfo(ReceiveFinalPath);
                di = new DirectoryInfo(ReceiveFinalPath);
                List<string> distributorsIds = new List<string>();
                DataTable dtTarget = new DataTable();

                dtTarget.Columns.Add("DistributorId", typeof(string));
                dtTarget.Columns.Add("Name", typeof(string));
                dtTarget.Columns.Add("ErpCode", typeof(string));

                foreach (FileInfo fi in di.GetFiles("*.*", SearchOption.TopDirectoryOnly))
                {
                    // Any file other than schema.ini whose name contains an underscore counts,
                    // whatever its extension.
                    if (fi.Name != "schema.ini" && fi.Name.Contains("_"))
                    {
                        string Value = fi.Name.ToString().Substring(3); //Removed the 'plm'
                        // Value has the first three characters removed, and its first underscore
                        // index is used as the ID length from position 3. For "plm123_x.txt",
                        // Value is "123_x.txt", IndexOf('_') is 3, and Value2 is "123".
                        string Value2 = fi.Name.ToString().Substring(3, Value.IndexOf('_')); //Get Distributor Id

                        if (!distributorsIds.Contains(Value2))
                            distributorsIds.Add((Value2));
                    }
                }

                foreach (var id in distributorsIds)
                {
                    string DistributorId = string.Empty;
                    string Name = string.Empty;
                    string ERPCode = string.Empty;

                    cmd = new OdbcCommand("SELECT DistributorId,Distributor, ERPCode from dbo.PDistributor where DistributorId=?", conn);
                    // PDistributor keeps IDs as 15-character zero-padded strings, so "123" is
                    // looked up as "000000000000123".
                    cmd.Parameters.AddWithValue("@DistributorId", id.PadLeft(15, '0'));

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    OdbcDataReader dr = cmd.ExecuteReader();

                    // If several rows match, the last one wins. If none match, the three fields
                    // stay empty and the row is still added.
                    while (dr.Read())
                    {
                        DistributorId = Convert.ToString(dr["DistributorId"]);
                        Name = Convert.ToString(dr["Distributor"]);
                        ERPCode = Convert.ToString(dr["ERPCode"]);
                    }

                    dr.Close();
                    if (conn.State == ConnectionState.Open)
                        conn.Close();

                    // Every ID found in a file name gets a grid row, including IDs with no
                    // matching distributor.
                    dtTarget.Rows.Add(new Object[] { DistributorId, Name, ERPCode });
                }

                if (dtTarget != null)
                {
                    dgIssueGrid.DataSource = dtTarget;
                    dgIssueGrid.DataBind();
                    if (dtTarget.Rows.Count > 0)
                        btnImport.Enabled = true;
                }
            }
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ImportOneDistributorDifferential.aspx.cs:In Page_Load Function listOfDistributors", oexp.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Picks the largest unit the count reaches, using powers of 1024. 1536 gives "1.5 KB", and
    /// 2048 gives "2 KB" because "##.##" drops trailing zeros. Zero or negative counts return "0
    /// Bytes".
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

    protected void btnRunIFI_Click(object sender, EventArgs e)
    {
        bool IfiToolRunning = false;
        // The tool is treated as running when a process named FileInspection has its executable
        // under IFIToolPath; if such a process is running, the click does nothing.
        foreach (Process p in System.Diagnostics.Process.GetProcessesByName("FileInspection"))
        {
            IfiToolRunning = p.MainModule.FileName.StartsWith(this.IFIToolPath);
        }

        if (!IfiToolRunning)
        {
            Process myProcess = new Process();
            myProcess.StartInfo.UseShellExecute = false;
            myProcess.StartInfo.RedirectStandardOutput = true;
            myProcess.StartInfo.FileName = IFIToolPath + "//FileInspection.exe";
            myProcess.StartInfo.CreateNoWindow = true;
            exp.WriteToLog("IFI Tool :myProcess.Start() ", "");
            myProcess.Start();
            // Reading standard output to the end before WaitForExit drains the redirected pipe, so
            // the child cannot block on a full output buffer while this request waits for it.
            string res = myProcess.StandardOutput.ReadToEnd();
            exp.WriteToLog("IFI Tool :WaitForExit() ", "");
            myProcess.WaitForExit();

            // Rebuilds the grid after the tool finishes, since its run may have changed the files
            // in the receive folder.
            listOfDistributors();
            lblProgressMessage.Text = lblProgressMessage.Text + "File Inspection Tool Executed successfully";
        }
    }

    protected void btnShowIFILog_Click(object sender, EventArgs e)
    {
        string strLogTextBoxValue = "";
        string strLogDate = "";
        // Builds IFIToolPath\Log\InspectionLog_ plus today's year and its two-digit month and day,
        // followed by ".txt". A missing file leaves the text box as it was.
        strLogDate = Path.Combine(@"" + IFIToolPath + "\\Log", "InspectionLog_" + DateTime.Today.Year.ToString() + DateTime.Today.Month.ToString().PadLeft(2, '0') + DateTime.Today.Day.ToString().PadLeft(2, '0') + ".txt");
        if (System.IO.File.Exists(strLogDate))
        {
            // Encoding.Default reads the file with the system's default code page; the using block
            // disposes the reader even if ReadToEnd throws.
            using (StreamReader sr = new StreamReader(strLogDate, Encoding.Default))
            {
                strLogTextBoxValue = sr.ReadToEnd();
                Encoding enc = sr.CurrentEncoding;
                string tex = enc.WebName;
                sr.Close();
                sr.Dispose();
            }

            txtFileDisplay.Text = strLogTextBoxValue;
            txtFileDisplay.Visible = true;
        }
    }
}
