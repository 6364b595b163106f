/*
 * Builds NOC notice mails from rows returned by the prGetNOCDistributorsList procedure and posts
 * them as one JSON batch per call to the mail Web API named by the SelsalixWebAPIURL setting.
 * SendPendingNOCMailToDistributor and SendMailOnNOCSubmission are the entry points. Each queries
 * rows through GetData, fills a text template from the row's MailBodyFormatPath folder, wraps the
 * result with CreateEmailDTO and hands the list to SendMail. Most mails carry a link ending in a
 * token that Encrypt makes from the ERP code, response type and sent time. The subject's quarter
 * label comes from GetFormatedQuarter and is stored in the shared Quater field before any subject
 * is built.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace NonObjectionCertificateCL
{
    public class NonObjectionCertificate
    {
        /// <summary>
        /// Characters that UrlEncode replaces with %XX; the set includes '+', '/' and '=', which
        /// Base64 output can contain.
        /// </summary>
        static readonly string reservedCharacters = "!*'();:@&=+$,/?%#[]";
        /// <summary>
        /// Fixed at construction; every ODBC connection in this class is opened with it.
        /// </summary>
        private readonly string strConnectionString = string.Empty;
        /// <summary>
        /// Quarter label such as '(Jul-Sep)' followed by the year, reassigned from
        /// GetFormatedQuarter before each subject is built.
        /// </summary>
        private string Quater = string.Empty;


        /// <summary>
        /// Shared logger; its rows appear only when DebugMode is on.
        /// </summary>
        private Logger logger = new Logger();

        /// <summary>
        /// The field is still empty here, so the check always passes and the 'ConnectionString'
        /// entry is read; the entry must exist, because a missing one makes the indexer return null
        /// and ToString throw.
        /// </summary>
        public NonObjectionCertificate()
        {
            if (string.IsNullOrEmpty(strConnectionString))
            {
                strConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ToString();
            }
        }

        /// <summary>
        /// Uses the given string as is, with no config lookup.
        /// </summary>
        public NonObjectionCertificate(string ConnectionString)
        {
            strConnectionString = ConnectionString;
        }

        /// <summary>
        /// An empty or null erpCode asks the procedure for every pending distributor; a value
        /// restricts the query to that code. Both calls pass response type 1 and a null login id,
        /// which GetData sends as an empty string. Any exception is logged and swallowed; if it
        /// comes while a row's body is being built, SendMail is never reached and nothing is
        /// posted.
        /// </summary>
        public void SendPendingNOCMailToDistributor(string erpCode)
        {
            List<EmailDTO> lstEmailDTO = new List<EmailDTO>();
            DataTable dtDistributors = new DataTable();
            try
            {
                if (string.IsNullOrEmpty(erpCode))
                {
                    logger.GenericError("In SendPendingNOCMailToDistributor", "", "SendPendingNOCMailToDistributor", null);

                    dtDistributors = GetData("exec prGetNOCDistributorsList ?,?,?", 1, null, null);
                }
                else
                {
                    logger.GenericError("In SendPendingNOCMailToDistributor value of DistERPC-" + erpCode, "", "SendPendingNOCMailToDistributor", null);


                    dtDistributors = GetData("exec prGetNOCDistributorsList ?,?,?", 1, erpCode, null);
                }

                // No rows means no call to the mail API.
                if (dtDistributors.Rows.Count > 0)
                {
                    AppSettingsReader configurationAppSettings = new AppSettingsReader();
                    string SelsalixWebAPIURL = (string)(configurationAppSettings.GetValue("SelsalixWebAPIURL", typeof(string)));
                    // Each row becomes one mail; a row that throws aborts the loop through the
                    // catch below.
                    foreach (DataRow drDistributor in dtDistributors.Rows)
                    {
                        EmailDTO emailDTO = CreatePendingNOCMailBody(drDistributor);
                        lstEmailDTO.Add(emailDTO);
                    }
                    // All mails go in a single POST; SendMail's boolean result is not used here.
                    SendMail(lstEmailDTO, SelsalixWebAPIURL);
                }
            }
            catch (Exception exc)
            {
                logger.GenericError("SendPendingNOCMailToDistributor", "", "SendPendingNOCMailToDistributor", exc);

            }

        }

        /// <summary>
        /// Turns one distributor row into a mail: it reads the columns, builds the portal link,
        /// fills the PendingNOC.txt template and wraps everything with CreateEmailDTO. Errors are
        /// logged and rethrown, so one bad row aborts the caller's whole batch.
        /// </summary>
        internal EmailDTO CreatePendingNOCMailBody(DataRow drDistributor)
        {
            EmailDTO emailDTO = new EmailDTO();
            string subject = string.Empty;
            string erpCode = string.Empty;
            string dist = string.Empty;
            string quarterName = string.Empty;
            string distMailId = string.Empty;
            string replyBeforeDate = string.Empty;
            string fromMailId = string.Empty;
            string mailBodyFormatPath = string.Empty;
            string ccMaiId = string.Empty;
            string path = string.Empty;
            try
            {
                // A DBNull cell gives an empty string from ToString, so missing values leave the
                // empty defaults; a column absent from the table throws.
                if (!string.IsNullOrEmpty(drDistributor["ERPCode"].ToString()))
                {
                    erpCode = drDistributor["ERPCode"].ToString().Trim();
                }
                if (!string.IsNullOrEmpty(drDistributor["Distributor"].ToString()))
                {
                    dist = drDistributor["Distributor"].ToString().Trim();
                }
                // Quarter and ReplyBeforeDate are inserted into the body untrimmed.
                quarterName = drDistributor["Quarter"].ToString();
                if (!string.IsNullOrEmpty(drDistributor["DistributorMailId"].ToString()))
                {
                    distMailId = drDistributor["DistributorMailId"].ToString().Trim();
                }
                replyBeforeDate = drDistributor["ReplyBeforeDate"].ToString();

                if (!string.IsNullOrEmpty(drDistributor["MailFrom"].ToString()))
                {
                    fromMailId = drDistributor["MailFrom"].ToString().Trim();
                }
                if (!string.IsNullOrEmpty(drDistributor["MailBodyFormatPath"].ToString()))
                {
                    mailBodyFormatPath = drDistributor["MailBodyFormatPath"].ToString().Trim();
                }
                // CCMails is checked against DBNull explicitly; a null or empty value leaves the
                // CC empty.
                object objAdditionalCCMails = drDistributor["CCMails"];
                if (objAdditionalCCMails != System.DBNull.Value && !string.IsNullOrEmpty(objAdditionalCCMails.ToString()))
                {
                    ccMaiId = objAdditionalCCMails.ToString().Trim();
                }

                // Queries the database; the subject uses this label, while the body's @Quarter
                // uses the row's own Quarter column.
                Quater = GetFormatedQuarter();

                subject = "NOC Intimation_" + erpCode + "_" + dist + "_" + Quater;

                // The token's plaintext is ERPCode|1|NOCSentDatetime with every space removed; ERP
                // code 'D1' and a sent-time text 'x y' give 'D1|1|xy' before encryption.
                string td = Encrypt(erpCode + "|" + "1" + "|" + drDistributor["NOCSentDatetime"].ToString().Replace(" ", ""), true);
                AppSettingsReader configurationAppSettings = new AppSettingsReader();
                string URL = (string)(configurationAppSettings.GetValue("NOCPortalURL", typeof(string)));


                // The token is appended directly, so the NOCPortalURL setting must already end
                // with whatever should come before it.
                URL += td;
                string tdhtml = "<a href='" + URL + "'>Click here</a>";

                // The folder value is joined without a separator, so it must end with one.
                path = mailBodyFormatPath + "PendingNOC.txt";
                string mailBody = System.IO.File.ReadAllText(path);
                // Replace swaps every occurrence; a placeholder missing from the template causes
                // no error.
                mailBody = mailBody.Replace("@Quarter", quarterName).Replace("@ReplyBeforeDate", replyBeforeDate).Replace("@Table", tdhtml);

                logger.GenericError("Mail body created for ERPCODE : " + erpCode, " = " + mailBody.ToString(), "CreatePendingNOCMailBody", null);

                emailDTO = CreateEmailDTO(fromMailId, distMailId, ccMaiId, subject, mailBody);
            }
            catch (Exception ex)
            {
                logger.GenericError("CreatePendingNOCMailBody", "", "CreatePendingNOCMailBody", ex);
                throw;
            }
            return emailDTO;
        }

        /// <summary>
        /// Turns the database's 'Mon-Year' value, the last month of the previous quarter, into a
        /// range label. For 'Sep' with year Y: month 9, quarter ceil(9/3)=3, start month
        /// (3-1)*3+1=7, end month 9, giving '(Jul-Sep) Y' under English month names.
        /// </summary>
        internal string GetFormatedQuarter()
        {
            string quarterNameFromDatabase = string.Empty;
            quarterNameFromDatabase = GetQuaterFromDatabase();
            string[] inputs = quarterNameFromDatabase.Split('-');

            // A malformed value is only logged; the parsing below still runs on it.
            if (inputs.Length != 2)
            {
                logger.GenericError("Invalid input format. Please use the format 'Month-Year', e.g., 'Jun-2023'.", "", "GetFormatedQuarter", null);
            }

            string inputMonth = inputs[0];
            int year = int.Parse(inputs[1]);

            // A null format provider means the current culture, so the month abbreviation from the
            // database must match that culture's names; the same culture names the range months
            // below.
            DateTime date = DateTime.ParseExact(inputMonth, "MMM", null);
            int quarterNumber = (int)Math.Ceiling(date.Month / 3d);

            int startMonthNumber = (quarterNumber - 1) * 3 + 1;
            int endMonthNumber = startMonthNumber + 2;

            string startMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(startMonthNumber);
            string endMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(endMonthNumber);

            string dateRange = $"{startMonth}-{endMonth}";

            return $"({dateRange}) {year}";
        }

        /// <summary>
        /// Sends the mails that follow a NOC reply. ResponseType, ERPCode and LoginId are the
        /// procedure's three parameters, and ResponseType picks the link and template: 2 and 4 add
        /// the row's UniqueId to the token, 3 links to the settings table's SelsalixMISLoginURL
        /// with no token, 2 and 3 use NOCDistributorReply.txt, and 4 uses NOCApproverReply.txt.
        /// Returns false only when an exception was caught; it returns true even when no rows came
        /// back or the API reply was not a success.
        /// </summary>
        public bool SendMailOnNOCSubmission(ReplyJSON replyJSON)
        {
            EmailDTO emailDTO = new EmailDTO();
            string mailBodyFormatPath = string.Empty;
            string mailBody = string.Empty;
            DataTable dtDistributors = new DataTable();
            string zp = string.Empty;
            string URL = string.Empty;
            string subject = string.Empty;
            try
            {

                AppSettingsReader configurationAppSettings = new AppSettingsReader();
                string SelsalixWebAPIURL = (string)(configurationAppSettings.GetValue("SelsalixWebAPIURL", typeof(string)));

                // Computed once before the loop, so every subject in this batch shares it.
                Quater = GetFormatedQuarter();
                dtDistributors = GetData("exec prGetNOCDistributorsList ?,?,?", replyJSON.ResponseType, replyJSON.ERPCode, replyJSON.LoginId);

                if (dtDistributors.Rows.Count > 0)
                {
                    List<EmailDTO> lstEmailDTO = new List<EmailDTO>();
                    for (int i = 0; i < dtDistributors.Rows.Count; i++)
                    {
                        if (replyJSON.ResponseType == 2 || replyJSON.ResponseType == 4)
                        {
                            // Plaintext is ERPCode|type|NOCSentDatetime|UniqueId; unlike the
                            // pending-mail token, spaces in the sent time are kept. A DBNull cell
                            // is not null, so ?. still calls ToString and yields an empty string.
                            zp = Encrypt(replyJSON.ERPCode + "|" + replyJSON.ResponseType.ToString() + "|" + dtDistributors.Rows[i]["NOCSentDatetime"]?.ToString() + "|" + dtDistributors.Rows[i]["UniqueId"]?.ToString(), true);
                        }
                        else
                        {
                            zp = Encrypt(replyJSON.ERPCode + "|" + replyJSON.ResponseType.ToString() + "|" + dtDistributors.Rows[i]["NOCSentDatetime"]?.ToString(), true);
                        }



                        if (replyJSON.ResponseType == 3)
                        {
                            // ExecuteScalar returns the Name of the first matching settings row;
                            // Convert.ToString turns a null result into an empty string.
                            using (OdbcConnection odbcConnection = new OdbcConnection(strConnectionString))
                            {
                                odbcConnection.Open();
                                using (OdbcCommand cmd = new OdbcCommand("select Name from settings where id ='SelsalixMISLoginURL'", odbcConnection))
                                {
                                    // Zero removes the command timeout.
                                    cmd.CommandTimeout = 0;
                                    URL = Convert.ToString(cmd.ExecuteScalar());
                                }
                            }
                        }
                        else
                        {
                            URL = (string)(configurationAppSettings.GetValue("NOCPortalURL", typeof(string)));
                            URL += zp;
                        }
                        string href = "<a href='" + URL + "'>Click here</a>";
                        // Both distributor-facing reply types share one template and fill it from
                        // row i.
                        if (replyJSON.ResponseType == 2 || replyJSON.ResponseType == 3)
                        {
                            mailBodyFormatPath = dtDistributors.Rows[i]["MailBodyFormatPath"].ToString() + "NOCDistributorReply.txt";
                            mailBody = File.ReadAllText(mailBodyFormatPath);
                            mailBody = mailBody.Replace("@Quarter", dtDistributors.Rows[i]["Quarter"].ToString())
                                .Replace("@Distributor", dtDistributors.Rows[i]["Distributor"].ToString())
                                .Replace("@ERPCode", replyJSON.ERPCode)
                                .Replace("@Table", href);
                            subject = "NOC Intimation_" + replyJSON.ERPCode + "_" + dtDistributors.Rows[i]["Distributor"].ToString() + "_" + Quater;

                            // The indexer yields DBNull rather than null for an empty cell, so the
                            // IsNullOrEmpty test on its text decides whether a CC is set.
                            if (dtDistributors.Rows[i]["MailCC"] != null && !string.IsNullOrEmpty(dtDistributors.Rows[i]["MailCC"].ToString()))
                            {
                                emailDTO = CreateEmailDTO(dtDistributors.Rows[i]["MailFrom"].ToString(), dtDistributors.Rows[i]["MailTo"].ToString(), dtDistributors.Rows[i]["MailCC"].ToString(), subject, mailBody);
                            }
                            else
                            {
                                emailDTO = CreateEmailDTO(dtDistributors.Rows[i]["MailFrom"].ToString(), dtDistributors.Rows[i]["MailTo"].ToString(), "", subject, mailBody);

                            }
                        }
                        else if (replyJSON.ResponseType == 4)
                        {
                            // @BusinessUnits and the subject's distributor come from row 0 on
                            // every pass, while the other fields use row i.
                            mailBodyFormatPath = dtDistributors.Rows[i]["MailBodyFormatPath"].ToString() + "NOCApproverReply.txt";
                            mailBody = File.ReadAllText(mailBodyFormatPath);
                            mailBody = mailBody.Replace("@Quarter", dtDistributors.Rows[i]["Quarter"].ToString())
                                .Replace("@BusinessUnits",
                                dtDistributors.Rows[0]["BusinessUnits"].ToString())
                                .Replace("@Table", href);
                            subject = "NOC Intimation_" + replyJSON.ERPCode + "_" + dtDistributors.Rows[0]["Distributor"].ToString() + "_" + Quater;
                            emailDTO = CreateEmailDTO(dtDistributors.Rows[i]["MailFrom"].ToString(), dtDistributors.Rows[i]["MailTo"].ToString(), "",
                                subject, mailBody);
                        }

                        lstEmailDTO.Add(emailDTO);
                    }
                    // One POST carries every row's mail; SendMail's result is not checked.
                    SendMail(lstEmailDTO, SelsalixWebAPIURL);
                }
                return true;
            }
            catch (Exception exc)
            {
                logger.GenericError("SendMailOnDistributorNOCSubmission", "", "SendMailOnDistributorNOCSubmission", exc);
                return false;
            }
        }

        /// <summary>
        /// Fills an EmailDTO with the given addresses and content plus fixed defaults: a TEXT body,
        /// NORMAL importance, and empty path, MailAs and attachment fields. ID and
        /// ScheduledDateTime come from the local clock. Errors are logged and rethrown.
        /// </summary>
        internal EmailDTO CreateEmailDTO(string mailFrom, string MailTo, string mailCC, string mailSubject, string mailBody)
        {
            try
            {
                EmailDTO emailDTO = new EmailDTO();
                emailDTO.MailFrom = mailFrom;
                emailDTO.MailTo = MailTo;
                emailDTO.MailCC = mailCC;
                emailDTO.MailSubject = mailSubject;
                emailDTO.MailBody = mailBody;
                emailDTO.ID = System.DateTime.Now.ToString("ddMMyyyyhhmmss");
                emailDTO.MailBodyFormat = "TEXT";
                emailDTO.MailImportance = "NORMAL";
                emailDTO.ScheduledDateTime = DateTime.Now.ToString("MMM-dd-yyyy hh:mm tt");
                emailDTO.SentOn = System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss");
                emailDTO.MailPath = "";
                emailDTO.MailAs = "";
                emailDTO.ZipAttachement = "";
                emailDTO.SentOn = "";
                return emailDTO;
            }
            catch (Exception exc)
            {
                logger.GenericError("CreateEmailDTO", "", "CreateEmailDTO", exc);
                throw;
            }
        }

        /// <summary>
        /// Runs a statement whose '?' markers are ODBC positional parameters, binding the params
        /// values in order; ODBC ignores the '?' names. A null value is sent as an empty string.
        /// Returns the first result table, or an empty DataTable when the statement yields none;
        /// errors are logged with the statement text and rethrown.
        /// </summary>
        internal DataTable GetData(string execStatement, params object[] parameters)
        {
            DataTable dataTable = new DataTable();
            DataSet ds = new DataSet();
            try
            {
                using (OdbcConnection odbcConnection = new OdbcConnection(strConnectionString))
                {
                    odbcConnection.Open();
                    logger.GenericError("after  odbcConnection.Open() : " + execStatement, "", "SendMailOnDistributorNOCSubmission", null);
                    using (OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter(execStatement, odbcConnection))
                    {
                        // Zero disables the timeout, so a slow procedure blocks the caller
                        // indefinitely.
                        odbcDataAdapter.SelectCommand.CommandTimeout = 0;
                        if (parameters != null)
                        {
                            foreach (object parameter in parameters)
                                odbcDataAdapter.SelectCommand.Parameters.AddWithValue("?", parameter ?? string.Empty);
                        }
                        odbcDataAdapter.Fill(ds);
                    }
                }

                // Statements that return no result set leave ds without tables, and the empty
                // DataTable created above is returned.
                if (ds != null && ds.Tables.Count > 0)
                    dataTable = ds.Tables[0];
                return dataTable;
            }
            catch (Exception exc)
            {
                logger.GenericError("Exec Stmt : " + execStatement, "", "GetData", exc);
                throw;
            }

        }

        /// <summary>
        /// Returns the last month and year of the quarter before today's, using the database
        /// server's clock: quarter 1 gives 'Dec-' with last year, and quarters 2 to 4 give 'Mar-',
        /// 'Jun-' or 'Sep-' with this year. On any error it logs and returns null.
        /// </summary>
        internal string GetQuaterFromDatabase()
        {
            string quaterName = null;
            string execStatement = "Select Case ";
            execStatement += " when DATEPART(QUARTER, GETDATE()) - 1 = 0 then 'Dec-' + cast((DATEPART(year, GETDATE()) - 1) as varchar) ";
            execStatement += " when DATEPART(QUARTER, GETDATE()) - 1 = 1 then 'Mar-' + cast(DATEPART(year, GETDATE()) as varchar)";
            execStatement += " when DATEPART(QUARTER, GETDATE()) - 1 = 2 then 'Jun-' + cast(DATEPART(year, GETDATE()) as varchar) ";
            execStatement += " when DATEPART(QUARTER, GETDATE()) - 1 = 3 then 'Sep-' + cast(DATEPART(year, GETDATE()) as varchar) else '0' end";


            using (OdbcConnection odbcConnection = new OdbcConnection(strConnectionString))
            {
                try
                {
                    odbcConnection.Open();

                    using (OdbcCommand cmd = new OdbcCommand(execStatement, odbcConnection))
                    {
                        var result = cmd.ExecuteScalar();
                        // ExecuteScalar returns null for no rows and DBNull for a null cell; both
                        // leave quaterName null.
                        if (result != null && result != DBNull.Value)
                        {
                            // Assign the string value to the variable
                            quaterName = result.ToString();
                        }
                    }
                }
                catch (Exception exc)
                {
                    logger.GenericError("Exec Stmt : " + execStatement, "", "GetQuaterFromDatabse", exc);
                }
            }
            return quaterName;
        }

        /// <summary>
        /// POSTs the list as one JSON array to sendMailAPI and reports whether the reply text after
        /// its first ':' contains 'successfully'. For example, the reply {"Status":"Sent
        /// successfully"} becomes "Sent successfully" in quotes after trimming '}' and counts as
        /// success. Any failure, including an HTTP error status raised by GetResponse, is logged
        /// and rethrown.
        /// </summary>
        internal bool SendMail(List<EmailDTO> lstEmailDTO, string sendMailAPI)
        {
            Boolean blnPendingXmlWriteStatus = false;
            string status = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sendMailAPI);
                request.Referer = sendMailAPI;
                request.ContentType = "application/json";
                request.Method = "POST";
                request.KeepAlive = true;

                // Newtonsoft writes each DTO as an object keyed by its property names.
                var json = JsonConvert.SerializeObject(lstEmailDTO as object);
                logger.GenericError("EmailDto" + json, "", "", null);

                // ASCII writes one byte per character, turning non-ASCII ones into '?', so the
                // character count matches the bytes sent.
                request.ContentLength = json.Length;
                using (Stream webStream = request.GetRequestStream())
                using (StreamWriter requestWriter = new StreamWriter(webStream, Encoding.ASCII))
                {
                    requestWriter.Write(json);
                }

                //Http Response from SendMail
                WebResponse webResponse = request.GetResponse();
                // A null response stream is replaced by Stream.Null, which reads as empty text.
                using (Stream webStream = webResponse.GetResponseStream() ?? Stream.Null)
                using (StreamReader responseReader = new StreamReader(webStream))
                {
                    var response = responseReader.ReadToEnd();
                    // If the reply has no ':', IndexOf gives -1 and the whole text is used.
                    status = response.Substring(response.IndexOf(':') + 1).Trim('}');
                    if (status.Contains("successfully"))
                    {
                        blnPendingXmlWriteStatus = true;

                        logger.GenericError("In SendMail : Pending xml write successfully ", "", "SendMail", null);
                    }
                }
                // False when the reply text lacks 'successfully'; no exception is raised for that
                // case.
                return blnPendingXmlWriteStatus;
            }

            catch (Exception exc)
            {
                logger.GenericError("In SendMail", " Error in Mail sending", "SendMail", exc);
                throw;
            }
        }

        #region Encryption
        /// <summary>
        /// Encrypt a string using dual encryption method. Return encrypted cipher Text
        /// </summary>
        /// <param name="toEncrypt">string to be encrypted</param>
        /// <param name="useHashing">use hashing? send to for extra secirity</param>
        /// <returns></returns>
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            string cipherString = string.Empty;
            byte[] keyArray;
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);


            AppSettingsReader configurationAppSettings = new AppSettingsReader();
            var SecurityKey = (string)(configurationAppSettings.GetValue("SecurityKey", typeof(string)));

            // With hashing, the key is the 16-byte MD5 of the SecurityKey setting, which TripleDES
            // accepts as a two-part key; without hashing, the raw UTF-8 bytes must themselves be a
            // valid TripleDES key length.
            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(SecurityKey));
                hashmd5.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(SecurityKey);

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            // ECB with PKCS7 padding uses no IV, so the same plaintext and key always give the
            // same token.
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            // Base64 output may contain '+', '/' and '=', which UrlEncode turns into %2B, %2F and
            // %3D so the token survives inside a link.
            string result = Convert.ToBase64String(resultArray, 0, resultArray.Length);
            cipherString = UrlEncode(result);
            return cipherString;
        }

        /// <summary>
        /// Decrypt a string using dual encryption method. Return a DeCrypted clear string
        /// </summary>
        /// <param name="cipherString">encrypted string</param>
        /// <param name="useHashing">Did you use hashing to encrypt this data? pass true is yes</param>
        /// <returns></returns>
        public static string Decrypt(string cipherString, bool useHashing)
        {
            // Reverses Encrypt: UnescapeDataString undoes the %XX encoding before Base64 decoding.
            // Both sides must read the same SecurityKey and use the same useHashing choice.
            cipherString = Uri.UnescapeDataString(cipherString);
            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            AppSettingsReader configurationAppSettings = new AppSettingsReader();
            var SecurityKey = (string)(configurationAppSettings.GetValue("SecurityKey", typeof(string)));

            if (useHashing)
            {
                //if hashing was used get the hash code with regards to your key
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(SecurityKey));
                hashmd5.Clear();
            }
            else
            {

                keyArray = UTF8Encoding.UTF8.GetBytes(SecurityKey);
            }

            //set the secret key for the tripleDES algorithm
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;
            //mode of operation. there are other 4 modes.
            //We choose ECB(Electronic code Book)

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            // PKCS7 padding is stripped here; a wrong key or altered text usually fails with a
            // CryptographicException.
            byte[] resultArray = cTransform.TransformFinalBlock
                (toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            //Return the clear decrypted  string in UTF8 format
            return UTF8Encoding.UTF8.GetString(resultArray);
        }

        /// <summary>
        /// Percent-encodes the reserved characters of a given string.
        /// </summary>
        /// <param name="value">String to encode.</param>
        /// <returns>Encoded string.</returns>
        public static string UrlEncode(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            var builder = new StringBuilder();

            foreach (char c in value)
            {
                // Characters outside the reserved set, including spaces and non-ASCII ones, pass
                // through unchanged; reserved ones become '%' plus two uppercase hex digits, so
                // '/' gives %2F.
                if (reservedCharacters.IndexOf(c) == -1)
                    builder.Append(c);
                else
                    builder.AppendFormat("%{0:X2}", (int)c);
            }
            return builder.ToString();
        }

        #endregion

    }
}
