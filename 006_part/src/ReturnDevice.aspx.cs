/*
 * Records the return of a device from a user. On load, the page takes the returning user id and
 * the device IMEI from the first two query string values, and the logged-in user from session. The
 * button click looks up the "Returned" activity id and the user's asset id. It then runs an
 * activity insert and an asset update in one transaction. On success it triggers a button in the
 * opener window and closes itself; on failure it rolls back and logs the message.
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
using System.Data.Odbc;
using System.IO;  ///for streamreader
/*******************************************************Remarks********************************************
     *Date created     --06/07/2011
     *
     *Date Modified       ----

*************************************************************************************************************/
public class ReturnDevice : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

    #region controls

    protected System.Web.UI.WebControls.Label lblRemark;
    protected System.Web.UI.WebControls.TextBox txtRemark;
    protected System.Web.UI.WebControls.Button btnReturn;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    #endregion

    #region global varible declaration


    /// <summary>
    /// Read once per page instance and used both by the GenClass lookups and by the ODBC connection
    /// below.
    /// </summary>
    string strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    OdbcConnection odbcConn = null;
    OdbcCommand odbcCmd = null;
    string strCmmd = string.Empty;
    Export export = new Export();
    GenClass gen = new GenClass();
    DataSet ds = null;

    /// <summary>
    /// Fields are rebuilt on every request, so the click handler relies on Page_Load, which runs
    /// first on postback, to refill the ids.
    /// </summary>
    string strActivityReturnId = "";
    string strAssetMasterId = string.Empty;
    string strReturnUserId = string.Empty;
    string strloginUserId = string.Empty;
    string strRemarks = string.Empty;
    string strReturnDeviceId = string.Empty;
    #endregion

    #region generated default Profile class

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }

    #endregion

    #region generated default ApplicationInstance class

    protected ASP.global_asax ApplicationInstance
    {
        get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
    }

    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        // Values are read by position, not by key, so the URL must list the user id first and the
        // device id second; fewer than two values throws here.
        strReturnUserId = Request.QueryString[0].ToString();
        strReturnDeviceId = Request.QueryString[1].ToString();
        // May be null when the session holds no UserId; the insert substitutes an empty string.
        strloginUserId = (string)Session["UserId"];
    }
    protected void btnReturn_Click(object sender, EventArgs e)
    {
        strRemarks = txtRemark.Text;
        // Both lookups run on separate connections outside the transaction opened below.
        strActivityReturnId = gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Returned'");
        strAssetMasterId = gen.ReturnScaler(strConnectionString, "select ID from [AssetMaster] where UserId='" + strReturnUserId.Replace("'", "''") + "'");
        odbcConn = new OdbcConnection(strConnectionString);
        odbcCmd = new OdbcCommand();

        odbcCmd.Connection = odbcConn;
        odbcConn.Open();

        // The insert and the update share this transaction, so either both are kept or neither is.
        System.Data.Odbc.OdbcTransaction odbcTran = odbcConn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
        try
        {

            // ODBC binds ? placeholders by position and ignores the parameter names, so the
            // AddWithValue order must match the column list.
            strCmmd = "insert into AssetActivityDetails(AssetId,UserId,ImeiNO,ActivityId,LastEditedBYId,Remarks,DateTime)" +
                "values(?,?,?,?,?,?,getdate())";
            odbcCmd.CommandText = strCmmd;
            odbcCmd.Parameters.AddWithValue("@AssetId", strAssetMasterId);
            odbcCmd.Parameters.AddWithValue("@UserId", strReturnUserId);
            odbcCmd.Parameters.AddWithValue("@ImeiNO", strReturnDeviceId);
            odbcCmd.Parameters.AddWithValue("@ActivityId", strActivityReturnId);
            odbcCmd.Parameters.AddWithValue("@LastEditedBYId", strloginUserId ?? string.Empty);
            odbcCmd.Parameters.AddWithValue("@Remarks", strRemarks);
            odbcCmd.Transaction = odbcTran;
            odbcCmd.ExecuteNonQuery();
            // Parameters are cleared first so the single ? binds to the IMEI and not to the first
            // insert value.
            strCmmd = "Update AssetMaster set UserId=NULL , isActive='false' where Imei=?";
            odbcCmd.CommandText = strCmmd;
            odbcCmd.Parameters.Clear();
            odbcCmd.Parameters.AddWithValue("@Imei", strReturnDeviceId);
            odbcCmd.ExecuteNonQuery();

            odbcTran.Commit();
            // Runs only after a successful commit: clicks btnSelectedRecord in the opener window,
            // then closes this window.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
        catch (Exception exp)
        {

            // On any failure the insert is undone; the error is only logged, and the window stays
            // open with no message.
            odbcTran.Rollback();
            export.WriteToLog("In btnReturn_Click of ReturnDevice page", exp.Message);
        }
        finally
        {
            // Reached in both outcomes, so the connection is closed even after a rollback.
            odbcConn.Close();
        }
    }
}
