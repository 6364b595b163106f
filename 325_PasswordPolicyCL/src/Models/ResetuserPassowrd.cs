namespace PasswordPolicyCL.Models
{
    // 271's AdminPasswordReset: the login whose password an administrator resets, from which address, and whether
    // the whole module (the security question and answer too) is reset or the password only.
    public class ResetuserPassowrd
    {
        public string UserName { get; set; }
        public string IpAddress { get; set; }
        public bool isHoleModuleReset { get; set; }
    }
}
