/*
 * Holds one outgoing mail's addresses, subject, body and scheduling fields, all as strings.
 * CreateEmailDTO fills it, and SendMail serializes a list of them to JSON for the mail Web API, so
 * these property names become the JSON keys.
 */
namespace NonObjectionCertificateCL
{
    public class EmailDTO
    {
        public string ID { get; set; }
        public string ScheduledDateTime { get; set; }
        public string MailFrom { get; set; }
        public string MailTo { get; set; }
        public string MailCC { get; set; }
        public string MailBCC { get; set; }
        public string MailBodyFormat { get; set; }
        public string MailImportance { get; set; }
        public string MailBody { get; set; }
        public string MailSubject { get; set; }
        public string MailAs { get; set; }
        public string MailPath { get; set; }
        public string ZipAttachement { get; set; }
        public string SentOn { get; set; }
        public string ReplyReceivedDateTime { get; set; }

        public string MailMessageId { get; set; }
    }
}
