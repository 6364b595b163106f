/*
 * Lists distributor import files that are waiting for a decision and lets the user approve or
 * reject each one. The decision is recorded in FileWiseHashCode and the inspected file is moved.
 * Page_Load runs on every request and reads folder paths and flags from the settings table into
 * instance fields, which btnUpdate_Click relies on later in the same postback. On the first load
 * only, it binds the newest pending file per file type and distributor to the grid.
 * btnUpdate_Click walks the grid rows, updates each chosen row, moves its file and then clears the
 * grid. Before rendering, MergeRows spans repeated distributor cells and colours mismatched sales,
 * blank files and rejected rows.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.IO;

public partial class FileImportApproval : System.Web.UI.Page
{

    GenClass genObj = new GenClass();
    Export exp = new Export();
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Import root taken from the IMPORTPATH setting; approved files are copied into its
    /// BACKUPTXTPATH subfolder.
    /// </summary>
    string myPath = "";
    string logFilePath = "";
    string FileType = "";
    /// <summary>
    /// Folder that receives rejected files under a renamed, timestamped name.
    /// </summary>
    string strRejectedFilePath = "";
    /// <summary>
    /// Written as UserId on every update; a missing session value makes it null, so the writes fall
    /// back to an empty string.
    /// </summary>
    string strLoginId = "";
    string strAreaId = "";
    string strOutputIn = "", strConsiderDates = "", firstMonth = "", strStockNormFrom = "", strDist = "", strBackupTxtPath = "";
    /// <summary>
    /// Folder holding files awaiting a decision; grid file names are appended to it directly to
    /// form full paths.
    /// </summary>
    string InspectedFilePath = "";
    /// <summary>
    /// Created fresh in each Page_Load, so the click handler uses the connection built earlier in
    /// the same postback.
    /// </summary>
    OdbcConnection con;
    DataTable dtCr;
    DataSet dsCriteria;
    string query;
    int NextMonth;
    string connection;
    DateTime dtFromDate, dtToDate;
    bool IsDiffImport = false;
    /// <summary>
    /// When false, the grid is never filled and only a message is shown.
    /// </summary>
    bool IsApproval = false;

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing session key gives null from the string cast rather than an exception.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Built on postbacks too, because event handlers run after Page_Load and need it.
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // A zero timeout makes the open wait without limit.
            con.ConnectionTimeout = 0;
            con.Open();
            // Each setting is read by its id; a null or DBNull result leaves the field at its
            // default empty or false value.
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='IMPORTPATH'", con);
            Object Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                myPath = Result.ToString();
                logFilePath = myPath + "\\Log";
            }
            cmd = new OdbcCommand("select name from settings where id='RejectedFilePath'", con);
            Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                strRejectedFilePath = Result.ToString();
            }
            cmd = new OdbcCommand("select name from settings where id='IsDifferentialImport'", con);
            Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                // bool.Parse accepts only true/false text; anything else throws, and the catch
                // then skips the remaining settings and the grid binding.
                IsDiffImport = bool.Parse(Result.ToString());
            }
            cmd = new OdbcCommand("select name from settings where id='ApprovalRequired'", con);
            Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                IsApproval = bool.Parse(Result.ToString());
            }
            cmd = new OdbcCommand("select name from settings where id='InspectedFilePath'", con);
            Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                InspectedFilePath = Result.ToString();
                if (InspectedFilePath.Substring(InspectedFilePath.Length - 1, 1) !=  "\"")
                {
                    InspectedFilePath = InspectedFilePath + "\\";
                }
            }
            // The grid is bound only on the first load; on postback its rows are rebuilt from view
            // state so btnUpdate_Click can read their controls.
            if (!Page.IsPostBack)
            {
                DataTable dt3 = new DataTable();
                DataSet ds = new DataSet();
                if (IsApproval)
                {
                    // ROW_NUMBER partitions by file type and distributor, newest lastimportdate
                    // first, and keeps row 1, so only the latest file not yet imported
                    // (WinAppImportTime null, FlagImport false) shows per pair. A fileSize of
                    // "12KB - 10KB" becomes fileSize "12KB " and fileSizeOld "(10KB)". "0B"
                    // becomes "Blank File", which MergeRows colours red.
                    OdbcDataAdapter myadapter = new OdbcDataAdapter(" select id,name,FileName,fileSize,fileSizeOld,FileType,LM_DBSale,CM_DBSale,LM_FileSale,CM_FileSale,HashCode,Approved,Rejected from (select ROW_NUMBER() OVER ( PARTITION BY filetype, FileWiseHashCode.distributorid ORDER BY lastimportdate DESC ) AS 'RowNumber',pDistributor.distributorid AS ID,Distributor as name,FileName, case when charindex('-',fileSize)>0 then substring(fileSize, 0 ,charindex('-',fileSize)) when filesize='0B' then 'Blank File' else fileSize end fileSize,case when charindex('-',fileSize)>0 then '(' + substring(fileSize, charindex('-',fileSize)+2 ,len(fileSize)) + ')' else '' end as fileSizeOld,FileType, LM_DbSALE, CM_DBSALE, LM_FILESALE, CM_FILESALE, Hashcode , Approved, Rejected from FileWiseHashCode, Pdistributor where FileWiseHashCode.DistributorId=PDistributor.DistributorId AND FileWiseHashCode.WinAppImportTime is NULL  and FlagImport='false') as A where A.RowNumber = '1' order by A.ID ", con);
                    myadapter.SelectCommand.CommandTimeout = 0;
                    myadapter.Fill(ds);
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // Re-sorting by distributor name through DefaultView.ToTable yields an
                            // ordered copy; MergeRows relies on rows of one distributor being
                            // adjacent.
                            ds.Tables[0].DefaultView.Sort = "Name";
                            dt3 = ds.Tables[0].DefaultView.ToTable();
                            dgFileImport.DataSource = dt3;
                            dgFileImport.DataBind();
                        }
                        // The button is enabled even when the query returned no rows.
                        btnUpdate.Enabled = true;
                    }
                    else
                    {
                        // Yields at most one row of blanks and zero sales, so the grid still
                        // renders its columns.
                        myadapter = new OdbcDataAdapter(" select top 1 ''  AS ID,'' as name,'' AS FileName, '' as fileSize,'' as fileSizeOld, '' as FileType, '0' as LM_DbSALE, '0' as CM_DBSALE,  '0' as LM_FILESALE, '0' as CM_FILESALE,'' as hashcode,0 as Approved, 0 as Rejected from FileWiseHashCode", con);
                        myadapter.SelectCommand.CommandTimeout = 0;
                        myadapter.Fill(ds);
                        dgFileImport.DataSource = ds;
                        dgFileImport.DataBind();
                    }
                }
                else
                {
                    // With approval switched off, Label1 replaces the grid and the update button
                    // is hidden.
                    Label1.Visible = true;
                    btnUpdate.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged; the page still renders with whatever was bound before the
            // failure.
            exp.WriteToLog("FileImportApproval.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            // Closed whatever the outcome, so the click handler must reopen the connection.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// In each row's radio list, Items[1] means approve and Items[2] means reject; any other choice
    /// leaves the row untouched. Rows are handled one at a time with no transaction, so a failure
    /// keeps the updates already made for earlier rows and skips the rest.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            // Page_Load's finally closed the connection, so it is reopened here.
            con.Open();
            foreach (DataGridItem item in dgFileImport.Items)
            {
                RadioButtonList chkApproved = (RadioButtonList)item.FindControl("chkApproved");
                TextBox txtId = (TextBox)item.FindControl("txtId");
                LinkButton txtFileName = (LinkButton)item.FindControl("lblFileName");
                TextBox txtHashCode = (TextBox)item.FindControl("txtHashCode");
                Label lblStatus = (Label)item.FindControl("lblStatus");
                LinkButton txtApprovedDistName = (LinkButton)item.FindControl("lblDistName");

                if (chkApproved.Items[1].Selected == true)
                {
                    lblStatus.Text = "Importing";
                    lblStatus.ForeColor = System.Drawing.Color.Blue;
                    // Matches the exact distributor, file name and hash that are still unimported.
                    // If no row is found, neither update runs, but the row is still shown as
                    // Imported.
                    OdbcCommand flagCmd = new OdbcCommand("select FlagImport from FileWiseHashCode where DISTRIBUTORID = ? AND fILEnAME = ? and HashCode= ? and WinAppImportTime is null ", con);
                    flagCmd.Parameters.AddWithValue("@DistributorId", txtId.Text);
                    flagCmd.Parameters.AddWithValue("@FileName", txtFileName.Text);
                    flagCmd.Parameters.AddWithValue("@HashCode", txtHashCode.Text);
                    Object Result = flagCmd.ExecuteScalar();
                    if (Result != null && Result != DBNull.Value)
                    {
                        
                        // FlagImport false: only the approval and user are recorded, and the file
                        // stays in the inspected folder.
                        if (!bool.Parse(Result.ToString()))
                        {
                            string updateApproved = "UPDATE FileWiseHashCode set Approved = 'True', UserId= ? where distributorid= ? and filename= ? and HashCode= ? ";
                            OdbcCommand flagUpdCmd = new OdbcCommand(updateApproved, con);
                            flagUpdCmd.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                            flagUpdCmd.Parameters.AddWithValue("@DistributorId", txtId.Text);
                            flagUpdCmd.Parameters.AddWithValue("@FileName", txtFileName.Text);
                            flagUpdCmd.Parameters.AddWithValue("@HashCode", txtHashCode.Text);
                            flagUpdCmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // FlagImport true: WinAppImportTime is also stamped, which drops the
                            // row from the Page_Load query, and the file is moved to backup.
                            string updateApprovedToImport = "UPDATE FileWiseHashCode set Approved = 'True', UserId= ?, WinAppImportTime=getdate() where distributorid= ? and filename= ? and HashCode= ? and FlagImport='true'";
                            OdbcCommand flagUpdCmd = new OdbcCommand(updateApprovedToImport, con);
                            flagUpdCmd.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                            flagUpdCmd.Parameters.AddWithValue("@DistributorId", txtId.Text);
                            flagUpdCmd.Parameters.AddWithValue("@FileName", txtFileName.Text);
                            flagUpdCmd.Parameters.AddWithValue("@HashCode", txtHashCode.Text);
                            flagUpdCmd.ExecuteNonQuery();

                            // IsPlainFileName rejects names with separators or "."/"..", so the
                            // joined path names a file directly inside the inspected folder.
                            if (IsPlainFileName(txtFileName.Text) && System.IO.File.Exists(InspectedFilePath + txtFileName.Text))
                            {
                                // Copy with overwrite followed by delete acts as a move that
                                // replaces any backup of the same name.
                                File.Copy(InspectedFilePath + txtFileName.Text, myPath + "\\BACKUPTXTPATH\\" + txtFileName.Text, true);
                                File.Delete(InspectedFilePath + txtFileName.Text);
                            }
                        }
                    }
                    lblStatus.Text = "Imported";
                    lblStatus.ForeColor = System.Drawing.Color.Green;
                    string oMsg;
                    oMsg = txtApprovedDistName.Text + " : " + txtFileName.Text + " is Imported ";
                    // Every row registers under the same type and key, so only the first approved
                    // row's message reaches the browser.
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "ScriptRegistration", "changelabel('" + HttpUtility.JavaScriptStringEncode(oMsg) + "');", true);
                }
                else if (chkApproved.Items[2].Selected == true)
                {
                    // Rejection is recorded without checking FlagImport.
                    string updateApproved = "UPDATE FileWiseHashCode set Rejected = 'True', UserId= ? where distributorid= ? and filename= ? and HashCode= ? ";
                    OdbcCommand cmd = new OdbcCommand(updateApproved, con);
                    cmd.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                    cmd.Parameters.AddWithValue("@DistributorId", txtId.Text);
                    cmd.Parameters.AddWithValue("@FileName", txtFileName.Text);
                    cmd.Parameters.AddWithValue("@HashCode", txtHashCode.Text);
                    cmd.ExecuteNonQuery();
                    if (IsPlainFileName(txtFileName.Text) && System.IO.File.Exists(InspectedFilePath + txtFileName.Text))
                    {
                        // The name before the first '.' gets "_", a yyyyMMddhhmmss timestamp
                        // (12-hour clock) and "_UserRejected." plus the last three characters,
                        // e.g. "D01_X.txt" becomes "D01_X_<timestamp>_UserRejected.txt". A name
                        // with no '.' makes Substring throw, which ends the loop in the catch.
                        string file = txtFileName.Text.Substring(0, txtFileName.Text.IndexOf('.')) + "_" + DateTime.Now.ToString("yyyyMMddhhmmss") + "_UserRejected." + txtFileName.Text.Substring(txtFileName.Text.Length - 3);
                        File.Copy(InspectedFilePath + txtFileName.Text, strRejectedFilePath + "\\" + file, true);
                        File.Delete(InspectedFilePath + txtFileName.Text);
                    }
                    lblStatus.Text = "Rejected";
                    lblStatus.ForeColor = System.Drawing.Color.Red;
                    string oMsg = txtApprovedDistName.Text + " : " + txtFileName.Text + " is Rejected ";
                    // Uses one fixed key, so only the first rejected row's message is registered;
                    // it targets the client element by its generated id.
                    ScriptManager.RegisterStartupScript((Page)this, this.GetType(), "Script", "document.getElementById('ctl00_ContentPlaceHolder1_lblFileStatus').value='" + HttpUtility.JavaScriptStringEncode(oMsg) + "';", true);
                }
            }
            // Empties the grid after processing; because this is a postback, Page_Load will not
            // rebind it, so pending files reappear only on a fresh load.
            dgFileImport.DataSource = null;
            dgFileImport.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("FileImportApproval.aspx.cs :btnUpdate ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }
   
    /// <summary>
    /// Opens DisplayDistributorFile.aspx in a popup, passing the command argument as FileName;
    /// "Distributor" selects the Distributor folder and any other argument selects Receive. ErpCode
    /// is the second '_'-separated part of the file name, e.g. "D01_ERP12_Sales.txt" gives "ERP12".
    /// A name with no '_' throws on splitVar[1].
    /// </summary>
    protected void dgFileImport_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        TextBox txtApproved = (TextBox)(e.Item.FindControl("txtApproved"));
        TextBox txtRejected = (TextBox)(e.Item.FindControl("txtRejected"));
        LinkButton lblFileName = (LinkButton)(e.Item.FindControl("lblFileName"));
        string id = (string)e.CommandArgument;
        string[] splitVar = lblFileName.Text.Split('_');
        if (id == "Distributor")
        {
            string redirectToPage = "DisplayDistributorFile.aspx" + "?FileName=" + id + "&FileFolder=Distributor" + "&ErpCode=" + splitVar[1];
            string script = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,location=center,height=320,left=50,top=220');mywin.location.href='" + redirectToPage + "';mywin.focus();</script>";
            // Response.Write puts the script ahead of the page markup, so it runs as soon as the
            // response loads.
            Response.Write(script);
        }
        else
        {
            string redirectToPage = "DisplayDistributorFile.aspx" + "?FileName=" + id + "&FileFolder=Receive" + "&ErpCode=" + splitVar[1];
            string script = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,location=center,height=320,left=50,top=220');mywin.location.href='" + redirectToPage + "';mywin.focus();</script>";
            Response.Write(script);
         }
    }

    protected void dgFileImport_ItemDataBound(Object sender, DataGridItemEventArgs e)
    {
    }

    /// <summary>
    /// True only for a non-empty name with none of Path.GetInvalidFileNameChars and not "." or
    /// "..".
    /// </summary>
    private static bool IsPlainFileName(string fileName)
    {
        return !string.IsNullOrEmpty(fileName)
            && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
            && fileName != "." && fileName != "..";
    }

    /// <summary>
    /// Walks upward from the second-to-last row. When a row's txtId equals the row below it, the
    /// first two cells take the lower row's span plus one (at least 2) and the lower cells are
    /// hidden. Example with three rows of id 7: index 1 gets span 2 and hides row 2, then index 0
    /// sees span 2, gets span 3 and hides row 1.
    /// </summary>
    public static void MergeRows(DataGrid dgFileImport)
    {
        for (int rowIndex = dgFileImport.Items.Count - 2; rowIndex >= 0; rowIndex--)
        {
            DataGridItem row = dgFileImport.Items[rowIndex];
            DataGridItem previousRow = dgFileImport.Items[rowIndex + 1];
            
            TextBox hfidThisRow = (TextBox)row.FindControl("txtId");
            TextBox hfidPreviousRow = (TextBox)previousRow.FindControl("txtId");

            for (int i = 0; i <= 1; i++)
            {
                if (hfidThisRow.Text == hfidPreviousRow.Text)
                {
                    row.Cells[i].RowSpan = previousRow.Cells[i].RowSpan < 2 ? 2 :
                                               previousRow.Cells[i].RowSpan + 1;
                    previousRow.Cells[i].Visible = false;
                }
            }
        }

        foreach (DataGridItem row in dgFileImport.Items)
        {
            TextBox txtLMDB = (TextBox)(row.FindControl("txtLMDB"));
            TextBox txtCMDB = (TextBox)(row.FindControl("txtCMDB"));
            TextBox txtLMFile = (TextBox)(row.FindControl("txtLMFile"));
            TextBox txtCMFile = (TextBox)(row.FindControl("txtCMFile"));
            Label lblFileSize = (Label)(row.FindControl("lblFileSize"));
            TextBox txtApproved = (TextBox)(row.FindControl("txtApproved"));
            TextBox txtRejected = (TextBox)(row.FindControl("txtRejected"));
            RadioButtonList chkApproved = (RadioButtonList)(row.FindControl("chkApproved"));
            LinkButton lblFileName = (LinkButton)(row.FindControl("lblFileName"));
            // A DB sale above the file sale highlights the file value in red and bold; empty boxes
            // skip the check, and Int32.Parse needs whole-number text.
            if (txtLMDB.Text != "" && txtLMFile.Text != "" && Int32.Parse(txtLMDB.Text) > Int32.Parse(txtLMFile.Text))
            {
                txtLMFile.BackColor = System.Drawing.Color.FromArgb(255, 108, 108);
                txtLMFile.ForeColor = System.Drawing.Color.White;
                txtLMFile.Font.Bold = true;
            }
             if (txtCMDB.Text != "" && txtCMFile.Text != "" && Int32.Parse(txtCMDB.Text) > Int32.Parse(txtCMFile.Text))
            {
                txtCMFile.BackColor = System.Drawing.Color.FromArgb(255, 108, 108);
                txtCMFile.ForeColor = System.Drawing.Color.White;
                txtCMFile.Font.Bold = true;
            }
            if(lblFileSize.Text == "Blank File")
            {
                lblFileSize.ForeColor = System.Drawing.Color.Red;
            }
            // Rejected is checked last, so it wins over Approved: it selects option 2, locks the
            // list and colours the name and size red.
            if (txtApproved.Text == "True")
            {
                chkApproved.SelectedIndex = 1;
            }
            if (txtRejected.Text == "True")
            {
                chkApproved.SelectedIndex = 2;
                chkApproved.Enabled = false;
                lblFileSize.ForeColor = System.Drawing.Color.Red;
                lblFileName.ForeColor = System.Drawing.Color.Red;
            }

        }
    }

    /// <summary>
    /// PreRender runs after data binding and the click handler, so merging and styling apply to the
    /// rows actually rendered.
    /// </summary>
    protected void dgFileImport_PreRender(object sender, EventArgs e)
    {
        MergeRows(dgFileImport);
    }
}
