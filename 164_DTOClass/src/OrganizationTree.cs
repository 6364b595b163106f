/*
 * A data-access class for user hierarchy and customer-division assignments, working over ODBC
 * against USERMASTER, ORGANIZATIONTREE, CUSTOMERDIVISIONSALESMAN, SUBGROUPMASTER and the customer
 * and supplier detail tables. Each public method takes a connection string, opens its own
 * connection, runs one statement with positional "?" parameters, and closes the connection in a
 * finally block. The methods that return an OdbcDataReader are the exception: they leave the
 * connection open for the caller. Before and after each database step, a method writes a location
 * and position marker into the web session. OdbcExceptions are logged through Export and
 * swallowed, so callers see an empty result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

public class OrganizationTree
{
    /// <summary>
    /// SQL text of the most recent call; every method reassigns it before building a command, so
    /// its earlier contents never carry over.
    /// </summary>
    private string query;
    /// <summary>
    /// Connection, command, adapter, reader and data set are instance fields shared by all methods.
    /// Each call replaces what the previous call left, and one instance should not serve
    /// overlapping calls.
    /// </summary>
    OdbcConnection conn;
    OdbcCommand cmd;
    OdbcDataAdapter adapter;
    OdbcDataReader reader;
    DataSet ds;
    /// <summary>
    /// Logger that receives the exception text whenever a method catches an OdbcException.
    /// </summary>
    Export exp = new Export();

	public OrganizationTree()
	{
        
	}

    /// <summary>
    /// Returns users of Type '2' together with their parent from ORGANIZATIONTREE, optionally
    /// narrowed by name prefix, login prefix and exact parent id. On an ODBC failure the error is
    /// logged and the empty DataSet created at the start of the try block is returned.
    /// </summary>
    public DataSet Search(string connectionString, string Name, string Login, string parentID)
    {
        // USERMASTER is joined twice: once on UserId for the user row, and once under the alias
        // USERMASTER_1 on ParentId for the parent row.
        query = "SELECT ORGANIZATIONTREE.ParentId, USERMASTER_1.Login, USERMASTER.Id " +
                    ",USERMASTER.Name, USERMASTER.Login AS ParentLogin, USERMASTER_1.Name AS ParentName " +
                    "FROM ORGANIZATIONTREE INNER JOIN USERMASTER ON ORGANIZATIONTREE.UserId = USERMASTER.Id " +
                    "INNER JOIN USERMASTER USERMASTER_1 ON ORGANIZATIONTREE.ParentId = USERMASTER_1.Id WHERE USERMASTER.Type = '2' ";
        // Values for the "?" placeholders, kept in the same order the clauses are appended,
        // because ODBC binds parameters by position and not by name.
        List<object> parameters = new List<object>();

        // An empty string skips the name filter. A null Name is not equal to "" and becomes null +
        // "%", which is "%", so it matches every non-null name. Example: Name "Ra" adds the clause
        // with the value "Ra%", matching "Ravi" and "Rama".
        if (Name != "")
        {
            query = query + "and USERMASTER.Name like ? ";
            parameters.Add(Name + "%");
        }

        // Same prefix rule as the name filter: "adm" becomes "adm%", and an empty string adds no
        // clause.
        if (Login != "")
        {
            query = query + "and USERMASTER.Login like ? ";
            parameters.Add(Login + "%");
        }

        // The literal text "Select Parent" disables the parent filter; any other value, null
        // included, adds an exact match on ParentId, with null bound as "".
        if (parentID != "Select Parent")
        {
            query = query + "and ORGANIZATIONTREE.ParentId = ? ";
            parameters.Add(parentID ?? "");
        }

        try
        {
            // These session keys record which method and which step were running, so a failure
            // handler elsewhere can read where processing stopped. They require a live HttpContext
            // with session state, otherwise this line throws before any database work.
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, Search Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            // Created before the connection opens, so a connection failure still returns an empty
            // DataSet rather than the previous call's data.
            ds = new DataSet();
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            adapter = new OdbcDataAdapter(query, conn);
            // Every parameter is added under the same name "?". Only the order of the loop
            // matters, and it matches the order of the appended clauses.
            foreach (object value in parameters)
            {
                adapter.SelectCommand.Parameters.AddWithValue("?", value);
            }
            // A timeout of 0 lets the query run without a time limit.
            adapter.SelectCommand.CommandTimeout = 0;
            // The connection is already open, so Fill leaves it open and the finally block closes
            // it.
            adapter.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException e)
        {
            // Only OdbcException is caught. Other exceptions, such as a failure writing to the
            // session, propagate after the finally block runs.
            exp.WriteToLog("OrganizationTree Class, Search Function", e.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    }

    /// <summary>
    /// Returns a reader over the USERMASTER row whose Id matches, with null bound as "". The caller
    /// must close the reader, because CommandBehavior.CloseConnection ties the connection's
    /// lifetime to it and there is no finally block here. If an ODBC error occurs before the reader
    /// is assigned, the method returns whatever the reader field already held.
    /// </summary>
    public OdbcDataReader getUserDetails(string ConnectionString, string Id)
    {
        string query = "Select * From USERMASTER WHERE Id = ? ";

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, GetUserDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            // The name "@Id" is ignored by ODBC binding; the value fills the single "?" by
            // position.
            cmd.Parameters.AddWithValue("@Id", Id ?? "");
            reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, GetUserDetails Function", e.ToString());
        }
        return reader;
    }

    /// <summary>
    /// Inserts a full USERMASTER row. The thirteen parameters fill the first thirteen columns in
    /// table order, and the last two columns are set to empty strings, so the column order of
    /// USERMASTER must match this parameter order. Every string argument must be non-null: Trim on
    /// null throws a NullReferenceException, which is not caught here.
    /// </summary>
    public void Add(string ConnectionString,string id, string Name, string Address, string Pin, string Telephone,
        string Fax, string Login, string Password, string Type, string EmailId, string BranchId,bool loginStatus, string Area)
    {
        query = string.Empty;
        // The statement lists no column names, so values are matched to columns purely by
        // position: thirteen "?" markers followed by two '' literals.
        query = "Insert into USERMASTER Values(?,?,?, ?,?,?,?,?, ?,?,?,?,?,'','') ";
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, Add Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Id", id.Trim());
            cmd.Parameters.AddWithValue("@Name", Name.Trim());
            cmd.Parameters.AddWithValue("@Address", Address.Trim());
            cmd.Parameters.AddWithValue("@Pin", Pin.Trim());
            cmd.Parameters.AddWithValue("@Telephone", Telephone.Trim());
            cmd.Parameters.AddWithValue("@Fax", Fax.Trim());
            cmd.Parameters.AddWithValue("@Login", Login.Trim());
            // The trimmed password is passed through PasswordPolicyCL.PasswordPolicyHelper.MD5Hash
            // before it is bound, so the stored value is that method's result and not the typed
            // text.
            cmd.Parameters.AddWithValue("@Password", PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Password.Trim()));
            cmd.Parameters.AddWithValue("@Type", Type.Trim());
            cmd.Parameters.AddWithValue("@EmailId", EmailId.Trim());
            cmd.Parameters.AddWithValue("@BranchId", BranchId.Trim());
            // bool.ToString yields "True" or "False", and that text is what gets bound for the
            // login status column.
            cmd.Parameters.AddWithValue("@LoginStatus", loginStatus.ToString());
            cmd.Parameters.AddWithValue("@Area", Area.Trim());
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, Add Function", e.ToString());
        }
        finally
        {
            // Disposal and closing happen whether the insert succeeded, failed with a logged ODBC
            // error, or threw something else.
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Records a parent-child link as a two-column row (user, then parent) in ORGANIZATIONTREE;
    /// null ids are bound as "". It is usually paired with Add, which creates the user row this
    /// link refers to.
    /// </summary>
    public void AddToOrganizationTree(string ConnectionString, string userId, string parentId)
    {
        query = string.Empty;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, AddToOrganizationTree Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            // Unnamed VALUES means the first "?" goes to the table's first column and the second
            // to its second, matching the order the parameters are added below.
            query = "insert into organizationtree values(?,?)";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@UserId", userId ?? "");
            cmd.Parameters.AddWithValue("@ParentId", parentId ?? "");
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, AddToOrganizationTree Function", e.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Overwrites the profile columns of one USERMASTER row found by Id. Only the columns listed in
    /// the SET clause change, and each string argument must be non-null because Trim is called on
    /// it.
    /// </summary>
    public void update(string ConnectionString, string id, string Name, string Address, string Pin, string Telephone, 
        string Fax, string Login, string Password, string Type, string EmailId, string BranchId, string Area)
    {
        query = string.Empty;
        // Parameter order below follows the SET list left to right, with Id added last for the
        // WHERE clause. Reordering either the SQL or the AddWithValue calls would write values
        // into the wrong columns.
        query = "update USERMASTER SET Name = ?, Address = ?,Pin = ?" +
                    ", Telephone = ?, Fax = ?, Login = ?" +
                    ", Password = ?, EmailId = ?" +
                    ", BranchId = ?,AreaId=? WHERE USERMASTER.Id = ? ";
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, Update Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Name", Name.Trim());
            cmd.Parameters.AddWithValue("@Address", Address.Trim());
            cmd.Parameters.AddWithValue("@Pin", Pin.Trim());
            cmd.Parameters.AddWithValue("@Telephone", Telephone.Trim());
            cmd.Parameters.AddWithValue("@Fax", Fax.Trim());
            cmd.Parameters.AddWithValue("@Login", Login.Trim());
            // The password is bound after trimming only; no hashing step runs in this method.
            cmd.Parameters.AddWithValue("@Password", Password.Trim());
            cmd.Parameters.AddWithValue("@EmailId", EmailId.Trim());
            cmd.Parameters.AddWithValue("@BranchId", BranchId.Trim());
            cmd.Parameters.AddWithValue("@Area", Area.Trim());
            cmd.Parameters.AddWithValue("@Id", id.Trim());
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, Update Function", e.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Moves a user under a different parent by rewriting ParentId on that user's ORGANIZATIONTREE
    /// rows. Both ids must be non-null.
    /// </summary>
    public void UpdateOrganizationTree(string ConnectionString, string userId, string newParentId)
    {
        query = string.Empty;
        query = "update ORGANIZATIONTREE set parentId=? where UserId=?";
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, UpdateOrganizationTree Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            // The new parent is added first because its "?" appears before the UserId "?" in the
            // statement.
            cmd.Parameters.AddWithValue("@ParentId", newParentId.Trim());
            cmd.Parameters.AddWithValue("@Id", userId.Trim());
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, UpdateOrganizationTree Function", e.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Returns the CustomerId of the first CUSTOMERDETAILS row whose SubGroupId equals parentID, or
    /// "" when no row matches or the query fails. Callers cannot tell those two cases apart from
    /// the return value.
    /// </summary>
    public string CheckInCustomerDetails(string connectionString, string parentID)
    {
        query = "Select CUSTOMERDETAILS.CustomerId FROM CUSTOMERDETAILS WHERE CUSTOMERDETAILS.SubGroupId = ? ";
        string customerId = "";

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, CheckInCustomerDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@SubGroupId", parentID.Trim());
            reader = cmd.ExecuteReader();
            // Only the first row is read; if several customers share the SubGroupId, the rest are
            // ignored.
            if (reader.HasRows)
            {
                reader.Read();
                // The column is located by name, and ToString turns a database null into ""
                // because DBNull.ToString returns an empty string.
                customerId = reader.GetValue(reader.GetOrdinal("CustomerId")).ToString();
            }
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, CheckInCustomerDetails Function", e.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return customerId;
    }

    /// <summary>
    /// Mirrors CheckInCustomerDetails against SUPPLIERDETAILS and returns the first SupplierId for
    /// the SubGroupId, or "".
    /// </summary>
    public string CheckInSupplierDetails(string connectionString, string parentID)
    {
        // Here the session markers are written before the try block, so a missing session throws
        // before any connection is attempted.
        HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, CheckInSupplierDetails Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        query = "Select SUPPLIERDETAILS.SupplierId FROM SUPPLIERDETAILS WHERE SUPPLIERDETAILS.SubGroupId = ? ";
        string supplierId = "";

        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@SubGroupId", parentID.Trim());
            reader = cmd.ExecuteReader();
            if (reader.HasRows)
            {
                reader.Read();
                supplierId = reader.GetValue(reader.GetOrdinal("SupplierId")).ToString();
            }
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, CheckInSupplierDetails Function", e.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        return supplierId;
    }

    /// <summary>
    /// Reassigns the salesman for one customer and division pair in CUSTOMERDIVISIONSALESMAN. If no
    /// row matches the pair, nothing changes and no error is raised.
    /// </summary>
    public void UpdateCustomerDivisionSalesman(string connectionString, string customerId, string divisionId, string userId)
    {
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, UpdateCustomerDivisionSalesman Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            query = string.Empty;
            query = "UPDATE CUSTOMERDIVISIONSALESMAN SET userId = ? WHERE customerId = ?" +
                    " AND divisionId = ? ";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            // The new user id comes first because SET precedes WHERE in the statement; customer
            // and division follow in the WHERE order.
            cmd.Parameters.AddWithValue("@UserId", userId.Trim());
            cmd.Parameters.AddWithValue("@CustomerId", customerId.Trim());
            cmd.Parameters.AddWithValue("@DivisionId", divisionId.Trim());
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, UpdateCustomerDivisionSalesman Function", e.ToString());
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
    /// Returns a reader over the CUSTOMERDIVISIONSALESMAN rows for one customer and salesman pair.
    /// The reader is opened without CloseConnection, and the connection is not closed here, so it
    /// stays open after the method returns.
    /// </summary>
    public OdbcDataReader getDivision(string connectionString, string customerId, string userId)
    {
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, GetDivision Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            query = string.Empty;
            query = "SELECT * FROM CUSTOMERDIVISIONSALESMAN WHERE customerId = ? AND userId = ? ";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@CustomerId", customerId.Trim());
            cmd.Parameters.AddWithValue("@UserId", userId.Trim());
            reader = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteReader";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, GetDivision Function", e.ToString());
        }
        return reader;
    }

    /// <summary>
    /// Lists the DIVISION subgroups assigned to a salesman, one row per assignment. USERMASTER is
    /// joined on CustomerId, so UserID and UserName describe the customer, not the salesman passed
    /// in.
    /// </summary>
    public DataSet getCustomerDivision(string connectionString, string userId)
    {
        query = string.Empty;
        query = "SELECT SUBGROUPMASTER.Id, SUBGROUPMASTER.Name AS DivisionName, USERMASTER.Id AS UserID, USERMASTER.Name AS UserName, " +
                    "SUBGROUPMASTER.GroupId, CUSTOMERDIVISIONSALESMAN.DivisionId " +
                    "FROM CUSTOMERDIVISIONSALESMAN INNER JOIN SUBGROUPMASTER ON " +
                    "CUSTOMERDIVISIONSALESMAN.DivisionId = SUBGROUPMASTER.Id INNER JOIN USERMASTER ON " +
                    "CUSTOMERDIVISIONSALESMAN.CustomerId = USERMASTER.Id AND(CustomerDivisionSalesman.UserId = ?) AND (SUBGROUPMASTER.GroupId = 'DIVISION') ";

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, GetCustomerDivision Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            ds = new DataSet();
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            adapter = new OdbcDataAdapter(query, conn);
            // A null userId is bound as "", which matches no rows unless such an id exists.
            adapter.SelectCommand.Parameters.AddWithValue("@UserId", userId ?? "");
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, GetCustomerDivision Function", e.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    }

    /// <summary>
    /// Returns a reader over the direct children of one parent, a single level of the tree. Deeper
    /// descendants require calling this again for each child id, and the caller must close each
    /// reader to release its connection.
    /// </summary>
    public OdbcDataReader getImmediateUserChildren(string ConnectionString, string parentId)
    {
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, GetImmediateUserChildren Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            query = string.Empty;
            query = "Select ORGANIZATIONTREE.UserId,ORGANIZATIONTREE.parentId " +
                    "FROM ORGANIZATIONTREE WHERE ORGANIZATIONTREE.parentId = ? ";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@ParentId", parentId.Trim());
            reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, GetImmediateUserChildren Function", e.ToString());
        }
        return reader;
    }

    /// <summary>
    /// Returns the ParentId of the first ORGANIZATIONTREE row for the child, or "" for a root user,
    /// an unknown id, or a failed query.
    /// </summary>
    public string getImmediateUserParent(string ConnectionString, string childId)
    {
        string parentId = "";
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, GetImmediateUserParent Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            query = string.Empty;
            query = "Select parentId From ORGANIZATIONTREE WHERE ORGANIZATIONTREE.userId= ? ";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@UserId", childId.Trim());
            reader = cmd.ExecuteReader();
            // Read returns false when there is no row, so parentId keeps its initial "".
            if (reader.Read())
            parentId = reader.GetValue(reader.GetOrdinal("parentId")).ToString();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, GetImmediateUserParent Function", e.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return parentId;
    }

    /// <summary>
    /// Removes only the link that matches both the user and the parent. A user linked to a
    /// different parent keeps that row, and the USERMASTER record itself is untouched.
    /// </summary>
    public void DeleteFromOrganizationTree(string connectionString, string userId, string parentId)
    {
        query = string.Empty;
        query = "Delete From ORGANIZATIONTREE WHERE userId = ? AND parentId = ? ";

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, DeleteFromOrganizationTree Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@UserId", userId.Trim());
            cmd.Parameters.AddWithValue("@ParentId", parentId.Trim());
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, DeleteFromOrganizationTree Function", e.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Lists the customer and division assignments of one salesman, restricted to users of Type '2'
    /// and subgroups in the DIVISION group. Unlike getCustomerDivision, USERMASTER is joined on the
    /// salesman's UserId here, so the name and type columns describe the salesman.
    /// </summary>
    public DataSet getUserCustomerDivision(string connectionString, string userId)
    {
        query = "SELECT CUSTOMERDIVISIONSALESMAN.CustomerId AS CustomerId, USERMASTER.Id AS userId, USERMASTER.Name, USERMASTER.Type, " +
                    "CUSTOMERDIVISIONSALESMAN.DivisionId AS DivisionId, SUBGROUPMASTER.Name AS DivisionName, SUBGROUPMASTER.GroupId " +
                    "FROM CUSTOMERDIVISIONSALESMAN INNER JOIN USERMASTER ON CUSTOMERDIVISIONSALESMAN.UserId = USERMASTER.Id INNER JOIN SUBGROUPMASTER ON " +
                    "CUSTOMERDIVISIONSALESMAN.DivisionId = SUBGROUPMASTER.Id WHERE(USERMASTER.Type = '2') AND (SUBGROUPMASTER.GroupId = 'DIVISION') AND (USERMASTER.Id = ? )";
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, GetUserCustomerDivision Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            ds = new DataSet();
            adapter = new OdbcDataAdapter(query, conn);
            // userId must be non-null because Trim is called on it.
            adapter.SelectCommand.Parameters.AddWithValue("@UserId", userId.Trim());
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, GetUserCustomerDivision Function", e.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    }

    /// <summary>
    /// Deletes the USERMASTER row with the given Id only if its Type is '2'. For any other type the
    /// statement affects no rows and completes without error. ORGANIZATIONTREE and
    /// CUSTOMERDIVISIONSALESMAN rows that point to the user are not touched here.
    /// </summary>
    public void DeleteFromUserMaster(string connectionString, string user)
    {
        query = string.Empty;
        query = "Delete From USERMASTER WHERE Id = ? AND Type = '2' ";

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, DeleteFromUserMaster Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Id", user.Trim());
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, DeleteFromUserMaster Function", e.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Returns every CUSTOMERDIVISIONSALESMAN row assigned to the salesman, with only the customer,
    /// division and user id columns. On an ODBC failure it returns the empty DataSet created before
    /// the connection opened.
    /// </summary>
    public DataSet getCustomerSalesman(string connectionString, string userId)
    {
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OrganizationTree Class, GetCustomerSalesman Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            query = string.Empty;
            query = "SELECT CUSTOMERID,DIVISIONID,userid FROM CUSTOMERDIVISIONSALESMAN WHERE USERID=?";
            ds = new DataSet();
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            adapter = new OdbcDataAdapter(query, conn);
            // Null is bound as "" rather than passed through, so the parameter always carries a
            // string value.
            adapter.SelectCommand.Parameters.AddWithValue("@UserId", userId ?? "");
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("OrganizationTree Class, GetCustomerSalesman Function", e.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    }
}
