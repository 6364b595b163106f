using JALTELIO.Helper;
using JALTELIO.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using static JALTELIO.Helper.DataClass;

namespace JALTELIO.Repository
{
    public class CheckboxRepository
    {
        /// <summary>
        /// Shared by every method that talks to the database directly. connection() replaces it
        /// with a new, unopened SqlConnection at the start of each call, so a method only works on
        /// the connection its own call created while no other call on the same instance runs in
        /// between.
        /// </summary>
        SqlConnection con;
        //To Handle connection related activities
        private void connection()
        {
            // Reads the "ConString" entry of the connectionStrings configuration section. If that
            // entry is missing, the indexer returns null and ToString throws
            // NullReferenceException before any query runs.
            string constr = ConfigurationManager.ConnectionStrings["ConString"].ToString();
            // The new connection starts closed. Callers either open it themselves before executing
            // a reader, or let SqlDataAdapter.Fill open and close it around the read.
            con = new SqlConnection(constr);
        }

        public string strMenuType = "";

        /// <summary>
        /// Used only by getValue, which hands raw query text to DMLRepository.executeScalar instead
        /// of using the con field.
        /// </summary>
        DMLRepository dmlRepo = new DMLRepository();

        #region UserWiseFranchiseDealer
        public List<CheckBoxModel> GetFranchise(int pageNumber, int pageSize)
        {
            connection();
            List<CheckBoxModel> checkboxList = new List<CheckBoxModel>();
            SqlDataAdapter da = new SqlDataAdapter("prGetEmployees", con);
            DataTable dt = new DataTable();
            con.Open();
            da.Fill(dt);
            con.Close();
            foreach (DataRow dr in dt.Rows)
            {
                checkboxList.Add(new CheckBoxModel());
            }
            return checkboxList;
        }

        /// <summary>
        /// Returns one EmpModel per row of the Employee table, in whatever order the server returns
        /// them, since the query has no ORDER BY.
        /// </summary>
        public List<EmpModel> GetAllEmployees()
        {
            connection();
            List<EmpModel> empList = new List<EmpModel>();
            // The result must contain columns named Id, Name, City and Address, or the indexers in
            // the loop below throw ArgumentException.
            SqlDataAdapter da = new SqlDataAdapter("Select * from Employee", con);
            DataTable dt = new DataTable();
            // Opened explicitly, so Fill leaves the connection open and the Close after it is what
            // releases it.
            con.Open();
            da.Fill(dt);
            con.Close();
            // Convert.ToInt32 throws InvalidCastException on a NULL Id. Convert.ToString turns a
            // NULL Name, City or Address into an empty string instead.
            foreach (DataRow dr in dt.Rows)
            {
                empList.Add(new EmpModel()
                {
                    Empid = Convert.ToInt32(dr["Id"]),
                    Name = Convert.ToString(dr["Name"]),
                    City = Convert.ToString(dr["City"]),
                    Address = Convert.ToString(dr["Address"])
                });
            }
            return empList;
        }

