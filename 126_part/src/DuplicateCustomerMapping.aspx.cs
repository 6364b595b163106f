/*
 * Applies an uploaded CSV of customer-code pairs to the database; each line after the header holds
 * the old code and then the new code. The upload handler saves the file under ManualExcelSheet and
 * reads the DUPLICATECUSTOMERMAPPING table for the table and column names that hold customer
 * codes. For every CSV line it rewrites the old code to the new one in each listed column, then
 * deactivates the old customer in usermaster and pcustomer. All these statements share one ODBC
 * transaction, which is committed after the last line, and each step is traced through WriteToLog
 * into a daily log file.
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
using System.IO;
using System.Data.Odbc;


public partial class DuplicateCustomerMapping : System.Web.UI.Page
{
    /// <summary>
    /// Used only to read the mapping table; the updates themselves run on a separate
    /// OdbcConnection.
    /// </summary>
    GenClass cmGen = new GenClass();

    /// <summary>
    /// Holds the statement being built so it can be passed to WriteToLog after it runs; it is reset
    /// before each new statement.
    /// </summary>
    string strQuery = "";
    string strUserName = "";
    DateTime today = DateTime.Today;
    /// <summary>
    /// Set to character code 5 inside WriteToLog and used there to separate log fields.
    /// </summary>
    char strSeparator;
    string strUserId;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Only the first request fills these fields; page fields do not carry over to postbacks,
        // which is why WriteToLog reads the session again on every call.
        if (!Page.IsPostBack)
        {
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
            OdbcTransaction transaction = null;
            String filename = Path.GetFileName(fileUpload.FileName);
            WriteToLog("btnUpload_Click", "Getting file info " + fileUpload.FileName, "START");
            // Only the extension of the bare file name is needed, so the client path is stripped
            // first; ToLower below lets ".CSV" pass as well.
            FileInfo fi = new FileInfo(Path.GetFileName(fileUpload.FileName));
            WriteToLog("btnUpload_Click", "Getting file info" + fileUpload.FileName, "END ");
            DataSet ds = new DataSet();
            try
            {
                if (fi.Extension.ToLower() == ".csv")
                {
                    string str = Path.GetFileName(fileUpload.PostedFile.FileName);
                    // The folder is created on first use, and the file is saved there under its
                    // original name so it can be read back line by line.
                    bool exists = System.IO.Directory.Exists(Server.MapPath("ManualExcelSheet\\"));
                    if (!exists)
                        System.IO.Directory.CreateDirectory(Server.MapPath("ManualExcelSheet\\"));
                    string str1 = Server.MapPath("ManualExcelSheet\\");
                    fileUpload.SaveAs(str1 + str);
                    WriteToLog("btnUpload_Click", "Getting values from DUPLICATECUSTOMERMAPPING", "STRT");
                    // Each row of this table names one TableName/ColumnName pair, and every pair
                    // gets one UPDATE per CSV line.
                    ds = cmGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select * from DUPLICATECUSTOMERMAPPING");
                    WriteToLog("btnUpload_Click", "Getting values from DUPLICATECUSTOMERMAPPING", "END ");
                    string[] csvLines = System.IO.File.ReadAllLines(str1 + str);
                    // A file with only a header line, or an empty mapping table, falls through
                    // without any update and without a message.
                    if (csvLines.Length > 1)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            WriteToLog("btnUpload_Click", "UPDATING", "STRT");
                            using (OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["connectionstring"]))
                            {
                                conn.Open();
                                // Every statement below is enlisted in this transaction; if a
                                // statement or a short CSV line throws, control jumps to the catch
                                // and Commit is never reached.
                                transaction = conn.BeginTransaction();
                                for (int i = 1; i < csvLines.Length; i++)
                                {
                                    string line = csvLines[i];
                                    // This is a plain comma split, so a line with fewer than two
                                    // fields throws at data[1].
                                    string[] data = line.Split(',');
                                    if (ds.Tables[0].Rows.Count > 0)
                                    {
                                        for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                                        {
                                            strQuery = string.Empty;

                                            // The same column appears in SET and WHERE, so every
                                            // row of that table whose column equals the old code
                                            // receives the new one; only the two codes are passed
                                            // as parameters.
                                            strQuery = "UPDATE " + ds.Tables[0].Rows[j]["TableName"].ToString() + " SET " + ds.Tables[0].Rows[j]["ColumnName"].ToString() + " =? where " + ds.Tables[0].Rows[j]["ColumnName"].ToString() + " =?";
                                            OdbcCommand cmd11 = new OdbcCommand(strQuery, conn);
                                            cmd11.Connection = conn;
                                            cmd11.Transaction = transaction;
                                            // ODBC binds ? placeholders by position, so the new
                                            // code must be added before the old code to match SET
                                            // then WHERE. Both codes are left-padded with zeros to
                                            // 15 characters, e.g. "1234" becomes
                                            // "000000000001234".
                                            cmd11.Parameters.AddWithValue("@NewCode", data[1].PadLeft(15, '0'));
                                            cmd11.Parameters.AddWithValue("@OldCode", data[0].PadLeft(15, '0'));
                                            cmd11.ExecuteNonQuery();
                                            WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");
                                        }
                                    }

                                    strQuery = string.Empty;

                                    // The user account is found through customermaster.UserId for
                                    // the customer whose id is the padded old code; its fax
                                    // records "Duplicate Code -" plus the padded new code, and
                                    // isactive becomes '0'.
                                    strQuery = "update usermaster set fax=? ,isactive='0',LASTEDITDATE=getdate() where id =(select UserId from customermaster where id=?)";

                                    OdbcCommand cmd = new OdbcCommand(strQuery, conn);
                                    cmd.Connection = conn;
                                    cmd.Transaction = transaction;
                                    cmd.Parameters.AddWithValue("@Fax", "Duplicate Code -" + data[1].PadLeft(15, '0'));
                                    cmd.Parameters.AddWithValue("@CustomerId", data[0].PadLeft(15, '0'));
                                    cmd.ExecuteNonQuery();
                                    WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");

                                    strQuery = string.Empty;

                                    // Applies the same marking to pcustomer rows whose customerid
                                    // is the padded old code.
                                    strQuery = "update pcustomer set fax=?,isactive='0',LASTEDITDATE=getdate() where customerid = ? ";

                                    OdbcCommand cmd1 = new OdbcCommand(strQuery, conn);
                                    cmd1.Connection = conn;
                                    cmd1.Transaction = transaction;
                                    cmd1.Parameters.AddWithValue("@Fax", "Duplicate Code -" + data[1].PadLeft(15, '0'));
                                    cmd1.Parameters.AddWithValue("@CustomerId", data[0].PadLeft(15, '0'));
                                    cmd1.ExecuteNonQuery();
                                    // Set on every line, but the green text survives only if the
                                    // loop and the commit finish, because the catch overwrites it
                                    // otherwise.
                                    lblError.Visible = true;
                                    lblError.Text = "Upload and Updated Successfully";
                                    lblError.ForeColor = System.Drawing.Color.Green;
                                }

                                transaction.Commit();
                            }
                            WriteToLog("btnUpload_Click", "UPDATING", "END ");
                        }

                    }
                }
                else
                {
                    WriteToLog("btnUpload_Click", "CSV File not found", "Info");
                    lblError.Visible = true;
                    lblError.Text = "Choose only .csv file";
                    lblError.ForeColor = System.Drawing.Color.Red;
                }
            }
            catch (Exception ex)
            {
                WriteToLog("btnUpload_Click", ex.Message, "Error");
                lblError.Visible = true;
                lblError.Text = "Error while uploading the file";
                lblError.ForeColor = System.Drawing.Color.Red;
            }
        }
    }

    #region WriteToLog
    /// <summary>
    /// Appends one line to Log\DuplicateCustomerMapping_Log_ followed by the current date as
    /// yyyyMMdd and .txt under the application root, creating the folder and file when needed. The
    /// fields are timestamp, page name, user name, status, function name and message. Any exception
    /// is caught and discarded, so a logging failure does not interrupt the caller.
    /// </summary>
    private void WriteToLog(string FunctionName, string message, string status)
    {
        // Read from the session on every call because Page_Load fills these fields only on the
        // first request.
        strUserName = (string)Session["UserName"];
        strUserId = (string)Session["UserId"];
        FileStream fs = null;
        StreamWriter sw = null;
        try
        {
            string serverpath = System.Web.HttpContext.Current.Server.MapPath("~").ToString();
            // The leading backslash lets the name be appended directly to the Log folder path.
            string FileName = @"\DuplicateCustomerMapping_Log_" + System.DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
            strSeparator = (char)(5);
            // When MapPath returns an empty string, the log goes to a Log folder relative to the
            // process working directory instead.
            if (serverpath != "")
            {
                if (!Directory.Exists(serverpath + "\\Log"))
                    Directory.CreateDirectory(serverpath + "\\Log");
                // A new file is created; an existing one is opened for append with
                // FileShare.ReadWrite, so other handles to the same daily file may stay open.
                if (!File.Exists(serverpath + (@"\Log") + FileName))
                    fs = File.Create(serverpath + (@"\Log") + FileName);
                else
                    fs = File.Open(serverpath + (@"\Log") + FileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                sw = new StreamWriter(fs);
                sw.WriteLine(System.DateTime.Now.ToString() + strSeparator + " DuplicateCustomerMapping.aspx " + strSeparator + strUserName + strSeparator + status + strSeparator + FunctionName + strSeparator + message);
            }
            else
            {
                if (!Directory.Exists(@".\Log"))
                    Directory.CreateDirectory(@".\Log");
                if (!File.Exists(@".\Log" + FileName))
                    fs = File.Create(@".\Log" + FileName);
                else
                    fs = File.Open(@".\Log" + FileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                sw = new StreamWriter(fs);
                sw.WriteLine(System.DateTime.Now.ToString() + strSeparator + " DuplicateCustomerMapping.aspx " + strSeparator + strUserName + strSeparator + status + strSeparator + FunctionName + strSeparator + message);
            }
        }
        catch (Exception e)
        {
            string str = e.Message;
        }
        finally
        {
            // The writer is closed before the stream it wraps, and both are null-checked because
            // an exception can occur before either exists.
            if (sw != null)
                sw.Close();
            if (fs != null)
                fs.Close();
        }
    }
    #endregion
}
