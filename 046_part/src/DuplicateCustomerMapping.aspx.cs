/*
 * Takes an uploaded CSV of old and new customer codes and rewrites each old code to its new one
 * across the database, inside one ODBC transaction. The upload handler saves the file under the
 * page's ManualExcelSheet folder. It then reads the DUPLICATECUSTOMERMAPPING table for the table
 * and column pairs to rewrite. For each data line it runs one UPDATE per mapping pair, then
 * deactivates the old code's usermaster and pcustomer rows. Progress and errors go through
 * WriteToLog, which appends to a daily text file and re-reads the user from session on each call.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ucCurrentCriteria;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.IO;

public partial class DuplicateCustomerMapping : System.Web.UI.Page
{
    #region Page Events & Procedure

    protected FileUpload fileUpload;
    protected Button btnUpload;
    protected Label lblError;
    protected System.Web.UI.HtmlControls.HtmlTable tbl1;
    protected System.Web.UI.HtmlControls.HtmlForm frmDCM;
    GenClass cmGen = new GenClass();
    string strQuery = "";
    /// <summary>
    /// Set inside WriteToLog to the control character with code 5 and written between the fields of
    /// each log line.
    /// </summary>
    char strSeparator;
    /// <summary>
    /// Filled from session on the first request and again on every WriteToLog call. A new page
    /// object is built for each request, so values set in Page_Load are gone by the time a postback
    /// runs the upload handler.
    /// </summary>
    string strUserName = "";
    string strUserId;
    DateTime today = System.DateTime.Today;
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
        // Without a posted file the click does nothing and shows no message.
        if (fileUpload.HasFile)
        {
            lblError.Text = "";
            lblError.Visible = false;
            OdbcTransaction OledbTran = null;
            string fileName = System.IO.Path.GetFileName(fileUpload.FileName);
            WriteToLog("btnUpload_Click", "Getting file info " + fileUpload.FileName, "START");
            // Built from the bare file name only to read its extension; no file is opened here.
            FileInfo myfile = new FileInfo(Path.GetFileName(fileUpload.FileName));
            WriteToLog("btnUpload_Click", "Getting file info" + fileUpload.FileName, "END ");
            DataSet ds = new DataSet();

            try
            {
                // The extension test is case-insensitive, so DATA.CSV passes. Any other extension
                // shows the red message below, and nothing is saved or updated.
                if (myfile.Extension.ToLower() == ".csv")
                {
                    string fname = Path.GetFileName(fileUpload.PostedFile.FileName);

                    // The upload folder is resolved relative to the page and created on first use.
                    // The file is saved under its original client file name.
                    bool exists = System.IO.Directory.Exists(Server.MapPath("ManualExcelSheet\\"));
                    if (!exists)
                    {
                        System.IO.Directory.CreateDirectory(Server.MapPath("ManualExcelSheet\\"));
                    }
                    string path = Server.MapPath("ManualExcelSheet\\");
                    fileUpload.SaveAs(path + fname);

                    WriteToLog("btnUpload_Click", "Getting values from DUPLICATECUSTOMERMAPPING", "STRT");
                    // Each row of this table supplies a TableName and a ColumnName that hold
                    // customer codes. Each pair becomes one UPDATE per CSV data line.
                    ds = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select * from DUPLICATECUSTOMERMAPPING");
                    WriteToLog("btnUpload_Click", "Getting values from DUPLICATECUSTOMERMAPPING", "END ");
                    // The whole file is read as lines. The first line is treated as a header, and
                    // the loop below starts at index 1 to skip it.
                    string[] f = System.IO.File.ReadAllLines(path + fname);
                   
                    
                      
                    // At least one data line after the header and at least one mapping row are
                    // required. Otherwise nothing is updated and the label stays hidden.
                    if (f.Length > 1 && (ds.Tables[0].Rows.Count > 0))
                    {                      

                        WriteToLog("btnUpload_Click", "UPDATING", "STRT");
                        using (OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["connectionstring"]))
                        {

                            conn.Open();
                            // Every statement for every line runs in this one transaction. Commit
                            // is reached only if all of them succeed; an exception skips it and
                            // goes to the outer catch.
                            OledbTran = conn.BeginTransaction();

                          for (int i = 1; i < f.Length; i++)
                            {
                                var row = f[i];
                                string[] CustCode_NewCode = row.Split(new char[] { ',' });



                                if (ds.Tables[0].Rows.Count > 0)
                                { 
                                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                                    {
                                        strQuery = string.Empty;
                                        // For a mapping row with TableName T and ColumnName C this
                                        // gives UPDATE T SET C =? where C =?. Only the code values
                                        // are bound as parameters.
                                        strQuery = "UPDATE " + ds.Tables[0].Rows[j]["TableName"].ToString() + " " + "SET " + ds.Tables[0].Rows[j]["ColumnName"].ToString() + " =?" + " where " + ds.Tables[0].Rows[j]["ColumnName"].ToString() + " " + "=?";

                                        OdbcCommand ca3 = new OdbcCommand(strQuery, conn);
                                        ca3.Connection = conn;
                                        ca3.Transaction = OledbTran;
                                        // ODBC binds ? markers by position and ignores the names.
                                        // The new code must therefore be added first, for SET, and
                                        // the old code second, for WHERE.
                                        ca3.Parameters.AddWithValue("@NewCode", CustCode_NewCode[1].PadLeft(15, '0'));
                                        ca3.Parameters.AddWithValue("@OldCode", CustCode_NewCode[0].PadLeft(15, '0'));
                                        ca3.ExecuteNonQuery();
                                        WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");

                                    }
                                }
                                strQuery = string.Empty;
                                // Marks the user linked to the old customer code: fax becomes
                                // Duplicate Code - plus the padded new code, isactive is set to 0
                                // and LASTEDITDATE is stamped by the database.
                                strQuery = "update usermaster set fax=? ,isactive='0',LASTEDITDATE=getdate() where id =(select UserId from customermaster where id=?)";                                

                                OdbcCommand ca1 = new OdbcCommand(strQuery, conn);
                                ca1.Connection = conn;
                                ca1.Transaction = OledbTran;
                                ca1.Parameters.AddWithValue("@Fax", "Duplicate Code -" + CustCode_NewCode[1].PadLeft(15, '0'));
                                ca1.Parameters.AddWithValue("@OldCode", CustCode_NewCode[0].PadLeft(15, '0'));
                                ca1.ExecuteNonQuery();                                
                                WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");



                                strQuery = string.Empty;
                                // Applies the same fax text and deactivation to the pcustomer row
                                // whose customerid is the old code.
                                strQuery = "update pcustomer set fax=?,isactive='0',LASTEDITDATE=getdate() where customerid = ? ";                               
                                 

                                OdbcCommand ca2 = new OdbcCommand(strQuery, conn);
                                ca2.Connection = conn;
                                ca2.Transaction = OledbTran;
                                ca2.Parameters.AddWithValue("@Fax", "Duplicate Code -" + CustCode_NewCode[1].PadLeft(15, '0'));
                                ca2.Parameters.AddWithValue("@OldCode", CustCode_NewCode[0].PadLeft(15, '0'));
                                ca2.ExecuteNonQuery();

                            }
                            // Reached only after every line's statements ran without an exception.
                            OledbTran.Commit();
                          
                            lblError.Visible = true;
                            lblError.Text = "Upload and Updated Successfully";
                            lblError.ForeColor = System.Drawing.Color.Green;

                        }

                        WriteToLog("btnUpload_Click", "UPDATING", "END ");
                    }

                }
                else
                {
                    WriteToLog("btnUpload_Click", "CSV File not found", "Info");
                    lblError.Visible = true;
                    lblError.Text = "Choose only .csv file";
                    lblError.ForeColor = System.Drawing.Color.Red;
                }
            } //Close Try
            catch (Exception ex)
            {
                // Failures from saving, reading, splitting or the SQL all land here. The message
                // goes to the log, and the user sees only a generic error.
                WriteToLog("btnUpload_Click", ex.Message, "Error");
                lblError.Visible = true;
                lblError.Text = "Error while uploading the file";
                lblError.ForeColor = System.Drawing.Color.Red;
            }

        } //close fileupload

       
    }


    /// <summary>
    /// Appends one line to Log\DuplicateCustomerMapping_Log_yyyyMMdd.txt under the application
    /// root. The date is part of the file name, so a new file starts each day.
    /// </summary>
    private void WriteToLog(string FunctionName, string message, string status)
    {
        // Re-read on every call because page fields are not kept between requests.
        strUserName = (string)Session["UserName"];
        strUserId = (string)Session["UserId"];
        FileStream fs = null;
        StreamWriter log = null;
        try
        {


            string path = System.Web.HttpContext.Current.Server.MapPath("~").ToString();
            string fileName = "\\DuplicateCustomerMapping_Log_" + System.DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";

            strSeparator = (char)5;

            // If the application root maps to an empty string, a relative .\Log folder under the
            // process's current directory is used instead. Both branches write the same line.
            if (path != "")
            {

                if (!System.IO.Directory.Exists(path + "\\Log"))
                {
                    System.IO.Directory.CreateDirectory(path + "\\Log");
                }
                // A missing file is created. An existing one is opened for append with ReadWrite
                // sharing, so other handles may have it open at the same time.
                if (!System.IO.File.Exists(path + "\\Log" + fileName))
                {
                    fs = System.IO.File.Create(path + "\\Log" + fileName);
                }
                else
                {
                    fs = System.IO.File.Open(path + "\\Log" + fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
                log = new StreamWriter(fs);
                // Fields, in order: timestamp, page name, user name, status, function name and
                // message.
                log.WriteLine(DateTime.Now.ToString() + strSeparator + " DuplicateCustomerMapping.aspx " + strSeparator + strUserName + strSeparator + status + strSeparator + FunctionName + strSeparator + message);
            }
            else
            {
                if (!System.IO.Directory.Exists(".\\Log"))
                {
                    System.IO.Directory.CreateDirectory(".\\Log");
                }
                if (!System.IO.File.Exists(".\\Log" + fileName))
                {
                    fs = System.IO.File.Create(".\\Log" + fileName);
                }
                else
                {
                    fs = System.IO.File.Open(".\\Log" + fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
                log = new StreamWriter(fs);
                log.WriteLine(DateTime.Now.ToString() + strSeparator + " DuplicateCustomerMapping.aspx " + strSeparator + strUserName + strSeparator + status + strSeparator + FunctionName + strSeparator + message);
            }
        }
        catch (Exception ex)
        {
            // Any exception while creating or writing the log is caught and not rethrown, so the
            // calling handler carries on.
            string Val = ex.Message;

        }
        finally
        {

            // Closing the writer flushes the buffered line. Closing fs afterwards also covers the
            // case where the writer was never created.
            if (log != null) log.Close();
            if (fs != null) fs.Close();
        }
    }

    #endregion
}
