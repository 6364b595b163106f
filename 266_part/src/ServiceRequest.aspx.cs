/*
 * Submits a support request for a distributor to a remote web service and can upload one
 * attachment for it. Page_Load runs before the click handler on every request and loads the user's
 * name and the company alias from the database. The submit handler appends the name to the request
 * text and sends the alias in a JSON payload. The service's reply is turned into a DataTable by
 * JsonStringToDataTable. Each row whose first column is "true" carries the new request id in its
 * second column; that id names the saved attachment and is sent with it in a multipart post to the
 * same service base URL.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.Web.Script.Serialization;
using System.Web;
using System.Drawing;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.IO;

public partial class ServiceRequest : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    string strDistributorERPCode = string.Empty;
    string strRequest = string.Empty;
    string strUploadedFiles = string.Empty;
    /// <summary>
    /// These are refilled by Page_Load on every request, including postbacks, because the page
    /// object is rebuilt each time and btnSubmit_Click reads them.
    /// </summary>
    private string strUsername;
    private string strClientAlias;
    private string strRequestId;

    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection conn = new OdbcConnection();
        string strDistributorConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string strLoginUserID = (string)Session["LoginId"];
        string strUserAreaId = (string)Session["UserAreaID"];
        // Single quotes in the session login id are doubled so it stays inside the SQL literal; a
        // missing id is queried as an empty string.
        string strQuery = "select Name from UserMaster where Id ='" + (strLoginUserID ?? "").Replace("'", "''") + "'";
        strUsername = objGen.ReturnScaler(strDistributorConnectionString, strQuery);
        strQuery = "select Name from SETTINGS where id = 'COMPANYALIAS'";
        strClientAlias = objGen.ReturnScaler(strDistributorConnectionString, strQuery);
        lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
        // The watermark reuses the distributor label with its colons removed, so a label "Dealer:"
        // yields "Enter Dealer Name".
        TextBoxWatermarkExtender1.WatermarkText = "Enter " + objGen.getLabelName("DISTRIBUTOR").Replace(":", "") + " Name";
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        // The request text is mandatory: the first branch catches an empty form and the second any
        // empty request text, so an attachment or distributor alone is refused.
        if (txtDistributorName.Text == "" && txtRequest.Text == "" && txtAttachmentPath.PostedFile.ContentLength == 0)
        {
            lblErrorMsg.Text = "Please fill data for request.";
            return;
        }
        else if (txtRequest.Text == "")
        {
            lblErrorMsg.Text = "Please fill data for request.";
            return;
        }

        if (txtDistributorName.Text != "")
        {
            strDistributorERPCode = hdfDistributorid.Value;
        }
        if (txtRequest.Text != "")
        {
            // For example, text "Need stock" from user Admin is sent as "Need stock -Admin".
            strRequest = txtRequest.Text + " -"+strUsername;
        }
        if (txtAttachmentPath.PostedFile != null && txtAttachmentPath.PostedFile.ContentLength > 0)
        {
            strUploadedFiles = txtAttachmentPath.PostedFile.FileName;
        }

        string strDistributorConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // The base URL comes from SETTINGS; the request is posted to its /ServiceRequest path and
        // the attachment later to /api/UploadFiles.
        string QueryURL = objGen.ReturnScaler(strDistributorConnectionString, "select Name from SETTINGS where Id ='SmileServiceApiURL'");
        var data = new { ClientAlias = strClientAlias.Trim(), DistributorERPCode = strDistributorERPCode, Request = strRequest };
        var serializer = new JavaScriptSerializer();
        var json = serializer.Serialize(data);
        WebClient client = new WebClient();
        client.Headers["Content-type"] = "application/json";
        client.Encoding = System.Text.Encoding.UTF8;
        var result = client.UploadString(QueryURL + "/ServiceRequest", json);
        // Column 0 of each reply row is compared with "true" and "false"; any other value leaves
        // the message label unchanged for that row.
        DataTable dResult = JsonStringToDataTable(result);
        foreach (DataRow drRequest in dResult.Rows)
        {
            if (drRequest[0].ToString() == "true")
            {
                if (txtAttachmentPath.PostedFile != null && txtAttachmentPath.PostedFile.ContentLength > 0)
                {
                    bool uploaded = false;
                    try
                    {
                        HttpFileCollection uploadedFiles = Request.Files;
                        string fn = System.IO.Path.GetFileName(txtAttachmentPath.PostedFile.FileName);
                        string LocalPath = Server.MapPath("~/App_Data/Files");
                        if (!Directory.Exists(LocalPath))
                        {
                            Directory.CreateDirectory(LocalPath);
                        }

                        string strRequestId = drRequest[1].ToString();

                        int myVariable = 1;
                        // The file is saved under App_Data/Files as id_1_name, so request 57 with
                        // report.pdf becomes 57_1_report.pdf.
                        string strFilePath = Path.Combine(LocalPath, strRequestId + "_" + myVariable + "_" + fn);
                        txtAttachmentPath.SaveAs(strFilePath);

                        //Create new instance of HttpClient
                        HttpClient httpClient = new HttpClient();

                        // The saved copy is reopened and streamed as the multipart body; the
                        // continuation disposes it whether or not the post succeeded.
                        FileStream fileStream = File.Open(strFilePath, FileMode.Open);
                        FileInfo fileInfo = new FileInfo(strRequestId + "_" + myVariable + "_" + fn);
                        var requestContent = new MultipartFormDataContent();
                        requestContent.Headers.Add("requestId", strRequestId);
                        requestContent.Headers.Add("FileName", strRequestId + "_" + myVariable + "_" + fn);
                        requestContent.Add(new StreamContent(fileStream), "\"file\"", string.Format("\"{0}\"", strRequestId + "_" + myVariable + "_" + fn));

                        //Send the POST request
                        var httpResponseMessage = httpClient.PostAsync(QueryURL + "/api/UploadFiles", requestContent)
                        .ContinueWith((postTask) =>
                        {
                            // uploaded becomes true only when the post completed and the service
                            // answered 200 OK; a faulted or cancelled post, or any other status,
                            // leaves it false.
                            if (postTask.Status == TaskStatus.RanToCompletion)
                            {
                                var response = postTask.Result;
                                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                                {
                                    uploaded = true;
                                }
                            }
                            fileStream.Dispose();
                        });
                        // The code waits on the continuation task rather than on the post, so the
                        // flag and the stream disposal are settled before the check below.
                        httpResponseMessage.Wait();
                        httpClient.Dispose();
                    }
                    catch (Exception exc)
                    {
                        uploaded = false;
                        throw exc;
                    }
                    if (!uploaded)
                    {
                        lblErrorMsg.ForeColor = Color.Red;
                        lblErrorMsg.Text = "Request sent, but attachment upload failed. Please contact with administration.";
                        // After a failed upload the form keeps its entries and this row gets no
                        // success message.
                        continue;
                    }
                }
                txtDistributorName.Text = "";
                txtRequest.Text = "";
                txtAttachmentPath.Attributes.Clear();
                lblErrorMsg.ForeColor = Color.Green;
                lblErrorMsg.Text = "Request sent successfully.";
            }
            if (drRequest[0].ToString() == "false")
            {
                lblErrorMsg.ForeColor = Color.Red;
                lblErrorMsg.Text = "Problem while sending request, Please contact with administration.";
            }
        }
    }

    /// <summary>
    /// Parses a flat JSON array of objects by string splitting, without a JSON parser. Columns come
    /// from the keys of the first object only, in their order. Each object is then cut into
    /// key/value pieces, and a row is added once as many values as there are columns have been set.
    /// An input of exactly "[]" yields an empty table with no columns.
    /// </summary>
    public System.Data.DataTable JsonStringToDataTable(string jsonString)
    {
        jsonString = jsonString.Replace("(rps)", "(₹)");
        string qoute = "\"";
        DataTable dt = new DataTable();
        string[] jsonStringArray;
        string[] strColumn;
        if (jsonString != "[]")
        {
            // This drops the opening bracket; the remaining brackets are removed next and objects
            // are separated at each "},{".
            jsonString = jsonString.Substring(1, jsonString.Length - 1);
            jsonStringArray = System.Text.RegularExpressions.Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");
            System.Collections.Generic.List<string> ColumnsName = new System.Collections.Generic.List<string>();
            foreach (string jSA in jsonStringArray)
            {
                string jsonItem = jSA.Replace("{", "").Replace("}", "");
                // Pieces split at each comma followed by a quote, so "Status":"true","Id":"42"
                // becomes "Status":"true" and Id":"42".
                string[] jsonStringData = jsonItem.Split(new string[] { "," + qoute }, StringSplitOptions.None);
                foreach (string ColumnsNameData in jsonStringData)
                {
                    try
                    {
                        string str = string.Empty;
                        // With quotes and spaces removed, a piece "Table":"Status":"true" becomes
                        // Table:Status:true; its first six characters are cut, which leaves Status
                        // as the key.
                        if (ColumnsNameData.Contains("Table"))
                        {
                            str = ColumnsNameData.Trim();
                            str = str.Replace("\"", "");
                            str = str.Replace(Environment.NewLine, "");
                            str = str.Replace(" ", "");
                            str = str.Substring(6);
                            int idx = str.IndexOf(":");
                            str = str.Substring(0, idx).Replace("\"", "");
                        }
                        else
                        {
                            // Stopping one character before the colon drops the key's closing
                            // quote, so Id":"42" gives Id.
                            int idx = ColumnsNameData.IndexOf(":");
                            str = ColumnsNameData.Substring(0, idx - 1).Replace("\"", "");
                            str = str.Replace(Environment.NewLine, "").Trim();
                        }
                        if (!ColumnsName.Contains(str))
                        {
                            ColumnsName.Add(str);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception(string.Format("Error Parsing Column Name : {0}", ColumnsNameData));
                    }
                }
                // Only the first object defines columns; keys that appear only in later objects
                // add none.
                break;
            }
            foreach (string AddColumnName in ColumnsName)
            {
                dt.Columns.Add(AddColumnName);
            }
            foreach (string jSA in jsonStringArray)
            {
                string jsonItem = jSA.Replace("{", "").Replace("}", "");
                string[] RowData = jsonItem.Split(new string[] { "," + qoute }, StringSplitOptions.None);
                int ColumnsCount = dt.Columns.Count;
                int RowCount = 0;
                DataRow nr = dt.NewRow();
                foreach (string rowData in RowData)
                {
                    try
                    {
                        string str = string.Empty;
                        string str1 = string.Empty;
                        if (rowData.Contains("Table"))
                        {
                            str = rowData.Trim();
                            str = str.Replace("\"", "");
                            str = str.Replace(Environment.NewLine, "");
                            str = str.Replace(" ", "");
                            str = str.Substring(6);
                            int jdx = str.IndexOf(":");
                            str1 = str.Substring(0, jdx).Replace("\"", "");
                            str = str.Substring(jdx + 1).Replace("\"", "");
                        }
                        else
                        {
                            int idx = rowData.IndexOf(":");
                            str1 = rowData.Substring(0, idx - 1).Replace("\"", "");
                            str1 = str1.Replace(Environment.NewLine, "").Trim();
                            str = rowData.Substring(idx + 1).Replace("\"", "");
                            str = str.Replace(Environment.NewLine, "").Trim();
                        }
                        // A key that is not a column throws here; the catch swallows it and the
                        // value is not counted.
                        nr[str1] = str;
                        RowCount++;
                        // The row is added only when every column is filled; a partly filled row
                        // is dropped when the next object starts a new one.
                        if (ColumnsCount == RowCount)
                        {
                            dt.Rows.Add(nr);
                            dt.AcceptChanges();
                            RowCount = 0;
                            nr = dt.NewRow();
                        }
                    }
                    catch (Exception ex)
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
    public void clear()
    {
        txtDistributorName.Text = "";
        txtRequest.Text = "";
        txtAttachmentPath.Attributes.Clear();
        lblErrorMsg.Text = "";
    }
}
