/*
 * Data access for linking customers, divisions and salesmen. FillDropDown, Update and GetCount run
 * SQL text supplied by the caller. FillGrid and FillGridUnlinked call the stored procedure
 * prSalesmanDivision with positional parameters; its last argument is fixed to '1' in FillGrid and
 * '0' in FillGridUnlinked. Every method opens a new OdbcConnection in the shared conn field and
 * closes it in finally, so one instance should not run two calls at the same time. Each call
 * records its last step reached in the session keys ErrorLocation and ErrorPosition. Only Update
 * passes ODBC errors on; the others log them and return a default.
 */
using System.Data;
using System.Data.Odbc;
using System.Web;

public class CustomerDivSalesman
{
    private OdbcConnection conn;
    private OdbcCommand cmd;
    private OdbcDataAdapter da;
    private DataSet ds;
    private Export exp = new Export();
    public CustomerDivSalesman()
    {
    }
    #region FillDropDown
    public DataSet FillDropDown(string connectionString, string query, string TableName)
    {
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CustomerDivSalesman Class, FillDropDown Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            da = new OdbcDataAdapter(query, conn);

            // A CommandTimeout of 0 removes the command time limit.
            da.SelectCommand.CommandTimeout = 0;
            ds = new DataSet();
            // The filled table is given the name TableName, so callers can read it as
            // ds.Tables[TableName].
            da.Fill(ds, TableName);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";


            // The connection is closed here on success. The finally check then finds it closed and
            // skips a second close.
            conn.Close();

        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("CustomerDivSalesman Class, FillDropDown Function", exc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
        return ds;
    }
    #endregion
    #region Update
    public void Update(string connectionString, string query)
    {
        try
        {

            HttpContext.Current.Session["ErrorLocation"] = "CustomerDivSalesman Class, Update Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            // The caller's query runs as given, and its affected-row count is discarded.
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            conn.Close();
            cmd.Dispose();


        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("CustomerDivSalesman Class, Update Function", exc.ToString());
            // The exception is rethrown after logging so callers see update failures. The finally
            // block still closes the connection.
            throw;
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
    }
    #endregion
    #region Get Count
    public int GetCount(string connectionString, string query)
    {
        int result = 0;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CustomerDivSalesman Class, GetCount Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            // The cast needs the first column of the first row to be a boxed Int32. A query with
            // no rows, or a column of another numeric type, raises an exception that the
            // OdbcException handler does not catch. If an ODBC error is logged, the result stays
            // 0.
            result = (int)cmd.ExecuteScalar();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";

        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("CustomerDivSalesman Class, GetCount Function", exc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
        return result;
    }
    #endregion
    #region FillGrid
    public DataView FillGrid(string connectionString, string Customer, string Division, string Salesman, string UserId, string AreaId,string SelDevision)
    {
        DataView dv = null;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CustomerDivSalesman Class, FillGrid Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before Creting Objects";
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();

            HttpContext.Current.Session["ErrorPosition"] = "Before Adding Column To DataTable";
            dt.Columns.Add(new DataColumn("CustomerName", typeof(string)));
            dt.Columns.Add(new DataColumn("DivisionName", typeof(string)));
            dt.Columns.Add(new DataColumn("SalesmanName", typeof(string)));
            dt.Columns.Add(new DataColumn("CustomerId", typeof(string)));
            dt.Columns.Add(new DataColumn("DivisionId", typeof(string)));
            dt.Columns.Add(new DataColumn("SalesmanId", typeof(string)));
            HttpContext.Current.Session["ErrorPosition"] = "After Adding Column To DataTable";
            conn = new OdbcConnection(connectionString);
            conn.Open();

            // The five ? markers bind by position to the parameters added below, in the order
            // UserId, Customer, Salesman, Division, SelDevision. This order must match the
            // procedure's own parameter order, and the sixth argument is the literal '1'. Null
            // filters are sent as empty strings.
            string query = "exec prSalesmanDivision ?,?,?,?,?,'1'";
            da = new OdbcDataAdapter(query, conn);
            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Customer", Customer ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Salesman", Salesman ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Division", Division ?? "");
            da.SelectCommand.Parameters.AddWithValue("@SelDevision", SelDevision ?? "");
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            // The view wraps the first result set exactly as returned, with no sort or filter. On
            // an ODBC error, dv stays null.
            dv = new DataView(ds.Tables[0]);
            HttpContext.Current.Session["ErrorPosition"] = "After DataView Sorting ";

        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("CustomerDivSalesman Class, FillGrid Function", exc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
        return dv;

    }
    #endregion
    #region Fill Grid unlinked
    public DataView FillGridUnlinked(string connectionString, string Customer, string Division, string Salesman, string UserId, string AreaId)
    {
        DataTable tblCustomer = new DataTable("CustomerDivisionItem");
        DataSet dsCustomer = new DataSet();

        DataView vwCustomer = null;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CustomerDivSalesman Class, FillGridUnlinked Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string strSelect = "";
            // This calls the same procedure as FillGrid, with four bound values in the same order.
            // An empty string fills the fifth position and '0' is the last argument.
            strSelect = "exec prSalesmanDivision ?,?,?,?,'','0'";
            da = new OdbcDataAdapter(strSelect, conn);
            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Customer", Customer ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Salesman", Salesman ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Division", Division ?? "");
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dsCustomer, "CustomerDivisionItem");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For CustomerDivisionItem";
            tblCustomer = dsCustomer.Tables["CustomerDivisionItem"];

            // These five string columns hold DBNull on every row and give the view columns such as
            // SalesmanName and DivisionId to bind. If the procedure's result already has a column
            // with one of these names, Columns.Add throws DuplicateNameException.
            tblCustomer.Columns.Add("Division"); tblCustomer.Columns.Add("SalesmanName");
            tblCustomer.Columns.Add("SalesmanId"); tblCustomer.Columns.Add("DivisionId"); tblCustomer.Columns.Add("DivisionName");
            HttpContext.Current.Session["ErrorPosition"] = "After Adding Column To DataTable";
            vwCustomer = new DataView(tblCustomer);
            HttpContext.Current.Session["ErrorPosition"] = "After DataView Sorting ";
        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("CustomerDivSalesman Class, FillGridUnlinked Function", exc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
        // The view is null when the ODBC call failed, because vwCustomer is set only after the
        // fill succeeds.
        return vwCustomer;
    }
    #endregion
}
