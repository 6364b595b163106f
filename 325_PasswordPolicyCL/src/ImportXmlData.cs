/*
 * Stores favourite reports, their per-user rows, pending and sent mails, pending SMS and Telegram
 * messages, and a settings record in small XML files. It reads each file into lists of the nested
 * string-only record classes and writes single records back by appending, by overwriting matching
 * rows, or by removing them. Most methods find their folder through getPath, which reads one value
 * from a database settings table over ODBC on every call; the Telegram methods use a Documents
 * folder beside the running executable. Each XML method loads the whole file into an XmlDocument,
 * edits it in memory and saves it back, catching its own exceptions and passing them to
 * WriteToLog. A nested IniFile wraps the Windows profile-string functions for INI files.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Web;
using System.IO;
using System.Diagnostics;
using System.Configuration;
using System.Data.Odbc;
using System.Runtime.InteropServices;

namespace PasswordPolicyCL
{
    /// <summary>
    /// Holds the state shared by all the XML helpers. The public path fields and the database
    /// setting fields are overwritten by almost every call, so after a call they describe only that
    /// call, and one instance used from several threads would mix them up.
    /// </summary>
    public class ImportXmlData
    {
        /// All Class Variables here ////
        public string connectionString;
        /// <summary>
        /// Filled from the SqlConnectionString app setting each time getPath runs.
        /// connectionString, declared just above, is filled from ConnectionString in the same call
        /// and is the one that opens the ODBC connection.
        /// </summary>
        public string SqlConnectionString;
        /// <summary>
        /// Scratch path rewritten by nearly every method. In the readers it holds the folder
        /// returned by getPath; in the updates, inserts and deletes it holds the full file path
        /// that is loaded and saved.
        /// </summary>
        public string pathstr = string.Empty;
        /// <summary>
        /// Full file path built by the readers as the getPath folder plus a file name. The updates,
        /// inserts and deletes leave it unchanged, so it may still show an earlier read.
        /// </summary>
        public string FileNamePathstr = string.Empty;
        public int MaxId = 0;
        /// <summary>
        /// Raised once for each FAVOURITEREPORT node that ReadToFavouriteReportXml visits and never
        /// reset by this class. For example, two reads of a file with 4 rows leave it at 8.
        /// </summary>
        public int Counter = 0;
        /// <summary>
        /// Replaced by a new ODBC connection on each getPath call and closed at the end of that
        /// call's query.
        /// </summary>
        private OdbcConnection conn;
        /// <summary>
        /// One FAVOURITEREPORT row. Every value, including number-like ones such as SendAt, is kept
        /// as the exact text of its XML element. When the reader finds an empty element it leaves
        /// the matching property null, except for Id and CriteriaControlValue.
        /// </summary>
        public class FavouriteReport
        {
            #region Declaration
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
            #endregion

            #region Properties
            /// <summary>
            /// Key used by updateXmlNodeFavouriteReport, deleteXmlNodeFavouriteReport and
            /// deleteXmlNodeFavouriteReportNew to find the row. It is compared as exact text, so
            /// "7" and "07" are different rows.
            /// </summary>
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
            /// <summary>
            /// Stored in the element named Executeperuser, and the reader, the update and the
            /// insert all use that spelling. XPath names are case-sensitive, so a file with
            /// ExecutePerUser as the element name fails to read.
            /// </summary>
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
            /// Parsed with Convert.ToInt32 by updateXmlNodeFavouriteReport whenever it is
            /// non-empty. A value that is not a whole number, such as "9am", makes that update
            /// throw and return without saving the row.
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
            /// <summary>
            /// updateXmlNodeFavouriteReport writes this value only under a rule tied to SendAt, not
            /// on its own emptiness test like the other fields.
            /// </summary>
            public string StartEndTime
            {
                get { return _startEndTime; }
                set { _startEndTime = value; }
            }
            /// <summary>
            /// When its element is empty, the reader sets this one property to string.Empty instead
            /// of leaving it null.
            /// </summary>
            public string CriteriaControlValue
            {
                get { return _criteriaControlValue; }
                set { _criteriaControlValue = value; }
            }

            #endregion
        }
        /// <summary>
        /// One FAVOURITEREPORTUSERS row linking a favourite report to a user. FavouriteId is the
        /// match key for the update and the deletes. The reader always assigns UserId, even when
        /// its element is empty.
        /// </summary>
        public class FavouriteReportUsers
        {
            #region "Declaration"

            private string _FavouriteId;
            private string _GraphType;
            private string _IsPreProcessed;
            private string _DisplayOrder;
            private string _UserId;
            private string _IsDashboard;

            #endregion

            #region "Propperties"

            /// <summary>
            /// Compared as text by UpdateXmlNodeFavouriteReportUsers and
            /// deleteXmlNodeFavouriteReportUsersNew, but parsed as an Int32 by
            /// deleteXmlNodeFavouriteReportUsers. The same stored value can therefore match in one
            /// method and not in another.
            /// </summary>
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
            #endregion

            #region "Methods"

            /// <summary>
            /// Returns the larger of two ints and keeps oldval on a tie. For example, getMax(3, 7)
            /// is 7 and getMax(5, 5) is 5. Calling it as max = getMax(max, next) over a sequence
            /// leaves the running maximum in max.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval) return newVal; else return oldval;
            }

            #endregion

        }
        /// <summary>
        /// One record of MailSent.xml, stored as a Mail element under a root that is also named
        /// Mail. The reader, the update and the insert all map the MailFor property to the MailFrom
        /// element.
        /// </summary>
        public class MailSent
        {
            #region "Declaration"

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

            #endregion

            #region "Propperties"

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
            #endregion

            #region "Methods"

            /// <summary>
            /// Same larger-of-two rule as FavouriteReportUsers.getMax. With negatives, getMax(-4,
            /// -9) is -4 because -9 is not greater than -4.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval) return newVal; else return oldval;
            }

            #endregion

        }

        /// <summary>
        /// Record of PendingMail.xml, filled by ReadToPendingMailXml and written back by
        /// updateXmlNodePendingMai. Its MailForm property is mapped to the MailFrom element in both
        /// directions.
        /// </summary>
        public class PenddingXml
        {
            #region "Declaration"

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


            #endregion

            #region "Propperties"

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



            #endregion

            #region "Methods"

            /// <summary>
            /// Returns newVal only when it is strictly greater than oldval, so getMax(10, 10) is 10
            /// (oldval) and getMax(10, 11) is 11.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval) return newVal; else return oldval;
            }

            #endregion

        }

        /// <summary>
        /// One TELEGRAM element of PendingTelegram.xml. TelegramID is the key that
        /// updateTELEXmlNode and deleteTeleNode compare as exact text. TOKENID and CHATID go only
        /// to Telegram rows and have no counterpart in the SMS record.
        /// </summary>
        public class PenddingTelegram
        {
            #region "Declaration"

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

            #endregion
            #region "Propperties"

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

            #endregion
            #region "Methods"

            /// <summary>
            /// Larger-of-two helper with the same tie rule as the other getMax methods: equal
            /// inputs return oldval.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval) return newVal; else return oldval;
            }

            #endregion
        }

        /// <summary>
        /// One SMS element of the pending SMS files. insertXmlNodePendingSMS writes TemplateId, but
        /// ReadToPendingSMSXml does not read it and updateXmlNodePendingSMS does not rewrite it, so
        /// an update keeps the stored TemplateId.
        /// </summary>
        public class PenddingSMSXml
        {
            #region "Declaration"

            private string _smsid;
            private string _mobile;
            private string _msg;
            private string _templateid;
            private string _flag;
            private string _date;
            private string _schedulerdate;
            private string _pendingflag;
            private string _expirydate;

            #endregion

            #region "Propperties"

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
            public string TemplateId
            {
                get { return _templateid; }
                set { _templateid = value; }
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
            #endregion

            #region "Methods"

            /// <summary>
            /// Returns the larger of the two ints, for example getMax(0, -1) is 0.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval) return newVal; else return oldval;
            }

            #endregion

        }
        /// <summary>
        /// Values of the Setting root element, read by ReadTosettings. Nothing in this class writes
        /// them back to the file.
        /// </summary>
        public class SmSSetting
        {
            #region "Declaration"

            private string _userName;
            private string _url;
            private string _urlpassword;
            private string _msgSendReport;
            private string _sUserPassword;
            private string _urlUserName;
            private string _websites;
            #endregion
            #region "Propperties"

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
            #endregion
            #region "Methods"

            /// <summary>
            /// Larger-of-two helper, identical in behaviour to the other nested getMax methods.
            /// </summary>
            public int getMax(int oldval, int newVal)
            {
                if (newVal > oldval) return newVal; else return oldval;
            }
            #endregion
        }

        /// <summary>
        /// Input record for insertXmlNodePendingMail. Unlike PenddingXml, its MailFrom property
        /// goes to the MailFrom element under the same name.
        /// </summary>
        public class PendingMailXML
        {
            #region "Declaration"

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
            private string _filepathname;


            #endregion

            #region "Propperties"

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
            public string FilePathName
            {
                get { return _filepathname; }
                set { _filepathname = value; }
            }
            #endregion

        }

        /// <summary>
        /// Thin wrapper over the kernel32 profile-string functions, bound to one INI file path
        /// given at construction. Nothing is cached: each read or write calls straight into the
        /// native function on that file.
        /// </summary>
        public class IniFile
        {
            /// <summary>
            /// Passed unchanged as the file path to every native call made through this instance.
            /// </summary>
            public string path;

            /// <summary>
            /// Bound by name to the kernel32 export. With the default character set the strings are
            /// marshalled as ANSI, so characters outside the system code page may not survive a
            /// round trip.
            /// </summary>
            [DllImport("kernel32")]
            private static extern long WritePrivateProfileString(string section, string key,
                string val, string filePath);
            /// <summary>
            /// Copies the value into retVal, limited to size characters including the terminating
            /// null, and returns the number of characters copied. The def text is used when the
            /// section or key is not found.
            /// </summary>
            [DllImport("kernel32")]
            private static extern int GetPrivateProfileString(string section, string key,
                string def, StringBuilder retVal,
                int size, string filePath);

            /**
     * INIFile Constructor.
     * 
     * PARAMETER: INIPath - file path 
     */
            public IniFile(string INIPath)
            {
                // Only stores the path. The file is not opened or checked until the first read or
                // write.
                path = INIPath;
            }

            /**
             * Write Data to the INI File
             * 
             * PARAMETER: Section - Section name
             * PARAMETER: Key - Key Name
             * PARAMETER: Value - Value Name
             */
            public void IniWriteValue(string Section, string Key, string Value)
            {
                // The native function creates the file, section or key as needed, and a null Value
                // passed through to it deletes the key.
                WritePrivateProfileString(Section, Key, Value, path);
            }

            /**
             * Read Data from the INI File
             * 
             * PARAMETER: Section - Section name
             * PARAMETER: Key - Key Name
             */
            public string IniReadValue(string Section, string Key)
            {
                // The buffer holds 255 characters, so longer values come back cut short. A
                // 300-character value, for example, returns its first 254 characters, because one
                // slot is taken by the terminating null.
                StringBuilder temp = new StringBuilder(255);
                // The empty default means a missing section or key reads as an empty string, the
                // same result as a key that is present but empty.
                int i = GetPrivateProfileString(Section, Key, "", temp, 255, path);
                return temp.ToString();
            }
        }

        /// <summary>
        /// This function reads and stores data from XMl file
        /// </summary>
        /// <returns>list of objects of class</returns>
        public List<FavouriteReport> ReadToFavouriteReportXml()
        {
            // The list is returned whatever happens below. After an exception it holds every
            // record completed before the failure, and the exception itself is only logged.
            List<FavouriteReport> taskcollection = new List<FavouriteReport>();
            FavouriteReport taskElement = new FavouriteReport();
            try
            {
                // getPath queries the database. If that fails it returns an empty string, and the
                // file name below becomes relative: just FavouriteReport.xml, looked up in the
                // process's current directory.
                pathstr = getPath();
                // The file name is appended with no separator, so the stored folder value needs a
                // trailing backslash. For example, D:\Mailer\ gives D:\Mailer\FavouriteReport.xml.
                FileNamePathstr = pathstr + "FavouriteReport.xml";
                // A missing file is logged and an empty list returned. Only the insert methods
                // create the file.
                if (!File.Exists(FileNamePathstr))
                {
                    WriteToLog("ReadToFavouriteReportXml()", "FavouriteReport.xml does not exists at given path");
                }
                else
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(FileNamePathstr);

                    // Rows are FAVOURITEREPORT elements directly under a DocumentElement root. A
                    // file whose root has another name yields no rows and no error.
                    XmlNodeList UserFormNodes = document.SelectNodes("/DocumentElement/FAVOURITEREPORT");
                    foreach (XmlNode node in UserFormNodes)
                    {
                        FavouriteReport _FavouriteReport = new FavouriteReport();
                        // Counted before any field is read, so a row that then fails on a missing
                        // element has still raised Counter by one.
                        Counter++;
                        // Id is copied without the empty check the other fields get, so an empty
                        // Id element gives an empty string rather than null.
                        _FavouriteReport.Id = node.SelectSingleNode("Id").InnerText;
                        // Each named child must exist. For a missing child SelectSingleNode
                        // returns null, the InnerText call then throws, and the catch below ends
                        // the whole read, leaving this row and all later rows out of the list.
                        if (node.SelectSingleNode("ControlId").InnerText != "")
                        {
                            _FavouriteReport.ControlId = node.SelectSingleNode("ControlId").InnerText;
                        }
                        if (node.SelectSingleNode("UserId").InnerText != "")
                        {
                            _FavouriteReport.UserId = node.SelectSingleNode("UserId").InnerText;
                        }
                        if (node.SelectSingleNode("ReportTitle").InnerText != "")
                        {
                            _FavouriteReport.ReportTitle = node.SelectSingleNode("ReportTitle").InnerText;
                        }
                        if (node.SelectSingleNode("Criteria").InnerText != "")
                        {
                            _FavouriteReport.Criteria = node.SelectSingleNode("Criteria").InnerText;
                        }
                        if (node.SelectSingleNode("Format").InnerText != "")
                        {
                            _FavouriteReport.Format = node.SelectSingleNode("Format").InnerText;
                        }
                        if (node.SelectSingleNode("Action").InnerText != "")
                        {
                            _FavouriteReport.Action = node.SelectSingleNode("Action").InnerText;
                        }
                        if (node.SelectSingleNode("Frequency").InnerText != "")
                        {
                            _FavouriteReport.Frequency = node.SelectSingleNode("Frequency").InnerText;
                        }
                        if (node.SelectSingleNode("ExecutedOn").InnerText != "")
                        {
                            _FavouriteReport.ExecutedOn = node.SelectSingleNode("ExecutedOn").InnerText;
                        }
                        // Same Executeperuser spelling as the update and the insert use, so all
                        // three stay compatible with files written here.
                        if (node.SelectSingleNode("Executeperuser").InnerText != "")
                        {
                            _FavouriteReport.ExecutePerUser = node.SelectSingleNode("Executeperuser").InnerText;
                        }
                        if (node.SelectSingleNode("IsCompanyDashboard").InnerText != "")
                        {
                            _FavouriteReport.IsCompanyDashboard = node.SelectSingleNode("IsCompanyDashboard").InnerText;
                        }
                        if (node.SelectSingleNode("SendMailAs").InnerText != "")
                        {
                            _FavouriteReport.SendMailAs = node.SelectSingleNode("SendMailAs").InnerText;
                        }
                        if (node.SelectSingleNode("DayFrequency").InnerText != "")
                        {
                            _FavouriteReport.DayFrequency = node.SelectSingleNode("DayFrequency").InnerText;
                        }
                        if (node.SelectSingleNode("SendAt").InnerText != "")
                        {
                            _FavouriteReport.SendAt = node.SelectSingleNode("SendAt").InnerText;
                        }
                        if (node.SelectSingleNode("TimeFrequency").InnerText != "")
                        {
                            _FavouriteReport.TimeFrequency = node.SelectSingleNode("TimeFrequency").InnerText;
                        }
                        if (node.SelectSingleNode("StartEndTime").InnerText != "")
                        {
                            _FavouriteReport.StartEndTime = node.SelectSingleNode("StartEndTime").InnerText;
                        }
                        // Consumers can use CriteriaControlValue without a null check, while the
                        // other optional fields stay null when their element is empty.
                        if (node.SelectSingleNode("CriteriaControlValue").InnerText != "")
                        {
                            _FavouriteReport.CriteriaControlValue = node.SelectSingleNode("CriteriaControlValue").InnerText;
                        }
                        else
                        {
                            _FavouriteReport.CriteriaControlValue = string.Empty;
                        }

                        taskcollection.Add(_FavouriteReport);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Load, such as malformed XML, and from missing children end up
                // here. They are logged with their full text and not rethrown.
                this.WriteToLog("Exception(ReadToPendingXml):", ex.ToString());

            }
            return taskcollection;
        }
        /// <summary>
        /// Reads every Mail record of MailSent.xml into MailSent objects and copies ten fields.
        /// MailBody, MailAs, SentOn and ZipAttachement stay null, even though insertXmlNodeMailSent
        /// writes them into the file.
        /// </summary>
        public List<MailSent> ReadToMailSentXml()
        {
            List<MailSent> taskcollection = new List<MailSent>();
            try
            {
                pathstr = getPath();
                FileNamePathstr = pathstr + "MailSent.xml";
                // A missing file is logged and an empty list returned, without creating the file.
                if (!File.Exists(FileNamePathstr))
                {
                    WriteToLog("ReadToMailSentXml()", "MailSent.xml does not exists at given path");
                }
                else
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(pathstr + "\\MailSent.xml");

                    // Records are Mail elements directly under a root also named Mail, the shape
                    // insertXmlNodeMailSent creates. Mail elements nested any deeper are not
                    // matched.
                    XmlNodeList UserFormNodes = document.SelectNodes("/Mail/Mail");
                    foreach (XmlNode node in UserFormNodes)
                    {
                        MailSent _taskElement = new MailSent();
                        // ID is copied unconditionally. Each remaining field is set only when its
                        // element has text, so empty elements leave nulls.
                        _taskElement.ID = node.SelectSingleNode("ID").InnerText;
                        if (node.SelectSingleNode("ScheduledDateTime").InnerText != "")
                        {
                            _taskElement.ScheduledDateTime = node.SelectSingleNode("ScheduledDateTime").InnerText;
                        }
                        if (node.SelectSingleNode("MailFrom").InnerText != "")
                        {
                            // The MailFrom element fills the property named MailFor.
                            _taskElement.MailFor = node.SelectSingleNode("MailFrom").InnerText;
                        }
                        if (node.SelectSingleNode("MailTo").InnerText != "")
                        {
                            _taskElement.MailTo = node.SelectSingleNode("MailTo").InnerText;
                        }
                        if (node.SelectSingleNode("MailCC").InnerText != "")
                        {
                            _taskElement.MailCC = node.SelectSingleNode("MailCC").InnerText;
                        }
                        if (node.SelectSingleNode("MailBCC").InnerText != "")
                        {
                            _taskElement.MailBCC = node.SelectSingleNode("MailBCC").InnerText;
                        }
                        if (node.SelectSingleNode("MailBodyFormat").InnerText != "")
                        {
                            _taskElement.MailBodyFormat = node.SelectSingleNode("MailBodyFormat").InnerText;
                        }
                        if (node.SelectSingleNode("MailImportance").InnerText != "")
                        {
                            _taskElement.MailImportance = node.SelectSingleNode("MailImportance").InnerText;
                        }
                        if (node.SelectSingleNode("MailSubjet").InnerText != "")
                        {
                            _taskElement.MailSubjet = node.SelectSingleNode("MailSubjet").InnerText;
                        }
                        if (node.SelectSingleNode("MailAttachmentsPath").InnerText != "")
                        {
                            _taskElement.MailAttachmentsPath = node.SelectSingleNode("MailAttachmentsPath").InnerText;
                        }
                        // The record is added only after all ten lookups succeed. A missing child
                        // element throws first, and this record and the rest are dropped.
                        taskcollection.Add(_taskElement);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so the caller gets the records read before the failure.
                WriteToLog("Exception(ReadToMailSentXml):", ex.ToString());

            }
            return taskcollection;
        }

        /// <summary>
        /// Reads PendingTelegram.xml from a Documents folder beside the running executable instead
        /// of the database-configured folder. It never calls getPath, so it works without the ODBC
        /// connection.
        /// </summary>
        public List<PenddingTelegram> ReadToPendingTelegram()
        {
            // MainModule.FileName is the full path of the process executable, and GetDirectoryName
            // strips the file name. For a host at C:\App\Host.exe the file read is
            // C:\App\Documents\PendingTelegram.xml.
            string processPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string ImportprocessPath = System.IO.Path.GetDirectoryName(processPath);
            List<PenddingTelegram> tasks = new List<PenddingTelegram>();
            try
            {
                // When the file is absent the method logs an informational line and returns the
                // empty list.
                if (File.Exists(ImportprocessPath + "\\Documents\\PendingTelegram.xml"))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ImportprocessPath + "\\Documents\\PendingTelegram.xml");

                    // Only TELEGRAM elements directly under a PendingTelegram root are read, the
                    // root that insertteleXmlNode gives a new file.
                    XmlNodeList UserFormNodes = document.SelectNodes("/PendingTelegram/TELEGRAM");
                    foreach (XmlNode node in UserFormNodes)
                    {
                        PenddingTelegram _taskElement = new PenddingTelegram();
                        // Here even the key TelegramID is left null when its element is empty, so
                        // code that matches on it may receive null.
                        if (node.SelectSingleNode("TelegramID").InnerText != "")
                        {
                            _taskElement.TelegramID = node.SelectSingleNode("TelegramID").InnerText;
                        }
                        if (node.SelectSingleNode("MOBILE").InnerText != "")
                        {
                            _taskElement.MOBILE = node.SelectSingleNode("MOBILE").InnerText;
                        }
                        if (node.SelectSingleNode("MESSAGE").InnerText != "")
                        {
                            _taskElement.MESSAGE = node.SelectSingleNode("MESSAGE").InnerText;
                        }
                        if (node.SelectSingleNode("FLAG").InnerText != "")
                        {
                            _taskElement.FLAG = node.SelectSingleNode("FLAG").InnerText;
                        }
                        if (node.SelectSingleNode("DATE").InnerText != "")
                        {
                            _taskElement.DATE = node.SelectSingleNode("DATE").InnerText;
                        }
                        if (node.SelectSingleNode("SCHEDULERDATE").InnerText != "")
                        {
                            _taskElement.SCHEDULERDATE = node.SelectSingleNode("SCHEDULERDATE").InnerText;
                        }
                        if (node.SelectSingleNode("PENDINGFLAG").InnerText != "")
                        {
                            _taskElement.PENDINGFLAG = node.SelectSingleNode("PENDINGFLAG").InnerText;
                        }
                        if (node.SelectSingleNode("EXPIRYDATE").InnerText != "")
                        {
                            _taskElement.EXPIRYDATE = node.SelectSingleNode("EXPIRYDATE").InnerText;
                        }
                        if (node.SelectSingleNode("TOKENID").InnerText != "")
                        {
                            _taskElement.TOKENID = node.SelectSingleNode("TOKENID").InnerText;
                        }
                        if (node.SelectSingleNode("CHATID").InnerText != "")
                        {
                            _taskElement.CHATID = node.SelectSingleNode("CHATID").InnerText;
                        }
                        // Added only after all ten child lookups succeed. A TELEGRAM element
                        // missing any one child throws and ends the read.
                        tasks.Add(_taskElement);
                    }
                }
                else
                {
                    WriteToLog("Info:- " + "PendingTelegram.xml not exists", "");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the list read so far is returned.
                WriteToLog("Exception(ReadToPendingTeleGram):", ex.ToString());
            }
            return tasks;
        }


        /// <summary>
        /// Reads the Mail rows of PendingMail.xml in the PendingMail subfolder of the getPath
        /// folder. It copies ten fields and leaves MailBody, MailAs, SentOn and ZipAttachement
        /// null.
        /// </summary>
        public List<PenddingXml> ReadToPendingMailXml()
        {
            List<PenddingXml> taskcollection = new List<PenddingXml>();
            PenddingXml taskElement = new PenddingXml();
            try
            {
                pathstr = getPath();
                // Appended without a leading separator, so with a folder value of D:\Mailer\ the
                // file is D:\Mailer\PendingMail\PendingMail.xml.
                FileNamePathstr = pathstr + "PendingMail\\PendingMail.xml";
                if (!File.Exists(FileNamePathstr))
                {
                    WriteToLog("ReadToPendingMailXml()", "PendingMail.xml does not exists at given path");
                }
                else
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(FileNamePathstr);

                    // Expects Mail elements under a DocumentElement root. The PendingMail_Raw_
                    // files written by insertXmlNodePendingMail have another name and a
                    // PendingMail root, so this query does not cover them.
                    XmlNodeList UserFormNodes = document.SelectNodes("/DocumentElement/Mail");
                    foreach (XmlNode node in UserFormNodes)
                    {
                        PenddingXml _taskElement = new PenddingXml();
                        // ID is copied even when empty. It is the key that updateXmlNodePendingMai
                        // matches on.
                        _taskElement.ID = node.SelectSingleNode("ID").InnerText;
                        if (node.SelectSingleNode("ScheduledDateTime").InnerText != "")
                        {
                            _taskElement.ScheduledDateTime = node.SelectSingleNode("ScheduledDateTime").InnerText;
                        }
                        if (node.SelectSingleNode("MailFrom").InnerText != "")
                        {
                            // The MailFrom element fills the property named MailForm.
                            _taskElement.MailForm = node.SelectSingleNode("MailFrom").InnerText;
                        }
                        if (node.SelectSingleNode("MailTo").InnerText != "")
                        {
                            _taskElement.MailTo = node.SelectSingleNode("MailTo").InnerText;
                        }
                        if (node.SelectSingleNode("MailCC").InnerText != "")
                        {
                            _taskElement.MailCC = node.SelectSingleNode("MailCC").InnerText;
                        }
                        if (node.SelectSingleNode("MailBCC").InnerText != "")
                        {
                            _taskElement.MailBCC = node.SelectSingleNode("MailBCC").InnerText;
                        }
                        if (node.SelectSingleNode("MailBodyFormat").InnerText != "")
                        {
                            _taskElement.MailBodyFormat = node.SelectSingleNode("MailBodyFormat").InnerText;
                        }
                        if (node.SelectSingleNode("MailImportance").InnerText != "")
                        {
                            _taskElement.MailImportance = node.SelectSingleNode("MailImportance").InnerText;
                        }
                        if (node.SelectSingleNode("MailSubjet").InnerText != "")
                        {
                            _taskElement.MailSubjet = node.SelectSingleNode("MailSubjet").InnerText;
                        }
                        if (node.SelectSingleNode("MailAttachmentsPath").InnerText != "")
                        {
                            _taskElement.MailAttachmentsPath = node.SelectSingleNode("MailAttachmentsPath").InnerText;
                        }
                        taskcollection.Add(_taskElement);
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteToLog("Exception(ReadToPendingMailXml):", ex.ToString());
            }
            return taskcollection;
        }

        /// <summary>
        /// Reads the SMS elements of PendingSMS.xml in the getPath folder. TemplateId is not
        /// copied, so it is null on every returned object.
        /// </summary>
        public List<PenddingSMSXml> ReadToPendingSMSXml()
        {
            List<PenddingSMSXml> taskcollection = new List<PenddingSMSXml>();
            PenddingSMSXml taskElement = new PenddingSMSXml();
            try
            {
                pathstr = getPath();
                // A backslash is inserted before the file name, so a folder value without a
                // trailing separator still points inside that folder. For example, D:\Mailer gives
                // D:\Mailer\PendingSMS.xml.
                FileNamePathstr = pathstr + "\\PendingSMS.xml";
                if (!File.Exists(FileNamePathstr))
                {
                    WriteToLog("ReadToPendingSMSXml()", "PenddingSMSXml.xml does not exists at given path");
                }
                else
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(FileNamePathstr);

                    // Rows are SMS elements under a PendingSMS root, the root that
                    // insertXmlNodePendingSMS gives its files.
                    XmlNodeList UserFormNodes = document.SelectNodes("/PendingSMS/SMS");
                    foreach (XmlNode node in UserFormNodes)
                    {
                        PenddingSMSXml _taskElement = new PenddingSMSXml();
                        // SMSID is copied even when empty. It is the key that
                        // updateXmlNodePendingSMS matches on.
                        _taskElement.SMSID = node.SelectSingleNode("SMSID").InnerText;
                        if (node.SelectSingleNode("MOBILE").InnerText != "")
                        {
                            _taskElement.MOBILE = node.SelectSingleNode("MOBILE").InnerText;
                        }
                        if (node.SelectSingleNode("MSG").InnerText != "")
                        {
                            _taskElement.MSG = node.SelectSingleNode("MSG").InnerText;
                        }
                        if (node.SelectSingleNode("FLAG").InnerText != "")
                        {
                            _taskElement.FLAG = node.SelectSingleNode("FLAG").InnerText;
                        }
                        if (node.SelectSingleNode("DATE").InnerText != "")
                        {
                            _taskElement.DATE = node.SelectSingleNode("DATE").InnerText;
                        }
                        if (node.SelectSingleNode("SCHEDULERDATE").InnerText != "")
                        {
                            _taskElement.SCHEDULERDATE = node.SelectSingleNode("SCHEDULERDATE").InnerText;
                        }
                        if (node.SelectSingleNode("PENDINGFLAG").InnerText != "")
                        {
                            _taskElement.PENDINGFLAG = node.SelectSingleNode("PENDINGFLAG").InnerText;
                        }
                        if (node.SelectSingleNode("EXPIRYDATE").InnerText != "")
                        {
                            _taskElement.EXPIRYDATE = node.SelectSingleNode("EXPIRYDATE").InnerText;
                        }
                        // Added only after all seven lookups succeed. An SMS element missing
                        // MOBILE, MSG, FLAG or any other read child throws and ends the read.
                        taskcollection.Add(_taskElement);
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteToLog("Exception(ReadToPendingSMSXml):", ex.ToString());
            }
            return taskcollection;
        }

        /// <summary>
        /// Reads FAVOURITEREPORTUSERS rows of FavouriteReportUsers.xml. UserId is copied even when
        /// empty; the other five fields are copied only when non-empty.
        /// </summary>
        public List<FavouriteReportUsers> ReadToFavouriteReportUsersXml()
        {
            List<FavouriteReportUsers> taskcollection = new List<FavouriteReportUsers>();
            try
            {
                pathstr = getPath();
                // Same no-separator rule as FavouriteReport.xml, so the stored folder needs its
                // trailing backslash.
                FileNamePathstr = pathstr + "FavouriteReportUsers.xml";
                if (!File.Exists(FileNamePathstr))
                {
                    WriteToLog("ReadToFavouriteReportUsersXml()", "FavouriteReportUsers.xml does not exists at given path");
                }
                else
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(FileNamePathstr);

                    // Rows are FAVOURITEREPORTUSERS elements directly under a DocumentElement
                    // root.
                    XmlNodeList UserFormNodes = document.SelectNodes("/DocumentElement/FAVOURITEREPORTUSERS");
                    foreach (XmlNode node in UserFormNodes)
                    {
                        FavouriteReportUsers _FavouriteReportUsers = new FavouriteReportUsers();
                        // UserId comes first and unconditionally. Several rows may share a
                        // FavouriteId and differ only in UserId.
                        _FavouriteReportUsers.UserId = node.SelectSingleNode("UserId").InnerText;
                        if (node.SelectSingleNode("FavouriteId").InnerText != "")
                        {
                            _FavouriteReportUsers.FavouriteId = node.SelectSingleNode("FavouriteId").InnerText;
                        }
                        if (node.SelectSingleNode("IsDashboard").InnerText != "")
                        {
                            _FavouriteReportUsers.IsDashboard = node.SelectSingleNode("IsDashboard").InnerText;
                        }
                        if (node.SelectSingleNode("GraphType").InnerText != "")
                        {
                            _FavouriteReportUsers.GraphType = node.SelectSingleNode("GraphType").InnerText;
                        }
                        if (node.SelectSingleNode("IsPreProcessed").InnerText != "")
                        {
                            _FavouriteReportUsers.IsPreProcessed = node.SelectSingleNode("IsPreProcessed").InnerText;
                        }
                        if (node.SelectSingleNode("DisplayOrder").InnerText != "")
                        {
                            _FavouriteReportUsers.DisplayOrder = node.SelectSingleNode("DisplayOrder").InnerText;
                        }
                        // A row missing any of the six children throws before this line and ends
                        // the read.
                        taskcollection.Add(_FavouriteReportUsers);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(ReadToFavouriteReportUsersXml):", ex.ToString());
            }
            return taskcollection;
        }


        /// <summary>
        /// Reads Settings.xml from the getPath folder. The list holds one item when the file's root
        /// is named Setting and none otherwise.
        /// </summary>
        public List<SmSSetting> ReadTosettings()
        {
            List<SmSSetting> taskcollection = new List<SmSSetting>();
            try
            {
                pathstr = getPath();
                // Appended without a separator, like the other file names built from getPath here.
                FileNamePathstr = pathstr + "Settings.xml";

                if (!File.Exists(FileNamePathstr))
                {
                    WriteToLog("ReadTosettings()", "MailSent.xml does not exists at given path");
                }
                else
                {
                    XmlDocument document = new XmlDocument();
                    // The file is loaded from the same getPath() folder that the existence check
                    // above looks in.
                    document.Load(FileNamePathstr);

                    // The absolute path /Setting can only match the document element itself, so
                    // the loop runs at most once.
                    XmlNodeList UserFormNodes = document.SelectNodes("/Setting");
                    foreach (XmlNode node in UserFormNodes)
                    {
                        SmSSetting _taskElement = new SmSSetting();
                        // All seven child elements must be present. A missing one throws, and no
                        // setting is returned, because the single item is added only after all
                        // seven are read.
                        if (node.SelectSingleNode("SUserName").InnerText != "")
                        {
                            _taskElement.SUserName = node.SelectSingleNode("SUserName").InnerText;
                        }
                        if (node.SelectSingleNode("Url").InnerText != "")
                        {
                            _taskElement.Url = node.SelectSingleNode("Url").InnerText;
                        }
                        if (node.SelectSingleNode("UrlPassword").InnerText != "")
                        {
                            _taskElement.UrlPassword = node.SelectSingleNode("UrlPassword").InnerText;
                        }
                        if (node.SelectSingleNode("MsgSendReport").InnerText != "")
                        {
                            _taskElement.MsgSendReport = node.SelectSingleNode("MsgSendReport").InnerText;
                        }
                        if (node.SelectSingleNode("SUserPassword").InnerText != "")
                        {
                            _taskElement.SUserPassword = node.SelectSingleNode("SUserPassword").InnerText;
                        }
                        if (node.SelectSingleNode("UrlUserName").InnerText != "")
                        {
                            _taskElement.UrlUserName = node.SelectSingleNode("UrlUserName").InnerText;
                        }
                        if (node.SelectSingleNode("Websites").InnerText != "")
                        {
                            _taskElement.Websites = node.SelectSingleNode("Websites").InnerText;
                        }
                        taskcollection.Add(_taskElement);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and an empty list is returned in that case.
                WriteToLog("Exception(ReadTosettings):", ex.ToString());
            }
            return taskcollection;
        }


        /// <summary>
        /// Finds FAVOURITEREPORT rows whose Id text equals UpdateElement.Id, overwrites only the
        /// fields the caller filled in, and saves. It returns true if a matching row was saved; a
        /// missing file or no match returns false.
        /// </summary>
        public bool updateXmlNodeFavouriteReport(string path, FavouriteReport UpdateElement)
        {
            pathstr = getPath();
            pathstr += "FavouriteReport.xml";
            bool returnvalue = false;
            // The file is never created here. Updating a record that was never inserted is logged
            // and fails.
            if (File.Exists(pathstr))
            {
                try
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNodeList objNodeList = xmlDocument.SelectNodes("/DocumentElement/FAVOURITEREPORT");
                    foreach (XmlElement node in objNodeList)
                    {
                        // Every row is visited. If two rows share an Id both are changed, and the
                        // file is saved once for each match.
                        if (node.SelectSingleNode("Id").InnerText == UpdateElement.Id)
                        {

                            node.SelectSingleNode("Id").InnerText = UpdateElement.Id;
                            // Null or empty values are skipped, so this method can change a field
                            // but never clear it. StartEndTime below is the one exception.
                            if (!string.IsNullOrEmpty(UpdateElement.ControlId))
                            {
                                node.SelectSingleNode("ControlId").InnerText = UpdateElement.ControlId;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.UserId))
                            {
                                node.SelectSingleNode("UserId").InnerText = UpdateElement.UserId;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.ReportTitle))
                            {
                                node.SelectSingleNode("ReportTitle").InnerText = UpdateElement.ReportTitle;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.Criteria))
                            {
                                node.SelectSingleNode("Criteria").InnerText = UpdateElement.Criteria;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.Format))
                            {
                                node.SelectSingleNode("Format").InnerText = UpdateElement.Format;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.Action))
                            {
                                node.SelectSingleNode("Action").InnerText = UpdateElement.Action;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.Frequency))
                            {
                                node.SelectSingleNode("Frequency").InnerText = UpdateElement.Frequency;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.ExecutedOn))
                            {
                                node.SelectSingleNode("ExecutedOn").InnerText = UpdateElement.ExecutedOn;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.ExecutePerUser))
                            {
                                node.SelectSingleNode("Executeperuser").InnerText = UpdateElement.ExecutePerUser;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.IsCompanyDashboard))
                            {
                                node.SelectSingleNode("IsCompanyDashboard").InnerText = UpdateElement.IsCompanyDashboard;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.SendMailAs))
                            {
                                node.SelectSingleNode("SendMailAs").InnerText = UpdateElement.SendMailAs;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.DayFrequency))
                            {
                                node.SelectSingleNode("DayFrequency").InnerText = UpdateElement.DayFrequency;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.SendAt))
                            {
                                node.SelectSingleNode("SendAt").InnerText = UpdateElement.SendAt;
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.TimeFrequency))
                            {
                                node.SelectSingleNode("TimeFrequency").InnerText = UpdateElement.TimeFrequency;
                            }
                            // StartEndTime follows SendAt. If SendAt parses to 0, StartEndTime is
                            // written even when empty; for any other number it is written only
                            // when non-empty; when SendAt is empty it is left alone. For example,
                            // SendAt "0" with StartEndTime "" empties the element, while SendAt
                            // "2" with "" keeps the old value.
                            if (!string.IsNullOrEmpty(UpdateElement.SendAt))
                            {
                                // Convert.ToInt32 throws FormatException for text such as "9am"
                                // and OverflowException beyond the Int32 range. Either one jumps
                                // to the catch before this row is saved, and the method returns
                                // whatever earlier matches had set.
                                if (Convert.ToInt32(UpdateElement.SendAt) == 0)
                                {
                                    node.SelectSingleNode("StartEndTime").InnerText = UpdateElement.StartEndTime;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(UpdateElement.StartEndTime))
                                    {
                                        node.SelectSingleNode("StartEndTime").InnerText = UpdateElement.StartEndTime;
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(UpdateElement.CriteriaControlValue))
                            {
                                node.SelectSingleNode("CriteriaControlValue").InnerText = UpdateElement.CriteriaControlValue;
                            }
                            // Save writes the whole document, so each save also keeps the changes
                            // made to earlier matches.
                            xmlDocument.Save(pathstr);
                            returnvalue = true;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Load errors, missing child elements and parse failures all end here. They
                    // are logged, and returnvalue stays as it was.
                    WriteToLog("Exception(updateXmlNodeFavouriteReport()):", ex.ToString());
                }
            }
            else
            {
                WriteToLog("updateXmlNodeFavouriteReport()", "FavouriteReport.xml does not exists at given path");
            }
            return returnvalue;
        }
        /// <summary>
        /// Matches rows by FavouriteId as exact text and overwrites all six elements with
        /// UpdateElement's values, empty ones included.
        /// </summary>
        public bool UpdateXmlNodeFavouriteReportUsers(string path, FavouriteReportUsers UpdateElement)
        {
            pathstr = getPath();
            pathstr += "FavouriteReportUsers.xml";
            bool returnvalue = false;
            // A missing file is logged and false returned. The file is never created here.
            if (File.Exists(pathstr))
            {
                try
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNodeList objNodeList = xmlDocument.SelectNodes("/DocumentElement/FAVOURITEREPORTUSERS");
                    foreach (XmlElement node in objNodeList)
                    {
                        // If several rows share a FavouriteId, for example one per user, every one
                        // of them receives the same UserId and settings, because UserId is not
                        // part of the key.
                        if (node.SelectSingleNode("FavouriteId").InnerText == UpdateElement.FavouriteId)
                        {
                            node.SelectSingleNode("FavouriteId").InnerText = UpdateElement.FavouriteId;
                            node.SelectSingleNode("UserId").InnerText = UpdateElement.UserId;
                            node.SelectSingleNode("IsDashboard").InnerText = UpdateElement.IsDashboard;
                            node.SelectSingleNode("GraphType").InnerText = UpdateElement.GraphType;
                            node.SelectSingleNode("IsPreProcessed").InnerText = UpdateElement.IsPreProcessed;
                            node.SelectSingleNode("DisplayOrder").InnerText = UpdateElement.DisplayOrder;
                            // Saved once per matching row. Each save writes the whole document,
                            // including the earlier changes.
                            xmlDocument.Save(pathstr);
                            returnvalue = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteToLog("Exception(UpdateXmlNodeFavouriteReportUsers()):", ex.ToString());
                }
            }
            else
            {
                WriteToLog("UpdateXmlNodeFavouriteReportUsers()", "FavouriteReportUsers.xml does not exists at given path");
            }
            return returnvalue;
        }
        /// <summary>
        /// Rewrites every Mail row of PendingMail\PendingMail.xml whose ID equals UpdateElement.ID,
        /// replacing all fourteen child elements.
        /// </summary>
        public bool updateXmlNodePendingMai(string path, PenddingXml UpdateElement)
        {
            pathstr = getPath();
            pathstr += "\\PendingMail\\PendingMail.xml";
            bool returnvalue = false;
            // A missing file is logged and false returned. The file is never created here.
            if (File.Exists(pathstr))
            {
                try
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNodeList objNodeList = xmlDocument.SelectNodes("/DocumentElement/Mail");
                    foreach (XmlElement node in objNodeList)
                    {
                        // Each of the fourteen child elements must already exist in the matched
                        // row. A missing one makes SelectSingleNode return null, the assignment
                        // throws, and that row is not saved.
                        if (node.SelectSingleNode("ID").InnerText == UpdateElement.ID)
                        {

                            node.SelectSingleNode("ID").InnerText = UpdateElement.ID;
                            node.SelectSingleNode("ScheduledDateTime").InnerText = UpdateElement.ScheduledDateTime;
                            node.SelectSingleNode("MailFrom").InnerText = UpdateElement.MailForm;
                            node.SelectSingleNode("MailTo").InnerText = UpdateElement.MailTo;
                            node.SelectSingleNode("MailCC").InnerText = UpdateElement.MailCC;
                            node.SelectSingleNode("MailBCC").InnerText = UpdateElement.MailBCC;
                            node.SelectSingleNode("MailBodyFormat").InnerText = UpdateElement.MailBodyFormat;
                            node.SelectSingleNode("MailImportance").InnerText = UpdateElement.MailImportance;
                            node.SelectSingleNode("MailSubjet").InnerText = UpdateElement.MailSubjet;
                            // MailBody, MailAs, SentOn and ZipAttachement are overwritten too,
                            // although ReadToPendingMailXml does not load them. An object built
                            // only by that reader carries whatever these four properties hold.
                            node.SelectSingleNode("MailBody").InnerText = UpdateElement.MailBody;

                            node.SelectSingleNode("MailAs").InnerText = UpdateElement.MailAs;
                            node.SelectSingleNode("MailAttachmentsPath").InnerText = UpdateElement.MailAttachmentsPath;
                            node.SelectSingleNode("SentOn").InnerText = UpdateElement.SentOn;
                            node.SelectSingleNode("ZipAttachement").InnerText = UpdateElement.ZipAttachement;
                            // One save per matching row, each writing the whole document.
                            xmlDocument.Save(pathstr);
                            returnvalue = true;
                        }
                    }

                }
                catch (Exception ex)
                {
                    WriteToLog("Exception(updateXmlNodePendingMai()):", ex.ToString());
                }
            }
            else
            {
                WriteToLog("updateXmlNodePendingMai()", "PenddingXml.xml does not exists at given path");
            }
            return returnvalue;
        }

        /// <summary>
        /// Replaces all ten elements of each TELEGRAM row whose TelegramID matches, in
        /// &lt;executable folder&gt;\Documents\&lt;path&gt;.xml. The path argument is a bare file
        /// name such as PendingTelegram, without folder or extension.
        /// </summary>
        public bool updateTELEXmlNode(string path, PenddingTelegram createelement)
        {

            string processPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string ImportprocessPath = System.IO.Path.GetDirectoryName(processPath);
            // The location comes from the running executable's folder, not from getPath().
            path = ImportprocessPath + "\\Documents\\" + path + ".xml";
            // There is no existence check. A missing file makes Load throw; the exception is
            // logged and false returned.
            bool returnvalue = false;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(path);

                // The double-slash query finds TELEGRAM elements at any depth under any
                // PendingTelegram element. For files made by insertteleXmlNode that is the same
                // set as /PendingTelegram/TELEGRAM.
                XmlNodeList objNodeList = xmlDocument.SelectNodes("//PendingTelegram//TELEGRAM");
                foreach (XmlElement node in objNodeList)
                {
                    // Compared as exact text, so a null TelegramID on createelement never equals
                    // an element's text and nothing is updated.
                    if (node.SelectSingleNode("TelegramID").InnerText == createelement.TelegramID)
                    {
                        node.SelectSingleNode("TelegramID").InnerText = createelement.TelegramID;
                        node.SelectSingleNode("MOBILE").InnerText = createelement.MOBILE;
                        node.SelectSingleNode("MESSAGE").InnerText = createelement.MESSAGE;
                        node.SelectSingleNode("FLAG").InnerText = createelement.FLAG;
                        node.SelectSingleNode("DATE").InnerText = createelement.DATE;
                        node.SelectSingleNode("SCHEDULERDATE").InnerText = createelement.SCHEDULERDATE;
                        node.SelectSingleNode("PENDINGFLAG").InnerText = createelement.PENDINGFLAG;
                        node.SelectSingleNode("EXPIRYDATE").InnerText = createelement.EXPIRYDATE;
                        node.SelectSingleNode("TOKENID").InnerText = createelement.TOKENID;
                        node.SelectSingleNode("CHATID").InnerText = createelement.CHATID;

                        // Saved for each match. With duplicate TelegramIDs every duplicate gets
                        // the same ten values.
                        xmlDocument.Save(path);
                        returnvalue = true;
                    }
                }

            }
            catch (Exception ex)
            {
                WriteToLog("Exception (updateTeleXmlNode):", ex.ToString());
            }
            return returnvalue;
        }

        /// <summary>
        /// Rewrites each SMS row of PendingSMS.xml in the getPath folder whose SMSID matches. It
        /// replaces eight of the row's elements and leaves TemplateId as stored.
        /// </summary>
        public bool updateXmlNodePendingSMS(string path, PenddingSMSXml UpdateElement)
        {
            pathstr = getPath();
            pathstr += "\\PendingSMS.xml";
            bool returnvalue = false;
            // A missing file is logged and false returned. The file is never created here.
            if (File.Exists(pathstr))
            {
                try
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNodeList objNodeList = xmlDocument.SelectNodes("/PendingSMS/SMS");
                    foreach (XmlElement node in objNodeList)
                    {
                        // Exact text comparison on SMSID. Matching rows must have all eight
                        // rewritten children, or the assignment throws.
                        if (node.SelectSingleNode("SMSID").InnerText == UpdateElement.SMSID)
                        {

                            node.SelectSingleNode("SMSID").InnerText = UpdateElement.SMSID;
                            node.SelectSingleNode("MOBILE").InnerText = UpdateElement.MOBILE;
                            node.SelectSingleNode("MSG").InnerText = UpdateElement.MSG;
                            node.SelectSingleNode("FLAG").InnerText = UpdateElement.FLAG;
                            node.SelectSingleNode("DATE").InnerText = UpdateElement.DATE;
                            node.SelectSingleNode("SCHEDULERDATE").InnerText = UpdateElement.SCHEDULERDATE;
                            node.SelectSingleNode("PENDINGFLAG").InnerText = UpdateElement.PENDINGFLAG;
                            node.SelectSingleNode("EXPIRYDATE").InnerText = UpdateElement.EXPIRYDATE;
                            // One save per matching row, each writing the whole document.
                            xmlDocument.Save(pathstr);
                            returnvalue = true;
                        }
                    }

                }
                catch (Exception ex)
                {
                    WriteToLog("Exception(updateXmlNodePendingSMS()):", ex.ToString());
                }
            }
            else
            {
                WriteToLog("updateXmlNodePendingSMS()", "PenddingSMS.xml does not exists at given path");
            }
            return returnvalue;
        }

        /// <summary>
        /// Rewrites each Mail record of MailSent.xml whose ID matches, replacing all fourteen
        /// elements from UpdateElement. The MailFor property goes into the MailFrom element.
        /// </summary>
        public bool updateXmlNodeMailSent(string path, MailSent UpdateElement)
        {
            pathstr = getPath();
            pathstr += "MailSent.xml";
            bool returnvalue = false;
            // A missing file is logged and false returned. This method never creates it.
            if (File.Exists(pathstr))
            {
                try
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    // The query "/Mail/Mail" finds the records appended under the "Mail" root by
                    // insertXmlNodeMailSent.
                    XmlNodeList objNodeList = xmlDocument.SelectNodes("/Mail/Mail");
                    foreach (XmlElement node in objNodeList)
                    {
                        // Exact text comparison, so an ID of " 12" with a leading space does not
                        // match "12".
                        if (node.SelectSingleNode("ID").InnerText == UpdateElement.ID)
                        {

                            node.SelectSingleNode("ID").InnerText = UpdateElement.ID;
                            node.SelectSingleNode("ScheduledDateTime").InnerText = UpdateElement.ScheduledDateTime;
                            node.SelectSingleNode("MailFrom").InnerText = UpdateElement.MailFor;
                            node.SelectSingleNode("MailTo").InnerText = UpdateElement.MailTo;
                            node.SelectSingleNode("MailCC").InnerText = UpdateElement.MailCC;
                            node.SelectSingleNode("MailBCC").InnerText = UpdateElement.MailBCC;
                            node.SelectSingleNode("MailBodyFormat").InnerText = UpdateElement.MailBodyFormat;
                            node.SelectSingleNode("MailImportance").InnerText = UpdateElement.MailImportance;
                            node.SelectSingleNode("MailSubjet").InnerText = UpdateElement.MailSubjet;
                            node.SelectSingleNode("MailBody").InnerText = UpdateElement.MailBody;
                            node.SelectSingleNode("MailAs").InnerText = UpdateElement.MailAs;
                            node.SelectSingleNode("MailAttachmentsPath").InnerText = UpdateElement.MailAttachmentsPath;

                            node.SelectSingleNode("SentOn").InnerText = UpdateElement.SentOn;
                            node.SelectSingleNode("ZipAttachement").InnerText = UpdateElement.ZipAttachement;
                            // One save per matching record, each writing the whole document.
                            xmlDocument.Save(pathstr);
                            returnvalue = true;
                        }
                    }

                }
                catch (Exception ex)
                {
                    WriteToLog("Exception(updateXmlNodePendingMai()):", ex.ToString());
                }
            }
            else
            {
                WriteToLog("updateXmlNodeMailSent()", "MailSent.xml does not exists at given path");
            }
            return returnvalue;
        }


        /// <summary>
        /// Appends one FAVOURITEREPORT row with seventeen child elements in fixed order, creating
        /// FavouriteReport.xml first when it is absent. No existing row is checked for the same Id,
        /// so repeated calls add duplicates that the update and deletes then all act on.
        /// </summary>
        public bool insertXmlNodeFavouriteReport(string path, FavouriteReport createelement)
        {
            bool returnvalue = false;
            try
            {
                pathstr = getPath();
                pathstr += "FavouriteReport.xml";
                // The two branches build identical rows. The first one only adds the CreateXMLfile
                // call before loading.
                if (!File.Exists(pathstr))
                {
                    // The new file's root is created as "DocumentElement", and the record is then
                    // appended under that root.
                    CreateXMLfile(pathstr, "DocumentElement");

                    XmlDocument xmlDocument = new XmlDocument();
                    // If CreateXMLfile failed, it only logged. This Load then throws, and the
                    // catch below logs again and returns false.
                    xmlDocument.Load(pathstr);

                    // CreateNode with a null namespace gives an element in no namespace, matching
                    // the unqualified names that the readers query.
                    XmlNode BalanceMapping = xmlDocument.CreateNode(XmlNodeType.Element, "FAVOURITEREPORT", null);

                    XmlNode Id = xmlDocument.CreateElement("Id");
                    Id.InnerText = createelement.Id;

                    XmlNode ControlId = xmlDocument.CreateElement("ControlId");
                    ControlId.InnerText = createelement.ControlId;

                    XmlNode UserId = xmlDocument.CreateElement("UserId");
                    UserId.InnerText = createelement.UserId;

                    XmlNode ReportTitle = xmlDocument.CreateElement("ReportTitle");
                    ReportTitle.InnerText = createelement.ReportTitle;

                    XmlNode Criteria = xmlDocument.CreateElement("Criteria");
                    Criteria.InnerText = createelement.Criteria;

                    XmlNode Format = xmlDocument.CreateElement("Format");
                    Format.InnerText = createelement.Format;

                    XmlNode Action = xmlDocument.CreateElement("Action");
                    Action.InnerText = createelement.Action;

                    XmlNode Frequency = xmlDocument.CreateElement("Frequency");
                    Frequency.InnerText = createelement.Frequency;

                    XmlNode ExecutedOn = xmlDocument.CreateElement("ExecutedOn");
                    ExecutedOn.InnerText = createelement.ExecutedOn;

                    XmlNode Executeperuser = xmlDocument.CreateElement("Executeperuser");
                    Executeperuser.InnerText = createelement.ExecutePerUser;

                    XmlNode IsCompanyDashboard = xmlDocument.CreateElement("IsCompanyDashboard");
                    IsCompanyDashboard.InnerText = createelement.IsCompanyDashboard;

                    XmlNode SendMailAs = xmlDocument.CreateElement("SendMailAs");
                    SendMailAs.InnerText = createelement.SendMailAs;

                    XmlNode DayFrequency = xmlDocument.CreateElement("DayFrequency");
                    DayFrequency.InnerText = createelement.DayFrequency;

                    XmlNode SendAt = xmlDocument.CreateElement("SendAt");
                    SendAt.InnerText = createelement.SendAt;

                    XmlNode TimeFrequency = xmlDocument.CreateElement("TimeFrequency");
                    TimeFrequency.InnerText = createelement.TimeFrequency;

                    XmlNode StartEndTime = xmlDocument.CreateElement("StartEndTime");
                    StartEndTime.InnerText = createelement.StartEndTime;

                    XmlNode CriteriaControlValue = xmlDocument.CreateElement("CriteriaControlValue");
                    CriteriaControlValue.InnerText = createelement.CriteriaControlValue;

                    // Children are written in this order. The readers look them up by name, so the
                    // order does not affect them.
                    BalanceMapping.AppendChild(Id);
                    BalanceMapping.AppendChild(ControlId);
                    BalanceMapping.AppendChild(UserId);
                    BalanceMapping.AppendChild(ReportTitle);
                    BalanceMapping.AppendChild(Criteria);
                    BalanceMapping.AppendChild(Format);
                    BalanceMapping.AppendChild(Action);
                    BalanceMapping.AppendChild(Frequency);
                    BalanceMapping.AppendChild(ExecutedOn);
                    BalanceMapping.AppendChild(Executeperuser);
                    BalanceMapping.AppendChild(IsCompanyDashboard);
                    BalanceMapping.AppendChild(SendMailAs);
                    BalanceMapping.AppendChild(DayFrequency);
                    BalanceMapping.AppendChild(SendAt);
                    BalanceMapping.AppendChild(TimeFrequency);
                    BalanceMapping.AppendChild(StartEndTime);
                    BalanceMapping.AppendChild(CriteriaControlValue);
                    // Appending to the document element places the new row after all existing
                    // rows.
                    xmlDocument.DocumentElement.AppendChild(BalanceMapping);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }
                else
                {
                    // For an existing file the root is whatever the file already has. A file with
                    // another root still receives the row, but the reader, which queries
                    // /DocumentElement/FAVOURITEREPORT, will not see it.
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNode BalanceMapping = xmlDocument.CreateNode(XmlNodeType.Element, "FAVOURITEREPORT", null);

                    XmlNode Id = xmlDocument.CreateElement("Id");
                    Id.InnerText = createelement.Id;

                    XmlNode ControlId = xmlDocument.CreateElement("ControlId");
                    ControlId.InnerText = createelement.ControlId;

                    XmlNode UserId = xmlDocument.CreateElement("UserId");
                    UserId.InnerText = createelement.UserId;

                    XmlNode ReportTitle = xmlDocument.CreateElement("ReportTitle");
                    ReportTitle.InnerText = createelement.ReportTitle;

                    XmlNode Criteria = xmlDocument.CreateElement("Criteria");
                    Criteria.InnerText = createelement.Criteria;

                    XmlNode Format = xmlDocument.CreateElement("Format");
                    Format.InnerText = createelement.Format;

                    XmlNode Action = xmlDocument.CreateElement("Action");
                    Action.InnerText = createelement.Action;

                    XmlNode Frequency = xmlDocument.CreateElement("Frequency");
                    Frequency.InnerText = createelement.Frequency;

                    XmlNode ExecutedOn = xmlDocument.CreateElement("ExecutedOn");
                    ExecutedOn.InnerText = createelement.ExecutedOn;

                    XmlNode Executeperuser = xmlDocument.CreateElement("Executeperuser");
                    Executeperuser.InnerText = createelement.ExecutePerUser;

                    XmlNode IsCompanyDashboard = xmlDocument.CreateElement("IsCompanyDashboard");
                    IsCompanyDashboard.InnerText = createelement.IsCompanyDashboard;

                    XmlNode SendMailAs = xmlDocument.CreateElement("SendMailAs");
                    SendMailAs.InnerText = createelement.SendMailAs;

                    XmlNode DayFrequency = xmlDocument.CreateElement("DayFrequency");
                    DayFrequency.InnerText = createelement.DayFrequency;

                    XmlNode SendAt = xmlDocument.CreateElement("SendAt");
                    SendAt.InnerText = createelement.SendAt;

                    XmlNode TimeFrequency = xmlDocument.CreateElement("TimeFrequency");
                    TimeFrequency.InnerText = createelement.TimeFrequency;

                    XmlNode StartEndTime = xmlDocument.CreateElement("StartEndTime");
                    StartEndTime.InnerText = createelement.StartEndTime;

                    XmlNode CriteriaControlValue = xmlDocument.CreateElement("CriteriaControlValue");
                    CriteriaControlValue.InnerText = createelement.CriteriaControlValue;

                    BalanceMapping.AppendChild(Id);
                    BalanceMapping.AppendChild(ControlId);
                    BalanceMapping.AppendChild(UserId);
                    BalanceMapping.AppendChild(ReportTitle);
                    BalanceMapping.AppendChild(Criteria);
                    BalanceMapping.AppendChild(Format);
                    BalanceMapping.AppendChild(Action);
                    BalanceMapping.AppendChild(Frequency);
                    BalanceMapping.AppendChild(ExecutedOn);
                    BalanceMapping.AppendChild(Executeperuser);
                    BalanceMapping.AppendChild(IsCompanyDashboard);
                    BalanceMapping.AppendChild(SendMailAs);
                    BalanceMapping.AppendChild(DayFrequency);
                    BalanceMapping.AppendChild(SendAt);
                    BalanceMapping.AppendChild(TimeFrequency);
                    BalanceMapping.AppendChild(StartEndTime);
                    BalanceMapping.AppendChild(CriteriaControlValue);
                    xmlDocument.DocumentElement.AppendChild(BalanceMapping);
                    // Saving rewrites the whole file with the added row. True is returned only
                    // after the save succeeds.
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(insertXmlNodeFavouriteReport()):", ex.ToString());
            }
            return returnvalue;
        }
        /// <summary>
        /// Appends one FAVOURITEREPORTUSERS row. A file missing at the time is created with root
        /// "DocumentElement", the root that the reader, the update and the deletes query.
        /// </summary>
        public bool insertXmlNodeFavouriteReportUsers(string path, FavouriteReportUsers CreateElement)
        {
            // False unless the save at the end of either branch completes.
            bool returnvalue = false;
            try
            {
                pathstr = getPath();
                pathstr += "FavouriteReportUsers.xml";
                // The two branches differ only in creating the file first, and both append the
                // same six-element row. No existing row is checked for the same FavouriteId and
                // UserId.
                if (!File.Exists(pathstr))
                {
                    CreateXMLfile(pathstr, "DocumentElement");

                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    // The row's element name must match the FAVOURITEREPORTUSERS name that the
                    // reader, the update and the deletes query.
                    XmlNode FavouriteReportUsers = xmlDocument.CreateNode(XmlNodeType.Element, "FAVOURITEREPORTUSERS", null);

                    XmlNode FavouriteId = xmlDocument.CreateElement("FavouriteId");
                    FavouriteId.InnerText = CreateElement.FavouriteId;

                    XmlNode UserId = xmlDocument.CreateElement("UserId");
                    UserId.InnerText = CreateElement.UserId;

                    XmlNode IsDashboard = xmlDocument.CreateElement("IsDashboard");
                    IsDashboard.InnerText = CreateElement.IsDashboard;

                    XmlNode GraphType = xmlDocument.CreateElement("GraphType");
                    GraphType.InnerText = CreateElement.GraphType;

                    XmlNode IsPreProcessed = xmlDocument.CreateElement("IsPreProcessed");
                    IsPreProcessed.InnerText = CreateElement.IsPreProcessed;

                    XmlNode DisplayOrder = xmlDocument.CreateElement("DisplayOrder");
                    DisplayOrder.InnerText = CreateElement.DisplayOrder;

                    FavouriteReportUsers.AppendChild(FavouriteId);
                    FavouriteReportUsers.AppendChild(UserId);
                    FavouriteReportUsers.AppendChild(IsDashboard);
                    FavouriteReportUsers.AppendChild(GraphType);
                    FavouriteReportUsers.AppendChild(IsPreProcessed);
                    FavouriteReportUsers.AppendChild(DisplayOrder);

                    // Appended as the last child of the root, after all existing rows.
                    xmlDocument.DocumentElement.AppendChild(FavouriteReportUsers);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }
                else
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNode FavouriteReportUsers = xmlDocument.CreateNode(XmlNodeType.Element, "FAVOURITEREPORTUSERS", null);

                    XmlNode FavouriteId = xmlDocument.CreateElement("FavouriteId");
                    FavouriteId.InnerText = CreateElement.FavouriteId;

                    XmlNode UserId = xmlDocument.CreateElement("UserId");
                    UserId.InnerText = CreateElement.UserId;

                    XmlNode IsDashboard = xmlDocument.CreateElement("IsDashboard");
                    IsDashboard.InnerText = CreateElement.IsDashboard;

                    XmlNode GraphType = xmlDocument.CreateElement("GraphType");
                    GraphType.InnerText = CreateElement.GraphType;

                    XmlNode IsPreProcessed = xmlDocument.CreateElement("IsPreProcessed");
                    IsPreProcessed.InnerText = CreateElement.IsPreProcessed;

                    XmlNode DisplayOrder = xmlDocument.CreateElement("DisplayOrder");
                    DisplayOrder.InnerText = CreateElement.DisplayOrder;

                    FavouriteReportUsers.AppendChild(FavouriteId);
                    FavouriteReportUsers.AppendChild(UserId);
                    FavouriteReportUsers.AppendChild(IsDashboard);
                    FavouriteReportUsers.AppendChild(GraphType);
                    FavouriteReportUsers.AppendChild(IsPreProcessed);
                    FavouriteReportUsers.AppendChild(DisplayOrder);

                    xmlDocument.DocumentElement.AppendChild(FavouriteReportUsers);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(insertXmlNodeFavouriteReportUsers()):", ex.ToString());
            }
            return returnvalue;
        }
        /// <summary>
        /// Appends a Mail record of fourteen elements to MailSent.xml, creating the file with a
        /// Mail root when it is absent. The MailFor property is written as the MailFrom element.
        /// </summary>
        public bool insertXmlNodeMailSent(string path, MailSent createelement)
        {
            bool returnvalue = false;
            try
            {
                pathstr = getPath();
                pathstr += "MailSent.xml";
                if (!File.Exists(pathstr))
                {
                    // The root and the record share the name Mail, which is why the read and
                    // update queries are /Mail/Mail.
                    CreateXMLfile(pathstr, "Mail");

                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    // The record element is also named Mail and sits directly under the root.
                    // There is no duplicate check on ID.
                    XmlNode MMilMail = xmlDocument.CreateNode(XmlNodeType.Element, "Mail", null);

                    XmlNode ID = xmlDocument.CreateElement("ID");
                    ID.InnerText = createelement.ID;

                    XmlNode ScheduledDateTime = xmlDocument.CreateElement("ScheduledDateTime");
                    ScheduledDateTime.InnerText = createelement.ScheduledDateTime;

                    XmlNode MailFrom = xmlDocument.CreateElement("MailFrom");
                    MailFrom.InnerText = createelement.MailFor;

                    XmlNode MailTo = xmlDocument.CreateElement("MailTo");
                    MailTo.InnerText = createelement.MailTo;

                    XmlNode MailCC = xmlDocument.CreateElement("MailCC");
                    MailCC.InnerText = createelement.MailCC;

                    XmlNode MailBCC = xmlDocument.CreateElement("MailBCC");
                    MailBCC.InnerText = createelement.MailBCC;

                    XmlNode MailBodyFormat = xmlDocument.CreateElement("MailBodyFormat");
                    MailBodyFormat.InnerText = createelement.MailBodyFormat;

                    XmlNode MailImportance = xmlDocument.CreateElement("MailImportance");
                    MailImportance.InnerText = createelement.MailImportance;

                    XmlNode MailSubjet = xmlDocument.CreateElement("MailSubjet");
                    MailSubjet.InnerText = createelement.MailSubjet;

                    XmlNode MailBody = xmlDocument.CreateElement("MailBody");
                    MailBody.InnerText = createelement.MailBody;

                    XmlNode MailAs = xmlDocument.CreateElement("MailAs");
                    MailAs.InnerText = createelement.MailAs;

                    XmlNode MailAttachmentsPath = xmlDocument.CreateElement("MailAttachmentsPath");
                    MailAttachmentsPath.InnerText = createelement.MailAttachmentsPath;

                    XmlNode SentOn = xmlDocument.CreateElement("SentOn");
                    SentOn.InnerText = createelement.SentOn;

                    XmlNode ZipAttachement = xmlDocument.CreateElement("ZipAttachement");
                    ZipAttachement.InnerText = createelement.ZipAttachement;

                    MMilMail.AppendChild(ID);
                    MMilMail.AppendChild(ScheduledDateTime);
                    MMilMail.AppendChild(MailFrom);
                    MMilMail.AppendChild(MailTo);
                    MMilMail.AppendChild(MailCC);
                    MMilMail.AppendChild(MailBCC);
                    MMilMail.AppendChild(MailBodyFormat);
                    MMilMail.AppendChild(MailImportance);
                    MMilMail.AppendChild(MailSubjet);
                    MMilMail.AppendChild(MailBody);
                    MMilMail.AppendChild(MailAs);

                    MMilMail.AppendChild(MailAttachmentsPath);
                    MMilMail.AppendChild(SentOn);
                    MMilMail.AppendChild(ZipAttachement);
                    // The new record goes after all existing ones, and the save rewrites the whole
                    // file.
                    xmlDocument.DocumentElement.AppendChild(MMilMail);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }
                else
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNode MMilMail = xmlDocument.CreateNode(XmlNodeType.Element, "Mail", null);

                    XmlNode ID = xmlDocument.CreateElement("ID");
                    ID.InnerText = createelement.ID;

                    XmlNode ScheduledDateTime = xmlDocument.CreateElement("ScheduledDateTime");
                    ScheduledDateTime.InnerText = createelement.ScheduledDateTime;

                    XmlNode MailFrom = xmlDocument.CreateElement("MailFrom");
                    MailFrom.InnerText = createelement.MailFor;

                    XmlNode MailTo = xmlDocument.CreateElement("MailTo");
                    MailTo.InnerText = createelement.MailTo;

                    XmlNode MailCC = xmlDocument.CreateElement("MailCC");
                    MailCC.InnerText = createelement.MailCC;

                    XmlNode MailBCC = xmlDocument.CreateElement("MailBCC");
                    MailBCC.InnerText = createelement.MailBCC;

                    XmlNode MailBodyFormat = xmlDocument.CreateElement("MailBodyFormat");
                    MailBodyFormat.InnerText = createelement.MailBodyFormat;

                    XmlNode MailImportance = xmlDocument.CreateElement("MailImportance");
                    MailImportance.InnerText = createelement.MailImportance;

                    XmlNode MailSubjet = xmlDocument.CreateElement("MailSubjet");
                    MailSubjet.InnerText = createelement.MailSubjet;

                    XmlNode MailBody = xmlDocument.CreateElement("MailBody");
                    MailBody.InnerText = createelement.MailBody;

                    XmlNode MailAs = xmlDocument.CreateElement("MailAs");
                    MailAs.InnerText = createelement.MailAs;

                    XmlNode MailAttachmentsPath = xmlDocument.CreateElement("MailAttachmentsPath");
                    MailAttachmentsPath.InnerText = createelement.MailAttachmentsPath;

                    XmlNode SentOn = xmlDocument.CreateElement("SentOn");
                    SentOn.InnerText = createelement.SentOn;

                    XmlNode ZipAttachement = xmlDocument.CreateElement("ZipAttachement");
                    ZipAttachement.InnerText = createelement.ZipAttachement;

                    MMilMail.AppendChild(ID);
                    MMilMail.AppendChild(ScheduledDateTime);
                    MMilMail.AppendChild(MailFrom);
                    MMilMail.AppendChild(MailTo);
                    MMilMail.AppendChild(MailCC);
                    MMilMail.AppendChild(MailBCC);
                    MMilMail.AppendChild(MailBodyFormat);
                    MMilMail.AppendChild(MailImportance);
                    MMilMail.AppendChild(MailSubjet);
                    MMilMail.AppendChild(MailBody);
                    MMilMail.AppendChild(MailAs);

                    MMilMail.AppendChild(MailAttachmentsPath);
                    MMilMail.AppendChild(SentOn);
                    MMilMail.AppendChild(ZipAttachement);
                    xmlDocument.DocumentElement.AppendChild(MMilMail);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the Load after a failed CreateXMLfile, is logged and
                // false returned.
                WriteToLog("Exception(insertXmlNodeMailSent()):", ex.ToString());
            }
            return returnvalue;
        }


        /// <summary>
        /// Writes one pending mail as its own small XML file. The file is built in a PendingMailRaw
        /// folder under a millisecond-stamped name and then moved into the PendingMail folder, so
        /// the file appears there only after it has been saved.
        /// </summary>
        public bool insertXmlNodePendingMail(string path, PendingMailXML createelement)
        {
            bool returnvalue = false;
            string abc = string.Empty;
            string dirpath = string.Empty;
            try
            {
                // With no path argument the base folder comes from getPath, which is called three
                // times in this branch, each time with its own database query.
                if (string.IsNullOrEmpty(path))
                {
                    pathstr = getPath();
                    // The ddMMyyyyHHmmssfff stamp is 17 digits: day, month, four-digit year,
                    // 24-hour hour, minutes, seconds and milliseconds. Two calls in the same
                    // millisecond therefore build the same name.
                    pathstr = pathstr + "\\PendingMailRaw\\PendingMail_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".xml";
                    // The destination keeps the PendingMail_Raw_ prefix but lives in the
                    // PendingMail folder.
                    abc = getPath() + "\\PendingMail\\PendingMail_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".xml";
                    dirpath = getPath() + "\\PendingMailRaw";
                    // Only the raw folder is created. The PendingMail destination folder must
                    // already exist, or the final File.Move throws.
                    if (!Directory.Exists(dirpath))
                    {
                        Directory.CreateDirectory(dirpath);
                    }
                }
                else
                {
                    // The path argument needs a trailing backslash here. With D:\Mailer\ the raw
                    // file is D:\Mailer\PendingMailRaw\PendingMail_Raw_<stamp>.xml, inside the
                    // folder created below.
                    pathstr = path + "PendingMailRaw\\PendingMail_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".xml";
                    abc = path + "\\PendingMail\\PendingMail_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".xml";
                    dirpath = path + "\\PendingMailRaw";
                    if (!Directory.Exists(dirpath))
                    {
                        Directory.CreateDirectory(dirpath);
                    }
                }
                // Because the name changes every millisecond, the file is normally absent and the
                // first branch runs. The second branch appends to a file that already has the
                // exact same name.
                if (!File.Exists(pathstr))
                {
                    // A new raw file gets a PendingMail root holding a single Mail child with
                    // fourteen elements.
                    CreateXMLfile(pathstr, "PendingMail");

                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNode Pendingmail = xmlDocument.CreateNode(XmlNodeType.Element, "Mail", null);

                    XmlNode ID = xmlDocument.CreateElement("ID");
                    ID.InnerText = createelement.ID;

                    XmlNode ScheduledDateTime = xmlDocument.CreateElement("ScheduledDateTime");
                    ScheduledDateTime.InnerText = createelement.ScheduledDateTime;

                    XmlNode MailFrom = xmlDocument.CreateElement("MailFrom");
                    MailFrom.InnerText = createelement.MailFrom;

                    XmlNode MailTo = xmlDocument.CreateElement("MailTo");
                    MailTo.InnerText = createelement.MailTo;

                    XmlNode MailCC = xmlDocument.CreateElement("MailCC");
                    MailCC.InnerText = createelement.MailCC;

                    XmlNode MailBCC = xmlDocument.CreateElement("MailBCC");
                    MailBCC.InnerText = createelement.MailBCC;

                    XmlNode MailBodyFormat = xmlDocument.CreateElement("MailBodyFormat");
                    MailBodyFormat.InnerText = createelement.MailBodyFormat;

                    XmlNode MailImportance = xmlDocument.CreateElement("MailImportance");
                    MailImportance.InnerText = createelement.MailImportance;

                    XmlNode MailSubjet = xmlDocument.CreateElement("MailSubjet");
                    MailSubjet.InnerText = createelement.MailSubjet;

                    XmlNode MailBody = xmlDocument.CreateElement("MailBody");
                    MailBody.InnerText = createelement.MailBody;

                    XmlNode MailAs = xmlDocument.CreateElement("MailAs");
                    MailAs.InnerText = createelement.MailAs;

                    XmlNode MailAttachmentsPath = xmlDocument.CreateElement("MailAttachmentsPath");
                    MailAttachmentsPath.InnerText = createelement.MailAttachmentsPath;

                    XmlNode SentOn = xmlDocument.CreateElement("SentOn");
                    SentOn.InnerText = createelement.SentOn;

                    XmlNode ZipAttachement = xmlDocument.CreateElement("ZipAttachement");
                    ZipAttachement.InnerText = createelement.ZipAttachement;

                    Pendingmail.AppendChild(ID);
                    Pendingmail.AppendChild(ScheduledDateTime);
                    Pendingmail.AppendChild(MailFrom);
                    Pendingmail.AppendChild(MailTo);
                    Pendingmail.AppendChild(MailCC);
                    Pendingmail.AppendChild(MailBCC);
                    Pendingmail.AppendChild(MailBodyFormat);
                    Pendingmail.AppendChild(MailImportance);
                    Pendingmail.AppendChild(MailSubjet);
                    Pendingmail.AppendChild(MailBody);
                    Pendingmail.AppendChild(MailAs);
                    Pendingmail.AppendChild(MailAttachmentsPath);
                    Pendingmail.AppendChild(SentOn);
                    Pendingmail.AppendChild(ZipAttachement);

                    // The Mail record becomes the last child of the PendingMail root.
                    xmlDocument.DocumentElement.AppendChild(Pendingmail);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }
                else
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNode Pendingmail = xmlDocument.CreateNode(XmlNodeType.Element, "Mail", null);

                    XmlNode ID = xmlDocument.CreateElement("ID");
                    ID.InnerText = createelement.ID;

                    XmlNode ScheduledDateTime = xmlDocument.CreateElement("ScheduledDateTime");
                    ScheduledDateTime.InnerText = createelement.ScheduledDateTime;

                    XmlNode MailFrom = xmlDocument.CreateElement("MailFrom");
                    MailFrom.InnerText = createelement.MailFrom;

                    XmlNode MailTo = xmlDocument.CreateElement("MailTo");
                    MailTo.InnerText = createelement.MailTo;

                    XmlNode MailCC = xmlDocument.CreateElement("MailCC");
                    MailCC.InnerText = createelement.MailCC;

                    XmlNode MailBCC = xmlDocument.CreateElement("MailBCC");
                    MailBCC.InnerText = createelement.MailBCC;

                    XmlNode MailBodyFormat = xmlDocument.CreateElement("MailBodyFormat");
                    MailBodyFormat.InnerText = createelement.MailBodyFormat;

                    XmlNode MailImportance = xmlDocument.CreateElement("MailImportance");
                    MailImportance.InnerText = createelement.MailImportance;

                    XmlNode MailSubjet = xmlDocument.CreateElement("MailSubjet");
                    MailSubjet.InnerText = createelement.MailSubjet;

                    XmlNode MailBody = xmlDocument.CreateElement("MailBody");
                    MailBody.InnerText = createelement.MailBody;

                    XmlNode MailAs = xmlDocument.CreateElement("MailAs");
                    MailAs.InnerText = createelement.MailAs;

                    XmlNode MailAttachmentsPath = xmlDocument.CreateElement("MailAttachmentsPath");
                    MailAttachmentsPath.InnerText = createelement.MailAttachmentsPath;

                    XmlNode SentOn = xmlDocument.CreateElement("SentOn");
                    SentOn.InnerText = createelement.SentOn;

                    XmlNode ZipAttachement = xmlDocument.CreateElement("ZipAttachement");
                    ZipAttachement.InnerText = createelement.ZipAttachement;

                    Pendingmail.AppendChild(ID);
                    Pendingmail.AppendChild(ScheduledDateTime);
                    Pendingmail.AppendChild(MailFrom);
                    Pendingmail.AppendChild(MailTo);
                    Pendingmail.AppendChild(MailCC);
                    Pendingmail.AppendChild(MailBCC);
                    Pendingmail.AppendChild(MailBodyFormat);
                    Pendingmail.AppendChild(MailImportance);
                    Pendingmail.AppendChild(MailSubjet);
                    Pendingmail.AppendChild(MailBody);
                    Pendingmail.AppendChild(MailAs);
                    Pendingmail.AppendChild(MailAttachmentsPath);
                    Pendingmail.AppendChild(SentOn);
                    Pendingmail.AppendChild(ZipAttachement);

                    xmlDocument.DocumentElement.AppendChild(Pendingmail);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }
                // The move runs after the save, and returnvalue is already true. If the move
                // throws, for example because the destination folder is missing or a file of that
                // name exists, the failure is logged, the method still returns true, and the raw
                // file stays in PendingMailRaw.
                File.Move(pathstr, abc);
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(insertXmlNodePendingMai()):", ex.ToString());
            }
            return returnvalue;
        }
        /// <summary>
        /// Appends a TELEGRAM record to PendingTelegram.xml in either the given folder or the
        /// executable's Documents folder. Unlike the mail and SMS inserts, this writes the shared file in place
        /// with no raw folder and no move.
        /// </summary>
        public bool insertteleXmlNode(string path, PenddingTelegram createelement)
        {
            // False unless one of the two branches saves.
            bool returnvalue = false;
            try
            {
                // An empty path selects the Documents folder beside the executable, the folder
                // that ReadToPendingTelegram, updateTELEXmlNode and deleteTeleNode use. A
                // non-empty path is taken as the folder itself and gets \PendingTelegram.xml
                // appended.
                if (string.IsNullOrEmpty(path))
                {
                    pathstr = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                    pathstr += "\\Documents\\PendingTelegram.xml";
                }
                else
                {
                    pathstr = path + "\\PendingTelegram.xml";
                }

                // The Documents folder is not created here. If it is missing, CreateXMLfile's save
                // fails and is logged, and the following Load throws into the catch, returning
                // false.
                if (!File.Exists(pathstr))
                {
                    CreateXMLfile(pathstr, "PendingTelegram");
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    // Each call appends a TELEGRAM row without checking TelegramID, so the same ID
                    // can appear twice, and the update and delete then act on both rows.
                    XmlNode Pendingmail = xmlDocument.CreateNode(XmlNodeType.Element, "TELEGRAM", null);

                    XmlNode TelegramID = xmlDocument.CreateElement("TelegramID");
                    TelegramID.InnerText = createelement.TelegramID;

                    XmlNode MOBILE = xmlDocument.CreateElement("MOBILE");
                    MOBILE.InnerText = createelement.MOBILE;

                    XmlNode MESSAGE = xmlDocument.CreateElement("MESSAGE");
                    MESSAGE.InnerText = createelement.MESSAGE;

                    XmlNode FLAG = xmlDocument.CreateElement("FLAG");
                    FLAG.InnerText = createelement.FLAG;

                    XmlNode DATE = xmlDocument.CreateElement("DATE");
                    DATE.InnerText = createelement.DATE;

                    XmlNode SCHEDULERDATE = xmlDocument.CreateElement("SCHEDULERDATE");
                    SCHEDULERDATE.InnerText = createelement.SCHEDULERDATE;

                    XmlNode PENDINGFLAG = xmlDocument.CreateElement("PENDINGFLAG");
                    PENDINGFLAG.InnerText = createelement.PENDINGFLAG;

                    XmlNode EXPIRYDATE = xmlDocument.CreateElement("EXPIRYDATE");
                    EXPIRYDATE.InnerText = createelement.EXPIRYDATE;

                    XmlNode TOKENID = xmlDocument.CreateElement("TOKENID");
                    TOKENID.InnerText = createelement.TOKENID;
                    XmlNode CHATID = xmlDocument.CreateElement("CHATID");
                    CHATID.InnerText = createelement.CHATID;

                    Pendingmail.AppendChild(TelegramID);
                    Pendingmail.AppendChild(MOBILE);
                    Pendingmail.AppendChild(MESSAGE);
                    Pendingmail.AppendChild(FLAG);
                    Pendingmail.AppendChild(DATE);
                    Pendingmail.AppendChild(SCHEDULERDATE);
                    Pendingmail.AppendChild(PENDINGFLAG);
                    Pendingmail.AppendChild(EXPIRYDATE);
                    Pendingmail.AppendChild(TOKENID);
                    Pendingmail.AppendChild(CHATID);


                    // The row goes after all existing TELEGRAM rows, and the save rewrites the
                    // shared file.
                    xmlDocument.DocumentElement.AppendChild(Pendingmail);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;

                }
                else
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNode Pendingmail = xmlDocument.CreateNode(XmlNodeType.Element, "TELEGRAM", null);

                    XmlNode TelegramID = xmlDocument.CreateElement("TelegramID");
                    TelegramID.InnerText = createelement.TelegramID;

                    XmlNode MOBILE = xmlDocument.CreateElement("MOBILE");
                    MOBILE.InnerText = createelement.MOBILE;

                    XmlNode MESSAGE = xmlDocument.CreateElement("MESSAGE");
                    MESSAGE.InnerText = createelement.MESSAGE;

                    XmlNode FLAG = xmlDocument.CreateElement("FLAG");
                    FLAG.InnerText = createelement.FLAG;

                    XmlNode DATE = xmlDocument.CreateElement("DATE");
                    DATE.InnerText = createelement.DATE;

                    XmlNode SCHEDULERDATE = xmlDocument.CreateElement("SCHEDULERDATE");
                    SCHEDULERDATE.InnerText = createelement.SCHEDULERDATE;

                    XmlNode PENDINGFLAG = xmlDocument.CreateElement("PENDINGFLAG");
                    PENDINGFLAG.InnerText = createelement.PENDINGFLAG;

                    XmlNode EXPIRYDATE = xmlDocument.CreateElement("EXPIRYDATE");
                    EXPIRYDATE.InnerText = createelement.EXPIRYDATE;

                    XmlNode TOKENID = xmlDocument.CreateElement("TOKENID");
                    TOKENID.InnerText = createelement.TOKENID;

                    XmlNode CHATID = xmlDocument.CreateElement("CHATID");
                    CHATID.InnerText = createelement.CHATID;

                    Pendingmail.AppendChild(TelegramID);
                    Pendingmail.AppendChild(MOBILE);
                    Pendingmail.AppendChild(MESSAGE);
                    Pendingmail.AppendChild(FLAG);
                    Pendingmail.AppendChild(DATE);
                    Pendingmail.AppendChild(SCHEDULERDATE);
                    Pendingmail.AppendChild(PENDINGFLAG);
                    Pendingmail.AppendChild(EXPIRYDATE);
                    Pendingmail.AppendChild(TOKENID);
                    Pendingmail.AppendChild(CHATID);


                    xmlDocument.DocumentElement.AppendChild(Pendingmail);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(insertSMSXmlNode):", ex.ToString());
            }
            return returnvalue;
        }

        /// <summary>
        /// Uses the same raw-then-move scheme as insertXmlNodePendingMail. A PendingSMS root with
        /// one SMS row of nine elements, TemplateId included, is written to PendingSMSRaw and then
        /// moved into the PendingSMS folder.
        /// </summary>
        public bool insertXmlNodePendingSMS(string path, PenddingSMSXml createelement)
        {
            bool returnvalue = false;
            string abc = string.Empty;
            string dirpath = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    pathstr = getPath();
                    pathstr = pathstr + "\\PendingSMSRaw\\PendingSMS_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".xml";
                    // The PendingSMS destination folder is not created here. It must already exist
                    // for the final move.
                    abc = getPath() + "\\PendingSMS\\PendingSMS_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".xml";
                    dirpath = getPath() + "\\PendingSMSRaw";
                    if (!Directory.Exists(dirpath))
                    {
                        Directory.CreateDirectory(dirpath);
                    }
                }
                else
                {
                    pathstr = path + "\\PendingSMS.xml";
                    // With a path argument the raw file goes under path\PendingSMSRaw, the same
                    // folder created just below, so here the path may omit a trailing backslash.
                    pathstr = path + "\\PendingSMSRaw\\PendingSMS_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".xml";
                    abc = path + "\\PendingSMS\\PendingSMS_Raw_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".xml";
                    dirpath = path + "\\PendingSMSRaw";
                    if (!Directory.Exists(dirpath))
                    {
                        Directory.CreateDirectory(dirpath);
                    }
                }


                // The stamped name is normally new, so the first branch runs. The second appends
                // to a raw file that already has the same 17-digit stamp.
                if (!File.Exists(pathstr))
                {
                    // The PendingSMS root matches the /PendingSMS/SMS query used by the SMS reader
                    // and update.
                    CreateXMLfile(pathstr, "PendingSMS");

                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNode Pendingsms = xmlDocument.CreateNode(XmlNodeType.Element, "SMS", null);

                    XmlNode SMSID = xmlDocument.CreateElement("SMSID");
                    SMSID.InnerText = createelement.SMSID;

                    XmlNode MOBILE = xmlDocument.CreateElement("MOBILE");
                    MOBILE.InnerText = createelement.MOBILE;

                    XmlNode MSG = xmlDocument.CreateElement("MSG");
                    MSG.InnerText = createelement.MSG;

                    XmlNode TemplateId = xmlDocument.CreateElement("TemplateId");
                    TemplateId.InnerText = createelement.TemplateId;

                    XmlNode FLAG = xmlDocument.CreateElement("FLAG");
                    FLAG.InnerText = createelement.FLAG;

                    XmlNode DATE = xmlDocument.CreateElement("DATE");
                    DATE.InnerText = createelement.DATE;

                    XmlNode SCHEDULERDATE = xmlDocument.CreateElement("SCHEDULERDATE");
                    SCHEDULERDATE.InnerText = createelement.SCHEDULERDATE;

                    XmlNode PENDINGFLAG = xmlDocument.CreateElement("PENDINGFLAG");
                    PENDINGFLAG.InnerText = createelement.PENDINGFLAG;

                    XmlNode EXPIRYDATE = xmlDocument.CreateElement("EXPIRYDATE");
                    EXPIRYDATE.InnerText = createelement.EXPIRYDATE;

                    Pendingsms.AppendChild(SMSID);
                    Pendingsms.AppendChild(MOBILE);
                    Pendingsms.AppendChild(MSG);
                    Pendingsms.AppendChild(TemplateId);
                    Pendingsms.AppendChild(FLAG);
                    Pendingsms.AppendChild(DATE);
                    Pendingsms.AppendChild(SCHEDULERDATE);
                    Pendingsms.AppendChild(PENDINGFLAG);
                    Pendingsms.AppendChild(EXPIRYDATE);

                    // The SMS row becomes the last child of the root before the save.
                    xmlDocument.DocumentElement.AppendChild(Pendingsms);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }
                else
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(pathstr);

                    XmlNode Pendingsms = xmlDocument.CreateNode(XmlNodeType.Element, "SMS", null);

                    XmlNode SMSID = xmlDocument.CreateElement("SMSID");
                    SMSID.InnerText = createelement.SMSID;

                    XmlNode MOBILE = xmlDocument.CreateElement("MOBILE");
                    MOBILE.InnerText = createelement.MOBILE;

                    XmlNode MSG = xmlDocument.CreateElement("MSG");
                    MSG.InnerText = createelement.MSG;

                    XmlNode TemplateId = xmlDocument.CreateElement("TemplateId");
                    TemplateId.InnerText = createelement.TemplateId;

                    XmlNode FLAG = xmlDocument.CreateElement("FLAG");
                    FLAG.InnerText = createelement.FLAG;

                    XmlNode DATE = xmlDocument.CreateElement("DATE");
                    DATE.InnerText = createelement.DATE;

                    XmlNode SCHEDULERDATE = xmlDocument.CreateElement("SCHEDULERDATE");
                    SCHEDULERDATE.InnerText = createelement.SCHEDULERDATE;

                    XmlNode PENDINGFLAG = xmlDocument.CreateElement("PENDINGFLAG");
                    PENDINGFLAG.InnerText = createelement.PENDINGFLAG;

                    XmlNode EXPIRYDATE = xmlDocument.CreateElement("EXPIRYDATE");
                    EXPIRYDATE.InnerText = createelement.EXPIRYDATE;

                    Pendingsms.AppendChild(SMSID);
                    Pendingsms.AppendChild(MOBILE);
                    Pendingsms.AppendChild(MSG);
                    Pendingsms.AppendChild(TemplateId);
                    Pendingsms.AppendChild(FLAG);
                    Pendingsms.AppendChild(DATE);
                    Pendingsms.AppendChild(SCHEDULERDATE);
                    Pendingsms.AppendChild(PENDINGFLAG);
                    Pendingsms.AppendChild(EXPIRYDATE);

                    xmlDocument.DocumentElement.AppendChild(Pendingsms);
                    xmlDocument.Save(pathstr);
                    returnvalue = true;
                }

                // As with the mail insert, returnvalue is already true when the move runs. A
                // failed move is only logged, and the raw file stays in PendingSMSRaw.
                File.Move(pathstr, abc);
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(insertXmlNodePendingMai()):", ex.ToString());
            }
            return returnvalue;
        }

        /// <summary>
        /// Removes every FAVOURITEREPORT row whose Id equals Deleteelement.Id and saves the file
        /// even when nothing matched. True means the load and save succeeded, not that a row was
        /// removed.
        /// </summary>
        public bool deleteXmlNodeFavouriteReport(string pathXml, FavouriteReport Deleteelement)
        {
            pathstr = getPath();
            // pathXml is appended to the getPath folder with no separator, for example
            // FavouriteReport.xml.
            pathstr += pathXml;
            bool returnvalue = false;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(pathstr);
                // The //DocumentElement//FAVOURITEREPORT query matches rows at any depth under any
                // DocumentElement element.
                XmlNodeList objNodeList = xmlDocument.SelectNodes("//DocumentElement//FAVOURITEREPORT");
                foreach (XmlElement node in objNodeList)
                {
                    // Matching is exact text on the Id element. A row without an Id child throws,
                    // and the file is not saved.
                    if (node.SelectSingleNode("Id").InnerText == Deleteelement.Id)
                        node.ParentNode.RemoveChild(node);
                }
                // Saved once after the loop, so all removals are written together.
                xmlDocument.Save(pathstr);
                returnvalue = true;
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(deleteXmlNodeFavouriteReport()):", ex.ToString());
            }
            return returnvalue;
        }
        /// <summary>
        /// Removes every FAVOURITEREPORTUSERS row whose FavouriteId parses to favId. Unlike
        /// deleteXmlNodeFavouriteReportUsersNew it compares numbers, so a stored "007" matches a
        /// favId of 7.
        /// </summary>
        public bool deleteXmlNodeFavouriteReportUsers(string pathXml, FavouriteReportUsers Deleteelement, int favId)
        {
            pathstr = getPath();
            pathstr += pathXml;
            int _FavouriteId = 0;
            int i = 0;
            bool returnvalue = false;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(pathstr);
                XmlNodeList objNodeList = xmlDocument.SelectNodes("//DocumentElement//FAVOURITEREPORTUSERS");
                foreach (XmlElement node in objNodeList)
                {
                    i++;
                    // Every row's FavouriteId must parse as an Int32. An empty or non-numeric
                    // value throws FormatException before the save, so no row is removed and false
                    // is returned.
                    _FavouriteId = Convert.ToInt32(node.SelectSingleNode("FavouriteId").InnerText);
                    if (_FavouriteId == favId)
                        node.ParentNode.RemoveChild(node);
                }
                // Saved once after all rows are checked, whether or not any were removed.
                xmlDocument.Save(pathstr);
                returnvalue = true;
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(deleteXmlNodeFavouriteReportUsers()):", ex.ToString());
            }
            return returnvalue;
        }
        /// <summary>
        /// Same as deleteXmlNodeFavouriteReport, but keyed by a plain id string compared as exact
        /// text.
        /// </summary>
        public bool deleteXmlNodeFavouriteReportNew(string pathXml, string id)
        {
            pathstr = getPath();
            pathstr += pathXml;
            bool returnvalue = false;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(pathstr);
                XmlNodeList objNodeList = xmlDocument.SelectNodes("//DocumentElement//FAVOURITEREPORT");
                foreach (XmlElement node in objNodeList)
                {
                    if (node.SelectSingleNode("Id").InnerText == id)
                        node.ParentNode.RemoveChild(node);
                }
                // Saved even when no row matched, so true only confirms the load and save.
                xmlDocument.Save(pathstr);
                returnvalue = true;
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(deleteXmlNodeFavouriteReport()):", ex.ToString());
            }
            return returnvalue;
        }

        /// <summary>
        /// Removes TELEGRAM rows whose TelegramID matches from &lt;executable
        /// folder&gt;\Documents\&lt;path&gt;.xml, where path is a bare file name, and saves the
        /// file. A missing file throws on Load and false is returned.
        /// </summary>
        public bool deleteTeleNode(string path, PenddingTelegram createelement)
        {
            string processPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string ImportprocessPath = System.IO.Path.GetDirectoryName(processPath);
            path = ImportprocessPath + "\\Documents\\" + path + ".xml";
            bool returnvalue = false;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(path);

                XmlNodeList objNodeList = xmlDocument.SelectNodes("//PendingTelegram//TELEGRAM");
                foreach (XmlElement node in objNodeList)
                {
                    if (node.SelectSingleNode("TelegramID").InnerText == createelement.TelegramID)
                        node.ParentNode.RemoveChild(node);
                }
                // Saved once after the loop, whether or not any row was removed.
                xmlDocument.Save(path);
                returnvalue = true;
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(deleteSMSXmlNode):", ex.ToString());
            }
            return returnvalue;
        }
        /// <summary>
        /// Text-keyed version of deleteXmlNodeFavouriteReportUsers. It removes rows whose
        /// FavouriteId text equals favId, so "7" does not match a stored "007", and non-numeric
        /// values do not throw.
        /// </summary>
        public bool deleteXmlNodeFavouriteReportUsersNew(string pathXml, string favId)
        {
            pathstr = getPath();
            pathstr += pathXml;
            string _FavouriteId = "";
            int i = 0;
            bool returnvalue = false;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(pathstr);
                XmlNodeList objNodeList = xmlDocument.SelectNodes("//DocumentElement//FAVOURITEREPORTUSERS");
                foreach (XmlElement node in objNodeList)
                {
                    if (node.SelectSingleNode("FavouriteId").InnerText == favId)
                        node.ParentNode.RemoveChild(node);
                }
                // Saved once after the loop, even when nothing matched.
                xmlDocument.Save(pathstr);
                returnvalue = true;
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(deleteXmlNodeFavouriteReportUsers()):", ex.ToString());
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns the base folder for most files here by reading the name column of the settings
        /// row with id SAPLMAILERPATH over ODBC, using the ConnectionString app setting. Any
        /// failure gives an empty string.
        /// </summary>
        public string getPath()
        {
            string path = "";
            try
            {
                // Both settings are re-read from the application configuration on every call, and
                // the public fields are updated as a side effect.
                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
                conn = new OdbcConnection(connectionString);
                // A new connection is opened on each call, so every reader, update and insert that
                // needs the folder costs one database round trip.
                conn.Open();
                OdbcCommand cmd = new OdbcCommand();
                cmd.CommandText = "select name from settings where id='SAPLMAILERPATH'";
                cmd.Connection = conn;
                // ExecuteScalar returns the first column of the first row. With no matching row it
                // returns null, ToString throws, and the catch leaves path empty; a DBNull name
                // converts to an empty string.
                path = cmd.ExecuteScalar().ToString();
                conn.Close();
            }
            catch (Exception ex)
            {
                WriteToLog("Exception(getPath()):", ex.ToString());
            }
            // Callers append file names to this value, so an empty result makes their paths
            // relative to the process's current directory.
            return path;
        }

        /// <summary>
        /// Create the XML file
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="RootNamestr">root element name</param>
        public void CreateXMLfile(string path, string RootNamestr)
        {
            // Overwrites any existing file at path with a fresh document. Every caller here checks
            // File.Exists first, so existing records are not replaced.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Declares XML version 1.0 with utf-8 encoding, which Save then uses to write the
                // file.
                XmlDeclaration xlmDeclareation = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement root = xmlDoc.CreateElement(RootNamestr);
                // There is no document element yet, so InsertBefore with a null reference node
                // appends the declaration to the empty document. It ends up first, and the root
                // follows it.
                xmlDoc.InsertBefore(xlmDeclareation, xmlDoc.DocumentElement);
                xmlDoc.AppendChild(root);
                xmlDoc.Save(path);
            }
            catch (Exception ex)
            {
                // Failures are only logged. The caller finds out when its next Load of the same
                // path throws.
                WriteToLog("Exception(CreateXMLfile()):", ex.ToString());
            }
        }
        #region "Log File Functions"

        /// <summary>
        /// Rebuilt on every WriteToLog call from the folder supplied by PasswordPolicyLogger.
        /// </summary>
        string logFilePath = "";
        /// <summary>
        /// The date is fixed when the ImportXmlData instance is created, as eight digits for year,
        /// month and day. A long-lived instance keeps writing to that first day's file after
        /// midnight.
        /// </summary>
        string logFile = "EscalationMailsLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";

        /// <summary>
        /// To Write Exception in Log
        /// </summary>
        /// <param name="FunctionName">Function Name</param>
        /// <param name="message">Message</param>
        public void WriteToLog(string FunctionName, string message)
        {
            try
            {
                logFilePath = PasswordPolicyLogger.getPasswordPolicyErrorLogFilePath();
                // Adds a Log subfolder using forward slashes, which the Windows file APIs accept
                // as separators.
                logFilePath = logFilePath + "//Log//";
                if (!Directory.Exists(logFilePath))
                {
                    Directory.CreateDirectory(logFilePath);
                }
                TextWriter tw;
                // A missing file is created and closed at once, so the append-mode writer below
                // opens an existing file.
                if (!File.Exists(logFilePath + logFile))
                {
                    FileStream fs = File.Create(logFilePath + logFile);
                    fs.Close();
                }
                // Opened in append mode, so earlier entries are kept. Each entry is a dashed
                // separator, the current local time, and the function label joined to the message
                // by ###.
                tw = new StreamWriter(logFilePath + logFile, true);
                tw.WriteLine(" ------------------------------------------- ");
                tw.WriteLine(DateTime.Now);
                tw.WriteLine(FunctionName + " ### " + message);
                tw.Close();
            }
            catch (Exception e)
            {
                // Any logging failure ends here, so WriteToLog never throws into the catch blocks
                // that call it.
                string str = e.Message;
            }
        }

        #endregion
    }
}
