/*
 * Stages uploaded files as one zip, posts that zip with per-distributor keys to a cloud converter
 * API, and records the uploads the API accepts. Page_Load checks page access through CONTROLMASTER
 * and CONTROLACCESSRIGHTS and, on the first request only, fills the month-year and distributor
 * lists. The work spans two postbacks. btnUpload_Click saves and zips the files in a per-session
 * folder under the IMPORTPATH setting, keeps the file details in Session and flags whether the
 * same file was already recorded. btntrigger_Click then sends the zip from that folder as
 * multipart form data and, when StatusCode reports success through Flag, archives the zip, inserts
 * a CloudConverterFilesUploadMaster row and shows the history grid; btndelete_Click empties the
 * staging folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.Odbc;
using System.Data;
using System.IO;
using System.Data.OleDb;
using System.Text;
using System.Globalization;
using System.Net;
using Newtonsoft.Json.Linq;
using System.IO.Compression;
using Ionic.Zip;
using Newtonsoft.Json;


namespace pridaTia
{
    public partial class CloudConverterFilesUpload : System.Web.UI.Page
    {

        /// <summary>
        /// exp is the logger that every catch block writes to. Errors are logged rather than shown,
        /// so a failed step usually leaves the page unchanged apart from lblMessage.
        /// </summary>
        Export exp = new Export();
        string strLoginId = ""; string strLoginName = "";
        /// <summary>
        /// query, cm and conUrl are shared, and each method overwrites them in turn. conUrl is
        /// opened and closed around each call rather than held open, so a new query must do the
        /// same or use a data adapter, which opens a closed connection by itself.
        /// </summary>
        string query, strLabelName; OdbcConnection conUrl; OdbcCommand cm, cmdUrl;
        /// <summary>
        /// When the setting is absent, Convert.ToBoolean(null) yields false, so failures then
        /// redirect to DynamicLogin.html.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        private OdbcDataAdapter GloballyDa = new OdbcDataAdapter();
        string SourceFile = string.Empty;
        /// <summary>
        /// backslash holds the platform's directory separator and is used to build the staging and
        /// send paths. Flag is set only by StatusCode and is read afterwards in btntrigger_Click.
        /// </summary>
        string backslash = Path.DirectorySeparatorChar.ToString(); bool Flag; string FileName; string FileSize; string FileExtension; string FullPath;
        string CloudConEndPoint;
        DataTable dtGetdatadis = new System.Data.DataTable(); DataTable dtapitabledata = new System.Data.DataTable();
        /// <summary>
        /// These fields last for one request only, because a new page instance serves each
        /// postback. Values needed across the upload and trigger clicks therefore travel through
        /// Session or the staging folder.
        /// </summary>
        string datetime; string zipFileName;

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Set when the access check redirects. The click handlers test it because, with
        /// endResponse false, the page lifecycle still raises postback events after Page_Load.
        /// </summary>
        private bool isAccessDenied;
        private void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                string strReqstName = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed) { conUrl.Open(); }
                // Looks for a right held by this user on the control whose Url equals the request
                // path with slashes removed, so "/CloudConverterFilesUpload.aspx" is matched as
                // "CloudConverterFilesUpload.aspx".
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strReqstName.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strReqstName.Replace("/", "");
                // Access is refused only when the user has no right and the page is registered in
                // CONTROLMASTER; a URL missing from CONTROLMASTER passes the check.
                if (cm.ExecuteScalar() == null)
                {
                    if (cmdUrl.ExecuteScalar() != null)
                    {
                        // endResponse false avoids the thread abort. CompleteRequest skips the
                        // rest of the pipeline, and the return below ends this method.
                        Response.Redirect("Menu.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        isAccessDenied = true;
                        conUrl.Close();
                        return;
                    }
                }
                conUrl.Close();
                exp.WriteToLog("CloudConverterFilesUpload.aspx.cs :Page Load ", "");
            }
            catch (Exception Ex)
            {

                // Any exception during the check, such as a database failure or a missing session
                // value, sends the user to the login page that IsOktaLogin selects.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("CloudConverterFilesUpload.aspx.cs :Page Load ", Ex.ToString());
            }
            // strLoginId and strLoginName later fill LoginUserId and CreatedBy when an upload is
            // recorded.
            strLoginId = (string)Session["LoginId"];

            strLoginName = Session["UserName"].ToString();

            try
            {
                // The lists are built on the first GET only. Rebuilding them on a postback would
                // reset the selections the browser just posted.
                if (!Page.IsPostBack)
                {
                    MonthDate();
                    FillDistributor();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CloudConverterFilesUpload.aspx.cs :Page_Load ", ex.ToString());
            }
        }
        public void MonthDate()
        {
            try
            {
                // Returns one row per month name, taken from its latest PDate that is not later
                // than today, ordered newest first. Because the partition is by MonthName alone,
                // each month name appears once, with its most recent year. Values take the form
                // "MonthName-Year", and later code splits them on '-'.
                query = "SELECT  CONCAT(MonthName, '-', Year) AS MonthYear FROM (SELECT MonthName,Year,Date,ROW_NUMBER() OVER(PARTITION BY MonthName ORDER BY Date DESC) AS rn FROM  PDate WHERE Date <= GETDATE()) AS RankedPDate WHERE rn = 1 ORDER BY Date DESC;\r\n";
                cm = new OdbcCommand(query, conUrl);
                GloballyDa = new OdbcDataAdapter(cm);
                DataSet ds = new DataSet();
                // Fill opens and closes the closed conUrl itself, so no explicit Open is needed
                // here.
                GloballyDa.Fill(ds);
                ddlyear.DataTextField = "MonthYear";
                ddlyear.DataValueField = "MonthYear";
                ddlyear.DataSource = ds;
                ddlyear.DataBind();
                ddlyear.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select Month-Year", ""));



            }
            catch (Exception ex)
            {
                exp.WriteToLog("Method :MonthDate() ", ex.ToString());
            }
        }
        public void FillDistributor()
        {
            try
            {
                // The label text for the distributor list comes from reportcontrolmaster and is
                // lower-cased before ToCamelCase. hdnLabelName keeps the text so grddisplay can
                // use it as a column header on later postbacks.
                query = "select controlname from reportcontrolmaster where controlid='Distributor'";
                conUrl.Open();
                cm = new OdbcCommand(query, conUrl);
                object result = cm.ExecuteScalar();
                conUrl.Close();
                if (result != null && result != DBNull.Value)
                {
                    strLabelName = ToCamelCase(result.ToString().ToLower());
                    lblddldistri.InnerText = strLabelName;
                    hdnLabelName.Value = strLabelName;
                }
                else
                {
                    // With no configured label, the plain word Distributor is used for the label,
                    // the hidden field and the placeholder.
                    strLabelName = "Distributor";
                    lblddldistri.InnerText = strLabelName;
                    hdnLabelName.Value = strLabelName;
                }
                // Only distributors that have a CloudConverterAPIInfo row are listed, so
                // btntrigger_Click can find credentials for the one selected.
                query = "select pd.DistributorId,Pd.Distributor from CloudConverterAPIInfo as cc inner join PDistributor as Pd ON cc.DistributorId=pd.DistributorId";
                cm = new OdbcCommand(query, conUrl);
                GloballyDa = new OdbcDataAdapter(cm);
                DataSet ds = new DataSet();
                GloballyDa.Fill(ds);
                ddldistri.DataTextField = "Distributor";
                ddldistri.DataValueField = "DistributorId";
                ddldistri.DataSource = ds;
                ddldistri.DataBind();
                // The placeholder has an empty value. Leaving it selected makes the later month
                // split or the distributor parameters fail inside the handlers' try blocks.
                ddldistri.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select " + strLabelName, ""));



            }
            catch (Exception ex)
            {
                exp.WriteToLog("Method :FillDistributor() ", ex.ToString());
            }
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string folderPath = string.Empty;
            SourceFile = string.Empty;
            var uploadFileNameUnzip = string.Empty;
            // The timestamp suffix keeps zip names distinct between uploads. The "yyy" pattern
            // writes the year with at least three digits.
            datetime = DateTime.Now.ToString("ddMMMyyyHHmmss");


            lblMessage.Text = string.Empty;
            try
            {
                var MonthNamevalues = ddlyear.SelectedValue;
                // The "Select Month-Year" placeholder has an empty value, so values gets one
                // element and values[1] throws; the catch below only logs the exception.
                string[] values = MonthNamevalues.Split('-');

                string filename = Path.GetFileName(FileUpLoad.FileName);
                // "select 1" returns 1 when a matching upload exists and null otherwise, and
                // Convert.ToInt32(null) gives 0, so count is either 1 or 0.
                query = "select 1 as ExitsData from CloudConverterFilesUploadMaster where DistributorId=? and MonthName=? and YEAR=? and FileName=?";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.Int)).Value = ddldistri.SelectedValue;
                cm.Parameters.Add(new OdbcParameter("MonthName", OdbcType.VarChar)).Value = values[0];
                cm.Parameters.Add(new OdbcParameter("YEAR", OdbcType.SmallInt)).Value = values[1];
                cm.Parameters.Add(new OdbcParameter("FileName", OdbcType.NVarChar)).Value = filename;
                conUrl.Open();
                int count = Convert.ToInt32(cm.ExecuteScalar());
                conUrl.Close();
                query = "select name from SETTINGS where id=?";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "CloudConverterEndPoint";
                conUrl.Open();
                // CloudConEndPoint is fetched here, but only btntrigger_Click uses it, and that
                // method reads it again.
                CloudConEndPoint = Convert.ToString(cm.ExecuteScalar());
                conUrl.Close();
                query = "select name from SETTINGS where id=?";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "IMPORTPATH";
                conUrl.Open();
                folderPath = Convert.ToString(cm.ExecuteScalar());
                conUrl.Close();
                // The staging folder is a per-session subfolder under IMPORTPATH with the suffix
                // appended directly, so IMPORTPATH must end with a path separator.
                folderPath = folderPath + "CloudConverterFilesUpload" + backslash + Session.SessionID;
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                // Clearing the session folder first removes files left by an earlier attempt. The
                // zip below then holds only this upload, and btntrigger_Click later finds a single
                // file here.
                string[] files = Directory.GetFiles(folderPath);
                foreach (string file in files)
                {
                    File.Delete(file);
                }
                // Builds the base name, so "sales.csv" gives "sales". A name with no dot, or one
                // starting with a dot, leaves the base empty, and the zip is then named by the
                // timestamp alone.
                int dotIndex = filename.LastIndexOf('.');
                if ((dotIndex != -1) && (dotIndex > 0))
                {
                    uploadFileNameUnzip = filename.Substring(0, dotIndex);
                }
                zipFileName = string.Empty;
                zipFileName = folderPath + backslash + uploadFileNameUnzip + datetime + ".zip";

                string ext = Path.GetExtension(FileUpLoad.FileName);
                // These values go into Session because btntrigger_Click runs in a later request
                // and needs them for the insert. FileSize is the formatted text from
                // FormatFileSize, not a byte count.
                Session["FileName"] = filename.ToString();
                Session["FileExtension"] = ext.ToString();
                Session["FileSize"] = FormatFileSize(FileUpLoad.PostedFile.ContentLength);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                query = "select name from SETTINGS where id=?";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "IMPORTPATH";
                conUrl.Open();
                string SendZipPath = Convert.ToString(cm.ExecuteScalar());
                conUrl.Close();
                // The send folder receives copies of the zips the API accepts. It is created here
                // so the later File.Copy always has a target.
                string folderPath1 = SendZipPath + "CloudConverterFilesUploadSendZipFile";
                if (!Directory.Exists(folderPath1))
                {
                    Directory.CreateDirectory(folderPath1);
                }
                if (FileUpLoad.HasFiles)
                {

                    foreach (HttpPostedFile uploadedFile in FileUpLoad.PostedFiles)
                    {
                        // Empty posted parts are skipped. Files with the same name overwrite one
                        // another in the folder.
                        if (uploadedFile.ContentLength > 0)
                        {
                            FileName = System.IO.Path.GetFileName(uploadedFile.FileName);
                            FullPath = System.IO.Path.Combine(folderPath, FileName);
                            uploadedFile.SaveAs(FullPath);

                        }
                    }
                }
                string[] files1 = Directory.GetFiles(folderPath);
                if (files1.Length > 0)
                {
                    // Every file in the folder goes into one zip with an empty directory path, so
                    // all entries sit at the zip root. files1 is listed before the save, so the
                    // new zip is neither added to itself nor removed by the delete loop below.
                    using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                    {
                        for (int i = 0; i < files1.Length; i++)
                        {
                            SourceFile = files1[i];

                            zip.AddFile(SourceFile, "");
                        }
                        zip.Save(zipFileName);
                    }

                    // Once the originals are removed, the folder holds only the zip that
                    // btntrigger_Click will send.
                    foreach (string file in files1)
                    {
                        File.Delete(file);
                    }
                }
                // When a matching record exists, the prompt names the latest earlier upload. Its
                // date comes from style 120 as yyyy-mm-dd, and its time is the last 11 characters
                // of style 22, a 12-hour time with AM or PM.
                if (count == 1)
                {
                    query = "SELECT top 1 CONVERT(VARCHAR(10), FileUploadedDatetime, 120) AS UploadDate,RIGHT(CONVERT(VARCHAR(30), FileUploadedDatetime, 22), 11) AS UploadTime12Hr FROM CloudConverterFilesUploadMaster WHERE DistributorId = ? AND MonthName = ? AND YEAR = ? AND FileName = ? order by FileUploadedDatetime desc";
                    cm = new OdbcCommand(query, conUrl);
                    cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.Int)).Value = ddldistri.SelectedValue;
                    cm.Parameters.Add(new OdbcParameter("MonthName", OdbcType.VarChar)).Value = values[0];
                    cm.Parameters.Add(new OdbcParameter("YEAR", OdbcType.SmallInt)).Value = values[1];
                    cm.Parameters.Add(new OdbcParameter("FileName", OdbcType.NVarChar)).Value = filename;
                    GloballyDa = new OdbcDataAdapter(cm);
                    conUrl.Open();
                    DataSet ds = new DataSet();
                    GloballyDa.Fill(ds);
                    conUrl.Close();
                    dtGetdatadis = ds.Tables[0];
                    String alertMsg = "For, " + ddldistri.SelectedItem.Text.ToString() + ", " + ddlyear.Text.ToString() + " file was uploaded On " + dtGetdatadis.Rows[0].Field<String>("UploadDate") + " at" + dtGetdatadis.Rows[0].Field<String>("UploadTime12Hr") + ". Do you still want to upload ?";
                    // Both branches register the same startup script. They differ only in
                    // hdnCheckStatus, which is 1 here with the prompt text in hdnmess and 0 in the
                    // other branch.
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "ShowAlertScript", "myFunction()", true);
                    hdnmess.Value = alertMsg;
                    hdnCheckStatus.Value = "1";
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "ShowAlertScript", "myFunction()", true);
                    hdnCheckStatus.Value = "0";

                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Method :btnUpload_Click() ", ex.ToString());
            }
        }
        /// <summary>
        /// Maps the API code to lblMessage and Flag. Only "100" with a non-empty reqid sets Flag to
        /// true. "100" with an empty id, "103" and any unknown code all fall to the generic error
        /// branch. reqid is appended to the message with no separator.
        /// </summary>
        public void StatusCode(string code, string reqid)
        {
            try
            {
                if (code == "100" && reqid != "")
                {
                    lblMessage.Text = "File uploaded successfully. Response Id - " + reqid;
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                    exp.WriteToLog("File Uploaded Successfully:", "If ConverterKey, KeyCode,IntegrationKey ,BinaryFile Matches the requirement RequestID will be generate.");
                    Flag = true;
                }

                else if (code == "101")
                {
                    lblMessage.Text = "File Uploaded Pending" + reqid;
                    lblMessage.ForeColor = System.Drawing.Color.Red;

                    exp.WriteToLog("Pending:", "If ConverterKey does not match.");
                    Flag = false;
                }
                else if (code == "500")
                {
                    lblMessage.Text = "Server Error" + reqid;
                    lblMessage.ForeColor = System.Drawing.Color.Red;

                    exp.WriteToLog("Server Error:", "Some Internal error in system(Server Error).");
                    Flag = false;
                }
                else
                {
                    lblMessage.Text = "Error" + reqid;
                    lblMessage.ForeColor = System.Drawing.Color.Red;

                    exp.WriteToLog("Error:", "Error.");
                    Flag = false;
                }



            }
            catch (Exception ex)
            {
                exp.WriteToLog("Method :StatusCode ", ex.ToString());
            }
        }
        public void grddisplay()
        {
            try
            {
                // The month and distributor are read from the dropdowns, so this must run before
                // clrcontrol resets them.
                string MonthNamevalues = ddlyear.SelectedValue;
                string[] values = MonthNamevalues.Split('-');
                // The label text becomes a bracketed column alias. Doubling ']' keeps the
                // identifier valid, so "Dist]x" becomes "[Dist]]x Name]".
                query = "select Pd.Distributor as [" + hdnLabelName.Value.Replace("]", "]]") + " Name],CONCAT(MonthName, '-', Year) AS [Month Year],FileName as [File Name],FORMAT(FileUploadedDatetime, 'dd-MM-yyyy HH:mm') as [File Uploaded On],CreatedBy as[File Uploaded By],FileExtension as[File Extension],FileSize as [File Size] from CloudConverterFilesUploadMaster as cc inner join PDistributor as Pd ON cc.DistributorId=pd.DistributorId where cc.DistributorId=? and cc.MonthName=? and cc.YEAR=? order by FileUploadedDatetime desc";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddldistri.SelectedValue;
                cm.Parameters.Add(new OdbcParameter("MonthName", OdbcType.VarChar)).Value = values[0];
                cm.Parameters.Add(new OdbcParameter("YEAR", OdbcType.VarChar)).Value = values[1];
                GloballyDa = new OdbcDataAdapter(cm);
                conUrl.Open();
                DataSet ds = new DataSet();
                GloballyDa.Fill(ds);
                conUrl.Close();
                grdUploadFileData.DataSource = ds.Tables[0];
                grdUploadFileData.DataBind();
                // The reset comes after the query has read the selections; calling it earlier
                // would make the query use the placeholder values.
                clrcontrol();
            }
            catch (Exception e)
            {
                exp.WriteToLog("Method :grddisplay ", e.ToString());
            }
        }
        public void clrcontrol()
        {
            // Index 0 is the placeholder item that MonthDate and FillDistributor insert.
            ddldistri.SelectedIndex = 0;
            ddlyear.SelectedIndex = 0;

        }

        protected void btntrigger_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                string folderPath = string.Empty;
                SourceFile = string.Empty;

                datetime = DateTime.Now.ToString("ddMMMyyyHHmmss");

                lblMessage.Text = string.Empty;
                query = "select name from SETTINGS where id=?";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "CloudConverterEndPoint";
                conUrl.Open();
                CloudConEndPoint = Convert.ToString(cm.ExecuteScalar());
                conUrl.Close();
                query = "select name from SETTINGS where id=?";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "IMPORTPATH";
                conUrl.Open();
                folderPath = Convert.ToString(cm.ExecuteScalar());
                conUrl.Close();
                folderPath = folderPath + "CloudConverterFilesUpload" + backslash + Session.SessionID;
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                zipFileName = string.Empty;


                // The loop keeps the last file listed, and btnUpload_Click leaves just one zip
                // here, so that zip is the one sent. With an empty folder, zipFileName stays
                // empty: opening it throws into the inner catch, Flag stays false, and the delete
                // in the else branch throws to the outer catch.
                string[] files = Directory.GetFiles(folderPath);
                foreach (string file in files)
                {
                    zipFileName = file;
                }
                query = "select name from SETTINGS where id=?";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "IMPORTPATH";
                conUrl.Open();
                string SendZipPath = Convert.ToString(cm.ExecuteScalar());
                conUrl.Close();
                string folderPathSend = SendZipPath + "CloudConverterFilesUploadSendZipFile";
                string ddldistrivalues = ddldistri.SelectedValue.ToString();

                query = "select Id,DistributorId,ConverterKey,KeyCode,IntegrationKey from CloudConverterAPIInfo where DistributorId=?";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddldistrivalues;
                GloballyDa = new OdbcDataAdapter(cm);
                conUrl.Open();
                DataSet ds = new DataSet();
                GloballyDa.Fill(ds);
                conUrl.Close();
                dtapitabledata = ds.Tables[0];
                // Rows[0] is the selected distributor's credentials row. With no such row the
                // access throws, the outer catch logs it, and nothing is sent.
                string strKeycode = dtapitabledata.Rows[0].Field<String>("KeyCode");
                string strIntegrationKey = dtapitabledata.Rows[0].Field<String>("IntegrationKey");
                string strConverterKey = dtapitabledata.Rows[0].Field<String>("ConverterKey");
                var parameters = new Dictionary<string, string>();
                parameters.Add("ConverterKey", strConverterKey);
                parameters.Add("KeyCode", strKeycode);
                parameters.Add("IntegrationKey", strIntegrationKey);
                var fileVariableName = "FileBinary";

                try
                {
                    // The boundary is made unique per request from the tick count in hex. Each
                    // text field is written with a leading CRLF and a boundary line. A further
                    // boundary line then opens the file part, and endBoundaryBytes closes the body
                    // with the trailing "--".
                    var postDataBoundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                    byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + postDataBoundary + "\r\n");
                    var endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + postDataBoundary + "--");
                    string headerTemplate = "\r\n--" + postDataBoundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
                    string fileHeaderTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                    var request = (HttpWebRequest)WebRequest.Create(CloudConEndPoint + "/api/CloudConverter/UploadRawData");
                    request.ProtocolVersion = HttpVersion.Version11;
                    request.Method = "POST";
                    request.ContentType = "POST";
                    request.ContentType = "multipart/form-data; boundary=" + postDataBoundary;
                    // The whole body, including the zip, is built in memory first so ContentLength
                    // can be set before the request stream is opened.
                    var memStream = new System.IO.MemoryStream();
                    foreach (KeyValuePair<string, string> keyValue in parameters)
                    {
                        var header = string.Format(headerTemplate, keyValue.Key, keyValue.Value);
                        var headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                        memStream.Write(headerbytes, 0, headerbytes.Length);
                    }
                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    var fileHeader = string.Format(fileHeaderTemplate, fileVariableName,
                    System.IO.Path.GetFileName(zipFileName));
                    var fileHeaderBytes = System.Text.Encoding.UTF8.GetBytes(fileHeader);
                    memStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);

                    // Copies the zip into the body in 1 KB chunks until Read returns 0.
                    using (var fileStream = new FileStream(zipFileName, FileMode.Open, System.IO.FileAccess.Read))
                    {
                        var buffer = new byte[1024];
                        var bytesRead = 0;
                        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            memStream.Write(buffer, 0, bytesRead);
                        }
                    }
                    memStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                    request.ContentLength = memStream.Length;
                    using (System.IO.Stream requestStream = request.GetRequestStream())
                    {
                        // The stream is rewound after writing; otherwise the Read below would
                        // start at the end and return nothing.
                        memStream.Position = 0;
                        byte[] tempBuffer = new byte[memStream.Length];
                        memStream.Read(tempBuffer, 0, tempBuffer.Length);
                        memStream.Close();
                        requestStream.Write(tempBuffer, 0, tempBuffer.Length);
                    }

                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var streamReader = new StreamReader(response.GetResponseStream());
                            string strResults = streamReader.ReadToEnd();
                            dynamic jsonObj = JsonConvert.DeserializeObject(strResults);
                            // For codes 100, 101 and 103, the request id is the second
                            // colon-separated piece of reasonPhrase, so "Accepted:R42" gives
                            // "R42". A phrase with no colon gives an empty id.
                            if (jsonObj.statusCode == 100 || jsonObj.statusCode == 101 || jsonObj.statusCode == 103)
                            {
                                string Message = jsonObj.reasonPhrase;
                                string[] Message1 = Message.Split(':');
                                string requestId = (Message1.Length > 1 ? Message1[1] : string.Empty);
                                // Session["RequestID"] is read at the insert below. Flag can only
                                // be true after code 100 with a non-empty id, so the value was set
                                // in this same request.
                                Session["RequestID"] = requestId.ToString();

                                StatusCode(Convert.ToString(jsonObj.statusCode), requestId);
                            }
                            else
                            {
                                StatusCode(Convert.ToString(jsonObj.statusCode), "");
                            }
                        }
                        else
                        {
                            // For a non-OK status that still returns a response, the body's
                            // statusCode is shown in lblMessage. Flag is not set, so the else
                            // branch below discards the zip.
                            var streamReader1 = new StreamReader(response.GetResponseStream());
                            string strResults1 = streamReader1.ReadToEnd();
                            dynamic jsonObj1 = JsonConvert.DeserializeObject(strResults1);
                            lblMessage.Text = jsonObj1.statusCode + "Upload raw data api call failed.";
                        }
                    }

                }
                catch (Exception expy)
                {
                    exp.WriteToLog("Method :ApiCall Exception ", expy.ToString());
                }


                // Flag decides the outcome: an accepted zip is archived and recorded, while any
                // other result deletes the zip and clears the form and grid.
                string strfilename = Path.GetFileName(zipFileName);
                {
                    if (Flag)
                    {
                        // The copy overwrites a file of the same name in the send folder. The
                        // staging zip is deleted after the insert, leaving the session folder
                        // empty for the next upload.
                        System.IO.File.Copy(zipFileName, folderPathSend + backslash + strfilename, true);
                        string MonthNamevalues = ddlyear.SelectedValue;
                        string[] values = MonthNamevalues.Split('-');
                        // These Session values come from btnUpload_Click in an earlier request. If
                        // they are missing, ToString throws to the outer catch after the copy and
                        // before the insert.
                        FileName = Session["FileName"].ToString();
                        FileExtension = Session["FileExtension"].ToString();
                        FileSize = Session["FileSize"].ToString();
                        string RequestID = Session["RequestID"].ToString();
                        // Both timestamps come from the database's getdate(). RequestID ties the
                        // row to the API's reply.
                        query = "insert into CloudConverterFilesUploadMaster(DistributorId,MonthName,Year,FileUploadedDatetime,FileName,FileSize,FileExtension,FullPath,LoginUserId,CreatedBy,CreatedDatetime,RequestID) Values(?,?,?,getdate(),?,?,?,?,?,?,getdate(),?)";
                        cm = new OdbcCommand(query, conUrl);
                        cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.Int)).Value = ddldistrivalues;
                        cm.Parameters.Add(new OdbcParameter("MonthName", OdbcType.VarChar)).Value = values[0];
                        cm.Parameters.Add(new OdbcParameter("Year", OdbcType.SmallInt)).Value = values[1];
                        cm.Parameters.Add(new OdbcParameter("FileName", OdbcType.NVarChar)).Value = FileName;
                        cm.Parameters.Add(new OdbcParameter("FileSize", OdbcType.VarChar)).Value = FileSize;
                        cm.Parameters.Add(new OdbcParameter("FileExtension", OdbcType.NVarChar)).Value = FileExtension;
                        cm.Parameters.Add(new OdbcParameter("FullPath", OdbcType.VarChar)).Value = zipFileName;
                        cm.Parameters.Add(new OdbcParameter("LoginUserId", OdbcType.Int)).Value = strLoginId;
                        cm.Parameters.Add(new OdbcParameter("CreatedBy", OdbcType.NVarChar)).Value = strLoginName;
                        cm.Parameters.Add(new OdbcParameter("RequestID", OdbcType.VarChar)).Value = RequestID;
                        conUrl.Open();
                        cm.ExecuteNonQuery();
                        conUrl.Close();
                        // grddisplay runs before the delete. It shows the history for the
                        // distributor and month just used and then resets the selections.
                        grddisplay();
                        exp.WriteToLog("Data Save Successfully.", "");
                        System.IO.File.Delete(zipFileName);


                    }
                    else
                    {
                        System.IO.File.Delete(zipFileName);
                        clrcontrol();
                        grdUploadFileData.DataSource = null;
                        grdUploadFileData.DataBind();
                    }
                }


            }
            catch (Exception ex)
            {
                exp.WriteToLog("Method :btnUpload_Click() ", ex.ToString());
            }
        }
        protected void btndelete_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                string folderPath = string.Empty;
                query = "select name from SETTINGS where id=?";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "IMPORTPATH";
                conUrl.Open();
                folderPath = Convert.ToString(cm.ExecuteScalar());
                conUrl.Close();
                folderPath = folderPath + "CloudConverterFilesUpload" + backslash + Session.SessionID;
                // CreateDirectory does nothing when the folder already exists, so GetFiles works
                // even on first use. Emptying the folder discards any staged zip, leaving
                // btntrigger_Click nothing to send until a new upload.
                Directory.CreateDirectory(folderPath);
                zipFileName = string.Empty;
                string[] files = Directory.GetFiles(folderPath);
                foreach (string file in files)
                {
                    File.Delete(file);
                }
                clrcontrol();
                grdUploadFileData.DataSource = null;
                grdUploadFileData.DataBind();



            }
            catch (Exception ex)
            {
                exp.WriteToLog("Method :btndelete_Click() ", ex.ToString());
            }
        }
        /// <summary>
        /// Thresholds are 1024-based: 500 gives "500B", 1536 gives "1.50KB" and 3145728 gives
        /// "3.00MB". The decimal separator follows the current culture.
        /// </summary>
        private static string FormatFileSize(long bytes)
        {
            if (bytes < 1024)
            {
                return string.Format("{0}B", bytes);
            }
            else if (bytes < 1048576)
            {
                double Value = ((double)bytes) / 1024;
                return string.Format("{0:F2}KB", Value);
            }
            else
            {
                double Value = ((double)bytes) / 1048576;
                return string.Format("{0:F2}MB", Value);
            }
        }

        /// <summary>
        /// Title-cases each word with invariant rules, then removes the spaces, so "distributor
        /// name" becomes "DistributorName". The caller lower-cases the text first, so all-capital
        /// words are also converted.
        /// </summary>
        private static string ToCamelCase(string text)
        {
            var cultureInfo = CultureInfo.InvariantCulture;
            var textInfo = cultureInfo.TextInfo;
            return new string(textInfo.ToTitleCase(text)
                .Replace(" ", "")
                .ToCharArray());
        }
    }
}
