/*
 * Saves a distillery and its user login through ODBC, and reads lookup rows for drop-down lists.
 * Update either inserts new UserMaster and DistilleryMaster rows or updates existing ones, then
 * rebuilds the DistilleryDetails rows, all inside one transaction. ExecuteNonQuery, Update and
 * FillDropDown write ErrorLocation and a moving ErrorPosition into the ASP.NET session as they go,
 * so after a failure the session shows the last step reached. ODBC failures are logged through the
 * Export field, and each of these methods builds its own connection from the ConnectionString app
 * setting.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Web;

public class DistilleryClass
{
    private Export exp = new Export();
    public DistilleryClass()
    {
    }

    /// <summary>
    /// ODBC matches parameters to ? marks by the order they are added, not by the "?" name, so
    /// callers must add values in exactly the order of the marks. Every value is sent as text: null
    /// becomes an empty string, and a bool becomes "True" or "False".
    /// </summary>
    private static void AddParameter(OdbcCommand command, object value)
    {
        command.Parameters.AddWithValue("?", value == null ? string.Empty : value.ToString());
    }

    /// <summary>
    /// An OdbcException is logged and not rethrown, so the caller cannot tell whether the statement
    /// ran; the finally block closes the connection on both paths.
    /// </summary>
    private void ExecuteNonQuery(string query)
    {
        HttpContext.Current.Session["ErrorLocation"] = "DistilleryClass Class, ExecuteNonQuery Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection Conn = new OdbcConnection();
        try
        {
            Conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            OdbcCommand command = new OdbcCommand();
            command.CommandText = query;
            command.Connection = Conn;
            command.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("DistilleryClass Class, ExecuteNonQuery Function", e.ToString());
        }
        finally
        {
            if (Conn.State == ConnectionState.Open)
                Conn.Close();
        }
    }

    /// <summary>
    /// With Flag '0', the UserId and DistillerId passed in are replaced by newly derived ids and
    /// new rows are inserted. Any other Flag updates the rows keyed by those ids. loginStatus is
    /// written only on insert, and Area must be non-null because it is trimmed before binding.
    /// </summary>
    public void Update(string DistillerId, string UserId, string Name, string Address, string Pin, string Phone, string Fax, string Login, string Password, string Email, string ContactPerson, string Alias, string Area, string BranchId, char Flag, bool loginStatus, string ERPCode, bool IsActive)
    {
        GenClass GC = new GenClass();
		string query = "";
        HttpContext.Current.Session["ErrorLocation"] = "DistilleryClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        string ConString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection Conn = new OdbcConnection();
        // trans stays null until BeginTransaction succeeds, and the catch block checks this before
        // rolling back.
        OdbcTransaction trans = null;
        try
        {
            Conn.ConnectionString = ConString;
            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            OdbcCommand command = new OdbcCommand();
            command.Connection = Conn;
            trans = Conn.BeginTransaction();
            command.Transaction = trans;

            // The statements share one open connection and one transaction, so a failure part way
            // rolls back the earlier inserts or updates.
            if (Flag == '0')
            {
                HttpContext.Current.Session["ErrorPosition"] = "Inside If True Condition";
                // Both ids are derived before any insert, from GenClass calls given the connection
                // string rather than this open connection, and each is passed through FillZero
                // with 15.
                UserId = GC.FillZero(GC.GetNextID(ConString, "UserMaster", "Id"), 15);
                DistillerId = GC.FillZero(GC.GetNextID(ConString, "DistilleryMaster", "Id"), 15);
                // There is no column list, so the values must follow the table's own column order.
                // The literals '5' and two empty strings fill three columns, which leaves thirteen
                // ? marks, bound below from UserId through IsActive.
                query = "insert into usermaster  values(?,?,?,?,?,?,?,?,'5',?,'',?,?,?,'',?)";
                command.CommandText = query;
                command.Parameters.Clear();
                AddParameter(command, UserId);
                AddParameter(command, Name);
                AddParameter(command, Address);
                AddParameter(command, Pin);
                AddParameter(command, Phone);
                AddParameter(command, Fax);
                AddParameter(command, Login);
                AddParameter(command, Password);
                AddParameter(command, Email);
                AddParameter(command, loginStatus);
                AddParameter(command, Area.Trim());
                AddParameter(command, ERPCode);
                AddParameter(command, IsActive);
                command.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";

                query = "insert into distillerymaster (id,alias,userid,contactperson) values(?,?,?,?)";
                command.CommandText = query;
                command.Parameters.Clear();
                AddParameter(command, DistillerId);
                AddParameter(command, Alias);
                AddParameter(command, UserId);
                AddParameter(command, ContactPerson);
                command.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DistilleryMaster Insert";
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Inside If False Condition";
                // The twelfth ? belongs to the where clause, so UserId is bound last, after
                // IsActive.
                query = "Update UserMaster set Name=?,Address=?,Pin=?,Telephone=?,Fax=?,Login=?,Password=?,EmailId=?,AreaId=?, ERPCode = ?,IsActive=? where id=?";
                command.CommandText = query;
                command.Parameters.Clear();
                AddParameter(command, Name);
                AddParameter(command, Address);
                AddParameter(command, Pin);
                AddParameter(command, Phone);
                AddParameter(command, Fax);
                AddParameter(command, Login);
                AddParameter(command, Password);
                AddParameter(command, Email);
                AddParameter(command, Area.Trim());
                AddParameter(command, ERPCode);
                AddParameter(command, IsActive);
                AddParameter(command, UserId);
                command.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";

                query = "Update DistilleryMaster set Alias=?,ContactPerson=? where id=?";
                command.CommandText = query;
                command.Parameters.Clear();
                AddParameter(command, Alias);
                AddParameter(command, ContactPerson);
                AddParameter(command, DistillerId);
                command.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DistilleryMaster Update";
            }

            // Deleting before reinserting leaves one AREA row and one BRANCH row for this
            // distillery, so saving the same record twice does not pile up detail rows.
            query = "Delete DistilleryDetails where distilleryid=?";
            command.CommandText = query;
            command.Parameters.Clear();
            AddParameter(command, DistillerId);
            command.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DistilleryDetails Delete";

            query = "Insert into DistilleryDetails values(?,'AREA',?)";
            command.CommandText = query;
            command.Parameters.Clear();
            AddParameter(command, DistillerId);
            // Area is bound untrimmed here, while UserMaster received Area.Trim().
            AddParameter(command, Area);
            command.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DistilleryDetails Insert Area";

            query = "Insert into DistilleryDetails values(?,'BRANCH',?)";
            command.CommandText = query;
            command.Parameters.Clear();
            AddParameter(command, DistillerId);
            AddParameter(command, BranchId);
            command.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DistilleryDetails Insert Branch";
            // The commit is reached only after all five statements have succeeded.
            trans.Commit();
        }
        catch (OdbcException e)
        {
            // The error is logged, the partial work is rolled back, and the same exception is
            // rethrown, so the caller still sees the failure.
            exp.WriteToLog("DistilleryClass Class, Update Function", e.ToString());
            if (trans != null)
                trans.Rollback();
            throw;
        }
        finally
        {
            if (Conn.State == ConnectionState.Open)
                Conn.Close();
        }
    }

    /// <summary>
    /// Runs the given SELECT text as it stands and returns its rows, or null on an OdbcException,
    /// so callers must check for null. Fill opens the closed connection itself and closes it again,
    /// which is why there is no Open call here.
    /// </summary>
    public DataTable FillDropDown(string query)
    {
        HttpContext.Current.Session["ErrorLocation"] = "DistilleryClass Class, FillDropDown Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection Conn = new OdbcConnection();
        try
        {
            Conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcDataAdapter da = new OdbcDataAdapter(query, Conn);
            DataTable ds = new DataTable();
            // A timeout of 0 lets the query run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            return ds;
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("DistilleryClass Class, FillDropDown Function", e.ToString());
            return null;
        }
        finally
        {
            if (Conn.State == ConnectionState.Open)
                Conn.Close();
        }
    }
}
