using JALTELIO.Helper;
using JALTELIO.Models;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace JALTELIO.Repository
{
    /// <summary>
    /// The portal's own log in against USERMASTER, and the signed-in user's values that the session keeps
    /// (SessionManager.ID is USERMASTER.Id, SessionManager.UserID the login name).
    /// </summary>
    public class LoginRepository
    {
        private string constr = ConfigurationManager.ConnectionStrings["ConString"].ToString();

        private DataTable getUser(string userName, string password)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand("select Id, Name, Login, Type, EmailId, AreaId from USERMASTER where Login = @Login" +
                (password == null ? "" : " and Password = @Password") + " and isnull(IsActive, 1) = 1", con))
            {
                cmd.Parameters.AddWithValue("@Login", userName ?? string.Empty);
                if (password != null) cmd.Parameters.AddWithValue("@Password", PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(password));  // kept as its MD5 text
                new SqlDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }

        /// <summary>True when the login name and password match an active user; the user's values then go to the session.</summary>
        public bool IsValid(string userName, string password)
        {
            if (getUser(userName, password ?? string.Empty).Rows.Count == 0)
                return false;
            SetValuesAfterSuccessfullLogin(userName, password);
            return true;
        }

        /// <summary>Puts the signed-in user's USERMASTER values into the session.</summary>
        public void SetValuesAfterSuccessfullLogin(string userName, string password)
        {
            DataTable dt = getUser(userName, null);
            if (dt.Rows.Count == 0)
                throw new Exception("User " + userName + " not found.");
            DataRow dr = dt.Rows[0];
            SessionManager.User = new UserMaster
            {
                Id = Convert.ToString(dr["Id"]),
                Name = Convert.ToString(dr["Name"]),
                Login = Convert.ToString(dr["Login"]),
                Type = dr["Type"] == DBNull.Value ? 0 : Convert.ToInt32(dr["Type"]),
                EmailId = Convert.ToString(dr["EmailId"]),
                AreaId = Convert.ToString(dr["AreaId"])
            };
            SessionManager.ID = SessionManager.User.Id;
            SessionManager.UserID = SessionManager.User.Login;
            SessionManager.FullName = SessionManager.User.Name;
            if (string.IsNullOrEmpty(SessionManager.IpAddress))
                SessionManager.IpAddress = HttpContext.Current.Request.UserHostAddress;
            HttpContext.Current.Session["UserType"] = Convert.ToString(dr["Type"]);
            HttpContext.Current.Session["UserAreaId"] = SessionManager.User.AreaId;
        }

        /// <summary>True when the user holds a right to at least one of the portal's entries (CONTROLMASTER rows with Selected = 1).</summary>
        public bool isAuthorizedUser(string userId)
        {
            using (SqlConnection con = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand("select count(*) from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id and Selected = 1 and UserId = @UserId", con))
            {
                cmd.Parameters.AddWithValue("@UserId", userId ?? string.Empty);
                con.Open();
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>The signed-in user's USERMASTER.Id.</summary>
        public string getUserId()
        {
            return SessionManager.ID;
        }

        /// <summary>The signed-in user's login name.</summary>
        public string getUserLoginName()
        {
            return SessionManager.UserID;
        }
    }
}
