/*
 * Looks up an app setting that names a connection string, then copies that connection string into
 * a static field that every instance shares.
 */
using System.Configuration;
using System.Data.SqlClient;
using System.Web;

namespace PasswordPolicyCL
{
    public class PasswordPolicyConnection
    {
        public string pwdPolicyConStrName = string.Empty;
        public static string constr = string.Empty;
        public PasswordPolicyConnection()
        {
            string pokey = "PasswordPolicyDbConnStrNameKey";
            // If the setting is missing or empty, neither field changes, so constr keeps whatever
            // an earlier construction stored.
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings[pokey]))
            {
                pwdPolicyConStrName = System.Configuration.ConfigurationManager.AppSettings[pokey];
                constr = System.Configuration.ConfigurationManager.ConnectionStrings[pwdPolicyConStrName].ToString();
            }
        }
    }
}
