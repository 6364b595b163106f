/*
 * Handles ASP.NET application and session events to enforce request rules, count live sessions and
 * mark users logged out. Each request first passes the referrer check and gets response headers in
 * Application_BeginRequest, then, once session state is loaded, a check that the session is the
 * one cached for its user. The shared "SessionCount" application value is set at start and changed
 * under the application lock on each session start and end. Logging out clears the user's login
 * flag in UserMaster, writes a row to the current month's audit table and empties the session.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Data.Odbc;
namespace ASP
{
    public class global_asax : System.Web.HttpApplication
    {
       
        private void excelCSS()
        {
            ExportToExcelCSSControlMaster excel = new ExportToExcelCSSControlMaster();
            excel.excelCssSession();
        }
        protected void Application_BeginRequest(object sender, EventArgs e)
        {
                // A missing or empty setting leaves the check on (true); any text other than a
                // boolean makes Convert.ToBoolean throw a FormatException.
                string isDenyDirectUrlAccessString = System.Configuration.ConfigurationManager.AppSettings["IsDirectUrlAccessDenied"];
                Boolean isDenyDirectUrlAccess = true;
                if (!string.IsNullOrEmpty(isDenyDirectUrlAccessString))
                {
                    isDenyDirectUrlAccess = Convert.ToBoolean(isDenyDirectUrlAccessString);
                }
                if (isDenyDirectUrlAccess)
                {
                    // A missing referrer, or a referrer whose host differs from the requested
                    // host, sends the request to the login page, except for the login page itself.
                    // Passing false avoids a thread abort, so the headers below are still added
                    // before the pipeline skips to the end of the request.
                    if (!string.Equals(Context.Request.AppRelativeCurrentExecutionFilePath, "~/DynamicLogin.html", StringComparison.OrdinalIgnoreCase)
                        && (Context.Request.UrlReferrer == null || Context.Request.Url.Host != Context.Request.UrlReferrer.Host))
                    {
                        Context.Response.Redirect("~/DynamicLogin.html", false);
                        Context.ApplicationInstance.CompleteRequest();
                    }
                }
                // These headers are added to every request, including ones just redirected to the
                // login page. The HSTS max-age of 31536000 seconds is 365 days.
                HttpContext.Current.Response.AddHeader("X-Content-Type-Options", "nosniff");
                HttpContext.Current.Response.AddHeader("X-Frame-Options", "SAMEORIGIN");
                HttpContext.Current.Response.AddHeader("Strict-Transport-Security", "max-age=31536000; includeSubDomains");
                HttpContext.Current.Response.AddHeader("Referrer-Policy", "strict-origin-when-cross-origin");
                HttpContext.Current.Response.Headers.Remove("Server");
                
         }
        protected void Application_PreSendRequestHeaders()
        {
            // Removing the headers here, just before they are sent, also covers headers added
            // after BeginRequest ran.
            Response.Headers.Remove("Server");
            Response.Headers.Remove("X-AspNet-Version");
        }
        private void Application_Start(object sender, EventArgs e)
        {
            // Outgoing connections made through ServicePointManager are limited to TLS 1.2 for the
            // whole application.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            // The counter must exist before any Session_Start, because those handlers cast it
            // straight to int.
            Application["SessionCount"] = 0;
            ReportControlMaster.insertValue();
            
        }
        private void Application_End(object sender, System.EventArgs e)
        {
            logOut();
        }
        private void Application_Error(object sender, EventArgs e)
        {
        }
        private void Session_Start(object sender, EventArgs e)
        {
            // The session cookie is marked Secure only on HTTPS requests, so plain HTTP keeps a
            // cookie the browser will still send.
            if (Request.IsSecureConnection)
            {
                Response.Cookies["ASP.NET_SessionId"].Secure = true;
            }
            
            // The lock makes the read and the write one step, so two sessions starting at once
            // cannot both read the same count and lose an increment.
            Application.Lock();
            int countSession = (int)Application["SessionCount"];
            Application["SessionCount"] = countSession + 1;
            Application.UnLock();
        }

        private void Session_End(object sender, System.EventArgs e)
        {
            Application.Lock();
            int countSession = (int)Application["SessionCount"];
            Application["SessionCount"] = countSession - 1;
            Application.UnLock();
            logOut();
        }
        /// <summary>
        /// Null UserId or UserName values go to the query as empty strings, so the update matches
        /// no row instead of failing. The audit row is written only when UserId is non-empty. Only
        /// HttpException is caught; ODBC errors leave the method before the session is cleared.
        /// </summary>
        public void logOut()
        {
            try
            {
                string qryString;
                string userId = (string)(Session["UserId"]);
                string userName = (string)(Session["UserName"]);
                OdbcConnection OdbcCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                // ODBC binds the ? markers by position, so the Id parameter must be added before
                // Name.
                qryString = "Update UserMaster set LoginStatus='false' where Id=? and Name=?";
                OdbcCon.Open();
                OdbcCommand cmd = new OdbcCommand(qryString, OdbcCon);
                cmd.Parameters.AddWithValue("@Id", userId ?? string.Empty);
                cmd.Parameters.AddWithValue("@Name", userName ?? string.Empty);
                cmd.ExecuteNonQuery();
                OdbcCon.Close();
                if (!String.IsNullOrEmpty((string)Session["UserId"]))
                {
                    WriteToSelsalixAuditLog("Logged Out", (string)Session["UserId"], "", "", "", (string)Session["LogOutDateTime"]);
                }
                Session.Contents.RemoveAll();
            }
            catch (HttpException httpExp)
            {
                Response.Write("Not Loaded" + httpExp.Message.ToString());
            }
        }
        protected void Application_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            // Handlers without session state skip the check, since Session is not available to
            // them.
            if (Context.Handler is IRequiresSessionState || Context.Handler is IReadOnlySessionState)
            {
                // session available
                if (!Session.IsNewSession && Session["UserId"] != null)
                {
                    string userId = (string)Session["UserId"];
                    string sessionid = Session.SessionID.ToString();
                    // The cache is keyed by user id and holds a session id. Example: a user signs
                    // in with session A and later with B, so the cache holds B; the next request
                    // from A differs from it and is ended, while B continues. A null entry means
                    // no check.
                    string cachedsession = (string)HttpContext.Current.Cache[userId];
                    if (sessionid != cachedsession && cachedsession != null)
                    {
                        // Abandon ends the session only after this request, so the flag written
                        // next can still be read during the transfer. Server.Transfer ends the
                        // current request with a ThreadAbortException.
                        Session.Abandon();
                        Session["multiUser"] = "true";
                        Server.Transfer("DynamicNewLogin.aspx");
                    }
                }
            }
        }
        /// <summary>
        /// Finds or creates the monthly table, inserts one row and stores the new identity in
        /// Session["outId"]. Any exception is swallowed, so a failed write leaves no row and outId
        /// unchanged.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType,string strChangeDateTime)
        {
            string strSqlQryAuditLog = string.Empty;
            try
            {
                // Table suffix is year plus zero-padded month, e.g. March 2024 gives "202403", so
                // rows land in SelsalixAuditLog_202403.
                string strTableName = string.Format("{0}{1}", DateTime.Now.Year, DateTime.Now.Month.ToString("d2"));
                strSqlQryAuditLog = "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strTableName + "'";
                OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                OdbcCommand cmd = new OdbcCommand(strSqlQryAuditLog, con);
                Object obj = cmd.ExecuteScalar();
                int value = Convert.ToInt32(obj);
                con.Close();
                // A count of 0 means this month's table is missing, so the stored procedure
                // creates it before the insert.
                if (value == 0)
                {
                    strSqlQryAuditLog = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    con.Open();
                    cmd = new OdbcCommand(strSqlQryAuditLog, con);
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
                con.Open();
                // The eight ? markers follow the column list with ChangeDateTime and ControlName
                // filled in the text, so the parameters below must keep this order: UserId,
                // MasterId, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress,
                // SessionId.
                strSqlQryAuditLog = "insert into SelsalixAuditLog_" + strTableName + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                    "values(?,?,getDate()" + ",'" + "DynamicNewLogin.aspx" + "',?,?,?,?,?,?);SELECT SCOPE_IDENTITY ()";
                cmd = new OdbcCommand(strSqlQryAuditLog, con);
                cmd.Parameters.AddWithValue("@UserId", (string)(Session["UserId"]) ?? string.Empty);
                cmd.Parameters.AddWithValue("@MasterId", MasterId ?? string.Empty);
                cmd.Parameters.AddWithValue("@ChangeDescription", ChangeDescription ?? string.Empty);
                cmd.Parameters.AddWithValue("@OperationType", OperationType ?? string.Empty);
                cmd.Parameters.AddWithValue("@BeforeValue", OldValue ?? string.Empty);
                cmd.Parameters.AddWithValue("@AfterValue", NewValue ?? string.Empty);
                cmd.Parameters.AddWithValue("@IpAddress", (string)(Session["IPAddress"]) ?? string.Empty);
                cmd.Parameters.AddWithValue("@SessionId", Session.SessionID ?? string.Empty);
                int OutId = 0;
                // ExecuteScalar returns the SCOPE_IDENTITY value from the batch, the id of the row
                // just inserted.
                Object newRowId = cmd.ExecuteScalar();
                OutId = Convert.ToInt32(newRowId);
                Session["outId"] = 0;
                Session["outId"] = OutId;
                con.Close();
            }
            catch (Exception e)
            {
            }

        }
    }
}
