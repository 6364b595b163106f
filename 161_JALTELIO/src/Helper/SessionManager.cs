/*
 * Gives typed, static access to values kept in the current request's ASP.NET session, so every
 * member needs HttpContext.Current and its session to exist. Each getter reads a fixed key and
 * casts or converts it, and each setter stores under the same key. String getters go through
 * Convert.ToString, so a missing key yields an empty string instead of null.
 */
using JALTELIO.Models;
using System;
using System.Data;
using System.Web;
namespace JALTELIO.Helper
{
    public static class SessionManager
    {
        public static UserMaster User
        {
            // The cast returns null when no user is stored and throws if another type was stored
            // under "User".
            get { return (UserMaster)HttpContext.Current.Session["User"]; }
            set { HttpContext.Current.Session["User"] = value; }
        }
        public static string IpAddress
        {
            get { return Convert.ToString(HttpContext.Current.Session["IpAddress"]); }
            set { HttpContext.Current.Session["IpAddress"] = value; }
        }
        public static DataTable TypeSalesDistDivision
        {
            get
            {
                // Returns null when nothing is stored, so callers must check before using the
                // table.
                if (HttpContext.Current.Session["TypeSalesDistDivision"] != null)
                {
                    return (DataTable)HttpContext.Current.Session["TypeSalesDistDivision"];
                }

                else
                {
                    return null;
                }
            }
            set
            {
                HttpContext.Current.Session["TypeSalesDistDivision"] = value;
            }
        }
        /// <summary>
        /// ID is stored in its own "ID" slot.
        /// </summary>
        public static string ID
        {
            get { return Convert.ToString(HttpContext.Current.Session["ID"]); }
            set { HttpContext.Current.Session["ID"] = value; }
        }
        public static string UserID
        {
            get { return Convert.ToString(HttpContext.Current.Session["UserID"]); }
            set { HttpContext.Current.Session["UserID"] = value; }
        }
        public static string FullName
        {
            get { return Convert.ToString(HttpContext.Current.Session["FullName"]); }
            set { HttpContext.Current.Session["FullName"] = value; }
        }
        public static string UserRoles
        {
            get
            {
                // Only this getter and ExportData also guard against a missing session, returning
                // an empty string or null instead of throwing.
                if (HttpContext.Current.Session != null && HttpContext.Current.Session["UserRole"] != null)
                    return Convert.ToString(HttpContext.Current.Session["UserRole"]);
                else
                    return string.Empty;
            }

            // This is stored under "UserRole", not the property's name, and any code that reads
            // the session directly must use that key.
            set { HttpContext.Current.Session["UserRole"] = value; }
        }
        public static DataTable ExportData
        {
            get
            {
                if (HttpContext.Current.Session != null && HttpContext.Current.Session["ExportData"] != null)
                {
                    return (DataTable)HttpContext.Current.Session["ExportData"];
                }

                else
                {
                    return null;
                }
            }
            set
            {
                HttpContext.Current.Session["ExportData"] = value;
            }
        }
        public static string CurrentUserSessionId
        {
            // Returns the value stored by the setter, or ASP.NET's own session id when none is stored.
            get { return HttpContext.Current.Session["CurrentUserSessionId"] != null ? Convert.ToString(HttpContext.Current.Session["CurrentUserSessionId"]) : HttpContext.Current.Session.SessionID; }
            set { HttpContext.Current.Session["CurrentUserSessionId"] = value; }
        }
        public static int currentUsersSecurityQuestionID
        {
            // Read from the "QuestionID" key. An unset value reads as 0, and a stored number
            // outside the Int16 range makes the conversion throw.
            get { return Convert.ToInt16(HttpContext.Current.Session["QuestionID"]); }
            set { HttpContext.Current.Session["QuestionID"] = value; }
        }
        public static DataTable PasswordPolicyDataTable
        {
            get
            {
                if (HttpContext.Current.Session["PasswordPolicyDataTable"] != null)
                {
                    return (DataTable)HttpContext.Current.Session["PasswordPolicyDataTable"];
                }

                // Unlike the other table properties, a missing value throws rather than returning
                // null, so callers must store the policy table first.
                throw new Exception("PasswordPolicyDataTable session expired");
            }
            set { HttpContext.Current.Session["PasswordPolicyDataTable"] = value; }
        } 

    }
}
