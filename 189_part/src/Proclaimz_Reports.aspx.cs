/*
 * Signs the current portal user in to an external reporting service and lets them open it in a new
 * window. Each request with an email in Session builds a LoginDetails object from Session and
 * serializes it to JSON. On first load that JSON is posted to a login-check endpoint and, when the
 * check returns anything, to a login endpoint whose response is kept in Session as the token. The
 * button click reads that token and opens the configured return URL with it in the query string.
 */
using System;
using System.Web.UI;
using System.Configuration;
using System.Data.Odbc;
using Newtonsoft.Json;
using System.Linq;

public partial class ProClaimzReports : System.Web.UI.Page
{
    /// <summary>
    /// Creating class for serialize the values
    /// </summary>
    public class LoginDetails
    {
        /// <summary>
        /// JsonConvert writes these property names as the JSON keys, so renaming them changes the
        /// request body.
        /// </summary>
        public string LoginEmailId { get; set; }
        public string Password { get; set; }
        public string ClientLoginId { get; set; }
    }
    /// <summary>
    /// Creating local variables 
    /// </summary>
    private readonly string _returnURL = ConfigurationSettings.AppSettings["ProClaimzUri"];
    private string strCompleteAPIUrl = string.Empty;
    private string strJSON = string.Empty;
    private string strResponse = string.Empty;
    /// <summary>
    /// Endpoint paths are appended directly to this base URL, so the setting must end where a path
    /// segment can follow, such as with a slash.
    /// </summary>
    private string strAPIUrl = ConfigurationSettings.AppSettings["ProClaimzApiUrl"];
    private ProClaimzAPI proClaimzAPI = new ProClaimzAPI();
    private Export exp = new Export();
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            LoginDetails loginDetails = new LoginDetails();
            loginDetails.ClientLoginId = (string)Session["LoginId"];
            loginDetails.LoginEmailId = (string)Session["LoginEmailId"];
            loginDetails.Password = (string)Session["Password"];
            // With no email in Session, nothing is sent and only the message shows.
            if (string.IsNullOrEmpty(loginDetails.LoginEmailId))
            {
                lblMessage.Text = "Please enter Email Id.";
            }
            else
            {
                // Only the first of several comma-separated emails is sent; first,second becomes
                // first.
                if (loginDetails.LoginEmailId.Contains(','))
                {
                    loginDetails.LoginEmailId = loginDetails.LoginEmailId.Split(',')[0];
                }
                strJSON = JsonConvert.SerializeObject(loginDetails);
                // The login calls run on first load only; postbacks such as the button click reuse
                // the token already in Session.
                if (!Page.IsPostBack)//In initial stage
                {
                    try
                    {
                        strCompleteAPIUrl = strAPIUrl + "menu/CheckLoginExistsInProclaimz";
                        strResponse = proClaimzAPI.PostJSON(strCompleteAPIUrl, strJSON);
                        exp.WriteToLog("ProclaimReports Aspx.cs, strResponse", strResponse);
                        // Any non-empty response from the check counts as success; an empty one
                        // leaves Session Token unset, so the button then does nothing.
                        if (!string.IsNullOrEmpty(strResponse))
                        {
                            strCompleteAPIUrl = strAPIUrl + "Login/UserLogin";
                            strResponse = proClaimzAPI.PostJSON(strCompleteAPIUrl, strJSON);
                            // Only whether a token arrived is logged, not its value.
                            exp.WriteToLog("ProclaimReports Aspx.cs,User Login strResponse", string.IsNullOrEmpty(strResponse) ? "Empty response" : "Token received");
                            Session["Token"] = strResponse;
                        }
                        else
                        {
                            lblErrorMsg.Text = "Unauthorized Access";
                        }
                    }
                    catch (OdbcException Ex)
                    {
                        // Only OdbcException is caught here and in the outer handler; other
                        // exception types are not handled by this method.
                        exp.WriteToLog("Page_Load Proclaimz_Reports Function", Ex.ToString());
                    }
                }
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("Page_Load_Proclaimz_Reports Function", Ex.ToString());
        }
    }

    protected void ProclaimReportsId_Click(object sender, EventArgs e)
    {
        string strToken = string.Empty;
        // The window opens only when a non-empty token is in Session; the last argument makes
        // RegisterStartupScript add the script tags itself.
        if (Session["Token"] != null && Session["Token"].ToString() != "")
        {
            strToken = Session["Token"].ToString();
            string script = "window.open('" + _returnURL + "?ProclaimToken=" + strToken + "');";
            ScriptManager.RegisterStartupScript(Page, GetType(), "newwin", script, true);
        }

    }
}
