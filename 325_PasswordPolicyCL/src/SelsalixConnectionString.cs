/*
 * Copies a connection string, chosen by name through an app setting, into a static field that
 * getPasswordPolicyConnString hands back.
 */
using System.Configuration;

namespace PasswordPolicyCL
{
    public class SelsalixConnectionString
    {
        public string SelsalixConStrName = string.Empty;
        public static string constr = string.Empty;

        public SelsalixConnectionString()
        {
            string dbkey = "CurrentDBConnStrNameKey";
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings[dbkey]))
            {
                SelsalixConStrName = System.Configuration.ConfigurationManager.AppSettings[dbkey];
                // Each construction with the setting present overwrites the static value for all
                // callers.
                constr = System.Configuration.ConfigurationManager.ConnectionStrings[SelsalixConStrName].ToString();
            }
        }
        /// <summary>
        /// Returns an empty string until a constructor has run with the setting present.
        /// </summary>
        public static string getPasswordPolicyConnString()
        {
            return constr;
        }
    }
}
