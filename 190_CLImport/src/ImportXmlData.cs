/*
 * Reads and writes XML files that hold pending mail, SMS and telegram messages, sent mail,
 * favourite reports and their users, and SMS settings, turning each entry into or out of a nested
 * class of string properties. Most methods first ask getPath() for a folder name kept in a
 * database settings row and build a file path from it. They then load the whole file with
 * XmlDocument, read or change the child elements they need, and save the whole document back.
 * Readers return lists, inserts append one element and create the file with CreateXMLfile when it
 * is absent, and updates and deletes match entries on an id element. The telegram methods default
 * to a Documents folder beside the running executable instead of the database path, IniFile wraps
 * the Windows profile-string calls, and most methods catch exceptions, log them and return an
 * empty list or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
 
using System.Data.Odbc;

namespace CLImport
{
    /// <summary>
    /// Keeps no parsed XML between calls. Each method loads its file from disk, works on that copy
    /// and saves the whole document, so the last save of a file replaces whatever the file held
    /// before. The public fields pathstr and FileNamePathstr are overwritten by each call and only
    /// describe the most recent one.
    /// </summary>
    public class ImportXmlData
    {
        // pathstr is use to Indicate - Complete xml Path with XML Name
        public string pathstr = string.Empty;
        /// <summary>
        /// Full path of the file the last reader looked for, rebuilt by each reader from getPath()
        /// plus a file name. The update, insert and delete methods put their full path into pathstr
        /// instead.
        /// </summary>
        public string FileNamePathstr = string.Empty;
        public int MaxId = 0;
        /// <summary>
        /// Goes up by one for each FAVOURITEREPORT element that ReadToFavouriteReportXml visits and
        /// is never reset in this class. Reading a three-entry file twice on the same instance
        /// leaves it at 6.
        /// </summary>
        public int Counter = 0;

        /// <summary>
        /// connectionString and SqlConnectionString are reloaded from the appSettings keys
        /// ConnectionString and SqlConnectionString on every getPath() call. Only connectionString
        /// is used to open the ODBC connection.
        /// </summary>
        public string connectionString;
        public string SqlConnectionString;
        /// <summary>
        /// Set by getPath() on each call. It is null until getPath() first reaches the constructor
        /// line.
        /// </summary>
        OdbcConnection conn;
        /// <summary>
        /// Receives every caught exception and each missing-file notice. Each WriteToLog call
        /// passes a short label first and the detail second.
        /// </summary>
        TestMailImport logObj = new TestMailImport();

        /// <summary>
        /// Returns the folder name that most methods here build their file paths from, by reading
        /// the name column of the settings row whose id is SAPLMAILERPATH. On any failure the error
        /// is logged and an empty string comes back. Failures include a missing config key, a
        /// connection error, or no matching row, where ExecuteScalar returns null and ToString
        /// throws. Callers then concatenate only the file name, and File.Exists resolves such a
        /// relative name against the current working directory.
        /// </summary>
        public string getPath()
        {
            // Starts as an empty string rather than null, so a failed lookup still lets every
            // caller concatenate a file name without a null check.
            string pathxml = "";
            try
            {
                // A missing key gives null. A null connection string makes Open fail with an
                // exception that the catch below logs.
                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

                // The new connection replaces the conn field on each call and is closed before
                // getPath() returns; every reader, update and insert below calls it once or more.
                conn = new OdbcConnection(connectionString);
                conn.Open();
                OdbcCommand cmd1 = new OdbcCommand();
                cmd1.CommandText = "select name from settings where id='SAPLMAILERPATH'";
                cmd1.Connection = conn;
                // ExecuteScalar returns the first column of the first row only, so extra rows with
                // the same id are ignored. A DBNull value would become an empty string through
                // ToString.
                pathxml = cmd1.ExecuteScalar().ToString();
            }
            catch (Exception ex)
            {
                logObj.WriteToLog("Exception(getPath()):", ex.ToString());
            }
            finally
            {
                // Closes the connection whether or not the query succeeded. The null check covers
                // the first call, when the constructor may have thrown before conn was ever set.
                if (conn != null)
                    conn.Close();
            }
            return pathxml;
        }
        //All Function  of FavouriteReport

        public List<FavouriteReport> ReadToFavouriteReportXml()
        {
            // Builds one FavouriteReport per FAVOURITEREPORT element directly under a
            // DocumentElement root in getPath() + FavouriteReport.xml. An empty child element
            // leaves its property null, except CriteriaControlValue, which becomes string.Empty. A
            // missing file is logged and gives an empty list. Any error while parsing is logged,
            // and the entries read before it are still returned; one such error is an absent child
            // element, where SelectSingleNode returns null and InnerText throws.
            List<FavouriteReport> FavouriteReportTelegram = new List<FavouriteReport>();
            FavouriteReport CXMLTeleSMs = new FavouriteReport();

            try
            {

                // The file name is appended with no separator, so the stored folder has to end in
                // a backslash. A stored value of Data\ gives Data\FavouriteReport.xml, while Data
                // gives DataFavouriteReport.xml.
                pathstr = getPath();
                FileNamePathstr = pathstr + "FavouriteReport.xml";

                // A missing file is not treated as an error. It is logged and the empty list is
                // returned, the same result as a file with no entries.
                if (!File.Exists(FileNamePathstr))
                {
                    logObj.WriteToLog("ReadToFavouriteReportXml()", "FavouriteReport.xml does not exists at given path");
                }
                else
                {
                    // The whole file is parsed into memory. A malformed document makes Load throw,
                    // and the catch below returns the still-empty list.
                    XmlDocument doc = new XmlDocument();
                    doc.Load(FileNamePathstr);

                    // Matches only FAVOURITEREPORT elements that are direct children of a root
                    // named DocumentElement. A root with another name, or entries nested deeper,
                    // yield an empty list without any error.
                    XmlNodeList FavouriteReportlist = doc.SelectNodes("/DocumentElement/FAVOURITEREPORT");


                    // Nodes come back in document order, so the list follows the order in which
                    // the inserts appended entries.
                    foreach (XmlNode nde in FavouriteReportlist)
                    {

                        FavouriteReport CFavouriteReport = new FavouriteReport();

                        Counter = Counter + 1;
                        // Id is copied even when empty, unlike the optional fields below. If the
                        // Id element is absent, this lookup throws and ends the whole read.
                        CFavouriteReport.Id = nde.SelectSingleNode("Id").InnerText;

                        // Each optional field is tested and then read again with a second lookup.
                        // An empty element keeps the property at its default of null, so callers
                        // see null for "not set".
                        if (nde.SelectSingleNode("ControlId").InnerText != "")
                        {
                            CFavouriteReport.ControlId = nde.SelectSingleNode("ControlId").InnerText;
                        }

                        if (nde.SelectSingleNode("UserId").InnerText != "")
                        {
                            CFavouriteReport.UserId = nde.SelectSingleNode("UserId").InnerText;
                        }

                        if (nde.SelectSingleNode("ReportTitle").InnerText != "")
                        {
                            CFavouriteReport.ReportTitle = nde.SelectSingleNode("ReportTitle").InnerText;
                        }

                        if (nde.SelectSingleNode("Criteria").InnerText != "")
                        {
                            CFavouriteReport.Criteria = nde.SelectSingleNode("Criteria").InnerText;
                        }

                        if (nde.SelectSingleNode("Format").InnerText != "")
                        {
                            CFavouriteReport.Format = nde.SelectSingleNode("Format").InnerText;
                        }

                        if (nde.SelectSingleNode("Action").InnerText != "")
                        {
                            CFavouriteReport.Action = nde.SelectSingleNode("Action").InnerText;
                        }

                        if (nde.SelectSingleNode("Frequency").InnerText != "")
                        {
                            CFavouriteReport.Frequency = nde.SelectSingleNode("Frequency").InnerText;
                        }

                        if (nde.SelectSingleNode("ExecutedOn").InnerText != "")
                        {
                            CFavouriteReport.ExecutedOn = nde.SelectSingleNode("ExecutedOn").InnerText;
                        }

                        if (nde.SelectSingleNode("Executeperuser").InnerText != "")
                        {
                            CFavouriteReport.ExecutePerUser = nde.SelectSingleNode("Executeperuser").InnerText;
                        }

                        if (nde.SelectSingleNode("IsCompanyDashboard").InnerText != "")
                        {
                            CFavouriteReport.IsCompanyDashboard = nde.SelectSingleNode("IsCompanyDashboard").InnerText;
                        }

                        if (nde.SelectSingleNode("SendMailAs").InnerText != "")
                        {
                            CFavouriteReport.SendMailAs = nde.SelectSingleNode("SendMailAs").InnerText;
                        }

                        if (nde.SelectSingleNode("DayFrequency").InnerText != "")
                        {
                            CFavouriteReport.DayFrequency = nde.SelectSingleNode("DayFrequency").InnerText;
                        }

                        if (nde.SelectSingleNode("SendAt").InnerText != "")
                        {
                            CFavouriteReport.SendAt = nde.SelectSingleNode("SendAt").InnerText;
                        }

                        if (nde.SelectSingleNode("TimeFrequency").InnerText != "")
                        {
                            CFavouriteReport.TimeFrequency = nde.SelectSingleNode("TimeFrequency").InnerText;
                        }

                        if (nde.SelectSingleNode("StartEndTime").InnerText != "")
                        {
                            CFavouriteReport.StartEndTime = nde.SelectSingleNode("StartEndTime").InnerText;
                        }
                        // The one field forced to string.Empty instead of null, so callers can use
                        // it without a null check. Text made only of spaces is not empty and is
                        // kept as it is.
                        if(nde.SelectSingleNode("CriteriaControlValue").InnerText != "")
                        {
                            CFavouriteReport.CriteriaControlValue = nde.SelectSingleNode("CriteriaControlValue").InnerText;
                        }
                        else
                        {
                            CFavouriteReport.CriteriaControlValue = string.Empty;
                        }

                        // The object is added only after all its fields are read. An exception
                        // midway drops that entry but keeps the earlier ones.
                        FavouriteReportTelegram.Add(CFavouriteReport);
                    }
                }
            }
            catch (Exception e)
            {
                logObj.WriteToLog("Exception(ReadToPendingXml):", e.ToString());
                return FavouriteReportTelegram;
            }

            return FavouriteReportTelegram;
        }

        ////// All Funcion MailSent.xml
        ///Read  MailSent.xml File 
        public List<MailSent> ReadToMailSentXml()
        {
            // Reads Mail elements that sit under a root also named Mail in getPath() +
            // MailSent.xml, the layout insertXmlNodeMailSent creates. The MailFrom element fills
            // the MailFor property, and empty elements leave their properties null. Only ID
            // through MailAttachmentsPath are read, so MailBody, MailAs, SentOn and ZipAttachement
            // stay null in the returned objects even though the insert writes them.
            List<MailSent> CXMLMailSENTEMail = new List<MailSent>();
            try
            {
                pathstr = getPath();
                FileNamePathstr = pathstr + "MailSent.xml";

                if (!File.Exists(FileNamePathstr))
                {
                    logObj.WriteToLog("ReadToMailSentXml()", "MailSent.xml does not exists at given path");
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(pathstr + "\\MailSent.xml");
                    // Selects second-level Mail elements only, so the root, though also named
                    // Mail, is never returned as an entry itself.
                    XmlNodeList mailSentlist = doc.SelectNodes("/Mail/Mail");

                    foreach (XmlNode nde in mailSentlist)
                    {
                        MailSent CMiailsentemail = new MailSent();
                        // ID is required. A Mail entry without an ID element throws here, ends the
                        // loop, and the error is logged below.
                        CMiailsentemail.ID = nde.SelectSingleNode("ID").InnerText;
                        if (nde.SelectSingleNode("ScheduledDateTime").InnerText != "")
                        {
                            CMiailsentemail.ScheduledDateTime = nde.SelectSingleNode("ScheduledDateTime").InnerText;
                        }

                        if (nde.SelectSingleNode("MailFrom").InnerText != "")
                        {
                            CMiailsentemail.MailFor = nde.SelectSingleNode("MailFrom").InnerText;
                        }

                        if (nde.SelectSingleNode("MailTo").InnerText != "")
                        {
                            CMiailsentemail.MailTo = nde.SelectSingleNode("MailTo").InnerText;
                        }

                        if (nde.SelectSingleNode("MailCC").InnerText != "")
                        {
                            CMiailsentemail.MailCC = nde.SelectSingleNode("MailCC").InnerText;
                        }

                        if (nde.SelectSingleNode("MailBCC").InnerText != "")
                        {
                            CMiailsentemail.MailBCC = nde.SelectSingleNode("MailBCC").InnerText;
                        }

                        if (nde.SelectSingleNode("MailBodyFormat").InnerText != "")
                        {
                            CMiailsentemail.MailBodyFormat = nde.SelectSingleNode("MailBodyFormat").InnerText;
                        }

                        if (nde.SelectSingleNode("MailImportance").InnerText != "")
                        {
                            CMiailsentemail.MailImportance = nde.SelectSingleNode("MailImportance").InnerText;
                        }

                        if (nde.SelectSingleNode("MailSubjet").InnerText != "")
                        {
                            CMiailsentemail.MailSubjet = nde.SelectSingleNode("MailSubjet").InnerText;
                        }

                        if (nde.SelectSingleNode("MailAttachmentsPath").InnerText != "")
                        {
                            CMiailsentemail.MailAttachmentsPath = nde.SelectSingleNode("MailAttachmentsPath").InnerText;
                        }
                        CXMLMailSENTEMail.Add(CMiailsentemail);
                    }
                }
            }
            catch (Exception e)
            {
                logObj.WriteToLog("Exception(ReadToMailSentXml):", e.ToString());
            }
            return CXMLMailSENTEMail;
        }

        //////ALL Funcion  PendingTelegram 

        public List<PenddingTelegram> ReadToPendingTelegram()
        {
            // Locates the file from the running executable instead of getPath().
            // MainModule.FileName is the full path of the exe and GetDirectoryName strips the file
            // name, so an exe in a folder App reads App\Documents\PendingTelegram.xml.
            string MyExePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string OutputPath = Path.GetDirectoryName(MyExePath);
            List<PenddingTelegram> CXMLTeleSMs = new List<PenddingTelegram>();
            try
            {
                // The existence check and the load use the same concatenated path. The Documents
                // folder is never created here.
                if (File.Exists(OutputPath + @"\Documents\PendingTelegram.xml"))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(OutputPath + @"\Documents\PendingTelegram.xml");
                    // Entries are TELEGRAM elements under a PendingTelegram root, the names
                    // insertteleXmlNode writes. Every field here, TelegramID included, is
                    // optional: empty elements leave null, but an absent element still throws.
                    XmlNodeList pendingteleglist = doc.SelectNodes("/PendingTelegram/TELEGRAM");

                    foreach (XmlNode nde in pendingteleglist)
                    {
                        PenddingTelegram CXMLTele = new PenddingTelegram();
                        // An entry with an empty TelegramID yields an object whose TelegramID is
                        // null. updateTELEXmlNode and deleteTeleNode compare element text, which
                        // is never null, against it, so such an object matches no entry.
                        if (nde.SelectSingleNode("TelegramID").InnerText != "")
                        {
                            CXMLTele.TelegramID = nde.SelectSingleNode("TelegramID").InnerText;
                        }

                        if (nde.SelectSingleNode("MOBILE").InnerText != "")
                        {
                            CXMLTele.MOBILE = nde.SelectSingleNode("MOBILE").InnerText;
                        }

                        if (nde.SelectSingleNode("MESSAGE").InnerText != "")
                        {
                            CXMLTele.MESSAGE = nde.SelectSingleNode("MESSAGE").InnerText;
                        }

                        if (nde.SelectSingleNode("FLAG").InnerText != "")
                        {
                            CXMLTele.FLAG = nde.SelectSingleNode("FLAG").InnerText;
                        }
                        if (nde.SelectSingleNode("DATE").InnerText != "")
                        {
                            CXMLTele.DATE = nde.SelectSingleNode("DATE").InnerText;
                        }
                        if (nde.SelectSingleNode("SCHEDULERDATE").InnerText != "")
                        {
                            CXMLTele.SCHEDULERDATE = nde.SelectSingleNode("SCHEDULERDATE").InnerText;
                        }
                        if (nde.SelectSingleNode("PENDINGFLAG").InnerText != "")
                        {
                            CXMLTele.PENDINGFLAG = nde.SelectSingleNode("PENDINGFLAG").InnerText;
                        }
                        if (nde.SelectSingleNode("EXPIRYDATE").InnerText != "")
                        {
                            CXMLTele.EXPIRYDATE = nde.SelectSingleNode("EXPIRYDATE").InnerText;
                        }
                        if (nde.SelectSingleNode("TOKENID").InnerText != "")
                        {
                            CXMLTele.TOKENID = nde.SelectSingleNode("TOKENID").InnerText;
                        }
                        if (nde.SelectSingleNode("CHATID").InnerText != "")
                        {
                            CXMLTele.CHATID = nde.SelectSingleNode("CHATID").InnerText;
                        }

                        CXMLTeleSMs.Add(CXMLTele);
                    }
                }
                else
                {
                    // A missing file is logged as an info line, with no exception, and the empty
                    // list is returned.
                    logObj.WriteToLog("Info:- PendingTelegram.xml not exists", "");
                }
            }
            catch (Exception e)
            {
                logObj.WriteToLog("Exception(ReadToPendingTeleGram):", e.ToString());
            }
            return CXMLTeleSMs;
        }

        //// All Function PendingMail

        /// <summary>
        /// Use to get DataWhich are PendingtoEmailTo
        /// </summary>
        /// <returns></returns>
        public List<PenddingXml> ReadToPendingMailXml()
        {
            // Reads Mail elements under a DocumentElement root from getPath() +
            // PendingMail\PendingMail.xml, filling MailForm from the MailFrom element. MailBody,
            // MailAs, SentOn and ZipAttachement are not read and stay null. Passing a returned
            // object straight to updateXmlNodePendingMai therefore writes those null values into
            // the four matching elements of the stored entry.
            List<PenddingXml> CXMLPendingMail = new List<PenddingXml>();
            PenddingXml CXMLPendingMail1 = new PenddingXml();

            try
            {
                pathstr = getPath();
                // The subfolder and file name are appended without a leading separator, so the
                // stored folder needs a trailing backslash for the result to land inside it.
                FileNamePathstr = pathstr + "PendingMail\\PendingMail.xml";

                if (!File.Exists(FileNamePathstr))
                {
                    logObj.WriteToLog("ReadToPendingMailXml()", "PendingMail.xml does not exists at given path");
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(FileNamePathstr);

                    // The root here is DocumentElement. The files written by
                    // insertXmlNodePendingMail use a PendingMail root and a different file name,
                    // so this query does not read them as they are.
                    XmlNodeList pendingmailslist = doc.SelectNodes("/DocumentElement/Mail");


                    foreach (XmlNode nde in pendingmailslist)
                    {
                        PenddingXml CPendingXml = new PenddingXml();

                        // ID is read unconditionally. The fields after it follow the
                        // null-when-empty rule.
                        CPendingXml.ID = nde.SelectSingleNode("ID").InnerText;
                        if (nde.SelectSingleNode("ScheduledDateTime").InnerText != "")
                        {
                            CPendingXml.ScheduledDateTime = nde.SelectSingleNode("ScheduledDateTime").InnerText;
                        }

                        if (nde.SelectSingleNode("MailFrom").InnerText != "")
                        {
                            CPendingXml.MailForm = nde.SelectSingleNode("MailFrom").InnerText;
                        }

                        if (nde.SelectSingleNode("MailTo").InnerText != "")
                        {
                            CPendingXml.MailTo = nde.SelectSingleNode("MailTo").InnerText;
                        }

                        if (nde.SelectSingleNode("MailCC").InnerText != "")
                        {
                            CPendingXml.MailCC = nde.SelectSingleNode("MailCC").InnerText;
                        }

                        if (nde.SelectSingleNode("MailBCC").InnerText != "")
                        {
                            CPendingXml.MailBCC = nde.SelectSingleNode("MailBCC").InnerText;
                        }

                        if (nde.SelectSingleNode("MailBodyFormat").InnerText != "")
                        {
                            CPendingXml.MailBodyFormat = nde.SelectSingleNode("MailBodyFormat").InnerText;
                        }

                        if (nde.SelectSingleNode("MailImportance").InnerText != "")
                        {
                            CPendingXml.MailImportance = nde.SelectSingleNode("MailImportance").InnerText;
                        }

                        if (nde.SelectSingleNode("MailSubjet").InnerText != "")
                        {
                            CPendingXml.MailSubjet = nde.SelectSingleNode("MailSubjet").InnerText;
                        }
                        
                        if (nde.SelectSingleNode("MailAttachmentsPath").InnerText != "")
                        {
                            CPendingXml.MailAttachmentsPath = nde.SelectSingleNode("MailAttachmentsPath").InnerText;
                        }

                        CXMLPendingMail.Add(CPendingXml);
                    }
                }
            }
            catch (Exception e)
            {
                logObj.WriteToLog("Exception(ReadToPendingMailXml):", e.ToString());
                return CXMLPendingMail;
            }
            return CXMLPendingMail;
        }


        /// <summary>
        /// ALL Funcion PendingSMS.xml
        /// </summary>
        /// <returns></returns>
        public List<PenddingSMSXml> ReadToPendingSMSXml()
        {
            // Reads SMS elements under a PendingSMS root from getPath() + \PendingSMS.xml, the
            // layout insertXmlNodePendingSMS creates when called with an empty path. SMSID is
            // copied as it is, and the other seven fields stay null when their element is empty. A
            // missing file is logged and gives an empty list; a parse error or an absent child is
            // logged and returns the entries read so far.
            List<PenddingSMSXml> CXMLPendingSMS = new List<PenddingSMSXml>();
            PenddingSMSXml CXMLPendingSMS1 = new PenddingSMSXml();

            try
            {
                pathstr = getPath();
                // Here a backslash is inserted before the name, so a stored folder of Data gives
                // Data\PendingSMS.xml. The FavouriteReport readers instead rely on a trailing
                // backslash in the stored value.
                FileNamePathstr = pathstr + "\\PendingSMS.xml";

                if (!File.Exists(FileNamePathstr))
                {
                    logObj.WriteToLog("ReadToPendingSMSXml()", "PenddingSMSXml.xml does not exists at given path");
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(FileNamePathstr);

                    XmlNodeList pendingmailslist = doc.SelectNodes("/PendingSMS/SMS");


                    foreach (XmlNode nde in pendingmailslist)
                    {
                        PenddingSMSXml CPendingSMS = new PenddingSMSXml();

                        // SMSID is copied even when empty. An absent SMSID element throws and ends
                        // the read.
                        CPendingSMS.SMSID = nde.SelectSingleNode("SMSID").InnerText;
                        if (nde.SelectSingleNode("MOBILE").InnerText != "")
                        {
                            CPendingSMS.MOBILE = nde.SelectSingleNode("MOBILE").InnerText;
                        }

                        if (nde.SelectSingleNode("MSG").InnerText != "")
                        {
                            CPendingSMS.MSG = nde.SelectSingleNode("MSG").InnerText;
                        }

                        if (nde.SelectSingleNode("FLAG").InnerText != "")
                        {
                            CPendingSMS.FLAG = nde.SelectSingleNode("FLAG").InnerText;
                        }

                        if (nde.SelectSingleNode("DATE").InnerText != "")
                        {
                            CPendingSMS.DATE = nde.SelectSingleNode("DATE").InnerText;
                        }

                        if (nde.SelectSingleNode("SCHEDULERDATE").InnerText != "")
                        {
                            CPendingSMS.SCHEDULERDATE = nde.SelectSingleNode("SCHEDULERDATE").InnerText;
                        }

                        if (nde.SelectSingleNode("PENDINGFLAG").InnerText != "")
                        {
                            CPendingSMS.PENDINGFLAG = nde.SelectSingleNode("PENDINGFLAG").InnerText;
                        }

                        if (nde.SelectSingleNode("EXPIRYDATE").InnerText != "")
                        {
                            CPendingSMS.EXPIRYDATE = nde.SelectSingleNode("EXPIRYDATE").InnerText;
                        }

                        CXMLPendingSMS.Add(CPendingSMS);
                    }
                }
            }
            catch (Exception e)
            {
                logObj.WriteToLog("Exception(ReadToPendingSMSXml):", e.ToString());
                return CXMLPendingSMS;
            }

            return CXMLPendingSMS;
        }





        //FavouriteReportUsers.xml

        public List<FavouriteReportUsers> ReadToFavouriteReportUsersXml()
        {

            // Reads FAVOURITEREPORTUSERS elements under a DocumentElement root from getPath() +
            // FavouriteReportUsers.xml, the layout insertXmlNodeFavouriteReportUsers writes. All
            // values stay strings, so DisplayOrder is neither parsed nor used for sorting, and
            // entries come back in file order.
            List<FavouriteReportUsers> FavouriteReportTelegram = new List<FavouriteReportUsers>();
            try
            {
                pathstr = getPath();
                FileNamePathstr = pathstr + "FavouriteReportUsers.xml";

                if (!File.Exists(FileNamePathstr))
                {
                    logObj.WriteToLog("ReadToFavouriteReportUsersXml()", "FavouriteReportUsers.xml does not exists at given path");
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(FileNamePathstr);

                    XmlNodeList FavouriteReportlist = doc.SelectNodes("/DocumentElement/FAVOURITEREPORTUSERS");


                    foreach (XmlNode nde in FavouriteReportlist)
                    {

                        FavouriteReportUsers CFavouriteReport = new FavouriteReportUsers();

                        // UserId is copied even when empty. FavouriteId, IsDashboard, GraphType,
                        // IsPreProcessed and DisplayOrder below stay null when their element is
                        // empty.
                        CFavouriteReport.UserId = nde.SelectSingleNode("UserId").InnerText;
                        
                        if (nde.SelectSingleNode("FavouriteId").InnerText != "")
                        {
                            CFavouriteReport.FavouriteId = nde.SelectSingleNode("FavouriteId").InnerText;
                        }

                        if (nde.SelectSingleNode("IsDashboard").InnerText != "")
                        {
                            CFavouriteReport.IsDashboard = nde.SelectSingleNode("IsDashboard").InnerText;
                        }

                        if (nde.SelectSingleNode("GraphType").InnerText != "")
                        {
                            CFavouriteReport.GraphType = nde.SelectSingleNode("GraphType").InnerText;
                        }

                        if (nde.SelectSingleNode("IsPreProcessed").InnerText != "")
                        {
                            CFavouriteReport.IsPreProcessed = nde.SelectSingleNode("IsPreProcessed").InnerText;
                        }

                        if (nde.SelectSingleNode("DisplayOrder").InnerText != "")
                        {
                            CFavouriteReport.DisplayOrder = nde.SelectSingleNode("DisplayOrder").InnerText;
                        }
                       
                        FavouriteReportTelegram.Add(CFavouriteReport);
                    }
                }
            }
            catch (Exception e)
            {
                logObj.WriteToLog("Exception(ReadToFavouriteReportUsersXml):", e.ToString());
            }
            return FavouriteReportTelegram;
        }


        public List<SmSSetting> ReadTosettings()
        {
            // Reads the settings from getPath() + Settings.xml. The query /Setting matches the
            // document root only when the root is named Setting, and a document has a single root,
            // so the list holds at most one SmSSetting; any other root name gives an empty list.
            // The seven children SUserName through Websites are read from that root, empty ones
            // staying null. An absent child throws, is logged, and an empty list is returned.
            List<SmSSetting> CXMLTeleSMs = new List<SmSSetting>();

            try
            {
                pathstr = getPath();
                FileNamePathstr = pathstr + "Settings.xml";

                if (!File.Exists(FileNamePathstr))
                {
                    logObj.WriteToLog("ReadTosettings()", "MailSent.xml does not exists at given path");
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(FileNamePathstr);
                    XmlNodeList settinglist = doc.SelectNodes("/Setting");

                    foreach (XmlNode nde in settinglist)
                    {
                        SmSSetting CSmSSetting = new SmSSetting();
                        if (nde.SelectSingleNode("SUserName").InnerText != "")
                        {
                            CSmSSetting.SUserName = nde.SelectSingleNode("SUserName").InnerText;
                        }

                        if (nde.SelectSingleNode("Url").InnerText != "")
                        {
                            CSmSSetting.Url = nde.SelectSingleNode("Url").InnerText;
                        }

                        if (nde.SelectSingleNode("UrlPassword").InnerText != "")
                        {
                            CSmSSetting.UrlPassword = nde.SelectSingleNode("UrlPassword").InnerText;
                        }

                        if (nde.SelectSingleNode("MsgSendReport").InnerText != "")
                        {
                            CSmSSetting.MsgSendReport = nde.SelectSingleNode("MsgSendReport").InnerText;
                        }

                        if (nde.SelectSingleNode("SUserPassword").InnerText != "")
                        {
                            CSmSSetting.SUserPassword = nde.SelectSingleNode("SUserPassword").InnerText;
                        }

                        if (nde.SelectSingleNode("UrlUserName").InnerText != "")
                        {
                            CSmSSetting.UrlUserName = nde.SelectSingleNode("UrlUserName").InnerText;
                        }

                        if (nde.SelectSingleNode("Websites").InnerText != "")
                        {
                            CSmSSetting.Websites = nde.SelectSingleNode("Websites").InnerText;
                        }
                        CXMLTeleSMs.Add(CSmSSetting);
                    }
                }
            }
            catch (Exception e)
            {
                logObj.WriteToLog("Exception(ReadTosettings):", e.ToString());
            }
            return CXMLTeleSMs;
        }




        //UPDATE FUNCTION



        public bool updateXmlNodeFavouriteReport(string path, FavouriteReport UpdateElement)
        {

            // Finds every FAVOURITEREPORT entry whose Id text equals UpdateElement.Id and copies
            // each non-empty property onto it, so null or empty properties keep the stored value.
            // The file is getPath() + FavouriteReport.xml and is saved once per matching entry.
            // Returns true when at least one entry matched and was saved. Returns false when none
            // matched, when the file is missing, or when an exception stopped the method before
            // any save.
            pathstr = getPath();
            pathstr = pathstr + "FavouriteReport.xml";

            bool update = false;
            // The existence check comes before any parsing. A missing file is logged in the else
            // branch and false is returned.
            if (File.Exists(pathstr))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(pathstr);
                    // Only direct FAVOURITEREPORT children of a DocumentElement root are
                    // candidates, the same set the reader returns.
                    XmlNodeList nodes = doc.SelectNodes("/DocumentElement/FAVOURITEREPORT");

                    foreach (XmlElement emp in nodes)
                    {
                        // The comparison is an exact, case-sensitive string match, so an Id of 7
                        // does not match a stored 07. A null UpdateElement.Id matches nothing,
                        // because InnerText is never null.
                        if (emp.SelectSingleNode("Id").InnerText == UpdateElement.Id)
                        {
                            emp.SelectSingleNode("Id").InnerText = UpdateElement.Id;
                            // Every field follows this rule: a null or empty value means "keep
                            // what is stored". Only StartEndTime, handled below, can be cleared
                            // through this method.
                            if (!string.IsNullOrEmpty(UpdateElement.ControlId))
                            {
                                emp.SelectSingleNode("ControlId").InnerText = UpdateElement.ControlId;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.UserId))
                            {
                                emp.SelectSingleNode("UserId").InnerText = UpdateElement.UserId;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.ReportTitle))
                            {
                                emp.SelectSingleNode("ReportTitle").InnerText = UpdateElement.ReportTitle;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.Criteria))
                            {
                                emp.SelectSingleNode("Criteria").InnerText = UpdateElement.Criteria;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.Format))
                            {
                                emp.SelectSingleNode("Format").InnerText = UpdateElement.Format;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.Action))
                            {
                                emp.SelectSingleNode("Action").InnerText = UpdateElement.Action;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.Frequency))
                            {
                                emp.SelectSingleNode("Frequency").InnerText = UpdateElement.Frequency;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.ExecutedOn))
                            {
                                emp.SelectSingleNode("ExecutedOn").InnerText = UpdateElement.ExecutedOn;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.ExecutePerUser))
                            {
                                emp.SelectSingleNode("Executeperuser").InnerText = UpdateElement.ExecutePerUser;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.IsCompanyDashboard))
                            {
                                emp.SelectSingleNode("IsCompanyDashboard").InnerText = UpdateElement.IsCompanyDashboard;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.SendMailAs))
                            {
                                emp.SelectSingleNode("SendMailAs").InnerText = UpdateElement.SendMailAs;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.DayFrequency))
                            {
                                emp.SelectSingleNode("DayFrequency").InnerText = UpdateElement.DayFrequency;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.SendAt))
                            {
                                emp.SelectSingleNode("SendAt").InnerText = UpdateElement.SendAt;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.TimeFrequency))
                            {
                                emp.SelectSingleNode("TimeFrequency").InnerText = UpdateElement.TimeFrequency;
                            }
                            // StartEndTime depends on SendAt. When SendAt is non-empty and
                            // converts to 0, StartEndTime is written whatever its value, so an
                            // empty one clears the stored text. For any other number, StartEndTime
                            // is written only when non-empty, and when SendAt is empty it is never
                            // touched. Example: SendAt 0 with StartEndTime empty clears it, while
                            // SendAt 2 with StartEndTime empty keeps the old text.
                            if (!string.IsNullOrEmpty(UpdateElement.SendAt))
                            {
                                // Convert.ToInt32 throws FormatException on text that is not an
                                // integer and OverflowException beyond the int range. Either way
                                // this entry's changes are not saved, the error is logged, and
                                // update keeps whatever earlier matches set.
                                if (Convert.ToInt32(UpdateElement.SendAt) == 0)
                                {
                                    emp.SelectSingleNode("StartEndTime").InnerText = UpdateElement.StartEndTime;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(UpdateElement.StartEndTime))
                                    {
                                        emp.SelectSingleNode("StartEndTime").InnerText = UpdateElement.StartEndTime;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(UpdateElement.CriteriaControlValue))
                            {
                                emp.SelectSingleNode("CriteriaControlValue").InnerText = UpdateElement.CriteriaControlValue;
                            }
                            // Saving inside the loop writes the whole document after each match.
                            // If two entries share the Id, the file is written twice and both
                            // entries receive the same values.
                            doc.Save(pathstr);
                            update = true;
                        }
                    }
                    
                }
                catch (Exception e)
                {
                    logObj.WriteToLog("Exception(updateXmlNodeFavouriteReport()):", e.ToString());
                }
            }
            else
            {
                logObj.WriteToLog("updateXmlNodeFavouriteReport()", "FavouriteReport.xml does not exists at given path");
            }

            return update;
        }


        /// <summary>
        /// Use to Update FavouriteReportUsers
        /// </summary>
        /// <param name="path">FavouriteReportUsers.xml</param>
        /// <param name="updateelement"></param>
        /// <returns></returns>
        public bool UpdateXmlNodeFavouriteReportUsers(string path, FavouriteReportUsers UpdateElement)
        {
            // Matches FAVOURITEREPORTUSERS entries by FavouriteId text and overwrites all six
            // child elements with the object's values, nulls and empty strings included, unlike
            // the FavouriteReport update. If several entries share the FavouriteId, each one
            // receives the same UserId and other values. The file is saved per match, and true is
            // returned once any match is saved.
            pathstr = getPath();
            pathstr = pathstr + "FavouriteReportUsers.xml";

            bool update = false;
            if (File.Exists(pathstr))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(pathstr);
                    XmlNodeList nodes = doc.SelectNodes("/DocumentElement/FAVOURITEREPORTUSERS");

                    foreach (XmlElement emp in nodes)
                    {
                        if (emp.SelectSingleNode("FavouriteId").InnerText == UpdateElement.FavouriteId)
                        {
                            // All six elements must exist in the matched entry. If one is absent,
                            // SelectSingleNode returns null and the assignment throws, so this
                            // entry is not saved and the entries after it are not visited.
                            emp.SelectSingleNode("FavouriteId").InnerText = UpdateElement.FavouriteId;
                            emp.SelectSingleNode("UserId").InnerText = UpdateElement.UserId;
                            emp.SelectSingleNode("IsDashboard").InnerText = UpdateElement.IsDashboard;
                            emp.SelectSingleNode("GraphType").InnerText = UpdateElement.GraphType;
                            emp.SelectSingleNode("IsPreProcessed").InnerText = UpdateElement.IsPreProcessed;
                            emp.SelectSingleNode("DisplayOrder").InnerText = UpdateElement.DisplayOrder;
                            doc.Save(pathstr);
                            update = true;
                        }
                    }
                }
                catch (Exception err)
                {
                    logObj.WriteToLog("Exception(UpdateXmlNodeFavouriteReportUsers()):", err.ToString());
                }
            }
            else
            {
                logObj.WriteToLog("UpdateXmlNodeFavouriteReportUsers()", "FavouriteReportUsers.xml does not exists at given path");
            }
            return update;
        }


        public bool updateXmlNodePendingMai(string path, PenddingXml UpdateElement)
        {
            // Rewrites every Mail entry in getPath() + \PendingMail\PendingMail.xml whose ID text
            // equals UpdateElement.ID, replacing all fourteen elements from ID to ZipAttachement,
            // nulls included. MailFrom takes the MailForm property. The stored entry must already
            // have MailBody, MailAs, SentOn and ZipAttachement elements; otherwise the assignment
            // throws, that entry is not saved, and the error is logged.
            pathstr = getPath();
            pathstr = pathstr + "\\PendingMail\\PendingMail.xml";

            bool update = false;
            if (File.Exists(pathstr))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(pathstr);
                    XmlNodeList nodes = doc.SelectNodes("/DocumentElement/Mail");

                    foreach (XmlElement emp in nodes)
                    {
                        if (emp.SelectSingleNode("ID").InnerText == UpdateElement.ID)
                        {
                            emp.SelectSingleNode("ID").InnerText = UpdateElement.ID;
                            emp.SelectSingleNode("ScheduledDateTime").InnerText = UpdateElement.ScheduledDateTime;
                            emp.SelectSingleNode("MailFrom").InnerText = UpdateElement.MailForm;
                            emp.SelectSingleNode("MailTo").InnerText = UpdateElement.MailTo;
                            emp.SelectSingleNode("MailCC").InnerText = UpdateElement.MailCC;
                            emp.SelectSingleNode("MailBCC").InnerText = UpdateElement.MailBCC;
                            emp.SelectSingleNode("MailBodyFormat").InnerText = UpdateElement.MailBodyFormat;
                            emp.SelectSingleNode("MailImportance").InnerText = UpdateElement.MailImportance;
                            emp.SelectSingleNode("MailSubjet").InnerText = UpdateElement.MailSubjet;
                            emp.SelectSingleNode("MailBody").InnerText = UpdateElement.MailBody;
                            emp.SelectSingleNode("MailAs").InnerText = UpdateElement.MailAs;
                            emp.SelectSingleNode("MailAttachmentsPath").InnerText = UpdateElement.MailAttachmentsPath;
                            emp.SelectSingleNode("SentOn").InnerText = UpdateElement.SentOn;
                            emp.SelectSingleNode("ZipAttachement").InnerText = UpdateElement.ZipAttachement;
                            doc.Save(pathstr);
                            update = true;
                        }
                    }
                }
                catch (Exception err)
                {
                    logObj.WriteToLog("Exception(updateXmlNodePendingMai()):", err.ToString());
                }
            }
            else
            {
                logObj.WriteToLog("updateXmlNodePendingMai()", "PenddingXml.xml does not exists at given path");
            }
            return update;
        }

        /// <summary>
        /// Use to Update telegram
        /// </summary>
        /// <param name="path">PendingTelegram.xml</param>
        /// <returns></returns>
        public bool updateTELEXmlNode(string path, PenddingTelegram createelement)
        {
            // Here path is a bare file name without an extension that becomes <exe
            // folder>\Documents\<path>.xml. Passing PendingTelegram reaches the file
            // insertteleXmlNode writes by default. There is no existence check, so a missing file
            // makes Load throw, the error is logged and false is returned. Returns true when at
            // least one entry with an equal TelegramID was rewritten and saved.
            string MyExePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string OutputPath = Path.GetDirectoryName(MyExePath);
            path = OutputPath + "\\Documents\\" + path + ".xml";
            bool insert = false;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                // The double slashes select TELEGRAM elements at any depth below any
                // PendingTelegram element, not only direct children of the root.
                XmlNodeList nodes = doc.SelectNodes("//PendingTelegram//TELEGRAM");

                foreach (XmlElement emp in nodes)
                {
                    if (emp.SelectSingleNode("TelegramID").InnerText == createelement.TelegramID)
                    {
                        // All ten elements are overwritten, nulls included, so any property left
                        // null in createelement replaces the stored text. An element absent from
                        // the stored entry makes the assignment throw.
                        emp.SelectSingleNode("TelegramID").InnerText = createelement.TelegramID;
                        emp.SelectSingleNode("MOBILE").InnerText = createelement.MOBILE;
                        emp.SelectSingleNode("MESSAGE").InnerText = createelement.MESSAGE;
                        emp.SelectSingleNode("FLAG").InnerText = createelement.FLAG;
                        emp.SelectSingleNode("DATE").InnerText = createelement.DATE;
                        emp.SelectSingleNode("SCHEDULERDATE").InnerText = createelement.SCHEDULERDATE;
                        emp.SelectSingleNode("PENDINGFLAG").InnerText = createelement.PENDINGFLAG;
                        emp.SelectSingleNode("EXPIRYDATE").InnerText = createelement.EXPIRYDATE;
                        emp.SelectSingleNode("TOKENID").InnerText = createelement.TOKENID;
                        emp.SelectSingleNode("CHATID").InnerText = createelement.CHATID;
                        doc.Save(path);
                        insert = true;
                    }
                }
            }
            catch (Exception e)
            {
                logObj.WriteToLog("Exception (updateTeleXmlNode):", e.ToString());
            }
            return insert;
        }     

        public bool updateXmlNodePendingSMS(string path, PenddingSMSXml UpdateElement)
        {
            // Rewrites every SMS entry under the PendingSMS root whose SMSID equals
            // UpdateElement.SMSID, copying all eight fields, nulls included, and saving after each
            // match. The file is getPath() + \PendingSMS.xml, the same one ReadToPendingSMSXml
            // reads. A missing file is logged and false is returned.
            pathstr = getPath();
            pathstr = pathstr + "\\PendingSMS.xml";

            bool update = false;
            if (File.Exists(pathstr))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(pathstr);
                    XmlNodeList nodes = doc.SelectNodes("/PendingSMS/SMS");

                    foreach (XmlElement emp in nodes)
                    {
                        if (emp.SelectSingleNode("SMSID").InnerText == UpdateElement.SMSID)
                        {
                            emp.SelectSingleNode("SMSID").InnerText = UpdateElement.SMSID;
                            emp.SelectSingleNode("MOBILE").InnerText = UpdateElement.MOBILE;
                            emp.SelectSingleNode("MSG").InnerText = UpdateElement.MSG;
                            emp.SelectSingleNode("FLAG").InnerText = UpdateElement.FLAG;
                            emp.SelectSingleNode("DATE").InnerText = UpdateElement.DATE;
                            emp.SelectSingleNode("SCHEDULERDATE").InnerText = UpdateElement.SCHEDULERDATE;
                            emp.SelectSingleNode("PENDINGFLAG").InnerText = UpdateElement.PENDINGFLAG;
                            emp.SelectSingleNode("EXPIRYDATE").InnerText = UpdateElement.EXPIRYDATE;
                            doc.Save(pathstr);
                            update = true;
                        }
                    }
                }
                catch (Exception err)
                {
                    logObj.WriteToLog("Exception(updateXmlNodePendingSMS()):", err.ToString());
                }
            }
            else
            {
                logObj.WriteToLog("updateXmlNodePendingSMS()", "PenddingSMS.xml does not exists at given path");
            }
            return update;
        }

        public bool updateXmlNodeMailSent(string path, MailSent UpdateElement)
        {
            // Same pattern for getPath() + MailSent.xml: every Mail entry with a matching ID has
            // all fourteen elements replaced, MailFrom taking MailFor, and the file is saved per
            // match. Objects from ReadToMailSentXml carry null for MailBody, MailAs, SentOn and
            // ZipAttachement, so updating with one of them writes those nulls into the entry.
            pathstr = getPath();
            pathstr = pathstr + "MailSent.xml";

            bool update = false;
            if (File.Exists(pathstr))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(pathstr);
                    // The "/Mail/Mail" pattern finds the Mail entries that insertXmlNodeMailSent
                    // appends under the "Mail" root.
                    XmlNodeList nodes = doc.SelectNodes("/Mail/Mail");

                    foreach (XmlElement emp in nodes)
                    {
                        if (emp.SelectSingleNode("ID").InnerText == UpdateElement.ID)
                        {
                            emp.SelectSingleNode("ID").InnerText = UpdateElement.ID;
                            emp.SelectSingleNode("ScheduledDateTime").InnerText = UpdateElement.ScheduledDateTime;
                            emp.SelectSingleNode("MailFrom").InnerText = UpdateElement.MailFor;
                            emp.SelectSingleNode("MailTo").InnerText = UpdateElement.MailTo;
                            emp.SelectSingleNode("MailCC").InnerText = UpdateElement.MailCC;
                            emp.SelectSingleNode("MailBCC").InnerText = UpdateElement.MailBCC;
                            emp.SelectSingleNode("MailBodyFormat").InnerText = UpdateElement.MailBodyFormat;
                            emp.SelectSingleNode("MailImportance").InnerText = UpdateElement.MailImportance;
                            emp.SelectSingleNode("MailSubjet").InnerText = UpdateElement.MailSubjet;
                            emp.SelectSingleNode("MailBody").InnerText = UpdateElement.MailBody;
                            emp.SelectSingleNode("MailAs").InnerText = UpdateElement.MailAs;
                            emp.SelectSingleNode("MailAttachmentsPath").InnerText = UpdateElement.MailAttachmentsPath;
                            emp.SelectSingleNode("SentOn").InnerText = UpdateElement.SentOn;
                            emp.SelectSingleNode("ZipAttachement").InnerText = UpdateElement.ZipAttachement;
                            doc.Save(pathstr);
                            update = true;
                        }
                    }
                }
                catch (Exception err)
                {
                    logObj.WriteToLog("Exception(updateXmlNodePendingMai()):", err.ToString());
                }
            }
            else
            {
                logObj.WriteToLog("updateXmlNodeMailSent()", "MailSent.xml does not exists at given path");
            }
            return update;
        }


        /// <summary>
        /// Use to insert  FavouriteReport.xml Data 
        /// </summary>
        /// <param name="path"></param>
        /// <param name="createelement"></param>
        /// <returns></returns>
        public bool insertXmlNodeFavouriteReport(string path, FavouriteReport createelement)
        {
            // Appends one FAVOURITEREPORT entry with seventeen child elements to getPath() +
            // FavouriteReport.xml, creating the file first when absent; the two branches differ
            // only in that step. No check is made for an existing Id, so inserting an Id twice
            // leaves two entries, and later updates and deletes by Id act on both. Returns true
            // once the file is saved; failures are logged and give false.
            bool insert = false;
            try
            {

                // getPath() already catches its own errors and returns an empty string. In that
                // case the file is created and written relative to the current working directory.
                pathstr = getPath();
                pathstr = pathstr + "FavouriteReport.xml";

                if (!File.Exists(pathstr))
                {
                    // A missing file is first created with a root element named DocumentElement,
                    // the root the readers query, then reloaded so the new entry is appended under it.
                    CreateXMLfile(pathstr, "DocumentElement");


                        XmlDocument doc = new XmlDocument();
                        doc.Load(pathstr);
                        // A null namespace makes a plain element without a prefix, which the
                        // readers' prefix-free XPath queries can find.
                        XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "FAVOURITEREPORT", null);

                        XmlNode Id = doc.CreateElement("Id");
                        Id.InnerText = createelement.Id;

                        XmlNode ControlId = doc.CreateElement("ControlId");
                        ControlId.InnerText = createelement.ControlId;

                        XmlNode UserId = doc.CreateElement("UserId");
                        UserId.InnerText = createelement.UserId;

                        XmlNode ReportTitle = doc.CreateElement("ReportTitle");
                        ReportTitle.InnerText = createelement.ReportTitle;

                        XmlNode Criteria = doc.CreateElement("Criteria");
                        Criteria.InnerText = createelement.Criteria;

                        XmlNode Format = doc.CreateElement("Format");
                        Format.InnerText = createelement.Format;

                        XmlNode Action = doc.CreateElement("Action");
                        Action.InnerText = createelement.Action;

                        XmlNode Frequency = doc.CreateElement("Frequency");
                        Frequency.InnerText = createelement.Frequency;

                        XmlNode ExecutedOn = doc.CreateElement("ExecutedOn");
                        ExecutedOn.InnerText = createelement.ExecutedOn;

                        // The element is named Executeperuser with a lower-case p, the exact name
                        // the reader and the update look up. The property is spelled
                        // ExecutePerUser.
                        XmlNode ExecutePerUser = doc.CreateElement("Executeperuser");
                        ExecutePerUser.InnerText = createelement.ExecutePerUser;


                        XmlNode IsCompanyDashboard = doc.CreateElement("IsCompanyDashboard");
                        IsCompanyDashboard.InnerText = createelement.IsCompanyDashboard;

                        XmlNode SendMailAs = doc.CreateElement("SendMailAs");
                        SendMailAs.InnerText = createelement.SendMailAs;

                        XmlNode DayFrequency = doc.CreateElement("DayFrequency");
                        DayFrequency.InnerText = createelement.DayFrequency;

                        XmlNode SendAt = doc.CreateElement("SendAt");
                        SendAt.InnerText = createelement.SendAt;

                        XmlNode TimeFrequency = doc.CreateElement("TimeFrequency");
                        TimeFrequency.InnerText = createelement.TimeFrequency;

                        XmlNode StartEndTime = doc.CreateElement("StartEndTime");
                        StartEndTime.InnerText = createelement.StartEndTime;

                        XmlNode CriteriaControlValue = doc.CreateElement("CriteriaControlValue");
                        CriteriaControlValue.InnerText = createelement.CriteriaControlValue;

                        // Children are appended in a fixed order. The readers look each child up
                        // by name, so the order affects only the layout of the file, and both
                        // branches keep the same order.
                        newElem.AppendChild(Id);
                        newElem.AppendChild(ControlId);
                        newElem.AppendChild(UserId);
                        newElem.AppendChild(ReportTitle);
                        newElem.AppendChild(Criteria);
                        newElem.AppendChild(Format);
                        newElem.AppendChild(Action);
                        newElem.AppendChild(Frequency);
                        newElem.AppendChild(ExecutedOn);
                        newElem.AppendChild(ExecutePerUser);
                        newElem.AppendChild(IsCompanyDashboard);
                        newElem.AppendChild(SendMailAs);
                        newElem.AppendChild(DayFrequency);
                        newElem.AppendChild(SendAt);
                        newElem.AppendChild(TimeFrequency);
                        newElem.AppendChild(StartEndTime);
                        newElem.AppendChild(CriteriaControlValue);

                        // The entry goes directly under whatever root the file has. An existing
                        // file with a root other than DocumentElement still accepts it, but the
                        // readers, which require DocumentElement, will not return it.
                        doc.DocumentElement.AppendChild(newElem);
                        doc.Save(pathstr);
                        insert = true;
                }
                else
                {
                        // When the file exists it is loaded whole and the new entry is appended
                        // after the existing ones, so entries stay in insertion order.
                        XmlDocument doc = new XmlDocument();
                        doc.Load(pathstr);
                        XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "FAVOURITEREPORT", null);

                        XmlNode Id = doc.CreateElement("Id");
                        Id.InnerText = createelement.Id;

                        XmlNode ControlId = doc.CreateElement("ControlId");
                        ControlId.InnerText = createelement.ControlId;

                        XmlNode UserId = doc.CreateElement("UserId");
                        UserId.InnerText = createelement.UserId;

                        XmlNode ReportTitle = doc.CreateElement("ReportTitle");
                        ReportTitle.InnerText = createelement.ReportTitle;

                        XmlNode Criteria = doc.CreateElement("Criteria");
                        Criteria.InnerText = createelement.Criteria;

                        XmlNode Format = doc.CreateElement("Format");
                        Format.InnerText = createelement.Format;

                        XmlNode Action = doc.CreateElement("Action");
                        Action.InnerText = createelement.Action;

                        XmlNode Frequency = doc.CreateElement("Frequency");
                        Frequency.InnerText = createelement.Frequency;

                        XmlNode ExecutedOn = doc.CreateElement("ExecutedOn");
                        ExecutedOn.InnerText = createelement.ExecutedOn;

                        XmlNode ExecutePerUser = doc.CreateElement("Executeperuser");
                        ExecutePerUser.InnerText = createelement.ExecutePerUser;


                        XmlNode IsCompanyDashboard = doc.CreateElement("IsCompanyDashboard");
                        IsCompanyDashboard.InnerText = createelement.IsCompanyDashboard;

                        XmlNode SendMailAs = doc.CreateElement("SendMailAs");
                        SendMailAs.InnerText = createelement.SendMailAs;

                        XmlNode DayFrequency = doc.CreateElement("DayFrequency");
                        DayFrequency.InnerText = createelement.DayFrequency;

                        XmlNode SendAt = doc.CreateElement("SendAt");
                        SendAt.InnerText = createelement.SendAt;

                        XmlNode TimeFrequency = doc.CreateElement("TimeFrequency");
                        TimeFrequency.InnerText = createelement.TimeFrequency;

                        XmlNode StartEndTime = doc.CreateElement("StartEndTime");
                        StartEndTime.InnerText = createelement.StartEndTime;

                        XmlNode CriteriaControlValue = doc.CreateElement("CriteriaControlValue");
                        CriteriaControlValue.InnerText = createelement.CriteriaControlValue;

                        newElem.AppendChild(Id);
                        newElem.AppendChild(ControlId);
                        newElem.AppendChild(UserId);
                        newElem.AppendChild(ReportTitle);
                        newElem.AppendChild(Criteria);
                        newElem.AppendChild(Format);
                        newElem.AppendChild(Action);
                        newElem.AppendChild(Frequency);
                        newElem.AppendChild(ExecutedOn);
                        newElem.AppendChild(ExecutePerUser);
                        newElem.AppendChild(IsCompanyDashboard);
                        newElem.AppendChild(SendMailAs);
                        newElem.AppendChild(DayFrequency);
                        newElem.AppendChild(SendAt);
                        newElem.AppendChild(TimeFrequency);
                        newElem.AppendChild(StartEndTime);
                        newElem.AppendChild(CriteriaControlValue);

                        doc.DocumentElement.AppendChild(newElem);
                        doc.Save(pathstr);

                        insert = true;
                }
            }
            catch (Exception err)
            {
                logObj.WriteToLog("Exception(insertXmlNodeFavouriteReport()):", err.ToString());
            }
            return insert;
        }


        /// <summary>
        /// Use to Insert Data into FavouriteReportUsers.xml
        /// </summary>
        /// <param name="path">FavouriteReportUsers.xml</param>
        /// <param name="createelement"></param>
        /// <returns></returns>
        public bool insertXmlNodeFavouriteReportUsers(string path, FavouriteReportUsers CreateElement)
        {
            // Appends a FAVOURITEREPORTUSERS entry to getPath() + FavouriteReportUsers.xml,
            // creating the file when absent. The entry holds FavouriteId, UserId, IsDashboard,
            // GraphType, IsPreProcessed and DisplayOrder. No uniqueness check is made, so the same
            // FavouriteId and UserId inserted twice give two entries.
            bool insert = false;
            try
            {

                pathstr = getPath();
                pathstr = pathstr + "FavouriteReportUsers.xml";

                if (!File.Exists(pathstr))
                {

                    // A missing file is created with a root element named DocumentElement, the
                    // root the readers query, before the first entry is added.
                    CreateXMLfile(pathstr, "DocumentElement");



                        XmlDocument doc = new XmlDocument();
                        doc.Load(pathstr);
                        XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "FAVOURITEREPORTUSERS", null);

                        // The local is named Id, but the element written is FavouriteId, the name
                        // the reader, the update and the deletes match on.
                        XmlNode Id = doc.CreateElement("FavouriteId");
                        Id.InnerText = CreateElement.FavouriteId;

                        XmlNode UserId = doc.CreateElement("UserId");
                        UserId.InnerText = CreateElement.UserId;

                        XmlNode IsDashboard = doc.CreateElement("IsDashboard");
                        IsDashboard.InnerText = CreateElement.IsDashboard;

                        XmlNode GraphType = doc.CreateElement("GraphType");
                        GraphType.InnerText = CreateElement.GraphType;

                        XmlNode IsPreProcessed = doc.CreateElement("IsPreProcessed");
                        IsPreProcessed.InnerText = CreateElement.IsPreProcessed;

                        XmlNode DisplayOrder = doc.CreateElement("DisplayOrder");
                        DisplayOrder.InnerText = CreateElement.DisplayOrder;


                        newElem.AppendChild(Id);
                        newElem.AppendChild(UserId);
                        newElem.AppendChild(IsDashboard);
                        newElem.AppendChild(GraphType);
                        newElem.AppendChild(IsPreProcessed);
                        newElem.AppendChild(DisplayOrder);

                        doc.DocumentElement.AppendChild(newElem);
                        doc.Save(pathstr);
                        insert = true;
                }
                else
                {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(pathstr);
                        XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "FAVOURITEREPORTUSERS", null);

                        XmlNode Id = doc.CreateElement("FavouriteId");
                        Id.InnerText = CreateElement.FavouriteId;

                        XmlNode UserId = doc.CreateElement("UserId");
                        UserId.InnerText = CreateElement.UserId;

                        XmlNode IsDashboard = doc.CreateElement("IsDashboard");
                        IsDashboard.InnerText = CreateElement.IsDashboard;

                        XmlNode GraphType = doc.CreateElement("GraphType");
                        GraphType.InnerText = CreateElement.GraphType;

                        XmlNode IsPreProcessed = doc.CreateElement("IsPreProcessed");
                        IsPreProcessed.InnerText = CreateElement.IsPreProcessed;

                        XmlNode DisplayOrder = doc.CreateElement("DisplayOrder");
                        DisplayOrder.InnerText = CreateElement.DisplayOrder;


                        newElem.AppendChild(Id);
                        newElem.AppendChild(UserId);
                        newElem.AppendChild(IsDashboard);
                        newElem.AppendChild(GraphType);
                        newElem.AppendChild(IsPreProcessed);
                        newElem.AppendChild(DisplayOrder);

                        doc.DocumentElement.AppendChild(newElem);
                        doc.Save(pathstr);
                        insert = true;
                }
            }
            catch (Exception err)
            {
                logObj.WriteToLog("Exception(insertXmlNodeFavouriteReportUsers()):", err.ToString());
            }
            return insert;
        }




        /// <summary>
        /// Use to Insert MailSent.xml
        /// </summary>
        /// <param name="path"></param>
        /// <param name="createelement"></param>
        /// <returns></returns>
        public bool insertXmlNodeMailSent(string path, MailSent createelement)
        {
            // Appends a Mail entry of fourteen elements to getPath() + MailSent.xml, filling
            // MailFrom from the MailFor property. Entries therefore end up as Mail inside a Mail
            // root, the /Mail/Mail layout that ReadToMailSentXml and updateXmlNodeMailSent query.
            // Returns true once saved; failures are logged and give false.
            bool insert = false;
            try
            {
                pathstr = getPath();
                pathstr = pathstr + "MailSent.xml";

                if (!File.Exists(pathstr))
                {
                    // Unlike the FavouriteReport inserts, the new file's root is named Mail, not
                    // DocumentElement.
                    CreateXMLfile(pathstr, "Mail");

                    XmlDocument doc = new XmlDocument();
                    doc.Load(pathstr);
                    XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "Mail", null);


                    XmlNode Id = doc.CreateElement("ID");
                    Id.InnerText = createelement.ID;


                    XmlNode ScheduledDateTime = doc.CreateElement("ScheduledDateTime");
                    ScheduledDateTime.InnerText = createelement.ScheduledDateTime;

                    XmlNode MailFrom = doc.CreateElement("MailFrom");
                    MailFrom.InnerText = createelement.MailFor;


                    XmlNode MailTo = doc.CreateElement("MailTo");
                    MailTo.InnerText = createelement.MailTo;

                    XmlNode MailCC = doc.CreateElement("MailCC");
                    MailCC.InnerText = createelement.MailCC;

                    XmlNode MailBCC = doc.CreateElement("MailBCC");
                    MailBCC.InnerText = createelement.MailBCC;

                    XmlNode MailBodyFormat = doc.CreateElement("MailBodyFormat");
                    MailBodyFormat.InnerText = createelement.MailBodyFormat;

                    XmlNode MailImportance = doc.CreateElement("MailImportance");
                    MailImportance.InnerText = createelement.MailImportance;

                    XmlNode MailSubjet = doc.CreateElement("MailSubjet");
                    MailSubjet.InnerText = createelement.MailSubjet;

                    XmlNode MailBody = doc.CreateElement("MailBody");
                    MailBody.InnerText = createelement.MailBody;

                    XmlNode MailAs = doc.CreateElement("MailAs");
                    MailAs.InnerText = createelement.MailAs;

                    XmlNode MailAttachmentsPath = doc.CreateElement("MailAttachmentsPath");
                    MailAttachmentsPath.InnerText = createelement.MailAttachmentsPath;

                    XmlNode SentOn = doc.CreateElement("SentOn");
                    SentOn.InnerText = createelement.SentOn;

                    XmlNode ZipAttachement = doc.CreateElement("ZipAttachement");
                    ZipAttachement.InnerText = createelement.ZipAttachement;



                    newElem.AppendChild(Id);
                    newElem.AppendChild(ScheduledDateTime);
                    newElem.AppendChild(MailFrom);
                    newElem.AppendChild(MailTo);
                    newElem.AppendChild(MailCC);
                    newElem.AppendChild(MailBCC);
                    newElem.AppendChild(MailBodyFormat);
                    newElem.AppendChild(MailImportance);
                    newElem.AppendChild(MailSubjet);
                    newElem.AppendChild(MailBody);
                    newElem.AppendChild(MailAs);
                    newElem.AppendChild(MailAttachmentsPath);

                    newElem.AppendChild(SentOn);
                    newElem.AppendChild(ZipAttachement);


                    doc.DocumentElement.AppendChild(newElem);
                    doc.Save(pathstr);
                    insert = true;
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(pathstr);
                    XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "Mail", null);

                    XmlNode Id = doc.CreateElement("ID");
                    Id.InnerText = createelement.ID;

                    XmlNode ScheduledDateTime = doc.CreateElement("ScheduledDateTime");
                    ScheduledDateTime.InnerText = createelement.ScheduledDateTime;
                    XmlNode MailFrom = doc.CreateElement("MailFrom");
                    MailFrom.InnerText = createelement.MailFor;
                    XmlNode MailTo = doc.CreateElement("MailTo");
                    MailTo.InnerText = createelement.MailTo;

                    XmlNode MailCC = doc.CreateElement("MailCC");
                    MailCC.InnerText = createelement.MailCC;

                    XmlNode MailBCC = doc.CreateElement("MailBCC");
                    MailBCC.InnerText = createelement.MailBCC;

                    XmlNode MailBodyFormat = doc.CreateElement("MailBodyFormat");
                    MailBodyFormat.InnerText = createelement.MailBodyFormat;

                    XmlNode MailImportance = doc.CreateElement("MailImportance");
                    MailImportance.InnerText = createelement.MailImportance;

                    XmlNode MailSubjet = doc.CreateElement("MailSubjet");
                    MailSubjet.InnerText = createelement.MailSubjet;

                    XmlNode MailBody = doc.CreateElement("MailBody");
                    MailBody.InnerText = createelement.MailBody;

                    XmlNode MailAs = doc.CreateElement("MailAs");
                    MailAs.InnerText = createelement.MailAs;

                    XmlNode MailAttachmentsPath = doc.CreateElement("MailAttachmentsPath");
                    MailAttachmentsPath.InnerText = createelement.MailAttachmentsPath;

                    XmlNode SentOn = doc.CreateElement("SentOn");
                    SentOn.InnerText = createelement.SentOn;

                    XmlNode ZipAttachement = doc.CreateElement("ZipAttachement");
                    ZipAttachement.InnerText = createelement.ZipAttachement;

                    newElem.AppendChild(Id);
                    newElem.AppendChild(ScheduledDateTime);
                    newElem.AppendChild(MailFrom);
                    newElem.AppendChild(MailTo);
                    newElem.AppendChild(MailCC);
                    newElem.AppendChild(MailBCC);
                    newElem.AppendChild(MailBodyFormat);
                    newElem.AppendChild(MailImportance);
                    newElem.AppendChild(MailSubjet);
                    newElem.AppendChild(MailBody);
                    newElem.AppendChild(MailAs);
                    newElem.AppendChild(MailAttachmentsPath);
                    newElem.AppendChild(SentOn);
                    newElem.AppendChild(ZipAttachement);

                    doc.DocumentElement.AppendChild(newElem);

                    doc.Save(pathstr);
                    insert = true;
                }
            }
            catch (Exception err)
            {
                logObj.WriteToLog("Exception(insertXmlNodeMailSent()):", err.ToString());
            }
            return insert;
        }


        /// <summary>
        /// Use to Insert PendingMail_Raw_.xml File
        /// </summary>
        /// <param name="path"></param>
        /// <param name="createelement"></param>
        /// <returns></returns>
        public bool insertXmlNodePendingMail(string path, PendingMailXML createelement)
        {
            // Writes one mail into a fresh raw file, then moves that file into a PendingMail
            // folder. The raw file is PendingMailRaw\PendingMail_Raw_<stamp>.xml, with a
            // PendingMail root and one Mail child. The target is
            // PendingMail\PendingMail_Raw_<stamp>.xml under the same base folder, which is
            // getPath() when path is empty and path otherwise. The stamp is DateTime.Now formatted
            // as ddMMyyyyHHmmss: fourteen digits with one-second resolution.
            bool insert = false;
            string PendingMailPath = string.Empty;
            string PendingMailDir = string.Empty;
            try
            {
                // With no caller path, getPath() runs three times, so the settings query runs
                // three times. DateTime.Now is also read separately for the raw and the target
                // name, so the two stamps can differ by a second when the clock ticks between the
                // reads.
                if (string.IsNullOrEmpty(path))
                {
                    
                    pathstr = getPath();
                    pathstr = pathstr + "\\PendingMailRaw\\PendingMail_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".xml";
                    PendingMailPath = getPath() + "\\PendingMail\\PendingMail_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".xml";

                    // The raw folder is created before CreateXMLfile runs, because saving an
                    // XmlDocument does not create missing folders.
                    PendingMailDir = getPath() + "\\PendingMailRaw";
                    if (!Directory.Exists(PendingMailDir))
                    {
                        Directory.CreateDirectory(PendingMailDir);
                    }
                }
                else
                {
                    // With a caller path, the raw file path joins path and PendingMailRaw with no
                    // separator, while the folder created below and the target path insert one. A
                    // path of Base\ therefore gives a raw file at Base\PendingMailRaw\..., but a
                    // path of Base gives BasePendingMailRaw\....
                    pathstr = path + "PendingMailRaw\\PendingMail_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".xml";
                    PendingMailPath = path + "\\PendingMail\\PendingMail_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".xml";

                    PendingMailDir = path + "\\PendingMailRaw";
                    if (!Directory.Exists(PendingMailDir))
                    {
                        Directory.CreateDirectory(PendingMailDir);
                    }
                }
               

                // The stamp makes the raw name new on nearly every call, so the create branch is
                // the usual one. The append branch runs only when a raw file with the same stamp
                // is still present, for example when an earlier move within the same second
                // failed.
                if (!File.Exists(pathstr))
                {
                   
                        // CreateXMLfile only logs its own errors, so a failure there shows up as a
                        // Load exception on the next line, caught and logged below.
                        CreateXMLfile(pathstr, "PendingMail");

                        XmlDocument doc = new XmlDocument();
                        doc.Load(pathstr);
                        // Built like the MailSent entry, but from PendingMailXML, whose sender
                        // property is named MailFrom.
                        XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "Mail", null);



                        XmlNode Id = doc.CreateElement("ID");
                        Id.InnerText = createelement.ID;

                        XmlNode ScheduledDateTime = doc.CreateElement("ScheduledDateTime");
                        ScheduledDateTime.InnerText = createelement.ScheduledDateTime;

                        XmlNode MailFrom = doc.CreateElement("MailFrom");
                        MailFrom.InnerText = createelement.MailFrom;

                        XmlNode MailTo = doc.CreateElement("MailTo");
                        MailTo.InnerText = createelement.MailTo;

                        XmlNode MailCC = doc.CreateElement("MailCC");
                        MailCC.InnerText = createelement.MailCC;

                        XmlNode MailBCC = doc.CreateElement("MailBCC");
                        MailBCC.InnerText = createelement.MailBCC;

                        XmlNode MailBodyFormat = doc.CreateElement("MailBodyFormat");
                        MailBodyFormat.InnerText = createelement.MailBodyFormat;

                        XmlNode MailImportance = doc.CreateElement("MailImportance");
                        MailImportance.InnerText = createelement.MailImportance;

                        XmlNode MailSubjet = doc.CreateElement("MailSubjet");
                        MailSubjet.InnerText = createelement.MailSubjet;

                        XmlNode MailBody = doc.CreateElement("MailBody");
                        MailBody.InnerText = createelement.MailBody;

                        XmlNode MailAs = doc.CreateElement("MailAs");
                        MailAs.InnerText = createelement.MailAs;

                        XmlNode MailAttachmentsPath = doc.CreateElement("MailAttachmentsPath");
                        MailAttachmentsPath.InnerText = createelement.MailAttachmentsPath;

                        XmlNode SentOn = doc.CreateElement("SentOn");
                        SentOn.InnerText = createelement.SentOn;

                        XmlNode ZipAttachment = doc.CreateElement("ZipAttachement");
                        ZipAttachment.InnerText = createelement.ZipAttachement;

                        newElem.AppendChild(Id);
                        newElem.AppendChild(ScheduledDateTime);
                        newElem.AppendChild(MailFrom);
                        newElem.AppendChild(MailTo);
                        newElem.AppendChild(MailCC);
                        newElem.AppendChild(MailBCC);
                        newElem.AppendChild(MailBodyFormat);
                        newElem.AppendChild(MailImportance);
                        newElem.AppendChild(MailSubjet);
                        newElem.AppendChild(MailBody);
                        newElem.AppendChild(MailAs);
                        newElem.AppendChild(MailAttachmentsPath);
                        newElem.AppendChild(SentOn);
                        newElem.AppendChild(ZipAttachment);

                        doc.DocumentElement.AppendChild(newElem);
                        doc.Save(pathstr);
                        insert = true;
                }
                else
                {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(pathstr);
                        XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "Mail", null);

                        XmlNode Id = doc.CreateElement("ID");
                        Id.InnerText = createelement.ID;

                        XmlNode ScheduledDateTime = doc.CreateElement("ScheduledDateTime");
                        ScheduledDateTime.InnerText = createelement.ScheduledDateTime;
                        XmlNode MailFrom = doc.CreateElement("MailFrom");
                        MailFrom.InnerText = createelement.MailFrom;
                        XmlNode MailTo = doc.CreateElement("MailTo");
                        MailTo.InnerText = createelement.MailTo;
                        XmlNode MailCC = doc.CreateElement("MailCC");
                        MailCC.InnerText = createelement.MailCC;
                        XmlNode MailBCC = doc.CreateElement("MailBCC");
                        MailBCC.InnerText = createelement.MailBCC;
                        XmlNode MailBodyFormat = doc.CreateElement("MailBodyFormat");
                        MailBodyFormat.InnerText = createelement.MailBodyFormat;
                        XmlNode MailImportance = doc.CreateElement("MailImportance");
                        MailImportance.InnerText = createelement.MailImportance;
                        XmlNode MailSubjet = doc.CreateElement("MailSubjet");
                        MailSubjet.InnerText = createelement.MailSubjet;
                        XmlNode MailBody = doc.CreateElement("MailBody");
                        MailBody.InnerText = createelement.MailBody;
                        XmlNode MailAs = doc.CreateElement("MailAs");
                        MailAs.InnerText = createelement.MailAs;
                        XmlNode MailAttachmentsPath = doc.CreateElement("MailAttachmentsPath");
                        MailAttachmentsPath.InnerText = createelement.MailAttachmentsPath;

                        XmlNode SentOn = doc.CreateElement("SentOn");
                        SentOn.InnerText = createelement.SentOn;

                        XmlNode ZipAttachment = doc.CreateElement("ZipAttachement");
                        ZipAttachment.InnerText = createelement.ZipAttachement;

                        newElem.AppendChild(Id);
                        newElem.AppendChild(ScheduledDateTime);
                        newElem.AppendChild(MailFrom);
                        newElem.AppendChild(MailTo);
                        newElem.AppendChild(MailCC);
                        newElem.AppendChild(MailBCC);
                        newElem.AppendChild(MailBodyFormat);
                        newElem.AppendChild(MailImportance);
                        newElem.AppendChild(MailSubjet);
                        newElem.AppendChild(MailBody);
                        newElem.AppendChild(MailAs);
                        newElem.AppendChild(MailAttachmentsPath);
                        newElem.AppendChild(SentOn);
                        newElem.AppendChild(ZipAttachment);

                        doc.DocumentElement.AppendChild(newElem);

                        doc.Save(pathstr);

                        insert = true;
                }


                // The target folder is taken from the final path and created when missing, so the
                // move does not fail just because PendingMail does not exist yet. The three log
                // lines record that case.
                string PendingMailPathRaw = Path.GetDirectoryName(PendingMailPath);

                if(!Directory.Exists(PendingMailPathRaw))
                {
                    logObj.WriteToLog("ImportXmlData:insertXmlNodePendingMai() - Info - ", "Folder not exist for file : " + PendingMailPath);
                    logObj.WriteToLog("ImportXmlData:insertXmlNodePendingMai() - Info - ", "Required folder not Created thats why create folder path : " + PendingMailPathRaw);
                    Directory.CreateDirectory(PendingMailPathRaw);
                    logObj.WriteToLog("ImportXmlData:insertXmlNodePendingMai() - Info - ", "Folder Created successfully: " + PendingMailPathRaw);
                }
                // File.Move refuses to overwrite an existing file, so a name clash is resolved
                // first by giving the target a new name.
                if (File.Exists(PendingMailPath))
                {
                    logObj.WriteToLog("ImportXmlData:insertXmlNodePendingMai() - Info - ", "File Already Exist : " + PendingMailPath);

                    // A second stamp with milliseconds is inserted before the extension, keeping
                    // the folder. PendingMail_Raw_<stamp>.xml becomes
                    // PendingMail_Raw_<stamp>_yyyyMMdd_HHmmssfff.xml with the current date and
                    // time filled in.
                    PendingMailPath = Path.Combine(Path.GetDirectoryName(PendingMailPath),
                        string.Format("{0}_{1:yyyyMMdd_HHmmssfff}{2}", Path.GetFileNameWithoutExtension(PendingMailPath), DateTime.Now, Path.GetExtension(PendingMailPath)));

                    logObj.WriteToLog("ImportXmlData:insertXmlNodePendingMai() - Info - ", "Rename file name is : " + PendingMailPath);
                }
                // insert was set to true before this move. If the move throws, the error is
                // logged, the method still returns true, and the raw file stays in PendingMailRaw.
                File.Move(pathstr, PendingMailPath);


            }
            catch (Exception err)
            {
                logObj.WriteToLog("Exception(insertXmlNodePendingMai()):", err.ToString());
            }
            return insert;
        }


        /// <summary>
        /// Use to Insert telegram
        /// </summary>
        /// <param name="path">PendingTelegram.xml</param>
        /// <returns></returns>
        public bool insertteleXmlNode(string path, PenddingTelegram createelement)
        {
            // Appends a TELEGRAM entry of ten fields under a PendingTelegram root, creating the
            // file when absent. That root and element name are what ReadToPendingTelegram,
            // updateTELEXmlNode and deleteTeleNode query. No check is made for an existing
            // TelegramID, so a repeated insert adds a second entry.
            bool insert = false;
            try
            {
                // An empty path means the Documents folder beside the executable, where the reader,
                // update and delete look. In both cases the file is <folder>\PendingTelegram.xml.
                if (string.IsNullOrEmpty(path))
                {
                    pathstr = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                    pathstr = pathstr + "\\Documents\\PendingTelegram.xml";
                }
                else
                {
                    pathstr = path + "\\PendingTelegram.xml";
                }
                
                if (!File.Exists(pathstr))
                {
                   
                        // CreateXMLfile does not create folders. If the Documents folder or the
                        // given folder is missing, its save fails and is logged there, the Load
                        // below throws, and this method logs again and returns false.
                        CreateXMLfile(pathstr, "PendingTelegram");

                        XmlDocument doc = new XmlDocument();
                        doc.Load(pathstr);
                        XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "TELEGRAM", null);

                        XmlNode TelegramID = doc.CreateElement("TelegramID");
                        TelegramID.InnerText = createelement.TelegramID;

                        XmlNode MOBILE = doc.CreateElement("MOBILE");
                        MOBILE.InnerText = createelement.MOBILE;

                        XmlNode MESSAGE = doc.CreateElement("MESSAGE");
                        MESSAGE.InnerText = createelement.MESSAGE;
                        XmlNode FLAG = doc.CreateElement("FLAG");
                        FLAG.InnerText = createelement.FLAG;
                        XmlNode DATE = doc.CreateElement("DATE");
                        DATE.InnerText = createelement.DATE;
                        XmlNode SCHEDULERDATE = doc.CreateElement("SCHEDULERDATE");
                        SCHEDULERDATE.InnerText = createelement.SCHEDULERDATE;
                        XmlNode PENDINGFLAG = doc.CreateElement("PENDINGFLAG");
                        PENDINGFLAG.InnerText = createelement.PENDINGFLAG;
                        XmlNode EXPIRYDATE = doc.CreateElement("EXPIRYDATE");
                        EXPIRYDATE.InnerText = createelement.EXPIRYDATE;
                        XmlNode TOKENID = doc.CreateElement("TOKENID");
                        TOKENID.InnerText = createelement.TOKENID;
                        XmlNode CHATID = doc.CreateElement("CHATID");
                        CHATID.InnerText = createelement.CHATID;




                        newElem.AppendChild(TelegramID);
                        newElem.AppendChild(MOBILE);
                        newElem.AppendChild(MESSAGE);
                        newElem.AppendChild(FLAG);
                        newElem.AppendChild(DATE);
                        newElem.AppendChild(SCHEDULERDATE);
                        newElem.AppendChild(PENDINGFLAG);
                        newElem.AppendChild(EXPIRYDATE);
                        newElem.AppendChild(TOKENID);
                        newElem.AppendChild(CHATID);
                        doc.DocumentElement.AppendChild(newElem);
                        doc.Save(pathstr);

                        insert = true;
                }
                else
                {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(pathstr);
                        XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "TELEGRAM", null);

                        XmlNode TelegramID = doc.CreateElement("TelegramID");
                        TelegramID.InnerText = createelement.TelegramID;
                        XmlNode MOBILE = doc.CreateElement("MOBILE");
                        MOBILE.InnerText = createelement.MOBILE;
                        XmlNode MESSAGE = doc.CreateElement("MESSAGE");
                        MESSAGE.InnerText = createelement.MESSAGE;
                        XmlNode FLAG = doc.CreateElement("FLAG");
                        FLAG.InnerText = createelement.FLAG;
                        XmlNode DATE = doc.CreateElement("DATE");
                        DATE.InnerText = createelement.DATE;
                        XmlNode SCHEDULERDATE = doc.CreateElement("SCHEDULERDATE");
                        SCHEDULERDATE.InnerText = createelement.SCHEDULERDATE;
                        XmlNode PENDINGFLAG = doc.CreateElement("PENDINGFLAG");
                        PENDINGFLAG.InnerText = createelement.PENDINGFLAG;
                        XmlNode EXPIRYDATE = doc.CreateElement("EXPIRYDATE");
                        EXPIRYDATE.InnerText = createelement.EXPIRYDATE;
                        XmlNode TOKENID = doc.CreateElement("TOKENID");
                        TOKENID.InnerText = createelement.TOKENID;
                        XmlNode CHATID = doc.CreateElement("CHATID");
                        CHATID.InnerText = createelement.CHATID;


                        newElem.AppendChild(TelegramID);
                        newElem.AppendChild(MOBILE);
                        newElem.AppendChild(MESSAGE);
                        newElem.AppendChild(FLAG);
                        newElem.AppendChild(DATE);
                        newElem.AppendChild(SCHEDULERDATE);
                        newElem.AppendChild(PENDINGFLAG);
                        newElem.AppendChild(EXPIRYDATE);
                        newElem.AppendChild(TOKENID);
                        newElem.AppendChild(CHATID);
                        doc.DocumentElement.AppendChild(newElem);
                        doc.Save(pathstr);

                        insert = true;
                }
            }
            catch (Exception e)
            {
                logObj.WriteToLog("Exception(insertSMSXmlNode):", e.ToString());
            }
            return insert;
        }



        /// <summary>
        /// Use to Insert SMSpending
        /// </summary>
        /// <param name="path"></param>
        /// <param name="createelement"></param>
        /// <returns></returns>
        public bool insertXmlNodePendingSMS(string path, PenddingSMSXml createelement)
        {
            // Appends an SMS entry of eight fields to <folder>\PendingSMS.xml under a PendingSMS
            // root. The folder is getPath() when path is empty and path otherwise. The element
            // names match those ReadToPendingSMSXml and updateXmlNodePendingSMS look up, so an
            // entry inserted through the default folder is visible to both.
            bool insert = false;
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    pathstr = getPath();
                    pathstr = pathstr + "\\PendingSMS.xml";
                }
                else
                {
                    pathstr = path + "\\PendingSMS.xml";
                }

                // The file is created only once per folder, and later calls load and append, so
                // every pending SMS for that folder shares one file.
                if (!File.Exists(pathstr))
                {
                    CreateXMLfile(pathstr, "PendingSMS");

                    XmlDocument doc = new XmlDocument();
                    doc.Load(pathstr);
                    XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "SMS", null);

                    // The local is named ID, but the element is SMSID, the key the reader and the
                    // update use.
                    XmlNode ID = doc.CreateElement("SMSID");
                    ID.InnerText = createelement.SMSID;

                    XmlNode MOBILE = doc.CreateElement("MOBILE");
                    MOBILE.InnerText = createelement.MOBILE;

                    XmlNode MSG = doc.CreateElement("MSG");
                    MSG.InnerText = createelement.MSG;
                    XmlNode FLAG = doc.CreateElement("FLAG");
                    FLAG.InnerText = createelement.FLAG;
                    XmlNode DATE = doc.CreateElement("DATE");
                    DATE.InnerText = createelement.DATE;
                    XmlNode SCHEDULERDATE = doc.CreateElement("SCHEDULERDATE");
                    SCHEDULERDATE.InnerText = createelement.SCHEDULERDATE;
                    XmlNode PENDINGFLAG = doc.CreateElement("PENDINGFLAG");
                    PENDINGFLAG.InnerText = createelement.PENDINGFLAG;
                    XmlNode EXPIRYDATE = doc.CreateElement("EXPIRYDATE");
                    EXPIRYDATE.InnerText = createelement.EXPIRYDATE;
                    newElem.AppendChild(ID);
                    newElem.AppendChild(MOBILE);
                    newElem.AppendChild(MSG);
                    newElem.AppendChild(FLAG);
                    newElem.AppendChild(DATE);
                    newElem.AppendChild(SCHEDULERDATE);
                    newElem.AppendChild(PENDINGFLAG);
                    newElem.AppendChild(EXPIRYDATE);
                    doc.DocumentElement.AppendChild(newElem);
                    doc.Save(pathstr);

                    insert = true;
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(pathstr);
                    XmlNode newElem = doc.CreateNode(XmlNodeType.Element, "SMS", null);

                    XmlNode ID = doc.CreateElement("SMSID");
                    ID.InnerText = createelement.SMSID;
                    XmlNode MOBILE = doc.CreateElement("MOBILE");
                    MOBILE.InnerText = createelement.MOBILE;
                    XmlNode MSG = doc.CreateElement("MSG");
                    MSG.InnerText = createelement.MSG;
                    XmlNode FLAG = doc.CreateElement("FLAG");
                    FLAG.InnerText = createelement.FLAG;
                    XmlNode DATE = doc.CreateElement("DATE");
                    DATE.InnerText = createelement.DATE;
                    XmlNode SCHEDULERDATE = doc.CreateElement("SCHEDULERDATE");
                    SCHEDULERDATE.InnerText = createelement.SCHEDULERDATE;
                    XmlNode PENDINGFLAG = doc.CreateElement("PENDINGFLAG");
                    PENDINGFLAG.InnerText = createelement.PENDINGFLAG;
                    XmlNode EXPIRYDATE = doc.CreateElement("EXPIRYDATE");
                    EXPIRYDATE.InnerText = createelement.EXPIRYDATE;

                    newElem.AppendChild(ID);
                    newElem.AppendChild(MOBILE);
                    newElem.AppendChild(MSG);
                    newElem.AppendChild(FLAG);
                    newElem.AppendChild(DATE);
                    newElem.AppendChild(SCHEDULERDATE);
                    newElem.AppendChild(PENDINGFLAG);
                    newElem.AppendChild(EXPIRYDATE);

                    doc.DocumentElement.AppendChild(newElem);

                    doc.Save(pathstr);
                    insert = true;
                }
            }
            catch (Exception err)
            {
                logObj.WriteToLog("Exception(insertXmlNodePendingMai()):", err.ToString());
            }
            return insert;
        }

        //Delete Function 


        public bool deleteXmlNodeFavouriteReport(string pathXml, FavouriteReport Deleteelement)
        {
            // Here the caller supplies the file name: pathXml is appended straight to getPath(),
            // so passing FavouriteReport.xml reaches the file the readers use when the stored
            // folder ends in a backslash. Every FAVOURITEREPORT entry whose Id equals
            // Deleteelement.Id is removed. The file is saved and true returned whenever it loads
            // and saves, even if nothing matched. A missing file makes Load throw, and false is
            // returned.
            pathstr = getPath();
            pathstr = pathstr + pathXml;

            bool del = false;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(pathstr);
                // The double slashes also find entries nested deeper than the root, a wider set
                // than the readers' direct-child path.
                XmlNodeList lst = doc.SelectNodes("//DocumentElement//FAVOURITEREPORT");

                foreach (XmlElement emp in lst)
                {
                    if (emp.SelectSingleNode("Id").InnerText == Deleteelement.Id)
                    {
                        // Removal goes through the parent, so the entry is detached wherever it
                        // sits. It is gone from disk only after the Save below.
                        emp.ParentNode.RemoveChild(emp);
                    }
                }
                // Save runs after the loop whether or not anything matched, so the file is
                // rewritten even when its entries are unchanged.
                doc.Save(pathstr);
                del = true;
            }
            catch (Exception err)
            {
                logObj.WriteToLog("Exception(deleteXmlNodeFavouriteReport()):", err.ToString());
            }
            return del;
        }

        public bool deleteXmlNodeFavouriteReportUsers(string pathXml, FavouriteReportUsers Deleteelement, int favId)
        {
            // Removes every FAVOURITEREPORTUSERS entry whose FavouriteId, parsed as an integer,
            // equals favId, so stored text 07 matches favId 7. The file is pathXml appended to
            // getPath(). The file is saved and true returned when the loop completes, even with no
            // match.
            pathstr = getPath();
            pathstr = pathstr + pathXml;

            int favouriteId = 0;
            int countid = 0;
            bool del = false;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(pathstr);
                XmlNodeList lst = doc.SelectNodes("//DocumentElement//FAVOURITEREPORTUSERS");
                foreach (XmlElement emp in lst)
                {
                    countid = countid + 1;
                    // Every entry is parsed before the comparison, so a single non-numeric
                    // FavouriteId (empty included) anywhere in the file makes Convert.ToInt32
                    // throw. That stops the loop before Save, so no deletion is written, not even
                    // of matches found earlier, and false is returned.
                    favouriteId = Convert.ToInt32(emp.SelectSingleNode("FavouriteId").InnerText);

                    if (favouriteId == favId)
                    {
                        emp.ParentNode.RemoveChild(emp);
                    }
                }
                doc.Save(pathstr);
                del = true;
            }
            catch (Exception err)
            {
                logObj.WriteToLog("Exception(deleteXmlNodeFavouriteReportUsers()):", err.ToString());
            }
            return del;
        }

        /// <summary>
        /// Same removal as deleteXmlNodeFavouriteReport, keyed by a plain id string compared
        /// exactly: 7 does not remove an entry stored as 07. pathXml is appended to getPath() as
        /// given, and the file is saved and true returned even when nothing matched.
        /// </summary>
        public bool deleteXmlNodeFavouriteReportNew(string pathXml, String id)
        {
            pathstr = getPath();
            pathstr = pathstr + pathXml;

            bool del = false;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(pathstr);
                XmlNodeList lst = doc.SelectNodes("//DocumentElement//FAVOURITEREPORT");

                foreach (XmlElement emp in lst)
                {
                    if (emp.SelectSingleNode("Id").InnerText == id)
                    {
                        emp.ParentNode.RemoveChild(emp);
                    }
                }
                doc.Save(pathstr);
                del = true;
            }
            catch (Exception err)
            {
                logObj.WriteToLog("Exception(deleteXmlNodeFavouriteReport()):", err.ToString());
            }
            return del;
        }

        /// <summary>
        /// Use to Delete parentNode of telegram
        /// </summary>
        /// <param name="path">PendingTelegram.xml</param>
        /// <returns></returns>
        public bool deleteTeleNode(string path, PenddingTelegram createelement)
        {
            // Removes every TELEGRAM entry whose TelegramID equals createelement.TelegramID from
            // <exe folder>\Documents\<path>.xml, where path is a base name such as
            // PendingTelegram. The file is saved and true returned whether or not anything
            // matched. A missing file makes Load throw, the error is logged, and false is
            // returned.
            string MyExePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string OutputPath = Path.GetDirectoryName(MyExePath);
            path = OutputPath + "\\Documents\\" + path + ".xml";
            bool insert = false;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlNodeList nodes = doc.SelectNodes("//PendingTelegram//TELEGRAM");

                foreach (XmlElement emp in nodes)
                {
                    if (emp.SelectSingleNode("TelegramID").InnerText == createelement.TelegramID)
                    {
                        emp.ParentNode.RemoveChild(emp);
                    }
                }
                doc.Save(path);
                insert = true;
            }
            catch (Exception e)
            {
                logObj.WriteToLog("Exception(deleteSMSXmlNode):", e.ToString());
            }
            return insert;
        }

        public bool deleteXmlNodeFavouriteReportUsersNew(string pathXml, string favId)
        {
            // String-keyed form of deleteXmlNodeFavouriteReportUsers. FavouriteId text is compared
            // to favId exactly, so no parsing happens and an odd FavouriteId cannot stop the loop,
            // but 07 and 7 count as different. All matches are removed, and the file is saved even
            // when none matched.
            pathstr = getPath();
            pathstr = pathstr + pathXml;

            string favouriteId = "";
            int countid = 0;
            bool del = false;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(pathstr);
                XmlNodeList lst = doc.SelectNodes("//DocumentElement//FAVOURITEREPORTUSERS");
                foreach (XmlElement emp in lst)
                {
                    favouriteId = emp.SelectSingleNode("FavouriteId").InnerText;

                    if (favouriteId == favId)
                    {
                        emp.ParentNode.RemoveChild(emp);
                    }
                }
                doc.Save(pathstr);
                del = true;
            }
            catch (Exception err)
            {
                logObj.WriteToLog("Exception(deleteXmlNodeFavouriteReportUsers()):", err.ToString());
            }
            return del;
        }


        ///// <summary>
        ///// Create Xml file if not present used before insert
        ///// </summary>
        ///// <param name="path"></param>
        ///// <param name="RootNamestr"></param>
        public void CreateXMLfile(string path, string RootNamestr)
        {
            // Writes a new document holding only an XML declaration (version 1.0, utf-8) and an
            // empty root element with the given name, replacing any file already at path. Errors
            // are only logged, such as a missing folder or a root name that is not a valid XML
            // name, so the caller finds no usable file when it next loads the path.
            try
            {


                XmlDocument newdoc = new XmlDocument();
                XmlDeclaration decl = newdoc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement elementXml = newdoc.CreateElement(RootNamestr);

                // DocumentElement is still null here, and InsertBefore with a null reference node
                // adds at the end. The declaration therefore becomes the first node, and the root
                // is appended after it.
                newdoc.InsertBefore(decl, newdoc.DocumentElement);
                newdoc.AppendChild(elementXml);
                // Save creates or overwrites the file but does not create missing folders, so the
                // folder must exist before this call.
                newdoc.Save(path);
            }
            catch (Exception err)
            {
                logObj.WriteToLog("Exception(CreateXMLfile()):", err.ToString());
            }
            return;
        }

        //Class for FavouriteReport
        public class FavouriteReport
        {
            /// <summary>
            /// Holds one FAVOURITEREPORT entry. Every value, ids, dates and flags alike, is kept as
            /// the element's text, and unset properties are null. The reader, the insert and the
            /// update map each property to the element of the same name, except ExecutePerUser,
            /// which maps to Executeperuser.
            /// </summary>
            private string _id;
            private string _controlId;
            private string _userId;
            private string _reportTitle;
            private string _criteria;
            private string _format;
            private string _action;
            private string _frequency;
            private string _executedOn;
            private string _executePerUser;
            private string _isCompanyDashboard;
            private string _sendMailAs;
            private string _dayFrequency;
            private string _sendAt;
            private string _timeFrequency;
            private string _startEndTime;
            private string _criteriaControlValue;

            public string Id
            {
                get { return _id; }
                set { _id = value; }
            }

            public string ControlId
            {
                get { return _controlId; }
                set { _controlId = value; }
            }

            public string UserId
            {
                get { return _userId; }
                set { _userId = value; }
            }

            public string ReportTitle
            {
                get { return _reportTitle; }
                set { _reportTitle = value; }
            }


            public string Criteria
            {
                get { return _criteria; }
                set { _criteria = value; }
            }


            public string Format
            {
                get { return _format; }
                set { _format = value; }
            }


            public string Action
            {
                get { return _action; }
                set { _action = value; }
            }


            public string Frequency
            {
                get { return _frequency; }
                set { _frequency = value; }
            }


            public string ExecutedOn
            {
                get { return _executedOn; }
                set { _executedOn = value; }
            }


            public string ExecutePerUser
            {
                get { return _executePerUser; }
                set { _executePerUser = value; }
            }


            public string IsCompanyDashboard
            {
                get { return _isCompanyDashboard; }
                set { _isCompanyDashboard = value; }
            }

            public string SendMailAs
            {
                get { return _sendMailAs; }
                set { _sendMailAs = value; }
            }

            public string DayFrequency
            {
                get { return _dayFrequency; }
                set { _dayFrequency = value; }
            }


            /// <summary>
            /// The only property parsed as a number in this class's callers:
            /// updateXmlNodeFavouriteReport converts it, and a value of 0 lets an empty
            /// StartEndTime clear the stored one.
            /// </summary>
            public string SendAt
            {
                get { return _sendAt; }
                set { _sendAt = value; }
            }

            public string TimeFrequency
            {
                get { return _timeFrequency; }
                set { _timeFrequency = value; }
            }


            public string StartEndTime
            {
                get { return _startEndTime; }
                set { _startEndTime = value; }
            }

            /// <summary>
            /// The reader sets this to string.Empty, not null, when its element is empty.
            /// </summary>
            public string CriteriaControlValue
            {
                get { return _criteriaControlValue; }
                set { _criteriaControlValue = value; }
            }
        }

        //Class of FavouriteReportUsers
        public class FavouriteReportUsers
        {
            /// <summary>
            /// Holds one FAVOURITEREPORTUSERS entry, all values as strings. FavouriteId is the key
            /// for the update and the deletes; one delete compares it as an integer and the other
            /// as text.
            /// </summary>
            private string _FavouriteId;
            private string _GraphType;
            private string _IsPreProcessed;
            private string _DisplayOrder;
            private string _UserId;
            private string _IsDashboard;

            public string FavouriteId
            {
                get { return _FavouriteId; }
                set { _FavouriteId = value; }
            }

            public string UserId
            {
                get { return _UserId; }
                set { _UserId = value; }
            }


            public string IsDashboard
            {
                get { return _IsDashboard; }
                set { _IsDashboard = value; }
            }

            public string GraphType
            {
                get { return _GraphType; }
                set { _GraphType = value; }
            }

            public string IsPreProcessed
            {
                get { return _IsPreProcessed; }
                set { _IsPreProcessed = value; }
            }

            public string DisplayOrder
            {
                get { return _DisplayOrder; }
                set { _DisplayOrder = value; }
            }
            /// <summary>
            /// Returns the larger of the two integers, returning oldval on a tie. getMax(3, 5) is
            /// 5, getMax(5, 5) returns oldval, and getMax(9, 4) is 9.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval)
                    return newVal;
                else
                    return oldval;
            }
        }
        //Class of MailSent
        public class MailSent
        {
            /// <summary>
            /// Holds one Mail entry of MailSent.xml. The MailFor property, backed by _MailForm,
            /// carries the MailFrom element in both directions. MailSubjet keeps the element's own
            /// spelling, so the property and element names match.
            /// </summary>
            private string _id;
            private string _scheduledDateTime;
            private string _MailForm;
            private string _mailto;
            private string _mailcc;
            private string _mailBcc;
            private string _mailbodyformat;
            private string _mailImportance;
            private string _mailBody;
            private string _mailsubject;
            private string _mailAs;
            private string _Mmilattachmemntpath;
            private string _SentOn;
            private string _ZipAttachement;
            public string ID
            {
                get { return _id; }
                set { _id = value; }
            }

            public string ScheduledDateTime
            {
                get { return _scheduledDateTime; }
                set { _scheduledDateTime = value; }
            }

            public string MailFor
            {
                get { return _MailForm; }
                set { _MailForm = value; }
            }

            public string MailTo
            {
                get { return _mailto; }
                set { _mailto = value; }
            }

            public string MailCC
            {
                get { return _mailcc; }
                set { _mailcc = value; }
            }

            public string MailBCC
            {
                get { return _mailBcc; }
                set { _mailBcc = value; }
            }

            public string MailBodyFormat
            {
                get { return _mailbodyformat; }
                set { _mailbodyformat = value; }
            }

            public string MailImportance
            {
                get { return _mailImportance; }
                set { _mailImportance = value; }
            }


            public string MailBody
            {
                get { return _mailBody; }
                set { _mailBody = value; }
            }

            public string MailSubjet
            {
                get { return _mailsubject; }
                set { _mailsubject = value; }
            }


            public string MailAs
            {
                get { return _mailAs; }
                set { _mailAs = value; }
            }

            public string MailAttachmentsPath
            {
                get { return _Mmilattachmemntpath; }
                set { _Mmilattachmemntpath = value; }
            }

            public string SentOn
            {
                get { return _SentOn; }
                set { _SentOn = value; }
            }
            public string ZipAttachement
            {
                get { return _ZipAttachement; }
                set { _ZipAttachement = value; }
            }

            /// <summary>
            /// Same rule as the other getMax copies: the larger value, or oldval on a tie, so
            /// getMax(-2, -7) is -2.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval)
                    return newVal;
                else
                    return oldval;
            }
        }
        //Class of PendingXML
        public class PenddingXml
        {
            /// <summary>
            /// Holds one Mail entry of PendingMail.xml as read and updated by ReadToPendingMailXml
            /// and updateXmlNodePendingMai. The sender property is named MailForm here, MailFor in
            /// MailSent and MailFrom in PendingMailXML, and all three map to the MailFrom element.
            /// </summary>
            private string _id;
            private string _scheduledDateTime;
            private string _mailfor;
            private string _mailto;
            private string _mailcc;
            private string _mailBcc;
            private string _mailbodyformat;
            private string _mailImportance;
            private string _mailBody;
            private string _mailsubject;
            private string _mailAs;
            private string _Mmilattachmemntpath;
            private string _SentOn;
            private string _ZipAttachement;
            public string ID
            {
                get { return _id; }
                set { _id = value; }
            }

            public string ScheduledDateTime
            {
                get { return _scheduledDateTime; }
                set { _scheduledDateTime = value; }
            }

            public string MailForm
            {
                get { return _mailfor; }
                set { _mailfor = value; }
            }

            public string MailTo
            {
                get { return _mailto; }
                set { _mailto = value; }
            }

            public string MailCC
            {
                get { return _mailcc; }
                set { _mailcc = value; }
            }

            public string MailBCC
            {
                get { return _mailBcc; }
                set { _mailBcc = value; }
            }

            public string MailBodyFormat
            {
                get { return _mailbodyformat; }
                set { _mailbodyformat = value; }
            }

            public string MailImportance
            {
                get { return _mailImportance; }
                set { _mailImportance = value; }
            }


            public string MailBody
            {
                get { return _mailBody; }
                set { _mailBody = value; }
            }

            public string MailSubjet
            {
                get { return _mailsubject; }
                set { _mailsubject = value; }
            }


            public string MailAs
            {
                get { return _mailAs; }
                set { _mailAs = value; }
            }

            public string MailAttachmentsPath
            {
                get { return _Mmilattachmemntpath; }
                set { _Mmilattachmemntpath = value; }
            }
            public string ZipAttachement
            {
                get { return _ZipAttachement; }
                set { _ZipAttachement = value; }
            }

            public string SentOn
            {
                get { return _SentOn; }
                set { _SentOn = value; }
            }
            /// <summary>
            /// Larger of the two values, oldval on a tie: getMax(0, 1) is 1.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval)
                    return newVal;
                else
                    return oldval;
            }
        }
        //class  of PendingTelegram
        public class PenddingTelegram
        {
            /// <summary>
            /// Holds one TELEGRAM entry. The ten properties match the element names one to one, and
            /// TelegramID is the key for the update and the delete.
            /// </summary>
            private string _teleid;
            private string _mobile;
            private string _msg;
            private string _flag;
            private string _date;
            private string _schedulerdate;
            private string _pendingflag;
            private string _expirydate;
            private string _tokenid;
            private string _chatid;

            public string TelegramID
            {
                get { return _teleid; }
                set { _teleid = value; }
            }

            public string MOBILE
            {
                get { return _mobile; }
                set { _mobile = value; }
            }

            public string MESSAGE
            {
                get { return _msg; }
                set { _msg = value; }
            }

            public string FLAG
            {
                get { return _flag; }
                set { _flag = value; }
            }

            public string DATE
            {
                get { return _date; }
                set { _date = value; }
            }

            public string SCHEDULERDATE
            {
                get { return _schedulerdate; }
                set { _schedulerdate = value; }
            }


            public string PENDINGFLAG
            {
                get { return _pendingflag; }
                set { _pendingflag = value; }
            }

            public string EXPIRYDATE
            {
                get { return _expirydate; }
                set { _expirydate = value; }
            }

            public string TOKENID
            {
                get { return _tokenid; }
                set { _tokenid = value; }
            }

            public string CHATID
            {
                get { return _chatid; }
                set { _chatid = value; }
            }

            /// <summary>
            /// Larger of the two values, oldval on a tie: getMax(10, 10) returns oldval, 10.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval)
                    return newVal;
                else
                    return oldval;
            }
        }

        public class PenddingSMSXml
        {
            /// <summary>
            /// Holds one SMS entry of PendingSMS.xml. Property names equal the element names, and
            /// SMSID is the key the update matches on.
            /// </summary>
            private string _smsid;
            private string _mobile;
            private string _msg;
            private string _flag;
            private string _date;
            private string _schedulerdate;
            private string _pendingflag;
            private string _expirydate;

            public string SMSID

            {
                get { return _smsid; }
                set { _smsid = value; }
            }

            public string MOBILE
            {
                get { return _mobile; }
                set { _mobile = value; }
            }

            public string MSG
            {
                get { return _msg; }
                set { _msg = value; }
            }

            public string FLAG
            {
                get { return _flag; }
                set { _flag = value; }
            }

            public string DATE
            {
                get { return _date; }
                set { _date = value; }
            }

            public string SCHEDULERDATE
            {
                get { return _schedulerdate; }
                set { _schedulerdate = value; }
            }


            public string PENDINGFLAG
            {
                get { return _pendingflag; }
                set { _pendingflag = value; }
            }

            public string EXPIRYDATE
            {
                get { return _expirydate; }
                set { _expirydate = value; }
            }

            /// <summary>
            /// Larger of the two values, oldval on a tie: getMax(4, -1) is 4.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval)
                    return newVal;
                else
                    return oldval;
            }
        }


        public class SmSSetting
        {
            /// <summary>
            /// Holds the single settings record from Settings.xml. SUserName is backed by
            /// _userName, and each property maps to the element of the same name.
            /// </summary>
            private string _userName;
            private string _url;
            private string _urlpassword;
            private string _msgSendReport;
            private string _sUserPassword;
            private string _urlUserName;
            private string _websites;

            public string SUserName
            {
                get { return _userName; }
                set { _userName = value; }
            }

            public string Url
            {
                get { return _url; }
                set { _url = value; }
            }

            public string UrlPassword
            {
                get { return _urlpassword; }
                set { _urlpassword = value; }
            }

            public string MsgSendReport
            {
                get { return _msgSendReport; }
                set { _msgSendReport = value; }
            }

            public string SUserPassword
            {
                get { return _sUserPassword; }
                set { _sUserPassword = value; }
            }

            public string UrlUserName
            {
                get { return _urlUserName; }
                set { _urlUserName = value; }
            }

            public string Websites
            {
                get { return _websites; }
                set { _websites = value; }
            }

            /// <summary>
            /// Larger of the two values, oldval on a tie: getMax(-5, 0) is 0.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval)
                    return newVal;
                else
                    return oldval;
            }
        }

        //Class of PendingMailXML
        public class PendingMailXML
        {
            /// <summary>
            /// Carries one mail for insertXmlNodePendingMail. MailFrom here maps to the element of
            /// the same name, and all fourteen fields are written into the raw file.
            /// </summary>
            private string _id;
            private string _scheduledDateTime;
            private string _mailFrom;
            private string _mailTo;
            private string _mailCC;
            private string _mailBCC;
            private string _mailBodyFormat;
            private string _mailImportance;
            private string _mailSubjet;
            private string _mailBody;
            private string _mailAs;
            private string _mailAttachmentsPath;
            private string _sentOn;
            private string _zipAttachement;

            public string ID
            {
                get { return _id; }
                set { _id = value; }
            }

            public string ScheduledDateTime
            {
                get { return _scheduledDateTime; }
                set { _scheduledDateTime = value; }
            }

            public string MailFrom
            {
                get { return _mailFrom; }
                set { _mailFrom = value; }
            }

            public string MailTo
            {
                get { return _mailTo; }
                set { _mailTo = value; }
            }

            public string MailCC
            {
                get { return _mailCC; }
                set { _mailCC = value; }
            }

            public string MailBCC
            {
                get { return _mailBCC; }
                set { _mailBCC = value; }
            }

            public string MailBodyFormat
            {
                get { return _mailBodyFormat; }
                set { _mailBodyFormat = value; }
            }

            public string MailImportance
            {
                get { return _mailImportance; }
                set { _mailImportance = value; }
            }

            public string MailSubjet
            {
                get { return _mailSubjet; }
                set { _mailSubjet = value; }
            }

            public string MailBody
            {
                get { return _mailBody; }
                set { _mailBody = value; }
            }

            public string MailAs
            {
                get { return _mailAs; }
                set { _mailAs = value; }
            }

            public string MailAttachmentsPath
            {
                get { return _mailAttachmentsPath; }
                set { _mailAttachmentsPath = value; }
            }

            public string SentOn
            {
                get { return _sentOn; }
                set { _sentOn = value; }
            }

            public string ZipAttachement
            {
                get { return _zipAttachement; }
                set { _zipAttachement = value; }
            }
        }

        //Class for reading and writing INI files
        public class IniFile
        {
            /// <summary>
            /// Full path of the INI file given to the constructor. If it holds no folder part, the
            /// Windows profile functions look for the file in the Windows folder rather than the
            /// current one.
            /// </summary>
            public string path;

            /// <summary>
            /// Binding to the Windows call that writes a key under a section, creating the section,
            /// key or file as needed. A null value deletes the key, and a null key deletes the
            /// whole section.
            /// </summary>
            [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
            private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

            /// <summary>
            /// Binding to the Windows call that copies a key's value, or the given default, into
            /// retVal and returns the number of characters copied.
            /// </summary>
            [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
            private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

            public IniFile(string INIPath)
            {
                path = INIPath;
            }

            /// <summary>
            /// Passes Section, Key and Value straight to the Windows call with the stored path, so
            /// the null rules of that call apply here too.
            /// </summary>
            public void IniWriteValue(string Section, string Key, string Value)
            {
                WritePrivateProfileString(Section, Key, Value, path);
            }

            public string IniReadValue(string Section, string Key)
            {
                // The buffer holds 255 characters, so a longer value comes back cut short. A
                // missing section or key yields the empty default passed below.
                StringBuilder valueBuilder = new StringBuilder(255);
                int length = GetPrivateProfileString(Section, Key, "", valueBuilder, 255, path);
                return valueBuilder.ToString();
            }
        }
    }


}
