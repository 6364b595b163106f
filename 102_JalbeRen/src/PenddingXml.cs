/*
 * Holds one mail request as plain string properties, with no checks on any value.
 * SendMailEntryInPendingXML fills one instance, and insertXmlNodePendingMail turns each property
 * into a child element of a Mail node in PendingMail.xml. The element names come from that writer,
 * not from the property names here.
 */
namespace JalbeRen
{
    public class PenddingXml
    {
        /// <summary>
        /// Backing fields stay null until their property is set.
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
            set { _id = value; }
            get { return _id; }
        }

        public string ScheduledDateTime
        {
            set { _scheduledDateTime = value; }
            get { return _scheduledDateTime; }
        }

        /// <summary>
        /// insertXmlNodePendingMail writes this value as the MailFrom element.
        /// </summary>
        public string MailForm
        {
            set { _mailfor = value; }
            get { return _mailfor; }
        }

        public string MailTo
        {
            set { _mailto = value; }
            get { return _mailto; }
        }

        public string MailCC
        {
            set { _mailcc = value; }
            get { return _mailcc; }
        }

        public string MailBCC
        {
            set { _mailBcc = value; }
            get { return _mailBcc; }
        }

        public string MailBodyFormat
        {
            set { _mailbodyformat = value; }
            get { return _mailbodyformat; }
        }

        public string MailImportance
        {
            set { _mailImportance = value; }
            get { return _mailImportance; }
        }

        public string MailBody
        {
            set { _mailBody = value; }
            get { return _mailBody; }
        }

        /// <summary>
        /// insertXmlNodePendingMail writes this value under the element name MailSubjet.
        /// </summary>
        public string MailSubjet
        {
            set { _mailsubject = value; }
            get { return _mailsubject; }
        }

        public string MailAs
        {
            set { _mailAs = value; }
            get { return _mailAs; }
        }

        /// <summary>
        /// SendMailEntryInPendingXML sets this to the current day's FileUploadLog file.
        /// </summary>
        public string MailAttachmentsPath
        {
            set { _Mmilattachmemntpath = value; }
            get { return _Mmilattachmemntpath; }
        }

        public string ZipAttachement
        {
            set { _ZipAttachement = value; }
            get { return _ZipAttachement; }
        }

        /// <summary>
        /// SendMailEntryInPendingXML queues each entry with this empty.
        /// </summary>
        public string SentOn
        {
            set { _SentOn = value; }
            get { return _SentOn; }
        }

        /// <summary>
        /// Returns the larger of the two values. On a tie it returns oldval, which equals newVal:
        /// getMax(3, 5) is 5 and getMax(5, 5) is 5.
        /// </summary>
        public int getMax(int oldval, int newVal)
        {
            if (newVal > oldval)
                return newVal;
            else
                return oldval;
        }
    }
}
