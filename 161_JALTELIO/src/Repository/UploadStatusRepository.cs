/*
 * Reads dealer upload status through the prJALTELIOUploadStatus procedure, and the two upload
 * dashboard settings from the Settings table. Each method opens its own connection. The status
 * query is scoped to the signed-in user through SessionManager.ID, and null date or id filters
 * reach the procedure as SQL NULL.
 */
using JALTELIO.Helper;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace JALTELIO.Repository
{
    /// <summary>The dealers' upload status between two dates, and the dashboard's colour bands.</summary>
    public class UploadStatusRepository
    {
        private string constr = ConfigurationManager.ConnectionStrings["ConString"].ToString();

        public List<Dictionary<string, object>> GetUploadStatus(string fromDate, string toDate, string franchiseIds, string regionIds, string dealerIds)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand("prJALTELIOUploadStatus", con))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // Zero lifts the command time limit, so a long status query runs to completion.
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@UserId", SessionManager.ID);
                cmd.Parameters.AddWithValue("@FromDate", (object)fromDate ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@ToDate", (object)toDate ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@DistributorId", (object)dealerIds ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@RegionId", (object)regionIds ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@DivisionId", (object)franchiseIds ?? DBNull.Value);
                new SqlDataAdapter(cmd).Fill(dt);
            }
            return DataClass.ReadDT(dt);
        }

        /// <summary>The UploadDashboardRange and UploadDashboardRangeColor settings.</summary>
        public Dictionary<string, object> GetUploadStatusColourcodes()
        {
            // Keyed by setting Id and holding the raw Name value, so a setting missing from the
            // table is simply absent and a DBNull Name stays DBNull.
            Dictionary<string, object> codes = new Dictionary<string, object>();
            using (SqlConnection con = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand("select Id, Name from Settings where Id in ('UploadDashboardRange', 'UploadDashboardRangeColor')", con))
            {
                // ExecuteReader needs an open connection. SqlDataAdapter.Fill, used in
                // GetUploadStatus, opens the connection itself.
                con.Open();
                using (SqlDataReader dr = cmd.ExecuteReader())
                    while (dr.Read())
                        codes[Convert.ToString(dr["Id"])] = dr["Name"];
            }
            return codes;
        }
    }
}
