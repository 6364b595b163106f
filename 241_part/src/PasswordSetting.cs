// The site's password policy as the Settings page (Change Password) checks a new password against it when the
// password-policy login is off: Helper.GetPasswordSetting reads the first policy of the site's PasswordPolicy.xml,
// as PasswordPolicyCL's PasswordPolicyHelper does.
public class PasswordSetting
{
    public int MinLength, MaxLength, NumsLength, Lowercaselength, UpperLength, SpecialLength;
    public string SpecialChars;
}

public static class Helper
{
    public static PasswordSetting GetPasswordSetting()
    {
        System.Data.DataSet ds = new System.Data.DataSet();
        ds.ReadXml(System.Web.Hosting.HostingEnvironment.MapPath("~/PasswordPolicy.xml"));
        System.Data.DataRow policy = ds.Tables[0].Rows[0];
        System.Func<string, int> number = name => policy.Table.Columns.Contains(name) ? System.Convert.ToInt32(policy[name]) : 0;
        return new PasswordSetting
        {
            MinLength = number("MinLength"), MaxLength = number("MaxLength"), NumsLength = number("NumsLength"),
            Lowercaselength = number("Lowercaselength"), UpperLength = number("UpperLength"), SpecialLength = number("SpecialLength"),
            SpecialChars = System.Convert.ToString(policy["SpecialChars"])
        };
    }
}
