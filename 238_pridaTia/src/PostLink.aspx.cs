/*
 * An ASP.NET page that lets a user run the prPostLink stored procedure, using a
 * CustomerLinkingInProcess row in SETTINGS as a shared busy flag. Page_Load first checks whether
 * the current user holds an access right for this page's URL in CONTROLMASTER and
 * CONTROLACCESSRIGHTS, and records a denial in accessDenied. It then reads the flag and enables
 * the button only when it reads "0". The click handler, which runs after Page_Load in the same
 * request, claims the flag with a conditional update, runs the procedure and sets the flag back to
 * "0".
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
using System.Data.SqlClient;
using System.Data.Odbc;

namespace pridaTia
{
    public class PostLink : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected Button btnPostLink;
        protected Label errLbl;
        protected Label lblMessage;
        protected HtmlForm Form1;

        private string connectionString;
        private OdbcConnection conn;
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;
        private OdbcCommand cm;

        private Export exp = new Export();
        private GenClass objGen = new GenClass();
        /// <summary>
        /// Stays empty when the SETTINGS row is missing or NULL, and since that is not "0" the
        /// button is then disabled.
        /// </summary>
        private string strLinkingInProcess = "";
        /// <summary>
        /// Set in Page_Load and read by btnPostLink_Click, because the denial redirect does not
        /// stop the click event from firing.
        /// </summary>
        private bool accessDenied = false;
        string query = string.Empty;
        /// <summary>
        /// A missing setting gives Convert.ToBoolean(null), which is false, so the non-Okta login
        /// page is used.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            String strPage;
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                strPage = HttpContext.Current.Request.FilePath;

                if (conUrl.State == System.Data.ConnectionState.Closed)
                    conUrl.Open();

                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)(Session["LoginId"]);
                // Every slash is stripped, so "/PostLink.aspx" becomes "PostLink.aspx" and
                // "/app/PostLink.aspx" becomes "appPostLink.aspx"; the value must match
                // CONTROLMASTER.Url in that form.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPage.Replace("/", "");
                //check whether the url is for a control or a page
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPage.Replace("/", "");
                // Access is denied only when the URL is registered in CONTROLMASTER and the user
                // has no matching right; a URL that is not registered lets every user through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    exp.WriteToLog("PostLink.aspx.cs :Page_Load() ", "User do not have access rights");
                    accessDenied = true;
                    // Redirecting with false and calling CompleteRequest does not abort the
                    // thread, so the rest of Page_Load, including the flag read below, still runs.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
                else
                {
                    exp.WriteToLog("PostLink.aspx.cs :Page_Load() ", "User have access rights");
                }
                conUrl.Close();
            }
            catch (Exception ex)
            {
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("PostLink.aspx.cs :Page_Load()", ex.ToString());
            }
            connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            conn = new OdbcConnection();
            conn.ConnectionString = connectionString;
            conn.Open();
            OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'CustomerLinkingInProcess'", conn);
            object obj = cmd.ExecuteScalar();
            conn.Close();
            if (obj != null && obj != DBNull.Value)
            {
                strLinkingInProcess = obj.ToString();
            }
            // Only an exact "0" enables posting; "1" or any other value shows the busy message.
            if (strLinkingInProcess == "0")
            {
                btnPostLink.Enabled = true;
            }
            else
            {
                btnPostLink.Enabled = false;
                lblMessage.Text = "Linking in progress, please try after some time ";
            }
        }

        protected void btnPostLink_Click(object sender, EventArgs e)
        {
            if (accessDenied)
                return;
            bool flagSet = false;
            try
            {
                // The flag is set to '1' before the procedure starts, only if it still reads '0',
                // so other requests loading the page meanwhile see the button disabled.
                conn = new OdbcConnection(connectionString);
                OdbcCommand cmdFlag = new OdbcCommand("UPDATE SETTINGS SET NAME='1' where id='CustomerLinkingInProcess' and NAME='0'", conn);
                conn.Open();
                // ExecuteNonQuery returns the number of rows changed, which is 0 when the flag is
                // not '0' because another run holds it. Testing and setting in one UPDATE stops
                // two requests from both claiming the flag.
                flagSet = cmdFlag.ExecuteNonQuery() > 0;
                conn.Close();
                if (!flagSet)
                {
                    btnPostLink.Enabled = false;
                    lblMessage.Text = "Linking in progress, please try after some time ";
                    return;
                }
                lblMessage.Text = "";
                errLbl.Text = "";
                conn = new OdbcConnection(connectionString);
                OdbcCommand cmd  = new OdbcCommand("EXEC prPostLink", conn);
                // A timeout of 0 lets the procedure run without an ADO.NET time limit.
                cmd.CommandTimeout = 0;
                conn.Open(); 
                cmd.ExecuteNonQuery();
                conn.Close();
                lblMessage.Text = "Post Link Completed Succesfully.";
                // The flag goes back to '0' after the procedure succeeds; if it throws, the
                // catch sets the flag back to '0'.
                objGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='CustomerLinkingInProcess'");

            }
            catch (Exception ex)
            {
                errLbl.Text = "Error while executing Post Link";
                exp.WriteToLog("Post Linking:In btnPostLink_Click Function", ex.ToString());
                // The flag is reset only if this request set it, so a failure here cannot clear a
                // flag owned by another run.
                if (flagSet)
                    objGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='CustomerLinkingInProcess'");
            }
            finally
            {
                // conn refers to whichever connection was assigned last, either the flag
                // connection or the procedure connection.
                if (conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }
    }
}
