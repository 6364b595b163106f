/*
 * Applies a CSV list of duplicate customer codes to the database and logs each step to a daily
 * text file. btnUpload_Click saves the upload, loads the table/column pairs from
 * DUPLICATECUSTOMERMAPPING and, inside one ODBC transaction, rewrites every listed old code to its
 * new code in each mapped column. It then deactivates the old customer's user and pcustomer rows.
 * WriteToLog is called around each stage and rereads the user name from the session itself, so it
 * does not depend on Page_Load having run in the same request.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.IO;
using System.Drawing;

public partial class DuplicateCustomerMapping : System.Web.UI.Page
{
    
    /// <summary>
    /// Runs the select that lists which tables and columns hold customer codes.
    /// </summary>
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Reused for every statement built in the upload loop, and each value is also written to the
    /// log.
    /// </summary>
    private string strQuery = "";
    string strUserName = "";
    private string strUserId;
    /// <summary>
    /// Assigned in WriteToLog and placed between the fields of every log line, so one line can be
    /// split back into its fields.
    /// </summary>
    private char strSeparator;
    DateTime today = DateTime.Today;

    /// <summary>
    /// The session values are read only on the first request. Postbacks get fresh field values, and
    /// WriteToLog fills them again.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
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
        // Without a posted file the click does nothing, and no message is shown.
        if (fileUpload.HasFile)
        {
            lblError.Text = "";
            lblError.Visible = false;

            OdbcTransaction objTrans = null;
            string fileName = Path.GetFileName(fileUpload.FileName);

            WriteToLog("btnUpload_Click", "Getting file info " + fileUpload.FileName, "START");
            // Built only from the file name, not the saved file. It is used just for the extension
            // test below, which lowercases so ".CSV" is also accepted.
            FileInfo f = new FileInfo(Path.GetFileName(fileUpload.FileName));
            WriteToLog("btnUpload_Click", "Getting file info" + fileUpload.FileName, "END ");
            DataSet boSet = new DataSet();
            try
            {
                if (f.Extension.ToLower() == ".csv")
                {
                    var filename = Path.GetFileName(fileUpload.PostedFile.FileName);
                    // The folder sits beside the page and is created on the first upload. A later
                    // file with the same name overwrites the saved copy.
                    bool exists = System.IO.Directory.Exists(Server.MapPath("ManualExcelSheet\\"));

                    if (!exists)
                    {
                        System.IO.Directory.CreateDirectory(Server.MapPath("ManualExcelSheet\\"));
                    }
                    var pathToSave = Server.MapPath("ManualExcelSheet\\");
                    fileUpload.SaveAs(pathToSave + filename);

                    #region get values from DUPLICATECUSTOMERMAPPING

                    WriteToLog("btnUpload_Click", "Getting values from DUPLICATECUSTOMERMAPPING", "STRT");
                    // Each row must supply TableName and ColumnName. They are pasted into the
                    // UPDATE text below.
                    boSet = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select * from DUPLICATECUSTOMERMAPPING");
                    WriteToLog("btnUpload_Click", "Getting values from DUPLICATECUSTOMERMAPPING", "END ");

                    #endregion


                    var lines = File.ReadAllLines(pathToSave + filename);

                    if (lines.Length > 1 && boSet.Tables[0].Rows.Count > 0)
                    {
                        WriteToLog("btnUpload_Click", "UPDATING", "STRT");
                        using (OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["connectionstring"]))
                        {
                            conn.Open();

                            // All updates for all lines share this transaction. Nothing is
                            // committed until every line has been processed.
                            objTrans = conn.BeginTransaction();

                            for (int i = 1; i < lines.Length; i++)
                            {
                                // Process csv file
                                string[] datavalues = lines[i].Split(new char[] { ',' });

                                // Each line is split on every comma, with no quoting. Field 0 is
                                // the old code and field 1 is the new code. A line with fewer than
                                // two fields, including a blank one, throws here, so the commit
                                // below is never reached.
                                if (boSet.Tables[0].Rows.Count > 0)
                                {
                                    for (int j = 0; j < boSet.Tables[0].Rows.Count; j++)
                                    {
                                        strQuery = string.Empty;

                                        // Both placeholders refer to the same column, so every row
                                        // in that table whose column holds the old code is given
                                        // the new code.
                                        strQuery = "UPDATE " + boSet.Tables[0].Rows[j]["TableName"].ToString() + " SET " + boSet.Tables[0].Rows[j]["ColumnName"].ToString() + " =? where " + boSet.Tables[0].Rows[j]["ColumnName"].ToString() + " =?";

                                        OdbcCommand cmd1 = new OdbcCommand(strQuery,  conn, objTrans);
                                        // ODBC placeholders are bound by position, not by name, so
                                        // the new code must be added before the old one. Both are
                                        // left-padded to 15 digits: "123" becomes
                                        // "000000000000123". Longer values are not cut.
                                        cmd1.Parameters.AddWithValue("@NewId", datavalues[1].PadLeft(15, '0'));
                                        cmd1.Parameters.AddWithValue("@OldId", datavalues[0].PadLeft(15, '0'));

                                        cmd1.ExecuteNonQuery();
                                        WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");
                                    }
                                }

                                strQuery = string.Empty;

                                // Finds the user linked to the old customer through
                                // customermaster. It marks that user inactive and writes
                                // "Duplicate Code -" plus the padded new code into fax, so the
                                // record points to its replacement.
                                strQuery = "update usermaster set fax=? ,isactive='0',LASTEDITDATE=getdate() where id =(select UserId from customermaster where id=?)";

                                OdbcCommand cmd = new OdbcCommand(strQuery,  conn, objTrans);
                                cmd.Parameters.AddWithValue("@Fax", "Duplicate Code -" + datavalues[1].PadLeft(15, '0'));
                                cmd.Parameters.AddWithValue("@OldId", datavalues[0].PadLeft(15, '0'));

                                cmd.ExecuteNonQuery();
                                WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");

                                strQuery = string.Empty;

                                // Does the same deactivation on the pcustomer row keyed by the old
                                // code.
                                strQuery = "update pcustomer set fax=?,isactive='0',LASTEDITDATE=getdate() where customerid = ? ";
                                
                                OdbcCommand cmd2 = new OdbcCommand(strQuery, conn, objTrans);
                                cmd2.Parameters.AddWithValue("@Fax", "Duplicate Code -" + datavalues[1].PadLeft(15, '0'));
                                cmd2.Parameters.AddWithValue("@OldId", datavalues[0].PadLeft(15, '0'));

                                cmd2.ExecuteNonQuery();

                                // This is set again for every line, but it only stays if the
                                // commit succeeds. Otherwise the catch block overwrites it.
                                lblError.Visible = true;
                                lblError.Text = "Upload and Updated Successfully";
                                lblError.ForeColor = Color.Green;
                            }
                            // Reached only when every line succeeded. Any exception skips it, so
                            // none of the updates are committed by this code, and the catch shows
                            // the error text.
                            objTrans.Commit();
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
                WriteToLog("btnUpload_Click", ex.Message, "Error");
                lblError.Visible = true;
                lblError.Text = "Error while uploading the file";
                lblError.ForeColor = Color.Red;
            }
        }
    }
    /// <summary>
    /// Appends one line to Log\DuplicateCustomerMapping_Log_&lt;yyyyMMdd&gt;.txt under the
    /// application root, so each day gets a new file. Each line holds the timestamp, page name,
    /// user name, status, function name and message.
    /// </summary>
    private void WriteToLog(string FunctionName, string message, string status)
    {
        strUserName = (string)Session["UserName"];
        strUserId = (string)Session["UserId"];

        FileStream fs = null;
        StreamWriter sw = null;

        try
        {
            string logFilePath = HttpContext.Current.Server.MapPath("~").ToString();
            // The date part of the name is built from the current date at each call, so entries
            // roll over to a new file at midnight.
            string sName = "\\DuplicateCustomerMapping_Log_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";

            strSeparator = (char)5;

            // If the application root cannot be resolved, the log goes to a Log folder relative to
            // the process's current directory.
            if (logFilePath != "")
            {
                if (!Directory.Exists(logFilePath + "\\Log"))
                    Directory.CreateDirectory(logFilePath + "\\Log");

                // The file is created on the first write of the day and opened for append
                // afterwards. FileShare.ReadWrite lets other writers and readers keep it open at
                // the same time.
                if (!System.IO.File.Exists(logFilePath + "\\Log" + sName))
                    fs = File.Create(logFilePath + "\\Log" + sName);
                else
                    fs = File.Open(logFilePath + "\\Log" + sName, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.ReadWrite);

                sw = new StreamWriter(fs);
                sw.WriteLine(DateTime.Now.ToString() + strSeparator + " DuplicateCustomerMapping.aspx " + strSeparator + strUserName + strSeparator + status + strSeparator + FunctionName + strSeparator + message);

            }
            else
            {
                if (!Directory.Exists(".\\Log"))
                    Directory.CreateDirectory(".\\Log");

                if (!System.IO.File.Exists(".\\Log" + sName))
                    fs = File.Create(".\\Log" + sName);
                else
                    fs = File.Open(".\\Log" + sName, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.ReadWrite);

                sw = new StreamWriter(fs);
                sw.WriteLine(DateTime.Now.ToString() + strSeparator + " DuplicateCustomerMapping.aspx " + strSeparator + strUserName + strSeparator + status + strSeparator + FunctionName + strSeparator + message);
            }
        }
        catch (Exception e)
        {
            // Any failure while logging is swallowed, so a logging problem never interrupts the
            // upload.
            string err = e.Message;
        }
        finally
        {
            // The writer is closed before the stream so its buffered text is flushed into the
            // file.
            if (sw != null)
                sw.Close();
            if (fs != null)
                fs.Close();
        }
    }
}
