/*
 * Runs the prJALTELIOPurchases stored procedure for the signed-in user and returns its rows
 * through DataClass.ReadDT. GetPurchasesDetails is the single entry point; it opens a new
 * connection on each call and keeps no state other than the connection string.
 */
using JALTELIO.Helper;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace JALTELIO.Repository
{
    /// <summary>The dealers' purchases between two dates, by dealer, product category and invoice.</summary>
    public class PurchasesRepository
    {
        /// <summary>
        /// Read when the repository is created; if the ConString entry is missing, ToString on the
        /// null result throws at that point.
        /// </summary>
        private string constr = ConfigurationManager.ConnectionStrings["ConString"].ToString();

        /// <summary>The controller hands the five filter levels over in order: franchise, region, dealer, product category, sub category.</summary>
        public List<Dictionary<string, object>> GetPurchasesDetails(string fromDate, string toDate, string dealerNo, string majorCategory, string invoiceNo, string minorCategory, string hierarchy)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand("prJALTELIOPurchases", con))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // Zero removes the command time limit, so a report over a wide date range waits
                // for the procedure rather than timing out.
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@UserId", SessionManager.ID);
                // A null argument becomes DBNull.Value, so the procedure receives SQL NULL for
                // that filter instead of the parameter being left unset.
                cmd.Parameters.AddWithValue("@FromDate", (object)fromDate ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@ToDate", (object)toDate ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@DivisionId", (object)dealerNo ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@RegionId", (object)majorCategory ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@DistributorId", (object)invoiceNo ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@MajorId", (object)minorCategory ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@MinorId", (object)hierarchy ?? DBNull.Value);
                new SqlDataAdapter(cmd).Fill(dt);
            }
            return DataClass.ReadDT(dt);
        }
    }
}
