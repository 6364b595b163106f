/*
 * Logs template-import activity in two places. WriteToLog appends error rows from a DataTable to a
 * comma-separated text file in the Log folder under the import path held in the settings table.
 * The two WriteToSelsalixAuditLog overloads each write one row to a month-specific SQL audit
 * table. They get a yyyyMM suffix from the database, check INFORMATION_SCHEMA for
 * SelsalixAuditLog_ plus that suffix, and run prCreateMonthWiseTables when the table is missing.
 * They then call InsertSelsalixAuditLog, which reads the user, IP, session and page from the
 * current HttpContext. GetDict turns a two-column table into a key-value lookup.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.IO;
using System.Collections.Generic;

public partial class SelsalixTemplate : System.Web.UI.Page
{
    /// <summary>
    /// Appends one block per call: a header line only when the file is new, then a timestamp line,
    /// then one quoted line per row, then a blank line. The table needs at least four columns, and
    /// each value is trimmed and wrapped in double quotes, so a row of Insert, 5, Name, Required is
    /// written as "Insert","5","Name","Required".
    /// </summary>
    public static void WriteToLog(DataTable dt)
    {
        String fileName = @"TemplateImportingErrorLog.txt";

        string elements = "";
        string headerText = "";
        GenClass obj = new GenClass();
        string Path1 = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // The folder is read from the settings row whose id is IMPORTPATH, and the log file goes
        // in its Log subfolder.
        string LogFilepathTemp = obj.ReturnScaler(Path1, "select name from settings where id='IMPORTPATH'");

        LogFilepathTemp += @"\Log\";
        string path1 = @LogFilepathTemp + fileName;
        // if not exist then header leave next to write
        if (!File.Exists(path1))
        {
            headerText = "Action,Row No,Column Name,Error";
        }
        //End

        StreamWriter _testData = new StreamWriter(path1, true);
        // The header decision is made before the writer is opened, because opening in append mode
        // creates the file and File.Exists would then always report it present.
        if (headerText != "")
        {
            _testData.Write(headerText);
            _testData.Write(_testData.NewLine);
        }

        _testData.Write(DateTime.Now.ToString());
        _testData.Write(_testData.NewLine);

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            elements = string.Empty;
            elements = "\"" + dt.Rows[i][0].ToString().Trim() + "\",\"" + dt.Rows[i][1].ToString().Trim() + "\",\"" +
                dt.Rows[i][2].ToString().Trim() + "\",\"" + dt.Rows[i][3].ToString().Trim() + "\"";
            _testData.Write(elements);
            _testData.Write(_testData.NewLine);
        }
        // The trailing blank line separates this block from the one the next call appends.
        _testData.Write(_testData.NewLine);
        _testData.Close();
    }

    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Inserts one audit row, with ChangeDateTime set by the server through getdate() and every
    /// null argument stored as an empty string. It needs a current HttpContext with session state,
    /// since UserId, IPAddress and SessionID come from the session. ControlName is the file name of
    /// the request path, so /Admin/SelsalixTemplate.aspx is stored as SelsalixTemplate.aspx.
    /// </summary>
    private static void InsertSelsalixAuditLog(string tableName, string masterId, string changeDescription, string operationType, string oldValue, string newValue)
    {
        HttpContext ctx = System.Web.HttpContext.Current;
        // The table name is concatenated while every value is passed as a parameter; the name
        // comes only from the "SelsalixAuditLog_" prefix plus the yyyyMM suffix.
        string sql = "insert into " + tableName + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(@UserId,@MasterId,getdate(),@ControlName,@ChangeDescription,@OperationType,@BeforeValue,@AfterValue,@IpAddress,@SessionId)";
        // This reads the SqlConnectionString setting, while the table check and creation in the
        // callers go through GenClass with the ConnectionString setting.
        using (SqlConnection con = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"]))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            cmd.Parameters.AddWithValue("@UserId", Convert.ToString(ctx.Session["UserId"]));
            cmd.Parameters.AddWithValue("@MasterId", masterId ?? "");
            cmd.Parameters.AddWithValue("@ControlName", System.IO.Path.GetFileName(ctx.Request.Path) ?? "");
            cmd.Parameters.AddWithValue("@ChangeDescription", changeDescription ?? "");
            cmd.Parameters.AddWithValue("@OperationType", operationType ?? "");
            cmd.Parameters.AddWithValue("@BeforeValue", oldValue ?? "");
            cmd.Parameters.AddWithValue("@AfterValue", newValue ?? "");
            cmd.Parameters.AddWithValue("@IpAddress", Convert.ToString(ctx.Session["IPAddress"]));
            cmd.Parameters.AddWithValue("@SessionId", ctx.Session.SessionID ?? "");
            con.Open();
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Short form for changes without before and after values: MasterId is the TemplateId
    /// query-string value, and the operation type and both values are empty. Failures are written
    /// through Export.WriteToLog instead of being thrown, so a failed audit write does not stop the
    /// caller.
    /// </summary>
    private static void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string Query = string.Empty;

        GenClass objGenC = new GenClass();
        Export Exp = new Export();

        try
        {
            // The suffix is built by the database, so it follows the server clock: four year
            // characters plus a two-digit month, where month 3 becomes 03 and month 11 stays 11.
            string CurrentMonth = objGenC.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string result = objGenC.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + CurrentMonth + "'");
            // A count of "0" means the table for this month does not exist yet, so it is created
            // before the insert is attempted.
            if (result == "0")
            {
                Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                objGenC.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query);
            }
            InsertSelsalixAuditLog("SelsalixAuditLog_" + CurrentMonth, System.Web.HttpContext.Current.Request.QueryString["TemplateId"], ChangeDescription, "", "", "");
        }
        catch (Exception ex)
        {
            // Parses the text after the last space of the stack trace as the line number; this
            // needs line info in the trace, or the line number is logged as 0.
            int LineNo;
            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out LineNo);
            Exp.WriteToLog("SelsalixTemplate ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString() + "Line no : " + LineNo);
        }
        finally
        {
        }
    }

    /// <summary>
    /// Full form for callers that know the record id, the operation and the old and new values. It
    /// runs the same month-table steps as the short overload.
    /// </summary>
    private static void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string Query = string.Empty;
        GenClass objGenC = new GenClass();
        Export Exp = new Export();

        try
        {
            string CurrentMonth = objGenC.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string result = objGenC.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + CurrentMonth + "'");
            if (result == "0")
            {
                Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                objGenC.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query);
            }
            InsertSelsalixAuditLog("SelsalixAuditLog_" + CurrentMonth, MasterId, ChangeDescription, OperationType, OldValue, NewValue);
        }
        catch (Exception ex)
        {
            int LineNo;
            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out LineNo);
            Exp.WriteToLog("SelsalixTemplate ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString() + " Line no : " + LineNo);
        }
        finally
        {
        }
    }

    /// <summary>
    /// Returns a dictionary that maps each row's first column to its second column.
    /// </summary>
    /// <param name="dt">Data Table object</param>
    /// <returns>Dictionary object</returns>
    internal static Dictionary<string, object> GetDict(DataTable dt)
    {
        // ToDictionary throws on a repeated or null value in the first column, and Field<string>
        // requires that column to hold strings.
        var itms = dt.AsEnumerable().ToDictionary(row => row.Field<string>(0), row => row.Field<object>(1));
        return itms;
    }
}
