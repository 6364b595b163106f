/*
 * Handles deleting an item link from a popup page and auditing it. The delete handler looks up the
 * distributor's unique item id, builds before and after text, and writes a login audit row to the
 * monthly audit table. It then calls Delete_ItemLink, writes a session audit entry, and either
 * closes the popup while clicking a button on the opener page or shows the error. Both audit-log
 * overloads share one scheme: find the current year-month table, run the month-table procedure if
 * that table is absent, then insert.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Configuration;
using System.Text;

public partial class NewItemLink : System.Web.UI.Page
{
    #region Declaration Of Variables

    /// <summary>
    /// Prefix text for the session audit entry; the delete handler appends " ,Link Deleted. " to
    /// it.
    /// </summary>
    private string valuesBeforeOperation = "";
    private string valuesAfterOperation = "";
    /// <summary>
    /// Written to the UserId column of every monthly audit row; it stays empty unless assigned
    /// elsewhere.
    /// </summary>
    private string Userids = String.Empty;

    private string strRemark = String.Empty;
    private double DealerEndConversion = 1;
    private Addlink link = new Addlink();
    private GenClass genObj = new GenClass();
    private AreaTree areaObj = new AreaTree();
    private Export exp = new Export();
    private DataSet dSet = new DataSet();
    private DataTable dtMasterInfo = new DataTable();

    /// <summary>
    /// Read once per page instance; a missing key gives false, because Convert.ToBoolean of a null
    /// string returns false.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
    private string loginUserName = string.Empty;
    string query1 = string.Empty;
    private string SelsalixName = string.Empty;
    private string EditedByName = string.Empty;
    #endregion Declaration Of Variables

    #region Events
    
    /// <summary>
    /// Delete the item link.Call the Delete_ItemLink method and pass the properties
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btDelete_Click(object sender, System.EventArgs e)
    {
        // Returns before any lookup, audit write or delete when access is denied.
        if (isAccessDenied)
        {
            return;
        }
        string excepmessagee = System.String.Empty;
        strOldVal = "";
        strNewVal = "";
        string pagename;
        pagename = Request.QueryString["PageName"];

        string strSQL = string.Empty;
        string strUnkid = string.Empty;
        // EscapeSql doubles quotes in the id so it cannot end the SQL literal early.
        strSQL = "select unkitemid from pdistributor where distributorid='" + EscapeSql(distId) + "'";
        strUnkid = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);

        // The old value names the current itemId and the new value names the looked-up unkitemid.
        // For example, tableName "T", itemId "5" and unkitemid "9" give "T_D_[TargetId:5]" and
        // "T_D_[TargetId:9]".
        strOldVal = "" + tableName + "_D_[TargetId:" + itemId + "]";
        strNewVal = "" + tableName + "_D_[TargetId:" + strUnkid + "]";

        // This row is written before the delete runs, so it is logged even when the delete fails.
        WriteToSelsalixAuditLog("Log in for Item Link Delete");
        // An empty return string means success; any other text is shown to the user as the error.
        excepmessagee = Delete_ItemLink(connectionString, distId, itemCode, tableName, itemId, fromDate, toDate, UniqueItemID, strLoginId);

        valuesAfterOperation = valuesBeforeOperation + " ,Link Deleted. ";

        // The session audit entry is written whether or not the delete succeeded. The timestamp
        // uses a fixed month/day/year 24-hour format.
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

        // For this caller, the script clicks the opener's btnGo and closes the window regardless
        // of the delete result.
        if (pagename == "DistMasterMapping.aspx")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();" +
                "self.window.close();} </script>");
        }

        if (excepmessagee == String.Empty)
        {
            WriteToSelsalixAuditLog("", distId + ":" + txtCode.Text, strOldVal, strNewVal, "Delete");
            WriteToSelsalixAuditLog("Log out for Item Link Delete");
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();" +
                "self.window.close();} </script>");
        }
        else
        {
            // On failure the same old and new values are logged with operation type
            // "Delete_Error". The popup stays open with the message in lblErrorMsg.
            WriteToSelsalixAuditLog("", distId + ":" + txtCode.Text, strOldVal, strNewVal, "Delete_Error");
            WriteToSelsalixAuditLog("Log out for Item Link Delete with exception");
            lblErrorMsg.Text = excepmessagee ;
        }
    }

    /// <summary>
    /// Write to audit log.
    /// </summary>
    /// <param name="ChangeDescription"></param>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        String sql = string.Empty;

        try
        {

            // Builds the monthly table suffix as four-digit year plus two-digit month from the
            // database server clock, e.g. March 2024 gives "202403", so rows land in
            // SelsalixAuditLog_202403.
            string tbl = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");


            // ReturnScaler returns the count as text, so the check compares it with the string
            // "0".
            if (genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + tbl + "'") == "0")
            {
                // Runs only when the current month's table is missing, so that the insert below
                // has a target.
                sql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sql);
            }

            // This overload fills MasterId, OperationType, BeforeValue and AfterValue with empty
            // strings. The control name is the page's file name taken from the request path.
            sql = "insert into SelsalixAuditLog_" + tbl + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                "values('" + EscapeSql(Userids) + "','',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "',"
                + "'" + EscapeSql(ChangeDescription) + "','','','','" + EscapeSql((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sql);
        }
        catch (Exception ex)
        {
            // Any failure, from the lookup to the insert, is caught and written to the log file,
            // so auditing never stops the calling handler.
            exp.WriteToLog("NewItemLink ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

   
    /// <summary>
    /// Write to audit users log master,between link screen creation with old and new data.
    /// </summary>
    /// <param name="ChangeDescription"></param>
    /// <param name="MasterId"></param>
    /// <param name="OldValue"></param>
    /// <param name="NewValue"></param>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        String sql = string.Empty;

        try
        {
            // Uses the same year-month suffix query as the single-argument overload, so both write
            // to the same monthly table.
            string tbl = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");


            if (genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + tbl + "'") == "0")
            {
                sql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sql);
            }

            // Each caller-supplied value passes through EscapeSql; a null value concatenates as an
            // empty literal ''.
            sql = "insert into SelsalixAuditLog_" + tbl + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                "values('" + EscapeSql(Userids) + "','" + EscapeSql(MasterId) + "',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "',"
                + "'" + EscapeSql(ChangeDescription) + "','" + EscapeSql(OperationType) + "','" + EscapeSql(OldValue) + "','" + EscapeSql(NewValue) + "','" + EscapeSql((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sql);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewItemLink ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// This method returns the datatable in string format
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    private string DataTableToString(DataTable dt)
    {
        // Builds tab-separated text: a header row of column names, then one line per row. Each
        // field ends with a tab, so columns A and B with row 1,2 give "A\tB\t", newline, "1\t2\t",
        // newline.
        StringBuilder sb = new StringBuilder();

        foreach (DataColumn dc in dt.Columns)
        {
            sb.Append(dc.ColumnName + "\t");
        }

        // Add a new line character
        sb.AppendLine();

        foreach (DataRow dr in dt.Rows)
        {
            foreach (Object item in dr.ItemArray)
            {
                // DBNull cells print as an empty string, because DBNull.ToString returns "".
                sb.Append(item.ToString() + "\t");
            }

            sb.AppendLine();
        }

        return sb.ToString();
    }

    /// <summary>
    /// Doubles single quotes so a value can be placed inside a SQL string literal.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string EscapeSql(string value)
    {
        // For example, O'Brien becomes O''Brien. Null is returned unchanged rather than as an
        // empty string.
        return value == null ? null : value.Replace("'", "''");
    }

    #endregion Events

    #region Initialize

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // The event handlers are wired before base.OnInit raises Init, so they are in place before
        // the page's Load event fires.
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btUpdate.Click += new EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new EventHandler(this.btDelete_Click);
        this.btCancel.Click += new EventHandler(this.btCancel_Click);
        Load += new EventHandler(this.Page_Load);
    }

    

    #endregion Initialize
}
