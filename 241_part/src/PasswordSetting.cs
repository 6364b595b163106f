// The site's password policy as the Settings page (Change Password) checks a new password against it when the
// password-policy login is off: Helper.GetPasswordSetting gives the first policy of the site's PasswordPolicy.xml,
// as PasswordPolicyCL's PasswordPolicyHelper reads it.
public class PasswordSetting
{
    public int MinLength, MaxLength, NumsLength, Lowercaselength, UpperLength, SpecialLength;
    public string SpecialChars;
}

public static class Helper
{
    public static PasswordSetting GetPasswordSetting()
    {
        System.Data.DataRow policy = PasswordPolicyCL.PasswordPolicyHelper.Policy();
        System.Func<string, int> number = name => PasswordPolicyCL.PasswordPolicyHelper.Number(policy, name);
        return new PasswordSetting
        {
            MinLength = number("MinLength"), MaxLength = number("MaxLength"), NumsLength = number("NumsLength"),
            Lowercaselength = number("Lowercaselength"), UpperLength = number("UpperLength"), SpecialLength = number("SpecialLength"),
            SpecialChars = System.Convert.ToString(policy["SpecialChars"])
        };
    }
}
