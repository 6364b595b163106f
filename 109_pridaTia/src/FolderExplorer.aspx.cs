/*
 * Serves a web page that lists, views, downloads, deletes and uploads files inside server folders
 * listed in the FolderAccessPaths table. Page_Load first checks the user's right to this URL
 * against CONTROLMASTER and CONTROLACCESSRIGHTS. It then fills the folder dropdown on the first
 * request and enables the delete, download and upload buttons from a per-user XML role file. Every
 * button handler returns early when the access check failed, clears the message labels, and checks
 * the folder typed into txtFolderPath against the dropdown's folders with IsAllowedFolder before
 * touching the disk. Deletes and uploads write a row to FolderAccessLog through the shared conn,
 * and the handlers refresh the grid through GetFilesFromFolder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace pridaTia
{
    /// <summary>
    /// The page reads Session["LoginId"], Session["UserId"] and Session["IPAddress"], and writes
    /// the ErrorLocation and ErrorPosition session keys, so it needs session state.
    /// </summary>
    public class FolderExplorer : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected Label lblDistributor0;
        protected DropDownList ddlFolderPath;
        protected TextBox txtFolderPath;
        protected Label lblDistributor1;
        protected TextBox txtSearchKey;
        protected ImageButton ImgBtnSearch;
        protected Label lblDistributor2;
        protected HtmlInputFile File1;
        protected Label lblMessage;
        protected Label lblFileExist;
        protected ImageButton ImgBtnDownload;
        protected ImageButton ImgBtnDelete;
        protected ImageButton ImgBtnView;
        protected ImageButton ImgBtnUpload;
        protected Label lblErrorMessge;
        protected DataGrid grdFiles;
        protected TextBox txtFileDisplay;
        protected ListBox lbNodes;
        protected HtmlForm Form1;

        /// <summary>
        /// Logger used by every handler; it records both trace messages and caught exceptions
        /// through WriteToLog.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Holds the SQL text for the dropdown query and for the log inserts; each handler sets it
        /// again before use.
        /// </summary>
        string strQuery = "";
        /// <summary>
        /// Read once per page instance from appSettings. Convert.ToBoolean returns false for a
        /// missing key, so the plain login page is the default redirect target.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Hides the base Profile with a typed cast of Context.Profile.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)Context.Profile;
            }
        }
        /// <summary>
        /// Hides the base ApplicationInstance with a typed cast to the application's global_asax
        /// class.
        /// </summary>
        protected new ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)Context.ApplicationInstance;
            }
        }

        private String strLoginId;
        OdbcConnection conn;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;

        OdbcCommand command;
        string query;

        /// <summary>
        /// Set only when Page_Load redirects a user who lacks rights. The page lifecycle still runs
        /// postback event handlers after CompleteRequest, so each handler checks this flag and
        /// returns at once.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs two independent try blocks. The first grants or denies access to this page. The
        /// second loads the folder list and the role entries that decide which action buttons are
        /// enabled.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Opens a connection of its own for the rights check, separate from conn, which
                // the button handlers use.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string url = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                    conUrl.Open();
                // Returns a CONTROLMASTER row only when the logged-in user has a
                // CONTROLACCESSRIGHTS entry for the control whose Url matches this page.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The lookup key is the request path with every slash removed. For example,
                // "/FolderExplorer.aspx" becomes "FolderExplorer.aspx", and
                // "/app/FolderExplorer.aspx" becomes "appFolderExplorer.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
                // Checks whether this page is registered in CONTROLMASTER at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
                // Access is granted when the user holds a right for the page, or when the page has
                // no CONTROLMASTER row. A registered page without a matching right for the user
                // leads to the redirect branch.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("FolderExplorer.aspx.cs :Page_Load() ", "User have access rights");
                }
                else
                {
                    exp.WriteToLog("FolderExplorer.aspx.cs :Page_Load() ", "User do not have access rights");
                    // Passing false keeps the current thread running, so CompleteRequest and the
                    // isAccessDenied flag are what stop further work in this request.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
            }
            catch (Exception ex)
            {
                // Any failure during the rights check sends the user to a login page, chosen by
                // the IsOktaLogin setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("FolderExplorer.aspx.cs :Page_Load()", ex.ToString());
            }
            // Role-file lookup and all later code rely on this login id from session.
            strLoginId = (string)Session["LoginId"];
            Session["ErrorLocation"] = "Error in FolderExplorer.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before binding of the ddlFolderPath dropdownlist";
            try
            {
                conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

                if (!Page.IsPostBack)
                {
                    // Aliases the columns to ID and NAME so the dropdown can bind FolderPath as
                    // the value and FolderName as the text.
                    strQuery = "SELECT FolderPath as ID, FolderName as NAME FROM FolderAccessPaths ";
                    OdbcDataAdapter adp = new OdbcDataAdapter(strQuery, conn);
                    DataSet ds = new DataSet();
                    // A timeout of 0 lets the query run without a time limit. Fill opens and
                    // closes the connection itself when it finds it closed.
                    adp.SelectCommand.CommandTimeout = 0;
                    adp.Fill(ds, "DISTRIBUTORMASTER");
                    conn.Close();
                    ddlFolderPath.DataSource = ds;
                    ddlFolderPath.DataTextField = "Name";
                    ddlFolderPath.DataValueField = "ID";
                    ddlFolderPath.DataBind();
                    // The placeholder at index 0 has the same text and value. IsAllowedFolder
                    // skips this index, and upload only proceeds when SelectedIndex is above 0.
                    ddlFolderPath.Items.Insert(0, "Select Folder");
                }

                // Loads the role file named by the login id, for example
                // treeimgs\<LoginId>RoleAccess.XML under the application root. A missing file
                // throws an exception that the OdbcException catch does not handle.
                System.Xml.XmlTextReader objXTRead = new System.Xml.XmlTextReader(@HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                // With no resolver, external resources such as DTDs referenced by the file are not
                // fetched.
                objXTRead.XmlResolver = null;
                objXTRead.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                System.Xml.XmlDocument oXD = new System.Xml.XmlDocument();
                oXD.Load(objXTRead);
                objXTRead.Close();

                System.Xml.XmlNode ndPR = oXD.DocumentElement;
                // Walks the whole document and collects every node's text value into lbNodes. The
                // switch below then reads those values as permission names.
                AddWithChildren(ndPR, 1);

                // Buttons are only ever switched on here, and only by an exact, case-sensitive
                // match of the listed strings. Entries that match no case are ignored.
                foreach (ListItem li in lbNodes.Items)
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
            catch (OdbcException odbcex)
            {
                exp.WriteToLog("ImportOneDistributor.aspx.cs:In Page_Load Function",odbcex.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// Visits the node and then its children depth-first, in document order. Element nodes have
        /// a null Value and add nothing, so only text-bearing nodes such as text or CDATA end up in
        /// lbNodes.
        /// </summary>
        private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
        {
            string ImageUrl;
            ImageUrl = xnod.Value;

            if (ImageUrl != null)
                lbNodes.Items.Add(ImageUrl);

            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                System.Xml.XmlNamedNodeMap attrColl = xnod.Attributes;
                foreach (System.Xml.XmlNode myNode in attrColl)
                {
                }

                // Recursion happens only under element nodes, because only elements can hold the
                // child nodes that carry permission text.
                if (xnod.HasChildNodes)
                {
                    System.Xml.XmlNode chldNode;
                    for (chldNode = xnod.FirstChild; chldNode != null; chldNode = chldNode.NextSibling)
                    {
                        AddWithChildren(chldNode, intLevel + 1);
                    }
                }
            }
        }

        override protected void OnInit(EventArgs e)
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
        /// Returns true when folderPath lies at or below one of the dropdown's folder values. Every
        /// file action runs this check, so it also covers paths typed directly into txtFolderPath.
        /// </summary>
        private bool IsAllowedFolder(string folderPath)
        {
            // Null or empty paths are always rejected.
            if (string.IsNullOrEmpty(folderPath))
                return false;
            try
            {
                // Normalizes the request to a full path that ends in exactly one separator. This
                // step resolves ".." segments and makes "C:\Data" and "C:\Data\" compare the same
                // way.
                string requested = System.IO.Path.GetFullPath(folderPath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                // Starts at 1 to skip the "Select Folder" placeholder. The items are bound only on
                // the first request, so on postbacks this depends on the dropdown keeping its
                // items between requests.
                for (int i = 1; i < ddlFolderPath.Items.Count; i++)
                {
                    string allowedValue = ddlFolderPath.Items[i].Value;
                    if (string.IsNullOrEmpty(allowedValue))
                        continue;
                    string allowed = System.IO.Path.GetFullPath(allowedValue).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                    // The trailing separator on both sides prevents sibling-prefix matches. With
                    // an allowed value of "C:\Data", the request "C:\Data\Sub" gives
                    // "C:\Data\Sub\" and is accepted, while "C:\Database" gives "C:\Database\" and
                    // is rejected. The comparison ignores case.
                    if (requested.StartsWith(allowed, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the grid from the folder in txtFolderPath, filtered by the search box, with the
        /// newest files first. The view, delete, download and upload handlers rely on the checkbox
        /// rows it binds.
        /// </summary>
        private void GetFilesFromFolder()
        {
            try
            {
                // Nothing is read from disk unless the folder passes IsAllowedFolder. Otherwise
                // only the "No Folder Selected" message is shown.
                if (txtFolderPath.Text != "" && IsAllowedFolder(txtFolderPath.Text))
                {
                    DataTable table = new DataTable();
                    table.Columns.Add("Name", typeof(string));
                    table.Columns.Add("Length", typeof(string));
                    // The column is named CreationTime but is filled from LastWriteTime below, so
                    // the sort order follows the last-write time.
                    table.Columns.Add("CreationTime", typeof(DateTime));
                    DirectoryInfo dirinfo = new DirectoryInfo(System.IO.Path.Combine(@txtFolderPath.Text, @""));
                    // Wraps the key in wildcards. The key "rep" gives "*rep*.*", and an empty key
                    // gives "**.*".
                    string strSearchKey = "*" + txtSearchKey.Text + "*.*";
                    FileInfo[] Files = dirinfo.GetFiles(strSearchKey);

                    foreach (FileInfo file in Files)
                    {
                        DataRow dr = table.NewRow();
                        dr["Name"] = file.Name.ToString();
                        dr["Length"] = file.Length.ToString();
                        dr["CreationTime"] = file.LastWriteTime;
                        table.Rows.Add(dr);
                    }
                    DataView dv = new DataView(table);

                    // Sorting goes through a DataView and ToTable, because the grid is bound to a
                    // new table copied in the sorted order.
                    dv.Sort = "CreationTime DESC";
                    DataTable dt2 = (dv).ToTable();
                    if (dt2.Rows.Count > 0)
                    {
                        grdFiles.Visible = true;
                        grdFiles.DataSource = dt2;
                        grdFiles.DataBind();
                        // The count reported is the number of files matched by the search pattern.
                        lblMessage.Text = Files.Length + " files found";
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
            catch (Exception ex)
            {
                exp.WriteToLog("FolderExplorer.aspx.cs :GetFilesFromFolder() ", ex.ToString());
                lblMessage.Text = "Error While Accessing Files.";
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }

        //**********************************************************
        //Button:        ImgBtnView
        //Description:   Show the file content
        //**********************************************************/
        protected void ImgBtnView_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Shows the text of exactly one checked, non-zip file in txtFileDisplay. Zero or
            // several checked rows only produce a message.
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                Reset();
                string fileContents = "";
                string filePath = txtFolderPath.Text;
                lblMessage.Text = "";
                if (!IsAllowedFolder(filePath))
                {
                    lblMessage.Text = "No Folder Selected";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }
                string fileName = "";
                int iLocFile = 0;
                // Counts the checked rows and keeps the last checked name. That name is used only
                // when the count is exactly 1.
                foreach (DataGridItem dgrItem in this.grdFiles.Items)
                {
                    CheckBox chkfileName = (CheckBox)dgrItem.FindControl("chkboxFileName");
                    if (chkfileName.Checked)
                    {
                        fileName = chkfileName.Text;
                        iLocFile++;
                    }
                }
                if (iLocFile > 0)
                {
                    if (iLocFile == 1)
                    {
                        // Any file whose upper-cased name contains "ZIP" is refused for viewing.
                        if (!fileName.ToString().ToUpper().Contains("ZIP"))
                        {
                            if (System.IO.File.Exists(System.IO.Path.Combine(@filePath, @fileName.ToString())))
                            {
                                StreamReader sr;
                                // Reads the whole file with the system's default ANSI encoding. If
                                // the file no longer exists, nothing is shown and no message is
                                // set.
                                using (sr = new StreamReader(System.IO.Path.Combine(@filePath, @fileName.ToString()), System.Text.Encoding.Default))
                                {
                                    fileContents = sr.ReadToEnd();
                                }
                                sr.Close();
                                sr.Dispose();
                                txtFileDisplay.Text = fileContents;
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
                        this.txtFileDisplay.Text = "";
                        lblMessage.Text = "Only One File can be viewed at time";
                        this.lblMessage.ForeColor = System.Drawing.Color.Red;

                    }
                }
                else
                {
                    lblMessage.Text = "No File Selected for Viewing";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnView_Click() ", ex.ToString());
                lblMessage.Text = "Error While Viewing Files.";
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }

        //**********************************************************
        //Button:        ImgBtnDelete
        //Description:   Deletes the selected file
        //**********************************************************/
        protected void ImgBtnDelete_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Reset();
            List<String> lstFileNames = new List<String>();
            command = new OdbcCommand();
            try
            {
                if (!IsAllowedFolder(txtFolderPath.Text))
                {
                    lblMessage.Text = "No Folder Selected";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                // Each entry pairs the path with the size from the grid, for example
                // "C:\Data\a.txt (120)". This combined string becomes the audit log description.
                foreach (DataGridItem dgrItem in grdFiles.Items)
                {
                    CheckBox chkfileName = (CheckBox)dgrItem.FindControl("chkboxFileName");
                    Label lblLength = (Label)dgrItem.FindControl("lblLength");

                    if (chkfileName.Checked)
                    {
                        // lblLength is a control inside the grid row template, read next to the
                        // checkbox that carries the file name.
                        lstFileNames.Add(System.IO.Path.Combine(@txtFolderPath.Text, @chkfileName.Text + " (" + lblLength.Text + ")"));
                    }
                }

                // For each file, the log row is inserted before the delete. An exception stops the
                // loop, so files later in the list stay untouched.
                if (lstFileNames.Count > 0)
                {
                    foreach (String fileName in lstFileNames)
                    {
                        strQuery = "INSERT INTO FolderAccessLog ([UserId],[IPAddress],[ActionDateTime],[ActionType],[ActionDescription]) VALUES (?, ?, getdate(), ?, ?)";
                        using (command = new OdbcCommand(strQuery, conn))
                        {
                            command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["UserId"];
                            command.Parameters.Add(new OdbcParameter("IPAddress", OdbcType.VarChar)).Value = Session["IPAddress"];
                            command.Parameters.Add(new OdbcParameter("ActionType", OdbcType.VarChar)).Value = "Delete";
                            command.Parameters.Add(new OdbcParameter("ActionDescription", OdbcType.VarChar)).Value = fileName;
                            command.ExecuteNonQuery();
                        }
                        // Cuts the string back at the last " (" to recover the path.
                        // "C:\Data\a.txt (120)" becomes "C:\Data\a.txt".
                        System.IO.File.Delete(fileName.Substring(0, fileName.LastIndexOf(" (")));
                    }
                }
                else
                {
                    lblErrorMessge.Text = " Record not selected for deletion ";
                    lblErrorMessge.ForeColor = System.Drawing.Color.Red;
                }
                // Re-lists the folder so that deleted files disappear from the grid.
                GetFilesFromFolder();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnDelete_Click() ", ex.ToString());
                lblMessage.Text = "Error While Deleting.";
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }

        //**********************************************************
        //Button:        ImgBtnDownload
        //Description:   Download the file
        //**********************************************************/
        protected void ImgBtnDownload_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Reset();
            List<String> lstFileNames = new List<String>();
            try
            {
                if (!IsAllowedFolder(txtFolderPath.Text))
                {
                    lblMessage.Text = "No Folder Selected";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }
                if (conn.State == ConnectionState.Closed)

                    conn.Open();
                // A failure while reading one row is logged and skipped, so the other checked
                // files are still collected.
                foreach (DataGridItem dgrItem in grdFiles.Items)
                {
                    try
                    {
                        CheckBox chkfileName = (CheckBox)dgrItem.FindControl("chkboxFileName");
                        if (chkfileName.Checked)
                        {
                            lstFileNames.Add(System.IO.Path.Combine(@txtFolderPath.Text, @chkfileName.Text));
                        }
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnDownload_Click() ", ex.ToString());
                    }
                }

                if (lstFileNames.Count > 0)
                {
                    lblMessage.Text = "File Downloaded successfully.";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                    // Builds one zip in memory with all checked files under a "Files" folder and
                    // streams it to the browser as an attachment.
                    using (ZipFile zip = new ZipFile())
                    {
                        // In the Ionic zip library, -1 turns off parallel deflate, so entries are
                        // compressed on a single thread.
                        zip.ParallelDeflateThreshold = -1;
                        // An alternate text encoding is applied only to entry names that cannot be
                        // stored in the default encoding.
                        zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                        zip.AddDirectoryByName("Files");
                        foreach (string fileName in lstFileNames)
                        {
                            try
                            {
                                // A file that cannot be added is logged and left out of the
                                // archive, while the others are still sent.
                                zip.AddFile(fileName, "Files");
                            }
                            catch( Exception ex )
                            {
                                exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnDownload_Click() ", ex.ToString());
                            }
                        }
                        
                        // The response is cleared, and its content and headers reset, so that only
                        // the zip bytes and the new headers reach the client, not the page markup.
                        Response.Clear();
                        // The name carries a timestamp of day, abbreviated month, four-digit year,
                        // then 24-hour hours, minutes and seconds, which keeps repeated downloads
                        // distinct.
                        string zipName = String.Format("SelsalixFiles_{0}.zip", DateTime.Now.ToString("ddMMMyyyyHHmmss"));
                        
                        Response.ContentType = "application/zip";
                        Response.ClearContent();
                        Response.ClearHeaders();
                        Response.AddHeader("content-disposition", "attachment; filename=" + zipName);
                        zip.Save(Response.OutputStream);
                        Response.Flush();
                    }
                    conn.Close();
                    // Ends the request once the zip is written, so the grid refresh below runs
                    // only when no file was checked.
                    HttpContext.Current.Response.End();
                }
                else
                {
                    lblErrorMessge.Text = " Record not selected for downloading ";
                    lblErrorMessge.ForeColor = System.Drawing.Color.Red;
                }
                GetFilesFromFolder();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnDownload_Click() ", ex.ToString());
                lblMessage.Text = "Error While Download.";
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }


        //**********************************************************
        //Button:        ddlFolderPath
        //Description:   Sets the folder name in the textbox from the dropdownlist
        //**********************************************************/
        protected void ddlFolderPath_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Copies the selected folder path into the text box. Every other handler reads the
            // folder from this box, not from the dropdown.
            txtFolderPath.Text = ddlFolderPath.SelectedValue.ToString();
            txtFileDisplay.Text = "";
            txtSearchKey.Text = "";
            txtFileDisplay.Visible = false;
            lblFileExist.Text = "";
            lblMessage.Text = "";

            // Binding null empties the grid, so no checkbox rows from the previous folder remain
            // for the file actions.
            grdFiles.DataSource = null;
            grdFiles.DataBind();
        }


        //**********************************************************
        //Button:        ImgBtnSearch
        //Description:   Search the files in the Folder
        //**********************************************************/
        protected void ImgBtnSearch_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Reset();
            txtFileDisplay.Text = "";
            txtFileDisplay.Visible = false;
            // Lists the folder with the current search key. An empty key lists every file that
            // matches "**.*".
            GetFilesFromFolder();
        }

        //**********************************************************
        //Button:       ImgBtnUpload 
        //Description:  uploads the file to the folder
        //*********************************************************
        protected void ImgBtnUpload_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Reset();
            string filePath = txtFolderPath.Text;
            // A non-empty path must pass IsAllowedFolder. An empty path passes this check and is
            // handled by the dropdown and path branches below.
            if (filePath != "" && !IsAllowedFolder(filePath))
            {
                lblFileExist.Text = " Please select folder for upload ";
                lblFileExist.ForeColor = System.Drawing.Color.Red;
                return;
            }
            lblFileExist.ForeColor = System.Drawing.Color.Green;
            command = new OdbcCommand();
            // Opened before the try block, so the finally clause closes it on every exit from the
            // try, including the early returns.
            conn.Open();
            try
            {
            HttpFileCollection hfc = Request.Files;
            bool _FileExist = true;
            lblMessage.Text = "";
            lblFileExist.Text = "";

            // Extensions are read from the Settings row AllowedFileExtensions at the moment of
            // each upload.
            string[] allowedExtensions = GetAllowedExtensions();

            // The upload runs in two passes. The first validates every posted file and checks
            // whether it already exists; the second logs and saves each file, and runs only when
            // the first pass found no existing target.
            if (ddlFolderPath.SelectedIndex > 0)
            {
                if (filePath != "")
                {
                    for (int i = 0; i < hfc.Count; i++)
                    {
                        // Joins the folder and the client name without a separator. The
                        // Path.Combine check further below covers the case where the folder string
                        // does not end in a separator.
                        string FilefullPath = filePath + hfc[i].FileName;
                        string fileName = System.IO.Path.GetFileName(hfc[i].FileName);
                        string fileExtension = System.IO.Path.GetExtension(fileName).ToLower();

                        // One existing target is enough to block saving the entire batch.
                        if (System.IO.File.Exists(FilefullPath))
                            _FileExist = false;

                        // The extension check runs only when the setting lists something and the
                        // file has an extension. With an empty setting, or a name such as
                        // "README", the check is skipped.
                        if (allowedExtensions != null && allowedExtensions.Length > 0 && !string.IsNullOrEmpty(fileExtension))
                        {
                            // The lower-cased extension must exactly equal a list entry. A setting
                            // of ".jpg,.csv" accepts ".JPG", but an entry written with a space,
                            // such as " .csv", never matches, because the split does not trim.
                            if (!allowedExtensions.Contains(fileExtension))
                            {
                                lblFileExist.Text = "Only JPG, JPEG, CSV, PNG, TXT, PDF and Excel files are allowed.";
                                lblFileExist.ForeColor = System.Drawing.Color.Red;
                                conn.Close();
                                return;
                            }

                            string fullPath = System.IO.Path.Combine(filePath, fileName);

                            HttpPostedFile File = Request.Files[i];

                            if (System.IO.File.Exists(fullPath))
                            {
                                _FileExist = false;
                                continue;
                            }

                            try
                            {
                                // An empty file only sets this message and skips the CSV scan for
                                // that entry. The loop then continues with the next file.
                                if (File.ContentLength == 0)
                                {
                                    lblFileExist.Text = "Empty file uploaded.";
                                    lblFileExist.ForeColor = System.Drawing.Color.Red;
                                    continue;
                                }

                                // CSV files are read fully into memory and scanned for the
                                // patterns stored in Settings before anything is saved.
                                if (System.IO.Path.GetExtension(File.FileName).Equals(".csv", StringComparison.OrdinalIgnoreCase))
                                {
                                    exp.WriteToLog("File Length", File.ContentLength.ToString());

                                    StreamReader reader = new StreamReader(File.InputStream);
                                    string csvContent = reader.ReadToEnd();

                                    // Rejecting one CSV stops the whole upload, so no file in the
                                    // batch is saved.
                                    if (!IsSafeCSVContent(csvContent))
                                    {
                                        lblErrorMessge.Text = "CSV file contains potentially harmful content.";
                                        lblErrorMessge.ForeColor = System.Drawing.Color.Red;
                                        return;
                                    }
                                    exp.WriteToLog("csvContent", csvContent.Length.ToString());

                                    exp.WriteToLog("File Length", File.ContentLength.ToString());
                                }
                            }

                            catch
                            {
                                // Any error in the per-file checks ends the upload silently, with
                                // no file saved.
                                return;
                            }
                            
                        }
                    }

                    if (_FileExist == true)
                    {
                        bool blSaved = true;
                        // Each file gets its own log row, written just before the file is saved.
                        // When one file fails, the error is logged, its name is appended to the
                        // message, and the loop goes on with the rest.
                        for (int iUploadedCnt = 0; iUploadedCnt < hfc.Count; iUploadedCnt++)
                        {
                            if (hfc[iUploadedCnt] != null)
                            {
                                try
                                {
                                    strQuery = "Insert Into FolderAccessLog ([UserId],[IPAddress],[ActionDateTime],[ActionType],[ActionDescription]) Values(?,?,getdate(),'Upload',?)";
                                    if (conn.State != ConnectionState.Open)
                                    {
                                        conn.Open();
                                    }
                                    command.Connection = conn;
                                    command.CommandText = strQuery;
                                    command.Parameters.Clear();
                                    command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                                    command.Parameters.Add(new OdbcParameter("IPAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                                    // The log row and the saved file both use the folder plus the
                                    // bare file name from GetFileName, so any directory part sent
                                    // by the client is dropped.
                                    command.Parameters.Add(new OdbcParameter("ActionDescription", OdbcType.VarChar)).Value = System.IO.Path.Combine(@filePath, System.IO.Path.GetFileName(hfc[iUploadedCnt].FileName));
                                    command.ExecuteNonQuery();
                                    hfc[iUploadedCnt].SaveAs(System.IO.Path.Combine(@filePath, System.IO.Path.GetFileName(hfc[iUploadedCnt].FileName)));
                                }
                                catch (Exception ex)
                                {
                                    exp.WriteToLog("FolderExplorer.aspx.cs :ImgBtnUpload_Click() ", ex.ToString());
                                    lblFileExist.Text = lblMessage.Text + "Error saving file <b>" + hfc[iUploadedCnt].FileName + "</b>";
                                    blSaved = false;
                                    lblFileExist.ForeColor = System.Drawing.Color.Red;
                                }
                            }
                        }

                        // The success text appears only when every file was saved. Otherwise the
                        // last error message stays in lblFileExist.
                        if (blSaved)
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
                else if (File1.Value == "")
                {
                    // This branch and the next are reached only when a folder is selected in the
                    // dropdown but the path box is empty. They report a missing or empty file
                    // picked in the File1 input.
                    lblFileExist.Text = lblFileExist.Text + "  Please Select File or Folder ";
                    lblFileExist.ForeColor = System.Drawing.Color.Red;
                }
                else if (File1.PostedFile.ContentLength < 1)
                {
                    lblFileExist.Text = lblFileExist.Text + "  Empty File Selected ";
                    lblFileExist.ForeColor = System.Drawing.Color.Red;
                }
                GetFilesFromFolder();
                conn.Close();
            }
            else
            {
                // Without a folder chosen in the dropdown, nothing is uploaded, whatever path the
                // text box holds.
                lblFileExist.Text = lblMessage.Text + " Please select folder for upload ";
                lblFileExist.ForeColor = System.Drawing.Color.Red;
            }
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns in the
                // validation pass, so conn never stays open.
                conn.Close();
            }
        }
        /// <summary>
        /// Returns false when the text contains any configured pattern, using a case-sensitive
        /// ordinal substring test. With the setting "=,+,@", content such as "a,=SUM(1)" is
        /// rejected because it contains "=".
        /// </summary>
        public bool IsSafeCSVContent(string csvContent)
        {
            exp.WriteToLog("csvContent", csvContent.Length.ToString());
            string[] disallowedPatterns = GetCSVSetting();

            exp.WriteToLog("csvContent", csvContent.Length.ToString());
            // When no patterns are configured, or the Settings row is missing, every CSV is
            // accepted.
            if (disallowedPatterns == null || disallowedPatterns.Length == 0)
                return true; // If nothing to check against, allow

            foreach (var pattern in disallowedPatterns)
            {
                if (csvContent.Contains(pattern))
                    return false; // Reject if any dangerous pattern is found
            }

            return true; // No dangerous patterns found
        }

        /// <summary>
        /// Returns the comma-separated AllowedFileExtensions setting as an array. A missing row or
        /// an empty value gives an empty array, and the upload then skips its extension check.
        /// </summary>
        private string[] GetAllowedExtensions()
        {
            string result = string.Empty;
            query = "SELECT Name FROM Settings WHERE Id = 'AllowedFileExtensions'";

            using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {
                conn.Open();

                using (OdbcCommand cmd = new OdbcCommand(query, conn))
                {
                    object dbValue = cmd.ExecuteScalar();
                    if (dbValue != null)
                    {
                        result = dbValue.ToString();
                    }
                }
            }
            // Splits on commas only, with no trimming. Empty entries, for example from a trailing
            // comma, stay in the array.
            if (!string.IsNullOrEmpty(result))
                return result.Split(',');

            return new string[] { };
        }
        /// <summary>
        /// Reads the NonAllowCharPattern setting on a short-lived connection of its own, separate
        /// from the page's conn field.
        /// </summary>
        public string[] GetCSVSetting()
        {
            string result = string.Empty;
            query = "SELECT Name FROM Settings WHERE Id = 'NonAllowCharPattern'";

            using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {
                conn.Open();

                using (OdbcCommand cmd = new OdbcCommand(query, conn))
                {
                    object dbValue = cmd.ExecuteScalar();
                    if (dbValue != null)
                    {
                        result = dbValue.ToString();
                    }
                }
            }

            // RemoveEmptyEntries drops the blanks, so a missing row, an empty value or a trailing
            // comma produce no empty pattern. An empty pattern would otherwise match every CSV.
            return result.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Clears the three message labels. Each button handler calls it first so that no message
        /// from an earlier postback is left on the page.
        /// </summary>
        public void Reset()
        {
            lblErrorMessge.Text = "";
            lblMessage.Text = "";
            lblFileExist.Text = "";
        }
    }




}
