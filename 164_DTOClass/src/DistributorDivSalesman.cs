/*
 * Fetches distributor, division and salesman data over ODBC for a web page, and runs ad hoc SQL
 * text. The two grid methods call the stored procedure prDistributiorDivision and wrap the
 * returned table in a DataView. Update executes a statement, and GetCount returns a single
 * integer. Each method writes progress markers to the ErrorLocation and ErrorPosition keys of the
 * ASP.NET session, so it needs a live request with session state. An OdbcException is written
 * through Export.WriteToLog and not rethrown, so the caller gets null from the grid methods or 0
 * from GetCount.
 */
using System;
using System.Web;
using System.Data;
using System.Data.Odbc;


/// <summary>
/// Summary description for DistributorDivSalesman
/// </summary>
public class DistributorDivSalesman
{
    /// <summary>
    /// Only GetCount assigns conn and cmd; the other methods declare locals with these names that
    /// hide them.
    /// </summary>
    private OdbcConnection conn;
    private OdbcCommand cmd;
    /// <summary>
    /// Both grid methods overwrite this shared adapter on every call.
    /// </summary>
    private OdbcDataAdapter da;
    private DataSet ds;
    private Export exp = new Export();

    public DistributorDivSalesman()
    {
    }
    /// <summary>
    /// Binds UserId, Distributor, Salesman, Division and SelDevision to the procedure in that
    /// order, which differs from the parameter order here, with a literal '1' as the sixth
    /// argument.
    /// </summary>
    public DataView FillGrid(string connectionString, string Distributor, string Division, string Salesman, string UserId, string AreaId,string SelDevision)
    {

        DataView dv = null;
        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "DistributorDivSalesman.cs, FillGrid Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before Creting Object of DataTable";

            DataTable dt = new DataTable();
            DataSet ds = new DataSet();

            HttpContext.Current.Session["ErrorPosition"] = "Before Adding Column To DataTable";

            dt.Columns.Add(new DataColumn("DistributorName", typeof(string)));
            dt.Columns.Add(new DataColumn("DivisionName", typeof(string)));
            dt.Columns.Add(new DataColumn("SalesmanName", typeof(string)));
            dt.Columns.Add(new DataColumn("DistributorId", typeof(string)));
            dt.Columns.Add(new DataColumn("DivisionId", typeof(string)));
            dt.Columns.Add(new DataColumn("SalesmanId", typeof(string)));

            HttpContext.Current.Session["ErrorPosition"] = "After Adding Column To DataTable";

            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "Before executing stored procedure prDistributiorDivision";
            // ODBC matches parameters by position, not by name, so the AddWithValue calls below
            // must stay in the same order as these question marks.
            string myexec = "exec prDistributiorDivision ?,?,?,?,?,'1'";

            da = new OdbcDataAdapter(myexec, conn);
            // A null argument is replaced by an empty string, so every placeholder gets a bound
            // value.
            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Distributor", Distributor ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Salesman", Salesman ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Division", Division ?? "");
            da.SelectCommand.Parameters.AddWithValue("@SelDevision", SelDevision ?? "");
            // A timeout of 0 lets the procedure run without a time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            // Only the first result set is exposed; any further tables the procedure returns are
            // ignored.
            dv = new DataView(ds.Tables[0]);

            HttpContext.Current.Session["ErrorPosition"] = "After DataView Sorting ";
        }
        catch (OdbcException odbcerror)
        {
            // The error is logged and swallowed, and dv stays null for the caller.
            exp.WriteToLog("DistributorDivSalesman.cs Class, FillGrid Function", odbcerror.ToString());
        }
        finally
        {
            // The connection is closed only if it was opened; Open itself may be the step that
            // failed.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return dv;
    }

    /// <summary>
    /// Calls the same procedure with four bound values, an empty fifth argument and '0' as the
    /// sixth. It then adds five string columns, initially null, to the result. If the result
    /// already has a column with one of these names, Columns.Add throws DuplicateNameException,
    /// which the OdbcException handler does not catch.
    /// </summary>
    public DataView FillGridUnlinked(string connectionString, string Distributor, string Division, string Salesman, string UserId, string AreaId)
    {
        DataSet ds = new DataSet();
        DataView dv = null;
        DataTable dt = new DataTable();

        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "DistributorDivSalesman.cs, FillGridUnlinked Function";

            conn.Open();

            string myexec = "";

            HttpContext.Current.Session["ErrorPosition"] = "Before executing stored procedure prDistributiorDivision";
            myexec = "exec prDistributiorDivision ?,?,?,?,'','0'";

            da = new OdbcDataAdapter(myexec, conn);
            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Distributor", Distributor ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Salesman", Salesman ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Division", Division ?? "");
            da.SelectCommand.CommandTimeout = 0;
            // Naming the table here lets the next steps fetch it by name instead of by index.
            da.Fill(ds, "DistributorDivisionItem");

            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For DistributorDivisionItem";

            dt = ds.Tables["DistributorDivisionItem"];

            // Columns.Add with only a name creates a string column.
            dt.Columns.Add("Division");
            dt.Columns.Add("SalesmanName");
            dt.Columns.Add("SalesmanId");
            dt.Columns.Add("DivisionId");
            dt.Columns.Add("DivisionName");

            HttpContext.Current.Session["ErrorPosition"] = "After Adding Column To DataTable";

            dv = new DataView(dt);
            HttpContext.Current.Session["ErrorPosition"] = "After DataView Sorting ";

        }
        catch (OdbcException odbcerror)
        {
            exp.WriteToLog("DistributorDivSalesman.cs, FillGridUnlinked Function", odbcerror.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return dv;
    }

    /// <summary>
    /// Runs the query text exactly as given, with no parameters, and discards the affected-row
    /// count.
    /// </summary>
    public void Update(string connectionString, string query)
    {
        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "DistributorDivSalesman.cs, Update Function";

            conn.Open();

            OdbcCommand cmd = new OdbcCommand(query, conn);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            // Closing here means the check in finally finds the connection already closed.
            conn.Close();
            cmd.Dispose();

        }
        catch (OdbcException odbcerror)
        {
            exp.WriteToLog("DistributorDivSalesman.cs, Update Function", odbcerror.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }
    /// <summary>
    /// Returns the first column of the first row. The unboxing cast needs the value to be a boxed
    /// int. Any other type, or a null result when there are no rows, throws an exception that the
    /// OdbcException handler does not catch.
    /// </summary>
    public int GetCount(string connectionString, string query)
    {
        int count = 0;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "DistributorDivSalesman class, GetCount Function";

            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            // Stored in the field, so this connection object stays referenced by the instance
            // after the call.
            conn = new OdbcConnection(connectionString);

            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            cmd = new OdbcCommand(query, conn);
            count = (int)cmd.ExecuteScalar();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";


        }
        catch (OdbcException odbcerror)
        {
            exp.WriteToLog("DistributorDivSalesman Class, GetCount Function", odbcerror.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return count;
    }
}
