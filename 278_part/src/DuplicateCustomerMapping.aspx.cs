/*
 * Applies a CSV of old-to-new customer codes across the database. btnUpload_Click saves the upload
 * under ManualExcelSheet and reads DUPLICATECUSTOMERMAPPING for the tables and columns that hold
 * customer codes. For each CSV data line, it rewrites the old code to the new one in every listed
 * column, then marks the old customer inactive in usermaster and pcustomer with a note of the new
 * code. All writes for one upload share a single ODBC transaction that commits after the last
 * line. WriteToLog appends each step to a daily text file under Log.
 */
#region "IMPORT"
using ConfigS;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Drawing;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using clsConfig;
using System.Data.Odbc;
using System.Configuration;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.IO.Pipes;
#endregion

public partial class DuplicateCustomerMapping : System.Web.UI.Page
{
    #region Declaration
    /// <summary>
    /// Shared query text, rebuilt before each command and logged after it runs.
    /// </summary>
    string strQuery = "";
    string strUserName = "";
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Field delimiter for log lines; set inside WriteToLog.
    /// </summary>
    char strSeparator;
    DateTime today = DateTime.Today;
    string strUserId;
    #endregion

    #region Page Events

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // Read only on the first request; WriteToLog reads these again itself on postbacks.
            strUserName = (string)Session["UserName"];
            strUserId = (string)Session["UserId"];
            lblError.Text = "";
            lblError.Visible = false;
        }
    }
    protected void btnUpload_Click(object sender, EventArgs e)
    {
        // Without a posted file the click does nothing and shows no message.
        if (fileUpload.HasFile)
        {
            lblError.Text = "";
            lblError.Visible = false;
            OdbcTransaction objSQLTrans = null;

            // GetFileName drops any client-side folder part of the uploaded name.
            String fileName = Path.GetFileName(fileUpload.FileName);
            WriteToLog("btnUpload_Click", "Getting file info " + fileUpload.FileName, "START");
            // Only Extension is used, so the file does not need to exist at this relative path.
            FileInfo f = new FileInfo(Path.GetFileName(fileUpload.FileName));
            WriteToLog("btnUpload_Click", "Getting file info" + fileUpload.FileName, "END ");
            DataSet dsQry = new DataSet();

            try
            {
                // ToLower makes ".CSV" pass as well.
                if (f.Extension.ToLower() == ".csv")
                {

                    String strFileName = Path.GetFileName(fileUpload.PostedFile.FileName);
                    bool blnFolder = System.IO.Directory.Exists(Server.MapPath("ManualExcelSheet\\"));
                    if (!blnFolder)
                    {
                        System.IO.Directory.CreateDirectory(Server.MapPath("ManualExcelSheet\\"));
                    }


                    String path = Server.MapPath("ManualExcelSheet\\");
                    fileUpload.SaveAs(path + strFileName);

                    WriteToLog("btnUpload_Click", "Getting values from DUPLICATECUSTOMERMAPPING", "STRT");
                    dsQry = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select * from DUPLICATECUSTOMERMAPPING");
                    WriteToLog("btnUpload_Click", "Getting values from DUPLICATECUSTOMERMAPPING", "END ");

                    string[] lines = System.IO.File.ReadAllLines(path + strFileName);
                    // With no data lines or no mapping rows, nothing is updated and no message is
                    // shown.
                    if (lines.Length > 1 && dsQry.Tables[0].Rows.Count > 0)
                    {
                        WriteToLog("btnUpload_Click", "UPDATING", "STRT");
                        using (OdbcConnection MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["connectionstring"]))
                        {
                            MyConnection.Open();
                            // One transaction covers every line, so an exception on any line skips
                            // Commit.
                            objSQLTrans = MyConnection.BeginTransaction();

                            for (int j = 1; j < lines.Length; j++)
                            {
                                string line = lines[j];
                                // A plain comma split with no quote handling: arr[0] is the old
                                // code and arr[1] the new one. A line with fewer than two fields
                                // throws and lands in the catch.
                                string[] arr = line.Split(',');
                                if (dsQry.Tables[0].Rows.Count > 0)
                                {
                                    for (int Rowcnt = 0; Rowcnt < dsQry.Tables[0].Rows.Count; Rowcnt++)
                                    {
                                        strQuery = string.Empty;
                                        // Table and column names come from the mapping row and are
                                        // spliced in, because identifiers cannot be bound as
                                        // parameters; only the code values are bound. For example,
                                        // TableName A and ColumnName C give "UPDATE A SET C =?
                                        // where C =?".
                                        strQuery = @"UPDATE " + dsQry.Tables[0].Rows[Rowcnt]["TableName"].ToString() + " SET " + dsQry.Tables[0].Rows[Rowcnt]["ColumnName"].ToString() + " =? where " + dsQry.Tables[0].Rows[Rowcnt]["ColumnName"].ToString() + @" =?";
                                        OdbcCommand cm1 = new OdbcCommand(strQuery, MyConnection);
                                        cm1.Connection = MyConnection;
                                        cm1.Transaction = objSQLTrans;
                                        // Codes are left-padded with zeros to 15 characters, so
                                        // "12345" becomes "000000000012345". The new code is added
                                        // first to fill the SET marker, and the old code fills the
                                        // WHERE marker.
                                        cm1.Parameters.AddWithValue("@NewCode", arr[1].PadLeft(15, '0'));
                                        cm1.Parameters.AddWithValue("@OldCode", arr[0].PadLeft(15, '0'));
                                        cm1.ExecuteNonQuery();

                                        WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");
                                    }
                                }
                                strQuery = string.Empty;
                                // The subquery maps the old customer id to its user; it must
                                // return at most one row.
                                strQuery = @"update usermaster set fax=? ,isactive='0',LASTEDITDATE=getdate() where id =(select UserId from customermaster where id=?)";
                                OdbcCommand cm2 = new OdbcCommand(strQuery, MyConnection);
                                cm2.Connection = MyConnection;
                                cm2.Transaction = objSQLTrans;
                                // Records which code replaced the old one, as "Duplicate Code -"
                                // followed by the padded new code.
                                cm2.Parameters.AddWithValue("@Fax", "Duplicate Code -" + arr[1].PadLeft(15, '0'));
                                cm2.Parameters.AddWithValue("@OldCode", arr[0].PadLeft(15, '0'));
                                cm2.ExecuteNonQuery();

                                WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");
                                strQuery = string.Empty;
                                strQuery = @"update pcustomer set fax=?,isactive='0',LASTEDITDATE=getdate() where customerid = ? ";
                                OdbcCommand cm3 = new OdbcCommand(strQuery, MyConnection);
                                cm3.Connection = MyConnection;
                                cm3.Transaction = objSQLTrans;
                                cm3.Parameters.AddWithValue("@Fax", "Duplicate Code -" + arr[1].PadLeft(15, '0'));
                                cm3.Parameters.AddWithValue("@OldCode", arr[0].PadLeft(15, '0'));
                                cm3.ExecuteNonQuery();

                                // Set after each line; if a later line throws, the catch replaces
                                // it with the error text.
                                lblError.Visible = true;
                                lblError.Text = "Upload and Updated Successfully";
                                lblError.ForeColor = Color.Green;
                            }
                            // The single commit point for the whole file.
                            objSQLTrans.Commit();
                        }
                        WriteToLog("btnUpload_Click", "UPDATING", "END ");
                    }
                }
                else
                {
                    WriteToLog("btnUpload_Click", "CSV File not found", "Info");
                    lblError.Visible = true;
                    lblError.Text = "Choose only .csv file";
                    lblError.ForeColor = Color.Red;
                }
            }
            catch (Exception ex)
            {
                // The log gets the exception message; the user sees only a generic error.
                WriteToLog("btnUpload_Click", ex.Message, "Error");
                lblError.Visible = true;
                lblError.Text = "Error while uploading the file";
                lblError.ForeColor = Color.Red;
            }
        }
    }


    #region Error logs for File Upload
    /// <summary>
    /// Appends one line to Log\DuplicateCustomerMapping_Log_ plus yyyyMMdd .txt under the site
    /// root, so a new file starts each day. Fields are joined with a control-character separator:
    /// time, page, user name, status, function and message. Every exception is swallowed so logging
    /// never interrupts an upload.
    /// </summary>
    private void WriteToLog(String FunctionName, String message, String status)
    {
        strUserName = (string)Session["UserName"];
        strUserId = (string)Session["UserId"];
        FileStream fsFile = null;
        StreamWriter srFile = null;

        try
        {
            // A local strQuery that hides the field; here it holds the site root path.
            string strQuery = HttpContext.Current.Server.MapPath("~").ToString();
            string ErrorlogPath = @"\DuplicateCustomerMapping_Log_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
            strSeparator = (char)5;
            // With an empty root path it falls back to a Log folder relative to the process's
            // working directory.
            if (strQuery != "")
            {
                //Check the file directory is exist or not.
                if (!Directory.Exists(strQuery + @"\Log"))
                {
                    Directory.CreateDirectory(strQuery + @"\Log");
                }

                if (!File.Exists(strQuery + @"\Log" + ErrorlogPath))
                {
                    //Create the file
                    fsFile = File.Create(strQuery + @"\Log" + ErrorlogPath);
                }
                else
                {
                    // ReadWrite sharing lets other writers keep the same log open while this one
                    // appends.
                    fsFile = File.Open(strQuery + @"\Log" + ErrorlogPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
            }
            else
            {
                //Check the file directory is exist or not.
                if (!Directory.Exists(@".\Log"))
                {
                    Directory.CreateDirectory(@".\Log");
                }

                if (!File.Exists(@".\Log" + ErrorlogPath))
                {
                    //Create the file
                    fsFile = File.Create(@".\Log" + ErrorlogPath);
                }
                else
                {
                    fsFile = File.Open(@".\Log" + ErrorlogPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
            }

            srFile = new StreamWriter(fsFile);
            srFile.WriteLine(DateTime.Now.ToString() + strSeparator + " DuplicateCustomerMapping.aspx " + strSeparator + strUserName + strSeparator + status + strSeparator + FunctionName + strSeparator + message);
        }
        catch (Exception ex)
        {
            ex.Equals(ex);// This is added only to use any local variable, otherwise error throwing as a warning.
        }
        finally
        {
            // Closing the writer flushes the line; the stream is then closed as well.
            if (srFile != null) srFile.Close();
            if (fsFile != null) fsFile.Close();
        }
    }

    #endregion
    #endregion
}
