/*
 * An ASP.NET page lets a permitted user upload a CSV file of old and new customer codes and moves
 * database references from each old code to its new one. Page_Load first checks the caller's
 * access right to this page and sets blnAccessDenied, which btnUpload_Click reads later in the
 * same request. The click handler saves the file and reads table and column pairs from
 * DUPLICATECUSTOMERMAPPING. For each data row it rewrites those columns, deactivates the old user
 * and customer records and activates the new ones, all in one transaction. WriteToLog appends
 * delimited lines to a daily log file.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;
using pridaTia;
using System.Security.Cryptography;
using System.Security;

namespace pridaTia
{
    /// <summary>
    /// Implementing IRequiresSessionState gives the handler read and write access to Session, which
    /// the access check and the logging both depend on.
    /// </summary>
    public class DuplicateCustomerMapping : System.Web.UI.Page, IRequiresSessionState
    {
        #region Properties

        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.WebControls.FileUpload fileUpload;
        protected System.Web.UI.WebControls.Button btnUpload;
        protected System.Web.UI.WebControls.Label lblError;
        protected System.Web.UI.HtmlControls.HtmlTable tbl1;
        protected System.Web.UI.HtmlControls.HtmlForm frmDCM;

        /// <summary>
        /// Assigned in WriteToLog to the control character with code 5 and used there as the field
        /// delimiter between logged values.
        /// </summary>
        private char strSeparator;
        /// <summary>
        /// Filled from Session but used only in log output.
        /// </summary>
        private string strUserId;
        private OdbcConnection conUrl;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;
        /// <summary>
        /// Set only by Page_Load when the page is registered but the user holds no right on it; the
        /// click handler returns early when it is true.
        /// </summary>
        private bool blnAccessDenied;

        /// <summary>
        /// Its ExecuteSQL call returns the mapping rows as a DataSet in btnUpload_Click.
        /// </summary>
        GenClass cmGen = new GenClass();
        protected DefaultProfile Profile
        {
            get { return (DefaultProfile)Context.Profile; }
        }

        protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)Context.ApplicationInstance; }
        }

        private string strQuery = "";
        private string strUserName = "";
        Export exp = new Export();
        /// <summary>
        /// Read once per page instance; Convert.ToBoolean returns false for a missing key, so the
        /// HTML login page becomes the fallback target.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        #endregion

        #region INITIALISATION

        /// <summary>
        /// Session time  out 
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }


        /// <summary>
        /// This event fire when page load 
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // The request path with every slash removed is matched against CONTROLMASTER.Url,
                // so "/app/DuplicateCustomerMapping.aspx" is compared as
                // "appDuplicateCustomerMapping.aspx".
                string reqURl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed) { conUrl.Open(); }
                // Returns a row only when the user in Session["LoginId"] holds a
                // CONTROLACCESSRIGHTS entry for the first CONTROLMASTER id registered under this
                // URL.
                string commandText = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(commandText, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value =  reqURl.Replace("/", "") ;
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                // The second query only tells whether the page is registered at all, so an
                // unregistered page is never denied.
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = reqURl.Replace("/", "") ;

                // Access is denied only when the page is registered and the user has no right on
                // it. Redirect with false plus CompleteRequest ends the request without throwing,
                // so the flag is what stops the click handler, which runs after Page_Load.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    blnAccessDenied = true;
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
                conUrl.Close();
                exp.WriteToLog("DuplicateCustomerMapping.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure while opening the connection or running the checks sends the user to
                // one of the two login pages, chosen by the app setting.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("DuplicateCustomerMapping.aspx.cs :Page Load ", ex.ToString());
            }

            // Session values are read and the message label is hidden only on the first GET; on
            // postbacks the label keeps whatever state the last click left.
            if (!Page.IsPostBack)
            {
                strUserName = (string)Session["UserName"];
                strUserId = (string)Session["UserId"];
                exp.WriteToLog("Value of strUserId", strUserId);
                lblError.Text = "";
                lblError.Visible = false;
            }
        }
        

        #endregion

        #region Upload Click button

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            if (blnAccessDenied)
            {
                return;
            }
            // With no file chosen, nothing happens and no message is shown.
            if (fileUpload.HasFile)
            {
                lblError.Text = "";
                lblError.Visible = false;
                OdbcTransaction trans=null;
                // Path.GetFileName strips any client-side folder part from the posted name, so
                // only the bare file name is logged, checked and saved.
                string strPath = Path.GetFileName(fileUpload.FileName);
                exp.WriteToLog("Value of strPath", strPath);
                WriteToLog("btnUpload_Click", "Getting file info " + fileUpload.FileName, "START");
                FileInfo fileinfo = new FileInfo(Path.GetFileName(fileUpload.FileName));
                WriteToLog("btnUpload_Click", "Getting file info" + fileUpload.FileName, "END ");
                try
                {
                    // Lower-casing makes the check case-insensitive, so "Data.CSV" is accepted.
                    if (fileinfo.Extension.ToLower() == ".csv")
                    {
                        DataSet odDataSet;
                        string FileName = Path.GetFileName(fileUpload.PostedFile.FileName);
                        // The upload folder sits under the page's own virtual directory and is
                        // created on first use.
                        bool FolderExists = Directory.Exists(Server.MapPath("ManualExcelSheet\\"));
                        if (FolderExists == false)
                        {
                            Directory.CreateDirectory(Server.MapPath("ManualExcelSheet\\"));
                        }
                        string FilePath = Server.MapPath("ManualExcelSheet\\");

                        // A file with the same name replaces the earlier upload.
                        fileUpload.SaveAs(FilePath + FileName);
                        WriteToLog("btnUpload_Click", "Getting values from DUPLICATECUSTOMERMAPPING", "STRT");
                        // Each mapping row must supply TableName and ColumnName; every data row of
                        // the CSV is applied to every mapping row.
                        odDataSet = cmGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "select * from DUPLICATECUSTOMERMAPPING");
                        WriteToLog("btnUpload_Click", "Getting values from DUPLICATECUSTOMERMAPPING", "END ");
                        string[] csvRows = File.ReadAllLines(FilePath + FileName);
                        // The first line is treated as a header, so a file with only a header does
                        // nothing and shows no message.
                        if (csvRows.Length > 1)
                        {
                            // An empty mapping table also skips the user and customer updates
                            // below, not just the column rewrites.
                            if (odDataSet.Tables[0].Rows.Count > 0)
                            {
                                WriteToLog("btnUpload_Click", "UPDATING", "STRT");
                                // AppSettings keys are matched case-insensitively, so this
                                // lower-case key reads the same setting used above.
                                using (OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"]))
                                {
                                    con.Open();
                                    // One transaction covers every row; an exception in any row
                                    // jumps to the catch before Commit, so none of the rows'
                                    // changes are committed.
                                    trans = con.BeginTransaction();
                                    // j starts at 1 to skip the header line.
                                    for (int j = 1; j < csvRows.Length; j++)
                                    {
                                        string data = csvRows[j];
                                        // Column 0 is the old code and column 1 is the new code;
                                        // extra columns are ignored, and a blank or one-field line
                                        // is skipped.
                                        string[] lineData = data.Split(',');
                                        if (lineData.Length < 2)
                                        {
                                            continue;
                                        }
                                        if (odDataSet.Tables[0].Rows.Count > 0)
                                        {
                                            for (int i = 0; i < odDataSet.Tables[0].Rows.Count; i++)
                                            {
                                                strQuery = string.Empty;
                                                // With TableName T and ColumnName C the text becomes
                                                // "UPDATE T SET C = ? where C = ?", so every C value
                                                // equal to the old code is replaced by the new code.
                                                strQuery = "UPDATE " + odDataSet.Tables[0].Rows[i]["TableName"].ToString() + " SET " + odDataSet.Tables[0].Rows[i]["ColumnName"].ToString() + " = ? where " + odDataSet.Tables[0].Rows[i]["ColumnName"].ToString() + " = ?";
                                                OdbcCommand cm1 = new OdbcCommand(strQuery, con);
                                                cm1.Connection = con;
                                                cm1.Transaction = trans;
                                                // A timeout of 0 lets each statement wait without
                                                // limit.
                                                cm1.CommandTimeout = 0;
                                                // ODBC binds "?" markers by position, so the new
                                                // code must be added first for SET and the old code
                                                // second for WHERE. PadLeft turns "1234" into
                                                // "000000000001234" and leaves values of 15 or more
                                                // characters unchanged.
                                                cm1.Parameters.Add(new OdbcParameter("newcode", OdbcType.VarChar)).Value = lineData[1].PadLeft(15, '0');
                                                cm1.Parameters.Add(new OdbcParameter("oldcode", OdbcType.VarChar)).Value = lineData[0].PadLeft(15, '0');

                                                cm1.ExecuteNonQuery();
                                                WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");
                                            }
                                        } //UserMaster
                                        strQuery = string.Empty;
                                        // The subquery maps the old customer id to its user id;
                                        // that user is deactivated, and its fax field records
                                        // which new code replaced it.
                                        strQuery = "update usermaster set fax=? ,isactive='0',LASTEDITDATE=getdate() where id =(select UserId from customermaster where id= ?)";
                                        OdbcCommand cmd = new OdbcCommand(strQuery, con, trans);
                                        cmd.CommandTimeout = 0;
                                        cmd.Parameters.Add(new OdbcParameter("fax", OdbcType.VarChar)).Value = "Duplicate Code - " + lineData[1].PadLeft(15, '0');
                                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = lineData[0].PadLeft(15, '0');
                                        cmd.ExecuteNonQuery();
                                        WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");
                                        strQuery = string.Empty;
                                        // The user behind the new customer code is made active in
                                        // the same transaction.
                                        strQuery = "update usermaster set isactive='1',LASTEDITDATE=getdate() where id =(select UserId from customermaster where id=?)";
                                        cmd = new OdbcCommand(strQuery, con, trans);
                                        cmd.CommandTimeout = 0;
                                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = lineData[1].PadLeft(15, '0');
                                        cmd.ExecuteNonQuery();
                                        WriteToLog("btnUpload_Click()", "Query Updated :" + strQuery, "Info");

                                        strQuery = string.Empty;
                                        // The same deactivate-and-mark, then activate, pair is
                                        // applied to pcustomer by customerid.
                                        strQuery = "update pcustomer set fax= ? ,isactive='0',LASTEDITDATE=getdate() where customerid = ? ";
                                        OdbcCommand cmP = new OdbcCommand(strQuery,con,trans);
                                        cmP.CommandTimeout = 0;
                                        cmP.Parameters.Add(new OdbcParameter("fax", OdbcType.VarChar)).Value ="Duplicate Code -" + lineData[1].PadLeft(15, '0');
                                        cmP.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = lineData[0].PadLeft(15, '0');
                                        cmP.ExecuteNonQuery();
                                        strQuery = string.Empty;
                                        strQuery = "update pcustomer set isactive='1',LASTEDITDATE=getdate() where customerid = ?";
                                        cmP = new OdbcCommand(strQuery,con,trans);
                                        cmP.CommandTimeout = 0;
                                        cmP.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = lineData[1].PadLeft(15, '0');
                                        cmP.ExecuteNonQuery();

                                        // The success text is set on each processed row, but the
                                        // catch overwrites it if any later row or the commit
                                        // fails.
                                        lblError.Visible = true;
                                        lblError.Text = "Upload and Updated Successfully";
                                        lblError.ForeColor = System.Drawing.Color.Green;
                                    }
                                    trans.Commit();
                                }
                                WriteToLog("btnUpload_Click", "UPDATING", "END ");
                            }
                        }
                    }
                    else
                    {
                        // Reached for any extension other than .csv; no file has been saved at
                        // this point.
                        WriteToLog("btnUpload_Click", "CSV File not found", "Info");
                        lblError.Visible = true;
                        lblError.Text = "Choose only .csv file";
                        lblError.ForeColor = System.Drawing.Color.Red;
                    }
                }
                catch (Exception ex)
                {
                    // Save, read and SQL errors all end here; only the exception message is logged
                    // and the user sees a generic error.
                    WriteToLog("btnUpload_Click", ex.Message, "Error");
                    lblError.Visible = true;
                    lblError.Text = "Error while uploading the file";
                    lblError.ForeColor = System.Drawing.Color.Red;
                }
            }
        }

        #endregion
        #region write to log file


        /// <summary>
        /// for creating log file
        /// </summary>
        private void WriteToLog(string FunctionName, string message, string status)
        {
            // The user name is refreshed from Session on every call so each log line carries the
            // current user.
            strUserName = (string)Session["UserName"];
            strUserId = (string)Session["UserId"];
            FileStream fs = null;
            StreamWriter sw = null;
            try
            {
                // MapPath("~") gives the application's physical root, where the Log folder is
                // created on demand.
                string Path = HttpContext.Current.Server.MapPath("~").ToString();
                // One file per day, named with the current date in yyyyMMdd form, so all calls on
                // the same day append to the same file.
                string LogFileName = "\\DuplicateCustomerMapping_Log_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
                strSeparator = Convert.ToChar(05);
                // If the root path is empty, the log goes to a Log folder relative to the
                // process's working directory instead.
                if (Path != "")
                {
                    if (!Directory.Exists(Path + "\\Log"))
                    {
                        Directory.CreateDirectory(Path + "\\Log");
                    }
                    if (!File.Exists(Path + "\\Log" + LogFileName))
                    {
                        // Create a file to write to.
                        fs = File.Create(Path + "\\Log" + LogFileName);
                    }
                    else
                    {
                        // FileShare.ReadWrite lets another request open the same daily file while
                        // this one is appending.
                        fs = File.Open(Path + "\\Log" + LogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    }
                    sw = new StreamWriter(fs);
                    // Each line holds the timestamp, page name, user name, status, function name
                    // and message, separated by the code-5 character.
                    sw.WriteLine(DateTime.Now.ToString() + strSeparator + " DuplicateCustomerMapping.aspx " + strSeparator + strUserName + strSeparator + status + strSeparator + FunctionName + strSeparator + message);
                }
                else
                {
                    if (!Directory.Exists(".\\Log"))
                    {
                        Directory.CreateDirectory(".\\Log");
                    }
                    if (!File.Exists(".\\Log" + LogFileName))
                    {
                        // Create a file to write to.
                        fs = File.Create(".\\Log" + LogFileName);
                    }
                    else
                    {
                        fs = File.Open(".\\Log" + LogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    }
                    sw = new StreamWriter(fs);
                    sw.WriteLine(DateTime.Now.ToString() + strSeparator + " DuplicateCustomerMapping.aspx " + strSeparator + strUserName + strSeparator + status + strSeparator + FunctionName + strSeparator + message);
                }
            }
            catch (Exception ex)
            {
                // Logging failures are passed to the Export log and swallowed, so a logging
                // problem never breaks the upload or page load that called it.
                string Message;
                Message = ex.Message;
                exp.WriteToLog("DuplicateCustomerMapping() Exception:", Message);
            }
            finally
            {
                // The writer is closed first so its buffer is flushed into the stream before the
                // stream itself is closed.
                if (sw != null) sw.Close();
                if (fs != null) fs.Close();
            }
        }
        #endregion
    }
}
