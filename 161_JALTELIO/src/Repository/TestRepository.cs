/*
 * Loads the State, District and City lists as unchecked CheckBoxModel entries, each filtered to
 * the rows under the given parent ids. The three public methods differ only in the table and
 * parent column they pass to getChildren, which builds one parameterised query per call.
 */
using JALTELIO.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace JALTELIO.Repository
{
    /// <summary>The cascading test lists: the states of countries, the districts of states, the cities of districts.</summary>
    public class TestRepository
    {
        private string constr = ConfigurationManager.ConnectionStrings["ConString"].ToString();

        /// <summary>Id and Name of the table's rows whose parent column is one of the comma-separated ids (all rows for none).</summary>
        private List<CheckBoxModel> getChildren(string table, string parentColumn, string ids)
        {
            List<CheckBoxModel> list = new List<CheckBoxModel>();
            // RemoveEmptyEntries drops empty items, so "3,,7" gives two ids. A null or empty
            // string gives none, which leaves the query unfiltered and returns every row.
            string[] parents = (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            using (SqlConnection con = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand("select Id, Name from " + table, con))
            {
                if (parents.Length > 0)
                {
                    // Only the ids go in as parameters; the table and column names come from the
                    // fixed literals in the public methods below. For ids "3, 7" this appends
                    // where CountryId in (@p0,@p1), with @p0 = "3" and @p1 = "7" after trimming.
                    cmd.CommandText += " where " + parentColumn + " in (" + string.Join(",", parents.Select((p, i) => "@p" + i)) + ")";
                    for (int i = 0; i < parents.Length; i++)
                        cmd.Parameters.AddWithValue("@p" + i, parents[i].Trim());
                }
                cmd.CommandText += " order by Name";
                DataTable dt = new DataTable();
                new SqlDataAdapter(cmd).Fill(dt);
                foreach (DataRow dr in dt.Rows)
                    list.Add(new CheckBoxModel { Id = Convert.ToString(dr["Id"]), Name = Convert.ToString(dr["Name"]), Checked = false });
            }
            return list;
        }

        public List<CheckBoxModel> GetState(string ids)
        {
            return getChildren("State", "CountryId", ids);
        }

        public List<CheckBoxModel> GetDistrict(string ids)
        {
            return getChildren("District", "StateId", ids);
        }

        public List<CheckBoxModel> GetCity(string ids)
        {
            return getChildren("City", "DistrictId", ids);
        }
    }
}
