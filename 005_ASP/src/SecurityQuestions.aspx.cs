/*
 * Lets a signed-in user change the answer to their existing security question, or a user in a
 * temporary login session pick a question and set its answer. Page_Load works out the mode and the
 * login name on every request, and fills the question list only on the first request. The submit
 * handler sends the answer to the password-policy repository, then either shows the returned
 * message on the page or moves it into session and transfers to the login page. The reset and
 * cancel handlers rely on the mode and the question id that Page_Load saved.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;

using System.Configuration;
using PasswordPolicyCL;
using PasswordPolicyCL.Models;



public partial class SecurityQuestions : System.Web.UI.Page
{
    /// <summary>
    /// Reset to empty on every request because a new page instance is created each time; Page_Load
    /// fills it again from the UserMaster login.
    /// </summary>
    string UserName = string.Empty;
    string pageName = string.Empty;
    /// <summary>
    /// Filled by the repository calls through ref parameters, then read to decide what the page
    /// shows next.
    /// </summary>
    string msg = string.Empty;
    string emailID = string.Empty;
    string MailMsg = string.Empty;

    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    PasswordPolicyRepository ppRepository = new PasswordPolicyRepository();
    /// <summary>
    /// Recomputed in every Page_Load, so both button handlers see the mode taken from the current
    /// query string.
    /// </summary>
    bool isEdit;
    int selectedQuestionId;

    protected void Page_Load(object sender, EventArgs e)
    {

        // Convert.ToBoolean accepts only "true" or "false" in any letter case; with no Id in the
        // query string it gets null and gives false, which selects the first-time setup mode.
        isEdit = Convert.ToBoolean(Request.QueryString["Id"]);
        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand cmd = new OdbcCommand();
        string userId;
        if (Session["UserId"] != null)
        {
            userId =Session["UserId"].ToString();
            cmd.CommandText = "Select Login from UserMaster where id=?";
            cmd.Parameters.AddWithValue("@id", userId);
            cmd.Connection = con;
            con.Open();
            // Runs on every request, postbacks included, because the UserName field does not keep
            // its value between requests.
            UserName = cmd.ExecuteScalar().ToString();
            con.Close();
        }

        if (!IsPostBack)
        {
            if (isEdit)
            {
                ppRepository.getUsersSecurityQuestion(UserName, false, ref msg,ref pageName, ref selectedQuestionId);
                // Saved in ViewState so that the reset button can restore the locked selection on
                // a later postback without calling the repository again.
                ViewState["selectedQuestionId"] = selectedQuestionId;
                if (selectedQuestionId > 0)
                {
                    DataTable dtQuestion = PasswordPolicyRepositoryFunction.getQuestions();
                    DDLSecurityQuestion.DataSource = dtQuestion;
                    DDLSecurityQuestion.DataTextField = "question";
                    DDLSecurityQuestion.DataValueField = "id";
                    DDLSecurityQuestion.DataBind();
                    
                    DDLSecurityQuestion.SelectedValue = Convert.ToString(selectedQuestionId);
                    // Added as an HTML attribute, so the browser shows the list greyed out while
                    // the control stays enabled on the server side.
                    DDLSecurityQuestion.Attributes.Add("disabled", "disabled");

                }
            }
            else
            if (Session["TempUserID"] != null)
            {
                DataTable dtQuestion = PasswordPolicyRepositoryFunction.getQuestions();
                DDLSecurityQuestion.DataSource = dtQuestion;
                DDLSecurityQuestion.DataTextField = "question";
                DDLSecurityQuestion.DataValueField = "id";
                DDLSecurityQuestion.DataBind();
                // The placeholder's value is the same as its text, so it does not parse as an int
                // and the submit handler asks for a question when it is still selected.
                DDLSecurityQuestion.Items.Insert(0, "Select Security Question");
            }
        }
    }

    protected void btnTabPan_ForgotPassSubmit_Click(object sender, EventArgs e)
    {

        if (Session["TempUserID"] != null && Session["InfoMsg"] != null)
        {
            var loginId = Session["InfoMsg"];
        }

        PasswordPolicyRepository ppRepo = new PasswordPolicyRepository();
        AddSecurityQuestionAnswerModel ppRepModel = new AddSecurityQuestionAnswerModel();

        if (isEdit)
        {
            EditSecurityQuestionAnswerModel objEditSecurityQuestionAnswerModel = new EditSecurityQuestionAnswerModel();

            objEditSecurityQuestionAnswerModel.Answer = Txtanswer.Text;
            objEditSecurityQuestionAnswerModel.QuestionId = Convert.ToInt32(DDLSecurityQuestion.SelectedValue);
            objEditSecurityQuestionAnswerModel.UserName = UserName;

            ppRepModel.isActive = true;
            var returnId = String.Empty;
            var returnMsg = string.Empty;

            // Reports its result through msg and returnId; the page acts only when both come back
            // non-empty.
            ppRepo.EditSecurityQuestionAnswer(objEditSecurityQuestionAnswerModel, false, ref msg,ref returnId);

            if (!string.IsNullOrEmpty(returnId) && !string.IsNullOrEmpty(msg))
            {
                Session["ErrorMsg"] = msg;

                // Any message marked "ERROR:" is thrown rather than shown, after it has already
                // been put in Session["ErrorMsg"].
                if (msg.Contains("ERROR:"))
                {
                    throw new Exception(msg);
                }
                // This return id keeps the user on the page with the message; any other non-empty
                // id sends them to the login page with the message left in session.
                if (returnId.Equals("EDITSECURITYANSWER"))
                {

                    lblForgotMessage.Text = msg;
                    return;
                }
                else
                {


                    Session["ErrorMessagePasswordPoly"] = msg;
                    // Passing false drops the posted form and query string, so the login page does
                    // not receive this page's Id value.
                    Server.Transfer("DynamicNewLogin.aspx", false);


                }
            }
            else
            {
                lblForgotMessage.Text = "Please try again.";
                return;
            }
        }
        else
        {
            if (Session["TempUserID"] != null)
            {
                // In this mode the user is known only by the temporary session id, and the
                // looked-up UserName is not used.
                ppRepModel.UserName = Convert.ToString(Session["TempUserID"]);
                int questionId;
                if (!int.TryParse(DDLSecurityQuestion.SelectedValue, out questionId))
                {
                    lblForgotMessage.Text = "Please select a security question.";
                    return;
                }
                ppRepModel.QuestionId = questionId;
                ppRepModel.Answer = Txtanswer.Text;
                ppRepModel.isActive = true;
                var returnId = string.Empty;
                var returnMsg = string.Empty;

                ppRepo.SetSecurityQuestionAnswer(ppRepModel, false, ref msg, ref returnId);

                if (!string.IsNullOrEmpty(returnId) && !string.IsNullOrEmpty(msg))
                {
                    Session["ErrorMsg"] = msg;

                    if (msg.Contains("ERROR:"))
                    {
                        throw new Exception(msg);
                    }
                    if (returnId.Equals("SECURITYQUESTION"))
                    {

                        lblForgotMessage.Text = msg;
                        return;
                    }
                    else
                    {
                        Session["ErrorMessagePasswordPoly"] = msg;
                        Server.Transfer("DynamicNewLogin.aspx");
                    }
                }
                else
                {
                    lblForgotMessage.Text = "Please try again.";
                    return;
                }



            }
            else
            {
                // Without a temporary session there is nobody to set a question for, so control
                // goes back to the login page.
                Server.Transfer("DynamicNewLogin.aspx");
            }
        }
    }
    protected void btnTabPan_ForgotPassReset_Click(object sender, EventArgs e)
    {
        Txtanswer.Text = "";
        lblQuestionset.Text = "";
        lblForgotMessage.Text = "";
        if (isEdit)
        {
            // In edit mode the selection goes back to the saved question and the list is locked
            // again, because the answer may change but the question may not.
            DDLSecurityQuestion.SelectedValue = Convert.ToString(ViewState["selectedQuestionId"]);
            DDLSecurityQuestion.Attributes.Add("disabled", "disabled");
        }
        else
        {
            DDLSecurityQuestion.ClearSelection();
        }
    }
    protected void btnCancle_Click(object sender, EventArgs e)
    {
        
        // A full login takes precedence and goes to the dashboard; with neither session value set
        // the click does nothing.
        if ((string)Session["LoginId"] != null)
        {
            Response.Redirect("DashBoard_NewDesign.aspx?CustID=0&RecentId=&FavoriteId=");
        }
        else
            if (Session["TempUserID"] != null)
                Response.Redirect("DynamicNewLogin.aspx");

    }
}
