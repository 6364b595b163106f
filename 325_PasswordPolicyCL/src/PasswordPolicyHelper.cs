using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Hosting;

namespace PasswordPolicyCL
{
    /// <summary>
    /// The password policy's checks: the MD5 form of a password that the policy tables keep, whether a
    /// password follows the policy, and a new temporary password that follows it. The policy is the
    /// application's PasswordPolicy.xml (which api/PasswordPolicy saves and Account/ChangePassword reads):
    /// its first row's MinLength, MaxLength, NumsLength, Lowercaselength, UpperLength, SpecialLength and
    /// SpecialChars, checked with the expression that the Settings page builds from those values.
    /// </summary>
    public static class PasswordPolicyHelper
    {
        public static string MD5Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(text ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        // The policy's first row; 241's Helper.GetPasswordSetting reads it too.
        internal static DataRow Policy()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(HostingEnvironment.MapPath("~/PasswordPolicy.xml"));
            return ds.Tables[0].Rows[0];
        }

        internal static int Number(DataRow policy, string name)
        {
            return policy.Table.Columns.Contains(name) ? Convert.ToInt32(policy[name]) : 0;
        }

        public static bool CheckPasswordPolicy(string password)
        {
            DataRow policy = Policy();
            string specialChars = Convert.ToString(policy["SpecialChars"]);
            StringBuilder passwordRE = new StringBuilder();
            passwordRE.Append("(?=^.{" + Number(policy, "MinLength") + "," + Number(policy, "MaxLength") + "}$)");
            passwordRE.Append("(?=(?:.*?\\d){" + Number(policy, "NumsLength") + "})");
            if (Number(policy, "Lowercaselength") > 0)
            {
                passwordRE.Append("(?=.*[a-z]){" + Number(policy, "Lowercaselength") + "}");
            }
            passwordRE.Append("(?=(?:.*?[A-Z]){" + Number(policy, "UpperLength") + "})");
            if (Number(policy, "SpecialLength") != 0)
            {
                passwordRE.Append("(?=.*[" + specialChars + "])");
            }
            else
            {
                passwordRE.Append("(?!.*\\s)[0-9a-zA-Z" + specialChars + "]*$");
            }
            return !string.IsNullOrEmpty(password) && Regex.IsMatch(password, passwordRE.ToString());
        }

        public static string GeneratePassword(int length)
        {
            DataRow policy = Policy();
            string[] sets = { "0123456789", "abcdefghijklmnopqrstuvwxyz", "ABCDEFGHIJKLMNOPQRSTUVWXYZ", Convert.ToString(policy["SpecialChars"]) };
            int[] counts = { Number(policy, "NumsLength"), Number(policy, "Lowercaselength"), Number(policy, "UpperLength"), Number(policy, "SpecialLength") };
            length = Math.Min(Math.Max(Math.Max(length, Number(policy, "MinLength")), counts.Sum()), Number(policy, "MaxLength"));
            byte[] random = new byte[length * 2];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(random);
            // The counts of each kind that the policy asks for first, the rest from all kinds, then shuffled.
            string kinds = string.Concat(Enumerable.Range(0, 4).Select(k => new string((char)('0' + k), counts[k])));
            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                string set = i < kinds.Length ? sets[kinds[i] - '0'] : string.Concat(sets);
                chars[i] = set[random[i] % set.Length];
            }
            for (int i = length - 1; i > 0; i--)
            {
                int j = random[length + i] % (i + 1);
                char t = chars[i]; chars[i] = chars[j]; chars[j] = t;
            }
            return new string(chars);
        }
    }
}
