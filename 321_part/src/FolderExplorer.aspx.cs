/*
 * Code-behind for a page that lets a logged-in user browse, view, upload, delete and download
 * files inside folders listed in the FolderAccessPaths table. Page_Load runs on every request and
 * creates the shared ODBC connection that the click handlers use later in the same request. On the
 * first request it fills the folder drop-down. On every request it reads the user's role XML, and
 * the role entries found there switch on the Delete, Download and Upload buttons. Each handler
 * that touches disk first passes the folder through IsConfiguredFolder. Delete and Upload write
 * one FolderAccessLog row per file before changing that file on disk.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using Ionic.Zip;


public partial class FolderExplorer : System.Web.UI.Page
{
    GenClass dtGen = new GenClass();
    Export exp = new Export();

    string strLoginId;
    string strQuery = "";
    /// <summary>
    /// Created fresh in Page_Load on every request and reused by the click handlers, which ASP.NET
    /// runs after Load, so a handler can only use it once Page_Load has assigned it.
    /// </summary>
    OdbcConnection conn;
    string strConnString = "";
    DataTable dtErrorList = new DataTable();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Null when the session has no login; the role file name below is then built from an empty
        // prefix.
        strLoginId = (string) Session["LoginId"];

        Session["ErrorLocation"]        = "Error in FolderExplorer.aspx.cs:In Page_Load()";
        Session["ErrorPosition"]        = "Before binding of the ddlFolderPath dropdownlist";

        try
        {
            strConnString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            // The folder list is bound only on the first request; on postbacks the drop-down items
            // come back from view state, and IsConfiguredFolder relies on those items.
            if (Page.IsPostBack == false)
            {
                string strSelect = "SELECT FolderPath as ID, FolderName as NAME FROM FolderAccessPaths ";

                OdbcDataAdapter dBAdapater = new OdbcDataAdapter(strSelect, conn);
                DataSet dVdataSets = new DataSet();
                // A timeout of zero lets the query wait without a time limit.
                dBAdapater.SelectCommand.CommandTimeout = 0;
                dBAdapater.Fill(dVdataSets, "DISTRIBUTORMASTER");
                conn.Close();

                ddlFolderPath.DataSource = dVdataSets;
                ddlFolderPath.DataTextField = "Name";
                ddlFolderPath.DataValueField = "ID";
                ddlFolderPath.DataBind();
                // The placeholder sits at index 0, which is why IsConfiguredFolder starts at 1 and
                // upload requires SelectedIndex above 0.
                ddlFolderPath.Items.Insert(0, "Select Folder");
            }

            // The role file is named per user, for example login "abc" reads
            // treeimgs\abcRoleAccess.XML under the application root.
            XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs" + "\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver set, external DTDs and entities referenced by the file are not
            // fetched.
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();

            XmlNode node = doc.DocumentElement;
            // Flattens every text value in the role tree into lbNodes, which the loop below then
            // matches against the three action names.
            AddWithChildren(node, 1);

            // Buttons are only ever set Enabled here, never disabled, and a match must equal the
            // list item text exactly.
            foreach (System.Web.UI.WebControls.ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "FolderExplorer - Delete":
                        ImgBtnDelete.Enabled = true;
                        break;
                    case "FolderExplorer - Download":
                        ImgBtnDownload.Enabled = true;
                        break;
                    case "FolderExplorer - Upload":
                        ImgBtnUpload.Enabled = true;
                        break;
                }
            }
        }
        catch (OdbcException odbcexp)
        {
            exp.WriteToLog("ImportOneDistributor.aspx.cs:In Page_Load Function", odbcexp.ToString());
        }
        finally
        {
            // Runs after both the first-load query and postbacks, so the connection is left closed
            // between requests.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }


    /// <summary>
    /// Depth-first walk: element nodes have a null Value, so in practice only leaf nodes such as
    /// text add entries. Only elements are descended into, so attributes never add entries.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strnodename;

        strnodename = xnod.Value;
        if (strnodename != null)
        {
            lbNodes.Items.Add(strnodename);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode curChild = xnod.FirstChild; curChild != null; curChild = curChild.NextSibling)
                {
                    AddWithChildren(curChild, intLevel + 1);
                }
            }
        }
    }
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {

    }


    /// <summary>
    /// Returns true when the path equals or lies under one of the folders in the drop-down.
    /// Example: base "C:\Data" becomes "C:\Data\"; "C:\Data\Sub" becomes "C:\Data\Sub\" and
    /// matches, while "C:\Data2" becomes "C:\Data2\" and does not.
    /// </summary>
    private bool IsConfiguredFolder(string strFolder)
    {
        try
        {
            // GetFullPath resolves ".." segments before the prefix test, and the forced trailing
            // backslash stops one folder name from matching a longer sibling name.
            string strFull = Path.GetFullPath(strFolder).TrimEnd('\\') + "\\";
            // Index 0 is the "Select Folder" placeholder, so it is skipped.
            for (int i = 1; i < ddlFolderPath.Items.Count; i++)
            {
                string strBase = Path.GetFullPath(ddlFolderPath.Items[i].Value).TrimEnd('\\') + "\\";
                if (strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }
        catch (Exception)
        {
        }
        return false;
    }


    /// <summary>
    /// Lists the files of txtFolderPath whose names contain the search text, binds them to grdFiles
    /// newest first and reports the count; shared by the search, delete and upload handlers.
    /// </summary>
    private void GetFilesFromFolder()
    {
        try
        {
            if (txtFolderPath.Text != "" && IsConfiguredFolder(txtFolderPath.Text))
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("Length", typeof(string));
                dt.Columns.Add("CreationTime", typeof(DateTime));

                DirectoryInfo dir = new DirectoryInfo(Path.Combine(txtFolderPath.Text, ""));
                // An empty search key gives "*.*"; a key of "inv" gives "*inv*.*", matching names
                // with "inv" anywhere.
                string pattern = "*" + txtSearchKey.Text + "*.*";
                FileInfo[] files = dir.GetFiles(pattern);

                foreach (FileInfo file in files)
                {
                    DataRow dr = dt.NewRow();
                    dr["Name"] = file.Name.ToString();
                    dr["Length"] = file.Length.ToString();
                    // The CreationTime column is filled from LastWriteTime, so the sort below
                    // orders files by last change.
                    dr["CreationTime"] = file.LastWriteTime;

                    dt.Rows.Add(dr);
                }

                // DataView.ToTable copies the rows in sorted order so the grid shows the most
                // recently written file first.
                var dtDesc = new DataView(dt) { Sort = "CreationTime DESC" }.ToTable();

                if (dtDesc.Rows.Count > 0)
                {
                    grdFiles.Visible = true;
                    grdFiles.DataSource = dtDesc;
                    grdFiles.DataBind();

                    // files.Length matches the row count here because every file found becomes
                    // exactly one row.
                    lblMessage.Text = files.Length + " files found";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                }
                else
                {
                    grdFiles.Visible = false;
                    lblMessage.Text = "No files found";
                }
            }
            else
            {
                lblMessage.Text = "No Folder Selected";
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("FolderExplorer.aspx.cs :GetFilesFromFolder() ", Exp.ToString());
            lblMessage.Text = "Error While Accessing Files.";
            lblMessage.ForeColor = System.Drawing.Color.Red;
        }
    }


    /// <summary>
    /// Shows the text of exactly one checked file in txtFileDisplay; zero or several checked files
    /// only produce a message.
    /// </summary>
    protected void ImgBtnView_Click(object sender, ImageClickEventArgs e)
    {
        try
        {
            this.Reset();
            string strFileContent = "";
            string strFolderpath = txtFolderPath.Text;
            lblMessage.Text = "";

            string strFileName = "";
            int intFileCount = 0;
            // When several boxes are checked only the last one's name is kept, but the count still
            // blocks viewing.
            foreach (DataGridItem item in grdFiles.Items)
            {
                CheckBox checkbox = item.FindControl("chkboxFileName") as CheckBox;
                if (checkbox.Checked == true)
                {
                    // GetFileName strips any directory part from the checkbox text, so the file
                    // read is always directly inside the chosen folder.
                    strFileName = Path.GetFileName(checkbox.Text);
                    intFileCount++;
                }
            }

            if (intFileCount > 0)
            {
                if (intFileCount == 1)
                {
                    // Any name containing "zip" in any letter case is refused, not only names
                    // ending in .zip.
                    if (strFileName.ToString().ToUpper().Contains("ZIP") == false)
                    {
                        // If the folder check fails or the file is gone, nothing is shown and no
                        // message is set.
                        if (IsConfiguredFolder(strFolderpath) && File.Exists(Path.Combine(strFolderpath, strFileName.ToString())))
                        {
                            // Encoding.Default is the server's system code page, so files in
                            // another encoding may show wrong characters.
                            using (StreamReader sr = new StreamReader(Path.Combine(strFolderpath, strFileName.ToString()), System.Text.Encoding.Default))
                            {
                                strFileContent = sr.ReadToEnd();
                            }

                            txtFileDisplay.Text = strFileContent;
                            txtFileDisplay.Visible = true;
                        }
                    }
                    else
                    {
                        lblMessage.Text = "Zip file can not be viewed";
                        lblMessage.ForeColor = System.Drawing.Color.Red;
                    }
                }
                else
                {
                    txtFileDisplay.Text = "";
                    lblMessage.Text = "Only One File can be viewed at time";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                }
            }
            else
            {
                lblMessage.Text = "No File Selected for Viewing";
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnView_Click() ", Exp.ToString());
            lblMessage.Text = "Error While Viewing Files.";
            lblMessage.ForeColor = System.Drawing.Color.Red;
        }
    }


    /// <summary>
    /// Deletes every checked file in the current folder, logging one FolderAccessLog row for each
    /// just before its file is removed, then refreshes the grid.
    /// </summary>
    protected void ImgBtnDelete_Click(object sender, ImageClickEventArgs e)
    {
        this.Reset();

        List<string> strDelete = new List<string>();
        OdbcCommand odbcCommand = new OdbcCommand();

        try
        {
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            foreach (DataGridItem item in grdFiles.Items)
            {
                CheckBox checkbox = item.FindControl("chkboxFileName") as CheckBox;
                Label propertylabel = (Label)item.FindControl("lblLength");

                if (checkbox.Checked == true && IsConfiguredFolder(txtFolderPath.Text))
                {
                    // Each entry is "full path (size)", so the log description carries the file
                    // size; for example "C:\Data\a.txt (120)".
                    strDelete.Add(Path.Combine(txtFolderPath.Text, Path.GetFileName(checkbox.Text) + " (" + propertylabel.Text + ")"));
                }
            }


            if (strDelete.Count > 0)
            {
                foreach (string strFileName in strDelete)
                {
                    // ODBC binds "?" placeholders by position, so the three AddWithValue calls
                    // must stay in UserId, IPAddress, description order; the "@" names are not
                    // used for matching.
                    strQuery = "Insert Into FolderAccessLog " +
                    "([UserId],[IPAddress],[ActionDateTime],[ActionType],[ActionDescription]) " +
                    "Values(?,?,getdate(),'Delete',?)";

                    odbcCommand.Connection = conn;
                    odbcCommand.CommandText = strQuery;
                    // The same command object is reused for each file, so the previous file's
                    // parameters are cleared first.
                    odbcCommand.Parameters.Clear();
                    odbcCommand.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? "");
                    odbcCommand.Parameters.AddWithValue("@IPAddress", (string)Session["IPAddress"] ?? "");
                    odbcCommand.Parameters.AddWithValue("@ActionDescription", strFileName);
                    // If the insert throws, the catch below ends the loop, so that file and any
                    // later ones are neither logged nor deleted.
                    odbcCommand.ExecuteNonQuery();

                    // Cuts the size suffix back off at the last " (", turning "C:\Data\a.txt
                    // (120)" back into "C:\Data\a.txt", even when the file name itself contains "
                    // (".
                    File.Delete(strFileName.Substring(0, strFileName.LastIndexOf(" (")));
                }
            }
            else
            {
                lblErrorMessge.Text = " Record not selected for deletion ";
                lblErrorMessge.ForeColor = System.Drawing.Color.Red;
            }

            // Reloads the grid so deleted files disappear from it.
            this.GetFilesFromFolder();

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

        }
        catch (Exception Exp)
        {
            exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnDelete_Click() ", Exp.ToString());
            lblMessage.Text = "Error While Deleting.";
            lblMessage.ForeColor = System.Drawing.Color.Red;
        }
    }


    /// <summary>
    /// Packs every checked file into one zip, streams it as an attachment and ends the response.
    /// </summary>
    protected void ImgBtnDownload_Click(object sender, ImageClickEventArgs e)
    {
        this.Reset();

        List<string> strDelete = new List<string>();

        try
        {
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            foreach (DataGridItem item in grdFiles.Items)
            {
                try
                {
                    CheckBox checkbox = item.FindControl("chkboxFileName") as CheckBox;
                    // A failure on one row is logged and the remaining rows are still checked.
                    if (checkbox.Checked == true && IsConfiguredFolder(txtFolderPath.Text))
                    {
                        strDelete.Add(Path.Combine(txtFolderPath.Text, Path.GetFileName(checkbox.Text)));
                    }
                }
                catch (Exception Exp)
                {
                    exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnDownload_Click() ", Exp.ToString());
                }
            }

            if (strDelete.Count > 0)
            {
                lblMessage.Text = "File Downloaded successfully.";
                lblMessage.ForeColor = System.Drawing.Color.Green;
                using (ZipFile zip = new ZipFile())
                {
                    // In this zip library a threshold of -1 turns off parallel compression.
                    zip.ParallelDeflateThreshold = -1;
                    // Entry names are always written with the archive's alternate encoding, so
                    // names outside plain ASCII keep their characters.
                    zip.AlternateEncodingUsage = ZipOption.Always;
                    // All selected files go into a "Files" folder inside the archive.
                    zip.AddDirectoryByName("Files");
                    foreach (string strFileName in strDelete)
                    {
                        try
                        {
                            // A file that cannot be added is logged and skipped, and the archive
                            // is still sent with the rest.
                            zip.AddFile(strFileName, "Files");
                        }
                        catch (Exception Exp)
                        {
                            exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnDownload_Click() ", Exp.ToString());
                        }
                    }

                    Response.Clear();
                    // The name carries a day, short month, year, hour, minute and second stamp, so
                    // repeated downloads get distinct names.
                    string zipName = String.Format("SelsalixFiles_{0}.zip", DateTime.Now.ToString("ddMMMyyyyHHmmss"));
                    Response.ContentType = "application/zip";
                    Response.ClearContent();
                    // Clearing content and headers drops any buffered page output so that only the
                    // zip bytes reach the client.
                    Response.ClearHeaders();
                    Response.AddHeader("content-disposition", "attachment; filename=" + zipName);
                    zip.Save(Response.OutputStream);
                    Response.Flush();
                }

                conn.Close();
                // Response.End stops the request here, so the grid refresh below runs only when
                // nothing was selected.
                System.Web.HttpContext.Current.Response.End();
            }
            else
            {
                lblErrorMessge.Text = " Record not selected for downloading ";
                lblErrorMessge.ForeColor = System.Drawing.Color.Red;
            }

            this.GetFilesFromFolder();

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnDownload_Click() ", Exp.ToString());
            lblMessage.Text = "Error While Download.";
            lblMessage.ForeColor = System.Drawing.Color.Red;
        }
    }


    /// <summary>
    /// Switching folders copies the chosen path into txtFolderPath, which every other handler
    /// reads, and clears the grid, viewer and messages.
    /// </summary>
    protected void ddlFolderPath_SelectedIndexChanged(object sender, EventArgs e)
    {
        txtFolderPath.Text = ddlFolderPath.SelectedValue.ToString();
        txtFileDisplay.Text = "";
        txtSearchKey.Text = "";
        txtFileDisplay.Visible = false;
        lblFileExist.Text = "";
        lblMessage.Text = "";
        grdFiles.DataSource = null;
        grdFiles.DataBind();
    }


    /// <summary>
    /// Hides any previously viewed file and relists the current folder with the current search
    /// text.
    /// </summary>
    protected void ImgBtnSearch_Click(object sender, ImageClickEventArgs e)
    {
        this.Reset();
        txtFileDisplay.Text = "";
        txtFileDisplay.Visible = false;
        GetFilesFromFolder();
    }


    /// <summary>
    /// Saves every posted file into the selected folder, refusing the whole batch when any name
    /// already exists there, and logs each save before it happens.
    /// </summary>
    protected void ImgBtnUpload_Click(object sender, ImageClickEventArgs e)
    {
        this.Reset();
        string strFilePath;
        strFilePath = txtFolderPath.Text;
        lblFileExist.ForeColor = System.Drawing.Color.Green;
        OdbcCommand odbcCommand = new OdbcCommand();
        // Opened before the try so the finally below always closes it.
        conn.Open();
        try
        {

        HttpFileCollection fileCollection = Request.Files;

        bool blStatus = true;

        lblMessage.Text = "";
        lblFileExist.Text = "";

        // Index 0 is the "Select Folder" placeholder, so a real folder must be chosen.
        if (ddlFolderPath.SelectedIndex > 0)
        {

            if (strFilePath != "" && IsConfiguredFolder(strFilePath))
            {
                // First pass only checks for name clashes; a single existing file stops every file
                // from being saved.
                for (int i = 0; i < fileCollection.Count; i++)
                {
                    var newFileName = Path.Combine(strFilePath, Path.GetFileName(fileCollection[i].FileName));
                    if (File.Exists(newFileName))
                    {
                        blStatus = false;
                    }
                }

                if (blStatus == true)
                {
                    for (int i = 0; i < fileCollection.Count; i++)
                    {
                        // Each file is logged and then saved in its own try, so one failure marks
                        // the batch as failed but the remaining files are still saved.
                        if (fileCollection[i] != null)
                        {
                            try
                            {
                                strQuery = "Insert Into FolderAccessLog " +
                                "([UserId],[IPAddress],[ActionDateTime],[ActionType],[ActionDescription]) " +
                                "Values(?,?,getdate(),'Upload',?)";

                                odbcCommand.Connection = conn;
                                odbcCommand.CommandText = strQuery;
                                odbcCommand.Parameters.Clear();
                                odbcCommand.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? "");
                                odbcCommand.Parameters.AddWithValue("@IPAddress", (string)Session["IPAddress"] ?? "");
                                // Logs the target path built the same way as the save below, with
                                // GetFileName dropping any client-side directory part.
                                odbcCommand.Parameters.AddWithValue("@ActionDescription", Path.Combine(strFilePath, Path.GetFileName(fileCollection[i].FileName)));
                                odbcCommand.ExecuteNonQuery();

                                fileCollection[i].SaveAs(Path.Combine(strFilePath, Path.GetFileName(fileCollection[i].FileName)));
                            }
                            catch (Exception Exp)
                            {
                                exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnUpload_Click() ", Exp.ToString());
                                // A later failure overwrites the message, so only the last failed
                                // file name is shown.
                                lblFileExist.Text = lblMessage.Text + "Error saving file <b>" + fileCollection[i].FileName + "</b>";
                                blStatus = false;
                                lblFileExist.ForeColor = System.Drawing.Color.Red;
                            }
                        }
                    }
                    if (blStatus == true)
                    {
                        lblFileExist.Text = lblMessage.Text + "Files Uploaded Successfully ";
                    }
                }
                else
                {
                    lblFileExist.Text = lblMessage.Text + "Files Already Exist ";
                    lblFileExist.ForeColor = System.Drawing.Color.Red;
                }
            }
            else
            {
                // Reached when the folder text is empty or not configured; the message depends on
                // the state of File1 and stays empty when a non-empty file was chosen.
                if (File1.Value == "")
                {
                    lblFileExist.Text = lblFileExist.Text + "  Please Select File or Folder ";
                    lblFileExist.ForeColor = System.Drawing.Color.Red;
                }
                else if (File1.PostedFile.ContentLength < 1)
                {
                    lblFileExist.Text = lblFileExist.Text + "  Empty File Selected ";
                    lblFileExist.ForeColor = System.Drawing.Color.Red;
                }
            }

            this.GetFilesFromFolder();
            conn.Close();
        }
        else
        {
            lblFileExist.Text = lblMessage.Text + " Please select folder for upload ";
            lblFileExist.ForeColor = System.Drawing.Color.Red;
        }
        }
        finally
        {
            conn.Close();
        }
    }



    /// <summary>
    /// Clears the three message labels; each action handler calls it first so messages from the
    /// previous action do not linger.
    /// </summary>
    public void Reset()
    {
        lblErrorMessge.Text = "";
        lblMessage.Text = "";
        lblFileExist.Text = "";
    }
}
