/*
 * Carries one pending mail record as plain string properties, each a getter and setter over its
 * own private field, with no checks or conversion. Schedule and sent times, body format,
 * importance and attachment settings are all kept as text, so any parsing is left to the code that
 * fills or reads the object.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
/// <summary>
/// Has only the implicit parameterless constructor, so objects are filled one property at a time.
/// </summary>
public class PendingMail1
{
    /// <summary>
    /// Every backing field stays null until its property is set.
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
        set { _id = value; }
        get { return _id; }
    }
    /// <summary>
    /// Stored exactly as assigned; no date format is enforced.
    /// </summary>
    public string ScheduledDateTime
    {
        set { _scheduledDateTime = value; }
        get { return _scheduledDateTime; }
    }
    public string MailFrom
    {
        set { _mailFrom = value; }
        get { return _mailFrom; }
    }
    public string MailTo
    {
        set { _mailTo = value; }
        get { return _mailTo; }
    }
    public string MailCC
    {
        set { _mailCC = value; }
        get { return _mailCC; }
    }
    public string MailBCC
    {
        set { _mailBCC = value; }
        get { return _mailBCC; }
    }
    public string MailBodyFormat
    {
        set { _mailBodyFormat = value; }
        get { return _mailBodyFormat; }
    }
    public string MailImportance
    {
        set { _mailImportance = value; }
        get { return _mailImportance; }
    }
    public string MailSubjet
    {
        set { _mailSubjet = value; }
        get { return _mailSubjet; }
    }
    public string MailBody
    {
        set { _mailBody = value; }
        get { return _mailBody; }
    }
    public string MailAs
    {
        set { _mailAs = value; }
        get { return _mailAs; }
    }
    public string MailAttachmentsPath
    {
        set { _mailAttachmentsPath = value; }
        get { return _mailAttachmentsPath; }
    }
    public string SentOn
    {
        set { _sentOn = value; }
        get { return _sentOn; }
    }
    /// <summary>
    /// Kept as a string rather than a flag, so callers decide what the text means.
    /// </summary>
    public string ZipAttachement
    {
        set { _zipAttachement = value; }
        get { return _zipAttachement; }
    }
}
