/*
 * Web page that lists distributors whose files are waiting in a folder named in the SETTINGS
 * table, checks those quoted comma-separated files, passes them to the AltaTecClass importer and
 * then runs the prPostItemClosingStock procedure. Page_Load reads the IMPORTINGPROCESS setting on
 * every request, and the dropdown, the grid built by listOfDistributors and both import handlers
 * act only when that setting is "0". Each handler writes '1' to the setting before it works, and
 * writes '0' again at the end of its try block or in its catch. The handlers load the folder paths
 * into fields, and validateCLFileCSV and fileBackup read those fields, so those helpers need a
 * handler to have run first in the same request. listOfDistributors replaces the shared conn
 * field, which is why the handlers reopen it before resetting the flag.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Text;
using AltaTec;
using CLImport;
using System.Data.OleDb;

/// <summary>
/// ASP.NET creates a new page instance for each request, so these fields start at their initial
/// values on every postback and are filled again by Page_Load and the click handlers;
/// IRequiresSessionState gives the page read and write access to Session.
/// </summary>
public class ImportOneDistributorClosingStock : System.Web.UI.Page, IRequiresSessionState
{

    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    #region "Class"
    GenClass dtGen = new GenClass();
    Export exp = new Export();
    #endregion
    #region "String"
    string strLoginId;
    /// <summary>
    /// Set in Page_Load and handed to AltaTecClass.ImportINFile by both import handlers.
    /// </summary>
    string strConnString = "";
    string strQuery;
    /// <summary>
    /// Filled only by CopyToDatatable.
    /// </summary>
    DataTable dtErrorList = new DataTable();
    /// <summary>
    /// Folder that is scanned for distributor files; the import handlers and listOfDistributors
    /// each reload it from SETTINGS, and validateCLFileCSV and fileBackup build their file paths
    /// from it.
    /// </summary>
    string CLOSINGFILEPATH = "";
    string COMPANYALIAS = "";
    /// <summary>
    /// Copy of the IMPORTINGPROCESS setting taken in Page_Load; ASP.NET runs Page_Load before
    /// postback click handlers, so the handlers test the value read in the same request.
    /// </summary>
    string strIMPORTINGPROCESS = "";
    string RECEIVEPATH = "";
    #endregion
    #region"Object"
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Button btnImport;
    /// <summary>
    /// Shared by every method here; listOfDistributors assigns it a fresh, closed connection, so
    /// code after a call to that method must reopen it.
    /// </summary>
    OdbcConnection conn;
    protected System.Web.UI.WebControls.Button btnImportAll;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    protected System.Web.UI.WebControls.Label lblMessage1;
    protected System.Web.UI.WebControls.DataGrid dgIssueGrid;
    #endregion

    #region "Events"
    private void Page_Load(object sender, System.EventArgs e)
    {
        // A missing LoginId leaves this null, and the area query then binds an empty string as the
        // user id.
        strLoginId = (string)Session["LoginId"];
        // Breadcrumbs for error reporting; ErrorPosition is moved forward once the dropdown has
        // bound.
        Session["ErrorLocation"] = "Error in ImportOneDistributor.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the ddlDistributor dropdownlist";
       
        try
        {
            strConnString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            // ExecuteScalar gives null when no SETTINGS row matches and DBNull when the column is
            // NULL; both leave the flag empty, which the test below treats the same as a running
            // import.
            OdbcCommand cmds1 = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTINGPROCESS'", conn);
            object objValue = cmds1.ExecuteScalar();
            if (objValue != null && objValue != DBNull.Value)
            {
                strIMPORTINGPROCESS = objValue.ToString();
            } 
            conn.Close();
            // Any value other than "0", including an empty one, shows the busy message instead of
            // the controls.
            if (strIMPORTINGPROCESS == "0")
            {
                // The dropdown is bound only on the first request; on postbacks its items come
                // back from view state.
                if (!Page.IsPostBack)
                {
                    
                    // Label for Distributor
                    lblDistributor.Text = "Select " + dtGen.getLabelName("DISTRIBUTOR");
                    conn.Open();
                    string strUserAreaID = (string)Session["UserAreaID"];
                    // ID joins DISTRIBUTORID and ERPCODE into one string; btnImport_Click takes
                    // the ERP code back with Substring(15), so it treats the first 15 characters
                    // as the distributor id part. Only active distributors with differential
                    // import enabled appear, and only those whose area's AreaParentId contains one
                    // of the user's mapped area ids as a substring.
                    strQuery = "SELECT PDISTRIBUTOR.DISTRIBUTORID+ERPCODE as ID, DISTRIBUTOR+'('+ERPCODE+')' as NAME FROM PDISTRIBUTOR,DistributorFileTypeSettings WHERE ISACTIVE = 1 and pdistributor.distributorid=DistributorFileTypeSettings.distributorid and DistributorFileTypeSettings.IsDifferentialImport='true' and pdistributor.areaid in (select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR ";
                    OdbcDataAdapter odadapNoOfLists = new OdbcDataAdapter(strQuery, conn);
                    // ODBC binds the ? marker by position, so the parameter name has no effect.
                    odadapNoOfLists.SelectCommand.Parameters.AddWithValue("@UserId", (object)strLoginId ?? string.Empty);
                    DataSet dsDistributorMaster = new DataSet();
                    // A timeout of 0 lets the query run without a time limit.
                    odadapNoOfLists.SelectCommand.CommandTimeout = 0;
                    odadapNoOfLists.Fill(dsDistributorMaster, "DISTRIBUTORMASTER");
                    conn.Close();
                    ddlDistributor.DataSource = dsDistributorMaster;
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    Session["ErrorPosition"] = "After binding of the ddlDistributor dropdownlist";
                    // The first item uses the label text minus its last two characters as both
                    // text and value, so a postback with this item selected passes that text to
                    // btnImport_Click.
                    ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    ddlDistributor.Visible = true;
                    lblDistributor.Visible = true;
                    // This replaces conn with a new connection, so the finally below checks the
                    // replacement.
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
        catch (OdbcException odbcException)
        {
            exp.WriteToLog("ImportOneDistributorClosingStock.aspx.cs:In Page_Load Function", odbcException.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    
    #region  "Web Form Designer generated code"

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
    /// Imports the files of the single distributor chosen in the dropdown, then posts the data and
    /// refreshes the grid.
    /// </summary>
    private void btnImport_Click(object sender, System.EventArgs e)
    {
        if (strIMPORTINGPROCESS == "0")
        {
            AltaTecClass zimp = new AltaTecClass(DateTime.Today);
            FileAddToDB objModel = new FileAddToDB();
            FileImport objImport = new FileImport();
            DataTable dtClosingStock = new DataTable();

            // conn was created and closed by Page_Load of this same postback.
            conn.Open();
            // This runs outside the try, so a failure here leaves the flag unchanged. If the
            // request ends without reaching either reset below, the flag stays '1' and every later
            // Page_Load shows the busy message.
            OdbcCommand cmds1 = new OdbcCommand("UPDATE SETTINGS SET NAME='1' where id='IMPORTINGPROCESS'", conn);
            cmds1.ExecuteNonQuery();
            try
            {
            // Path fields do not survive postbacks, so they are read again here before any file
            // work.
            OdbcCommand cmds = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'CLOSINGFILEPATH'", conn);
            object objValue = cmds.ExecuteScalar();
            if (objValue != null && objValue != DBNull.Value)
            {
                CLOSINGFILEPATH = objValue.ToString();
                if (CLOSINGFILEPATH.Substring(CLOSINGFILEPATH.Length - 1, 1) != "\"")
                {
                    CLOSINGFILEPATH = CLOSINGFILEPATH + @"\";
                }
            }
            cmds = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'RECEIVEPATH'", conn);
            objValue = cmds.ExecuteScalar();
            if (objValue != null && objValue != DBNull.Value)
            {
                RECEIVEPATH = objValue.ToString();
                if (RECEIVEPATH.Substring(RECEIVEPATH.Length - 1, 1) != "\"")
                {
                    RECEIVEPATH = RECEIVEPATH + @"\";
                }
            }
            #region "COMPANYALIAS_GET"
            cmds = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
            objValue = cmds.ExecuteScalar();
            if (objValue != null && objValue != DBNull.Value)
            {
                COMPANYALIAS = objValue.ToString();
            }
            #endregion
                // Substring(15) throws if the selected value is shorter than 15 characters; the
                // catch below then resets the flag and shows the error. A value of exactly 15
                // characters gives "", which skips the import and still resets the flag.
                if (ddlDistributor.SelectedValue.ToString().Substring(15) != "")
                {
                    string distributorid = "";
                    string selectedvalue = ddlDistributor.SelectedValue.ToString();
                    string erpcode = selectedvalue.Substring(15);
                    // Returns the first matching distributor id; if no row matches, distributorid
                    // stays "" and the importer receives "CL_".
                    cmds = new OdbcCommand("SELECT cast(distributorid as int) FROM Pdistributor WHERE ERPCode = ?", conn);
                    cmds.Parameters.AddWithValue("@ERPCode", erpcode);
                    objValue = cmds.ExecuteScalar();
                    if (objValue != null && objValue != DBNull.Value)
                    {
                        distributorid = objValue.ToString();
                    }
                    objModel.WriteToLogFile("Import Start For " + ddlDistributor.SelectedItem.ToString(), DateTime.Now.ToString());
                    zimp.ImportINFile(strConnString, "CL_" + distributorid, "");
                    OdbcCommand cmd = new OdbcCommand(" exec prPostItemClosingStock ");
                    cmd.Connection = conn;
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                    objModel.WriteToLogFile("Posting Closing Stock Successful --->> ", DateTime.Now.ToString());
                    objModel.WriteToLogFile("Import End " + ddlDistributor.SelectedItem.ToString(), DateTime.Now.ToString());
                    lblMessage.Text = "Import Successful";
                    // Rebuilds the grid from the files now present. This assigns a new, closed
                    // connection to conn.
                    listOfDistributors();
                }
                // After listOfDistributors, conn is a new closed connection (state 0 is Closed),
                // so it is opened before the flag is reset.
                if (conn.State == 0)
                    conn.Open();
                cmds1 = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTINGPROCESS'", conn);
                cmds1.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The failure may have come before or after conn was replaced, so the connection
                // is opened only if it is closed.
                if (conn.State == 0)
                    conn.Open();
                cmds1 = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTINGPROCESS'", conn);
                cmds1.ExecuteNonQuery();
                lblMessage.Text = "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + ".";
                objModel.WriteToLogFile("btnImport_Click", ex.Message + ex.StackTrace);
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }

            // Written on both the success path and the error path.
            objModel.WriteToLogFile("-------------Import One Distributor End Time-----------", DateTime.Now.ToString());
        }
    }

    /// <summary>
    /// The first call makes dtErrorList refer to the caller's table itself, so later rows added
    /// here also appear in that table. Later calls append copies of each row's values, and the
    /// column order of the incoming table must match.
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
    #endregion
    #region "function"
    /// <summary>
    /// Scans the closing-stock folder for files named with the company alias, takes out the
    /// distinct ERP codes, keeps those that match a PDistributor row, and binds the id, name and
    /// ERP code of each match to dgIssueGrid.
    /// </summary>
    private void listOfDistributors()
    {
        try
        {
            // The field is replaced, not reused; callers that hold conn open keep a reference only
            // to the old object.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            OdbcCommand cmds = null;

            #region "ORGANIZATION_NAME_GET"           
            // State 0 is ConnectionState.Closed.
            if (conn.State == 0)
                conn.Open();
            strQuery = "SELECT top 1 Name from dbo.SETTINGS where id='COMPANYALIAS' ";
            cmds = new OdbcCommand(strQuery, conn);
            // Convert.ToString turns a null result into "", so a missing alias makes the search
            // pattern "_*.*".
            COMPANYALIAS = Convert.ToString(cmds.ExecuteScalar());
            conn.Close();
            #endregion

            #region "EXCLUDE_FILES_GET"           
            if (conn.State == 0)
                conn.Open();
            strQuery = "SELECT top 1 Name from dbo.SETTINGS where id='EXCLUDEFILES' ";
            cmds = new OdbcCommand(strQuery, conn);
            string ExcludeFiles = Convert.ToString(cmds.ExecuteScalar());
            conn.Close();
            #endregion            

            cmds = new OdbcCommand("SELECT NAME FROM  dbo.SETTINGS WHERE ID = 'CLOSINGFILEPATH'", conn);
            if (conn.State == 0)
                conn.Open();
            CLOSINGFILEPATH = Convert.ToString(cmds.ExecuteScalar());
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

            // An empty path skips the scan entirely, leaving the grid and btnImport as they were.
            if (!string.IsNullOrEmpty(CLOSINGFILEPATH))
            {                              

                OdbcDataReader odr;
                DirectoryInfo directoryInfo = new DirectoryInfo(CLOSINGFILEPATH);
                directoryInfo = new System.IO.DirectoryInfo(CLOSINGFILEPATH);
                List<string> erpCodesList = new List<string>();

                DataTable dt = new DataTable();

                dt.Columns.Add("DistributorId", typeof(string));
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("ErpCode", typeof(string));

                // Only the top folder is searched; BACKUP subfolders created by fileBackup are not
                // scanned.
                foreach (FileInfo fileInfo in directoryInfo.GetFiles(COMPANYALIAS + "_*.*", SearchOption.TopDirectoryOnly))
                {
                    // Exact, case-sensitive name comparison.
                    if (fileInfo.Name != "schema.ini")
                    {
                        if (fileInfo.Name.Contains("_"))
                        {
                            // For alias XY and file XY_D01_CLOSINGSTOCK.csv, the name up to the
                            // first dot is XY_D01_CLOSINGSTOCK, and cutting at the full name's
                            // last underscore (index 6) leaves CLOSINGSTOCK.
                            string strsequencetype = fileInfo.Name.ToString().Substring(0, fileInfo.Name.IndexOf('.'));
                            strsequencetype = strsequencetype.Substring(fileInfo.Name.LastIndexOf('_') + 1);
                            // The ERP code is the segment between the last two underscores:
                            // XY_D01_CLOSINGSTOCK.csv is cut to XY_D01, and the text after its
                            // last underscore is D01.
                            string erpCode = fileInfo.Name.ToString().Substring(0, fileInfo.Name.LastIndexOf('_'));
                            erpCode = erpCode.Substring(erpCode.LastIndexOf('_') + 1);
                            // Several files from one distributor give one grid row.
                            if (!erpCodesList.Contains(erpCode))
                                erpCodesList.Add(erpCode);
                        }

                    }
                }



                foreach (var item in erpCodesList)
                {
                    var distributorid = string.Empty;
                    var distfilename = string.Empty;


                    cmds = new OdbcCommand("SELECT DistributorId,Distributor from dbo.PDistributor where ERPCode=?", conn);
                    cmds.Parameters.AddWithValue("@ERPCode", item);

                    if (conn.State == 0)
                        conn.Open();

                    odr = cmds.ExecuteReader();

                    // If more than one row shares the ERP code, the last row read wins.
                    while (odr.Read())
                    {
                        distributorid = Convert.ToString(odr["DistributorId"]);
                        distfilename = Convert.ToString(odr["Distributor"]);
                    }
                    odr.Close();

                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }

                    // ERP codes with no distributor row are left out of the grid.
                    if (!string.IsNullOrEmpty(distributorid))
                    {
                        string distfilenamepresent = string.Empty;
                        string daterange = string.Empty;
                        if (conn.State == 0)
                            conn.Open();

                        cmds = new OdbcCommand(@"select filesequence,diffCutOffDate from dbo.DistributorFileTypeSettings where DistributorId=?", conn);
                        cmds.Parameters.AddWithValue("@DistributorId", distributorid);

                        odr = cmds.ExecuteReader();

                        while (odr.Read())
                        {
                            daterange = Convert.ToString(odr["diffCutOffDate"]);
                            distfilenamepresent = Convert.ToString(odr["filesequence"]);
                        }
                        odr.Close();

                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }

                        
                        dt.Rows.Add(distributorid, distfilename, item);

                    }
                }
                if(dt!=null )
                { 
                    dgIssueGrid.DataSource = dt;
                    dgIssueGrid.DataBind();

                    // The button is enabled here when at least one distributor matched; this
                    // method does not disable it.
                    if(dt.Rows.Count > 0)
                    { 
                        btnImport.Enabled = true;
                    }

                }

            }
        }
        catch (OdbcException odbcException)
        {
            exp.WriteToLog("ImportOneDistributorClosingStock.aspx.cs:In Page_Load Function listOfDistributors", odbcException.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    #endregion

    /// <summary>
    /// Validates every *_CLOSINGSTOCK file in the folder, splits and backs up the valid ones, then
    /// imports and posts all of them in one pass.
    /// </summary>
    protected void btnImportAll_Click(object sender, EventArgs e)
    {
        if (strIMPORTINGPROCESS == "0")
        {
            AltaTecClass zimp = new AltaTecClass(DateTime.Today);
            FileAddToDB objModel = new FileAddToDB();
            FileImport objImport = new FileImport();
            TextToDataTable ttb = new TextToDataTable();
            DataTable dtClosingStock = new DataTable();
            // Used when SETTINGS has no ClosingStockFileFormat row or the value is NULL.
            string ClosingStockFileFormat = "FORMAT1";

            conn.Open();
            OdbcCommand cmds1 = new OdbcCommand("UPDATE SETTINGS SET NAME='1' where id='IMPORTINGPROCESS'", conn);
            cmds1.ExecuteNonQuery();
            try
            {
            // Reloaded for the same reason as in btnImport_Click, because fields are reset on each
            // request.
            OdbcCommand cmds = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'CLOSINGFILEPATH'", conn);
            object objValue = cmds.ExecuteScalar();
            if (objValue != null && objValue != DBNull.Value)
            {
                CLOSINGFILEPATH = objValue.ToString();
                if (CLOSINGFILEPATH.Substring(CLOSINGFILEPATH.Length - 1, 1) != "\"")
                {
                    CLOSINGFILEPATH = CLOSINGFILEPATH + @"\";
                }
            }
            cmds = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'RECEIVEPATH'", conn);
            objValue = cmds.ExecuteScalar();
            if (objValue != null && objValue != DBNull.Value)
            {
                RECEIVEPATH = objValue.ToString();
                if (RECEIVEPATH.Substring(RECEIVEPATH.Length - 1, 1) != "\"")
                {
                    RECEIVEPATH = RECEIVEPATH + @"\";
                }
            }
            #region "COMPANYALIAS_GET"
            cmds = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
            objValue = cmds.ExecuteScalar();
            if (objValue != null && objValue != DBNull.Value)
            {
                COMPANYALIAS = objValue.ToString();
            }
            #endregion
            #region "CLOSINGSTOCKFILEFORMAT_GET"
            // Any value other than FORMAT2, compared without case, selects the default ini layout
            // below.
            cmds = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'ClosingStockFileFormat'", conn);
            objValue = cmds.ExecuteScalar();
            if (objValue != null && objValue != DBNull.Value)
            {
                ClosingStockFileFormat = objValue.ToString();
            }
            #endregion
                // Becomes true once any single file passes validation; that alone triggers the
                // import below.
                bool isvalidall = false;
                objModel.WriteToLogFile("Validation Start For All ", DateTime.Now.ToString());
                DirectoryInfo directoryInfo = new DirectoryInfo(CLOSINGFILEPATH);
                // Top folder only; files already moved to BACKUP are not seen again.
                foreach (FileInfo fileInfo in directoryInfo.GetFiles("*_CLOSINGSTOCK.*", SearchOption.TopDirectoryOnly))
                {
                    // The ERP code here is the segment between the first and second underscores:
                    // XY_D01_CLOSINGSTOCK.csv gives D01_CLOSINGSTOCK.csv and then D01. A name with
                    // one underscore makes IndexOf return -1, so Substring throws and the catch
                    // resets the flag.
                    string type = fileInfo.Name.Substring(fileInfo.Name.IndexOf('_') + 1);
                    type = type.Substring(0, type.IndexOf('_'));
                    string distrubutorid = string.Empty;
                    cmds = new OdbcCommand("SELECT cast(distributorid as int) FROM Pdistributor WHERE ERPCode = ?", conn);
                    cmds.Parameters.AddWithValue("@ERPCode", type);
                    objValue = cmds.ExecuteScalar();
                    if (objValue != null && objValue != DBNull.Value)
                    {
                        distrubutorid = objValue.ToString();
                    }
                    // A fresh column layout is fetched for each file and passed to the day-wise
                    // split.
                    DataTable lstDataTable = zimp.getClosingStockDtCommon();
                    if (ClosingStockFileFormat.ToUpper().Equals("FORMAT2"))
                        ttb.iniFileCreationCLCSVFormat2(CLOSINGFILEPATH, fileInfo.Name, ",");
                    else
                        ttb.iniFileCreationCLCSV(CLOSINGFILEPATH, fileInfo.Name, ",");
                    // Reads CLOSINGFILEPATH, which was loaded above; it returns false on any bad
                    // row, an unexpected encoding or an exception.
                    bool isvalid = validateCLFileCSV(fileInfo.Name);
                    if (isvalid == true)
                    {
                        // Valid files are split into RECEIVEPATH and then moved into BACKUP, so
                        // they drop out of the next folder listing.
                        zimp.splitFileDaywiseNewNaming(CLOSINGFILEPATH, fileInfo.Name, distrubutorid, lstDataTable, "CL", RECEIVEPATH);
                        fileBackup(fileInfo.Name);
                        isvalidall = true;
                    }
                    else
                    {
                        // Invalid files stay in the folder, so they still appear in the grid after
                        // the refresh below.
                        lblErrorMessage.Text = type + ", ";
                        objModel.WriteToLogFile("File Not Valid ", fileInfo.Name);
                    }
                }
                // The prefix is added only when some file failed.
                if (lblErrorMessage.Text != "")
                {
                    lblErrorMessage.Text = "Check Importing Log, Files Not Valid: " + lblErrorMessage.Text;
                }
                // If no file was valid, nothing is imported or posted, but the grid is still
                // refreshed and the flag reset.
                if (isvalidall)
                {
                    objModel.WriteToLogFile("Import Start For All ", DateTime.Now.ToString());
                    zimp.ImportINFile(strConnString, "CL", "");
                    OdbcCommand cmd = new OdbcCommand(" exec prPostItemClosingStock ");
                    cmd.Connection = conn;
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                    objModel.WriteToLogFile("Posting Closing Stock Successful --->> ", DateTime.Now.ToString());
                    lblMessage.Text = " Import Successful";
                }
                // After this call conn is a new closed connection, hence the reopen below.
                listOfDistributors();
                if (conn.State == 0)
                    conn.Open();
                cmds1 = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTINGPROCESS'", conn);
                cmds1.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (conn.State == 0)
                    conn.Open();
                cmds1 = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTINGPROCESS'", conn);
                cmds1.ExecuteNonQuery();
                lblMessage.Text = "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + ".";
                objModel.WriteToLogFile("btnImport_Click", ex.Message + ex.StackTrace);
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }

            // Written on both the success path and the error path.
            objModel.WriteToLogFile("-------------Import One Distributor End Time-----------", DateTime.Now.ToString());
        }
    }
    #region "OB Upload Functions"
    /// <summary>
    /// Returns false when any row fails the checks below, or when the file is not read as
    /// Windows-1252. An exception is logged and also makes the result false.
    /// </summary>
    public bool validateCLFileCSV(string filename)
    {
        // Starts valid, and each failed check below clears this flag.
        bool isValidFile = true;
        Encoding encoding;
        TextToDataTable ttb = new TextToDataTable();
        FileAddToDB objModel = new FileAddToDB();
        try
        {
            DataTable dtlistOB = new DataTable();
            AltaTecClass zimp = new AltaTecClass(DateTime.Today);
            string DISTDATEFORMAT = "dd/MMM/yyyy";
            dtlistOB = zimp.getClosingStockDtCommon();

            string strCheckInteger = "";
            string strDecimal = "";
            string strCheckDate = "";

            // Builds comma lists of the column positions in the layout whose DATATYPE is INTEGER,
            // DECIMAL or DATE; for example DECIMAL at positions 3 and 5 gives "3,5,".
            for (int intCnt = 0; intCnt < dtlistOB.Rows.Count; intCnt++)
            {
                if (dtlistOB.Rows[intCnt]["DATATYPE"].ToString() == "INTEGER")
                {
                    strCheckInteger = strCheckInteger + Convert.ToString(intCnt) + ",";
                }
                if (dtlistOB.Rows[intCnt]["DATATYPE"].ToString() == "DECIMAL")
                {
                    strDecimal = strDecimal + Convert.ToString(intCnt) + ",";
                }
                if (dtlistOB.Rows[intCnt]["DATATYPE"].ToString() == "DATE")
                {
                    strCheckDate = strCheckDate + Convert.ToString(intCnt) + ",";
                }
            }
            // Each list ends with a comma, so Split leaves an empty last element ("3,5," becomes
            // "3","5",""); the loops below stop at Length - 1 to skip it.
            string[] strCheckIntegerColumns = strCheckInteger.Split(',');
            string[] strDecmalColumns = strDecimal.Split(',');
            string[] strDateColumns = strCheckDate.Split(',');

            DataTable dt = new DataTable();
            string strCombineColumns = "";
            string strEncoding = "";

            // The reader swaps to another encoding when it finds a UTF-8 or UTF-16 byte-order
            // mark, so CurrentEncoding's WebName shows whether the file began with one; without a
            // mark it reports the server's default ANSI encoding.
            using (StreamReader sr = new StreamReader(CLOSINGFILEPATH + "/" + filename, Encoding.Default))
            {
                string textfile1 = sr.ReadToEnd();
                encoding = sr.CurrentEncoding;
                strEncoding = encoding.WebName;
            }

            System.Text.Encoding encode = GetEncoding(CLOSINGFILEPATH + "/" + filename);

            ttb.delimiter = "\"";
            objModel.WriteToLogFile(filename + ", File Format " + strEncoding, "validateCLFileCSV");

            // The comparison is exact and case-sensitive; any other WebName skips parsing and goes
            // to the Unicode message below.
            if (strEncoding == "Windows-1252")
            {
                dt = ReadCSVToTable(CLOSINGFILEPATH, filename, "CL", DISTDATEFORMAT, ttb.getDtColumns());
            }
            else
                dt = null;

            if (dt != null)
            {
                // Columns form the outer loop and rows the inner loop, so one bad row can log once
                // for each column checked.
                for (int j = 0; j < dtlistOB.Rows.Count; j++)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        bool isRequired = true;
                        string strReqColValue = dt.Rows[i][j].ToString().Trim();
                        // A blank CODE ends the row scan for the current column only; the
                        // remaining columns still run and may log the same row again.
                        if (dt.Rows[i]["CODE"].ToString() == "")
                        {
                            isRequired = false;
                            isValidFile = false;
                            objModel.WriteToLogFile("validate File - CODE is blank at row= " + Convert.ToString(i + 1), "");
                            break;
                        }
                        if (isRequired == true)
                        {
                            // A blank required value also stops the rows for this column at the
                            // first failure.
                            if (dt.Rows[i][j].ToString().Trim() == "" && dtlistOB.Rows[j]["REQUIRED"].ToString() == "YES")
                            {
                                objModel.WriteToLogFile("validate File - Required data is blank at column=" + dt.Columns[j].ColumnName + " : row= " + Convert.ToString(i + 1), "");
                                isValidFile = false;
                                break;
                            }
                            //Decimal Columns
                            for (int dCnt = 0; dCnt < strDecmalColumns.Length - 1; dCnt++)
                            {
                                // The break inside exits only this position loop, so every row
                                // with a bad number is logged. float.TryParse follows the server
                                // culture and fails on "", so a blank optional decimal is still
                                // rejected.
                                if (strDecmalColumns[dCnt] == j.ToString())
                                {
                                    float f = 0;
                                    if (!float.TryParse(dt.Rows[i][j].ToString(), out f))
                                    {
                                        objModel.WriteToLogFile("validate File - Invalid Decimal Number is at column=" + dt.Columns[Int32.Parse(strDecmalColumns[dCnt])].ColumnName + " : row= " + Convert.ToString(i + 1), "");
                                        isValidFile = false;
                                        break;
                                    }
                                }
                            }

                            //Date columns
                            for (int d = 0; d < strDateColumns.Length - 1; d++)
                            {
                                // Blank dates skip the check; non-blank values are collected once
                                // each into strCombineColumns.
                                if (strDateColumns[d] == j.ToString() && dt.Rows[i][j].ToString().Trim() != "")
                                {
                                    if (!strCombineColumns.Contains(dt.Rows[i][j].ToString()))
                                    {
                                        strCombineColumns = strCombineColumns + dt.Rows[i][j].ToString() + ",";
                                    }

                                    // The literal 01/01/1900 is accepted without parsing.
                                    if (dt.Rows[i][j].ToString() != "01/01/1900")
                                    {
                                        // The format dd/MMM/yyyy has 11 characters, so 05/Mar/2024
                                        // is parsed, while 5/Mar/2024 (10 characters) is logged as
                                        // the wrong format without parsing.
                                        if (dt.Rows[i][j].ToString().Length == DISTDATEFORMAT.Length)
                                        {
                                            DateTime testdate = new DateTime();
                                            // Invariant culture, so month abbreviations must be
                                            // English, such as Mar.
                                            if (!DateTime.TryParseExact(dt.Rows[i][j].ToString(), DISTDATEFORMAT, CultureInfo.InvariantCulture,
                                                    DateTimeStyles.None, out testdate))
                                            {
                                                objModel.WriteToLogFile("validate File - Invalid Date 5 in " + filename + "  at column=" + dt.Columns[j].ColumnName + " : row= " + Convert.ToString(i + 1), "");
                                                isValidFile = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            objModel.WriteToLogFile("validate File - Invalid Date 6, not in expected format " + DISTDATEFORMAT + " in " + filename + "  at column=" + dt.Columns[j].ColumnName + " : row= " + Convert.ToString(i + 1), "");
                                            isValidFile = false;
                                            break;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A null table with the expected encoding means ReadCSVToTable failed and logged
                // its own error.
                if (strEncoding == "Windows-1252")
                {
                    objModel.WriteToLogFile("validate File , Invalid file " + filename + " ", "");
                    isValidFile = false;
                }
                else
                {
                    objModel.WriteToLogFile("validate File , Invalid file " + filename + "- with Unicode characters and encoding = " + strEncoding, "");
                    isValidFile = false;
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, including a layout with more columns than the parsed table, ends
            // validation as invalid.
            objModel.WriteToLogFile("validateCLFileCSV Exception: ", ex.Message + System.Environment.NewLine);
            isValidFile = false;
        }
        return isValidFile;

    }

    /// <summary>
    /// Parses a file of quoted, comma-separated lines into a table whose column names come by
    /// position from dtColumns. Then, depending on Selection, it normalises quantity, price and
    /// expiry fields. It returns null when reading or conversion throws.
    /// </summary>
    public DataTable ReadCSVToTable(string path, string fileName, string Selection, string DISTDATEFORMAT, DataTable dtColumns)
    {
        DataTable dt = null;
        FileAddToDB objModel = new FileAddToDB();
        try
        {

            string SSD = string.Empty;
            // With the dd/MMM/yyyy format this gives 01/Jan/1900, which is written into blank or
            // placeholder expiry dates below.
            DateTime dtEncAbsentNoDate = new DateTime(1900, 01, 01);
            string strEncAbsentNoDate = dtEncAbsentNoDate.ToString(DISTDATEFORMAT, CultureInfo.InvariantCulture);
            string text = "\"";
            if (text == null)
            {
                text = "\"";
            }
            DataTable table = new DataTable();
            string line = "0";
            int colCount = 0;
            try
            {
                using (StreamReader textreader = File.OpenText((path + @"\" + fileName)))
                {
                    while ((line = textreader.ReadLine()) != null)
                    {
                        // Blank lines are ignored.
                        if (line.Length == 0) continue;
                        // Data lines start with a double quote and do not contain DATERANGE; every
                        // other line goes to the else branch.
                        if (line.Substring(0, 1) == "\"" && !line.Contains("DATERANGE"))
                        {
                            // Drops the outer quotes and turns apostrophes into backticks:
                            // "A1","Item's","5" becomes A1","Item`s","5.
                            line = line.Substring(1, line.Length - 2);
                            line = line.Replace("'", "`");
                            // Splits on the quote-comma-quote sequence, so commas inside a value
                            // are kept: A1","Item`s","5 becomes A1, Item`s and 5.
                            string[] columns = line.Split(new string[] { text + "," + text }, StringSplitOptions.None);

                            if (columns.Length > 0)
                            {
                                // The first data line sets the column count and takes names from
                                // dtColumns by position; dtColumns needs at least that many
                                // columns, or indexing throws.
                                if (colCount == 0)
                                {
                                    foreach (string strColumn in columns)
                                    {
                                        table.Columns.Add(dtColumns.Columns[colCount].ColumnName.ToString());
                                        colCount++;
                                    }
                                }
                                DataRow row = table.NewRow();
                                // A later line with more values than the first line throws, and
                                // the outer catch returns null.
                                row.ItemArray = columns;
                                table.Rows.Add(row);
                            }
                        }
                        else
                        {
                            // Reads date text from non-data lines; a line too short for these
                            // Substring calls throws, and the method returns null.
                            string strStockDate = line.Substring(line.IndexOf(",") + 1);
                            string strFromDate = strStockDate.Substring(1, strStockDate.IndexOf(",") - 2);
                            string strToDate = strStockDate.Substring(strStockDate.IndexOf(",") + 2, 11);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows so that the outer catch logs the error and the method returns null.
                throw;
            }
            {
                {
                    // validateCLFileCSV passes "CL", which matches neither this test nor the
                    // PR/PRODUCT one, so its table is returned as parsed.
                    if (Selection.StartsWith("IN") || Selection.Contains("SALE") || Selection.StartsWith("DN") || Selection.Contains("PURCHASE") || Selection.StartsWith("OT") || Selection.Contains("ADJUSTMENT"))
                    {
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            if (table.Rows[i]["salequantity"].ToString() != "")
                            {
                                table.Rows[i]["salequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(table.Rows[i]["salequantity"].ToString()));
                            }
                            if (table.Rows[i]["freequantity"].ToString() != "")
                            {
                                table.Rows[i]["freequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(table.Rows[i]["freequantity"].ToString()));
                            }

                            if (table.Rows[i]["prst"].ToString() != "")
                            {
                                table.Rows[i]["prst"] = string.Format("{0:0.00}", Convert.ToDouble(table.Rows[i]["prst"].ToString()));
                            }

                            // Each listed placeholder text, matched exactly including spaces, is
                            // replaced with the 1900-01-01 string built above; other values are
                            // left unchanged.
                            switch (table.Rows[i]["expirydate"].ToString())
                            {
                                case "":
                                    table.Rows[i]["expirydate"] = strEncAbsentNoDate;
                                    break;
                                case "12:00:00 A":
                                    table.Rows[i]["expirydate"] = strEncAbsentNoDate;
                                    break;
                                case "0         ":
                                    table.Rows[i]["expirydate"] = strEncAbsentNoDate;
                                    break;
                                case "  /  /    ":
                                    table.Rows[i]["expirydate"] = strEncAbsentNoDate;
                                    break;
                                case "12:00:00 AM":
                                    table.Rows[i]["expirydate"] = strEncAbsentNoDate;
                                    break;
                                case "0":
                                    table.Rows[i]["expirydate"] = strEncAbsentNoDate;
                                    break;
                                case "/  /":
                                    table.Rows[i]["expirydate"] = strEncAbsentNoDate;
                                    break;
                                case "-  -":
                                    table.Rows[i]["expirydate"] = strEncAbsentNoDate;
                                    break;
                                case "00:00:00":
                                    table.Rows[i]["expirydate"] = strEncAbsentNoDate;
                                    break;
                            }
                        }
                    }
                    else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                    {
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            // Every row of a product file gets status 1.
                            table.Rows[i]["status"] = "1";
                        }
                    }
                    // Marks all rows unchanged before the table is returned.
                    table.AcceptChanges();
                    dt = table;
                }
            }

        }
        catch (Exception ex)
        {
            // The error is logged and dt stays null.
            objModel.WriteToLogFile("Error : ", ex.Message);
        }
        return dt;
    }

    /// <summary>
    /// Compares the first bytes of the file with the byte-order marks of the encodings returned
    /// below and returns ASCII when none matches.
    /// </summary>
    public Encoding GetEncoding(string filename)
    {
        byte[] Unicode = new byte[4];
        using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
        {
            // Read can return fewer than four bytes; for a short file the rest of the buffer stays
            // zero.
            fileStream.Read(Unicode, 0, 4); // read the first 4 bytes
        }
        if (Unicode[0] == 0x2b && Unicode[1] == 0x2f && Unicode[2] == 0x76)
        {
            return Encoding.UTF7;
        }
        if (Unicode[0] == 0xef && Unicode[1] == 0xbb && Unicode[2] == 0xbf)
        {
            return Encoding.UTF8;
        }
        if (Unicode[0] == 0xff && Unicode[1] == 0xfe)
        {
            return Encoding.Unicode;
        } //UTF-16LE
        if (Unicode[0] == 0xfe && Unicode[1] == 0xff)
        {
            return Encoding.BigEndianUnicode;
        } //UTF-16BE
        if (Unicode[0] == 0 && Unicode[1] == 0 && Unicode[2] == 0xfe && Unicode[3] == 0xff)
        {
            return Encoding.UTF32;
        }
        return Encoding.ASCII;
    }

    /// <summary>
    /// Moves a processed file into a per-day BACKUP folder under CLOSINGFILEPATH, renaming it with
    /// a timestamp and a .txt extension.
    /// </summary>
    public void fileBackup(string filename)
    {
        string path;
        string datetime;

        DateTime dt = System.DateTime.Now;
        DateTime date = dt.Date;
        // The folder name uses the day with an abbreviated month name, in the format ddMMMyyyy.
        datetime = date.ToString("ddMMMyyyy");

        if (!System.IO.Directory.Exists(CLOSINGFILEPATH + @"\BACKUP\" + datetime))
            System.IO.Directory.CreateDirectory(CLOSINGFILEPATH + @"\BACKUP\" + datetime);

        // Drops the last four characters, so XY_D01_CLOSINGSTOCK.csv becomes XY_D01_CLOSINGSTOCK
        // and then XY_D01_CLOSINGSTOCK_ followed by a yyyyMMddHHmm stamp and .txt.
        string strfilename = filename.Substring(0, filename.Length - 4);
        string txt = "_";
        path = strfilename + txt + System.DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";
        // Overwrite is on, so backing up the same name twice in one minute keeps only the later
        // copy.
        System.IO.File.Copy(CLOSINGFILEPATH + "\\" + filename, CLOSINGFILEPATH + @"\BACKUP\" + datetime + @"\" + path, true);
        // The original is deleted only after the copy succeeds, since a failed Copy throws before
        // this line.
        System.IO.File.Delete(CLOSINGFILEPATH + "\\" + filename);
    }

    /// <summary>
    /// Formats a byte count with the largest unit of 1024 that fits: 1536 gives 1.5 KB, 2048 gives
    /// 2 KB and 1572864 gives 1.5 MB. Zero or negative counts give 0 Bytes.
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



    #endregion
}
