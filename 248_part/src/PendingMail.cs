/*
 * Holds one pending email as a plain data object: scheduling time, sender and recipient lists,
 * body format and importance, subject and body, attachment path, sent time and a zip setting.
 * Every property is a string with a direct getter and setter, so no parsing, validation or
 * defaults happen here and callers convert the text themselves.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Net.Mail;
using System.Net.Mime;




    /// <summary>
    /// The backing fields have no initializers, so a new instance has every property null until it
    /// is assigned.
    /// </summary>
    public class PendingMail
    {

        #region "Variable"
        private string _id;
        /// <summary>
        /// Kept as text, so the date format is whatever the caller stored; SentOn is handled the
        /// same way.
        /// </summary>
        private string _scheduledDateTime;
        private string _mailFrom;
        private string _mailTo;
        private string _mailCC;
        private string _mailBCC;
        /// <summary>
        /// Format and importance are free text here, and mapping them to mail settings is left to
        /// the caller.
        /// </summary>
        private string _mailBodyFormat;
        private string _mailImportance;
        private string _mailSubjet;
        private string _mailBody;
        private string _mailAs;
        private string _mailAttachmentsPath;
        private string _sentOn;
        private string _zipAttachement;
        #endregion

        #region "Property"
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
        #endregion



    }
