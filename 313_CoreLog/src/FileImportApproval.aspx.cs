/*
 * Lets a user approve or reject pending distributor data files listed in a grid. Page_Load opens
 * the ODBC connection on every request and reads folder paths and switches from the settings
 * table. On first load it also binds the newest unimported file for each distributor and file
 * type. btnUpdate_Click then reuses that connection and those paths to update FileWiseHashCode
 * rows and to move approved or rejected files out of the inspected folder. At pre-render,
 * MergeRows spans repeated distributor cells and colours sales mismatches, and row commands open a
 * viewer popup for a file.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;

public partial class FileImportApproval : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    string valuesBeforeOperation = "", valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Page_Load creates this connection and closes it in its finally block. btnUpdate_Click
    /// reopens the same object, so it depends on Page_Load having run earlier in the request.
    /// </summary>
    OdbcConnection con;
    OdbcCommand cmd;
    /// <summary>
    /// Import root from the IMPORTPATH setting. Approved files are moved into its BACKUPTXTPATH
    /// subfolder.
    /// </summary>
    string myPath = "";
    string logFilePath = "";
    string FileType = "";
    string strRejectedFilePath = "";
    string query;
    string strLoginId = "";
    string strAreaId = "";
    string strOutputIn = "";
    string strConsiderDates = "";
    string firstMonth = "";
    string strStockNormFrom = "";
    string strDist = "";
    string strBackupTxtPath = "";
    DataTable dtCr;
    DataSet dsCriteria;
    int NextMonth;
    /// <summary>
    /// Folder that holds files awaiting a decision. When loaded it gets a trailing backslash, so a
    /// file name can be appended directly.
    /// </summary>
    string InspectedFilePath = "";
    string connection;
    private DateTime dtFromDate;
    private DateTime dtToDate;
    private bool IsDiffImport = false;
    /// <summary>
    /// Comes from the ApprovalRequired setting. When false, the grid is never bound and the update
    /// button is hidden.
    /// </summary>
    private bool IsApproval = false;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The login id is written as UserId on every approved or rejected row. A missing session
        // value becomes an empty string at those updates.
        strLoginId = ((string)Session["LoginId"]);
        strAreaId = ((string)Session["UserAreaID"]);
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // Zero removes the connection time limit, as CommandTimeout = 0 does for the grid
            // queries.
            con.ConnectionTimeout = 0;
            con.Open();
            // Settings are read on every request, postbacks included, because btnUpdate_Click
            // needs the folder paths and only this method fills them.
            OdbcCommand cmdImport = new OdbcCommand("select name from settings where id='IMPORTPATH'", con);
            object beginTime = cmdImport.ExecuteScalar();
            if (beginTime != null && beginTime != DBNull.Value)
            {
                myPath = beginTime.ToString();
                logFilePath = myPath + "\\Log";
            }
            cmdImport = new OdbcCommand("select name from settings where id='RejectedFilePath'", con);
            beginTime = cmdImport.ExecuteScalar();
            if (beginTime != null && beginTime != DBNull.Value)
            {
                strRejectedFilePath = beginTime.ToString();
            }
            cmdImport = new OdbcCommand("select name from settings where id='IsDifferentialImport'", con);
            beginTime = cmdImport.ExecuteScalar();
            if (beginTime != null && beginTime != DBNull.Value)
            {
                // Boolean.Parse accepts only True or False text, ignoring case. Anything else
                // throws, the catch below logs it, and the settings after this one keep their
                // defaults.
                IsDiffImport = Boolean.Parse(beginTime.ToString());
            }
            cmdImport = new OdbcCommand("select name from settings where id='ApprovalRequired'", con);
            beginTime = cmdImport.ExecuteScalar();
            if (beginTime != null && beginTime != DBNull.Value)
            {
                IsApproval = Boolean.Parse(beginTime.ToString());
            }
            cmdImport = new OdbcCommand("select name from settings where id='InspectedFilePath'", con);
            beginTime = cmdImport.ExecuteScalar();
            if (beginTime != null && beginTime != DBNull.Value)
            {
                InspectedFilePath = beginTime.ToString();
                // A value without a trailing backslash gets one, so InspectedFilePath plus a file
                // name forms a full path.
                if (!InspectedFilePath.EndsWith("\\"))
                {
                    InspectedFilePath = InspectedFilePath + "\\";
                }
            }
            // Binding happens only on first load. On postback the grid rows come back from view
            // state, which is what btnUpdate_Click reads.
            if (!Page.IsPostBack)
            {
                DataTable dtGrid = new DataTable();
                DataSet dsFile = new DataSet();
                if (IsApproval)
                {                    
                    // ROW_NUMBER, ordered by lastimportdate, keeps only the newest row for each
                    // file type and distributor, among rows without a WinAppImportTime and with
                    // FlagImport false. fileSize text such as 12KB- 10KB is split at the dash: the
                    // part before it becomes fileSize (12KB), and the part starting two characters
                    // after it becomes fileSizeOld in brackets ((10KB)). A value of 0B is shown as
                    // Blank File.
                    query = " select id,name,FileName,fileSize,fileSizeOld,FileType,LM_DBSale,CM_DBSale,LM_FileSale,CM_FileSale,HashCode,Approved,Rejected from (select ROW_NUMBER() OVER ( PARTITION BY filetype, FileWiseHashCode.distributorid ORDER BY lastimportdate DESC ) AS 'RowNumber',pDistributor.distributorid AS ID,Distributor as name,FileName, case when charindex('-',fileSize)>0 then substring(fileSize, 0 ,charindex('-',fileSize)) when filesize='0B' then 'Blank File' else fileSize end fileSize,case when charindex('-',fileSize)>0 then '(' + substring(fileSize, charindex('-',fileSize)+2 ,len(fileSize)) + ')' else '' end as fileSizeOld,FileType, LM_DbSALE, CM_DBSALE, LM_FILESALE, CM_FILESALE, Hashcode , Approved, Rejected from FileWiseHashCode, Pdistributor where FileWiseHashCode.DistributorId=PDistributor.DistributorId AND FileWiseHashCode.WinAppImportTime is NULL  and FlagImport='false') as A where A.RowNumber = '1' order by A.ID ";                    
                    OdbcDataAdapter adpNEWS = new OdbcDataAdapter(query, con);
                    adpNEWS.SelectCommand.CommandTimeout = 0;
                    adpNEWS.Fill(dsFile);
                    if (dsFile.Tables.Count > 0)
                    {
                        if (dsFile.Tables[0].Rows.Count > 0)
                        {
                            // Sorting through DefaultView and copying with ToTable orders the rows
                            // by distributor name instead of by the query's id order.
                            dsFile.Tables[0].DefaultView.Sort = "Name";
                            dtGrid = dsFile.Tables[0].DefaultView.ToTable();
                            dgFileImport.DataSource = dtGrid;
                            dgFileImport.DataBind();
                        }
                        btnUpdate.Enabled = true;
                    }
                    else
                    {
                        // Fallback that binds at most one row of empty text and zero sales, so the
                        // grid can still render its columns.
                        adpNEWS = new OdbcDataAdapter(" select top 1 ''  AS ID,'' as name,'' AS FileName, '' as fileSize,'' as fileSizeOld, '' as FileType, '0' as LM_DbSALE, '0' as CM_DBSALE,  '0' as LM_FILESALE, '0' as CM_FILESALE,'' as hashcode,0 as Approved, 0 as Rejected from FileWiseHashCode", con);
                        adpNEWS.SelectCommand.CommandTimeout = 0;
                        adpNEWS.Fill(dsFile);
                        dgFileImport.DataSource = dsFile;
                        dgFileImport.DataBind();
                    }                    
                }
                else
                {
                    // Approval is switched off: show the explanatory label and hide the update
                    // button.
                    Label1.Visible = true;
                    btnUpdate.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("FileImportApproval.aspx.cs :Page_Load ", ex.ToString());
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
    /// Applies each grid row's radio choice; rows with neither choice selected are left alone.
    /// Approve (item 1) records the approval and, when FlagImport is true, also stamps
    /// WinAppImportTime and moves the file to the backup folder. Reject (item 2) flags the row and
    /// moves the file to the rejected folder under a new name. An exception stops the loop and is
    /// logged, and rows updated before it keep their changes.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            // Page_Load built con earlier in this request and closed it, so it is opened again
            // here.
            con.Open();
            string filename;
            foreach (DataGridItem item in dgFileImport.Items)
            {
                RadioButtonList rdlApproved = (RadioButtonList)item.FindControl("chkApproved");
                TextBox txtId = (TextBox)item.FindControl("txtId");
                LinkButton lblFileName = (LinkButton)item.FindControl("lblFileName");
                TextBox txtHashCode = (TextBox)item.FindControl("txtHashCode");
                Label lblStatus = (Label)item.FindControl("lblStatus");
                LinkButton lblDistName = (LinkButton)item.FindControl("lblDistName");
                // Item 0 of chkApproved is not acted on. Items 1 and 2 mean approve and reject,
                // matching the SelectedIndex values set in MergeRows.
                if (rdlApproved.Items[1].Selected)
                {
                    lblStatus.Text = "Importing";
                    lblStatus.ForeColor = System.Drawing.Color.Blue;
                    // ODBC binds ? placeholders by position, so the AddWithValue names are
                    // ignored. Parameters must be added in the same order as the placeholders.
                    cmd = new OdbcCommand("select FlagImport from FileWiseHashCode where DISTRIBUTORID =?" + " AND fILEnAME = ? and HashCode=?" + " and WinAppImportTime is null ", con);
                    cmd.Parameters.AddWithValue("@DistributorId", txtId.Text);
                    cmd.Parameters.AddWithValue("@FileName", lblFileName.Text);
                    cmd.Parameters.AddWithValue("@HashCode", txtHashCode.Text);
                    object flag = cmd.ExecuteScalar();
                    if (flag != null && flag != DBNull.Value)
                    {
                        // If FlagImport is false, only Approved and UserId are set and the file
                        // stays where it is. If it is true, the else branch also stamps
                        // WinAppImportTime, which drops the row from the grid query, and moves the
                        // file.
                        if (!Boolean.Parse(flag.ToString()))
                        {
                            filename = "UPDATE FileWiseHashCode set Approved = 'True', UserId=? where distributorid=? and filename=? and HashCode=? ";
                            cmd = new OdbcCommand(filename, con);
                            cmd.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                            cmd.Parameters.AddWithValue("@DistributorId", txtId.Text);
                            cmd.Parameters.AddWithValue("@FileName", lblFileName.Text);
                            cmd.Parameters.AddWithValue("@HashCode", txtHashCode.Text);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            filename = "UPDATE FileWiseHashCode set Approved = 'True', UserId=?, WinAppImportTime=getdate() where distributorid=? and filename=? and HashCode=? and FlagImport='true'";
                            cmd = new OdbcCommand(filename, con);
                            cmd.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                            cmd.Parameters.AddWithValue("@DistributorId", txtId.Text);
                            cmd.Parameters.AddWithValue("@FileName", lblFileName.Text);
                            cmd.Parameters.AddWithValue("@HashCode", txtHashCode.Text);
                            cmd.ExecuteNonQuery();
                            //backup imported file                            
                            string PurchaseFile = InspectedFilePath + lblFileName.Text;
                            // IsPlainFileName rules out directory separators, so the combined path
                            // names a file directly inside InspectedFilePath. Copying with
                            // overwrite and then deleting acts as a move into
                            // myPath\BACKUPTXTPATH.
                            if (IsPlainFileName(lblFileName.Text) && System.IO.File.Exists(PurchaseFile))
                            {
                                System.IO.File.Copy(InspectedFilePath + lblFileName.Text, myPath + "\\BACKUPTXTPATH\\" + lblFileName.Text, true);
                                System.IO.File.Delete(InspectedFilePath + lblFileName.Text);
                            }
                        }
                    }
                    // Also reached when no pending row matched: then nothing was updated, but the
                    // row still shows Imported.
                    lblStatus.Text = "Imported";
                    lblStatus.ForeColor = System.Drawing.Color.Green;
                    String message = lblDistName.Text + " : " + lblFileName.Text + " is Imported ";
                    // Every approved row uses the same type and key, and ASP.NET keeps only the
                    // first script registered under a key, so only the first row's message reaches
                    // changelabel.
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "ScriptRegistration", "changelabel('"+HttpUtility.JavaScriptStringEncode(message)+"');", true);
                }
                else if (rdlApproved.Items[2].Selected)
                {
                    // Rejection is recorded without checking FlagImport or WinAppImportTime,
                    // unlike the approve path.
                    filename = "UPDATE FileWiseHashCode set Rejected = 'True', UserId=? where distributorid=? and filename=? and HashCode=? ";
                    cmd = new OdbcCommand(filename, con);
                    cmd.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                    cmd.Parameters.AddWithValue("@DistributorId", txtId.Text);
                    cmd.Parameters.AddWithValue("@FileName", lblFileName.Text);
                    cmd.Parameters.AddWithValue("@HashCode", txtHashCode.Text);
                    cmd.ExecuteNonQuery();
                    string PurchaseFile = InspectedFilePath + lblFileName.Text;
                    if (IsPlainFileName(lblFileName.Text) && System.IO.File.Exists(PurchaseFile))
                    {
                        //backup rejected file                        
                        String rejName = lblFileName.Text.Substring(0, lblFileName.Text.IndexOf('.')) + "_" + DateTime.Now.ToString("yyyyMMddhhmmss") + "_UserRejected." + lblFileName.Text.Substring(lblFileName.Text.Length - 3);
                        // The copy's name is built from the text before the first dot, an
                        // underscore, a yyyyMMddhhmmss timestamp with a 12-hour hour,
                        // _UserRejected. and the name's last three characters. For example,
                        // D_7.csv becomes D_7_<timestamp>_UserRejected.csv. An existing file with
                        // that name is overwritten, and then the original is deleted.
                        System.IO.File.Copy(InspectedFilePath + lblFileName.Text, strRejectedFilePath + "\\" + rejName, true);
                        System.IO.File.Delete(InspectedFilePath + lblFileName.Text);
                    }
                    lblStatus.Text = "Rejected";
                    lblStatus.ForeColor = System.Drawing.Color.Red;
                    String message = lblDistName.Text + " : " + lblFileName.Text + " is Rejected ";
                    // Targets the client element whose generated id is
                    // ctl00_ContentPlaceHolder1_lblFileStatus. Renaming the content placeholder or
                    // the label changes that id and stops this script from finding it.
                    ScriptManager.RegisterStartupScript(this, GetType(), "Script", "document.getElementById('ctl00_ContentPlaceHolder1_lblFileStatus').value='" + HttpUtility.JavaScriptStringEncode(message) + "';", true);
                }
            }
            // Unbinding after the loop leaves the grid empty on the returned page.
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
    /// Writes a script that opens DisplayDistributorFile.aspx in a popup window. The FileName
    /// parameter carries the command argument, and ErpCode is the second underscore-separated part
    /// of the row's file name, so P_1234_x.txt gives 1234.
    /// </summary>
    protected void dgFileImport_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        TextBox txtApproved = (TextBox)e.Item.FindControl("txtApproved");
        TextBox txtRejected = (TextBox)e.Item.FindControl("txtRejected");
        LinkButton lblFileName = (LinkButton)e.Item.FindControl("lblFileName");
        string command = (string)e.CommandArgument;
        string fn = lblFileName.Text;
        string[] arr = fn.Split('_');
        // An argument of exactly Distributor selects the Distributor folder; any other argument
        // selects Receive.
        if (command == "Distributor")
        {
            string url = "DisplayDistributorFile.aspx?FileName=" + command + "&FileFolder=Distributor&ErpCode=" + arr[1];
            string s = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,location=center,height=320,left=50,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';mywin.focus();</script>";
            Response.Write(s);
        }
        else
        {
            string url = "DisplayDistributorFile.aspx?FileName=" + command + "&FileFolder=Receive&ErpCode=" + arr[1];
            string s = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,location=center,height=320,left=50,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';mywin.focus();</script>";
            Response.Write(s);
        }        
    }
    protected void dgFileImport_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
    }
    /// <summary>
    /// The first pass walks upward from the second-to-last row. When a row's txtId equals the row
    /// below, it spans its first two cells over that row and hides the lower row's cells. With
    /// three rows sharing one id, row 1 gets span 2 and then row 0 gets span 3. The second pass
    /// colours each row and restores the radio selection from the hidden Approved and Rejected
    /// texts.
    /// </summary>
    public static void MergeRows(DataGrid dgFileImport)
    {
        for (int rowIndex = dgFileImport.Items.Count - 2; rowIndex >= 0; rowIndex--)
        {
            DataGridItem row = dgFileImport.Items[rowIndex];
            DataGridItem previousRow = dgFileImport.Items[rowIndex + 1];
            TextBox lblPrevCode = (TextBox)previousRow.FindControl("txtId");
            TextBox lblCode = (TextBox)row.FindControl("txtId");
            for (int colIndex = 0; colIndex < 2; colIndex++)
            {
                if (lblCode.Text == lblPrevCode.Text)
                {
                    // The span starts at 2 when the lower row has none yet, and otherwise is one
                    // more than the lower row's span. This is how a run of equal ids builds up
                    // into one tall cell.
                    row.Cells[colIndex].RowSpan = previousRow.Cells[colIndex].RowSpan < 2 ? 2 : previousRow.Cells[colIndex].RowSpan + 1;
                    previousRow.Cells[colIndex].Visible = false;
                }
            }
        }
        foreach (DataGridItem gridItem in dgFileImport.Items)
        {
            TextBox lblLMDB = (TextBox)gridItem.FindControl("txtLMDB");
            TextBox lblCMDB = (TextBox)gridItem.FindControl("txtCMDB");
            TextBox lblLMFile = (TextBox)gridItem.FindControl("txtLMFile");
            TextBox lblCMFile = (TextBox)gridItem.FindControl("txtCMFile");
            Label lblFileSize = (Label)gridItem.FindControl("lblFileSize");
            TextBox lblIsApproved = (TextBox)gridItem.FindControl("txtApproved");
            TextBox lblIsRejected = (TextBox)gridItem.FindControl("txtRejected");
            RadioButtonList rdlApproved = (RadioButtonList)gridItem.FindControl("chkApproved");
            LinkButton lblDistName = ((LinkButton)gridItem.FindControl("lblFileName"));
            // Shows a file sale in red when it is lower than the matching database sale. If either
            // text is empty the check is skipped; non-integer text makes int.Parse throw.
            if (lblLMDB.Text != "" && lblLMFile.Text != "" && int.Parse(lblLMDB.Text) > int.Parse(lblLMFile.Text))
            {
                lblLMFile.BackColor = System.Drawing.Color.FromArgb(255, 108, 108);
                lblLMFile.ForeColor = System.Drawing.Color.White;
                lblLMFile.Font.Bold = true;
            }
            if (lblCMDB.Text != "" && lblCMFile.Text != "" && int.Parse(lblCMDB.Text) > int.Parse(lblCMFile.Text))
            {
                lblCMFile.BackColor = System.Drawing.Color.FromArgb(255, 108, 108);
                lblCMFile.ForeColor = System.Drawing.Color.White;
                lblCMFile.Font.Bold = true;
            }
            if (lblFileSize.Text == "Blank File")
            {
                lblFileSize.ForeColor = System.Drawing.Color.Red;
            }
            if (lblIsApproved.Text == "True")
            {
                rdlApproved.SelectedIndex = 1;
            }
            // Rejected rows are locked on item 2 and shown in red. This check runs after the
            // Approved one, so a row with both set ends up on Rejected.
            if (lblIsRejected.Text == "True")
            {
                rdlApproved.SelectedIndex = 2;
                rdlApproved.Enabled = false;
                lblFileSize.ForeColor = System.Drawing.Color.Red;
                lblDistName.ForeColor = System.Drawing.Color.Red;
            }

        }
    }
    /// <summary>
    /// True only for a non-empty name that is not . or .. and has no character from
    /// Path.GetInvalidFileNameChars, a set that includes the directory separators. The name
    /// therefore cannot point File.Copy or File.Delete outside the folder it is appended to.
    /// </summary>
    private static bool IsPlainFileName(string name)
    {
        return !string.IsNullOrEmpty(name)
            && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
            && name != "." && name != "..";
    }
    /// <summary>
    /// PreRender runs after btnUpdate_Click and the other event handlers, so merging and colouring
    /// act on the grid as it will be rendered.
    /// </summary>
    protected void dgFileImport_PreRender(object sender, EventArgs e)
    {
        MergeRows(dgFileImport);
    }
}
