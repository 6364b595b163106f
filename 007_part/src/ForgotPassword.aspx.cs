/*
 * Runs the forgot-password page, where a user identified by Session["TempUserID"] answers their
 * stored security question to get a new password by email. On first load it asks
 * PasswordPolicyRepository for the user's question id and shows it locked in the drop-down, or
 * sends the user back to DynamicLogin.html with the repository's message. On submit it builds a
 * ForgotPasswordModel from the answer, the saved question id and a client IP address. If the
 * repository reports success, the page mails the new password and redirects to the login page.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using prjGridNavigator;
using PasswordPolicyCL.Models;
using AltaTec;
using PasswordPolicyCL;
using AjaxControlToolkit;

public class ForgotPassword : System.Web.UI.Page
{
    #region Controls

    protected ToolkitScriptManager ToolkitScriptManager1;
    protected Label Label1;
    protected System.Web.UI.WebControls.Image Image2;
    protected Label Label2;
    protected Label Label3;
    protected Label lblForPass;
    protected DropDownList ddlForgotPass;
    protected TextBox Txtanswer;
    protected Label lblmessage;
    protected Button btnSubmitForgotPass;
    protected Button btnResetForgotPass;
    protected Button btnCancle;
    protected TabPanel TabPan_ForgotPass2;
    protected TabContainer FoogotPassTab;
    protected HtmlForm form1;

    #endregion
    #region Strings, Objects, Instance Variables

    /// <summary>
    /// Used only by getIPAdd, to read the settings table over ODBC.
    /// </summary>
    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    PasswordPolicyRepository ppRepository = new PasswordPolicyRepository();

    string UserID = string.Empty;

    /// <summary>
    /// Holds the id for the current request only, because page fields are rebuilt on every
    /// postback; Page_Load copies it into ViewState and Session for the submit handler.
    /// </summary>
    int selectedQuestionId = 0;

    string pageName = string.Empty;

    string msg = string.Empty;

    string emailID = string.Empty;

    String MailMsg = string.Empty;

    Boolean isApplyPasswordPolicyOn = false;

    Export exp = new Export();

    #endregion
    #region Events

    protected void Page_Load(object sender, EventArgs e)
    {
        // Setup runs only on the first request. If Session["TempUserID"] is missing, the page
        // renders with an empty question list and no redirect.
        if (!IsPostBack)
        {
            if (Session["TempUserID"] != null)
            {
                UserID = Session["TempUserID"].ToString();

                msg = string.Empty;
                pageName = string.Empty;

                ppRepository.getUsersSecurityQuestion(UserID, false, ref msg, ref pageName, ref selectedQuestionId);

                ViewState["UsersQuestionID"] = selectedQuestionId;

                Session["UsersQuestionID"] = selectedQuestionId;

                // A positive id means the user has a stored question. Otherwise the repository's
                // msg is passed to the login page through Session["ErrorMessagePasswordPoly"].
                if (selectedQuestionId > 0)
                {
                    DataTable dtQuestions = PasswordPolicyRepositoryFunction.getQuestions();

                    ddlForgotPass.DataSource = dtQuestions;
                    ddlForgotPass.DataTextField = "question";
                    ddlForgotPass.DataValueField = "id";
                    ddlForgotPass.DataBind();

                    ddlForgotPass.SelectedValue = Convert.ToString(selectedQuestionId);
                    // Setting the HTML disabled attribute keeps the user from choosing another
                    // question, so the answer is always checked against the stored id.
                    ddlForgotPass.Attributes.Add("disabled", "disabled");

                    exp.WriteToLog(" In Page_Load in if (selectedQuestionId > 0) ", "ForgotPassword.aspx");
                }
                else
                {
                    Session["ErrorMessagePasswordPoly"] = msg;

                    pageName = "DynamicLogin.html";
                    Response.Redirect(pageName);
                }
            }
        }
    }

    protected void btnSubmitForgotPass_Click(object sender, EventArgs e)
    {
        if (Session["TempUserID"] != null)
        {
            UserID = Session["TempUserID"].ToString();
        }

        ForgotPasswordModel model = new ForgotPasswordModel();

        var securityAnswer = Txtanswer.Text;

        model.SecurityAnswer = securityAnswer;
        model.UserName = UserID;
        // The id comes from ViewState, which Page_Load filled, so it matches the question that was
        // shown.
        model.QuestionId = Convert.ToInt32(ViewState["UsersQuestionID"]);
        model.IpAddress = getIPAdd(strConnectionString);

        // Puts the user's question back in the list in case the page is rendered again with an
        // error.
        ddlForgotPass.SelectedValue = Convert.ToString(Session["UsersQuestionID"]);

        exp.WriteToLog("Call To ForgotPassword Method", "ForgotPassword.aspx");

        // Call To Forgot Password Method
        ppRepository.ForgotPassword(model, false, ref msg, ref pageName, ref emailID, ref MailMsg);

        
        if (!string.IsNullOrEmpty(msg))
        {
            // Success is recognised by this message text together with a non-empty address and
            // mail body. Any other message is shown in lblmessage, and the user stays on the page.
            if (msg.Contains("Please check email for new password") && !string.IsNullOrEmpty(emailID) && !string.IsNullOrEmpty(MailMsg))
            {
                // Call To Send Mail Method
                SelsalixDetails selsalixDetails = new SelsalixDetails();

                MailDetails objMailDetails = new MailDetails();

                objMailDetails.ToEmailID = emailID;
                objMailDetails.Subject = "Forgot Password";
                objMailDetails.MessageBody = MailMsg;

                selsalixDetails.SendMail(objMailDetails);
                exp.WriteToLog(" In btnSubmitForgotPass_Click after selsalixDetails.SendMail() function ", "ForgotPassword.aspx");

                Session["ErrorMessagePasswordPoly"] = msg;

                // The login page receives the repository's message through the session value set
                // just above.
                Response.Redirect("DynamicLogin.html");
            }
            else
            {
                lblmessage.Text = msg;
            }
        }
        else
        {
            lblmessage.Text = "Please try again";
        }
    }

    protected void btnResetForgotPass_Click(object sender, EventArgs e)
    {
        // Disables the currently selected list item and clears the typed answer.
        ddlForgotPass.SelectedItem.Enabled = false;
        Txtanswer.Text = "";
    }

    /// <summary>
    /// Returns the address recorded in the model, or null when an ODBC error occurs.
    /// </summary>
    public string getIPAdd(string connectionString)
    {
        string ipAdd = "";
        string loggedIPAdd = "";
        try
        {
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                conn.Open();
                // The IPADDRESS row names the request server variable to read, not the address
                // itself.
                OdbcCommand ipCommand = new OdbcCommand("select name from settings where id = 'IPADDRESS'", conn);

                if (ipCommand.ExecuteScalar() != null)
                {
                    loggedIPAdd = ipCommand.ExecuteScalar().ToString();
                }
            }

            ipAdd = Request.ServerVariables[loggedIPAdd];

            // For a loopback, null or empty value, the code falls back to the local host's DNS
            // addresses. The loop keeps only the last address in the list.
            if (ipAdd == "127.0.0.1" || ipAdd == null || ipAdd == "" || ipAdd == "::1")
            {
                string strHostName = "";
                strHostName = System.Net.Dns.GetHostName();
                System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostByName(strHostName);
                System.Net.IPAddress[] addr = ipEntry.AddressList;
                foreach (System.Net.IPAddress tmpipAdd in addr)
                {
                    ipAdd = tmpipAdd.ToString();
                }
            }
            return ipAdd;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("getIPAdd()", ex.Message);
            return null;
        }
    }

    protected void btnCancle_Click(object sender, EventArgs e)
    {
        Response.Redirect("DynamicLogin.html");
    }

    #endregion
}
