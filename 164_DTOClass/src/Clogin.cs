/*
 * Checks login credentials against usermaster rows whose IsActive is 'true'. Both methods hash the
 * typed password and run the same select, binding login first and password second. They read only
 * the first row and then compare login and password again in C#. CheckStatus also returns the
 * stored LoginStatus flag; CheckUserName reads it but does not return it. ODBC errors are logged
 * rather than thrown.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;

public class Clogin
{
    private OdbcConnection conn;
    private OdbcCommand cmd;
    private Export exp = new Export();
    public Clogin()
    {
    }
    #region Check
    /// <summary>
    /// Returns true only when a row matches and its login and password equal the inputs exactly in
    /// C#, so any case-insensitive match from the database is still rejected. Out values stay empty
    /// when no row is found. The password typed is compared in the form it is kept in: its MD5 text.
    /// </summary>
    public bool CheckStatus(string connectionString,string UserId, string Password, out string id, out string name, out bool isAlreadyLogin, out string type)
    {
        // The hash replaces the argument before anything else runs. Both the query and the C#
        // comparison below therefore use the hashed text, never the plain password.
        Password = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Password);
        id = "";
        name = "";
        type = "";
        string status = "";
        string l = "";
        string p = "";
        isAlreadyLogin = false;
        bool ok = false;
        try
        {
            OdbcParameter resultpara = new OdbcParameter("@UserName", OdbcType.VarChar, 50);
            resultpara.Value = UserId;
            OdbcParameter resultpara1 = new OdbcParameter("@Password", OdbcType.VarChar, 50);
            resultpara1.Value = Password;


            HttpContext.Current.Session["ErrorLocation"] = "CLogin Class, Check Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before Creting OdbcConnection Object";
            string strSelect = "select id,name,LoginStatus,Type,login,password " +
                               "from usermaster where login=? and password=? and IsActive = 'true'";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Opening Connection";
            cmd = new OdbcCommand(strSelect, conn);

            // The parameters are added in the same order as the ? markers, login and then
            // password, because ODBC binds by position.
            cmd.Parameters.Add(resultpara);
            cmd.Parameters.Add(resultpara1);

            OdbcDataReader rdr = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            // Only the first matching row is read. If the query returns no row, ok stays false and
            // the out values keep their empty defaults.
            if (rdr.Read())
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Reading ExecuteReader";
                id = rdr[0].ToString();
                name = rdr[1].ToString();
                status = rdr[2].ToString();
                // bool.Parse accepts only "true" or "false" text, in any case. Any other
                // LoginStatus value raises FormatException, which the OdbcException handler does
                // not catch.
                isAlreadyLogin = bool.Parse(status);
                type = rdr[3].ToString();
                l = rdr[4].ToString();
                p = rdr[5].ToString();

                // This is an ordinal comparison. A stored login of "Admin" fails for the input
                // "admin" even when the database matched the row.
                if ((UserId == l) && (Password == p))
                {
                    ok = true;
                }
                HttpContext.Current.Session["ErrorPosition"] = "After Reading ExecuteReader";
            }

        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("CLogin Class, Check Function ", exc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
        return ok;
    }
    public bool CheckUserName(string connectionString, string UserId, string Password, out string id, out string name, out string type)
    {
        Password = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Password);
        id = "";
        name = "";
        type = "";
        string l = "";
        string p = "";
        bool ok = false;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CLogin Class, Check Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before Creting OdbcConnection Object";
            string strSelect = "select id,name,LoginStatus,Type,login,password " +
                               "from usermaster where login=? and password=? and IsActive='true'";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Opening Connection";
            cmd = new OdbcCommand(strSelect, conn);
            // Null inputs are sent as empty strings, and the order again follows the two ?
            // markers.
            cmd.Parameters.AddWithValue("@UserName", UserId ?? "");
            cmd.Parameters.AddWithValue("@Password", Password ?? "");
            OdbcDataReader rdr = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (rdr.Read())
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Reading ExecuteReader";
                id = rdr[0].ToString();
                name = rdr[1].ToString();
                // LoginStatus is read into a local and never parsed, so unlike in CheckStatus a
                // non-boolean value here cannot throw.
                string status = rdr[2].ToString();
                type = rdr[3].ToString();
                l = rdr[4].ToString();
                p = rdr[5].ToString();
                if ((UserId == l) && (Password == p))
                {
                    ok = true;
                }
                HttpContext.Current.Session["ErrorPosition"] = "After Reading ExecuteReader";
            }

        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("CLogin Class, Check Function ", exc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
        return ok;
    }
    #endregion
}
