/*
 * Loads employee rows from SQL Server into EmpModel objects, either from the prGetEmployees
 * procedure, whole or one page at a time, or from SQL text the caller supplies, and can also
 * return rows as column-name dictionaries. Each method first calls connection() to put a new
 * SqlConnection in the shared con field, then fills a DataTable or reads directly. Mapping expects
 * Id, Name, City and Address columns, so any query passed to GetEmployees must return those four
 * names.
 */
using JALTELIO.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Web;



namespace JALTELIO.Repository
{
    public class EmpRepository
    {
        SqlConnection con;
        //To Handle connection related activities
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

        //To View all employees details
        public List<EmpModel> GetAllEmployees()
        {
            List<EmpModel> empList = new List<EmpModel>();

            try
            {
                this.connection();
                //Creating the Command
                SqlCommand com = new SqlCommand("prGetEmployees", con);
                com.CommandType = System.Data.CommandType.StoredProcedure;
                // Only @TotalRecords is declared here, without a value or direction, and no page
                // number or size is sent.
                com.Parameters.Add("@TotalRecords", SqlDbType.Int);
                //Create the DataAdapter
                SqlDataAdapter da = new SqlDataAdapter(com);
                //Create DataTable to hold resultset.
                System.Data.DataTable dt = new System.Data.DataTable();
                con.Open();
                //Filling data to DataTable from DataAdapter
                da.Fill(dt);
                con.Close();
                //dt will contain the required resultset.
                //Converting DataRow to Model

                foreach (DataRow dr in dt.Rows)
                {
                    // Convert.ToInt32 throws when Id is NULL, while Convert.ToString turns NULL
                    // text columns into empty strings.
                    empList.Add(new EmpModel
                    {
                        Empid = Convert.ToInt32(dr["Id"]),
                        Name = Convert.ToString(dr["Name"]),
                        City = Convert.ToString(dr["City"]),
                        Address = Convert.ToString(dr["Address"])
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return empList;
        }

        /// <summary>
        /// Runs the caller's SQL text unchanged and maps each returned row through the same four
        /// columns as GetAllEmployees.
        /// </summary>
        public List<EmpModel> GetEmployees(string query)
        {
            var empList = new List<EmpModel>();
            try
            {
                //Creating the Command
                connection();

                SqlCommand com = new SqlCommand(query, con);

                //Create the DataAdapter
                SqlDataAdapter da = new SqlDataAdapter(com);

                //Create DataTable to hold resultset.
                System.Data.DataTable dt = new System.Data.DataTable();
                con.Open();
                //Filling data to DataTable from DataAdapter
                da.Fill(dt);

                //dt will contain the required resultset.
                //Converting DataRow to Model

                foreach (DataRow dr in dt.Rows)
                {
                    empList.Add(new EmpModel
                    {
                        Empid = Convert.ToInt32(dr["Id"]),
                        Name = Convert.ToString(dr["Name"]),
                        City = Convert.ToString(dr["City"]),
                        Address = Convert.ToString(dr["Address"])
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                con.Close();
            }
            return empList;
        }

        public List<EmpModel> GetPagedEmployees(int pageIndex, int pageSize, out int totalCount)
        {
            EmpModel model = new EmpModel();
            List<EmpModel> empList = new List<EmpModel>();
            try
            {
                connection();

                //Creating the Command
                SqlCommand com = new SqlCommand("prGetEmployees", con);
                com.CommandType = System.Data.CommandType.StoredProcedure;
                com.Parameters.AddWithValue("@PageNumber", pageIndex);
                com.Parameters.AddWithValue("@PageSize", pageSize);
                com.Parameters.Add("@TotalRecords", SqlDbType.Int);
                com.Parameters["@TotalRecords"].Direction = ParameterDirection.Output;
                //Create the DataAdapter
                SqlDataAdapter da = new SqlDataAdapter(com);

                //Create DataTable to hold resultset.
                System.Data.DataTable dt = new System.Data.DataTable();
                con.Open();
                //Filling data to DataTable from DataAdapter
                da.Fill(dt);
                con.Close();
                //dt will contain the required resultset.
                //Converting DataRow to Model

                foreach (DataRow dr in dt.Rows)
                {
                    empList.Add(new EmpModel
                    {
                        Empid = Convert.ToInt32(dr["Id"]),
                        Name = Convert.ToString(dr["Name"]),
                        City = Convert.ToString(dr["City"]),
                        Address = Convert.ToString(dr["Address"])
                    });
                }

                // Read only after Fill has finished, because SQL Server fills output parameter
                // values once the result set has been consumed and the reader closed.
                totalCount = Convert.ToInt32(com.Parameters["@TotalRecords"].Value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return empList;
        }

        /// <summary>
        /// Enumerating a DbDataReader yields one record per row, and TypeDescriptor exposes each
        /// column as a property, so every row becomes a dictionary from column name to value.
        /// Database NULLs stay as DBNull.Value, and a query returning two columns with the same
        /// name throws when the second is added.
        /// </summary>
        public List<Dictionary<string, object>> Read(DbDataReader reader)
        {
            var results = new List<Dictionary<string, object>>();
            
            foreach (var row in reader)
            {
                var eo = (IDictionary<string, object>)new ExpandoObject();
                foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(row))
                {
                    var obj = descriptor.GetValue(row);

                    eo.Add(descriptor.Name, obj);
                }
                // The expando is copied into a plain Dictionary so callers get a concrete type
                // rather than a dynamic object.
                results.Add(new Dictionary<string, object>(eo));
            }
            return results;
        }

        public List<Dictionary<string, object>> GetEmployeesReader(string query)
        {
            try
            {
                //Creating the Command
                connection();

                SqlCommand com = new SqlCommand(query, con);

                con.Open();
                var reader = com.ExecuteReader();
                // Read consumes every row before finally closes the connection, so the returned
                // list holds no link to the reader.
                return Read(reader);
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
