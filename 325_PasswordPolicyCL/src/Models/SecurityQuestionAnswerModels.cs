namespace PasswordPolicyCL.Models
{
    /// <summary>The security question a user picks, with its answer.</summary>
    public class AddSecurityQuestionAnswerModel
    {
        public string UserName { get; set; }
        public int QuestionId { get; set; }
        public string Answer { get; set; }
        public bool isActive { get; set; }
    }

    /// <summary>A new answer to the signed-in user's security question.</summary>
    public class EditSecurityQuestionAnswerModel
    {
        public string UserName { get; set; }
        public int QuestionId { get; set; }
        public string Answer { get; set; }
    }
}
