/*
 * Handles deleting an item link from a popup page and records the operation in two audit trails.
 * btDelete_Click looks up the distributor's unkitemid and builds before and after value strings.
 * It calls Delete_ItemLink, writes an area audit entry through AreaTree, and then either closes
 * the popup or shows the returned error. Each WriteToSelsalixAuditLog overload inserts one row
 * into a table named after the current year and month, creating that table first if it does not
 * exist. Failures inside either audit writer are only logged through Export, so they never
 * interrupt the delete.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class NewItemLink : System.Web.UI.Page
{
    #region INITIALIZATION DECLARATIONS
    Addlink link = new Addlink();
    GenClass genObj = new GenClass();
    /// <summary>
    /// Prefix that btDelete_Click extends with " ,Link Deleted. " before it goes to the area audit
    /// log.
    /// </summary>
    string valuesBeforeOperation = "";
	string valuesAfterOperation = "";
    /// <summary>
    /// Written as UserId in every SelsalixAuditLog row and passed to AddToAuditLog.
    /// </summary>
    string Userids = string.Empty;
    string strRemark = string.Empty;
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    #endregion
    private void btDelete_Click(object sender, EventArgs e)
    {
        string result = string.Empty;

        strOldVal = "";
        strNewVal = "";
        string strgetDistId = string.Empty;
        string strQry = string.Empty;

        // Single quotes in distId are doubled so the value stays inside the quoted SQL literal.
        strQry = "select unkitemid from pdistributor where distributorid='" + EscapeSql(distId) + "'";
        strgetDistId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
        // For tableName "T", itemId "5" and a looked-up unkitemid "9", the values are
        // "T_D_[TargetId:5]" and "T_D_[TargetId:9]".
        strOldVal = tableName + "_D_[TargetId:" + itemId + "]";
        strNewVal = tableName + "_D_[TargetId:" + strgetDistId + "]";

        // Opens a pair of audit rows; each branch below writes the matching "Log out" row.
        WriteToSelsalixAuditLog("Log in for Item Link Delete");

        result = Delete_ItemLink(connectionString, distId, itemCode,
                                        tableName, itemId, fromDate, toDate, UniqueItemID, strLoginId);

        // The area audit entry is written whether or not the delete succeeded.
        valuesAfterOperation = valuesBeforeOperation + " ,Link Deleted. ";

        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, Userids,
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

        // Delete_ItemLink signals success with an empty string; any other text is an error
        // message.
        if (result == string.Empty)
        {
            WriteToSelsalixAuditLog("", distId + ":" + txtCode.Text, strOldVal, strNewVal, "Delete");
            WriteToSelsalixAuditLog("Log out for Item Link Delete");
            // On success, the script clicks btnSelectedRecord on the opener window and then closes
            // this popup.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        else
        {
            WriteToSelsalixAuditLog("", distId + ":" + txtCode.Text, strOldVal, strNewVal, "Delete_Error");
            WriteToSelsalixAuditLog("Log out for Item Link Delete with exception");
            // On failure the popup stays open and shows the returned text.
            lblErrorMsg.Text = result;
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example a'b
    /// becomes a''b; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Short form of the audit writer: MasterId, OperationType, BeforeValue and AfterValue are
    /// stored as empty strings.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {

        String strSql = String.Empty;


        try
        {

            // Builds the table suffix from the four-digit year followed by the month padded to two
            // digits, so month 3 gives a suffix ending in "03".
            string strYear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string QryChk = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYear + "'");

            // A count of "0" means this month's table is missing, so the stored procedure creates
            // it before the insert.
            if (QryChk == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

            }
            // ControlName holds only the page file name, so a path ending "/NewItemLink.aspx"
            // stores "NewItemLink.aspx".
            strSql = "insert into SelsalixAuditLog_" + strYear + "" +
                                   "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                                   "values('" + EscapeSql(Userids) + "','',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "'," +
                                   "'','','','" + Session["IPAddress"] + "','" + Session.SessionID + "')";


            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

        }
        catch (Exception ex)
        {
            // Errors are written to the Export log and swallowed, so the caller continues either
            // way.
            exp.WriteToLog("NewItemLink ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());

        }

    }


    /// <summary>
    /// Full form of the audit writer, which also stores MasterId, OperationType and the before and
    /// after values, each quote-escaped.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {

        String strSql = String.Empty;
        try
        {

            string strYear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string QryChk = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYear + "'");

            if (QryChk == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

            }

            strSql = "insert into SelsalixAuditLog_" + strYear + "" +
                                   "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                                   "values('" + EscapeSql(Userids) + "','" + EscapeSql(MasterId) + "',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "'," +
                                   "'" + EscapeSql(OperationType) + "','" + EscapeSql(OldValue) + "','" + EscapeSql(NewValue) + "','" + Session["IPAddress"] + "','" +
                                   Session.SessionID + "')";
            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

        }
        catch (Exception ex)
        {
           exp.WriteToLog("NewItemLink ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }
    #region Page_Load
    DataSet dSet = new DataSet();
    DataTable dtMasterInfo = new DataTable();
    double DealerEndConversion = 1;
    #endregion
    #region WebForm Designer generated code
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        // Handlers, including Page_Load, are attached before base.OnInit runs the Init stage, so
        // they are in place for the later events.
        base.OnInit(e);
    }

    /// <summary>
    ///    Required method for Designer support - do not modify
    ///    the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
}
