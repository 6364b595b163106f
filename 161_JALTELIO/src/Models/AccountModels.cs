using System.ComponentModel.DataAnnotations;

namespace JALTELIO.Models
{
    /// <summary>The log in form: the user's login name and password.</summary>
    public class LoginViewModel
    {
        [Required]
        [Display(Name = "User name")]
        public string UserName { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }
    }

    /// <summary>
    /// Change of password; fl marks a user sent here from log in (not yet signed in).
    /// </summary>
    public class ChangePasswordModel
    {
        public string UserName { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Current password")]
        public string CurrentPassword { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "New password")]
        public string NewPassword { get; set; }

        [DataType(DataType.Password)]
        [Display(Name = "Confirm new password")]
        [Compare("NewPassword", ErrorMessage = "The new password and confirmation password do not match.")]
        public string ConfirmPassword { get; set; }

        public bool fl { get; set; }
    }

    /// <summary>The answer to the user's security question, which resets a forgotten password.</summary>
    public class ForgotPasswordModel
    {
        [Required]
        public string UserName { get; set; }

        public int QuestionId { get; set; }

        [Required]
        [Display(Name = "Answer")]
        public string SecurityAnswer { get; set; }

        public string IpAddress { get; set; }
    }

    /// <summary>The security question a user picks, with its answer.</summary>
    public class AddSecurityQuestionAnswerModel
    {
        public string UserName { get; set; }

        [Required]
        [Display(Name = "Security question")]
        public int QuestionId { get; set; }

        [Required]
        public string Answer { get; set; }
    }

    /// <summary>A new answer to the signed-in user's security question.</summary>
    public class EditSecurityQuestionAnswerModel
    {
        public string UserName { get; set; }

        public int QuestionId { get; set; }

        [Required]
        public string Answer { get; set; }
    }
}
