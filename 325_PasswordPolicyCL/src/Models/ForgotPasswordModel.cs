namespace PasswordPolicyCL.Models
{
    /// <summary>The answer to the user's security question, which resets a forgotten password.</summary>
    public class ForgotPasswordModel
    {
        public string UserName { get; set; }
        public int QuestionId { get; set; }
        public string SecurityAnswer { get; set; }
        public string IpAddress { get; set; }
    }
}
