/*
 * Supplies heat-map screens with per-distributor sales presence over a date range and with month
 * and year lists taken from the PDate calendar table. Each method builds a new SqlConnection in
 * the con field through connection(), runs one command, converts the reader with DataClass.Read
 * and closes the connection in finally.
 */
using JALTELIO.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Data.Common;

namespace JALTELIO.Repository
{
    public class HeatMapRepository
    {
        private SqlConnection con;
        private void connection()
        {
            try
            {
                string constring = System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ToString();
                con = new SqlConnection(constring);
            }
            catch (Exception ex)
            {
                throw ex;
            }
           
        }

        public List<Dictionary<string, object>> GetDealerWiseDataStatus(string fromDate,string toDate,string dayMonth,string fids,bool flagValidDealers, bool flagNoBusiness, string dids, string rids)
        {
            //flagValidDealers should always be true.
            try
            {
                // Overwritten before use, so @FlagValidDealers is sent as true whatever the caller
                // passes.
                flagValidDealers = true;
                LoginRepository lr = new LoginRepository();
                connection();
                SqlCommand com = new SqlCommand("prDistributorwiseDaywiseSalesExists", con);
                // The user comes from LoginRepository, while the division type comes from
                // SessionManager below.
                com.Parameters.AddWithValue("@UserId", lr.getUserId());
                com.Parameters.AddWithValue("@FromDate", fromDate);
                com.Parameters.AddWithValue("@ToDate", toDate);
                com.Parameters.AddWithValue("@DayMonth", dayMonth);
                com.Parameters.AddWithValue("@DivisionId", fids);
                com.Parameters.AddWithValue("@FlagValidDealers", flagValidDealers);
                com.Parameters.AddWithValue("@DistributorId", dids);
                com.Parameters.AddWithValue("@RegionId", rids);
                com.Parameters.AddWithValue("@SaleDistDiv", JALTELIO.Helper.SessionManager.TypeSalesDistDivision);
                // Sent as a fixed false from this method.
                com.Parameters.AddWithValue("@IsSelsalixCall", false);
                // The caller's flagNoBusiness is passed through unchanged as @NoBusiness.
                com.Parameters.AddWithValue("@NoBusiness", flagNoBusiness);
                
                com.CommandType = System.Data.CommandType.StoredProcedure;
                
                
                // A timeout of 0 lets the procedure run with no time limit.
                com.CommandTimeout = 0;
                con.Open();
                List<Dictionary<string, object>> dictresult = DataClass.Read(com.ExecuteReader());
                return dictresult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                con.Close();
            }
        }

        public List<Dictionary<string, object>> GetFullMonthName()
        {
            try
            {
                LoginRepository lr = new LoginRepository();
                connection();
                // Grouping by name and ordering by MIN([month]) gives one row per month in
                // calendar order rather than alphabetical, so January comes before April.
                string query = "SELECT FullMonthName FROM pdate GROUP BY FullMonthName ORDER BY MIN([month])";
                SqlCommand com = new SqlCommand(query, con);
                com.CommandTimeout = 0;
                con.Open();
                List<Dictionary<string, object>> dictresult = DataClass.Read(com.ExecuteReader());
                return dictresult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                con.Close();
            }
        }
        public List<Dictionary<string, object>> GetYears()
        {
            try
            {
                LoginRepository lr = new LoginRepository();
                connection();
                // Returns each year in PDate once, ascending, under the column name Name.
                string query = "select distinct Year as Name from PDate order by Year";
                SqlCommand com = new SqlCommand(query, con);
                com.CommandTimeout = 0;
                con.Open();
                List<Dictionary<string, object>> dictresult = DataClass.Read(com.ExecuteReader());
                return dictresult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                con.Close();
            }
        }
    }
}
