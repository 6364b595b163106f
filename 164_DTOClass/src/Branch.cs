/*
 * Looks up subgroupmaster rows for a branch search, joined through USERMASTER (by BranchId) and
 * AreaParentList (by AreaId), so it returns only branches that have users in a matching area.
 * Search builds the SQL text and a matching list of parameter values step by step. It then binds
 * those values in order and fills one DataSet table named subgroupmaster. ODBC errors are logged,
 * and the DataSet is returned as it stands.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Collections;

public class Branch
{
    private OdbcConnection conn;
    private OdbcCommand cmd;
    private OdbcDataReader rdr;
    private OdbcDataAdapter da;
    private Export exp = new Export();
    public Branch() { }
    #region Search
    public DataSet Search(string connectionString, string Name, string Alias, string strAreaId)
    {
        DataSet dsMenu = new DataSet();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
            ArrayList values = new ArrayList();
            // DISTINCT collapses the repeats that appear when several users share a branch. The
            // area filter is a substring match, so strAreaId "12" also matches a parent id such as
            // "112".
            string strSelect = "select distinct subgroupmaster.Id,subgroupmaster.Name,Alias from subgroupmaster,USERMASTER,AreaParentList where subgroupmaster.Id = USERMASTER.BranchId and USERMASTER.AreaId = AreaParentList.Areaid and AreaParentId like ? ";
            values.Add("%" + strAreaId + "%");
            HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";
            // Each filter branch appends its SQL and its value together, which keeps the ? markers
            // and the values list in the same order. A value that already contains % is used as
            // the caller's own pattern. Any other value is wrapped, so Name "north" becomes
            // "%north%".
            if (Name.Contains("%") & Alias == "")
            {
                strSelect += "and ( subgroupmaster.Name like ?)";
                values.Add(Name);
            }
            if (!Name.Contains("%") & Alias == "" & Name != "")
            {
                strSelect += "and ( subgroupmaster.Name like ?)";
                values.Add("%" + Name + "%");
            }
            if (Name == "" & Alias.Contains("%"))
            {
                strSelect += " and ( Alias like ?)";
                values.Add(Alias);
            }
            if (!Alias.Contains("%") & Name == "" & Alias != "")
            {
                strSelect += " and ( Alias like ?)";
                values.Add("%" + Alias + "%");
            }
            if (Name != "" & Alias != "")
            {

                if (Name.Contains("%") & Alias.Contains("%"))
                {
                    strSelect += "and ( subgroupmaster.Name like ?)";
                    values.Add(Name);
                    strSelect += " and ( Alias like ?)";
                    values.Add(Alias);
                }
                else
                {

                    // This branch runs when both fields are given but not both contain %. Both are
                    // then wrapped even if one already holds %, so "n%" becomes "%n%%".
                    strSelect += "and ( subgroupmaster.Name like ?";
                    values.Add("%" + Name + "%");
                    strSelect += " and Alias like ?)";
                    values.Add("%" + Alias + "%");
                }
            }
            HttpContext.Current.Session["ErrorPosition"] = "After If Function";
            strSelect += " ORDER BY subgroupmaster.Name";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            da = new OdbcDataAdapter(strSelect, conn);
            foreach (object value in values)
            {
                // ODBC binds ? markers by position, not by name. The @p0, @p1 names only label the
                // parameters; the order in which they are added is what ties each value to its
                // marker.
                da.SelectCommand.Parameters.AddWithValue("@p" + da.SelectCommand.Parameters.Count, value);
            }
            // A CommandTimeout of 0 lets the query run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dsMenu, "subgroupmaster");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("Branch Class, Search Function", exc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }

        return dsMenu;
    }
    #endregion
}
