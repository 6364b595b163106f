/*
 * Part of the distributor details page: an area-add handler passes a fixed query-string path to
 * GetScript, and an audit writer records a change description in a month-named SQL table. The
 * audit writer gets the current year and month from the database, creates that month's table
 * through a stored procedure if it is missing, then inserts one row for the login, Id query value,
 * page file name, session and IP address.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Mail;

public partial class DistributorDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    private void btnAddArea_Click(object sender, EventArgs e)
    {
        // The ID parameter is left empty, and GetScript receives the path as it stands.
        string _path = "AddNewArea.aspx?Group=AREA&ID=";
        this.GetScript(_path);
    }
    protected void btnAddArea_Click1(object sender, EventArgs e)
    {
    }
    #region Selsalix AuditLog
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strProc = string.Empty;
        try
        {
            // The database server clock gives yyyyMM text: month 3 is padded to "03" and month 11
            // stays "11", so each month maps to one table name.
            string yearMonth = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strtableCreationExists = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearMonth + "'");
            // The count comes back as text, so only the exact string "0" leads to table creation.
            if (strtableCreationExists == "0")
            {
                strProc = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strProc);
            }
            // Single quotes are doubled in each embedded value because the statement is built by
            // concatenation, and OperationType, BeforeValue and AfterValue are stored empty.
            strProc = "insert into  SelsalixAuditLog_" + yearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('"
                                               + (strLoginId ?? string.Empty).Replace("'", "''") + "','" + (Request.QueryString["Id"] ?? string.Empty).Replace("'", "''") + "',getdate(),'" + (System.IO.Path.GetFileName(Request.Path) ?? string.Empty).Replace("'", "''") + "','" + (ChangeDescription ?? string.Empty).Replace("'", "''")
                                               + "','','','','" + ((string)Session["IPAddress"] ?? string.Empty).Replace("'", "''") + "','" + Session.SessionID + "')";
            dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strProc);
        }
        catch (Exception Ex)
        {
            // A failure at any step is written to the log and not rethrown.
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog function", Ex.ToString());
        }
    }
    #endregion
}
