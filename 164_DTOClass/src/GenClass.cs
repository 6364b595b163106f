/*
 * Gathers ODBC data access for the pages. Most methods open their own OdbcConnection from a given
 * connection string or the ConnectionString app setting, run one query or statement, and return a
 * DataSet, string, number, flag or open reader. Many record ErrorLocation and ErrorPosition in the
 * current session as they go, so after a failure the session shows how far the call got. Catch
 * blocks log through the shared exp field and mostly return an empty or default result, while
 * GetNextID and FindNameById rethrow. Other helpers pad ids, format labels, rename report columns,
 * keep a filter string in session and resave a workbook through Excel.
 */
using System;
using System.Web;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;

/// <summary>
/// Holds no data between calls except the logger in exp, so one instance can serve many calls in
/// sequence. Most methods touch HttpContext.Current.Session, which exists only inside a web request
/// with session state. Called from elsewhere, that access throws before any database work starts.
/// </summary>
public class GenClass
{
    /// <summary>
    /// Logger shared by all methods of this instance. The catch blocks pass it a location label and
    /// the exception text or message.
    /// </summary>
    Export exp = new Export();
    public GenClass()
    { 
   }
    /// <summary>
    /// Returns one more than the largest value in FieldName, or 1 when the table has no rows and
    /// MAX yields NULL. For example, a maximum of 41 gives 42. TableName and FieldName are spliced
    /// into the SQL text, so they must be plain identifiers. Unlike most methods here, an
    /// OdbcException is logged and then rethrown, so callers see the failure.
    /// </summary>
    public int GetNextID(string ConnectionString, string TableName, string FieldName)
    {
        // Starts at 1 so that adding the maximum yields the next id, and so that an empty table
        // also ends at 1.
        int Result=1;
        // These two session keys are overwritten as the call proceeds. After a failure they show
        // the last step reached, from Before OdbcConnection through After ExecuteReader.
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, GetNextID Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection(ConnectionString);
        OdbcDataReader dr;
        OdbcCommand cmd = new OdbcCommand();

        try
        {
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            
            string sql = "Select Max(" + FieldName + ") from " + TableName;
            cmd.Connection = Con;
            cmd.CommandText = sql;
            dr = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            // An aggregate query returns one row even on an empty table, so Read normally succeeds
            // and the NULL check below decides the result.
            if (dr.Read())
            {
                if (dr[0] != System.DBNull.Value)
                {
                    // The value goes through its string form. A decimal maximum such as 41.5 makes
                    // Convert.ToInt32 throw FormatException, and a value above int.MaxValue throws
                    // OverflowException. Neither is an OdbcException, so neither is logged here.
                    Result = Result + Convert.ToInt32(dr[0].ToString());
                }
                else
                {
                    Result = 1;
                }
            }
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, GetNextID Function", MyException.ToString());
            // throw; keeps the original stack trace, and the finally block below still closes the
            // connection first.
            throw;
        }
        finally
        {
            // Closes the connection on both success and failure. The Dispose and Close after this
            // block run only when nothing escaped, and a second Close on a closed connection has
            // no effect.
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
       

        cmd.Dispose();
        Con.Close();
        return Result;
    }
    /// <summary>
    /// Left-pads the decimal form of Number with zeros to Padding characters, so FillZero(7, 5)
    /// gives 00007. A number already that long comes back unchanged: FillZero(123456, 3) gives
    /// 123456. A minus sign counts as a character, so FillZero(-5, 4) gives 00-5.
    /// </summary>
    public  string FillZero(int Number, int Padding)
    {
        string strnumber = Number.ToString().PadLeft(Padding, '0');
        return strnumber;        
    }
    /// <summary>
    /// Loads every column of tableName into a DataTable of the same name. WhereClose is appended
    /// verbatim after the table name, so it must carry its own WHERE keyword, or be empty to load
    /// all rows. An OdbcException is logged and the DataSet is returned as far as it was filled,
    /// possibly empty.
    /// </summary>
    public DataSet LoadfromDB(string ConnectionString, string tableName, string WhereClose)
    {
        DataSet dataset = new DataSet();
        OdbcConnection Con = new OdbcConnection(ConnectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, LoadfromDB Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string strSQL = "";
            strSQL = "SELECT * FROM " + tableName + " " + WhereClose + "  ";
            OdbcDataAdapter da = new OdbcDataAdapter(strSQL, Con);
            // A CommandTimeout of 0 removes the time limit, so a long query holds the request
            // until the database answers.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dataset, tableName);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            Con.Close();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, LoadfromDB Function", MyException.ToString());
            

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return dataset;
    }    
    /// <summary>
    /// Runs one statement that returns no rows. On an OdbcException only the message is logged and
    /// echoed to the console, and nothing is returned or thrown, so the caller cannot tell success
    /// from failure. ExecuteSQLQuery reports the outcome as a bool instead.
    /// </summary>
    public  void ExecuteSQLStmt(string ConnectionString, string sql)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ExecuteSQLStmt Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();

        try
        {
            Con.ConnectionString = ConnectionString;
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            OdbcCommand SQLCommand = new OdbcCommand(sql, Con);
            SQLCommand.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            SQLCommand.Dispose();

            
            Con.Close();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, ExecuteSQLStmt Function", MyException.Message.ToString());
            Console.WriteLine(MyException.Message.ToString());
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
    }
    /// <summary>
    /// Runs caller SQL with five VarChar values. ODBC binds parameters by position to the ?
    /// markers, not by name, so sql must place its markers in this order: DistributorId, ClientID,
    /// WarehouseID, UserID, Password. Failures are logged and swallowed as in ExecuteSQLStmt, under
    /// the same location label.
    /// </summary>
    public void ExecuteSQLStmtInsert(string ConnectionString, string sql, string DistributorId, string ClientID, string WarehouseID, string UserID, string Password)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ExecuteSQLStmt Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();

        try
        {
            Con.ConnectionString = ConnectionString;
            Con.Open();
            OdbcCommand SQLCommand = new OdbcCommand(sql, Con);
            SQLCommand.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
            SQLCommand.Parameters.Add(new OdbcParameter("ClientID", OdbcType.VarChar)).Value = ClientID;
            SQLCommand.Parameters.Add(new OdbcParameter("WarehouseID", OdbcType.VarChar)).Value = WarehouseID;
            SQLCommand.Parameters.Add(new OdbcParameter("UserID", OdbcType.VarChar)).Value = UserID;
            SQLCommand.Parameters.Add(new OdbcParameter("Password", OdbcType.VarChar)).Value = Password;
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            SQLCommand.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            SQLCommand.Dispose();


            Con.Close();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, ExecuteSQLStmt Function", MyException.Message.ToString());
            Console.WriteLine(MyException.Message.ToString());
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
    }
    /// <summary>
    /// Works like ExecuteSQLStmtInsert with a different binding order: ClientID, WarehouseID,
    /// UserID, Password, then DistributorId last. The statement's markers must appear in that
    /// sequence, for example four SET values followed by a DistributorId condition.
    /// </summary>
    public void ExecuteSQLStmtUpdate(string ConnectionString, string sql, string ClientID, string WarehouseID, string UserID, string Password, string DistributorId)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ExecuteSQLStmt Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();

        try
        {
            Con.ConnectionString = ConnectionString;
            Con.Open();
            OdbcCommand SQLCommand = new OdbcCommand(sql, Con);
            SQLCommand.Parameters.Add(new OdbcParameter("ClientID", OdbcType.VarChar)).Value = ClientID;
            SQLCommand.Parameters.Add(new OdbcParameter("WarehouseID", OdbcType.VarChar)).Value = WarehouseID;
            SQLCommand.Parameters.Add(new OdbcParameter("UserID", OdbcType.VarChar)).Value = UserID;
            SQLCommand.Parameters.Add(new OdbcParameter("Password", OdbcType.VarChar)).Value = Password;
            SQLCommand.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            SQLCommand.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            SQLCommand.Dispose();


            Con.Close();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, ExecuteSQLStmt Function", MyException.Message.ToString());
            Console.WriteLine(MyException.Message.ToString());
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
    }
    /// <summary>
    /// Returns the whole of TableName as a DataTable of that name, ready for binding to a list.
    /// Errors are logged, and the DataSet is returned as far as it was filled.
    /// </summary>
    public  DataSet FillDropDown(string connectionString, string TableName)
    {
        DataSet dataset = new DataSet();
        OdbcConnection Con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillDropDown Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string strSQL = "Select * from " + TableName;
            OdbcDataAdapter da = new OdbcDataAdapter(strSQL, Con);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dataset, TableName);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            Con.Close();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, FillDropDown Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return dataset;
    }
    /// <summary>
    /// Returns branch rows for a login. These are the SubGroupMaster rows in group BRANCH whose id
    /// is the branch of some user located in an area under one of the login's mapped areas, plus
    /// branch rows that no pcustomer row refers to. UNION drops duplicate rows, and the result is
    /// sorted by name. The result table gets the default name Table.
    /// </summary>
    public DataSet NewFillDropDown(string connectionString, string loginid)
    {
        DataSet dataset = new DataSet();
        OdbcConnection Con = new OdbcConnection(connectionString);
        OdbcCommand Command = new OdbcCommand();

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillDropDown Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            // An area counts as under a mapped area when its AreaParentId text contains the mapped
            // area id anywhere, through LIKE '%' + id + '%'. This is a substring match on the
            // stored parent list, not an exact comparison.
            string strSQL = "Select * from SubGroupMaster where groupID = 'BRANCH' and id in(select distinct branchid from usermaster where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like('%' + a.UserAreaId + '%'))) union SELECT *FROM SUBGROUPMASTER where id not in (select distinct branchid from pcustomer   where branchid is not null) and groupid = 'branch'  order by name";
            Command = new OdbcCommand(strSQL, Con);
            // The only ? marker sits in the UserAreaMapping subquery, so loginid is the single
            // bound value.
            Command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = loginid;
            OdbcDataAdapter da = new OdbcDataAdapter(Command);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dataset);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            Con.Close();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, FillDropDown Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return dataset;
    }
    /// <summary>
    /// Reads TableName and returns the SubGroupId of the first row the reader delivers, as a
    /// string. An empty table or an OdbcException gives an empty string. With no ORDER BY, the
    /// database decides which row comes first. A table without a SubGroupId column makes GetOrdinal
    /// throw IndexOutOfRangeException, which is not an OdbcException and so leaves this method.
    /// </summary>
    public string AssignToDropDown(string connectionString, string TableName)
    {
        string strid = "";
        string strSQL = "";
        OdbcConnection Con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, AssignToDropDown Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            strid = string.Empty;
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            strSQL = "Select * from " + TableName;
            OdbcCommand Command = new OdbcCommand();
            Command.Connection = Con;
            Command.CommandText = strSQL;
            OdbcDataReader dr = Command.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (dr.Read())
            {
                strid = dr.GetValue(dr.GetOrdinal("SubGroupId")).ToString();
            }

            Con.Close();
            
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, AssignToDropDown Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
        return strid;
    }
    /// <summary>
    /// Returns SubGroupId from the first ITEMDETAILS row matching groupID and ItemId, bound in that
    /// order to the two ? markers. It returns an empty string when no row matches or an
    /// OdbcException occurs.
    /// </summary>
    public string ItemAssignToDropDown(string connectionString,string groupID, string ItemId)
    {
        string strid = "";
        string strSQL = "";
        OdbcConnection Con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, AssignToDropDown Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            strid = string.Empty;
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            strSQL = "Select * from ITEMDETAILS where groupID=? and ItemId=?";
            OdbcCommand Command = new OdbcCommand();
            Command = new OdbcCommand(strSQL, Con);
            Command.Parameters.Add(new OdbcParameter("groupID", OdbcType.VarChar)).Value = groupID;
            Command.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
            OdbcDataReader dr = Command.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (dr.Read())
            {
                strid = dr.GetValue(dr.GetOrdinal("SubGroupId")).ToString();
            }

            Con.Close();

        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, AssignToDropDown Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
        return strid;
    }
    /// <summary>
    /// Performs the same lookup as ItemAssignToDropDown, on DISTRIBUTORDETAILS keyed by groupID and
    /// DISTRIBUTORId.
    /// </summary>
    public string NewAssignToDropDown(string connectionString, string groupID, string DISTRIBUTORId)
    {
        string strid = "";
        string strSQL = "";
        OdbcConnection Con = new OdbcConnection(connectionString);
        
       
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, AssignToDropDown Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            strid = string.Empty;
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            strSQL = "Select * from DISTRIBUTORDETAILS where groupID=? and DISTRIBUTORId=?";

            OdbcCommand Command = new OdbcCommand();
            Command = new OdbcCommand(strSQL, Con);
            Command.Parameters.Add(new OdbcParameter("groupID", OdbcType.VarChar)).Value = groupID;
            Command.Parameters.Add(new OdbcParameter("DISTRIBUTORId", OdbcType.VarChar)).Value = DISTRIBUTORId;
            OdbcDataReader dr = Command.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (dr.Read())
            {
                strid = dr.GetValue(dr.GetOrdinal("SubGroupId")).ToString();
            }

            Con.Close();

        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, AssignToDropDown Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
        return strid;
    }
    /// <summary>
    /// Performs the same lookup as ItemAssignToDropDown, on CustomerDETAILS keyed by groupID and
    /// CustomerId.
    /// </summary>
    public string CustomerAssignToDropDown(string connectionString, string groupID, string CustomerId)
    {
        string strid = "";
        string strSQL = "";
        OdbcConnection Con = new OdbcConnection(connectionString);


        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, AssignToDropDown Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            strid = string.Empty;
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            strSQL = "Select * from CustomerDETAILS where groupID= ? and CustomerId= ?";

            OdbcCommand Command = new OdbcCommand();
            Command = new OdbcCommand(strSQL, Con);
            Command.Parameters.Add(new OdbcParameter("groupID", OdbcType.VarChar)).Value = groupID;
            Command.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = CustomerId;
          
            OdbcDataReader dr = Command.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (dr.Read())
            {
                strid = dr.GetValue(dr.GetOrdinal("SubGroupId")).ToString();
            }

            Con.Close();

        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, AssignToDropDown Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
        return strid;
    }
    /// <summary>
    /// Runs any select query. With an empty tableName, the result takes the adapter's default name
    /// Table, and several result sets fill Table, Table1 and so on. Otherwise the first table is
    /// named tableName. Errors are logged, and the DataSet is returned as filled so far.
    /// </summary>
    public  DataSet FillCombo(string connectionString, string tableName, string query)
    {
        DataSet dataset = new DataSet();
        OdbcConnection Con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            // Before Filling DataSet
            OdbcDataAdapter da = new OdbcDataAdapter(query, Con);
            da.SelectCommand.CommandTimeout = 0;
            if (tableName == "")
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                da.Fill(dataset);
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                da.Fill(dataset, tableName);
            }
            // After Filling DataSet
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            Con.Close();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, FillCombo Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return dataset;
    }
    /// <summary>
    /// Lists the areas a login may pick. It takes each area id found as a child or parent in
    /// areatree and joins it to AreaParentList for its name. An area is kept when its AreaParentId
    /// contains one of the login's mapped area ids and its level differs from the literal excluded
    /// one. Rows come back distinct as Id and Name, ordered by name, with tableName naming the
    /// table as in FillCombo.
    /// </summary>
    public DataSet FillCombostrLoginId(string connectionString, string tableName,string strLoginId)
    {
        OdbcCommand Command = new OdbcCommand();
        DataSet dataset = new DataSet();
     
        OdbcConnection Con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            Command.Connection = Con;
            string sql = "select distinct AreaParentList.Areaid as Id,AreaParentList.AREA as Name from(select areaid as id,levelid from areatree union select parentid as id,levelid from areatree) as AREATREE,AreaParentList,(select UserAreaId from UserAreaMapping where UserId =? ) as usermultiarea where AREATREE.levelid not in('0000000007') and AREATREE.id = AreaParentList.Areaid and AreaParentId like '%' + usermultiarea.UserAreaId + '%' order by AreaParentList.AREA";
            Command = new OdbcCommand(sql, Con);
            Command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId; 
            // The adapter is first built on the raw text, which has no parameter. Swapping in
            // Command as SelectCommand is what supplies the UserId value for the ? marker.
            OdbcDataAdapter da = new OdbcDataAdapter(sql, Con);
            da.SelectCommand = Command;

            // Before Filling DataSet
            
           
            if (tableName == "")
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                da.Fill(dataset);
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                da.Fill(dataset, tableName);
            }
            da.SelectCommand.CommandTimeout = 0;
            // After Filling DataSet
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            Con.Close();
            
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, FillCombostrLoginId Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return dataset;
    }
    /// <summary>
    /// Lists areas for a login relative to area Id. The WHERE clause uses AND to join the login's
    /// mapped areas with a test that the area's level equals the level of Id's parent. It then
    /// adds, with OR, a test for areas whose level is that parent level minus one. Rows come back
    /// as Id and Name, ordered by name.
    /// </summary>
    public DataSet FillCombostrLogin(string connectionString, string tableName, string strLoginId,string Id)
    {
        OdbcCommand Command = new OdbcCommand();
        DataSet dataset = new DataSet();

        OdbcConnection Con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            Command.Connection = Con;
           
            string sql = "Select AreaParentList.Areaid as Id,AreaParentList.AREA as Name FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%' and Areaid in (select areaid from areatree where levelid in (select levelid from areatree where areaid in (select parentid from areatree where areaid=?)))"+
                          " or Areaid in (select areaid from areatree where levelid in (select levelid-1 from areatree where areaid in (select parentid from areatree where areaid=?))) ORDER BY Name";
            Command = new OdbcCommand(sql, Con);
            // The three markers bind by position: strLoginId first, then Id twice, because the
            // same area id feeds both parent-level subqueries.
            Command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
            Command.Parameters.Add(new OdbcParameter("areaid", OdbcType.VarChar)).Value = Id;
            Command.Parameters.Add(new OdbcParameter("areaid", OdbcType.VarChar)).Value = Id;
            OdbcDataAdapter da = new OdbcDataAdapter(sql, Con);
            da.SelectCommand = Command;

            // Before Filling DataSet


            if (tableName == "")
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                da.Fill(dataset);
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                da.Fill(dataset, tableName);
            }
            da.SelectCommand.CommandTimeout = 0;
            // After Filling DataSet
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            Con.Close();

        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, FillCombostrLoginId Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return dataset;
    }
    /// <summary>
    /// Fills from a command the caller has fully prepared, connection and parameters included, and
    /// opens or closes nothing itself. DbDataAdapter.Fill opens a closed connection and closes it
    /// afterwards, but leaves an already open one open, so the caller keeps ownership of the
    /// connection.
    /// </summary>
    public DataSet NewFillCombo(string tableName,OdbcCommand cmd)
    {
        DataSet dataset = new DataSet();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            // Before Filling DataSet
            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;
            if (tableName == "")
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                da.Fill(dataset);
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                da.Fill(dataset, tableName);
            }
            // After Filling DataSet
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, FillCombo Function", MyException.ToString());

        }
        
        return dataset;
    }
    /// <summary>
    /// Runs a caller query that expects one ? marker, bound to strLoginId as VarChar, and returns
    /// its rows in the default-named table. Errors are logged, and the DataSet is returned as
    /// filled so far.
    /// </summary>
    public DataSet FillComboQuery(string connectionString, string query,string strLoginId)
    {
        DataSet dataset = new DataSet();
        OdbcConnection Con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            // Before Filling DataSet
            OdbcCommand Command = new OdbcCommand();
            Command = new OdbcCommand(query, Con);
            Command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId; 
            OdbcDataAdapter da = new OdbcDataAdapter(Command);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dataset); 
            // After Filling DataSet
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            Con.Close();
            
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            Con.Close();

        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, FillCombo Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return dataset;
    }
    
  
    /// <summary>
    /// Records that a user ran a report and keeps that user's RecentReport list within the cap read
    /// from the settings row MAXRECENTREPORT. It first trims the oldest entries when the list is at
    /// or over the cap. It then either inserts a new row or refreshes the time and title of an
    /// existing row with the same control, procedure, parameter and criteria. An OdbcException is
    /// logged and swallowed.
    /// </summary>
    public  void InsertRecentReport(string ConnectionString, string userId, string executeDateTime, string reportTitle,string controlId, string procedureName, string parameter, string reportCriteria, string askForDate)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, InsertTimeStamp Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        int count = 0;
        int msgCount=0;

        OdbcConnection Con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction transaction = null;
        string sqlexe;
        
        try
        {
            Con.ConnectionString = ConnectionString;
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd.Connection = Con;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
           
            sqlexe = "select name from settings where id='MAXRECENTREPORT'";
            OdbcCommand maxrecentreport = new OdbcCommand(sqlexe, Con);
            // The cap is parsed from the setting's name column, and with no such row or a NULL it
            // stays 0. int.Parse throws FormatException on non-numeric text, which is not caught
            // here.
            object obj = maxrecentreport.ExecuteScalar();
            if (obj != null && obj != System.DBNull.Value)
            {
                count = int.Parse(obj.ToString());
            }

            sqlexe = "select count(*) from RecentReport where userid=?";
            maxrecentreport = new OdbcCommand(sqlexe, Con);
            AddVarCharParameter(maxrecentreport, "userid", userId);
            obj = maxrecentreport.ExecuteScalar();
            if (obj != null && obj != System.DBNull.Value)
            {
                msgCount = int.Parse(obj.ToString());
            }

            // Deletes msgCount - count + 1 of the user's oldest rows by ExecuteDateTime, leaving
            // room for one more. With a cap of 10 and 12 rows, 3 go, leaving 9, so an insert
            // brings the list to 10. With a cap of 0 from a missing setting, the number deleted
            // equals the row count, so the user's whole list is cleared first.
            if (msgCount >= count)
            {
                int a = msgCount - count;
                if (a >= 0)
                {
                    a = a + 1;
                    // The computed count is written into the SQL text as a number, while the user
                    // id stays a bound parameter.
                    sqlexe = "delete RecentReport where id in (select top "+a+" id from RecentReport where UserId=? order by ExecuteDateTime )";
                    cmd.CommandText = sqlexe;
                    cmd.Parameters.Clear();
                    AddVarCharParameter(cmd, "UserId", userId);
                    cmd.ExecuteNonQuery();
                }
                    
                }

                int chcount = 0;
                // Looks for an existing entry for the same user, control, procedure, parameter and
                // criteria, with the five values bound in that order. A NULL stored in any of
                // those columns never equals the bound value, since AddVarCharParameter sends null
                // arguments as empty strings.
                sqlexe = "set quoted_identifier off; select count(Id) from RecentReport where userid=? and Controlid= ? and ProcedureName= ? and Parameter = ? and criteria =?";
                maxrecentreport = new OdbcCommand(sqlexe, Con);
                AddVarCharParameter(maxrecentreport, "userid", userId);
                AddVarCharParameter(maxrecentreport, "Controlid", controlId);
                AddVarCharParameter(maxrecentreport, "ProcedureName", procedureName);
                AddVarCharParameter(maxrecentreport, "Parameter", parameter);
                AddVarCharParameter(maxrecentreport, "criteria", reportCriteria);
                obj = maxrecentreport.ExecuteScalar();
                if (obj != null && obj != System.DBNull.Value)
                {
                    chcount = int.Parse(obj.ToString());
                }

                if (chcount == 0)
                {
                    // With no column list, the seven bound values plus getdate() must line up with
                    // the table's insertable columns in declared order: user id, execution time,
                    // title, control id, procedure, parameter, criteria, ask-for-date.
                    sqlexe = "Insert Into RecentReport Values(?,getdate(),?,?,?,?,?,?)";
                    cmd.CommandText = sqlexe;
                    cmd.Parameters.Clear();
                    AddVarCharParameter(cmd, "UserId", userId);
                    AddVarCharParameter(cmd, "ReportTitle", reportTitle);
                    AddVarCharParameter(cmd, "Controlid", controlId);
                    AddVarCharParameter(cmd, "ProcedureName", procedureName);
                    AddVarCharParameter(cmd, "Parameter", parameter);
                    AddVarCharParameter(cmd, "criteria", reportCriteria);
                    AddVarCharParameter(cmd, "AskForDate", askForDate);
                    cmd.ExecuteNonQuery();
                    
                }
                else
                {
                    // ReportTitle binds first because its marker comes before the five WHERE
                    // markers.
                    sqlexe = "Update RecentReport set ExecuteDateTime = getdate(), ReportTitle=? where userid=? and Controlid= ? and ProcedureName= ? and Parameter = ? and criteria =? ";
                    cmd.CommandText = sqlexe;
                    cmd.Parameters.Clear();
                    AddVarCharParameter(cmd, "ReportTitle", reportTitle);
                    AddVarCharParameter(cmd, "userid", userId);
                    AddVarCharParameter(cmd, "Controlid", controlId);
                    AddVarCharParameter(cmd, "ProcedureName", procedureName);
                    AddVarCharParameter(cmd, "Parameter", parameter);
                    AddVarCharParameter(cmd, "criteria", reportCriteria);
                cmd.ExecuteNonQuery();
                }


            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            

           
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, InsertTimeStamp Function", MyException.ToString());
            if (transaction != null)
            {
                transaction.Rollback();
            }
            Console.WriteLine(MyException.Message.ToString());
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
    }
    /// <summary>
    /// Inserts one row of Id and the trimmed WhereClause into STOREDPROCEDUREWHERECLAUSE inside a
    /// transaction. It commits on success and rolls back when an OdbcException is caught. With no
    /// column list, the two values fill the table's columns in declared order. A null WhereClause
    /// makes Trim throw NullReferenceException, which is not caught here.
    /// </summary>
    public  void InsertTimeStamp(string ConnectionString, string Id, string WhereClause)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, InsertTimeStamp Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction transaction = null;

        try
        {
            Con.ConnectionString = ConnectionString;
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            transaction = Con.BeginTransaction();
            cmd.Connection = Con;
            cmd.Transaction = transaction;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            string sqlexe = "Insert Into STOREDPROCEDUREWHERECLAUSE Values(?,?)";
            cmd.CommandText = sqlexe;
            AddVarCharParameter(cmd, "Id", Id);
            AddVarCharParameter(cmd, "WhereClause", WhereClause.Trim());
            cmd.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            transaction.Commit();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, InsertTimeStamp Function", MyException.ToString());
            if (transaction != null)
            {
                transaction.Rollback();
            }
            Console.WriteLine(MyException.Message.ToString());
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
    }
    /// <summary>
    /// Runs tableName as the entire SQL text, not as a table name, and returns its result sets.
    /// Unlike most fillers here, it catches every exception type, logging it and returning the
    /// DataSet as far as it was filled.
    /// </summary>
    public DataSet ROWCOUNT(string ConnectionString, string tableName)
    {
        DataSet dataset = new DataSet();
        OdbcConnection Con = new OdbcConnection(ConnectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ROWCOUNT Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string strSQL = "";
            strSQL = tableName;
            OdbcDataAdapter da = new OdbcDataAdapter(strSQL, Con);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dataset);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            Con.Close();
            
        }
        catch (Exception MyException)
        {
            exp.WriteToLog("GenClass Class, ROWCOUNT Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
        return dataset;
    }
    /// <summary>
    /// Returns an open reader over the parameter and criteria of the RecentReport row whose id
    /// equals strQuery, with criteria prefixed by a fixed label. CommandBehavior.CloseConnection
    /// ties the connection to the reader, so the caller must close or dispose the reader to release
    /// it. Any exception is logged and null is returned, so callers must check for null before
    /// reading.
    /// </summary>
    public  OdbcDataReader SearchRecentRecord(string ConnectionString, string strQuery)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, SearchRecord Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcDataReader sqlReader = null;

        try
        {
            Con = new OdbcConnection(ConnectionString);

            Con.Open();

            string sqlexe = "select parameter, 'Recent Report Criteria: ' + criteria as criteria from RecentReport where id=?";
            cmd = new OdbcCommand(sqlexe, Con);
            AddVarCharParameter(cmd, "id", strQuery);
            cmd.CommandTimeout = 0;

            sqlReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            
          
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            
            
        }
        catch (Exception MyException)
        {
            exp.WriteToLog("GenClass Class, SearchRecord Function", MyException.ToString());

        }
        return sqlReader;
    }
    /// <summary>
    /// Runs any query and returns its open reader, which owns the connection through
    /// CommandBehavior.CloseConnection and must be closed by the caller. On any exception the
    /// connection is closed and null is returned.
    /// </summary>
    public  OdbcDataReader SearchRecord(string ConnectionString, string strQuery)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, SearchRecord Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcDataReader sqlReader = null;

        try
        {
            Con = new OdbcConnection(ConnectionString);
           
            Con.Open();
           
            cmd = new OdbcCommand(strQuery, Con);
            cmd.CommandTimeout = 0;

            sqlReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
             
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
           
           
        }
        catch (Exception MyException)
        {
            exp.WriteToLog("GenClass Class, SearchRecord Function", MyException.ToString());
            Con.Close();
        }
        return sqlReader;
    }
    /// <summary>
    /// Works like SearchRecord but can bind optional values to ? markers in strQuery. Parameters
    /// are added in the order alias, then mid, and ODBC matches them to markers by position, so the
    /// query must list its markers in that order. Prepare is called only when at least one of the
    /// two values is non-empty. Start and end entries are written to the log on each successful
    /// call.
    /// </summary>
    public OdbcDataReader SearchRecordAlias(string ConnectionString, string strQuery, string alias="", string mid="")
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, SearchRecord Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcDataReader sqlReader = null;

        try
        {
            Con = new OdbcConnection(ConnectionString);

            Con.Open();
            exp.WriteToLog("GenClass Class, SearchRecordAlias Function_Start Open database","");
            cmd = new OdbcCommand(strQuery, Con);
            if(alias !="" || mid !="")
            {
                if(alias !="")
                {
                    cmd.Parameters.Add(new OdbcParameter("ALIAS", OdbcType.VarChar)).Value = alias;
                
                }
                if(mid !="" || mid !="0")
                {
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = mid;
                
                }
                cmd.Prepare();
            }
            cmd.CommandTimeout = 0;

            sqlReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            
            
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            exp.WriteToLog("GenClass Class, SearchRecordAlias Function_Start close database Connection","");

        }
        catch (Exception MyException)
        {
            exp.WriteToLog("GenClass Class, SearchRecord Function", MyException.ToString());
            Con.Close();
        }
        return sqlReader;
    }
    /// <summary>
    /// Works like SearchRecordAlias, with erpcode in place of alias and id in place of mid. The
    /// markers in strQuery bind in that order.
    /// </summary>
    public OdbcDataReader SearchRecordSubgroupErpCode(string ConnectionString, string strQuery, string erpcode = "", string id = "")
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, SearchRecord Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcDataReader sqlReader = null;

        try
        {
            Con = new OdbcConnection(ConnectionString);

            Con.Open();
            exp.WriteToLog("GenClass Class, SearchRecordAlias Function_Start Open database", "");
            cmd = new OdbcCommand(strQuery, Con);
            if (erpcode != "" || id != "")
            {
                if (erpcode != "")
                {
                    cmd.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = erpcode;

                }
                if (id != "" || id != "0")
                {
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = id;

                }
                cmd.Prepare();
            }
            cmd.CommandTimeout = 0;

            sqlReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);


            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            exp.WriteToLog("GenClass Class, SearchRecordAlias Function_Start close database Connection", "");

        }
        catch (Exception MyException)
        {
            exp.WriteToLog("GenClass Class, SearchRecord Function", MyException.ToString());
            Con.Close();
        }
        return sqlReader;
    }
    /// <summary>
    /// Works like SearchRecordAlias with three possible values. When erpcode is non-empty, erpcode
    /// and then type are bound, so type is sent only together with an ERP code; mid follows. The
    /// markers in strQuery must appear in that order.
    /// </summary>
    public  OdbcDataReader SearchRecordERPCODE(string ConnectionString, string strQuery,string type,string erpcode="",string mid="")
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, SearchRecord Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcDataReader sqlReader = null;

        try
        {
            Con = new OdbcConnection(ConnectionString);

            Con.Open();
              cmd = new OdbcCommand(strQuery, Con);
              if (erpcode != "" || mid!="")
              {
                  if (erpcode != "")
                  {
                      cmd.Parameters.Add(new OdbcParameter("ERPCODE", OdbcType.VarChar)).Value = erpcode;
                      cmd.Parameters.Add(new OdbcParameter("type", OdbcType.VarChar)).Value = type;
                  }
                  if (mid != "" || mid != "0")
                  {
                      cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = mid;

                  }
                  cmd.Prepare();
              }
              cmd.CommandTimeout = 0;

            sqlReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            
         
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

        }
        catch (Exception MyException)
        {
            exp.WriteToLog("GenClass Class, SearchRecord Function", MyException.ToString());
            Con.Close();
        }
        return sqlReader;
    }
    /// <summary>
    /// Wraps a table in a new DataSet. The table is copied because a DataTable can belong to only
    /// one DataSet, and adding one that already has an owner throws ArgumentException. The copy
    /// also leaves the original unchanged. A null table gives an empty DataSet.
    /// </summary>
    public DataSet DataTableToDataSet(DataTable dataTable)
    {
        DataSet dataSet = new DataSet();
        if (dataTable != null)
        {
            dataSet.Tables.Add(dataTable.Copy());
        }
        return dataSet;
    }
    /// <summary>
    /// Returns the Id of the first row whose FieldName equals Value, or 0 when none matches, the Id
    /// is NULL, or an OdbcException occurs. TableName and FieldName go into the SQL text, while
    /// Value is bound as VarChar under FieldName as its label. The Id must read as an integer
    /// string, or Convert.ToInt32 throws an exception this method does not catch.
    /// </summary>
    public  int GetID(string ConnectionString, string TableName, string FieldName, string Value)
    {
        int Result = 0;
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, GetNextID Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection(ConnectionString);
        OdbcDataReader dr;
        OdbcCommand cmd = new OdbcCommand();

        try
        {
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            string sql = "Select Id from " + TableName + " where " + FieldName + " = ?";
            cmd.Connection = Con;
            cmd.CommandText = sql;
            AddVarCharParameter(cmd, FieldName, Value);
            dr = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (dr.Read())
            {
                if (dr[0] != System.DBNull.Value)
                {
                    Result =  Convert.ToInt32(dr[0].ToString());
                }
                
            }
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, GetNextID Function", MyException.ToString());

        }
        finally
        {

            cmd.Dispose();
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }


        

        return Result;
    }
    /// <summary>
    /// Runs a caller query whose first column is expected to be a number, such as a MAX, and
    /// returns it plus one. A NULL result gives 1, or 0 when IsZero is true. No row at all, or an
    /// OdbcException, gives 0. This method writes no session markers.
    /// </summary>
    public int GetIntID(string ConnectionString, string Query, bool IsZero)
    {
        int Result = 0;
        OdbcConnection Con = new OdbcConnection(ConnectionString);
        try
        {
            Con.Open();
            OdbcCommand cmd = new OdbcCommand(Query, Con);
            OdbcDataReader dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                if (dr[0] != System.DBNull.Value)
                {
                    Result = Convert.ToInt32(dr[0].ToString());
                    // One is added here, so the query must return the current value, not the next
                    // one: a result of 41 returns 42.
                    Result++;
                }
                else
                    if (!IsZero)
                        Result = 1;
            }
            cmd.Dispose();
            dr.Dispose();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, GetIntID Function", MyException.ToString());
            
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
        return Result;
    }
    /// <summary>
    /// Returns distinct branch names and ids, as Name and id, for customers in areas under the
    /// login's mapped areas. It uses the same AreaParentId substring test as NewFillDropDown.
    /// </summary>
    public DataSet NewExecuteSQL(string ConnectionString, string strLoginId)
    {
        OdbcCommand Command = new OdbcCommand();
        DataSet dataset = new DataSet();

        OdbcConnection Con = new OdbcConnection(ConnectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillDropDown Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            Command.Connection = Con;
            string strSQL = "select distinct Branch as Name,BranchId as id from PCUSTOMER where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY NAME";
            Command = new OdbcCommand(strSQL, Con);
            Command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId; 
            Command.CommandTimeout = 0;
            OdbcDataAdapter da = new OdbcDataAdapter();
            da.SelectCommand = Command;

            da.Fill(dataset);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, NewExecuteSQL Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return dataset;
    }
    /// <summary>
    /// Runs any SQL with no time limit and returns all its result sets as tables Table, Table1 and
    /// so on. An OdbcException is logged, and the DataSet is returned as filled so far.
    /// </summary>
    public DataSet ExecuteSQL(string ConnectionString,string sql)
    {
        OdbcCommand Command = new OdbcCommand();
        DataSet dataset = new DataSet();

        OdbcConnection Con = new OdbcConnection(ConnectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillDropDown Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            Command.Connection = Con;
            Command.CommandText = sql;
            Command.CommandTimeout = 0;
            OdbcDataAdapter da = new OdbcDataAdapter();
            da.SelectCommand = Command;

            da.Fill(dataset);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, ExecuteSQL Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return dataset;
    }
    /// <summary>
    /// Returns the menu name of page filename from controlmaster, considering only entries whose
    /// menuid ends in .00, using the ConnectionString app setting. The raw name is stored in
    /// Session ControlName before any suffix is added. When isMaster is 1 and the name lacks the
    /// word Master, " Master" is appended: Customer becomes Customer Master. With no row found, the
    /// heading is empty and becomes " Master".
    /// </summary>
    public string getPageHeading(string filename, int isMaster)
    {
        OdbcConnection Con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string pageHeading = "";

        try
        {
            Con.Open();
            OdbcCommand Command;
            // For this page only, the url is matched with LIKE filename%, so a stored url that
            // starts with the name and carries more text after it also matches.
            if (filename == "CustomerHistory.aspx")
            {
                Command = new OdbcCommand("select name from controlmaster where url like ? and menuid like '%.00'", Con);
                AddVarCharParameter(Command, "url", filename + "%");
            }
            else
            {
                Command = new OdbcCommand("select name from controlmaster where url=? and menuid like '%.00'", Con);
                AddVarCharParameter(Command, "url", filename);
            }
             
            object obj = Command.ExecuteScalar();
            if (obj != null && obj != System.DBNull.Value)
                pageHeading = obj.ToString();
            HttpContext.Current.Session["ControlName"] = pageHeading;
            if (isMaster == 1 && !pageHeading.Contains("Master"))
                pageHeading = pageHeading + " Master";
           
        }
        catch (Exception MyException)
        {
            exp.WriteToLog("GenClass Class, getPageHeading Function", MyException.ToString());
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
        return pageHeading;
    }
    /// <summary>
    /// Returns the first column of the first row as a string, or an empty string for no row, a NULL
    /// value or an OdbcException. FindNameById relies on this empty result to mean that no name was
    /// found.
    /// </summary>
    public string ReturnScaler(string connectionString,string Query)
    {
        string Result = "";
        OdbcConnection Con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ReturnScaler Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Con.Open();
            // Assign Command
            OdbcCommand Command = new OdbcCommand(Query,Con);
            Command.CommandTimeout = 0;
            object obj = Command.ExecuteScalar();
            if (obj != null && obj != System.DBNull.Value)
                Result = obj.ToString();
          
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, ReturnScaler Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return Result;
    }
    /// <summary>
    /// Gives the same result as ExecuteSQL but never touches the session, so it does not need the
    /// session state of a web request.
    /// </summary>
    public DataSet FillDictionary(string ConnectionString,string sql)
    {
        
       OdbcCommand Command = new OdbcCommand();
        DataSet dataset = new DataSet();
        OdbcConnection Con = new OdbcConnection(ConnectionString);
        try
        {
            Con.Open();
            Command.Connection = Con;
            Command.CommandText = sql;
            Command.CommandTimeout = 0;
            OdbcDataAdapter da = new OdbcDataAdapter();
            da.SelectCommand = Command;

            da.Fill(dataset);
            
       }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, ExecuteSQL Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

        return dataset;
    }
    /// <summary>
    /// Builds a form label from a control id, using the display name from
    /// ReportControlMaster.DicReportControlMaster when the id is a key and the id itself otherwise.
    /// The first letter is upper-cased, the rest lower-cased, and " :" added, so CUSTOMER GROUP
    /// becomes Customer group :. An empty name makes the [0] index throw; the catch logs it and the
    /// result stays empty.
    /// </summary>
    public string getLabelName(string controlid)
    {
        string str = ""; 
        try
        {
            

                if (ReportControlMaster.DicReportControlMaster.ContainsKey(controlid))
                {
                    str = char.ToUpper(ReportControlMaster.DicReportControlMaster[controlid][0]) +
                  ReportControlMaster.DicReportControlMaster[controlid].Substring(1).ToLower() + " :";
                }
                else
                {
                    str = char.ToUpper(controlid[0]) + controlid.Substring(1).ToLower() + " :";
                }

           

        }
        catch (Exception MyException)
        {
            exp.WriteToLog("GenClass Class, getLabelName Function", MyException.ToString());

        }
        return str;

    }
    /// <summary>
    /// Opens the workbook at strFilePath in Excel and saves it back to the same path in the
    /// xlWorkbookNormal format, then closes the workbook and quits Excel. Alerts are switched off
    /// around SaveAs so Excel does not prompt about replacing the file. This needs Excel installed
    /// where the code runs, and any COM error passes straight to the caller.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        Excel.Application oExcel = new Excel.ApplicationClass();
        oExcel.SheetsInNewWorkbook = 1;
        Excel.Workbook oBook = oExcel.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
          Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
          Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        oExcel.DisplayAlerts = false;
        oBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing,
          false, //Read-Only Recommended
          false, //Create Backup
          Excel.XlSaveAsAccessMode.xlNoChange,
          Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing,
          Type.Missing, Type.Missing);
        oExcel.DisplayAlerts = true;
        oBook.Close(true, strFilePath, Type.Missing);
        //Quit the Excel application
        oExcel.Workbooks.Close();
        oExcel.Quit();
    }
    /// <summary>
    /// Runs caller SQL, such as an insert, and returns the identity value it produced, or 1 when
    /// that value is NULL. No row returns 0, and an OdbcException is logged and returns 0.
    /// </summary>
    public  int ReturnNewId(string ConnectionString, string sql)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ExecuteSQLStmt Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();
        OdbcCommand sqlcmd = null;
        int NewId = 0;

        try
        {
            Con.ConnectionString = ConnectionString;
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            // The extra select runs in the same batch, and so in the same scope, as the caller's
            // statement. That is what lets SQL Server's SCOPE_IDENTITY report the identity value
            // generated there.
            sql = sql + "; SELECT SCOPE_IDENTITY () As NewID";
            sqlcmd = new OdbcCommand(sql, Con);
            // Only the first result set the reader exposes is read, so sql itself should produce
            // no rows. Otherwise that set lacks a NewID column and the lookup throws
            // IndexOutOfRangeException.
            OdbcDataReader sqlR = sqlcmd.ExecuteReader();
            if (sqlR.HasRows)
            {
                sqlR.Read();
                if (sqlR["NewID"] == System.DBNull.Value)
                {
                    NewId = 1;
                }
                else
                {
                    // SCOPE_IDENTITY yields a numeric value. Convert.ToInt32 converts it to int
                    // and throws OverflowException beyond the int range.
                    NewId = Convert.ToInt32(sqlR["NewID"]);
                }
                
            }
            sqlR.Close();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            sqlcmd.Dispose();
            
            Con.Close();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, ExecuteSQLStmt Function", MyException.Message.ToString());
            
            return NewId;
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
        return NewId;
    }
    
    /// <summary>
    /// Renames the columns of the first table in ds for display. Each column name is first looked
    /// up in Reportcontrolmaster and replaced by its controlname when found. Brace and colon markup
    /// in the original name is then stripped, and any such result replaces the looked-up name. ds
    /// must hold at least one table, since Tables[0] otherwise throws outside the OdbcException
    /// catch. A rename that collides with another column's name throws DuplicateNameException,
    /// which is also not caught.
    /// </summary>
    public void RemoveUnwantedCharacterInReports(string ConnectionString, DataSet ds)
    {
        OdbcConnection Con = new OdbcConnection();

        try
        {
            Con.ConnectionString = ConnectionString;
            
            int colcount = ds.Tables[0].Columns.Count;

            string colname = "";
            for (int i = 0; i < colcount; i++)
            {
                // The connection opens on the first column and is reused for every lookup, then
                // closed in finally.
                if (Con.State == ConnectionState.Closed)
                    Con.Open();

                colname = ds.Tables[0].Columns[i].ColumnName.ToString();
                int availableIndex = 0;
                int startIndex = 0;
                // The lookup uses the column's original name as controlid. No row gives null, but
                // a NULL controlname comes back as DBNull, and the string cast then throws
                // InvalidCastException.
                OdbcCommand cmdrm = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", Con);
                AddVarCharParameter(cmdrm, "controlid", colname);
                string controlName = (string)cmdrm.ExecuteScalar();
                if (controlName != null)
                {
                    ds.Tables[0].Columns[i].ColumnName = controlName;
                }
                // Removes the first {...} segment of a name that starts with a brace, so
                // {abc}Sales becomes Sales. A name with { but no } gives an empty segment, and
                // Replace with an empty search string throws ArgumentException.
                if (colname.StartsWith("{"))
                {
                    string braceSegment = "";
                    availableIndex = colname.IndexOf("}");
                    startIndex = colname.IndexOf("{");
                    braceSegment = colname.Substring(startIndex, (availableIndex + 1) - startIndex);
                    colname = colname.Replace(braceSegment, "");
                    ds.Tables[0].Columns[i].ColumnName = colname;
                }
                if (colname.IndexOf(":{") > 0 && colname.LastIndexOf(":") == 0)
                {
                    availableIndex = colname.IndexOf(":");
                    string strippedName = colname.Substring(availableIndex + 1);
                    colname = strippedName;
                    strippedName = colname.Replace(colname.Substring(colname.IndexOf(":{") + 1, 4), "");
                    colname = strippedName;
                    ds.Tables[0].Columns[i].ColumnName = strippedName;
                }
                else if (colname.IndexOf(":{") >= 0)
                {
                    // For names with :{...} markup, each span from :{ to the first } is replaced
                    // by a hyphen, a hyphen left at the front is dropped, and any remaining colons
                    // are removed. Sales:{x}Qty becomes Sales-Qty. Replace swaps every copy of the
                    // span at once, not just the first.
                    string str3 = "";
                    while (colname.IndexOf(":{") >= 0)
                    {
                        availableIndex = colname.IndexOf("}");
                        startIndex = colname.IndexOf(":{");
                        str3 = colname.Substring(startIndex, (availableIndex + 1) - startIndex);
                        colname = colname.Replace(str3, "-");
                        if (colname.IndexOf("-") == 0)
                        {
                            availableIndex = colname.IndexOf("-");
                            str3 = colname.Substring(availableIndex + 1);
                            colname = str3;
                        }
                    }
                    while (colname.IndexOf(":") >= 0)
                    {
                        str3 = colname.Substring(colname.IndexOf(":"), 1);
                        str3 = colname.Replace(str3, "");
                        colname = str3;
                    }
                    ds.Tables[0].Columns[i].ColumnName = colname;
                }
                else if (colname.IndexOf(":") >= 0)
                {
                    // Plain colons are all turned into hyphens by one Replace, and a single
                    // leading hyphen is dropped. For example, :Sales:Qty becomes -Sales-Qty and
                    // then Sales-Qty.
                    string str3 = "";
                    while (colname.IndexOf(":") >= 0)
                    {
                        str3 = colname.Substring(colname.IndexOf(":"), 1);
                        str3 = colname.Replace(str3, "-");
                        colname = str3;
                    }
                    if (colname.IndexOf("-") == 0)
                    {
                        availableIndex = colname.IndexOf("-");
                        str3 = colname.Substring(availableIndex + 1);
                        colname = str3;
                    }
                    ds.Tables[0].Columns[i].ColumnName = str3;
                }
            }
                // Also marks any pending row edits in the table as accepted, so they no longer
                // show as changes. The column renames above took effect when ColumnName was set.
                ds.Tables[0].AcceptChanges();
           
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, RemoveUnwantedCharacterInReports Function", MyException.Message.ToString());
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
    }
    /// <summary>
    /// Stores a filter description in Session under the key group, listing Name Like name and Alias
    /// Like alias for whichever values are non-empty. With name ab and alias empty, it stores Name
    /// Like ab. When both are empty nothing is written, so an earlier value under that key stays.
    /// Values are not quoted, and a null argument counts as non-empty.
    /// </summary>
    public void GetFilterString(string name, string alias, string group)
    {
        string filterText = "";
        if (name != "")
        {
            filterText = filterText + "Name Like " + name + ",";
        }
        if (alias != "")
        {
            filterText = filterText + "Alias Like " + alias + ",";
        }
        if (filterText != "")
        {
            // Substring drops the trailing comma that each appended part ends with.
            HttpContext.Current.Session[group] = filterText.Substring(0, filterText.Length - 1);
        }
    }
    /// <summary>
    /// Runs a statement with no time limit and reports success as true. On an OdbcException, both
    /// the SQL text and the message are logged and false is returned, while the finally block still
    /// closes the connection.
    /// </summary>
    public bool ExecuteSQLQuery(string ConnectionString, string sql)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ExecuteSQLQuery Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection();

        try
        {
            Con.ConnectionString = ConnectionString;
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            OdbcCommand SQLCommand = new OdbcCommand(sql, Con);
            SQLCommand.CommandTimeout = 0;
            SQLCommand.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            SQLCommand.Dispose();

            Con.Close();
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, ExecuteSQLQuery Function Query ", sql);
            exp.WriteToLog("GenClass Class, ExecuteSQLQuery Function", MyException.Message.ToString());
            Console.WriteLine(MyException.Message.ToString());
            return false;
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }
        return true;
    }
    /// <summary>
    /// Returns true when the query yields at least one row, whatever its values, and false for no
    /// rows or an OdbcException.
    /// </summary>
    public bool isRecordExists(string ConnectionString, string sqlQuery)
    {
        bool flag = false;
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, isRecordExists Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Con = new OdbcConnection(ConnectionString);
        OdbcDataReader dr;
        OdbcCommand cmd = new OdbcCommand();

        try
        {
            Con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            cmd.Connection = Con;

            cmd.CommandText = sqlQuery;
            cmd.CommandTimeout = 0;

            dr = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (dr.Read())
            {
                flag = true;
            }
        }
        catch (OdbcException MyException)
        {
            exp.WriteToLog("GenClass Class, isRecordExists Function", MyException.ToString());

        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
            cmd.Dispose();
        }




        return flag;
    }
    /// <summary>
    /// Validates an id for a report control type and returns it with its display name as id:name,
    /// or an empty string when no name is found. Single quotes in the value are doubled before it
    /// goes inside quoted SQL literals. Most ids are left-padded with zeros to 15 characters and
    /// DAY to 2, while codes, aliases and the other plain types are used as given. AREA with 42 and
    /// name North gives 000000000000042:North.
    /// </summary>
    public string FindNameById(string ControlName, string ControlValue)
    {
        // QueryValue goes into the SQL, while returnid is built from the unescaped ControlValue. A
        // null ControlValue leaves QueryValue null, so PadLeft throws NullReferenceException,
        // which the catch below logs and rethrows.
        string QueryValue = ControlValue == null ? null : ControlValue.Replace("'", "''");
        string returnstring = string.Empty;
        string returnid = string.Empty;
        string validatequery = string.Empty;
        try
        {            
            if (ControlName == "AREA")
            {
                validatequery = "select name from subgroupmaster where Id ='" + QueryValue.PadLeft(15, '0') + "' and GroupId='AREA'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTAREA")
            {
                validatequery = "select distinct Area from pdistributor where AreaId ='" + QueryValue.PadLeft(15, '0') + "'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTAREA")
            {
                validatequery = "select distinct Area from pcustomer where AreaId ='" + QueryValue.PadLeft(15, '0') + "'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTBRANCH")
            {
                validatequery = "select distinct Branch from pcustomer where BranchId ='" + QueryValue.PadLeft(15, '0') + "'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "FIRMNAME")
            {
                validatequery = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + QueryValue.PadLeft(15, '0') + "'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "PARTY")
            {
                validatequery = "select distinct PARTY from pcustomer where CustomerId ='" + QueryValue.PadLeft(15, '0') + "'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTBRANCH")
            {
                validatequery = "select distinct Branch from pdistributor where BranchId ='" + QueryValue.PadLeft(15, '0') + "'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTRIBUTOR" || ControlName == "DEFAULTDISTRIBUTOR")
            {
                validatequery = "select distributor from pdistributor where DistributorId ='" + QueryValue.PadLeft(15, '0') + "'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DEALERCODE")
            {
                validatequery = "select ERPCode from pdistributor where ERPCode ='" + QueryValue + "'";
                returnid = ControlValue;
            }
            else if (ControlName == "DISTRIBUTORGROUP")
            {
                validatequery = "select distinct DistributorGroup from pdistributor where DistributorId ='" + QueryValue.PadLeft(15, '0') + "'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEM")
            {
                validatequery = "select item from pitem where ItemId ='" + QueryValue.PadLeft(15, '0') + "'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEMERPCODE")
            {
                validatequery = "select ERPCode from pitem where ERPCode ='" + QueryValue + "'";
                returnid = ControlValue;
            }
            else if (ControlName == "ITEMALIAS")
            {
                validatequery = "select ItemAlias from pitem where ItemAlias ='" + QueryValue + "'";
                returnid = ControlValue;
            }
            else if (ControlName == "UOM")
            {
                validatequery = "select UOMDescription from UOMMaster where Id ='" + QueryValue + "'";
                returnid = ControlValue;
            }
            else if (ControlName == "MANAGER")
            {
                validatequery = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + QueryValue.PadLeft(15, '0') + "')";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SALESMAN")
            {
                validatequery = "select distinct CUSTOMERDIVISIONSALESMAN.SALESMAN from CUSTOMERDIVISIONSALESMAN where userid ='" + QueryValue.PadLeft(15, '0') + "'";
                returnid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SURGEON")
            {
                validatequery = "select distinct SurgeonName from SURGEONMASTER where Id ='" + QueryValue + "'";
                returnid = ControlValue;
            }
             else if (ControlName == "ROUTE")
            {
                validatequery = "select distinct RouteName from pcustomer where RouteId ='" + QueryValue + "'";
                returnid = ControlValue;
            }
             else if (ControlName == "YEAR")
             {
                 validatequery = "select distinct [year] from pdate where year ='" + QueryValue + "'";
                 returnid = ControlValue;
             }
            else if (ControlName == "MONTH")
            {
                validatequery = "select distinct [MonthName] from pdate where  [month] ='" + QueryValue + "'";
                returnid = ControlValue;
            }
            else if (ControlName == "DAY")
            {
                // Day numbers are padded to two digits, so 5 is looked up and returned as 05.
                validatequery = "select distinct [day] from pdate where [day] ='" + QueryValue.PadLeft(2, '0') + "'";
                returnid = ControlValue.PadLeft(2, '0');
            }
            else
            {
                // Item and customer attribute types read a column named after the type from Pitem
                // or PCustomer, filtered by the type name plus Id. For example, BRAND with 7
                // queries BRAND where BRANDId is 000000000000007. A type matched nowhere leaves
                // validatequery empty.
                switch (ControlName)
                {
                    case "FLAVOUR":
                    case "ITEMGROUP":
                    case "BRAND":
                    case "ITEMTYPE":
                    case "ITEMCLASS":
                    case "ITEMSIZE":
                    case "DIVISION": 
                        validatequery = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + QueryValue.PadLeft(15, '0') + "'";
                        returnid = ControlValue.PadLeft(15, '0');
                        break;
                    case "CUSTOMERCLASS":
                    case "CUSTOMERCLASS2":
                    case "CUSTOMERGROUP":
                    case "LICENCETYPE":
                    case "OCTROIZONE":
                    case "BRANCH":
                    case "CUSTOMERSUBSEGMENT":
                    case "CUSTOMERSEGMENT":
                        validatequery = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + QueryValue.PadLeft(15, '0') + "'";
                        returnid = ControlValue.PadLeft(15, '0');
                        break;
                }
                // Levels and Sequence
                string ProductLevel = ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                if (ProductLevel != "")
                {
                    ProductLevel = ProductLevel.Substring(0, ProductLevel.Length - 1).ToUpper();
                    string[] StrArrPrd = ProductLevel.Split(',');
                    if (System.Array.IndexOf(StrArrPrd, ControlName) >= 0)
                    {
                        validatequery = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + QueryValue.PadLeft(15, '0') + "'";
                        returnid = ControlValue.PadLeft(15, '0');
                    }
                }
                string AreaLevel = ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");
                if (AreaLevel != "")
                {
                    AreaLevel = AreaLevel.Substring(0, AreaLevel.Length - 1).ToUpper();
                    string[] StrArrArea = AreaLevel.Split(',');
                    if (System.Array.IndexOf(StrArrArea, ControlName) >= 0)
                    {
                        validatequery = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + QueryValue.PadLeft(15, '0') + "'";
                        returnid = ControlValue.PadLeft(15, '0');
                    }
                }
            }
            // A non-empty query runs through ReturnScaler on the app setting connection. Its empty
            // result on no row or failure leaves returnstring empty.
            if (validatequery.Trim() != "")
            {
                returnstring = ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], validatequery.Trim());
            }
        }
        catch (Exception  ex)
        {
            // The error is logged and rethrown, so unlike the database helpers this method passes
            // failures to its caller.
            exp.WriteToLog("SalesAnalysis page, FindNameById function", ex.Message);
            throw;
        }
        // The id prefix is added only when a name was found, so an unknown id returns an empty
        // string rather than id: alone.
        if (returnstring !="")
         returnstring = returnid + ":" + returnstring;
        return returnstring;
    }
    /// <summary>
    /// Adds a VarChar parameter whose name is only a label, since ODBC binds by position in the
    /// order parameters are added. A null value is sent as an empty string, so it never reaches the
    /// database as NULL and never matches a stored NULL.
    /// </summary>
    private void AddVarCharParameter(OdbcCommand command, string name, string value)
    {
        command.Parameters.Add(new OdbcParameter(name, OdbcType.VarChar)).Value = value ?? "";
    }

}
