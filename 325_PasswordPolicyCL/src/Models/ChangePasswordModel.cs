namespace PasswordPolicyCL.Models
{
    // 241's Settings (Change Password) under the password policy: the login, its current password and the new one twice.
    public class ChangePasswordModel
    {
        public string UserName { get; set; }
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmNewPassword { get; set; }
    }
}
