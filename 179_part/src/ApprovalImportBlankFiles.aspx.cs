/*
 * Lets a user review text files left in a blank-files folder and decide, per file, whether to pass
 * them on for importing or delete them. btnGo_Click reads the folder path from the settings table
 * and adds a grid row for each DATERANGE line of each file, looking up the distributor by the ERP
 * code in the file name. It keeps that table in Session["dtBlank"] and the folder path in
 * Session["MovedBlankFiles"]. The three radio-button handlers mark rows of that session table by
 * serial number, and btnImport_Click later walks it to copy approved files onward and to remove
 * approved or deleted files from the folder. Go must therefore run before any radio change or
 * import in the same session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.IO;
using CLImport;
using AltaTec;
using System.Web.UI.WebControls;
using System.Net.Mail;
using AjaxControlToolkit;

public partial class ApprovalImportBlankFiles : System.Web.UI.Page
{
    DataTable dtErrorList = new DataTable();
    bool flagBlankFilePathFolder = true;
    string strConnString = "", strLoginId, strQuery;
    OdbcConnection conn;
    /// <summary>
    /// Zero-based row position in the session table, which the radio handlers derive as SrNo minus
    /// one.
    /// </summary>
    int intIndex = -1;
    int index = -1;
    GenClass dtGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Reloaded from Session["dtBlank"] at the start of each handler that uses it, because page
    /// fields start fresh on every postback.
    /// </summary>
    DataTable dtFile = new DataTable();
    string ReceivePath = "";
    string ReceiveFinalPath = "";
    string COMPANYALIAS = "";
    string strIMPORTINGPROCESS = "";
    string IFIToolPath = "";
    string MovedBlankFiles = "";
    private bool flgRowUpdated;
    private void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        Session["ErrorLocation"] = "Error in ApprovalImportBlankFiles.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the Grid of Blank files";
        try
        {
            // The reject-type list is bound only on the first request and holds a single fixed
            // entry, Blank File with Id 1.
            if (!Page.IsPostBack)
            {
                // The Process button stays hidden until btnGo_Click has found files to review.
                btnProcess.Visible = false;
                DataTable dtRejectType = new DataTable();
                dtRejectType.Columns.Add("Id", typeof(int));
                dtRejectType.Columns.Add("Name", typeof(string));
                DataRow dr = dtRejectType.NewRow();
                dr["Id"] = 1;
                dr["Name"] = "Blank File";
                dtRejectType.Rows.Add(dr);
                lstRejectType.DataSource = dtRejectType;
                lstRejectType.DataTextField = "Name";
                lstRejectType.DataValueField = "Id";
                lstRejectType.DataBind();
            }
        }
        catch (OdbcException oEx)
        {
            exp.WriteToLog("ApprovalImportBlankFiles.aspx.cs:In Page_Load Function", oEx.ToString());
        }
    }

    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///        Required method for Designer support - do not modify
    ///        the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
    }

    protected void btnImport_Click(object sender, EventArgs e)
    {
        string strStatus = Request.Form["MyRadioButton"];
        AltaTecClass obj = new AltaTecClass(System.DateTime.Today);
        FileAddToDB objTestMail = new FileAddToDB();

        DataTable dt = new DataTable();
        // Holds the rows built by btnGo_Click, with the Approved and Delete flags set by the radio
        // handlers.
        dtFile = (DataTable)Session["dtBlank"];

        strConnString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // The connection is opened before the try, so the finally that closes it covers only work
        // after a successful open.
        conn.Open();
        try
        {
            string filename = string.Empty;

            // This is the folder path that btnGo_Click stored, and every file is read from and
            // deleted in this folder.
            string localSettingsPath = (string)Session["MovedBlankFiles"];
            string strPeriodRejectDiffPath = string.Empty;
            string strPeriodRejectedFilesPath = string.Empty;
            for (int i = 0; i < dtFile.Rows.Count; i++)
            {
                // DiffCutOffDate holds the distributor's formatted cut-off date from btnGo_Click's
                // lookup, or is empty when the left join found no file-type settings. It decides
                // which destination folder is used below.
                string diffDate = dtFile.Rows[i]["DiffCutOffDate"].ToString();

                //Setting Period Reject Diiferential Folder
                OdbcCommand cm1 = new OdbcCommand("select name from settings where id='PeriodRejectedDiffPath'", conn);

                // Both destination folders are read again from the settings table for every row. A
                // missing setting leaves the previous value in place, which starts out empty.
                object rId = cm1.ExecuteScalar();
                if (rId != null)
                {
                    strPeriodRejectDiffPath = (string)rId;
                }
                //Setting Whole Folder
                cm1 = new OdbcCommand("select name from settings where id='WholeFileBackupPath'", conn);

                rId = cm1.ExecuteScalar();
                if (rId != null)
                {
                    strPeriodRejectedFilesPath = (string)rId;
                }

                // Grid rows store the name without its extension, so .txt is added back; this
                // assumes the files on disk carry that extension.
                filename = dtFile.Rows[i]["FileName"].ToString() + ".txt";

                // Each flag is checked for empty text first. A row never touched by a radio button
                // holds DBNull in Delete, whose text is empty, while Approved starts at 0.
                // Approval is checked before deletion.
                if (!String.IsNullOrEmpty(dtFile.Rows[i]["Approved"].ToString()) && Convert.ToInt32(dtFile.Rows[i]["Approved"].ToString()) == 1)
                {
                    // With a cut-off date, the file is first passed to SplitApprovedBlankFiles and
                    // then copied whole to the WholeFileBackupPath folder. Without one, it is
                    // copied unchanged to the PeriodRejectedDiffPath folder. An existing file of
                    // the same name is overwritten in either case.
                    if (!String.IsNullOrEmpty(diffDate))
                    {
                        obj.SplitApprovedBlankFiles(filename, localSettingsPath);
                        System.IO.File.Copy(localSettingsPath + "//" + filename, strPeriodRejectedFilesPath + "//" + filename, true);
                    }
                    else
                    {
                        System.IO.File.Copy(localSettingsPath + "//" + filename, strPeriodRejectDiffPath + "//" + filename, true);
                    }
                    // After either copy the file is removed from the review folder, so the next Go
                    // no longer lists it.
                    obj.DeleteFileFromFolder(filename, localSettingsPath);
                }
                else if (!String.IsNullOrEmpty(dtFile.Rows[i]["Delete"].ToString()) && Convert.ToInt32(dtFile.Rows[i]["Delete"].ToString()) == 1)
                {
                    // Deleted files are removed without a copy. Rows marked NoAction, or left
                    // unmarked, keep their file in place for a later review.
                    obj.DeleteFileFromFolder(filename, localSettingsPath);
                }
            }

            // Clearing the grid means Go must run again before more rows can be marked.
            gvBlankFileDetails.DataSource = null;
            gvBlankFileDetails.DataBind();

            btnProcess.Visible = false;
            lblErrorMsg.Text = "Approved files are submitted for next importing.";
            lblErrorMsg.ForeColor = System.Drawing.Color.Green;
        }
        catch (Exception ex)
        {
            // A failure stops the loop at that row. Files already handled stay handled, and the
            // success message above is not set.
            objTestMail.WriteToLogFile("btnImport_Click", ex.Message + ex.StackTrace);
        }
        finally
        {
            conn.Close();
        }

        objTestMail.WriteToLogFile("Approval Import Blank Files Ended ", DateTime.Now.ToString() + Environment.NewLine);
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Turns a byte count into a readable size using 1024-based units and at most two decimals. For
    /// example, 1536 gives 1.5 KB and 512 gives 512 Bytes. Zero or negative counts fall through to
    /// 0 Bytes.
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
    /// <summary>
    /// Filles the BlankFile Details for approval process
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMsg.Text = "";
            btnProcess.Visible = true;
            strConnString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            OdbcCommand cm = new OdbcCommand("select name from settings where id='MovedBlankFiles'", conn);
            object rId = cm.ExecuteScalar();
            if (rId != null)
            {
                MovedBlankFiles = (string)rId;
            }
            // When the setting is absent, MovedBlankFiles stays empty and the folder check fails,
            // so nothing is listed and only a log entry records it.
            if (!Directory.Exists(MovedBlankFiles))
            {
                flagBlankFilePathFolder = false;
                exp.WriteToLog("Folder does not Exist :" + MovedBlankFiles, "Page_Load()");
            }
            else
            {
                // The path is stored for btnImport_Click, which reads and deletes files in this
                // folder.
                Session["MovedBlankFiles"] = MovedBlankFiles;
                DataTable dtTemp = new DataTable();
                dtTemp.Columns.Add(new DataColumn("FileName", typeof(string)));
                dtTemp.Columns.Add(new DataColumn("DistributorId", typeof(string)));
                dtTemp.Columns.Add(new DataColumn("DistributorName", typeof(string)));
                dtTemp.Columns.Add(new DataColumn("ERPCode", typeof(string)));
                dtTemp.Columns.Add(new DataColumn("DiffCutOffDate", typeof(string)));
                dtTemp.Columns.Add(new DataColumn("FileType", typeof(string)));
                dtTemp.Columns.Add(new DataColumn("FileDate", typeof(string)));
                dtTemp.Columns.Add(new DataColumn("DateRange", typeof(string)));
                dtTemp.Columns.Add(new DataColumn("Approved", typeof(int)));
                // FileDate1 keeps the creation time as a real DateTime so the rows sort in time
                // order; it is dropped after sorting.
                dtTemp.Columns.Add(new DataColumn("FileDate1", typeof(DateTime)));
                DirectoryInfo localSettingsFolder = new DirectoryInfo(MovedBlankFiles);
                localSettingsFolder = new DirectoryInfo(MovedBlankFiles);
                FileInfo[] localSettingsFile = localSettingsFolder.GetFiles("*.*");
                string distributorId = string.Empty;
                string strDiffCutOffDate = string.Empty;
                foreach (FileInfo localFilename in localSettingsFile)
                {
                    // SCHEMA.INI is skipped in any letter case. Every other file is expected to
                    // have a name made of underscore-separated parts.
                    if (localFilename.Name.ToString().ToUpper() != "SCHEMA.INI")
                    {
                        DataRow drFile = dtTemp.NewRow();
                        distributorId = localFilename.Name.ToString();
                        // For a name such as A_E100_SALES.txt, the parts are A, E100 and
                        // SALES.txt. E100 is looked up as the ERP code, SALES becomes the file
                        // type, and FileName is A_E100_SALES, the text before the first dot. A
                        // name with fewer than three parts, or an ERP code with no distributor
                        // row, throws and ends the listing in the catch below.
                        string[] s = distributorId.Split('_');
                        #region
                        DataTable dtDistributor = new DataTable();
                        DataSet dsDistributor = new DataSet();
                        strQuery = "select PDistributor.DistributorId,Distributor,ERPCode, " +
                            "REPLACE(CONVERT(CHAR(11),DiffCutOffDate, 106),' ','-') as DiffCutOffDate " +
                            " from PDistributor " +
                            "left join DistributorFileTypeSettings on PDistributor.DistributorId= DistributorFileTypeSettings.DistributorId " +
                            "where ERPCode = ?";
                        OdbcDataAdapter oadpDistributor = new OdbcDataAdapter(strQuery, conn);
                        oadpDistributor.SelectCommand.Parameters.AddWithValue("@ERPCode", s[1].ToString());
                        oadpDistributor.SelectCommand.CommandTimeout = 0;
                        // When the left join yields several settings rows for one distributor,
                        // only the first is used.
                        oadpDistributor.Fill(dsDistributor);
                        dtDistributor = dsDistributor.Tables[0];
                        drFile["FileName"] = distributorId.Split('.')[0];
                        drFile["DistributorId"] = dtDistributor.Rows[0]["DistributorId"].ToString();
                        drFile["DistributorName"] = dtDistributor.Rows[0]["Distributor"].ToString();
                        drFile["ERPCode"] = dtDistributor.Rows[0]["ERPCode"].ToString();
                        drFile["DiffCutOffDate"] = dtDistributor.Rows[0]["DiffCutOffDate"].ToString();
                        drFile["FileType"] = s[2].ToString().Split('.')[0];
                        string daterange = string.Empty;
                        string filePath = MovedBlankFiles + "\\" + distributorId;
                        string[] lines = System.IO.File.ReadAllLines(filePath);
                        // The file's creation time, not its contents, supplies both the displayed
                        // file date and the sort key.
                        DateTime creation = System.IO.File.GetCreationTime(filePath);
                        drFile["FileDate"] = creation.ToString("dd-MMM-yyyy HH:mm:ss");
                        drFile["FileDate1"] = creation;
                        drFile["Approved"] = 0;
                        #endregion
                        // Each line containing DATERANGE adds its own copy of the row, so one file
                        // can appear several times with different ranges. An empty file adds one
                        // row marked No DATERANGE. A file that has lines but no DATERANGE line
                        // adds no row.
                        if (lines.Length > 0)
                        {
                            foreach (string line in lines)
                            {
                                if (line.Trim() != "" && line.Trim().Contains("DATERANGE"))
                                {
                                    string[] strDateRange = line.Split(',');
                                    // The second and third comma-separated fields are joined by a
                                    // dash with their quotes removed, so a line DATERANGE,"A","B"
                                    // gives the range A-B.
                                    daterange = strDateRange[1].ToString().Replace("\"", "") + "-" + strDateRange[2].ToString().Replace("\"", "");
                                    drFile["DateRange"] = daterange;
                                    DataRow drLine = dtTemp.NewRow();
                                    // Copying the ItemArray into a fresh row lets drFile serve as
                                    // a template again for the next DATERANGE line.
                                    drLine.ItemArray = drFile.ItemArray;
                                    dtTemp.Rows.Add(drLine);
                                }
                            }
                        }
                        else
                        {
                            drFile["DateRange"] = "No DATERANGE";
                            dtTemp.Rows.Add(drFile);
                        }
                    }
                }
                //Sorting dttemp
                DataView view = dtTemp.DefaultView;
                // Newest files come first.
                view.Sort = "FileDate1 DESC";
                dtTemp = view.ToTable();
                dtTemp.Columns.Remove("FileDate1");
                dtTemp.AcceptChanges();
                DataTable dt = new DataTable();
                DataColumn column = new DataColumn();
                column.ColumnName = "SrNo";
                column.DataType = System.Type.GetType("System.Int32");
                column.AutoIncrement = true;
                column.AutoIncrementSeed = 1;
                column.AutoIncrementStep = 1;
                dt.Columns.Add(column);
                // Merging into a table whose first column is an auto-increment SrNo numbers the
                // sorted rows 1, 2, 3 and so on. The radio handlers rely on SrNo minus one being
                // the row's position in this table.
                dt.Merge(dtTemp);
                dt.AcceptChanges();
                if (dt.Rows.Count > 0)
                {
                    gvBlankFileDetails.DataSource = dt;
                    gvBlankFileDetails.DataBind();
                    // Delete and NoAction are added after binding, so they are not grid columns.
                    // They start as DBNull in every row and exist for the session copy that the
                    // radio handlers and btnImport_Click update.
                    dt.Columns.Add(new DataColumn("Delete", typeof(int)));
                    dt.Columns.Add(new DataColumn("NoAction", typeof(int)));
                    Session["dtBlank"] = dt;
                }
                else
                {
                    lblErrorMsg.Text = "Files not found for approval process";
                    btnProcess.Visible = false;
                }

            }

            conn.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ApprovalImportBlankFiles.aspx page, btnGo_Click function", ex.Message);
        }
    }

    protected void gvAssetInfo_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
    }

    protected void gvAssetInfo_SelectedIndexChanged(Object sender, EventArgs e)
    {
    }

    protected void rdbApproved_CheckedChanged(object sender, EventArgs e)
    {
        RadioButton rdb = (RadioButton)sender;
        dtFile = (DataTable)Session["dtBlank"];
        GridViewRow row = (GridViewRow)rdb.NamingContainer;
        Label lbl = (Label)row.FindControl("lblSrNo");

        // The row's SrNo label minus one is its position in the session table, so SrNo 3 updates
        // row 2. This holds only while the grid shows the table in its original order.
        intIndex = Convert.ToInt32(lbl.Text);
        intIndex = intIndex - 1;
        // Choosing Approve clears Delete, so the row carries a single action. Unchecking clears
        // only Approved.
        if (rdb.Checked)
        {
            dtFile.Rows[intIndex]["Delete"] = 0;
            dtFile.Rows[intIndex]["Approved"] = 1;

        }
        else
        {
            dtFile.Rows[intIndex]["Approved"] = 0;
        }
        // The edited table is stored back in the session so the next postback sees these flags.
        dtFile.AcceptChanges();
        Session["dtBlank"] = dtFile;
    }

    protected void rdbDelete_CheckedChanged(object sender, EventArgs e)
        {
        RadioButton rdb = (RadioButton)sender;
        dtFile = (DataTable)Session["dtBlank"];
        GridViewRow row = (GridViewRow)rdb.NamingContainer;
        Label lbl = (Label)row.FindControl("lblSrNo");
        intIndex = Convert.ToInt32(lbl.Text);
        intIndex = intIndex - 1;
        // Choosing Delete clears Approved, and btnImport_Click then deletes the file without
        // copying it.
        if (rdb.Checked)
        {
            dtFile.Rows[intIndex]["Approved"] = 0;
            dtFile.Rows[intIndex]["Delete"] = 1;

        }
        else
        {
            dtFile.Rows[intIndex]["Delete"] = 0;
        }
        dtFile.AcceptChanges();
        Session["dtBlank"] = dtFile;
    }
    protected void rdbNoAction_CheckedChanged(object sender, EventArgs e)
    {
        RadioButton rdb = (RadioButton)sender;
        dtFile = (DataTable)Session["dtBlank"];
        GridViewRow row = (GridViewRow)rdb.NamingContainer;
        Label lbl = (Label)row.FindControl("lblSrNo");
        intIndex = Convert.ToInt32(lbl.Text);
        intIndex = intIndex - 1;
        // NoAction clears both other flags, so btnImport_Click leaves the file alone.
        // btnImport_Click does not read the NoAction flag itself.
        if (rdb.Checked)
        {
            dtFile.Rows[intIndex]["Approved"] = 0;
            dtFile.Rows[intIndex]["Delete"] = 0;
            dtFile.Rows[intIndex]["NoAction"] = 1;

        }
        else
        {
            dtFile.Rows[intIndex]["NoAction"] = 0;
        }
        dtFile.AcceptChanges();
        Session["dtBlank"] = dtFile;
    }
    /// <summary>
    /// Makes each data row clickable. Hovering underlines the row, and a click posts back a Select
    /// command with that row index to gvBlankFileDetails.
    /// </summary>
    protected void gvAssetInfo_RowCreated(object sender, GridViewRowEventArgs e)
    {
        string onClickEvent2 = "Asset360.aspx?AssetTypeId=''&AssetId=" + e.Row.RowIndex;
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Attributes["onmouseover"] =
               "this.style.cursor='pointer';this.style.textDecoration='underline';";

            e.Row.Attributes["onmouseout"] =
                "this.style.textDecoration='none';";

            e.Row.ToolTip = "Click to select row";
            e.Row.Attributes["onclick"] =
                ClientScript.GetPostBackClientHyperlink(this.gvBlankFileDetails,
                "Select$" + e.Row.RowIndex);
        }
    }
}
