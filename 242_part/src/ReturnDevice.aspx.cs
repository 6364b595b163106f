/*
 * Records the return of a device to stock. Page_Load takes the returning user and the device IMEI
 * from the query string and the acting user from session, and the click handler relies on those
 * values being set. The click handler first looks up the "Returned" activity id and the user's
 * AssetMaster id. It then writes an activity row and clears the asset's owner inside one ODBC
 * transaction. If that succeeds, it refreshes the opener window and closes the popup. If either
 * statement throws, the transaction is rolled back and the error is logged.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

public partial class ReturnDevice : System.Web.UI.Page
{
    string strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    String strCmmd = string.Empty;
    OdbcConnection odbcConn;
    OdbcCommand odbcCmd;
    DataSet ds = null;
    Export export = new Export();
    GenClass gen = new GenClass();
    string strActivityReturnId = "";
    string strAssetMasterId = string.Empty;
    string strReturnUserId = string.Empty;
    string strloginUserId = string.Empty;
    string strRemarks = string.Empty;
    string strReturnDeviceId = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        // The query string is read by position, not by key: the first value must be the returning
        // user id and the second the device IMEI, so the caller's parameter order matters.
        strReturnUserId = Request.QueryString[0].ToString();
        strReturnDeviceId = Request.QueryString[1].ToString();
        strloginUserId = (String)Session["UserId"];
    }
    protected void btnReturn_Click(object sender, EventArgs e)
    {
        strRemarks = txtRemark.Text;
        // Both lookups go through gen before the transaction below begins, so they are not part of
        // it; their results are spliced into the insert text as they are.
        strActivityReturnId = gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Returned'");
       
        strAssetMasterId = gen.ReturnScaler(strConnectionString, "select ID from [AssetMaster] where UserId='" + strReturnUserId.Replace("'", "''") + "'");

        odbcConn = new OdbcConnection(strConnectionString);
        odbcCmd = new OdbcCommand();
        odbcCmd.Connection = odbcConn;
        odbcConn.Open();
        // Both statements run under this transaction, so an activity row is kept only together
        // with the matching AssetMaster update.
        OdbcTransaction trans = odbcConn.BeginTransaction(IsolationLevel.ReadCommitted);
        try
        {
            strCmmd = "insert into AssetActivityDetails(AssetId,UserId,ImeiNO,ActivityId,LastEditedBYId,Remarks,DateTime)";
            // The placeholders are positional, so the four AddWithValue calls below must stay in
            // the order UserId, ImeiNO, LastEditedBYId, Remarks.
            strCmmd = strCmmd + "values(" + strAssetMasterId + ",?,?," + strActivityReturnId + ",?,?,getdate())";
            odbcCmd.CommandText = strCmmd;
            odbcCmd.Parameters.AddWithValue("?", strReturnUserId);
            odbcCmd.Parameters.AddWithValue("?", strReturnDeviceId);
            // A missing session user is sent as an empty string instead of a null parameter value.
            odbcCmd.Parameters.AddWithValue("?", strloginUserId ?? string.Empty);
            odbcCmd.Parameters.AddWithValue("?", strRemarks);
            // The command must be enlisted before executing, because ADO.NET rejects commands on a
            // connection that has a pending local transaction unless the command carries it.
            odbcCmd.Transaction = trans;
            odbcCmd.ExecuteNonQuery();

            strCmmd = "Update AssetMaster set UserId=NULL , isActive='false' where Imei=?";
            odbcCmd.CommandText = strCmmd;
            // The four insert parameters are still bound at this point; without Clear the single
            // update placeholder would not line up with its value.
            odbcCmd.Parameters.Clear();
            odbcCmd.Parameters.AddWithValue("?", strReturnDeviceId);
            odbcCmd.ExecuteNonQuery();
            trans.Commit();
            // The opener's button is clicked before the popup closes itself, so the parent page
            // reloads its list while this window still exists.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
        catch (Exception ex)
        {
            // Errors are only rolled back and logged; the popup stays open and shows the user no
            // message.
            trans.Rollback();
            export.WriteToLog("In btnReturn_Click of ReturnDevice page", ex.Message);
        }
        finally {
            odbcConn.Close();
        }
    }
}