        /// <summary>
        /// Runs prGetUserWiseDistributorDivision for userId and returns its first result set as a
        /// DataTable. No rows gives an empty table, not null.
        /// </summary>
        public DataTable setTypeSalesDistDivision(string userId)
        {
            DataTable dt = new DataTable();
            try
            {
                connection();
                using (SqlCommand cmd = new SqlCommand("prGetUserWiseDistributorDivision", con))
                {
                    // userId is passed as given. A null value (not DBNull.Value) leaves the
                    // parameter without a value, so the procedure's declared default is used, or
                    // SQL Server reports it as not supplied if there is none.
                    cmd.Parameters.AddWithValue("@userId", userId);
                    cmd.CommandType = CommandType.StoredProcedure;
                    using (SqlDataAdapter adap = new SqlDataAdapter())
                    {
                        // The connection is never opened in this method. Fill opens it, reads the
                        // rows and closes it again, because it found the connection closed.
                        adap.SelectCommand = cmd;
                        adap.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Lists the franchises visible to the logged-in user through pr_JALTELIOPortal_GetFilters,
        /// each as an unchecked CheckBoxModel. The strMenuType parameter hides the class field of
        /// the same name, so only the argument matters here.
        /// </summary>
        public List<CheckBoxModel> GetFranchise(string ids, string strMenuType)
        {
            List<CheckBoxModel> checkboxList = new List<CheckBoxModel>();
            try
            {
                connection();
                LoginRepository lsRepo = new LoginRepository();

                // The same procedure serves franchises, regions and dealers. Exactly one of
                // @IsFranchise, @IsRegion and @IsDealer is true per call, and the franchise level
                // needs no parent ids.
                SqlCommand cmd = new SqlCommand("pr_JALTELIOPortal_GetFilters", con);
                // The user id sent to the procedure comes from LoginRepository.getUserId() for the
                // current login, not from a method argument.
                cmd.Parameters.AddWithValue("@UserId", lsRepo.getUserId());
                cmd.Parameters.AddWithValue("@IsFranchise", true);
                cmd.Parameters.AddWithValue("@IsRegion", false);
                cmd.Parameters.AddWithValue("@IsDealer", false);
                // A null value (not DBNull.Value) is not sent, so the procedure's declared
                // defaults apply to @FIds and @RIds.
                cmd.Parameters.AddWithValue("@FIds", null);
                cmd.Parameters.AddWithValue("@RIds", null);
                // @Validated is only added for a non-empty menu type. "Dealer" sends false, and
                // any other value, including null, sends true. For example, strMenuType "Sales"
                // gives @Validated = 1, while "" omits the parameter so the procedure default
                // applies.
                if (strMenuType != "")
                {
                    if (strMenuType == "Dealer")
                    {
                        cmd.Parameters.AddWithValue("@Validated", false);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@Validated", true);
                    }
                }

                cmd.CommandType = CommandType.StoredProcedure;
                // A CommandTimeout of 0 lets this command run without a time limit; the dealer and
                // region calls keep the default of 30 seconds.
                cmd.CommandTimeout = 0;
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                // Opening before Fill means Fill leaves the connection open, and the explicit
                // Close after it releases the connection.
                con.Open();
                da.Fill(dt);
                con.Close();
                // Each result row must expose Id and Name columns. Items start unchecked, and
                // selections are applied later from session or form data.
                foreach (DataRow dr in dt.Rows)
                {
                    checkboxList.Add(new CheckBoxModel
                    {
                        Id = Convert.ToString(dr["Id"]),
                        Name = Convert.ToString(dr["Name"]),
                        Checked = false
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return checkboxList;
        }

        /// <summary>
        /// Dealer level of the same filter procedure. fids and rids narrow the dealers to the
        /// chosen franchises and regions, in the comma-separated form that getSelectedId builds.
        /// </summary>
        public List<CheckBoxModel> GetDealers(string fids, string rids, string strMenuType)
        {
            List<CheckBoxModel> dealerList = new List<CheckBoxModel>();
            try
            {
                connection();
                LoginRepository lsRepo = new LoginRepository();

                SqlCommand cmd = new SqlCommand("pr_JALTELIOPortal_GetFilters", con);
                cmd.Parameters.AddWithValue("@UserId", lsRepo.getUserId());
                cmd.Parameters.AddWithValue("@IsFranchise", false);
                cmd.Parameters.AddWithValue("@IsRegion", false);
                cmd.Parameters.AddWithValue("@IsDealer", true);
                // An empty string is sent as an empty value. A null fids or rids omits the
                // parameter and lets the procedure's default stand in, which the procedure may
                // handle differently from an empty string.
                cmd.Parameters.AddWithValue("@FIds", fids);
                cmd.Parameters.AddWithValue("@RIds", rids);
                // Same @Validated rule as GetFranchise: "Dealer" gives false, other non-empty or
                // null values give true, and "" leaves it out.
                if (strMenuType != "")
                {
                    if (strMenuType == "Dealer")
                    {
                        cmd.Parameters.AddWithValue("@Validated", false);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@Validated", true);
                    }
                }
                // No CommandTimeout is set, so the SqlCommand default of 30 seconds applies to the
                // dealer query.
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                da.Fill(dt);
                con.Close();
                // Rows become unchecked CheckBoxModel items with string Id and Name. A NULL in
                // either column turns into an empty string through Convert.ToString.
                foreach (DataRow dr in dt.Rows)
                {
                    dealerList.Add(new CheckBoxModel
                    {
                        Id = Convert.ToString(dr["Id"]),
                        Name = Convert.ToString(dr["Name"]),
                        Checked = false
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dealerList;
        }

        public List<CheckBoxModel> GetRegions(string ids)
        {
            List<CheckBoxModel> regionList = new List<CheckBoxModel>();
            try
            {
                connection();
                LoginRepository lsRepo = new LoginRepository();

                SqlCommand cmd = new SqlCommand("pr_JALTELIOPortal_GetFilters", con);
                cmd.Parameters.AddWithValue("@UserId", lsRepo.getUserId());
                cmd.Parameters.AddWithValue("@IsFranchise", false);
                cmd.Parameters.AddWithValue("@IsRegion", true);
                cmd.Parameters.AddWithValue("@IsDealer", false);
                // ids goes to @FIds unchanged, so a null ids also omits that parameter and an
                // empty string is sent as empty.
                cmd.Parameters.AddWithValue("@FIds", ids);
                cmd.Parameters.AddWithValue("@RIds", null);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                da.Fill(dt);
                // Fill ran on the connection opened just before it, so this Close is what returns
                // the connection after the read.
                con.Close();
                foreach (DataRow dr in dt.Rows)
                {
                    regionList.Add(new CheckBoxModel
                    {
                        Id = Convert.ToString(dr["Id"]),
                        Name = Convert.ToString(dr["Name"]),
                        Checked = false
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return regionList;

        }
        #endregion UserWiseFranchiseDealer

        #region MajorMinor
        /// <summary>
        /// Builds a text query over dbo.Pitem that returns the distinct active major groups,
        /// optionally limited to a set of division ids. Each row becomes an unchecked
        /// CheckBoxModel.
        /// </summary>
        public List<CheckBoxModel> GetMajor(string ids)
        {
            List<CheckBoxModel> majorList = new List<CheckBoxModel>();
            try
            {
                connection();
                LoginRepository lsRepo = new LoginRepository();

                SqlCommand cmd = new SqlCommand();
                // isnull(...,'')!='' drops rows whose MajorId or Major is NULL or empty, and
                // upper() makes every Name upper case.
                string GetMajor = "select MajorId as Id,upper(Major) as Name from dbo.Pitem where isactive='true' and isnull(MajorId,'')!='' and isnull(Major,'')!=''";
                // With a null or empty ids, no division filter is added and all active majors are
                // returned.
                if (!string.IsNullOrEmpty(ids))
                {
                    string divIds = "";
                    List<string> lstDivIds = new List<string>();
                    lstDivIds.AddRange(ids.Split(','));
                    int paramIndex = 0;
                    // Each id gets its own parameter, so the values never become part of the SQL
                    // text. For ids "4,7" the loop adds @divId0='4' and @divId1='7', and divIds
                    // becomes "@divId0,@divId1,".
                    foreach (string divId in lstDivIds)
                    {
                        string paramName = "@divId" + paramIndex++;
                        divIds += paramName + ",";
                        cmd.Parameters.AddWithValue(paramName, divId);
                    }
                    // Trimming the last comma turns that example into "@divId0,@divId1", so the
                    // clause reads " and DivisionId in (@divId0,@divId1)". An empty piece, as in
                    // "4,,7", still gets a parameter holding an empty string.
                    divIds = divIds.TrimEnd(',');
                    GetMajor += string.Format(" and DivisionId in ({0})", divIds);
                }
                // Grouping by MajorId and Major merges the many item rows that share a major.
                // MIN(Major) equals Major inside each group, so the list is sorted by major name.
                GetMajor += " GROUP BY MajorId,Major ORDER BY MIN(Major); ";
                cmd.CommandText = GetMajor;
                // The command has no CommandType set, so it runs as plain Text with the parameters
                // added in the loop.
                cmd.Connection = con;
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                da.Fill(dt);
                con.Close();
                foreach (DataRow dr in dt.Rows)
                {
                    majorList.Add(new CheckBoxModel
                    {
                        Id = Convert.ToString(dr["Id"]),
                        Name = Convert.ToString(dr["Name"]),
                        Checked = false
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return majorList;

        }

        /// <summary>
        /// Same pattern as GetMajor, but for minor groups, filtered by parent major ids instead of
        /// division ids.
        /// </summary>
        public List<CheckBoxModel> GetMinor(string ids)
        {
            List<CheckBoxModel> minorList = new List<CheckBoxModel>();
            try
            {
                connection();
                LoginRepository lsRepo = new LoginRepository();
                SqlCommand cmd = new SqlCommand();
                // Rows with a NULL or empty MinorId or Minor are dropped, and names come back
                // upper-cased as in the major query.
                string GetMinor = "select MinorId as Id,upper(Minor) as Name from dbo.Pitem where isactive='true' and isnull(MinorId,'')!='' and isnull(Minor,'')!=''";
                if (!string.IsNullOrEmpty(ids))
                {
                    string minorIds = "";
                    List<string> lstMinorIds = new List<string>();
                    lstMinorIds.AddRange(ids.Split(','));
                    int paramIndex = 0;
                    foreach (string minorId in lstMinorIds)
                    {
                        // Parameter names use the prefix @majorId because the values are major
                        // ids. For example, ids "3,8" yields " and MajorId in
                        // (@majorId0,@majorId1)".
                        string paramName = "@majorId" + paramIndex++;
                        minorIds += paramName + ",";
                        cmd.Parameters.AddWithValue(paramName, minorId);
                    }
                    minorIds = minorIds.TrimEnd(',');
                    GetMinor += string.Format(" and MajorId in ({0})", minorIds);
                }
                // Grouping by MinorId and Minor removes duplicates coming from many items, and the
                // ordering is by minor name.
                GetMinor += " GROUP BY MinorId,Minor ORDER BY MIN(Minor); ";
                cmd.CommandText = GetMinor;
                cmd.Connection = con;
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                da.Fill(dt);
                con.Close();
                foreach (DataRow dr in dt.Rows)
                {
                    minorList.Add(new CheckBoxModel
                    {
                        Id = Convert.ToString(dr["Id"]),
                        Name = Convert.ToString(dr["Name"]),
                        Checked = false
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return minorList;

        }
        #endregion MajorMinor

        #region UOM
        /// <summary>
        /// Returns every unit of measure as an Id/Name pair in a TransactionBankModel list. The
        /// table is read without a filter or ORDER BY.
        /// </summary>
        public List<TransactionBankModel> GetUOM()
        {
            List<TransactionBankModel> uomList = new List<TransactionBankModel>();
            try
            {
                connection();
                // Casting Id to varchar makes the Id column a string for Convert.ToString. In SQL
                // Server, CAST to varchar without a length uses a length of 30.
                SqlDataAdapter da = new SqlDataAdapter(new SqlCommand("Select cast(Id as varchar) as Id,uomdescription as Name from uommaster", con));
                DataTable dt = new DataTable();
                con.Open();
                da.Fill(dt);
                con.Close();
                foreach (DataRow dr in dt.Rows)
                {
                    uomList.Add(new TransactionBankModel
                    {
                        Id = Convert.ToString(dr["Id"]),
                        Name = Convert.ToString(dr["Name"])
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return uomList;
        }
        #endregion UOM

        #region GetInvoiceNumber
        /// <summary>
        /// Invoice suggestions from prGetInvoicesUserTypeWise for the logged-in user and one
        /// distributor, narrowed by searchString. The result is returned as one dictionary per row
        /// through DataClass.Read.
        /// </summary>
        public List<Dictionary<string, object>> getInvoiceNumber(string searchString, string dealerId, string userType, string userId)
        {
            try
            {
                LoginRepository lsRepo = new LoginRepository();

                connection();

                SqlCommand cmd = new SqlCommand("prGetInvoicesUserTypeWise", con);
                // The procedure gets the session user from LoginRepository.getUserId(). A null
                // dealerId or searchString leaves that parameter without a value.
                cmd.Parameters.AddWithValue("@UserId", lsRepo.getUserId());
                cmd.Parameters.AddWithValue("@DistributorId", dealerId);
                cmd.Parameters.AddWithValue("@searchString", searchString);
                cmd.CommandType = CommandType.StoredProcedure;
                // No time limit is set on this search, so a slow procedure keeps the request
                // waiting until it finishes.
                cmd.CommandTimeout = 0;
                // Opened explicitly because ExecuteReader, unlike Fill, needs an already open
                // connection.
                con.Open();
                // The returned list is complete before the finally block below closes the
                // connection underneath the reader.
                List<Dictionary<string, object>> rows = DataClass.Read(cmd.ExecuteReader());
                return rows;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after both the return and the rethrow, so the connection is closed whether
                // the procedure succeeds or throws.
                con.Close();
            }
        }
        #endregion

        #region getProductCode
        /// <summary>
        /// Distinct item aliases from PITEM that contain searchString anywhere, returned as Name
        /// entries for a suggestion list.
        /// </summary>
        public List<Dictionary<string, object>> getProductCode(string searchString, string dealerId, string userType, string userId)
        {
            try
            {
                string query = "select distinct ITEMALIAS as Name from PITEM where ITEMALIAS like @searchString";
                connection();
                con.Open();
                SqlCommand cmd = new SqlCommand(query, con) { CommandType = CommandType.Text, CommandTimeout = 0 };
                // searchString is wrapped in % on both sides: "AB" becomes "%AB%", and a null
                // search becomes "%%", which matches every non-NULL alias. Any % or _ the user
                // types act as LIKE wildcards.
                cmd.Parameters.AddWithValue("@searchString", "%" + searchString + "%");
                List<Dictionary<string, object>> rows = DataClass.Read(cmd.ExecuteReader());
                return rows;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the connection opened above once the rows have been read or an exception
                // has been rethrown.
                con.Close();
            }
        }
        #endregion

        #region getCustomerName
        /// <summary>
        /// Customer suggestions joined to their distributor. Rows match when Name contains
        /// searchString, optionally limited to one dealer and, for type "3" users, to the user's
        /// own distributor.
        /// </summary>
        public List<Dictionary<string, object>> getCustomerName(string searchString, string dealerId, string userType, string userId)
        {
            try
            {
                connection();
                con.Open();
                string DistributorId = "";
                string query = "";
                SqlCommand cmd = new SqlCommand() { Connection = con, CommandType = CommandType.Text, CommandTimeout = 0 };
                // Listing both tables with the distributorid condition in the WHERE clause makes
                // this an inner join between CUSTOMERLINK and Pdistributor. Id is taken from
                // targetid.
                query = "select distinct targetid as Id,Name from CUSTOMERLINK,Pdistributor where name like @searchString" + " and CUSTOMERLINK.distributorid=Pdistributor.distributorid";
                cmd.Parameters.AddWithValue("@searchString", "%" + searchString + "%");
                // A dealer filter is added only for a non-empty dealerId; null and "" both skip
                // it.
                if (!string.IsNullOrEmpty(dealerId))
                {
                    query = query + " and CUSTOMERLINK.distributorid = @dealerId";
                    cmd.Parameters.AddWithValue("@dealerId", dealerId);
                }
                // For user type "3" both filters can apply together and are combined with AND, so
                // a dealerId different from the user's own distributor returns no rows.
                if (userType == "3")
                {
                    // This lookup runs to completion on the same open connection before the main
                    // reader starts, so only one command is active on the connection at a time.
                    SqlCommand distCmd = new SqlCommand("select DistributorId from PDistributor where UserId = @userId", con) { CommandType = CommandType.Text, CommandTimeout = 0 };
                    distCmd.Parameters.AddWithValue("@userId", userId ?? string.Empty);
                    // ExecuteScalar returns the first column of the first row, or null when the
                    // user has no PDistributor row. In that case ToString throws
                    // NullReferenceException, and the catch rethrows it.
                    DistributorId = distCmd.ExecuteScalar().ToString();
                    query = query + " and CUSTOMERLINK.distributorid = @distributorId";
                    cmd.Parameters.AddWithValue("@distributorId", DistributorId);
                }
                // The text is assigned only after every optional clause is appended. Each
                // placeholder in it has its parameter added alongside, and parameters are only
                // added together with their clauses.
                cmd.CommandText = query;
                // The reader runs with the joined filters, and its rows are converted by
                // DataClass.Read before finally closes the connection.
                List<Dictionary<string, object>> rows = DataClass.Read(cmd.ExecuteReader());
                return rows;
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
        #endregion

        #region getDealerName
        /// <summary>
        /// Dealer suggestions matched on the "Name(ERPCode)" text shown to the user. Type "3" users
        /// see only their own distributor, and everyone else is limited to the distributors
        /// returned by fnGetDistributorOfUser for userId. If Distributor or ERPCode is
        /// NULL, the concatenation is NULL and the row never matches.
        /// </summary>
        public List<Dictionary<string, object>> getDealerName(string searchString, string userType, string userId)
        {
            try
            {
                connection();
                // One open connection serves both the optional distributor lookup and the main
                // search.
                con.Open();
                string DistributorId = "";
                SqlCommand cmd = new SqlCommand() { Connection = con, CommandType = CommandType.Text, CommandTimeout = 0 };
                // Name is the distributor name followed by the ERP code in parentheses. For
                // example, Distributor "Ace" with ERPCode "D12" shows as "Ace(D12)", and typing
                // "D12" finds it because the search runs against that whole text.
                string query = "select DistributorId as Id,Distributor+'('+ERPCode+')' as Name from pdistributor where " +
                    " Distributor+'('+ERPCode+')' like @searchString";
                cmd.Parameters.AddWithValue("@searchString", "%" + searchString + "%");
                if (userType == "3")
                {
                    SqlCommand distCmd = new SqlCommand("select DistributorId from PDistributor where UserId = @userId", con) { CommandType = CommandType.Text, CommandTimeout = 0 };
                    distCmd.Parameters.AddWithValue("@userId", userId ?? string.Empty);
                    // A type "3" user without a PDistributor row makes ExecuteScalar return null,
                    // and this ToString then throws.
                    DistributorId = distCmd.ExecuteScalar().ToString();
                    query = query + " and DistributorId = @distributorId";
                    cmd.Parameters.AddWithValue("@distributorId", DistributorId);
                }
                else
                {
                    // Every non-"3" user type, including null, takes this branch and is filtered
                    // through the table-valued function.
                    query += " and distributorid in (select DistributorId from fnGetDistributorOfUser(@userId)) ";
                    // A null userId is sent as an empty string, so @userId always has a value for
                    // the function call instead of being omitted.
                    cmd.Parameters.AddWithValue("@userId", userId ?? string.Empty);
                }
                // Only one of the two optional clauses is ever present, because the if/else above
                // picks exactly one.
                cmd.CommandText = query;
                List<Dictionary<string, object>> rows = DataClass.Read(cmd.ExecuteReader());
                return rows;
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
        #endregion

        #region getDealersForDealerInfo
        /// <summary>
        /// Returns all active distributors as unchecked CheckBoxModel items ordered by display
        /// name, or only the user's own distributor for type "3".
        /// </summary>
        public List<CheckBoxModel> getDealersForDealerInfo(string userType, string userId)
        {
            List<CheckBoxModel> checkboxList = new List<CheckBoxModel>();
            try
            {

                connection();
                con.Open();
                string DistributorId = "";
                LoginRepository lsRepo = new LoginRepository();
                SqlCommand cmd = new SqlCommand() { Connection = con, CommandType = CommandType.Text, CommandTimeout = 0 };
                // DISTINCT removes repeated id/name pairs. The display text has the same
                // name(ERPCode) form as getDealerName, and is NULL when either part is NULL.
                string query = "select distinct distributorid as Id,distributor+'('+ Erpcode+')' as Name from pdistributor  where isactive=1 ";
                if (userType == "3")
                {
                    SqlCommand distCmd = new SqlCommand("select DistributorId from PDistributor where UserId = @userId", con) { CommandType = CommandType.Text, CommandTimeout = 0 };
                    distCmd.Parameters.AddWithValue("@userId", userId ?? string.Empty);
                    // As in the other lookups, a type "3" user without a PDistributor row makes
                    // this ToString throw.
                    DistributorId = distCmd.ExecuteScalar().ToString();
                    query = query + " and DistributorId = @distributorId";
                    cmd.Parameters.AddWithValue("@distributorId", DistributorId);
                }
                // "name" sorts by the Name alias of the select list, i.e. the combined display
                // text, which DISTINCT requires to be among the selected columns.
                query += "  order by name";
                cmd.CommandText = query;
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                // The connection is already open, so Fill leaves it open and the finally block
                // closes it.
                da.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    checkboxList.Add(new CheckBoxModel()
                    {
                        Id = Convert.ToString(dr["Id"]),
                        Name = Convert.ToString(dr["Name"]),
                        Checked = false
                    });

                }
                return checkboxList;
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
        #endregion

        #region UserAllocation
        /// <summary>
        /// Collects the ids of checked items in the dealer, franchise and region lists into
        /// comma-separated strings. Any single quote in an id is doubled, the way SQL string
        /// literals escape it.
        /// </summary>
        public void getSelectedId(AllCheckModel model, out string franchiseIds, out string regionIds, out string dealerIds)
        {
            try
            {
                // The outs are assigned first, so each ends as an empty string when its list is
                // null or empty, or when nothing in it is checked.
                franchiseIds = string.Empty;
                regionIds = string.Empty;
                dealerIds = string.Empty;

                if (model.DealerList != null && model.DealerList.Count > 0)
                {
                    // Example: dealers {5, checked}, {9, unchecked} and {12, checked} give
                    // dealerIds "5,12". An id such as O'Brien would appear as O''Brien.
                    List<string> lstId = (from li in model.DealerList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    // string.Join over no ids yields an empty string, and string.Format with "{0}"
                    // returns the joined text unchanged.
                    dealerIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.FranchiseList != null && model.FranchiseList.Count > 0)
                {
                    List<string> lstId = (from li in model.FranchiseList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    franchiseIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.RegionList != null && model.RegionList.Count > 0)
                {
                    List<string> lstId = (from li in model.RegionList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    regionIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Major/minor counterpart of getSelectedId. It produces the checked major and minor ids as
        /// comma-separated strings with single quotes doubled.
        /// </summary>
        public void getSelectedIdMajorMinor(AllCheckModelMajorMinor model, out string majorIds, out string minorIds)
        {
            try
            {
                majorIds = string.Empty;
                minorIds = string.Empty;


                // A null or empty MajorList leaves majorIds as the empty string set above, as does
                // a list with nothing checked.
                if (model.MajorList != null && model.MajorList.Count > 0)
                {
                    List<string> lstId = (from li in model.MajorList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    majorIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.MinorList != null && model.MinorList.Count > 0)
                {
                    List<string> lstId = (from li in model.MinorList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    minorIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }

        /// <summary>
        /// Five-list version of getSelectedId over AllCheckModelDisplay. Each list is handled on
        /// its own, so an empty or null group does not affect the others.
        /// </summary>
        public void getAllSelectedIds(AllCheckModelDisplay model, out string franchiseIds, out string regionIds, out string dealerIds, out string majorIds, out string minorIds)
        {
            try
            {
                franchiseIds = string.Empty;
                regionIds = string.Empty;
                dealerIds = string.Empty;
                majorIds = string.Empty;
                minorIds = string.Empty;

                if (model.DealerList != null && model.DealerList.Count > 0)
                {
                    List<string> lstId = (from li in model.DealerList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    dealerIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.FranchiseList != null && model.FranchiseList.Count > 0)
                {
                    List<string> lstId = (from li in model.FranchiseList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    franchiseIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.RegionList != null && model.RegionList.Count > 0)
                {
                    List<string> lstId = (from li in model.RegionList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    regionIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }

                // Major and minor ids follow the same checked-only rule as the three groups above.
                if (model.MajorList != null && model.MajorList.Count > 0)
                {
                    List<string> lstId = (from li in model.MajorList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    majorIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.MinorList != null && model.MinorList.Count > 0)
                {
                    List<string> lstId = (from li in model.MinorList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    minorIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Like getSelectedId, but it ignores Checked and joins every id in each list. Lists
        /// {1,2,3} with only 2 checked give "1,2,3" here and "2" from getSelectedId.
        /// </summary>
        public void getAllId(AllCheckModel model, out string franchiseIds, out string regionIds, out string dealerIds)
        {
            try
            {
                franchiseIds = string.Empty;
                regionIds = string.Empty;
                dealerIds = string.Empty;
                // Every dealer in the list is included whatever its Checked value; single quotes
                // are still doubled.
                if (model.DealerList != null && model.DealerList.Count > 0)
                {
                    List<string> lstId = (from li in model.DealerList.Cast<CheckBoxModel>()
                                          select li.Id).ToList();
                    dealerIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.FranchiseList != null && model.FranchiseList.Count > 0)
                {
                    List<string> lstId = (from li in model.FranchiseList.Cast<CheckBoxModel>()
                                          select li.Id).ToList();
                    franchiseIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.RegionList != null && model.RegionList.Count > 0)
                {
                    List<string> lstId = (from li in model.RegionList.Cast<CheckBoxModel>()
                                          select li.Id).ToList();
                    regionIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Mixed rule: the franchise, region and dealer strings contain every id in their lists,
        /// while the major and minor strings contain only checked ids.
        /// </summary>
        public void getAllCheckedId(AllCheckModelDisplay model, out string franchiseIds, out string regionIds, out string dealerIds, out string majorIds, out string minorIds)
        {
            try
            {
                franchiseIds = string.Empty;
                regionIds = string.Empty;
                dealerIds = string.Empty;
                majorIds = string.Empty;
                minorIds = string.Empty;

                if (model.DealerList != null && model.DealerList.Count > 0)
                {
                    List<string> lstId = (from li in model.DealerList.Cast<CheckBoxModel>()
                                          select li.Id).ToList();
                    dealerIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.FranchiseList != null && model.FranchiseList.Count > 0)
                {
                    List<string> lstId = (from li in model.FranchiseList.Cast<CheckBoxModel>()
                                          select li.Id).ToList();
                    franchiseIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.RegionList != null && model.RegionList.Count > 0)
                {
                    List<string> lstId = (from li in model.RegionList.Cast<CheckBoxModel>()
                                          select li.Id).ToList();
                    regionIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }

                // From here the Checked filter applies again, so unchecked majors and minors are
                // left out. For example, majors {M1 checked, M2 not} give "M1".
                if (model.MajorList != null && model.MajorList.Count > 0)
                {
                    List<string> lstId = (from li in model.MajorList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    majorIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
                if (model.MinorList != null && model.MinorList.Count > 0)
                {
                    List<string> lstId = (from li in model.MinorList.Cast<CheckBoxModel>()
                                          where li.Checked.Equals(true)
                                          select li.Id).ToList();
                    minorIds = string.Format("{0}", string.Join(",", lstId.Select(i => i.Replace("'", "''")).ToArray()));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region SetSession
        /// <summary>
        /// Rebuilds the franchise, region and dealer checkbox lists from the dictionary stored in
        /// session under "SelectedValues". With no such entry, it returns a new AllCheckModel with
        /// its lists as the constructor leaves them.
        /// </summary>
        public AllCheckModel getCheckSessionModel()
        {
            AllCheckModel model = new AllCheckModel();
            if (HttpContext.Current.Session["SelectedValues"] != null)
            {
                model = new AllCheckModel();
                Dictionary<string, string> getValue1 = new Dictionary<string, string>();
                // The session value must be a Dictionary<string,string> holding every key read
                // below, which are exactly the nine keys setFormValues writes. A missing key
                // throws KeyNotFoundException, and another stored type throws
                // InvalidCastException.
                getValue1 = (Dictionary<string, string>)HttpContext.Current.Session["SelectedValues"];
                string franchiseIds = getValue1["hdf_franchise"];
                string regionIds = getValue1["hdf_region"];
                string dealerIds = getValue1["hdf_dealer"];
                string franchiseNames = getValue1["hdf_fName"];
                string regionsNames = getValue1["hdf_rName"];
                string dealersNames = getValue1["hdf_dName"];
                string franchise_chk = getValue1["franchise"];
                string regions_chk = getValue1["region"];
                string dealers_chk = getValue1["dealer"];
                List<CheckBoxModel> franchiseList = new List<CheckBoxModel>();
                List<CheckBoxModel> regionsList = new List<CheckBoxModel>();
                List<CheckBoxModel> dealersList = new List<CheckBoxModel>();
                List<string> hidfIds = new List<string>();
                List<string> hidrIds = new List<string>();
                List<string> hiddIds = new List<string>();
                List<string> hidfNames = new List<string>();
                List<string> hidrNames = new List<string>();
                List<string> hiddNames = new List<string>();
                List<string> idfchk = new List<string>();
                List<string> idrchk = new List<string>();
                List<string> iddchk = new List<string>();
                // Names are split only when ids exist, and each name is paired with the id at the
                // same position. The name string must therefore have at least as many
                // comma-separated entries as the id string, and a name containing a comma shifts
                // every later pairing.
                if (!string.IsNullOrEmpty(franchiseIds))
                {
                    hidfIds = franchiseIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(franchiseNames))
                    {
                        hidfNames = franchiseNames.Split(',').ToList();
                    }
                }
                if (!string.IsNullOrEmpty(regionIds))
                {
                    hidrIds = regionIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(regionsNames))
                    {
                        hidrNames = regionsNames.Split(',').ToList();
                    }
                }
                if (!string.IsNullOrEmpty(dealerIds))
                {
                    hiddIds = dealerIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(dealersNames))
                    {
                        hiddNames = dealersNames.Split(',').ToList();
                    }
                }
                if (hidfIds != null && hidfIds.Count > 0)
                {
                    // Reading hidfNames[i] throws ArgumentOutOfRangeException when fewer names
                    // than ids were stored, for example ids "1,2" with names "North".
                    for (int i = 0; i < hidfIds.Count; i++)
                    {
                        //get all checked franchise
                        franchiseList.Add(new CheckBoxModel
                        {
                            Id = hidfIds[i],
                            Name = hidfNames[i]
                        });
                    }
                }
                if (hidrIds != null && hidrIds.Count > 0)
                {
                    for (int i = 0; i < hidrIds.Count; i++)
                    {
                        //get all checked region
                        regionsList.Add(new CheckBoxModel
                        {
                            Id = hidrIds[i],
                            Name = hidrNames[i]
                        });
                    }
                }
                if (hiddIds != null && hiddIds.Count > 0)
                {
                    for (int i = 0; i < hiddIds.Count; i++)
                    {
                        //get all checked dealer
                        dealersList.Add(new CheckBoxModel
                        {
                            Id = hiddIds[i],
                            Name = hiddNames[i]
                        });
                    }
                }



                //get all checked ids for sessions
                if (!string.IsNullOrEmpty(franchise_chk))
                {
                    // A form posts several checkboxes with the same name as one comma-joined value
                    // such as "2,5", which is why the checked strings are split on commas.
                    idfchk = franchise_chk.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(regions_chk))
                {
                    idrchk = regions_chk.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(dealers_chk))
                {
                    iddchk = dealers_chk.Split(',').ToList();
                }


                //set model
                foreach (var item in franchiseList)
                {
                    // Matching is an exact comparison on whole ids, so a checked list "2" marks id
                    // "2" but not "12". Example: ids "1,2", names "North,South" and checked "2"
                    // give North unchecked and South checked.
                    if (idfchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                foreach (var item in regionsList)
                {
                    if (idrchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                foreach (var item in dealersList)
                {
                    if (iddchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                // The rebuilt lists replace the model's lists. Empty strings in session produce
                // empty lists, not null.
                model.FranchiseList = franchiseList;
                model.RegionList = regionsList;
                model.DealerList = dealersList;

            }
            return model;

        }

        /// <summary>
        /// Same rebuild as getCheckSessionModel for the "SelectedValues" entry, but it reads the
        /// hidden_* keys and the plural "regions"/"dealers" checked keys that setFormValue writes.
        /// A dictionary built by setFormValues lacks those keys, so the reads below would throw.
        /// </summary>
        public AllCheckModel getNewCheckSessionModel()
        {
            AllCheckModel model = new AllCheckModel();
            if (HttpContext.Current.Session["SelectedValues"] != null)
            {
                model = new AllCheckModel();
                Dictionary<string, string> getValue1 = new Dictionary<string, string>();
                getValue1 = (Dictionary<string, string>)HttpContext.Current.Session["SelectedValues"];
                string franchiseIds = getValue1["hidden_franchise"];
                string regionIds = getValue1["hidden_region"];
                string dealerIds = getValue1["hidden_dealer"];
                string franchiseNames = getValue1["hidden_fName"];
                string regionsNames = getValue1["hidden_rName"];
                string dealersNames = getValue1["hidden_dName"];
                string franchise_chk = getValue1["franchise"];
                // "regions" and "dealers" are plural here, while "franchise" is singular in both
                // key sets.
                string regions_chk = getValue1["regions"];
                string dealers_chk = getValue1["dealers"];
                List<CheckBoxModel> franchiseList = new List<CheckBoxModel>();
                List<CheckBoxModel> regionsList = new List<CheckBoxModel>();
                List<CheckBoxModel> dealersList = new List<CheckBoxModel>();
                List<string> hidfIds = new List<string>();
                List<string> hidrIds = new List<string>();
                List<string> hiddIds = new List<string>();
                List<string> hidfNames = new List<string>();
                List<string> hidrNames = new List<string>();
                List<string> hiddNames = new List<string>();
                List<string> idfchk = new List<string>();
                List<string> idrchk = new List<string>();
                List<string> iddchk = new List<string>();
                if (!string.IsNullOrEmpty(franchiseIds))
                {
                    hidfIds = franchiseIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(franchiseNames))
                    {
                        hidfNames = franchiseNames.Split(',').ToList();
                    }
                }
                if (!string.IsNullOrEmpty(regionIds))
                {
                    hidrIds = regionIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(regionsNames))
                    {
                        hidrNames = regionsNames.Split(',').ToList();
                    }
                }
                if (!string.IsNullOrEmpty(dealerIds))
                {
                    hiddIds = dealerIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(dealersNames))
                    {
                        hiddNames = dealersNames.Split(',').ToList();
                    }
                }
                if (hidfIds != null && hidfIds.Count > 0)
                {
                    // Ids and names pair by position exactly as in getCheckSessionModel. A shorter
                    // name list throws ArgumentOutOfRangeException at the first id without a name.
                    for (int i = 0; i < hidfIds.Count; i++)
                    {
                        //get all checked franchise
                        franchiseList.Add(new CheckBoxModel
                        {
                            Id = hidfIds[i],
                            Name = hidfNames[i]
                        });
                    }
                }
                if (hidrIds != null && hidrIds.Count > 0)
                {
                    for (int i = 0; i < hidrIds.Count; i++)
                    {
                        //get all checked region
                        regionsList.Add(new CheckBoxModel
                        {
                            Id = hidrIds[i],
                            Name = hidrNames[i]
                        });
                    }
                }
                if (hiddIds != null && hiddIds.Count > 0)
                {
                    for (int i = 0; i < hiddIds.Count; i++)
                    {
                        //get all checked dealer
                        dealersList.Add(new CheckBoxModel
                        {
                            Id = hiddIds[i],
                            Name = hiddNames[i]
                        });
                    }
                }



                //get all checked ids for sessions
                if (!string.IsNullOrEmpty(franchise_chk))
                {
                    idfchk = franchise_chk.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(regions_chk))
                {
                    idrchk = regions_chk.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(dealers_chk))
                {
                    iddchk = dealers_chk.Split(',').ToList();
                }


                //set model
                foreach (var item in franchiseList)
                {
                    // Items whose id is absent from the checked values keep CheckBoxModel's
                    // default Checked value.
                    if (idfchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                foreach (var item in regionsList)
                {
                    if (idrchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                foreach (var item in dealersList)
                {
                    if (iddchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                model.FranchiseList = franchiseList;
                model.RegionList = regionsList;
                model.DealerList = dealersList;

            }
            return model;

        }

        /// <summary>
        /// Rebuilds the major and minor checkbox lists from the "SelectedValuesMajorMinor" session
        /// entry. Its six keys are exactly those setFormValuesMajorMinor writes.
        /// </summary>
        public AllCheckModelMajorMinor getCheckSessionModelMajorMinor()
        {
            AllCheckModelMajorMinor model = new AllCheckModelMajorMinor();
            if (HttpContext.Current.Session["SelectedValuesMajorMinor"] != null)
            {
                model = new AllCheckModelMajorMinor();
                Dictionary<string, string> getValue1 = new Dictionary<string, string>();
                getValue1 = (Dictionary<string, string>)HttpContext.Current.Session["SelectedValuesMajorMinor"];
                string majorIds = getValue1["hdf_major"];
                string minorIds = getValue1["hdf_minor"];
                string majorNames = getValue1["hdf_majorName"];
                string minorNames = getValue1["hdf_minorName"];
                string major_chk = getValue1["major"];
                string minor_chk = getValue1["minor"];
                List<CheckBoxModel> majorList = new List<CheckBoxModel>();
                List<CheckBoxModel> minorList = new List<CheckBoxModel>();
                List<string> hidMajorIds = new List<string>();
                List<string> hidMinorIds = new List<string>();
                List<string> hidMajorNames = new List<string>();
                List<string> hidMinorNames = new List<string>();
                List<string> idmajorchk = new List<string>();
                List<string> idminorchk = new List<string>();
                // Major names are read only when major ids exist; the same holds for minors below.
                if (!string.IsNullOrEmpty(majorIds))
                {
                    hidMajorIds = majorIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(majorNames))
                    {
                        hidMajorNames = majorNames.Split(',').ToList();
                    }
                }
                if (!string.IsNullOrEmpty(minorIds))
                {
                    hidMinorIds = minorIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(minorNames))
                    {
                        hidMinorNames = minorNames.Split(',').ToList();
                    }
                }
                if (hidMajorIds != null && hidMajorIds.Count > 0)
                {
                    // Names pair with ids by position, so ids "M1,M2" with names "PIPES,FITTINGS"
                    // give M1=PIPES and M2=FITTINGS.
                    for (int i = 0; i < hidMajorIds.Count; i++)
                    {
                        //get all checked Major
                        majorList.Add(new CheckBoxModel
                        {
                            Id = hidMajorIds[i],
                            Name = hidMajorNames[i]
                        });
                    }
                }
                if (hidMinorIds != null && hidMinorIds.Count > 0)
                {
                    for (int i = 0; i < hidMinorIds.Count; i++)
                    {
                        //get all checked Minor
                        minorList.Add(new CheckBoxModel
                        {
                            Id = hidMinorIds[i],
                            Name = hidMinorNames[i]
                        });
                    }
                }

                //get all checked ids for sessions
                if (!string.IsNullOrEmpty(major_chk))
                {
                    idmajorchk = major_chk.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(minor_chk))
                {
                    idminorchk = minor_chk.Split(',').ToList();
                }
               


                //set model
                foreach (var item in majorList)
                {
                    // A major is marked checked only when its exact id appears among the posted
                    // major checkbox values.
                    if (idmajorchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                foreach (var item in minorList)
                {
                    if (idminorchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                model.MajorList = majorList;
                model.MinorList = minorList;

            }
            return model;

        }

        /// <summary>
        /// Five-group rebuild from "SelectedAllValues" using the hdf_* keys and singular checked
        /// keys that setAllFormValues writes. getCheckAllSessionModel reads the same session entry
        /// with the hidden_* key set instead.
        /// </summary>
        public AllCheckModelDisplay getAllCheckSessionModel()
        {
            AllCheckModelDisplay model = new AllCheckModelDisplay();
            if (HttpContext.Current.Session["SelectedAllValues"] != null)
            {
                model = new AllCheckModelDisplay();
                Dictionary<string, string> getAllValue9 = new Dictionary<string, string>();
                // All fifteen keys must be present, or the indexer throws KeyNotFoundException.
                getAllValue9 = (Dictionary<string, string>)HttpContext.Current.Session["SelectedAllValues"];
                string franchiseIds = getAllValue9["hdf_franchise"];
                string regionIds = getAllValue9["hdf_region"];
                string dealerIds = getAllValue9["hdf_dealer"];
                string majorIds = getAllValue9["hdf_major"];
                string minorIds = getAllValue9["hdf_minor"];
                string franchiseNames = getAllValue9["hdf_fName"];
                string regionsNames = getAllValue9["hdf_rName"];
                string dealersNames = getAllValue9["hdf_dName"];
                string majorNames = getAllValue9["hdf_majorName"];
                string minorNames = getAllValue9["hdf_minorName"];
                string franchise_chk = getAllValue9["franchise"];
                string regions_chk = getAllValue9["region"];
                string dealers_chk = getAllValue9["dealer"];
                string major_chk = getAllValue9["major"];
                string minor_chk = getAllValue9["minor"];
                List<CheckBoxModel> franchiseList = new List<CheckBoxModel>();
                List<CheckBoxModel> regionsList = new List<CheckBoxModel>();
                List<CheckBoxModel> dealersList = new List<CheckBoxModel>();
                List<CheckBoxModel> majorList = new List<CheckBoxModel>();
                List<CheckBoxModel> minorList = new List<CheckBoxModel>();
                List<string> hidfIds = new List<string>();
                List<string> hidrIds = new List<string>();
                List<string> hiddIds = new List<string>();
                List<string> hidMajorIds = new List<string>();
                List<string> hidMinorIds = new List<string>();
                List<string> hidfNames = new List<string>();
                List<string> hidrNames = new List<string>();
                List<string> hiddNames = new List<string>();
                List<string> hidMajorNames = new List<string>();
                List<string> hidMinorNames = new List<string>();
                List<string> idfchk = new List<string>();
                List<string> idrchk = new List<string>();
                List<string> iddchk = new List<string>();
                List<string> idmajorchk = new List<string>();
                List<string> idminorchk = new List<string>();
                if (!string.IsNullOrEmpty(franchiseIds))
                {
                    hidfIds = franchiseIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(franchiseNames))
                    {
                        hidfNames = franchiseNames.Split(',').ToList();
                    }
                }
                if (!string.IsNullOrEmpty(regionIds))
                {
                    hidrIds = regionIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(regionsNames))
                    {
                        hidrNames = regionsNames.Split(',').ToList();
                    }
                }
                if (!string.IsNullOrEmpty(dealerIds))
                {
                    hiddIds = dealerIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(dealersNames))
                    {
                        hiddNames = dealersNames.Split(',').ToList();
                    }
                }
                // Majors and minors use the same rule: names are split only when ids exist.
                if (!string.IsNullOrEmpty(majorIds))
                {
                    hidMajorIds = majorIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(majorNames))
                    {
                        hidMajorNames = majorNames.Split(',').ToList();
                    }
                }
                if (!string.IsNullOrEmpty(minorIds))
                {
                    hidMinorIds = minorIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(minorNames))
                    {
                        hidMinorNames = minorNames.Split(',').ToList();
                    }
                }
                // Each group pairs ids and names by position. A group with ids but fewer names
                // fails with ArgumentOutOfRangeException, which stops the whole rebuild.
                if (hidfIds != null && hidfIds.Count > 0)
                {
                    for (int i = 0; i < hidfIds.Count; i++)
                    {
                        //get all checked franchise
                        franchiseList.Add(new CheckBoxModel
                        {
                            Id = hidfIds[i],
                            Name = hidfNames[i]
                        });
                    }
                }
                if (hidrIds != null && hidrIds.Count > 0)
                {
                    for (int i = 0; i < hidrIds.Count; i++)
                    {
                        //get all checked region
                        regionsList.Add(new CheckBoxModel
                        {
                            Id = hidrIds[i],
                            Name = hidrNames[i]
                        });
                    }
                }
                if (hiddIds != null && hiddIds.Count > 0)
                {
                    for (int i = 0; i < hiddIds.Count; i++)
                    {
                        //get all checked dealer
                        dealersList.Add(new CheckBoxModel
                        {
                            Id = hiddIds[i],
                            Name = hiddNames[i]
                        });
                    }
                }
                if (hidMajorIds != null && hidMajorIds.Count > 0)
                {
                    for (int i = 0; i < hidMajorIds.Count; i++)
                    {
                        //get all checked Major
                        majorList.Add(new CheckBoxModel
                        {
                            Id = hidMajorIds[i],
                            Name = hidMajorNames[i]
                        });
                    }
                }
                if (hidMinorIds != null && hidMinorIds.Count > 0)
                {
                    for (int i = 0; i < hidMinorIds.Count; i++)
                    {
                        //get all checked Minor
                        minorList.Add(new CheckBoxModel
                        {
                            Id = hidMinorIds[i],
                            Name = hidMinorNames[i]
                        });
                    }
                }

                //get all checked ids for sessions
                if (!string.IsNullOrEmpty(franchise_chk))
                {
                    idfchk = franchise_chk.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(regions_chk))
                {
                    idrchk = regions_chk.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(dealers_chk))
                {
                    iddchk = dealers_chk.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(major_chk))
                {
                    idmajorchk = major_chk.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(minor_chk))
                {
                    idminorchk = minor_chk.Split(',').ToList();
                }


                //set model
                foreach (var item in franchiseList)
                {
                    if (idfchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                foreach (var item in regionsList)
                {
                    if (idrchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                foreach (var item in dealersList)
                {
                    if (iddchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                // Majors and minors are marked exactly like the other groups, by an exact id match
                // in their own checked lists.
                foreach (var item in majorList)
                {
                    if (idmajorchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                foreach (var item in minorList)
                {
                    if (idminorchk.Contains(item.Id))
                    {
                        item.Checked = true;
                    }
                }
                // All five lists are replaced together, and only after every group has been parsed
                // and marked.
                model.FranchiseList = franchiseList;
                model.RegionList = regionsList;
                model.DealerList = dealersList;
                model.MajorList = majorList;
                model.MinorList = minorList;

            }
            return model;

        }

        /// <summary>
        /// Gives the same kind of result as getAllCheckSessionModel, but for the hidden_* keys and
        /// the plural checked keys ("regions", "dealers", "majors", "minors") written by
        /// setAllFormValue. The per-group work is delegated to buildCheckBoxList.
        /// </summary>
        public AllCheckModelDisplay getCheckAllSessionModel()
        {
            AllCheckModelDisplay model = new AllCheckModelDisplay();
            if (HttpContext.Current.Session["SelectedAllValues"] != null)
            {
                // The cast throws InvalidCastException if the session holds another type, and each
                // indexer read below throws KeyNotFoundException if its key is absent.
                Dictionary<string, string> sessionValues = (Dictionary<string, string>)HttpContext.Current.Session["SelectedAllValues"];
                string franchiseIds = sessionValues["hidden_franchise"];
                string regionIds = sessionValues["hidden_region"];
                string dealerIds = sessionValues["hidden_dealer"];
                string majorIds = sessionValues["hidden_major"];
                string minorIds = sessionValues["hidden_minor"];
                string franchiseNames = sessionValues["hidden_fName"];
                string regionsNames = sessionValues["hidden_rName"];
                string dealersNames = sessionValues["hidden_dName"];
                string majorNames = sessionValues["hidden_majorName"];
                string minorNames = sessionValues["hidden_minorName"];
                string franchise_chk = sessionValues["franchise"];
                string regions_chk = sessionValues["regions"];
                string dealers_chk = sessionValues["dealers"];
                string major_chk = sessionValues["majors"];
                string minor_chk = sessionValues["minors"];

                List<string> idList = new List<string>();
                List<string> nameList = new List<string>();

                //get all franchise, region, dealer, major and minor entries
                List<CheckBoxModel> franchiseList = buildCheckBoxList(franchiseIds, franchiseNames, franchise_chk);
                // The groups are built one after another. An error in any group's data stops the
                // method before the model receives any list.
                List<CheckBoxModel> regionsList = buildCheckBoxList(regionIds, regionsNames, regions_chk);
                List<CheckBoxModel> dealersList = buildCheckBoxList(dealerIds, dealersNames, dealers_chk);
                List<CheckBoxModel> majorList = buildCheckBoxList(majorIds, majorNames, major_chk);
                List<CheckBoxModel> minorList = buildCheckBoxList(minorIds, minorNames, minor_chk);

                //set model
                model.FranchiseList = franchiseList;
                model.RegionList = regionsList;
                model.DealerList = dealersList;
                model.MajorList = majorList;
                model.MinorList = minorList;
            }
            return model;
        }

        /// <summary>
        /// Builds one checkbox group from three comma-separated strings: ids, names at the same
        /// positions, and checked ids. Example: ids "1,2,3", names "A,B,C" and checked "3,1" give A
        /// checked, B not, C checked; the order of the checked list does not matter.
        /// </summary>
        private List<CheckBoxModel> buildCheckBoxList(string ids, string names, string checkedIds)
        {
            List<CheckBoxModel> list = new List<CheckBoxModel>();
            List<string> idList = new List<string>();
            List<string> nameList = new List<string>();
            List<string> checkedList = new List<string>();
            // A null or empty ids yields an empty list, and names is then ignored.
            if (!string.IsNullOrEmpty(ids))
            {
                idList = ids.Split(',').ToList();
                if (!string.IsNullOrEmpty(names))
                {
                    nameList = names.Split(',').ToList();
                }
            }
            // nameList[i] throws ArgumentOutOfRangeException when names is empty or shorter than
            // ids, e.g. ids "1,2" with names "A". Extra names are ignored.
            for (int i = 0; i < idList.Count; i++)
            {
                list.Add(new CheckBoxModel
                {
                    Id = idList[i],
                    Name = nameList[i]
                });
            }
            // A null or empty checkedIds leaves every item at CheckBoxModel's default Checked
            // value.
            if (!string.IsNullOrEmpty(checkedIds))
            {
                checkedList = checkedIds.Split(',').ToList();
            }
            foreach (var item in list)
            {
                // List.Contains compares whole strings, so "1" does not match "10", and " 1" with
                // a space does not match "1".
                if (checkedList.Contains(item.Id))
                {
                    item.Checked = true;
                }
            }
            return list;
        }
        #endregion

        #region SetFormValues
        /// <summary>
        /// Copies the six major/minor form fields into a dictionary whose keys equal the field
        /// names. These are the keys getCheckSessionModelMajorMinor and
        /// checkForAllSelectioMajorMinor read. A missing form field becomes a null value under its
        /// key, not a missing key.
        /// </summary>
        public Dictionary<string, string> setFormValuesMajorMinor(FormCollection form)
        {
            var majorIds = form["hdf_major"];
            var minorIds = form["hdf_minor"];
            var majorNames = form["hdf_majorName"];
            var minorNames = form["hdf_minorName"];
            // Checkbox fields posted under one name arrive comma-joined, such as "3,7", which is
            // the format the session readers split.
            var major = form["major"];
            var minor = form["minor"];
            return new Dictionary<string, string>()
            {
                { "hdf_major", majorIds },
                { "hdf_minor", minorIds },
                { "hdf_majorName", majorNames },
                { "hdf_minorName", minorNames },
                { "major", major },
                { "minor", minor }

            };
        }

        /// <summary>
        /// Collects the nine hdf_* and singular-name fields. The key set matches
        /// getCheckSessionModel and the three-out checkForAllSelection.
        /// </summary>
        public Dictionary<string, string> setFormValues(FormCollection form)
        {
            var franchiseIds = form["hdf_franchise"];
            var regionIds = form["hdf_region"];
            var dealerIds = form["hdf_dealer"];
            var franchiseNames = form["hdf_fName"];
            var regionsNames = form["hdf_rName"];
            var dealersNames = form["hdf_dName"];
            var franchise = form["franchise"];
            var regions = form["region"];
            var dealers = form["dealer"];
            // Every key is always written, even when its form field was absent, so the readers'
            // indexers find all nine keys with possibly null values.
            return new Dictionary<string, string>()
            {
                { "hdf_franchise", franchiseIds },
                { "hdf_region", regionIds },
                { "hdf_dealer", dealerIds },
                { "hdf_fName", franchiseNames },
                { "hdf_rName", regionsNames },
                { "hdf_dName", dealersNames },
                  { "franchise", franchise },
                { "region", regions },
                { "dealer", dealers },

            };
        }

        /// <summary>
        /// Collects the hidden_* fields with plural "regions" and "dealers", matching
        /// getNewCheckSessionModel and checkForAllSelectionNew. The hdf_* readers cannot read this
        /// dictionary, because their keys are absent.
        /// </summary>
        public Dictionary<string, string> setFormValue(FormCollection form)
        {
            var franchiseIds = form["hidden_franchise"];
            var regionIds = form["hidden_region"];
            var dealerIds = form["hidden_dealer"];
            var franchiseNames = form["hidden_fName"];
            var regionsNames = form["hidden_rName"];
            var dealersNames = form["hidden_dName"];
            var franchise = form["franchise"];
            var regions = form["regions"];
            var dealers = form["dealers"];
            return new Dictionary<string, string>()
            {
                { "hidden_franchise", franchiseIds },
                { "hidden_region", regionIds },
                { "hidden_dealer", dealerIds },
                { "hidden_fName", franchiseNames },
                { "hidden_rName", regionsNames },
                { "hidden_dName", dealersNames },
                  { "franchise", franchise },
                { "regions", regions },
                { "dealers", dealers },

            };
        }

        /// <summary>
        /// Collects the fifteen hidden_* and plural keys, the set read by getCheckAllSessionModel,
        /// the five-out checkForAllSelection and checkForSelectionNew.
        /// </summary>
        public Dictionary<string, string> setAllFormValue(FormCollection form)
        {
            var franchiseIds = form["hidden_franchise"];
            var regionIds = form["hidden_region"];
            var dealerIds = form["hidden_dealer"];
            var majorIds = form["hidden_major"];
            var minorIds = form["hidden_minor"];
            var franchiseNames = form["hidden_fName"];
            var regionsNames = form["hidden_rName"];
            var dealersNames = form["hidden_dName"];
            var majorNames = form["hidden_majorName"];
            var minorNames = form["hidden_minorName"];
            var franchise = form["franchise"];
            var regions = form["regions"];
            var dealers = form["dealers"];
            var majors = form["majors"];
            var minors = form["minors"];
            return new Dictionary<string, string>()
            {
                { "hidden_franchise", franchiseIds },
                { "hidden_region", regionIds },
                { "hidden_dealer", dealerIds },
                { "hidden_major", majorIds },
                { "hidden_minor", minorIds },
                { "hidden_fName", franchiseNames },
                { "hidden_rName", regionsNames },
                { "hidden_dName", dealersNames },
                { "hidden_majorName", majorNames },
                { "hidden_minorName", minorNames },
                { "franchise", franchise },
                { "regions", regions },
                { "dealers", dealers },
                { "majors", majors },
                { "minors", minors }

            };
        }

        /// <summary>
        /// Collects the fifteen hdf_* and singular keys, the set read by getAllCheckSessionModel
        /// and checkForSelection.
        /// </summary>
        public Dictionary<string, string> setAllFormValues(FormCollection form)
        {
            var franchiseIds = form["hdf_franchise"];
            var regionIds = form["hdf_region"];
            var dealerIds = form["hdf_dealer"];
            var majorIds = form["hdf_major"];
            var minorIds = form["hdf_minor"];
            var franchiseNames = form["hdf_fName"];
            var regionsNames = form["hdf_rName"];
            var dealersNames = form["hdf_dName"];
            var majorNames = form["hdf_majorName"];
            var minorNames = form["hdf_minorName"];
            var franchise = form["franchise"];
            var regions = form["region"];
            var dealers = form["dealer"];
            var majors = form["major"];
            var minors = form["minor"];
            return new Dictionary<string, string>()
            {
                { "hdf_franchise", franchiseIds },
                { "hdf_region", regionIds },
                { "hdf_dealer", dealerIds },
                { "hdf_major", majorIds },
                { "hdf_minor", minorIds },
                { "hdf_fName", franchiseNames },
                { "hdf_rName", regionsNames },
                { "hdf_dName", dealersNames },
                { "hdf_majorName", majorNames },
                { "hdf_minorName", minorNames },
                { "franchise", franchise },
                { "region", regions },
                { "dealer", dealers },
                { "major", majors },
                { "minor", minors }

            };
        }
        #endregion

        #region CheckAllSelection
        /// <summary>
        /// Reports which of the franchise, region and dealer checkbox values in the
        /// "SelectedValues" session entry include the id "0". All outs stay false when the entry is
        /// absent.
        /// </summary>
        public void checkForAllSelection(out bool isAllFranchise, out bool isAllRegion, out bool isAllDealer)
        {
            isAllFranchise = false;
            isAllRegion = false;
            isAllDealer = false;
            if (HttpContext.Current.Session["SelectedValues"] != null)
            {
                Dictionary<string, string> getAll = new Dictionary<string, string>();
                getAll = (Dictionary<string, string>)HttpContext.Current.Session["SelectedValues"];
                // Reads the singular checked keys written by setFormValues. A dictionary from
                // setFormValue has "regions" and "dealers" instead, so these reads would throw
                // KeyNotFoundException.
                string franchiseIds = getAll["franchise"];
                string regionIds = getAll["region"];
                string dealerIds = getAll["dealer"];

                List<string> idfIds = new List<string>();
                List<string> idrIds = new List<string>();
                List<string> idddIds = new List<string>();
                if (!string.IsNullOrEmpty(franchiseIds))
                {
                    idfIds = franchiseIds.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(regionIds))
                {
                    idrIds = regionIds.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(dealerIds))
                {
                    idddIds = dealerIds.Split(',').ToList();
                }

                // "0" must be a whole entry: "0,4" sets the flag and "10,4" does not. Other ids
                // listed next to "0" do not change the result.
                if (idrIds.Contains("0"))
                {
                    isAllRegion = true;
                }

                if (idfIds.Contains("0"))
                {
                    isAllFranchise = true;
                }

                if (idddIds.Contains("0"))
                {
                    isAllDealer = true;
                }
             
            }
        }

        /// <summary>
        /// Major/minor version of the "0" check. It reads "SelectedValuesMajorMinor" with the keys
        /// from setFormValuesMajorMinor and leaves both flags false when the entry is absent.
        /// </summary>
        public void checkForAllSelectioMajorMinor(out bool isAllMajor, out bool isAllMinor)
        {
            isAllMajor = false;
            isAllMinor = false;
            if (HttpContext.Current.Session["SelectedValuesMajorMinor"] != null)
            {
                Dictionary<string, string> getAll = new Dictionary<string, string>();
                getAll = (Dictionary<string, string>)HttpContext.Current.Session["SelectedValuesMajorMinor"];
                string majorIds = getAll["major"];
                string minorIds = getAll["minor"];

                List<string> idMajorIds = new List<string>();
                List<string> idMinorIds = new List<string>();
                if (!string.IsNullOrEmpty(majorIds))
                {
                    idMajorIds = majorIds.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(minorIds))
                {
                    idMinorIds = minorIds.Split(',').ToList();
                }
                // For example, major values "0,M3" give isAllMajor true, and empty minor values
                // leave isAllMinor false.
                if (idMajorIds.Contains("0"))
                {
                    isAllMajor = true;
                }
                if (idMinorIds.Contains("0"))
                {
                    isAllMinor = true;
                }
                
            }
        }

        /// <summary>
        /// Five-flag "0" check over "SelectedAllValues" using the singular keys that
        /// setAllFormValues writes.
        /// </summary>
        public void checkForSelection(out bool isAllFranchise, out bool isAllRegion, out bool isAllDealer, out bool isAllMajor, out bool isAllMinor)
        {
            isAllFranchise = false;
            isAllRegion = false;
            isAllDealer = false;
            isAllMajor = false;
            isAllMinor = false;
            if (HttpContext.Current.Session["SelectedAllValues"] != null)
            {
                Dictionary<string, string> getAllValue2 = new Dictionary<string, string>();
                getAllValue2 = (Dictionary<string, string>)HttpContext.Current.Session["SelectedAllValues"];
                string franchise = getAllValue2["franchise"];
                string region = getAllValue2["region"];
                string dealer = getAllValue2["dealer"];
                string major = getAllValue2["major"];
                string minor = getAllValue2["minor"];

                List<string> idfIds = new List<string>();
                List<string> idrIds = new List<string>();
                List<string> idddIds = new List<string>();
                List<string> idMajorIds = new List<string>();
                List<string> idMinorIds = new List<string>();
                if (!string.IsNullOrEmpty(franchise))
                {
                    idfIds = franchise.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(region))
                {
                    idrIds = region.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(dealer))
                {
                    idddIds = dealer.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(major))
                {
                    idMajorIds = major.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(minor))
                {
                    idMinorIds = minor.Split(',').ToList();
                }

                // Each flag depends only on its own group, so any combination of the five can be
                // true.
                if (idrIds.Contains("0"))
                {
                    isAllRegion = true;
                }

                if (idfIds.Contains("0"))
                {
                    isAllFranchise = true;
                }

                if (idddIds.Contains("0"))
                {
                    isAllDealer = true;
                }
                if (idMajorIds.Contains("0"))
                {
                    isAllMajor = true;
                }
                if (idMinorIds.Contains("0"))
                {
                    isAllMinor = true;
                }
            }
        }

        /// <summary>
        /// Overload with five outs that reads the plural keys written by setAllFormValue. The
        /// three-out overload reads a different session entry and key names.
        /// </summary>
        public void checkForAllSelection(out bool isAllFranchise, out bool isAllRegion, out bool isAllDealer, out bool isAllMajor, out bool isAllMinor)
        {
            isAllFranchise = false;
            isAllRegion = false;
            isAllDealer = false;
            isAllMajor = false;
            isAllMinor = false;
            if (HttpContext.Current.Session["SelectedAllValues"] != null)
            {
                Dictionary<string, string> getAllValue2 = new Dictionary<string, string>();
                getAllValue2 = (Dictionary<string, string>)HttpContext.Current.Session["SelectedAllValues"];
                string franchise = getAllValue2["franchise"];
                // Plural keys here; a dictionary saved by setAllFormValues has "region" instead
                // and makes this read throw.
                string region = getAllValue2["regions"];
                string dealer = getAllValue2["dealers"];
                string major = getAllValue2["majors"];
                string minor = getAllValue2["minors"];

                List<string> idfIds = new List<string>();
                List<string> idrIds = new List<string>();
                List<string> idddIds = new List<string>();
                List<string> idMajorIds = new List<string>();
                List<string> idMinorIds = new List<string>();
                if (!string.IsNullOrEmpty(franchise))
                {
                    idfIds = franchise.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(region))
                {
                    idrIds = region.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(dealer))
                {
                    idddIds = dealer.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(major))
                {
                    idMajorIds = major.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(minor))
                {
                    idMinorIds = minor.Split(',').ToList();
                }

                if (idrIds.Contains("0"))
                {
                    isAllRegion = true;
                }

                if (idfIds.Contains("0"))
                {
                    isAllFranchise = true;
                }

                if (idddIds.Contains("0"))
                {
                    isAllDealer = true;
                }

                if (idMajorIds.Contains("0"))
                {
                    isAllMajor = true;
                }
                if (idMinorIds.Contains("0"))
                {
                    isAllMinor = true;
                }
            }
        }

        /// <summary>
        /// Uses the same session entry, keys and checks as the five-out checkForAllSelection, so it
        /// gives identical flags for the same session data.
        /// </summary>
        public void checkForSelectionNew(out bool isAllFranchise, out bool isAllRegion, out bool isAllDealer, out bool isAllMajor, out bool isAllMinor)
        {
            isAllFranchise = false;
            isAllRegion = false;
            isAllDealer = false;
            isAllMajor = false;
            isAllMinor = false;
            if (HttpContext.Current.Session["SelectedAllValues"] != null)
            {
                Dictionary<string, string> getAllValue2 = new Dictionary<string, string>();
                getAllValue2 = (Dictionary<string, string>)HttpContext.Current.Session["SelectedAllValues"];
                string franchise = getAllValue2["franchise"];
                string region = getAllValue2["regions"];
                string dealer = getAllValue2["dealers"];
                string major = getAllValue2["majors"];
                string minor = getAllValue2["minors"];

                List<string> idfIds = new List<string>();
                List<string> idrIds = new List<string>();
                List<string> idddIds = new List<string>();
                List<string> idMajorIds = new List<string>();
                List<string> idMinorIds = new List<string>();
                if (!string.IsNullOrEmpty(franchise))
                {
                    idfIds = franchise.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(region))
                {
                    idrIds = region.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(dealer))
                {
                    idddIds = dealer.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(major))
                {
                    idMajorIds = major.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(minor))
                {
                    idMinorIds = minor.Split(',').ToList();
                }

                if (idrIds.Contains("0"))
                {
                    isAllRegion = true;
                }

                if (idfIds.Contains("0"))
                {
                    isAllFranchise = true;
                }

                if (idddIds.Contains("0"))
                {
                    isAllDealer = true;
                }
                if (idMajorIds.Contains("0"))
                {
                    isAllMajor = true;
                }
                if (idMinorIds.Contains("0"))
                {
                    isAllMinor = true;
                }
            }
        }

        /// <summary>
        /// Three-flag "0" check over "SelectedValues" with the plural keys from setFormValue,
        /// pairing with getNewCheckSessionModel.
        /// </summary>
        public void checkForAllSelectionNew(out bool isAllFranchise, out bool isAllRegion, out bool isAllDealer)
        {
            isAllFranchise = false;
            isAllRegion = false;
            isAllDealer = false;
            if (HttpContext.Current.Session["SelectedValues"] != null)
            {
                Dictionary<string, string> getAll = new Dictionary<string, string>();
                getAll = (Dictionary<string, string>)HttpContext.Current.Session["SelectedValues"];
                string franchiseIds = getAll["franchise"];
                string regionIds = getAll["regions"];
                string dealerIds = getAll["dealers"];

                List<string> idfIds = new List<string>();
                List<string> idrIds = new List<string>();
                List<string> idddIds = new List<string>();
                if (!string.IsNullOrEmpty(franchiseIds))
                {
                    idfIds = franchiseIds.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(regionIds))
                {
                    idrIds = regionIds.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(dealerIds))
                {
                    idddIds = dealerIds.Split(',').ToList();
                }

                if (idrIds.Contains("0"))
                {
                    isAllRegion = true;
                }

                if (idfIds.Contains("0"))
                {
                    isAllFranchise = true;
                }

                if (idddIds.Contains("0"))
                {
                    isAllDealer = true;
                }
            }
        }
        #endregion

        #region FilterValues
        /// <summary>
        /// Builds a single caption listing the chosen franchise, region and dealer names, with ALL
        /// for any group whose id string is null or empty. Traced example: fids "1" (North), empty
        /// rids and did "7" (Ace) give " Franchise : North, Regions : ALL, ,Dealers: Ace".
        /// </summary>
        public void getSelectedFiltersString(AllCheckModel model, string fids, string rids, string did, out string selectedFiltersWithId, out string selectedFilters)
        {
            selectedFilters = string.Empty;
            selectedFiltersWithId = string.Empty;
            string name = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(fids))
                {
                    // A non-empty fids with a null or empty FranchiseList adds nothing for
                    // franchises, not even the label.
                    if (model.FranchiseList != null && model.FranchiseList.Count > 0)
                    {
                        string[] idNameArr = fids.Split(',');
                        selectedFilters = selectedFilters + " Franchise : ";
                        foreach (var item in idNameArr)
                        {
                            // FirstOrDefault returns null for an id missing from the list, and
                            // reading Name then throws NullReferenceException, which the catch
                            // rethrows. Every id in fids must therefore exist in FranchiseList.
                            name = model.FranchiseList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedFilters = selectedFilters + string.Format("{0},", name);
                        }
                    }
                }
                else
                {
                    selectedFilters = selectedFilters + " Franchise : ALL,";
                }
                if (!string.IsNullOrEmpty(rids))
                {
                    if (model.RegionList != null && model.RegionList.Count > 0)
                    {
                        string[] idNameArr = rids.Split(',');
                        selectedFilters = selectedFilters + " Regions : ";
                        foreach (var item in idNameArr)
                        {
                            name = model.RegionList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedFilters = selectedFilters + string.Format("{0},", name);
                        }
                        // Removes the comma the loop leaves after the last region name.
                        selectedFilters = selectedFilters.TrimEnd(',');
                    }
                }
                else
                {
                    selectedFilters = selectedFilters + " Regions : ALL,";
                }
                if (!string.IsNullOrEmpty(did))
                {
                    if (model.DealerList != null && model.DealerList.Count > 0)
                    {
                        string[] idNameArr = did.Split(',');
                        selectedFilters = selectedFilters + " ,Dealers: ";
                        foreach (var item in idNameArr)
                        {
                            name = model.DealerList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedFilters = selectedFilters + string.Format("{0},", name);
                        }
                        // Removes the comma the loop leaves after the last dealer name, so the
                        // caption ends with that name.
                        selectedFilters = selectedFilters.TrimEnd(',');
                    }

                }
                else
                {
                    selectedFilters = selectedFilters + " Dealers : ALL";
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same lookups as getSelectedFiltersString, but each group's names are returned
        /// separately, every name followed by a comma. Empty id strings give "ALL," for franchises,
        /// "ALL, " for regions and "ALL " for dealers.
        /// </summary>
        public void getSelectedFilter(AllCheckModel model, string fids, string rids, string did, out string selectedFiltersWithId, out string selectedFranchise, out string selectedRegion, out string selectedDealers)
        {
            selectedFranchise = string.Empty;
            selectedRegion = string.Empty;
            selectedDealers = string.Empty;
            selectedFiltersWithId = string.Empty;
            string name = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(fids))
                {
                    if (model.FranchiseList != null && model.FranchiseList.Count > 0)
                    {
                        string[] idNameArr = fids.Split(',');
                        foreach (var item in idNameArr)
                        {
                            // Example: fids "2,1" with list entries 1=North and 2=South yields
                            // "South,North,". The order follows fids, not the list.
                            name = model.FranchiseList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedFranchise = selectedFranchise + string.Format("{0},", name);
                        }
                    }
                }
                else
                {
                    selectedFranchise = selectedFranchise + "ALL,";
                }
                if (!string.IsNullOrEmpty(rids))
                {
                    if (model.RegionList != null && model.RegionList.Count > 0)
                    {
                        string[] idNameArr = rids.Split(',');
                        foreach (var item in idNameArr)
                        {
                            // Each region id must exist in RegionList, or reading Name on the null
                            // result throws.
                            name = model.RegionList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedRegion = selectedRegion + string.Format("{0},", name);
                        }
                    }
                }
                else
                {
                    selectedRegion = selectedRegion + "ALL, ";
                }
                if (!string.IsNullOrEmpty(did))
                {
                    if (model.DealerList != null && model.DealerList.Count > 0)
                    {
                        string[] idNameArr = did.Split(',');
                        foreach (var item in idNameArr)
                        {
                            name = model.DealerList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedDealers = selectedDealers + string.Format("{0},", name);
                        }
                    }
                }
                else
                {
                    selectedDealers = selectedDealers + "ALL ";
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Caption for major and minor choices. Unlike the franchise captions, an empty id string
        /// adds nothing instead of ALL. Example: majorids "M1" named PIPES with empty minorids
        /// gives " SELECTED CATEGORY : PIPES".
        /// </summary>
        public void getSelectedFiltersStringMajorMinor(AllCheckModelMajorMinor model, string majorids, string minorids, out string selectedFiltersWithId, out string selectedFilters)
        {
            selectedFilters = string.Empty;
            selectedFiltersWithId = string.Empty;
            string name = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(majorids))
                {
                    if (model.MajorList != null && model.MajorList.Count > 0)
                    {
                        string[] idNameArr = majorids.Split(',');
                        selectedFilters = selectedFilters + " SELECTED CATEGORY : ";
                        foreach (var item in idNameArr)
                        {
                            name = model.MajorList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedFilters = selectedFilters + string.Format("{0},", name);
                        }
                        selectedFilters = selectedFilters.TrimEnd(',');
                    }
                }
                if (!string.IsNullOrEmpty(minorids))
                {
                    if (model.MinorList != null && model.MinorList.Count > 0)
                    {
                        string[] idNameArr = minorids.Split(',');
                        // When both groups are present, the sub-category label follows the trimmed
                        // category text directly, e.g. " SELECTED CATEGORY : PIPES SELECTED
                        // SUBCATEGORY : ELBOW".
                        selectedFilters = selectedFilters + " SELECTED SUBCATEGORY : ";
                        foreach (var item in idNameArr)
                        {
                            name = model.MinorList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedFilters = selectedFilters + string.Format("{0},", name);
                        }
                        selectedFilters = selectedFilters.TrimEnd(',');
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Five-group version that returns names per group, each followed by a comma, with "ALL, "
        /// for any group whose id string is null or empty. Each id must exist in its group's list,
        /// or the Name read on a null lookup throws.
        /// </summary>
        public void getSelectedFilterForAll(AllCheckModelDisplay model, string fids, string rids, string dids, string majorids, string minorids,
            out string selectedFranchise, out string selectedRegion, out string selectedDealers, out string selectedMajor, out string selectedMinor)
        {
            selectedFranchise = string.Empty;
            selectedRegion = string.Empty;
            selectedDealers = string.Empty;
            selectedMajor = string.Empty;
            selectedMinor = string.Empty;
            string name = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(fids))
                {
                    if (model.FranchiseList != null && model.FranchiseList.Count > 0)
                    {
                        string[] idNameArr = fids.Split(',');
                        foreach (var item in idNameArr)
                        {
                            name = model.FranchiseList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedFranchise = selectedFranchise + string.Format("{0},", name);
                        }
                    }
                }
                else
                {
                    selectedFranchise = selectedFranchise + "ALL, ";
                }
                if (!string.IsNullOrEmpty(rids))
                {
                    if (model.RegionList != null && model.RegionList.Count > 0)
                    {
                        string[] idNameArr = rids.Split(',');
                        foreach (var item in idNameArr)
                        {
                            name = model.RegionList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedRegion = selectedRegion + string.Format("{0},", name);
                        }
                    }
                }
                else
                {
                    selectedRegion = selectedRegion + "ALL, ";
                }
                if (!string.IsNullOrEmpty(dids))
                {
                    if (model.DealerList != null && model.DealerList.Count > 0)
                    {
                        string[] idNameArr = dids.Split(',');
                        foreach (var item in idNameArr)
                        {
                            name = model.DealerList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedDealers = selectedDealers + string.Format("{0},", name);
                        }
                    }
                }
                else
                {
                    selectedDealers = selectedDealers + "ALL, ";
                }
                if (!string.IsNullOrEmpty(majorids))
                {
                    if (model.MajorList != null && model.MajorList.Count > 0)
                    {
                        string[] idNameArr = majorids.Split(',');
                        foreach (var item in idNameArr)
                        {
                            // Example: majorids "M2,M1" with M1=PIPES and M2=VALVES gives
                            // selectedMajor "VALVES,PIPES,".
                            name = model.MajorList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedMajor = selectedMajor + string.Format("{0},", name);
                        }
                    }
                }
                else
                {
                    selectedMajor = selectedMajor + "ALL, ";
                }
                if (!string.IsNullOrEmpty(minorids))
                {
                    if (model.MinorList != null && model.MinorList.Count > 0)
                    {
                        string[] idNameArr = minorids.Split(',');
                        foreach (var item in idNameArr)
                        {
                            name = model.MinorList.FirstOrDefault(m => m.Id.Equals(item.ToString())).Name;
                            selectedMinor = selectedMinor + string.Format("{0},", name);
                        }
                    }
                }
                else
                {
                    selectedMinor = selectedMinor + "ALL, ";
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Passes the query text unchanged to DMLRepository.executeScalar and returns its string
        /// result. No connection held by this class is used.
        /// </summary>
        public string getValue(string query)
        {
            return dmlRepo.executeScalar(query);
        }
        #endregion FilterValues

        #region getJALTELIOAccountCode
        /// <summary>
        /// Returns the distinct ERP codes from pcustomer that contain searchString, as Name entries
        /// for a suggestion list.
        /// </summary>
        public List<Dictionary<string, object>> getJALTELIOAccountCode(string searchString, string userType, string userId)
        {
            try
            {
                connection();
                con.Open();
                string query = "";
                query = "select distinct ERPCode as Name from pcustomer where ERPCode like @searchString";
                SqlCommand cmd = new SqlCommand(query, con) { CommandType = CommandType.Text, CommandTimeout = 0 };
                // As in getProductCode, the search is wrapped in %, so "C0" matches "AC01", and a
                // null search matches every non-NULL code.
                cmd.Parameters.AddWithValue("@searchString", "%" + searchString + "%");
                List<Dictionary<string, object>> rows = DataClass.Read(cmd.ExecuteReader());
                return rows;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the connection opened at the start, after the rows are read or the
                // exception is rethrown.
                con.Close();
            }
        }
        #endregion
    }
}
