/*
 * Loads lookup and grid data over ODBC for a web application, filtered by a user's area mappings,
 * and reads a user's branch and area ids. Every method follows the same sequence: it records
 * progress markers in the session under ErrorLocation and ErrorPosition, opens a new connection,
 * runs one query, and logs any OdbcException through Export.WriteToLog. Its finally block closes
 * the connection, and the method then returns its result. The connection, adapter, command and
 * DataSet live in shared fields that each call replaces, so results should be read before the next
 * call on the same instance.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;

public class Linking
{
    /// <summary>
    /// Adapter, connection, command and DataSet are reused by every method; each call overwrites
    /// whatever the previous call left here.
    /// </summary>
    OdbcDataAdapter da;
    OdbcConnection conn;
    OdbcCommand cmd;
    DataSet ds;
    /// <summary>
    /// Log writer used by every catch block to record ODBC error messages.
    /// </summary>
    Export exp = new Export();

    public Linking()
    {
    } //end constructor

    /// <summary>
    /// Returns id/contactperson rows for a dropdown, restricted to areas mapped to UserId.
    /// TableName chooses the query and also names the result table. If an OdbcException is thrown
    /// before the new DataSet is created, the returned value is whatever ds held before: the
    /// previous call's DataSet or null.
    /// </summary>
    public DataSet FillDistributor(string connectionString, String TableName, String AreaId, String field, String Value, String UserId)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Linking Class, FillDistributor Function";
        // ErrorPosition is advanced after each stage so the session shows how far the last call
        // got.
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        string sqlstr = "";
        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            if (TableName == "CustomerMaster")
            {
                // ODBC binds ? placeholders by position, so this query needs two values, the
                // function argument and the UserAreaMapping filter, in that order. The LIKE test
                // keeps areas whose AreaParentId contains the user's area id as text; for example,
                // UserAreaId "12" matches AreaParentId "5,12,30".
                sqlstr = "select customerid, party + ' '+ LicenceType + ' ' + LicenceNo + ' ' + pcustomer.Area as contactperson from pcustomer where customerId in(select a.customerid from (select distinct Customerid from fnGetCustomersOnly(?)) as a inner join pdistributor on a.customerid=pdistributor.unkcustomerid ) and areaid in (select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') ORDER BY party";
            }
            else if (TableName == "DistributorMaster")
            {
                // Contains a single placeholder, the user id, and labels each distributor as "name
                // (erpcode)".
                sqlstr = "select distributorid as id,distributor + ' (' + erpcode +')' as contactperson from pdistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%') and pdistributor.AREAID = AreaParentList.Areaid order by distributor";
            }
            else
            {
                // Table and column names come straight from TableName, Value and field. The query
                // returns rows of TableName whose id appears in column Value of table field for
                // AREA groups in the user's areas, each labelled with the usermaster name of its
                // userid.
                sqlstr = "Select " + TableName + ".id,usermaster.name as contactperson from " + TableName + ",usermaster where usermaster.id=" + TableName + ".userid and " + TableName + ".id in (select " + Value + " from " + field + " where groupid='AREA' and subgroupid in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')))  order by usermaster.name";
            }
            da = new OdbcDataAdapter(sqlstr, conn);
            // Parameter names are ignored by ODBC and only the order of addition matters. Null
            // user ids are sent as empty strings.
            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            if (TableName == "CustomerMaster")
            {
                // A second copy of the user id, needed because only the CustomerMaster query has
                // two placeholders.
                da.SelectCommand.Parameters.AddWithValue("@UserId2", UserId ?? "");
            }
            ds = new DataSet();
            // A timeout of zero lets the query run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            // Callers read the rows back as ds.Tables[TableName].
            da.Fill(ds, TableName);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Linking Class, FillDistributor Function", ex.Message);
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    } //end Function FillDistributor
  
    /// <summary>
    /// Same customer query as the CustomerMaster branch above, narrowed to customers linked to one
    /// distributor id.
    /// </summary>
    public DataSet FillDistributor(string connectionString, String TableName, String AreaId, String field, String Value, String UserId,string distributor)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Linking Class, FillDistributor Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        string sqlstr = "";
        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";


            // Three placeholders in order: the function argument, the distributor id, and the user
            // id for the area filter.
            sqlstr = "select customerid, party + ' '+ LicenceType + ' ' + LicenceNo + ' ' + pcustomer.Area as contactperson from pcustomer where customerId in(select a.customerid from (select distinct Customerid from fnGetCustomersOnly(?)) as a inner join pdistributor on a.customerid=pdistributor.unkcustomerid where pdistributor.distributorid = ? ) and areaid in (select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') ORDER BY party";

            da = new OdbcDataAdapter(sqlstr, conn);
            // This adding order must match the placeholder order in the query above: UserId,
            // distributor, UserId.
            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@DistributorId", distributor ?? "");
            da.SelectCommand.Parameters.AddWithValue("@UserId2", UserId ?? "");
            ds = new DataSet();
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, TableName);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Linking Class, FillDistributor Function", ex.Message);
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    } //end Function FillDistributor
      

    
    /// <summary>
    /// Returns the user's branchid, or the empty default when the query fails with an
    /// OdbcException.
    /// </summary>
    public string GetBranchId(string connectionString, string userId)
    {
        string branchId = "";
        HttpContext.Current.Session["ErrorLocation"] = "Linking Class, GetBranchId Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand("select branchid from usermaster where id=?", conn);
            cmd.Parameters.AddWithValue("@UserId", userId ?? "");
            // ExecuteScalar yields null when no user row matches; null passes the DBNull check and
            // makes the result null, while a SQL NULL keeps the empty string.
            object result = cmd.ExecuteScalar();
            if (result != DBNull.Value)
                branchId = (string)result;
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Linking Class, GetBranchId Function", ex.Message);
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return branchId;
    } //end Function GetBranchId

    /// <summary>
    /// Returns the user's areaid; the result variable is reused under the name branchId.
    /// </summary>
    public string GetAreaId(string connectionString, string userId)
    {
        string branchId = "";
        HttpContext.Current.Session["ErrorLocation"] = "Linking Class, GetBranchId Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand("select areaid from usermaster where id=?", conn);
            cmd.Parameters.AddWithValue("@UserId", userId ?? "");
            // The result is cast directly with no DBNull check. Only OdbcException is caught here,
            // so any other exception reaches the caller after the finally block closes the
            // connection.
            branchId = (string)cmd.ExecuteScalar();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Linking Class, GetBranchId Function", ex.Message);
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return branchId;
    } //end Function GetAreaId



    /// <summary>
    /// The item query is fixed; TableName only names the result table. The columns are aliased id
    /// and name for binding.
    /// </summary>
    public DataSet FillDropDown(String connectionString, String TableName)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Linking Class, FillDropDown Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
               string itemname = "select ItemId id,Item name from PItem order by name";

        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            da = new OdbcDataAdapter(itemname, conn);
            ds = new DataSet();
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, TableName);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Linking Class, FillDropDown Function", ex.Message);
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    } //end Function FillDropDown


    /// <summary>
    /// Runs the caller's query text exactly as given and returns its rows under TableName.
    /// </summary>
    public DataSet FillGrid(String connectionString, String query, string TableName)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Linking Class, FillGrid Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            da = new OdbcDataAdapter(query, conn);
            ds = new DataSet();
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, TableName);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Linking Class, FillGrid Function", ex.Message);
        }
        finally
        {
            // The connection is closed whether the fill succeeded or an OdbcException was logged.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    } //end Function FillGrid

} //end Class Linking
