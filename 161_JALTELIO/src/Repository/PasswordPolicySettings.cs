/*
 * Reads numeric password-policy settings from PPASSWORDPOLICYSETTINGS by key name. Each getter
 * builds a fixed query, runs it through this class's own executeScalar, and converts the text with
 * Convert.ToInt16. Every failure is written to PasswordPolicyLogger and rethrown.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using PasswordPolicyCL;

namespace JALTELIO.Repository
{
    public class PasswordPolicySettings : PasswordPolicyConnection
    {
        /// <summary>
        /// Returns the first cell as text, or an empty string when no row comes back.
        /// </summary>
        public static string executeScalar(string query)
        {
            string results = String.Empty;
            try
            {
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        conn.Open();
                        object count = cmd.ExecuteScalar();
                        if (count != null)
                        {
                            results = count.ToString();
                        }

                    }
                }
            }
            catch (Exception e)
            {
                PasswordPolicyLogger.WriteToLog("PasswordPolicySettings CLASS executeScalar() " + e.Message);
                throw e;
            }
            return results;
        }

        public static int getTemperoryPasswordLength()
        {
            try
            {
                // ISNULL turns a NULL value into 0, but a missing key row returns nothing at all.
                // The resulting empty string makes Convert.ToInt16 throw a FormatException rather
                // than return 0.
                string query = string.Format("SELECT ISNULL(VALUE,'0') FROM [PPASSWORDPOLICYSETTINGS] WHERE KEYNAME='{0}'", "AutoPasswordLength_<8_CHAR");
                return Convert.ToInt16(executeScalar(query));
            }
            catch (Exception e)
            {
                PasswordPolicyLogger.WriteToLog("getTemperoryPasswordLength() " + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Day count used by ExtendExpiryDateOfUsers, where a value of 0 means no extension is
        /// applied.
        /// </summary>
        public static int getTemperoryPasswordExpiredDays()
        {
            try
            {
                string query = string.Format("SELECT ISNULL(VALUE,'0') FROM [PPASSWORDPOLICYSETTINGS] WHERE KEYNAME='{0}'", "PASSWORDTEMPEXPIRYDAY");
                return Convert.ToInt16(executeScalar(query));
            }
            catch(Exception e)
            {
                PasswordPolicyLogger.WriteToLog("getTemperoryPasswordExpiredDays()" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Same lookup for the PASSWORDEXPIRYDAYS key; values outside the Int16 range throw.
        /// </summary>
        public static int getPasswordExpiredDays()
        {
            try
            {
                string query = string.Format("SELECT ISNULL(VALUE,'0') FROM [PPASSWORDPOLICYSETTINGS] WHERE KEYNAME='{0}'", "PASSWORDEXPIRYDAYS");
                return Convert.ToInt16(executeScalar(query));
            }
            catch(Exception e)
            {
                PasswordPolicyLogger.WriteToLog("getPasswordExpiredDays() " + e.Message);
                throw e;
            }            
        }
    }
}
