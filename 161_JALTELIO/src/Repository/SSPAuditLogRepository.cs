using JALTELIO.Helper;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace JALTELIO.Repository
{
    /// <summary>The portal's usage log (SelsalixAuditLog) and the franchise, segment and user lookups of its reports.</summary>
    public class SSPAuditLogRepository
    {
        private string constr = ConfigurationManager.ConnectionStrings["ConString"].ToString();

        private DataTable fill(string query, CommandType type, params (string Name, object Value)[] parameters)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand(query, con))
            {
                cmd.CommandType = type;
                foreach (var p in parameters)
                    cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                new SqlDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }

        /// <summary>The franchises (Id, Name) the signed-in user may see.</summary>
        public DataTable GetFranchise()
        {
            return fill("pr_JALTELIOPortal_GetFilters", CommandType.StoredProcedure, ("@UserId", SessionManager.ID), ("@IsFranchise", true), ("@IsRegion", false), ("@IsDealer", false));
        }

        /// <summary>The customer segments (Id, Name).</summary>
        public DataTable GetCustomerSegment()
        {
            return fill("select Id, Name from CustomerSegment order by Name", CommandType.Text);
        }

        /// <summary>The usage log rows of a user (all users for an empty id) and action between two dates, for a franchise's users.</summary>
        public List<Dictionary<string, object>> getSSPAuditLog(string userId, string action, string fromDate, string toDate, string franchise)
        {
            return DataClass.ReadDT(fill("prJALTELIOSSPAuditLog", CommandType.StoredProcedure, ("@UserId", userId), ("@Action", action),
                ("@FromDate", fromDate), ("@ToDate", toDate), ("@Franchise", franchise)));
        }

        /// <summary>The users whose login or name begins with the prefix, among those the signed-in user may see.</summary>
        public List<Dictionary<string, object>> getUserFilters(string prefix, string userType, string userId, string userAreaId)
        {
            return DataClass.ReadDT(fill("prJALTELIOGetUserFilters", CommandType.StoredProcedure, ("@Prefix", prefix), ("@UserType", userType),
                ("@UserId", userId), ("@UserAreaId", userAreaId)));
        }
    }
}
