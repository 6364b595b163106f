/*
 * Reads dealer, item and report data for the portal, mostly through stored procedures that receive
 * the user id and comma-separated filter ids. Each query method calls connection() to put a new
 * SqlConnection in the con field, opens it, converts the reader into a list of
 * column-name-to-value dictionaries with DataClass.Read, and closes it in finally. Transaction
 * counts go through DMLRepository instead, and the dump report uses its own ODBC connection from
 * app settings. Id lists are either handed whole to a procedure or expanded into one parameter per
 * id.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

namespace JALTELIO.Repository
{
    public class DealerRepository
    {
        /// <summary>
        /// Replaced by each call to connection(), so calls on one instance must not overlap or one
        /// would close the other's connection.
        /// </summary>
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
        
        private DMLRepository dmlRepo = new DMLRepository();

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s. Null stays null, which string concatenation then treats as empty.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private static string AddInParameters(SqlCommand com, string prefix, string ids)
        {
            List<string> names = new List<string>();
            foreach (string id in ids.Split(','))
            {
                string name = "@" + prefix + names.Count;
                com.Parameters.AddWithValue(name, id.Trim());
                names.Add(name);
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Executes the caller's SQL text exactly as given, with no parameters.
        /// </summary>
        public List<Dictionary<string, object>> GetDealer(string query)
        {
            try
            {
                connection();
                SqlCommand com = new SqlCommand(query, con);
                con.Open();
                List<Dictionary<string, object>> dictresult = DataClass.Read((DbDataReader)com.ExecuteReader());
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

        /// <summary>
        /// The three id lists are passed whole as strings for the procedure to split; the user
        /// comes from SessionManager.ID. CommandTimeout 0 lets the call run with no time limit.
        /// </summary>
        public List<Dictionary<string, object>> GetDealerInfo(string fromDate, string toDate, string fids, string rids, string dids)
        {
            try
            {
                LoginRepository lr = new LoginRepository();
                connection();
                SqlCommand com = new SqlCommand("prJALTELIOPortalDealerInfo", con);
                com.Parameters.AddWithValue("@UserId", SessionManager.ID);
                com.Parameters.AddWithValue("@DivisionId", fids);
                com.Parameters.AddWithValue("@RegionId", rids);
                com.Parameters.AddWithValue("@DistributorId", dids);
                com.Parameters.AddWithValue("@SaleDistDiv", SessionManager.TypeSalesDistDivision);
                com.CommandType = System.Data.CommandType.StoredProcedure;
                com.CommandTimeout = 0;
                con.Open();
                List<Dictionary<string, object>> dictresult = DataClass.Read((DbDataReader)com.ExecuteReader());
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

        /// <summary>
        /// Checks sales, then purchases, then othertransaction, stopping at the first table that
        /// has rows for the distributor and returning that count. Example: 0 sales and 4 purchases
        /// returns 4 without querying othertransaction; 0 in all three returns 0. The id is escaped
        /// once and reused in all three literals.
        /// </summary>
        public int GetCountOfInstallDealer(string did)
        {
            int result = 0;
            string query = "";
            did = EscapeSql(did);
            query = "select count(*) from sales where distributorid='" + did + "'";
            result = Convert.ToInt32(dmlRepo.executeScalar(query));
            if (result == 0)
            {
                query = "select count(*) from purchases where distributorid='" + did + "'";
                result = Convert.ToInt32(dmlRepo.executeScalar(query));
                if (result == 0)
                {
                    query = "select count(*) from othertransaction where distributorid='" + did + "'";
                    result = Convert.ToInt32(dmlRepo.executeScalar(query));
                }
            }
            return result;
        }
        public List<Dictionary<string, object>> GetDealerInfoTemp(string fromDate, string toDate, string fids, string rids, string dids)
        {
            try
            {
                LoginRepository lr = new LoginRepository();
                connection();
                SqlCommand com = new SqlCommand("prJALTELIOPortalDealerInfo_Temp", con);
                com.Parameters.AddWithValue("@UserId", lr.getUserId());
                com.Parameters.AddWithValue("@DivisionId", fids);
                com.Parameters.AddWithValue("@RegionId", rids);
                com.Parameters.AddWithValue("@DistributorId", dids);
                com.Parameters.AddWithValue("@TypeSalesDistDivision", SessionManager.TypeSalesDistDivision);
                com.CommandType = System.Data.CommandType.StoredProcedure;
                com.CommandTimeout = 0;
                con.Open();
                List<Dictionary<string, object>> dictresult = DataClass.Read((DbDataReader)com.ExecuteReader());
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

        public List<Dictionary<string, object>> getDealerFiltersOld(string searchString)
        {
            // string.Format puts "(" and ")" into the SQL as literals, so Name reads as
            // distributor followed by ErpCode in parentheses. Grouping by all three columns
            // returns each distributor, id and code combination once.
            string query = string.Format("select p.DistributorId as ID,Distributor + '{0}'+ErpCode+'{1}'  as Name from dbo.PDistributor p where distributor like '%'+@SearchString+'%' GROUP BY DISTRIBUTOR,DISTRIBUTORID,ERPCODE ORDER BY DISTRIBUTOR", "(", ")");

            try
            {
                connection();
                SqlCommand com = new SqlCommand(query, con);
                // A null search becomes "", so the pattern is '%%' and every distributor with a
                // non-null name matches.
                com.Parameters.AddWithValue("@SearchString", searchString ?? "");
                con.Open();
                List<Dictionary<string, object>> dictresult = DataClass.Read((DbDataReader)com.ExecuteReader());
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

        

        public List<Dictionary<string, object>> getDealerFilters(string searchString, string strMenuType, string fids, string rids)
        {
            try
            {
                LoginRepository lr = new LoginRepository();
                connection();
                SqlCommand com = new SqlCommand("pr_JALTELIOPortal_GetAutoCompleteDealers", con);
                com.Parameters.AddWithValue("@UserId", lr.getUserId());
                com.Parameters.AddWithValue("@SearchString", searchString);
                com.Parameters.AddWithValue("@RegionId", rids);
                com.Parameters.AddWithValue("@FranchiseId", fids);
                com.CommandType = System.Data.CommandType.StoredProcedure;
                com.CommandTimeout = 0;
                con.Open();
                List<Dictionary<string, object>> dictresult = DataClass.Read((DbDataReader)com.ExecuteReader());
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

        public List<Dictionary<string, object>> getItemFilters(string searchString, string franchiseIds, string majorIds, string minorIds)
        {
            try
            {
                LoginRepository lr = new LoginRepository();
                connection();
                SqlCommand com = new SqlCommand();
                com.Connection = con;
                // Matches items whose "alias(item)" text contains the search string; each
                // non-empty id list below adds an AND ... IN clause whose values are bound as
                // separate parameters.
                string strSqlCmd = "select Itemid as Id,itemalias+'('+item+')' as Name from Pitem " +
                    "where itemalias+'('+item+')' like '%'+@SearchString+'%'";
                if (!string.IsNullOrEmpty(franchiseIds))
                {
                    strSqlCmd += " and divisionid in(" + AddInParameters(com, "FranchiseId", franchiseIds) + ")";
                }
                if (!string.IsNullOrEmpty(majorIds))
                {
                    strSqlCmd += " and MAJORID in (" + AddInParameters(com, "MajorId", majorIds) + ")";
                }
                if (!string.IsNullOrEmpty(minorIds))
                {
                    strSqlCmd += " and MINORID in (" + AddInParameters(com, "MinorId", minorIds) + ")";
                }

                // Parameters added by AddInParameters before this point stay on the command,
                // because they are bound at execution, not when CommandText is set.
                com.CommandText = strSqlCmd;
                com.Parameters.AddWithValue("@SearchString", searchString ?? "");
                com.CommandType = System.Data.CommandType.Text;
                com.CommandTimeout = 0;
                con.Open();
                List<Dictionary<string, object>> dictresult = DataClass.Read((DbDataReader)com.ExecuteReader());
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



        public List<Dictionary<string, object>> getDealerDetails(string code)
        {
            // Only a non-empty code is trimmed; null is passed on to the parameter unchanged.
            if (!string.IsNullOrEmpty(code))
                code = code.Trim();
            try
            {
                LoginRepository lr = new LoginRepository();
                connection();
                SqlCommand com = new SqlCommand("pr_GetDealerInfoDetails", con);
                com.Parameters.AddWithValue("@Code", code);
                com.CommandType = System.Data.CommandType.StoredProcedure;
                com.CommandTimeout = 0;
                con.Open();
                List<Dictionary<string, object>> dictresult = DataClass.Read((DbDataReader)com.ExecuteReader());
                return dictresult;
            }
            catch (Exception ex)
            {
                // Logs the method name and message before rethrowing, which only this method in
                // the class does.
                GenClass.WriteToLog("DealerRepository(): getDealerDetails() " + ex.Message);

                throw ex;
            }
            finally
            {
                con.Close();
            }
        }

        /// <summary>
        /// Returns a DataTable rather than dictionaries, with columns Id and Name from uommaster.
        /// </summary>
        public DataTable getUOMList()
        {
            DataTable todt = new DataTable();
            try
            {
                LoginRepository lr = new LoginRepository();
                this.connection();
                string query = "Select Id,uomdescription as Name from uommaster";

                var com = new SqlCommand(query, con);
                con.Open();
                var da = new SqlDataAdapter(com);
                com.CommandType = CommandType.Text;
                com.CommandTimeout = 0;
                // Fill uses the connection opened above and leaves it open, so the finally block
                // is what closes it.
                da.Fill(todt);
                return todt;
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

        /// <summary>
        /// Calls prDumpReport over ODBC with the connection string from the "ConnectionString" app
        /// setting, not the "ConString" entry used elsewhere, passing every argument positionally
        /// inside one SQL string.
        /// </summary>
        public List<Dictionary<string, object>> getDumpReport(String salesPurchase, String dealerId, String franchiseId, string regionId,
           string fromDate, String todate, String uomId, String itemClassification, bool incluseTransfer, bool salesAdditionalDetails, string invoiceNumber)
        {
            System.Data.DataTable resultTable = new DataTable();
            string recievedDealerIds = "";
            string recievedfranchiseIds = "";

            List<Dictionary<string, object>> dictresult = new List<Dictionary<string, object>>();
            System.Data.Odbc.OdbcConnection odbcCon = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            char[] delimiter = new char[] { ',' };
            if (!string.IsNullOrEmpty(dealerId))
            {
                string[] arrDealerIds = dealerId.Split(delimiter);
                foreach (string s in arrDealerIds)
                {

                    // Each dealer id is wrapped in double quotes with a trailing comma; "5,9"
                    // becomes "5","9", and the final comma is cut off below.
                    recievedDealerIds = recievedDealerIds + "\"" + s + "\"" + ",";
                }
            }
            if (!string.IsNullOrEmpty(recievedDealerIds))
            {
                recievedDealerIds = recievedDealerIds.Substring(0, recievedDealerIds.Length - 1);
            }
            if (!string.IsNullOrEmpty(franchiseId))
            {
                string[] arrfranchiseIds = franchiseId.Split(delimiter);
                foreach (string s in arrfranchiseIds)
                {
                    recievedfranchiseIds = recievedfranchiseIds + "\"" + s + "\"" + ",";
                }
            }
            if (!string.IsNullOrEmpty(recievedfranchiseIds))
            {
                recievedfranchiseIds = recievedfranchiseIds.Substring(0, recievedfranchiseIds.Length - 1);
            }
            // SET QUOTED_IDENTIFIER OFF makes SQL Server read the double-quoted dealer ids as
            // string literals. Text arguments are escaped and single-quoted; booleans become
            // "True" or "False", and the arguments after the item classification must keep this
            // order to line up with the procedure's parameters.
            string query = "SET QUOTED_IDENTIFIER OFF EXEC prDumpReport '" + SessionManager.ID +
                 "','" + EscapeSql(salesPurchase) + "','" + EscapeSql(recievedDealerIds) + "','" + EscapeSql(franchiseId) + "','" + EscapeSql(fromDate) + "','" + EscapeSql(todate) + "','" + EscapeSql(uomId) + "','" + EscapeSql(itemClassification) + "','true','true" +
                 "','" + incluseTransfer.ToString() + "','" + "" + "','" + salesAdditionalDetails.ToString() + "','" + EscapeSql(invoiceNumber) + "','" + EscapeSql(regionId) + "'";
            DataSet resultDataSet = new DataSet();
            System.Data.Odbc.OdbcDataAdapter odbcAdapter = new System.Data.Odbc.OdbcDataAdapter(query, odbcCon);
            // A timeout of 0 lets the report run with no time limit.
            odbcAdapter.SelectCommand.CommandTimeout = 0;
            try
            {
                odbcCon.Open();
                // The adapter is used only for its SelectCommand; rows are read straight from the
                // reader, and with no catch any error propagates after finally closes the ODBC
                // connection.
                var reader = odbcAdapter.SelectCommand.ExecuteReader();
                dictresult = DataClass.Read((DbDataReader)reader);
                reader.Close();
                return dictresult;
            }
            finally
            {
                odbcCon.Close();
            }
        }




        public List<Dictionary<string, object>> getExceptionReport(String dealerId,
            String franchiseId, string regionId, String majorIds, String minorIds, string transactionfromDate, String transactionToDate, string uploadfromDate, string uploadToDate,
            string customerSegmentId, bool includeTransfer)
        {
            // Null dates are sent as "", and a customer segment of "0" is sent as "", so the
            // procedure sees "0" and "no segment" the same way.
            if (transactionfromDate == null) transactionfromDate = "";
            if (transactionToDate == null) transactionToDate = "";
            if (uploadfromDate == null) uploadfromDate = "";
            if (uploadToDate == null) uploadToDate = "";
            if (customerSegmentId == "0") customerSegmentId = "";

            connection();
            // Each name/value pair in the initializer is added through the parameter collection's
            // Add(name, value) overload, so values are typed from their .NET type as with
            // AddWithValue.
            SqlCommand cmd = new SqlCommand("prJALTELIOExceptionReport", con)
            {
                Parameters = {
                        {"@UserId", SessionManager.ID},
                        {"@DivisionId", franchiseId},
                        {"@RegionId", regionId},
                        {"@DistributorId", dealerId},
                        {"@MajorId", majorIds },
                        {"@MinorId", minorIds},
                        {"@TransactionFromDate", transactionfromDate},
                        {"@TransactionToDate", transactionToDate},
                        {"@UploadFromDate", uploadfromDate},
                        {"@UploadToDate", uploadToDate},
                        {"@CustomerSegmentId", customerSegmentId },
                        {"@IncludeTransfer", includeTransfer},
                    }
            };
            cmd.Parameters.AddWithValue("@SaleDistDiv", SessionManager.TypeSalesDistDivision);
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandTimeout = 0;
            try
            {
                // Only opening and executing are inside try, so the finally close covers them but
                // not building the command.
                con.Open();
                return DataClass.Read((DbDataReader)cmd.ExecuteReader());
            }
            finally
            {
                con.Close();
            }
        }
    }
}
