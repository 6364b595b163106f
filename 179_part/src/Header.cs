/*
 * User control for the page header whose event path is logout. lnk_Click calls logoutUser, which
 * sets LoginStatus to '0' for the session's user in UserMaster. It then writes the database
 * server's current time as LogoutDateTime on AuditTrail rows for this session id and redirects to
 * LoginNew.aspx. ClearInternetCacheFolder recursively deletes files under the Internet cache
 * folder. Progress is recorded in Session["ErrorPosition"] and ODBC errors go to
 * Export.WriteToLog.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public class Header : System.Web.UI.UserControl
{
    // Variables declaration
    OdbcConnection conn = new OdbcConnection();
    OdbcCommand cmd;
    string strConn;//Connection variable
    string strUserId;
    string strUserName;
    string updateSql;
    string strLoginId;
    string strLoginName;
    Export exp = new Export();
    string newMenuId = "";

    protected skmMenu.Menu Menu2;
    protected skmMenu.Menu Menu3;
    protected skmMenu.Menu Menu4;
    protected skmMenu.Menu Menu5;
    protected skmMenu.Menu Menu6;
    
    private void Page_Load(object sender, EventArgs e)
    {

    }

    protected override void OnInit(EventArgs e)
    {
        // Hooks Load to Page_Load before the base class raises Init handlers.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// GetFolderPath returns the Internet cache folder of the account the web process runs as.
    /// </summary>
    private void ClearInternetCacheFolder()
    {
        // get internet cache directory info

        DirectoryInfo directoryInfo = new DirectoryInfo(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.InternetCache));

        // now call ClearFolder for first time

        ClearFolder(directoryInfo);
    }

    private void ClearFolder(DirectoryInfo directoryInfo)
    {

        try
        {

            // clear files from directories

            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {

                // Files with the .dat extension and read-only files are kept; every other file is
                // deleted.
                if ((fileInfo.Extension != ".dat") && (!fileInfo.IsReadOnly))
                {
                    fileInfo.Delete();
                }

            }

            // clear folders

            foreach (DirectoryInfo diInfo in directoryInfo.GetDirectories())
            {

                // Recurses into each subfolder; folders themselves are never removed, only
                // emptied.
                ClearFolder(diInfo);

            }

        }
        catch (ArgumentException ep)
        {
            Response.Write(ep.Message);
        }

    }
    /************************************ TO LOGOUT THE USER*********************************/

    public void logoutUser()
    {
        try
        {
            Session["ErrorLocation"] = "Header ASPX.CS LogoutUser Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            strConn = ConfigurationManager.AppSettings["ConnectionString"];
            conn = new OdbcConnection(strConn);
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            // Rows with type '1' keep their login status.
            updateSql = "Update UserMaster set LoginStatus = '0' where Id=? and Name=? and type <> '1'";
            cmd = new OdbcCommand(updateSql, conn);
            // The (object)(string) casts let ?? bind "" when the session value is null, and then
            // no row matches.
            cmd.Parameters.AddWithValue("@Id", (object)(string)Session["UserId"] ?? "");
            cmd.Parameters.AddWithValue("@Name", (object)(string)Session["UserName"] ?? "");
            cmd.ExecuteNonQuery();

            cmd = new OdbcCommand("select getDate()", conn);
            // The server's getDate value goes through text and DateTime.Parse in the web process's
            // culture.
            DateTime thisTime = DateTime.Parse(cmd.ExecuteScalar().ToString());

            //GET THE SESSION ID
            string strSessionID = Session.SessionID;

            // Every AuditTrail row with this session id gets the same logout time.
            updateSql = "Update AuditTrail set LogoutDateTime=? where SessionId=?";
            cmd = new OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@LogoutDateTime", thisTime.ToString());
            cmd.Parameters.AddWithValue("@SessionId", strSessionID);
            cmd.ExecuteNonQuery();
            Session["ErrorPosition"] = "After ExecuteNonQuery";

            string sReferralUrl = "LoginNew.aspx";
            // Response.Redirect ends the request with a ThreadAbortException, which the
            // OdbcException catch does not handle, so it propagates as usual.
            Response.Redirect(sReferralUrl);
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("Header ASPX.CS LogoutUser Function", oe.ToString());
        }
    }

    protected void lnk_Click(object sender, EventArgs e)
    {
        logoutUser();
    }
}
