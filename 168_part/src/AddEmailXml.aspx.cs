/*
 * Queues notification rows as XML records in a mailer folder. Page_Load runs on every request,
 * including postbacks. It reads the folder path from a settings table over ODBC into
 * TORVOLORMailerPath and shows both SQL queries in text boxes, and the button handlers rely on
 * that field being set first. Each Execute button runs its query through SqlClient and reads the
 * matching XML file into a DataSet. It keeps only the query rows that CompareDataTables finds
 * absent from the file and appends them one at a time with insertXmlNode or insertSMSXmlNode. The
 * count of successful appends goes to lblMessage, and exceptions are written to the log through
 * exp instead of reaching the user.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Web.Configuration;
using System.Data.SqlClient;
using System.Xml;
using System.Data.OleDb;

public partial class AddEmailXml : System.Web.UI.Page
{
    /// <summary>
    /// Used only in Page_Load for the settings lookup; the SqlClient fields below serve the button
    /// handlers. None of these fields outlives a single request.
    /// </summary>
    private OdbcConnection conn;
    string connectionString;
    private SqlConnection sqlConn;
    private SqlCommand sqlCmd;
    private DataSet dSet;
    private int count;
    /// <summary>
    /// Folder prefix for PendingMail.xml and PendingSMS.xml. The file name is appended with no
    /// separator, so the stored setting must already end with one. If the settings lookup fails the
    /// prefix stays empty and the bare file names are used.
    /// </summary>
    string TORVOLORMailerPath = string.Empty;
    Export exp = new Export();
    /// <summary>
    /// Builds one mail row per distributor from that distributor's latest filewisehashcode row (the
    /// self-join on MAX(LastImportDate)). A row is kept only if the distributor has at least one
    /// import not dated today, MinDate is set, and the branch is one of the two listed. ID is the
    /// distributor id cast to int, followed by the style-112 date and the first eight characters of
    /// the style-114 time with colons removed: id 0042 gives 42 followed by yyyymmdd and hhmiss.
    /// MailBody prints dates in style 106 (dd mon yyyy), and MinDate and MaxDate are hyphenated to
    /// dd-mon-yyyy.
    /// </summary>
    private const string MailQuery = @"SELECT cast(cast(t.distributorid as int) as varchar) +  replace(convert(varchar(8), getdate(), 112)+convert(varchar(8), getdate(), 114), ':','')  as ID,
        cast(getdate() as varchar(50)) as ScheduledDateTime,
	    'support@mailer.example' as MailFrom,
		um.emailid  as MailTo,
		'' as MailCC,
		'' as MailBCC,
		'TEXT' as MailBodyFormat,
		'NORMAL' as MailImportance,
		'Data Status' as MailSubjet,
		'We Have recieved file '+t.FileName+' uploaded on '+CONVERT(VARCHAR(15), t.LastImportDate, 106) + ' ' 
       + LTRIM(RIGHT(CONVERT(CHAR(20), t.LastImportDate, 22), 11))+' having data between '+
		REPLACE(CONVERT(CHAR(15), t.MinDate, 106),' ','-')+' To '+REPLACE(CONVERT(CHAR(15), t.MaxDate, 106),' ','-')
		 as MailBody,
		'' as MailAs,
		'' as MailAttachmentsPath,
		'' as SentOn,
		'' as ZipAttachement	
	FROM filewisehashcode t INNER JOIN
(SELECT distributorid,MAX(LastImportDate) LastImportDate FROM filewisehashcode GROUP BY distributorid) MaxDate ON
        t.distributorid = MaxDate.distributorid AND
        t.LastImportDate = MaxDate.LastImportDate
		Inner join  pdistributor pd on t.DistributorId=pd.DistributorId
		inner join  usermaster um on pd.UserId=um.id
		where t.DistributorId in (select distinct distributorid from filewisehashcode  
                          where CAST (LastImportDate as Date) != cast(GETDATE() as DATE)) and t.MinDate IS NOT NULL 
						  and pd.distributorid in (select distributorid from pdistributor where branchid in ('000000000007776','000000000007775'))
";
    /// <summary>
    /// Selects the same rows as MailQuery, shaped for PendingSMS.xml. MOBILE concatenates the
    /// non-empty Telephone values of every user linked to the distributor through
    /// DISTRIBUTORDIVISIONSALESMAN, using FOR XML PATH(''). Two numbers A and B therefore come out
    /// as A,B, with a trailing comma, and the result is then cut with SUBSTRING. SMSID is built
    /// like ID in MailQuery, DATE is today's date as text, and FLAG and PENDINGFLAG are fixed
    /// strings.
    /// </summary>
    private const string SmsQuery = @"SELECT cast(cast(t.distributorid as int) as varchar) +  replace(convert(varchar(8), getdate(), 112)+convert(varchar(8), getdate(), 114), ':','') as SMSID,
        SUBSTRING((SELECT Telephone + ',' FROM usermaster where id IN (SELECT distinct UserId FROM DISTRIBUTORDIVISIONSALESMAN where distributorid =t.distributorid) and Telephone <> '' FOR XML PATH('')),0,20000)
  as MOBILE,
		'Data Not Received for '+pd.Distributor+', last received on '+CAST (t.LastImportDate as varchar(20))
		 as MSG,
		'FALSE' as FLAG,
		cast(cast(GETDATE() as DATE) as varchar(10)) as [DATE],
		cast(getdate() as varchar) as SCHEDULERDATE,
		'TRUE' as PENDINGFLAG,
		cast(getdate() as varchar) as EXPIRYDATE
	FROM filewisehashcode t INNER JOIN
(SELECT distributorid,MAX(LastImportDate) LastImportDate FROM filewisehashcode GROUP BY distributorid) MaxDate ON
        t.distributorid = MaxDate.distributorid AND
        t.LastImportDate = MaxDate.LastImportDate
		Inner join  pdistributor pd on t.DistributorId=pd.DistributorId
		inner join  usermaster um on pd.UserId=um.id
		where t.DistributorId in (select distinct distributorid from filewisehashcode  
                          where CAST (LastImportDate as Date) != cast(GETDATE() as DATE)) and t.MinDate IS NOT NULL
     and pd.distributorid in (select distributorid from pdistributor where branchid in ('000000000007776','000000000007775'))
";
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Two different configuration keys: the SqlClient string is for the button handlers
            // and the ODBC string is for the settings lookup.
            connectionString = ConfigurationManager.AppSettings["SqlConnectionString"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", conn);
            conn.Open();
            // ExecuteScalar returns null when no settings row matches, so ToString throws and the
            // catch logs it; the text boxes below then stay unfilled.
            TORVOLORMailerPath = cmd.ExecuteScalar().ToString();

            // The text boxes only display the queries. The button handlers run the constants, not
            // whatever is typed into the boxes.
            txtQuery.Text = MailQuery;

            txtSMSQuery.Text = SmsQuery;


        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddEmailXml.aspx.CS Class, Page_load Event", ex.ToString());
        }
        finally
        {
            if (conn != null)
                conn.Close();
        }
    }
    protected void btnExecute_Click(object sender, EventArgs e)

    {
        try
        {
            DataTable DiffTable = new DataTable();
            // This is the same file insertXmlNode appends to, so rows added by earlier runs are
            // what the comparison screens out.
            string myPath = TORVOLORMailerPath + "PendingMail.xml";

            dSet = new DataSet();
            sqlConn = new SqlConnection(connectionString);
            sqlConn.Open();
            SqlDataAdapter dAdapter = new SqlDataAdapter(MailQuery, sqlConn);
            // A CommandTimeout of zero lets the query run with no time limit.
            dAdapter.SelectCommand.CommandTimeout = 0;
            dAdapter.Fill(dSet);
            // count is a field, so it is reset here to make the label report only this click's
            // appends.
            count = 0;

            DataSet dSetXmlData = new DataSet();
            // ReadXml throws if the file is missing or malformed. The catch below logs it, and
            // nothing is written.
            dSetXmlData.ReadXml(myPath);
            // Zero tables means ReadXml found no records to compare against, so every query row is
            // treated as new.
            if (dSetXmlData.Tables.Count != 0)
            {
                // Only query rows with no matching row in the file survive. Rows are matched by
                // column position, as CompareDataTables describes.
                DiffTable = CompareDataTables(dSet.Tables[0], dSetXmlData.Tables[0]);
            }
            else
            {
                DiffTable = dSet.Tables[0];
            }

            if (DiffTable.Rows.Count > 0)
            {
                for (int j = 0; j < DiffTable.Rows.Count; j++)
                {
                    PendingMail mail = new PendingMail();
                    // These column names must match MailQuery's aliases. A missing one throws, and
                    // the catch ends the batch after any rows already appended.
                    mail.ID = DiffTable.Rows[j]["ID"].ToString();
                    mail.ScheduledDateTime = DiffTable.Rows[j]["ScheduledDateTime"].ToString();
                    mail.MailFrom = DiffTable.Rows[j]["MailFrom"].ToString();
                    mail.MailTo = DiffTable.Rows[j]["MailTo"].ToString();
                    mail.MailCC = DiffTable.Rows[j]["MailCC"].ToString();
                    mail.MailBCC = DiffTable.Rows[j]["MailBCC"].ToString();
                    mail.MailBodyFormat = DiffTable.Rows[j]["MailBodyFormat"].ToString();
                    mail.MailImportance = DiffTable.Rows[j]["MailImportance"].ToString();
                    mail.MailSubjet = DiffTable.Rows[j]["MailSubjet"].ToString();
                    mail.MailBody = DiffTable.Rows[j]["MailBody"].ToString();
                    mail.MailAs = DiffTable.Rows[j]["MailAs"].ToString();
                    mail.MailAttachmentsPath = DiffTable.Rows[j]["MailAttachmentsPath"].ToString();
                    mail.SentOn = DiffTable.Rows[j]["SentOn"].ToString();
                    mail.ZipAttachement = DiffTable.Rows[j]["ZipAttachement"].ToString();
                    // Each call reloads and rewrites the whole file, so n new rows mean n full
                    // rewrites. A failed append is logged inside the call and simply not counted.
                    bool isInserted = insertXmlNode(mail);
                    if (isInserted)
                    {
                        count = count + 1;
                    }
                }
            }
            // Both branches use the same green colour and differ only in wording, so zero is
            // reported as "0 Rows are inserted ..".
            if (count > 0)
            {
                lblMessage.Text = count.ToString() + " Rows are inserted successfully...";
                lblMessage.ForeColor = System.Drawing.Color.Green;
            }
            else
            {

                lblMessage.Text = count.ToString() + " Rows are inserted ..";
                lblMessage.ForeColor = System.Drawing.Color.Green;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddEmailXml.aspx.CS Class, Page_load Event", ex.ToString());

        }
        finally
        {
            // Dispose also closes the connection, which covers the exception path as well.
            if (sqlConn != null)
                sqlConn.Dispose();
        }

    }
    /// <summary>
    /// Insert node with child elements in SMS XML File.
    /// </summary>
    /// <param name="createelement"></param>
    public bool insertSMSXmlNode(PendingSMS createelement)
    {
        // Stays false unless every step through doc.Save succeeds, which lets the caller count
        // successful appends.
        bool flag = false;
        try
        {
            string myPath = TORVOLORMailerPath + "PendingSMS.xml";
            XmlDocument doc = new XmlDocument();
            // Load throws when the file is absent or has no root element, and the catch turns that
            // into a false return.
            doc.Load(myPath);

            // Each record is an SMS element whose children follow SmsQuery's column order. Values
            // set through InnerText are escaped, so message text containing markup characters is
            // stored as plain text.
            XmlNode Mail = doc.CreateNode(XmlNodeType.Element, "SMS", null);

            XmlNode SMSID = doc.CreateElement("SMSID");
            SMSID.InnerText = createelement.SmsID;

            XmlNode MOBILE = doc.CreateElement("MOBILE");
            MOBILE.InnerText = createelement.Mobile;

            XmlNode MSG = doc.CreateElement("MSG");
            MSG.InnerText = createelement.Msg;

            XmlNode FLAG = doc.CreateElement("FLAG");
            FLAG.InnerText = createelement.Flag;


            XmlNode DATE = doc.CreateElement("DATE");
            DATE.InnerText = createelement.Date;

            XmlNode SCHEDULERDATE = doc.CreateElement("SCHEDULERDATE");
            SCHEDULERDATE.InnerText = createelement.SchedulerDate;

            XmlNode PENDINGFLAG = doc.CreateElement("PENDINGFLAG");
            PENDINGFLAG.InnerText = createelement.PendingFlag;

            XmlNode EXPIRYDATE = doc.CreateElement("EXPIRYDATE");
            EXPIRYDATE.InnerText = createelement.ExpiryDate;

            
            Mail.AppendChild(SMSID);
            Mail.AppendChild(MOBILE);
            Mail.AppendChild(MSG);
            Mail.AppendChild(FLAG);
            Mail.AppendChild(DATE);
            Mail.AppendChild(SCHEDULERDATE);
            Mail.AppendChild(PENDINGFLAG);
            Mail.AppendChild(EXPIRYDATE);

            // New records go at the end of the document element, whatever that element is named.
            doc.DocumentElement.AppendChild(Mail);

            // The file is overwritten after each record, so a failure partway through a batch
            // leaves the earlier records already saved.
            doc.Save(myPath);

            flag = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddEmailXml.aspx.CS Class, Page_load Event", ex.ToString());
        }
        return flag;
    }

    

    /// <summary>
    /// Insert node with child elements in XML File.
    /// </summary>
    /// <param name="createelement"></param>
    public bool insertXmlNode(PendingMail createelement)
    {
        // Same contract as insertSMSXmlNode: returns true only after the file has been saved with
        // the new Mail element.
        bool flag = false;
        try
        {
            string myPath = TORVOLORMailerPath + "PendingMail.xml";
            XmlDocument doc = new XmlDocument();
            doc.Load(myPath);

            // The children are written in MailQuery's column order. Later ReadXml calls infer
            // columns from this order, and CompareDataTables matches columns by position, so the
            // order must not change.
            XmlNode Mail = doc.CreateNode(XmlNodeType.Element, "Mail", null);

            XmlNode ID = doc.CreateElement("ID");
            ID.InnerText = createelement.ID;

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


            XmlNode ZipAttachement = doc.CreateElement("ZipAttachement");
            ZipAttachement.InnerText = createelement.ZipAttachement;

            Mail.AppendChild(ID);
            Mail.AppendChild(ScheduledDateTime);
            Mail.AppendChild(MailFrom);
            Mail.AppendChild(MailTo);
            Mail.AppendChild(MailCC);
            Mail.AppendChild(MailBCC);
            Mail.AppendChild(MailBodyFormat);
            Mail.AppendChild(MailImportance);
            Mail.AppendChild(MailSubjet);
            Mail.AppendChild(MailBody);
            Mail.AppendChild(MailAs);
            Mail.AppendChild(MailAttachmentsPath);
            Mail.AppendChild(SentOn);
            Mail.AppendChild(ZipAttachement);
            doc.DocumentElement.AppendChild(Mail);

            doc.Save(myPath);

            flag = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddEmailXml.aspx.CS Class, Page_load Event", ex.ToString());
        }
        return flag;
    }
    /// <summary>
    /// Update node in XML File.
    /// </summary>
    /// <param name="createelement"></param>
    public bool updateXmlNode(PendingMail createelement)
    {
        // Overwrites every child of each Mail element whose ID text equals the given ID and saves
        // after each match. Returns false if nothing matched or anything threw.
        string myPath = TORVOLORMailerPath + "PendingMail.xml";
        bool flag = false;
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(myPath);
            // Finds Mail elements at any depth under a PendingMail element, so records are found
            // only when the root or an ancestor has that name.
            XmlNodeList listPendingMail = doc.SelectNodes("//PendingMail//Mail");
            foreach (XmlElement nodeMail in listPendingMail)
            {
                // SelectSingleNode returns null for a Mail element that lacks the named child, and
                // the property access then throws. That ends the loop through the catch, and the
                // same applies to every child name below.
                if (nodeMail.SelectSingleNode("ID").InnerText == createelement.ID)
                {
                    nodeMail.SelectSingleNode("ID").InnerText = createelement.ID;
                    nodeMail.SelectSingleNode("ScheduledDateTime").InnerText = createelement.ScheduledDateTime;
                    nodeMail.SelectSingleNode("MailFrom").InnerText = createelement.MailFrom;
                    nodeMail.SelectSingleNode("MailTo").InnerText = createelement.MailTo;
                    nodeMail.SelectSingleNode("MailCC").InnerText = createelement.MailCC;
                    nodeMail.SelectSingleNode("MailBCC").InnerText = createelement.MailBCC;
                    nodeMail.SelectSingleNode("MailBodyFormat").InnerText = createelement.MailBodyFormat;
                    nodeMail.SelectSingleNode("MailImportance").InnerText = createelement.MailImportance;
                    nodeMail.SelectSingleNode("MailSubjet").InnerText = createelement.MailSubjet;
                    nodeMail.SelectSingleNode("MailBody").InnerText = createelement.MailBody;
                    nodeMail.SelectSingleNode("MailAs").InnerText = createelement.MailAs;
                    nodeMail.SelectSingleNode("MailAttachmentsPath").InnerText = createelement.MailAttachmentsPath;
                    nodeMail.SelectSingleNode("SentOn").InnerText = createelement.SentOn;
                    nodeMail.SelectSingleNode("ZipAttachement").InnerText = createelement.ZipAttachement;
                    // Saving inside the loop writes the file once for each matching record.
                    doc.Save(myPath);
                    flag = true;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddEmailXml.aspx.CS Class, PupdateXmlNode", ex.ToString());

        }
        return flag;
    }
    /// <summary>
    /// Returns the rows of first that have no row in second with equal values in every column
    /// except the last, matched by position rather than by name. Example: of the 14 mail columns,
    /// ID through SentOn are compared and ZipAttachement is ignored. The inputs are only renamed,
    /// never otherwise changed.
    /// </summary>
    public DataTable CompareDataTables(DataTable first, DataTable second)
    {
        // Copies of both tables go into one DataSet, which rejects two tables with the same name,
        // so distinct names are set first and the copies inherit them.
        first.TableName = "FirstTable";
        second.TableName = "SecondTable";

        first.TableName = "FirstTable";
        second.TableName = "SecondTable";

        //Create Empty Table 
        DataTable table = new DataTable("Difference");

        try
        {
            //Must use a Dataset to make use of a DataRelation object 
            using (DataSet ds = new DataSet())
            {

                //Add tables 
                ds.Tables.AddRange(new DataTable[] { first.Copy(), second.Copy() });

                //Get Columns for DataRelation 
                DataColumn[] firstcolumns = new DataColumn[ds.Tables[0].Columns.Count - 1];
                // Length is Columns.Count - 1, so the last column is left out of the match key.
                for (int i = 0; i < firstcolumns.Length; i++)
                {
                    firstcolumns[i] = ds.Tables[0].Columns[i];
                }

                // secondcolumns must have the same length as firstcolumns, with matching data
                // types at each position, or the DataRelation built next throws. The rethrow below
                // passes that to the button handler's catch.
                DataColumn[] secondcolumns = new DataColumn[ds.Tables[1].Columns.Count - 1];
                for (int i = 0; i < secondcolumns.Length; i++)
                {
                    secondcolumns[i] = ds.Tables[1].Columns[i];
                }

                //Create DataRelation 
                DataRelation r = new DataRelation(string.Empty, firstcolumns, secondcolumns, false);
                // createConstraints was passed as false, so first's key columns need not be unique
                // and no foreign-key constraint is enforced on second.
                ds.Relations.Add(r);

                //Create columns for return table 
                for (int i = 0; i < first.Columns.Count; i++)
                {
                    // The result takes first's column names and types, including the last column
                    // that the key leaves out.
                    table.Columns.Add(first.Columns[i].ColumnName, first.Columns[i].DataType);
                }

                //If First Row not in Second, Add to return table. 
                table.BeginLoadData();

                // Parent rows come from the copy of first, so first itself is not touched while
                // rows are loaded.
                foreach (DataRow parentrow in ds.Tables[0].Rows)
                {
                    DataRow[] childrows = parentrow.GetChildRows(r);
                    // No child rows means no row of second shares the key values. The result has
                    // no primary key, so LoadDataRow always appends rather than updates.
                    if (childrows == null || childrows.Length == 0)
                        table.LoadDataRow(parentrow.ItemArray, true);
                }

                table.EndLoadData();
            }
        }
        catch (Exception)
        {
            throw;
        }

        return table;
    }
    /// <summary>
    /// Mirrors btnExecute_Click for SMS records: the same query, compare and append steps against
    /// PendingSMS.xml, with SmsQuery's columns mapped onto PendingSMS.
    /// </summary>
    protected void btnExecuteSMSXml_Click(object sender, EventArgs e)

    {
        try
        {
            DataTable DiffTable = new DataTable();
            string myPath = TORVOLORMailerPath + "PendingSMS.xml";

            dSet = new DataSet();
            sqlConn = new SqlConnection(connectionString);
            sqlConn.Open();
            SqlDataAdapter dAdapter = new SqlDataAdapter(SmsQuery, sqlConn);
            dAdapter.SelectCommand.CommandTimeout = 0;
            dAdapter.Fill(dSet);
            count = 0;

            DataSet dSetXmlData = new DataSet();
            dSetXmlData.ReadXml(myPath);
            if (dSetXmlData.Tables.Count != 0)
            {
                DiffTable = CompareDataTables(dSet.Tables[0], dSetXmlData.Tables[0]);
            }
            else
            {
                DiffTable = dSet.Tables[0];
            }

            if (DiffTable.Rows.Count > 0)
            {
                for (int j = 0; j < DiffTable.Rows.Count; j++)
                {
                    PendingSMS SMS = new PendingSMS();
                    // These names must match SmsQuery's aliases. A missing one throws, and the
                    // batch stops after any rows already appended.
                    SMS.SmsID = DiffTable.Rows[j]["SMSID"].ToString();
                    SMS.Mobile = DiffTable.Rows[j]["MOBILE"].ToString();
                    SMS.Msg = DiffTable.Rows[j]["MSG"].ToString();
                    SMS.Flag = DiffTable.Rows[j]["FLAG"].ToString();
                    SMS.Date = DiffTable.Rows[j]["DATE"].ToString();
                    SMS.SchedulerDate = DiffTable.Rows[j]["SCHEDULERDATE"].ToString();
                    SMS.PendingFlag = DiffTable.Rows[j]["PENDINGFLAG"].ToString();
                    SMS.ExpiryDate = DiffTable.Rows[j]["EXPIRYDATE"].ToString();
                    bool isInserted = insertSMSXmlNode(SMS);
                    if (isInserted)
                    {
                        count = count + 1;
                    }
                }
            }
            if (count > 0)
            {
                lblMessage.Text = count.ToString() + " Rows are inserted successfully...";
                lblMessage.ForeColor = System.Drawing.Color.Green;
            }
            else
            {

                lblMessage.Text = count.ToString() + " Rows are inserted ..";
                lblMessage.ForeColor = System.Drawing.Color.Green;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddEmailXml.aspx.CS Class, Page_load Event", ex.ToString());

        }
        finally
        {
            if (sqlConn != null)
                sqlConn.Dispose();
        }

    }
}
