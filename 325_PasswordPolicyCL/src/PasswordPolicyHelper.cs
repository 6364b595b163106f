using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PasswordPolicyCL
{
    /// <summary>
    /// The password policy's checks: the MD5 form of a password that the policy tables keep, whether a
    /// password follows the policy (at least 8 characters, with an upper and a lower case letter, a digit
    /// and a special character), and a new temporary password that follows it.
    /// </summary>
    public static class PasswordPolicyHelper
    {
        private const string Specials = "!@#$%^&*()-_=+[]{};:,.?/";

        public static string MD5Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        public static bool CheckPasswordPolicy(string password)
        {
            return !string.IsNullOrEmpty(password) && password.Length >= 8
                && password.Any(char.IsUpper) && password.Any(char.IsLower) && password.Any(char.IsDigit)
                && password.Any(c => Specials.IndexOf(c) >= 0);
        }

        public static string GeneratePassword(int length)
        {
            string[] sets = { "ABCDEFGHJKLMNPQRSTUVWXYZ", "abcdefghijkmnpqrstuvwxyz", "23456789", Specials };
            length = Math.Max(length, 8);
            byte[] random = new byte[length * 2];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(random);
            // One character of each kind first, the rest from all kinds, then shuffled.
            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                string set = i < sets.Length ? sets[i] : string.Concat(sets);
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
