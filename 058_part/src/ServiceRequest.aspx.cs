/*
 * Sends a service request, with an optional distributor and one optional attachment, to an
 * external service whose base URL is read from the SETTINGS table. Page_Load looks up the user's
 * name and the company alias on every request, and the submit handler uses both. btnSubmit_Click
 * posts a JSON body, turns the reply into a DataTable with JsonStringToDataTable, and reads each
 * row's first column as a success flag and its second as the request id. On success with a file,
 * it saves the file under App_Data/Files and uploads it in a multipart POST, waiting for the
 * result before it shows a message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public partial class ServiceRequest : System.Web.UI.Page
{
    /// <summary>
    /// These are set in Page_Load, which runs before click handlers on each postback, so
    /// btnSubmit_Click always sees the values from the current request.
    /// </summary>
    string strUsername, strClientAlias;
    GenClass objGen = new GenClass();
    string strRequestId;
    string strDistributorERPCode = String.Empty;
    string strRequest = String.Empty;
    string strUploadedFiles = String.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection objConnection = new OdbcConnection();
        string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];        
        string strLogin = (string)Session["LoginId"];
        string strAreaId = (string)Session["UserAreaID"];
        // Single quotes in the login id are doubled so the literal stays intact.
        string strSql = "select Name from UserMaster where Id ='" + (strLogin ?? "").Replace("'", "''") + "'";
        strUsername = objGen.ReturnScaler(strConn, strSql);

        strSql = "select Name from SETTINGS where id = 'COMPANYALIAS'";
        strClientAlias = objGen.ReturnScaler(strConn, strSql);

        lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
        // The label's colons are removed for the watermark, so a label "Distributor:" gives "Enter
        // Distributor Name".
        TextBoxWatermarkExtender1.WatermarkText = "Enter " + objGen.getLabelName("DISTRIBUTOR").Replace(":", "") + " Name";
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        // Request text is required whatever else is filled; a distributor and an attachment are
        // optional.
        if (txtDistributorName.Text == "" && txtRequest.Text == "" && txtAttachmentPath.PostedFile.ContentLength == 0)
        {
            lblErrorMsg.Text = "Please fill data for request.";
            return;
        }
        if (txtRequest.Text == "")
        {
            lblErrorMsg.Text = "Please fill data for request.";
            return;
        }
        if (txtDistributorName.Text != "")
        {
            // The distributor code comes from the hidden field; if the name box is empty, the
            // field stays an empty string in the payload.
            strDistributorERPCode = hdfDistributorid.Value;
        }
        if (txtRequest.Text != "")
        {
            // The user's name from Page_Load is appended, so "Need help" from user X is sent as
            // "Need help -X".
            strRequest = txtRequest.Text + " -" + strUsername;
        }
        if ((txtAttachmentPath.PostedFile != null) && (txtAttachmentPath.PostedFile.ContentLength > 0))
        {
            strUploadedFiles = txtAttachmentPath.PostedFile.FileName;
        }

        string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string BaseUrl = objGen.ReturnScaler(strConn, "select Name from SETTINGS where Id ='SmileServiceApiURL'");
        // Serialized as {"clientAlias":...,"distributorERPCode":...,"request":...}; the alias is
        // trimmed.
        var postData = new
        {
            clientAlias = strClientAlias.Trim(),
            distributorERPCode = strDistributorERPCode,
            request = strRequest,
        };
        var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
        string json = serializer.Serialize(postData);

        var webClient = new WebClient();
        webClient.Headers["Content-type"] = "application/json";
        webClient.Encoding = Encoding.UTF8;
        // WebClient throws a WebException when the service answers with an error status, and that
        // exception leaves this handler.
        var result = webClient.UploadString(BaseUrl + "/ServiceRequest", json);
        // Each parsed row is handled on its own: column 0 carries "true" or "false" as text, and
        // column 1 carries the new request id.
        DataTable dtRequestId = JsonStringToDataTable(result);
        foreach (DataRow dr in dtRequestId.Rows)
        {
            if (dr[0].ToString() == "true")
            {
                if (txtAttachmentPath.PostedFile != null && txtAttachmentPath.PostedFile.ContentLength > 0)
                {
                    bool uploaded = false;
                    try
                    {
                        //Uploading file start
                        var request = Request.Files;
                        string fileName = Path.GetFileName(txtAttachmentPath.PostedFile.FileName);
                        string strPath = Server.MapPath("~/App_Data/Files");
                        // The folder is created on first use so that SaveAs does not fail on a
                        // missing directory.
                        if (!System.IO.Directory.Exists(strPath))
                        {
                            System.IO.Directory.CreateDirectory(strPath);
                        }
                        strRequestId = dr[1].ToString();
                        int FileNo = 1;
                        // The saved name is id, file number and original name. Request 42 with
                        // report.pdf becomes App_Data/Files/42_1_report.pdf. FileNo is always 1, so one
                        // attachment per request.
                        String fileuploadurl = Path.Combine(strPath, strRequestId + "_" + FileNo + "_" + fileName);
                        txtAttachmentPath.SaveAs(fileuploadurl);
                        var client = new HttpClient();
                        // The saved copy is reopened as the upload body; the continuation below
                        // disposes this stream.
                        var stream = System.IO.File.Open(fileuploadurl, FileMode.Open);
                        System.IO.FileInfo fi = new System.IO.FileInfo(strRequestId + "_" + FileNo + "_" + fileName);
                        MultipartFormDataContent content = new MultipartFormDataContent();
                        // The request id and the stored file name are sent as content headers, and
                        // the part is named "file" with the quoted file name.
                        content.Headers.Add("requestId", strRequestId);
                        content.Headers.Add("FileName", strRequestId + "_" + FileNo + "_" + fileName);
                        content.Add(new StreamContent(stream), "\"file\"", string.Format("\"{0}\"", strRequestId + "_" + FileNo + "_" + fileName));

                        // uploaded becomes true only if the POST completed and returned 200; a
                        // fault, a cancellation or any other status leaves it false.
                        var task = client.PostAsync(BaseUrl + "/api/UploadFiles", content).ContinueWith((t) =>
                        {
                            if (t.Status == TaskStatus.RanToCompletion)
                            {
                                var response = t.Result;
                                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                                {
                                    uploaded = true;
                                }
                            }
                            stream.Dispose();
                        });
                        // Wait blocks until the continuation itself has run, so uploaded is
                        // already set when it is checked below.
                        task.Wait();
                        client.Dispose();
                        //Uploading files end
                    }
                    catch (Exception ex)
                    {
                        uploaded = false;
                        // The exception is rethrown, so no message is set and the form is not
                        // cleared.
                        throw ex;
                    }
                    if (!uploaded)
                    {
                        lblErrorMsg.ForeColor = Color.Red;
                        lblErrorMsg.Text = "Request sent, but attachment upload failed. Please contact with administration.";
                        // continue skips the clearing below, so the user keeps the entered text
                        // after a failed upload.
                        continue;
                    }
                }
                txtDistributorName.Text = "";
                txtRequest.Text = "";
                txtAttachmentPath.Attributes.Clear();
                lblErrorMsg.ForeColor = Color.Green;
                lblErrorMsg.Text = "Request sent successfully.";

            }
            if (dr[0].ToString() == "false")
            {
                lblErrorMsg.ForeColor = Color.Red;
                lblErrorMsg.Text = "Problem while sending request, Please contact with administration.";
            }
        }
    }

    /// <summary>
    /// Parses a JSON array of flat objects by string splitting, not with a JSON parser. Column
    /// names come from the first object, and each object then fills one row. For a reply such as
    /// [{"Status":"true","Id":"42"}], the text reduces to "Status":"true","Id":"42", which splits
    /// into "Status":"true" and Id":"42", giving the columns Status and Id and the row true, 42.
    /// </summary>
    public DataTable JsonStringToDataTable(string jsonString)
    {
        #region Remove Rupes (rps) symbol
        // "(rps)" is replaced wherever it occurs, in names and in values alike.
        jsonString = jsonString.Replace("(rps)", "(₹)");
        #endregion
        string ERROR_MESSAGE = "\"";
        DataTable dt = new DataTable();
        // An empty array returns a table with no columns; any other text is parsed.
        if (jsonString != "[]")
        {
            // Only the first character is dropped; the trailing one is removed with the other
            // brackets on the next line.
            jsonString = jsonString.Substring(1, jsonString.Length - 1);
            // Every square bracket is removed, then the text is cut between objects at "},{".
            string[] jsonParts = Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");
            List<string> ldtHeaders = new List<string>();
            foreach (string jsonPart in jsonParts)
            {
                string jsonParts1 = jsonPart;
                jsonParts1 = jsonPart.Replace("{", "").Replace("}", "");
                // Properties are split on a comma followed by a quote, so a comma inside a value
                // not followed by a quote stays part of that value.
                String[] propData = jsonParts1.Split(new string[] { "," + ERROR_MESSAGE }, StringSplitOptions.None);
                foreach (var header in propData)
                {
                    try
                    {
                        string strptopName = string.Empty;
                        // Any property containing "Table" anywhere, name or value, takes this
                        // path: quotes, line breaks and spaces are stripped, the first six
                        // characters are dropped, and the text up to the next colon becomes the
                        // name.
                        if (header.Contains("Table"))
                        {
                            strptopName = header.Trim();
                            strptopName = strptopName.Replace("\"", "");
                            strptopName = strptopName.Replace(Environment.NewLine, "");
                            strptopName = strptopName.Replace(" ", "");
                            strptopName = strptopName.Substring(6, strptopName.Length - 6);
                            int lastIndex = strptopName.IndexOf(":");
                            strptopName = strptopName.Substring(0, lastIndex).Replace("\"", "");
                        }
                        else
                        {
                            int lastIndex = header.IndexOf(":");
                            // The name is the text before the first colon, minus the character
                            // just before it, with quotes removed; colons later in the value do
                            // not matter.
                            strptopName = header.Substring(0, lastIndex - 1).Replace("\"", "");
                            strptopName = strptopName.Replace(Environment.NewLine, "").Trim();
                        }
                        if (!ldtHeaders.Contains(strptopName))
                        {
                            ldtHeaders.Add(strptopName);
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception(string.Format("Error Parsing Column Name : {0}", header));
                    }
                }
                // Only the first object is read for names, so keys that appear only in later
                // objects never become columns.
                break;
            }
            foreach (string AddHeader in ldtHeaders)
            {
                dt.Columns.Add(AddHeader);
            }
            foreach (string jsonPart in jsonParts)
            {
                string jsonParts2 = jsonPart;
                jsonParts2 = jsonPart.Replace("{", "").Replace("}", "");
                String[] propData = jsonParts2.Split(new string[] { "," + ERROR_MESSAGE }, StringSplitOptions.None);
                int totalColumns = dt.Columns.Count;
                int colsCount = 0;
                DataRow nr = dt.NewRow();
                string strTotal = string.Empty;
                foreach (var rowData in propData)
                {
                    try
                    {
                        string strHeader = string.Empty;
                        string strVal = string.Empty;
                        if (rowData.Contains("Table"))
                        {
                            strTotal = rowData.Trim();
                            strTotal = strTotal.Replace("\"", "");
                            strTotal = strTotal.Replace(Environment.NewLine, "");
                            strTotal = strTotal.Replace(" ", "");
                            strTotal = strTotal.Substring(6, strTotal.Length - 6);
                            int endIndex = strTotal.IndexOf(":");
                            strHeader = strTotal.Substring(0, endIndex).Replace("\"", "");
                            strVal = strTotal.Substring(endIndex + 1, strTotal.Length - (endIndex + 1)).Replace("\"", "");
                        }
                        else
                        {
                            int endIndex = rowData.IndexOf(":");
                            strHeader = rowData.Substring(0, endIndex - 1).Replace("\"", "");
                            strHeader = strHeader.Replace(Environment.NewLine, "").Trim();
                            strVal = rowData.Substring(endIndex + 1, rowData.Length - (endIndex + 1)).Replace("\"", "");
                            strVal = strVal.Replace(Environment.NewLine, "").Trim();
                        }
                        // A row is added once as many properties as there are columns have been
                        // set, and a fresh row is started for the next object.
                        nr[strHeader] = strVal;
                        colsCount++;
                        if (totalColumns == colsCount)
                        {
                            dt.Rows.Add(nr);
                            dt.AcceptChanges();
                            colsCount = 0;
                            nr = dt.NewRow();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        return dt;
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        clear();
    }
    /// <summary>
    /// Empties the inputs and the message, and removes all attributes from the file input.
    /// </summary>
    public void clear()
    {
        txtDistributorName.Text = "";
        txtRequest.Text = "";
        txtAttachmentPath.Attributes.Clear();
        lblErrorMsg.Text = "";
    }
}
