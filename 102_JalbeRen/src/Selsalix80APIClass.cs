/*
 * Fetches records from web API endpoints listed in UploadPath.ini, turns each JSON response into a
 * pipe-separated text file under UploadFiles, and posts that file back as a multipart form upload.
 * CallAPIForMasters handles the CUSTOMERS and PRODUCTS identifiers. CallAPIForTransaction handles
 * INVOICES and STOCKANDSALES for one distributor code and date range, keeping only that
 * distributor's rows. Both run the same chain of GET, JsonStringToDataTable, dataTableToCSV, a
 * file write and UploadFilesToRemoteUrl, and they report every step to a daily log through
 * WriteToAppLogFile. SendMailEntryInPendingXML can queue that log as a mail attachment, and the
 * static appPathForFiles roots every path, so it must be set before any call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Xml;

namespace JalbeRen
{
    public class Selsalix80APIClass
    {
        private string CreateZIP, strRunAt, strZipPostfix, APICall, Source, EMailId;
        /// <summary>
        /// Base folder for UploadPath.ini, UploadFiles and Log. It is static, so one value is
        /// shared by every instance.
        /// </summary>
        public static string appPathForFiles;
        /// <summary>
        /// A static stream shared by all instances and reused by WriteToAppLogFile and both API
        /// methods. Each opens, writes and closes it in turn, so no log call may sit between
        /// opening a data file and closing its writer, or the log stream would replace it.
        /// </summary>
        static FileStream writer;

        /// <summary>
        /// Wraps whichever stream writer currently holds. Each write path replaces it and closes
        /// it.
        /// </summary>
        StreamWriter streamWriter;
        /// <summary>
        /// Per-identifier settings, overwritten on every pass of the API loops: strKey is the INI
        /// section name API_&lt;identifier&gt;, and strFilePath starts as
        /// UploadFiles\&lt;FileName&gt; before its suffix is added.
        /// </summary>
        string strKey = string.Empty;
        string strAPIURLProduct = string.Empty;
        string strFilePath = string.Empty;
        string strDeveloperID = string.Empty;
        string strUserID = string.Empty;
        string strPassword = string.Empty;
        string strUploadbatch = string.Empty;
        /// <summary>
        /// The raw comma-separated CallIdentifier value and its parts. Parts are not trimmed, so
        /// "CUSTOMERS, PRODUCTS" yields " PRODUCTS", which matches no branch.
        /// </summary>
        string APICallIdentifier = string.Empty;
        string[] CallIdentifiers;
        string TORVOLORMailerPath = string.Empty;


        /// <summary>
        /// Parses a flat JSON array of objects by string splitting, not with a JSON parser.
        /// Brackets are dropped, records are split on },{ and fields on a comma followed by a
        /// quote; columns come only from the first record, and every value becomes a string with
        /// all double quotes removed. A column-name failure or a null input is logged and returns
        /// an empty table, while a bad field in any record is skipped.
        /// </summary>
        public DataTable JsonStringToDataTable(string jsonString)
        {
            string quote = "\"";


            DataTable dt = new DataTable();
            try
            {
                // For [{"A":"1","B":"x"},{"A":"2","B":"y"}] the parts are {"A":"1","B":"x" and
                // "A":"2","B":"y"}. Any [ or ] inside values is removed as well.
                string[] jsonParts = Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");
                List<string> ColumnsName = new List<string>();

                foreach (string idx in jsonParts)
                {
                    string strTrimJson;
                    strTrimJson = idx;
                    strTrimJson = idx.Replace("{", "").Replace("}", "");

                    // Splitting on ," keeps plain commas inside values, but a value containing ,"
                    // is cut into two fields.
                    string[] strSplit = strTrimJson.Split(new string[] { "," + quote }, StringSplitOptions.None);
                    foreach (var item in strSplit)
                    {
                        try
                        {
                            int idx1 = item.IndexOf(":");
                            // The key is the text before the first colon minus its last character,
                            // the closing quote. For "A":"1" the colon is at 3, Substring(0, 2) is
                            // "A, and stripping quotes leaves A. With no colon idx1 is -1 and
                            // Substring throws.
                            String t = item.Substring(0, idx1 - 1).Replace("\"", "");

                            if (!ColumnsName.Contains(t))
                            {
                                ColumnsName.Add(t.Replace("\"", ""));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any name failure aborts the whole parse. The outer catch logs it and
                            // returns the still-empty table.
                            throw new Exception(string.Format("JsonStringToDataTable():Error Parsing Column Name : {0}", item));
                        }

                    }
                    // Only the first record defines columns, so keys that appear only in later
                    // records never become columns.
                    break;
                }
                foreach (string AddColumnName in ColumnsName)
                {
                    dt.Columns.Add(AddColumnName);
                }
                foreach (string jp in jsonParts)
                {
                    string strTrimJson;
                    strTrimJson = jp;
                    strTrimJson = jp.Replace("{", "").Replace("}", "");

                    string[] strSplit = strTrimJson.Split(new string[] { "," + quote }, StringSplitOptions.None);

                    DataRow nr = dt.NewRow();
                    foreach (string rowData in strSplit)
                    {
                        try
                        {
                            int idx1 = rowData.IndexOf(":");
                            string r = rowData.Substring(0, idx1 - 1).Replace("\"", "");

                            // The value is everything after the first colon with quotes removed,
                            // so "1" becomes 1 and "a:b" keeps its colon.
                            string strValue = rowData.Substring(idx1 + 1).Replace("\"", "");
                            // Assigning a key missing from the first record throws. The empty
                            // catch drops only that field, and the row is still added with that
                            // column left DBNull.
                            nr[r.Replace("\"", "")] = strValue;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    dt.Rows.Add(nr);
                }

            }
            catch (Exception ex)
            {
                WriteToAppLogFile("JsonStringToDataTable():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }

            return dt;

        }


        /// <summary>
        /// Builds delimited text: a header line of column names, then one line per row, each ended
        /// by Environment.NewLine. Both loops start at index 1, so the table's first column is left
        /// out of the header and every row, and a table with fewer than two columns gives empty
        /// lines. Errors are logged and the text built so far is returned.
        /// </summary>
        private string dataTableToCSV(DataTable datatable, char seperator)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                int i;
                for (i = 1; i < datatable.Columns.Count; i++)
                {
                    sb.Append(datatable.Columns[i]);
                    if (i < datatable.Columns.Count - 1)
                        sb.Append(seperator);
                }
                sb.AppendLine();

                int s;
                foreach (DataRow dr in datatable.Rows)
                {
                    for (s = 1; s < datatable.Columns.Count; s++)
                    {
                        string strValue = dr[s].ToString();

                        // A value holding both braces keeps only the text after its last }, so
                        // {x}12 becomes 12.
                        if (strValue.Contains("{") & strValue.Contains("}"))
                        {
                            strValue = strValue.Substring(strValue.LastIndexOf("}") + 1);
                        }
                        sb.Append(strValue);

                        // The separator goes between fields only, never after the last.
                        if (s < datatable.Columns.Count - 1)
                        {
                            sb.Append(seperator);
                        }
                    }
                    sb.AppendLine();
                }

            }
            catch (Exception ex)
            {
                WriteToAppLogFile("dataTableToCSV():Create CSV : ", ex.Message);

            }
            return sb.ToString();
        }


        /// <summary>
        /// For each configured identifier, reads its [API_&lt;identifier&gt;] section. For
        /// CUSTOMERS or PRODUCTS only, it downloads GetUrl, writes UploadFiles\&lt;FileName&gt;.txt
        /// and posts it to PostUrl, using credentials from the [API] section. A failure for one
        /// identifier is logged and the loop goes on to the next.
        /// </summary>
        public void CallAPIForMasters()
        {
            IniFile ini = new IniFile(appPathForFiles + "\\UploadPath.ini");

            string uploadPathDir = appPathForFiles + "\\UploadFiles";
            TORVOLORMailerPath = ini.IniReadValue("API", "TORVOLORMailerPath");
            WriteToAppLogFile("Load", "Call API ForMasters");
            APICallIdentifier = ini.IniReadValue("API", "CallIdentifier");
            // An empty CallIdentifier splits into one empty entry, which matches no branch, so
            // nothing is fetched.
            CallIdentifiers = APICallIdentifier.Split(',');

            for (int identifier = 0; identifier < CallIdentifiers.Length; identifier++)
            {
                strKey = "API_" + CallIdentifiers[identifier];
                strAPIURLProduct = ini.IniReadValue(strKey, "GetUrl");
                strFilePath = uploadPathDir + "\\" + ini.IniReadValue(strKey, "FileName");


                strDeveloperID = ini.IniReadValue("API", "DeveloperID");
                strUserID = ini.IniReadValue("API", "UserID");
                strPassword = ini.IniReadValue("API", "Password");
                strUploadbatch = ini.IniReadValue("API", "UploadBatch");
                // A non-numeric UploadBatch makes int.Parse throw outside the try below, which
                // ends the method with that exception.
                if (!string.IsNullOrEmpty(strUploadbatch))
                {
                    int intUploadbatch = int.Parse(strUploadbatch);
                }

                // Exact, case-sensitive match; any other identifier in the list is skipped here.
                if (CallIdentifiers[identifier] == "CUSTOMERS" || CallIdentifiers[identifier] == "PRODUCTS")
                {
                    try
                    {

                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strAPIURLProduct);
                        request.Referer = strAPIURLProduct;
                        request.Headers.Add("AuthKeyToken", "YOUR_AUTH_KEY_TOKEN");

                        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                        using (StreamReader responsereader = new StreamReader(response.GetResponseStream()))
                        {
                            WriteToAppLogFile("CallAPIForMasters():Selsalix API Call", strAPIURLProduct);
                            // Stripping backslashes unescapes the quotes of a response sent as a
                            // JSON string; any backslash in the data itself is lost too.
                            string strResponse = responsereader.ReadToEnd().Replace("\\", string.Empty);
                            DataTable dt = JsonStringToDataTable(strResponse);
                            strResponse = dataTableToCSV(dt, '|');
                            int lines = strResponse.Split(new string[] { "\\r\\n" }, StringSplitOptions.None).Length - 2;

                            if (!Directory.Exists(uploadPathDir))
                            {
                                Directory.CreateDirectory(uploadPathDir);
                            }

                            // strFilePath is re-read from the INI on every pass, so the .txt
                            // suffix does not accumulate.
                            strFilePath = strFilePath + ".txt";

                            // A new file is created and an existing one truncated, so each run
                            // replaces the previous contents.
                            if (!File.Exists(strFilePath))
                            {
                                writer = File.Create(strFilePath);
                            }
                            else
                            {
                                writer = File.Open(strFilePath, FileMode.Truncate, FileAccess.Write, FileShare.ReadWrite);
                            }
                            streamWriter = new StreamWriter(writer);
                            // Any literal \r\n text sequences in the output become real line
                            // breaks.
                            streamWriter.WriteLine(strResponse.Replace("\\r\\n", Environment.NewLine));
                            streamWriter.Close();
                            WriteToAppLogFile("CallAPIForMasters():File Created " + strKey + " (" + dt.Rows.Count + ") ", "");
                            string apipostUrl = ini.IniReadValue(strKey, "PostUrl");
                            // The upload has its own try so its failure is logged with the
                            // identifier instead of the response-reading message.
                            try
                            {
                                string strResponsePost = UploadFilesToRemoteUrl(apipostUrl, strFilePath, strDeveloperID, strUserID, strPassword);
                                WriteToAppLogFile("UploadFilesToRemoteUrl response ", strResponsePost);
                            }
                            catch (Exception ee)
                            {
                                WriteToAppLogFile("CallAPIForMasters(): UploadFilesToRemoteUrl " + CallIdentifiers[identifier] + " call ", ee.Message);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteToAppLogFile("CallAPIForMasters(): error whlie reading response form api" + strAPIURLProduct, ex.Message);

                    }
                }
            }
        }

        /// <summary>
        /// Runs the same fetch, convert, write and upload chain for INVOICES and STOCKANDSALES,
        /// adding the distributor code and date range as query parameters. The flag turns false
        /// when an error is caught and true again after a later upload call returns, so the result
        /// follows the most recent outcome. It stays true when no identifier matches or every
        /// response is empty.
        /// </summary>
        public bool CallAPIForTransaction(string strDistErpCode, string FromDate, string ToDate)
        {
            bool blnSuccess = true;

            try
            {

                WriteToAppLogFile("Load", "CallAPIForTransaction():Call API For Transaction");
                IniFile ini = new IniFile(appPathForFiles + "\\UploadPath.ini");
                string uploadPathDir = appPathForFiles + "\\UploadFiles";
                APICallIdentifier = ini.IniReadValue("API", "CallIdentifier");
                CallIdentifiers = APICallIdentifier.Split(',');

                for (int identifier = 0; identifier < CallIdentifiers.Length; identifier++)
                {
                    strKey = "API_" + CallIdentifiers[identifier];
                    strAPIURLProduct = ini.IniReadValue(strKey, "GetUrl");
                    strFilePath = uploadPathDir + "\\" + ini.IniReadValue(strKey, "FileName");

                    strDeveloperID = ini.IniReadValue("API", "DeveloperID");
                    strUserID = ini.IniReadValue("API", "UserID");
                    strPassword = ini.IniReadValue("API", "Password");
                    strUploadbatch = ini.IniReadValue("API", "UploadBatch");
                    // Here a non-numeric UploadBatch is caught by the outer catch, which makes the
                    // method return false.
                    if (!string.IsNullOrEmpty(strUploadbatch))
                    {
                        int intUploadbatch = int.Parse(strUploadbatch);
                    }

                    if (CallIdentifiers[identifier] == "INVOICES" || CallIdentifiers[identifier] == "STOCKANDSALES")
                    {
                        try
                        {

                            // Values are appended as given, e.g.
                            // GetUrl?DistErpCode=D01&FromDate=<from>&ToDate=<to>. strAPIURLProduct
                            // is re-read each pass, so the query is never appended twice.
                            strAPIURLProduct = strAPIURLProduct + "?DistErpCode=" + strDistErpCode + "&FromDate=" + FromDate + "&ToDate=" + ToDate;
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strAPIURLProduct);
                            request.Referer = strAPIURLProduct;
                            request.Headers.Add("AuthKeyToken", "YOUR_AUTH_KEY_TOKEN");

                            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                            DataTable dtComplte = new DataTable();
                            using (StreamReader responsereader = new StreamReader(response.GetResponseStream()))
                            {
                                WriteToAppLogFile("Selsalix API Call", strAPIURLProduct);
                                string strResponse = responsereader.ReadToEnd().Replace("\\", string.Empty);

                                // Only a body that is exactly [] inside double quotes counts as no
                                // data. It is logged, nothing is written or uploaded, and the flag
                                // keeps its value.
                                if (strResponse == "\"[]\"")
                                {
                                    WriteToAppLogFile("CallAPIForTransaction():No Data Found for Distributor ERPCode" + strDistErpCode, strAPIURLProduct);
                                }
                                else
                                {
                                    dtComplte = JsonStringToDataTable(strResponse);

                                    // strPath keeps the base name before strFilePath is extended
                                    // with the distributor code.
                                    string strPath = strFilePath;

                                    WriteToAppLogFile("CallAPIForTransaction():Records To Upload = " + dtComplte.Rows.Count.ToString() + ", Distributor wise batch ", "");
                                    var dv1 = new DataView(dtComplte);
                                    // RowFilter expression. Doubling single quotes keeps a code
                                    // such as O'B inside the string literal, and a response with
                                    // no Stockistcode column makes the DataView throw, which the
                                    // catch below records as a failure.
                                    string stockistCondition = "Stockistcode='" + strDistErpCode.Replace("'", "''") + "'";
                                    string sort = null;
                                    var dview = new DataView(dtComplte, stockistCondition, sort, DataViewRowState.CurrentRows);

                                    // Copies only the matching rows into a new table named Final;
                                    // the log line above counts every row received.
                                    var dt = dview.ToTable("Final");

                                    strResponse = dataTableToCSV(dt, '|');
                                    int lines = strResponse.Split(new string[] { "\\r\\n" }, StringSplitOptions.None).Length - 2;

                                    if (!Directory.Exists(uploadPathDir))
                                    {
                                        Directory.CreateDirectory(uploadPathDir);
                                    }

                                    // FileName Invoices and code D01 give
                                    // UploadFiles\Invoices_D01.txt.
                                    strFilePath = strPath + "_" + strDistErpCode.ToString() + ".txt";

                                    if (!File.Exists(strFilePath))
                                    {
                                        writer = File.Create(strFilePath);
                                    }
                                    else
                                    {
                                        writer = File.Open(strFilePath, FileMode.Truncate, FileAccess.Write, FileShare.ReadWrite);
                                    }
                                    streamWriter = new StreamWriter(writer);
                                    streamWriter.WriteLine(strResponse.Replace("\\r\\n", Environment.NewLine));
                                    streamWriter.Close();
                                    WriteToAppLogFile("File Created " + strKey + ", Stockistcode='" + strDistErpCode + "' (" + dt.Rows.Count + ") ", "");
                                    string apipostUrl = ini.IniReadValue(strKey, "PostUrl");
                                    try
                                    {
                                        string strResponsePost = UploadFilesToRemoteUrl(apipostUrl, strFilePath, strDeveloperID, strUserID, strPassword);
                                        WriteToAppLogFile("UploadFilesToRemoteUrl response ", strResponsePost);
                                        blnSuccess = true;
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteToAppLogFile("CallAPIForTransaction(): UploadFilesToRemoteUrl " + CallIdentifiers[identifier] + " call ", ee.Message);
                                        blnSuccess = false;
                                    }

                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            WriteToAppLogFile("CallAPIForTransaction():error whlie reading response form api" + strAPIURLProduct, ex.Message);
                            blnSuccess = false;

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                WriteToAppLogFile("CallAPIForTransaction()", ex.Message);
                blnSuccess = false;
            }
            WriteToAppLogFile("API Upload : ", "END" + Environment.NewLine);
            return blnSuccess;

        }

        /// <summary>
        /// Queues today's log file as a mail attachment by filling a PenddingXml entry and
        /// appending it to PendingMail.xml under the given mailer folder. The ID is always 1 and
        /// the schedule is the current local time, so each call adds another entry. The insert
        /// result is discarded, so failures reach only the log.
        /// </summary>
        public void SendMailEntryInPendingXML(String strEMailId, String strTORVOLORMailerPath)
        {
            PenddingXml ch = new PenddingXml();
            ch.ID = "1";
            ch.ScheduledDateTime = DateTime.Now.ToString();
            ch.MailForm = "help@mailer.example";
            ch.MailTo = strEMailId;
            ch.MailCC = "";
            ch.MailBCC = "";
            ch.MailImportance = "Normal";
            ch.MailSubjet = "Selsalix-BD API Log file as on " + DateTime.Today.ToString("dd-MMM-yyyy") + "";
            ch.MailBody = "Attached is Selsalix-BD API Log file";
            ch.MailAs = "Attachment";
            ch.MailBodyFormat = "text";
            // Same folder and yyyyMMdd name that WriteToAppLogFile writes to, so the attachment is
            // the current day's log.
            ch.MailAttachmentsPath = appPathForFiles + "\\Log\\" + "FileUploadLog_" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
            ch.SentOn = "";
            ch.ZipAttachement = "";
            insertXmlNodePendingMail(strTORVOLORMailerPath, ch);
        }

        /// <summary>
        /// Appends one Mail element with fourteen child elements to the root of
        /// &lt;path&gt;\PendingMail\PendingMail.xml, first creating the file with a PendingMail
        /// root if it is missing. It returns true only after the document is saved, and any error
        /// is logged and gives false. The two branches build identical elements and differ only in
        /// the CreateXMLfile call.
        /// </summary>
        public bool insertXmlNodePendingMail(string path, PenddingXml createelement)
        {
            bool boolSuccess = false;
            try
            {
                path = path + @"\PendingMail\PendingMail.xml";
                if (!File.Exists(path))
                {
                    // If the PendingMail folder is missing, CreateXMLfile fails and logs; Load
                    // then throws, so this method logs again and returns false.
                    CreateXMLfile(path, "PendingMail");
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops Load from fetching external DTDs or entities named in
                    // the file.
                    doc.XmlResolver = null;
                    doc.Load(path);

                    XmlNode node = doc.CreateNode(XmlNodeType.Element, "Mail", null);

                    XmlNode ID = doc.CreateElement("ID");
                    ID.InnerText = createelement.ID;

                    XmlNode SDateTime = doc.CreateElement("ScheduledDateTime");
                    SDateTime.InnerText = createelement.ScheduledDateTime;

                    // Element names define the file format: the MailForm property is written as
                    // MailFrom and the subject as MailSubjet.
                    XmlNode mailFrompath = doc.CreateElement("MailFrom");
                    mailFrompath.InnerText = createelement.MailForm;

                    XmlNode mailTotPath = doc.CreateElement("MailTo");
                    mailTotPath.InnerText = createelement.MailTo;

                    XmlNode mailccPath = doc.CreateElement("MailCC");
                    mailccPath.InnerText = createelement.MailCC;

                    XmlNode mailbccPath = doc.CreateElement("MailBCC");
                    mailbccPath.InnerText = createelement.MailBCC;

                    XmlNode mailbodyformat = doc.CreateElement("MailBodyFormat");
                    mailbodyformat.InnerText = createelement.MailBodyFormat;

                    XmlNode mailImportance = doc.CreateElement("MailImportance");
                    mailImportance.InnerText = createelement.MailImportance;

                    XmlNode mailsubjectPath = doc.CreateElement("MailSubjet");
                    mailsubjectPath.InnerText = createelement.MailSubjet;

                    XmlNode mailbodyPath = doc.CreateElement("MailBody");
                    mailbodyPath.InnerText = createelement.MailBody;

                    XmlNode mailas = doc.CreateElement("MailAs");
                    mailas.InnerText = createelement.MailAs;

                    XmlNode mailattachpath = doc.CreateElement("MailAttachmentsPath");
                    mailattachpath.InnerText = createelement.MailAttachmentsPath;

                    XmlNode sentondatetime = doc.CreateElement("SentOn");
                    sentondatetime.InnerText = createelement.SentOn;

                    XmlNode zipAttachemntpath = doc.CreateElement("ZipAttachement");
                    zipAttachemntpath.InnerText = createelement.ZipAttachement;

                    // Append order fixes the order of the child elements in the saved file.
                    node.AppendChild(ID);
                    node.AppendChild(SDateTime);
                    node.AppendChild(mailFrompath);
                    node.AppendChild(mailTotPath);
                    node.AppendChild(mailccPath);
                    node.AppendChild(mailbccPath);
                    node.AppendChild(mailbodyformat);
                    node.AppendChild(mailImportance);
                    node.AppendChild(mailsubjectPath);
                    node.AppendChild(mailbodyPath);
                    node.AppendChild(mailas);
                    node.AppendChild(mailattachpath);
                    node.AppendChild(sentondatetime);
                    node.AppendChild(zipAttachemntpath);
                    // Appending to DocumentElement places each new Mail after any existing ones.
                    doc.DocumentElement.AppendChild(node);
                    doc.Save(path);
                    boolSuccess = true;
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    // Same as the new-file branch; the file here already exists and is loaded as
                    // is.
                    doc.XmlResolver = null;
                    doc.Load(path);
                    XmlNode node = doc.CreateNode(XmlNodeType.Element, "Mail", null);

                    XmlNode ID = doc.CreateElement("ID");
                    ID.InnerText = createelement.ID;

                    XmlNode SDateTime = doc.CreateElement("ScheduledDateTime");
                    SDateTime.InnerText = createelement.ScheduledDateTime;

                    XmlNode mailFrompath = doc.CreateElement("MailFrom");
                    mailFrompath.InnerText = createelement.MailForm;

                    XmlNode mailTotPath = doc.CreateElement("MailTo");
                    mailTotPath.InnerText = createelement.MailTo;

                    XmlNode mailccPath = doc.CreateElement("MailCC");
                    mailccPath.InnerText = createelement.MailCC;

                    XmlNode mailbccPath = doc.CreateElement("MailBCC");
                    mailbccPath.InnerText = createelement.MailBCC;

                    XmlNode mailbodyformat = doc.CreateElement("MailBodyFormat");
                    mailbodyformat.InnerText = createelement.MailBodyFormat;

                    XmlNode mailImportance = doc.CreateElement("MailImportance");
                    mailImportance.InnerText = createelement.MailImportance;

                    XmlNode mailsubjectPath = doc.CreateElement("MailSubjet");
                    mailsubjectPath.InnerText = createelement.MailSubjet;

                    XmlNode mailbodyPath = doc.CreateElement("MailBody");
                    mailbodyPath.InnerText = createelement.MailBody;

                    XmlNode mailas = doc.CreateElement("MailAs");
                    mailas.InnerText = createelement.MailAs;

                    XmlNode mailattachpath = doc.CreateElement("MailAttachmentsPath");
                    mailattachpath.InnerText = createelement.MailAttachmentsPath;

                    XmlNode sentondatetime = doc.CreateElement("SentOn");
                    sentondatetime.InnerText = createelement.SentOn;

                    XmlNode zipAttachemntpath = doc.CreateElement("ZipAttachement");
                    zipAttachemntpath.InnerText = createelement.ZipAttachement;

                    node.AppendChild(ID);
                    node.AppendChild(SDateTime);
                    node.AppendChild(mailFrompath);
                    node.AppendChild(mailTotPath);
                    node.AppendChild(mailccPath);
                    node.AppendChild(mailbccPath);
                    node.AppendChild(mailbodyformat);
                    node.AppendChild(mailImportance);
                    node.AppendChild(mailsubjectPath);
                    node.AppendChild(mailbodyPath);
                    node.AppendChild(mailas);
                    node.AppendChild(mailattachpath);
                    node.AppendChild(sentondatetime);
                    node.AppendChild(zipAttachemntpath);
                    doc.DocumentElement.AppendChild(node);
                    doc.Save(path);
                    boolSuccess = true;

                }
            }
            catch (Exception e)
            {

                WriteToAppLogFile("Exception(insertXmlNodePendingMai()):", e.ToString());
            }
            return boolSuccess;
        }

        /// <summary>
        /// Writes a new XML file holding only a UTF-8 declaration and an empty root element with
        /// the given name, replacing any file at that path. Errors are logged, not thrown, so
        /// callers learn of a failure only when they later load the file.
        /// </summary>
        public void CreateXMLfile(String path, String RootNamestr)
        {
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                XmlDeclaration xmldecl;
                xmldecl = xmldoc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement root = xmldoc.CreateElement(RootNamestr);
                // The document is still empty, so DocumentElement is null and the declaration
                // becomes the first child, ahead of the root appended next.
                xmldoc.InsertBefore(xmldecl, xmldoc.DocumentElement);
                xmldoc.AppendChild(root);
                xmldoc.Save(path);
            }
            catch (Exception e)
            {
                WriteToAppLogFile("Exception(CreateXMLfile()):", e.ToString());
            }

        }

        /// <summary>
        /// Appends one line, "&lt;now&gt; : &lt;FunctionName&gt; ### &lt;message&gt;", to
        /// Log\FileUploadLog_yyyyMMdd.txt under appPathForFiles, creating the folder and file as
        /// needed, so each day gets its own file. Exceptions from opening or writing are caught and
        /// dropped.
        /// </summary>
        public void WriteToAppLogFile(string FunctionName, string message)
        {
            try
            {
                string fileName = "FileUploadLog_", filePathFormat;
                filePathFormat = fileName + DateTime.Today.ToString("yyyyMMdd") + ".txt";

                if (!Directory.Exists(appPathForFiles + "\\Log"))
                {
                    Directory.CreateDirectory(appPathForFiles + "\\Log");
                }
                if (!File.Exists(appPathForFiles + "\\Log\\" + filePathFormat))
                {
                    // A new file is created; an existing one is opened for append with read/write
                    // sharing so other readers can open it.
                    writer = File.Create(appPathForFiles + "\\Log\\" + filePathFormat);
                }
                else
                {
                    writer = File.Open(appPathForFiles + "\\Log\\" + filePathFormat, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
                streamWriter = new StreamWriter(writer);
                streamWriter.WriteLine(DateTime.Now + " : " + FunctionName + " ### " + message);
            }
            catch (Exception ee)
            {
                string strMsg = ee.Message;
            }
            finally
            {
                // Closing streamWriter also closes the stream beneath it, so closing writer again
                // has no further effect.
                streamWriter.Close();
                writer.Close();
            }
        }

        /// <summary>
        /// Posts the three credential fields and one file as multipart/form-data and returns the
        /// server's response text. The whole body is built in a MemoryStream first so ContentLength
        /// is known before the request stream opens. Exceptions are logged and give an empty string
        /// instead of propagating, so callers see "" on failure.
        /// </summary>
        public string UploadFilesToRemoteUrl(string url, string filePath, string strDeveloperID, string strUserID, string strPassword)
        {
            WriteToAppLogFile("UploadFilesToRemoteUrl response ", "Start");
            string strResponse = string.Empty;
            try
            {
                // The boundary is dashes followed by the current tick count in hex.
                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                httpWebRequest.Method = "POST";
                httpWebRequest.KeepAlive = true;

                Stream memStream = new MemoryStream();

                byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
                byte[] endBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");

                // Each text field starts with CRLF and the boundary line, then its
                // Content-Disposition header, a blank line and the value.
                string formdataTemplate = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";

                string DeveloperData = string.Format(formdataTemplate, "DeveloperID", strDeveloperID);
                string UserData = string.Format(formdataTemplate, "UserID", strUserID);
                string PasswordData = string.Format(formdataTemplate, "Password", strPassword);

                //Write out Post Variables
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(DeveloperData);
                memStream.Write(formitembytes, 0, formitembytes.Length);
                formitembytes = System.Text.Encoding.UTF8.GetBytes(UserData);
                memStream.Write(formitembytes, 0, formitembytes.Length);
                formitembytes = System.Text.Encoding.UTF8.GetBytes(PasswordData);
                memStream.Write(formitembytes, 0, formitembytes.Length);

                //Begin upload .txt File
                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";

                // boundarybytes ends with CRLF, so the file part's header follows directly.
                memStream.Write(boundarybytes, 0, boundarybytes.Length);

                // The filename sent is the full local path passed in, under the form field
                // uplTheFile.
                string header = string.Format(headerTemplate, "uplTheFile", filePath);
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                memStream.Write(headerbytes, 0, headerbytes.Length);

                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[1024];

                    int bytesRead = 0;
                    // Copies the file in 1024-byte chunks until Read returns 0 at end of file.
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        memStream.Write(buffer, 0, bytesRead);
                    }
                }

                // The closing delimiter is the boundary followed by two dashes.
                memStream.Write(endBytes, 0, endBytes.Length);
                // ContentLength has to be set before GetRequestStream is called.
                httpWebRequest.ContentLength = memStream.Length;

                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    // The rewind is needed: after writing, the position sits at the end, and Read
                    // would return nothing.
                    memStream.Position = 0;
                    // The whole body is copied into one array, so memory use grows with file size.
                    byte[] tempBuffer = new byte[memStream.Length];
                    memStream.Read(tempBuffer, 0, tempBuffer.Length);
                    memStream.Close();
                    requestStream.Write(tempBuffer, 0, tempBuffer.Length);
                }

                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    Stream stream2 = response.GetResponseStream();
                    StreamReader reader2 = new StreamReader(stream2);
                    strResponse = reader2.ReadToEnd();
                    Console.WriteLine("Output " + strResponse);

                    // The response text is also echoed to the console before it is returned.
                    return strResponse;
                }
            }

            catch (Exception ex)
            {
                WriteToAppLogFile("UploadFilesToRemoteUrl ", ex.Message);
            }

            return strResponse;
        }
    }
}
