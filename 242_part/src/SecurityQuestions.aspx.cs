/*
 * Lets a user set a security question and answer for the first time, or change the answer to the
 * question already on file, through the PasswordPolicyCL repository. The "Id" query value selects
 * edit mode, and every request resolves the login name from the session UserId. In edit mode the
 * page loads the stored question, locks the dropdown on it and keeps its id in ViewState for
 * reset. In set mode it lists all questions under a placeholder, but only when a TempUserID is in
 * session. Submit sends an edit or set model and routes the returned message to the label, to an
 * exception, or to a transfer to the login page.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net.Mail;

using PasswordPolicyCL;
using PasswordPolicyCL.Models;

public partial class SecurityQuestions : System.Web.UI.Page
{
    /// <summary>
    /// Login name of the session user, refilled on every request by Page_Load; it stays empty when
    /// no UserId is in session.
    /// </summary>
    string UserName = string.Empty;
    string pageName = string.Empty;
    string msg = string.Empty;
    string emailID = string.Empty;
    string MailMsg = string.Empty;
    string strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Used only by Page_Load; the submit handler creates its own repository.
    /// </summary>
    PasswordPolicyRepository ppRepository = new PasswordPolicyRepository();

    /// <summary>
    /// Recomputed from the query string in every Page_Load, so the mode also holds on postbacks.
    /// </summary>
    private bool isEdit;
    private int selectedQuestionId;



    protected void Page_Load(object sender, EventArgs e)
    {
        // Convert.ToBoolean gives false for a missing key, parses "true"/"false"
        // case-insensitively, and throws FormatException for any other text.
        isEdit = Convert.ToBoolean(Request.QueryString["Id"]);

        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand cmd = new OdbcCommand();

        if (Session["UserId"] != null)
        {
            string uId = Session["UserId"].ToString();
            cmd.CommandText = "Select Login from UserMaster where id=?";
            cmd.Parameters.AddWithValue("?", uId);
            cmd.Connection = conn;
            conn.Open();
            // This assumes the session id has a matching UserMaster row; ExecuteScalar returns
            // null when no row is found.
            UserName = cmd.ExecuteScalar().ToString();
            conn.Close();
        }
        if (!IsPostBack)
        {
            if (isEdit)
            {
                ppRepository.getUsersSecurityQuestion(UserName, false, out msg, out pageName, out selectedQuestionId);
                // The id is kept in ViewState because the reset handler runs on a postback, when
                // this block is skipped.
                this.ViewState["selectedQuestionId"] = selectedQuestionId;

                // When the user has no stored question (an id of 0 or less), the dropdown is left
                // unbound in edit mode.
                if (selectedQuestionId > 0)
                {
                    DataTable dt = PasswordPolicyRepositoryFunction.getQuestions();
                    DDLSecurityQuestion.DataSource = dt;
                    DDLSecurityQuestion.DataTextField = "question";
                    DDLSecurityQuestion.DataValueField = "id";
                    DDLSecurityQuestion.DataBind();
                    DDLSecurityQuestion.SelectedValue = Convert.ToString(selectedQuestionId);
                    // Disabling keeps the user from picking a different question, while the list
                    // still holds the stored id as its selection for submit.
                    DDLSecurityQuestion.Attributes.Add("disabled", "disabled");
                }
            }
            else
            {
                if (Session["TempUserID"] != null)
                {
                    DataTable dt = PasswordPolicyRepositoryFunction.getQuestions();
                    DDLSecurityQuestion.DataSource = dt;
                    DDLSecurityQuestion.DataTextField = "question";
                    DDLSecurityQuestion.DataValueField = "id";
                    DDLSecurityQuestion.DataBind();
                    // Items.Insert with a string uses the same text as the value, so the
                    // placeholder value is not numeric and the TryParse on submit rejects it.
                    DDLSecurityQuestion.Items.Insert(0, "Select Security Question");
                }
            }
        }
    }

    protected void btnTabPan_ForgotPassSubmit_Click(object sender, EventArgs e)
    {
        if (Session["TempUserID"] != null && Session["InfoMsg"] != null)
        {
            string msgInf = "";
            msgInf = Session["InfoMsg"].ToString();
        }
        PasswordPolicyRepository repository = new PasswordPolicyRepository();
        AddSecurityQuestionAnswerModel model = new AddSecurityQuestionAnswerModel();
        if (isEdit)
        {
            EditSecurityQuestionAnswerModel editModel = new EditSecurityQuestionAnswerModel();
            editModel.Answer = Txtanswer.Text;
            // In edit mode there is no placeholder, so the selected value is converted directly.
            editModel.QuestionId = Convert.ToInt32(DDLSecurityQuestion.SelectedValue);
            editModel.UserName = UserName;
            model.isActive = true;

            string returnType = "";
            string errorMsg = "";
            repository.EditSecurityQuestionAnswer(editModel, false, out errorMsg, out returnType);

            // The result is interpreted only when both the return type and the message come back
            // non-empty; any other outcome is shown as a retry prompt.
            if (!String.IsNullOrEmpty(returnType) && !String.IsNullOrEmpty(errorMsg))
            {
                Session["ErrorMsg"] = errorMsg;

                // A message containing "ERROR:" is raised as an exception, an EDITSECURITYANSWER
                // result is shown on the page, and any other return type sends the user to the
                // login page with the message in session.
                if (errorMsg.Contains("ERROR:"))
                {
                    throw new Exception(errorMsg);
                }
                else if (returnType.Equals("EDITSECURITYANSWER"))
                {
                    lblForgotMessage.Text = errorMsg;
                }
                else
                {
                    Session["ErrorMessagePasswordPoly"] = errorMsg;
                    // Server.Transfer ends processing of the current request, so nothing after
                    // this line runs.
                    Server.Transfer("DynamicNewLogin.aspx", false);
                }
            }
            else
            {
                lblForgotMessage.Text = "Please try again.";
            }

        }
        else
        {
            // Set mode needs TempUserID in session; without it the user is sent straight to the
            // login page.
            if (Session["TempUserID"] != null)
            {
            
                // In set mode the user comes from TempUserID, not from the UserName resolved in
                // Page_Load.
                model.UserName = Convert.ToString(Session["TempUserID"]);
                int questionId;
                // This catches the "Select Security Question" placeholder as well as an empty
                // selection.
                if (!int.TryParse(DDLSecurityQuestion.SelectedValue, out questionId))
                {
                    lblForgotMessage.Text = "Please select a security question.";
                    return;
                }
                model.QuestionId = questionId;
                model.Answer = Txtanswer.Text;
                model.isActive = true;

                string returnType = String.Empty;
                string errorMsg = String.Empty;
                repository.SetSecurityQuestionAnswer(model, false, out errorMsg, out returnType);

                if (!String.IsNullOrEmpty(returnType) && !String.IsNullOrEmpty(errorMsg))
                {
                    Session["ErrorMsg"] = errorMsg;

                    if (errorMsg.Contains("ERROR:"))
                    {
                        throw new Exception(errorMsg);
                    }
                    else if (returnType.Equals("SECURITYQUESTION"))
                    {
                        lblForgotMessage.Text = errorMsg;
                    }
                    else
                    {
                        Session["ErrorMessagePasswordPoly"] = errorMsg;
                        Server.Transfer("DynamicNewLogin.aspx");
                    }
                }
                else
                {
                    lblForgotMessage.Text = "Please try again.";
                }
            }
            else
                Server.Transfer("DynamicNewLogin.aspx");
        }

    }

    /// <summary>
    /// Clears the entries; in edit mode it restores the stored question from ViewState and locks
    /// the dropdown again.
    /// </summary>
    protected void btnTabPan_ForgotPassReset_Click(object sender, EventArgs e)
    {
        Txtanswer.Text = "";
        lblQuestionset.Text = "";
        lblForgotMessage.Text = "";
        if (isEdit)
        {
            DDLSecurityQuestion.SelectedValue = Convert.ToString(this.ViewState["selectedQuestionId"]);
            DDLSecurityQuestion.Attributes.Add("disabled", "disabled");
        }
    }

    /// <summary>
    /// A user with LoginId goes to the dashboard and one with only TempUserID goes to login; with
    /// neither, the click does nothing.
    /// </summary>
    protected void btnCancle_Click(object sender, EventArgs e)
    {
        if ((String)Session["LoginId"] != null)
        {
            Response.Redirect("DashBoard_NewDesign.aspx?CustID=0&RecentId=&FavoriteId=");
        }
        else if (Session["TempUserID"] != null)
        {
            Response.Redirect("DynamicNewLogin.aspx");
        }

    }

}
