/*
 * Creates or updates a user across UserMaster, OrganizationTree, UserReportingArea and puser, and
 * on update also customerdivisionsalesman, all inside one ODBC transaction; it also runs ad hoc
 * queries into a DataSet. Update opens its own connection, begins the transaction held in dmlTran,
 * and binds every value through SetParameters. Within the same transaction it reads back branch
 * and area names and the parent list so they can be copied into puser. It commits only after the
 * whole chosen branch succeeds. On failure it rolls back, logs through Export and rethrows. Search
 * returns a DataSet, or null if the connection cannot be opened.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Services.Protocols;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;

public class UserClass
{
    /// <summary>
    /// Held as a field so the catch blocks can reach it for rollback; each Update call replaces it.
    /// </summary>
    private OdbcTransaction dmlTran;
	Export exp = new Export();

    public UserClass()
	{
	}

    /// <summary>
    /// Clears the command's parameters, then adds one positional parameter per value, in order.
    /// Clear is needed because Update reuses a single command for every statement. A null value
    /// becomes an empty string, so it is stored as '' rather than SQL NULL.
    /// </summary>
    private static void SetParameters(OdbcCommand cmd, params object[] values)
    {
        cmd.Parameters.Clear();
        foreach (object value in values)
        {
            cmd.Parameters.AddWithValue("?", value ?? "");
        }
    }

    //-- Method to create or update a user/distributor in UserMaster/puser tables using userid as primary key.
    public void Update(string ConnectionString, string uId, string Name, string Addrees, string Pin, string Phone, string Fax, string Login, string Password, string Email, string Type, string BranchId, Char Flag, string Parent, Boolean loginStatus, string AreaId, string RptArea, Boolean IsActive, string ERPCode)
    {
        HttpContext.Current.Session["ErrorLocation"] = "UserClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        GenClass gen = new GenClass();
        OdbcConnection conn = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcDataReader dr;
        String sql;
        int id;
        String BranchName = "";
        String BranchAlias = "";
        String AreaName = "";
        String AreaAlias = "";
        String ParentIdList = "";
        try
        {
            conn.ConnectionString = ConnectionString;
            conn.Open();
            // Every later command sets Transaction to dmlTran, because ADO.NET refuses to run a
            // command on a connection with a pending transaction unless the command is enlisted in
            // it.
            dmlTran = conn.BeginTransaction();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            cmd.Connection = conn;
            //-- Inserting/Updating record in UserMaster/puser tables.
			if (Flag == '0')
			{
			    // Flag '0' means a new user. A fresh id is generated and padded by FillZero to
			    // width 15, and it replaces the uId argument.
			    HttpContext.Current.Session["ErrorPosition"] = "Inside If True Condition";
			    id = gen.GetNextID(ConnectionString, "UserMaster", "Id");
			    uId = gen.FillZero(id, 15);
			    // Both branches write only when Parent has no rows in customerdivisionsalesman;
			    // otherwise nothing is written and the empty transaction still commits.
			    cmd.CommandText = "select count(*) from customerdivisionsalesman where userid = ?";
			    SetParameters(cmd, Parent);
			    cmd.Transaction = dmlTran;
			    int CustomerCount = Convert.ToInt32(cmd.ExecuteScalar().ToString(), 10);
			    if (CustomerCount == 0)
			    {
			        HttpContext.Current.Session["ErrorPosition"] = "If True CustomerCount==0, Before ExecuteNonQuery For UserMaster Insert";
			        // The 13 placeholders match the 13 values below. loginStatus and IsActive are
			        // embedded as the text True or False, one column gets an empty string, and
			        // getdate() supplies the timestamp. The value order must follow the UserMaster
			        // column order.
			        sql = "Insert Into UserMaster Values (?,?,?,?,?,?,?,?,?,?,?,'" + loginStatus + "',?,?,'','" + IsActive + "',getdate())";
			        cmd.CommandText = sql;
			        SetParameters(cmd, uId, Name.Trim(), Addrees, Pin, Phone, Fax, Login, Password, Type.Trim(), Email.Trim(), BranchId.Trim(), AreaId.Trim(), ERPCode.Trim());
			        cmd.Transaction = dmlTran;
			        cmd.ExecuteNonQuery();
			        HttpContext.Current.Session["ErrorPosition"] = "If True CustomerCount==0, After ExecuteNonQuery For UserMaster Insert";
			        HttpContext.Current.Session["ErrorPosition"] = "If True CustomerCount==0 Type.Trim, Before ExecuteNonQuery For UserMaster Insert";
			        sql = "Insert into OrganizationTree Values (?,?)";
			        cmd.CommandText = sql;
			        SetParameters(cmd, uId, Parent);
			        cmd.Transaction = dmlTran;
			        cmd.ExecuteNonQuery();
			        HttpContext.Current.Session["ErrorPosition"] = "If True CustomerCount==0 Type.Trim, After ExecuteNonQuery For OrganizationTree Insert";

			        // A reporting area row is added only when RptArea is non-empty.
			        if(RptArea!=""){
			        	sql="Insert into UserReportingArea Values(?,?)";
			        	cmd.CommandText = sql;
			        	SetParameters(cmd, uId, RptArea);
			        	cmd.Transaction = dmlTran;
			        	cmd.ExecuteNonQuery();
			        }
			        
			        // The branch name and alias are copied into puser. With no matching row they
			        // stay empty; with several rows the last one read wins.
			        sql = "Select Name, Alias from subgroupmaster where id=?";
			        cmd.CommandText = sql;
			        SetParameters(cmd, BranchId);
			        cmd.Transaction = dmlTran;
			        dr = cmd.ExecuteReader();
			        
			        while(dr.Read()){
			        	BranchName = dr["Name"].ToString();
			        	BranchAlias = dr["Alias"].ToString();
			        }
			        dr.Close();

			        sql = "Select Name, Alias from subgroupmaster where id=?";
			        cmd.CommandText = sql;
			        SetParameters(cmd, AreaId);
			        cmd.Transaction = dmlTran;
			        dr = cmd.ExecuteReader();
			        
			        while(dr.Read()){
			        	AreaName = dr["Name"].ToString();
			        	AreaAlias = dr["Alias"].ToString();
			        }
			        dr.Close();

			        // Joins the UserCode values from fnGetUserParent into one string with a
			        // trailing comma, such as A,B,. SQL Server's SUBSTRING starting at 0 counts
			        // one position before the string, so at most the first 3999 characters are
			        // kept.
			        sql = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)";
			        cmd.CommandText = sql;
			        SetParameters(cmd, uId);
			        cmd.Transaction = dmlTran;
			        object parentIds = cmd.ExecuteScalar();
			        // A NULL result leaves ParentIdList as the empty string.
			        if (parentIds != null && parentIds != DBNull.Value)
			        {
			        	ParentIdList = parentIds.ToString();
			        }
			        	// puser holds a copy of the branch and area names and the parent list, so
			        	// it is written last, after those values are read; its 11 placeholders
			        	// match the 11 values below.
			        	sql = "Insert Into puser Values (?,?,?,?,?,?,?,?,?,'" + IsActive + "',?,?,getdate())";
			        	cmd.CommandText = sql;
			        	SetParameters(cmd, uId, Name.Trim(), Addrees.Trim(), BranchId.Trim(), BranchName.Trim(), BranchAlias.Trim(), AreaId.Trim(), AreaName.Trim(), AreaAlias.Trim(), ParentIdList.Trim(), Type.Trim());
			        	cmd.Transaction = dmlTran;
			        	cmd.ExecuteNonQuery();
			    }
			}
			else
			{
				// Whenever the name contains (CLOSED), its last 8 characters (the length of that
				// text) are cut. For example, Shop (CLOSED) becomes Shop followed by a space, and
				// the later Trim removes the space.
				if(Name.Contains("(CLOSED)")){
					Name = Name.Substring(0, (Name.Length - 8));
				}
			    HttpContext.Current.Session["ErrorPosition"] = "Inside If False Condition";

			    cmd.CommandText = "select count(*) from customerdivisionsalesman where userid = ?";
			    SetParameters(cmd, Parent);
			    cmd.Transaction = dmlTran;
			    int CustomerCount = Convert.ToInt32(cmd.ExecuteScalar().ToString(), 10);
			    if (CustomerCount == 0)
			    {
			        HttpContext.Current.Session["ErrorPosition"] = "If False CustomerCount==0, Before ExecuteNonQuery For UserMaster UPDATE";
			        sql = "UPDATE UserMaster Set Name=?,Address= ?,Pin=?,TelePhone=?,Fax= ?,Login=?,Password=?,EmailId=?, Type=?,BranchId=?,AreaId=?,IsActive='" + IsActive + "', ERPCode = ?,LASTEDITDATE=getdate() where id=?";
			        cmd.CommandText = sql;
			        SetParameters(cmd, Name.Trim(), Addrees.Trim(), Pin.Trim(), Phone.Trim(), Fax.Trim(), Login.Trim(), Password.Trim(), Email.Trim(), Type.Trim(), BranchId.Trim(), AreaId.Trim(), ERPCode, uId);
			        cmd.Transaction = dmlTran;
			        cmd.ExecuteNonQuery();
			        HttpContext.Current.Session["ErrorPosition"] = "If False CustomerCount==0, After ExecuteNonQuery For UserMaster UPDATE";
			        HttpContext.Current.Session["ErrorPosition"] = "If False CustomerCount==0 Type.Trim, Before ExecuteNonQuery For OrganizationTree UPDATE";
			        sql = "Update OrganizationTree set parentid=? where userid=?";
			        cmd.CommandText = sql;
			        SetParameters(cmd, Parent, uId);
			        cmd.Transaction = dmlTran;
			        cmd.ExecuteNonQuery();
			        HttpContext.Current.Session["ErrorPosition"] = "If False CustomerCount==0 Type.Trim, After ExecuteNonQuery For OrganizationTree UPDATE";

			        // Reporting areas are replaced, not merged: all of the user's rows are
			        // deleted, then one row is inserted if RptArea is set.
			        sql="delete userreportingarea where userid=?";
			        cmd.CommandText = sql;
			        SetParameters(cmd, uId);
			        cmd.Transaction = dmlTran;
			        cmd.ExecuteNonQuery();

			        if(RptArea!=""){
			        	sql="Insert into UserReportingArea Values(?,?)";
			        	cmd.CommandText = sql;
			        	SetParameters(cmd, uId, RptArea);
			        	cmd.Transaction = dmlTran;
			        	cmd.ExecuteNonQuery();
			        }
			        // Refreshes the salesman name and parent list on the user's customer rows. uId
			        // is bound twice, once as the function argument and once in the WHERE clause.
			        sql = "Update customerdivisionsalesman set salesman=?,ParentIdList=(select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)) where userid=?";
			        cmd.CommandText = sql;
			        SetParameters(cmd, Name.Trim(), uId, uId);
			        cmd.Transaction = dmlTran;
			        cmd.ExecuteNonQuery();

			        sql = "Select Name, Alias from subgroupmaster where id=?";
			        cmd.CommandText = sql;
			        SetParameters(cmd, BranchId);
			        cmd.Transaction = dmlTran;
			        dr = cmd.ExecuteReader();
			        
			        while(dr.Read()){
			        	BranchName = dr["Name"].ToString();
			        	BranchAlias = dr["Alias"].ToString();
			        }
			        dr.Close();

			        sql = "Select Name, Alias from subgroupmaster where id=?";
			        cmd.CommandText = sql;
			        SetParameters(cmd, AreaId);
			        cmd.Transaction = dmlTran;
			        dr = cmd.ExecuteReader();
			        
			        while(dr.Read()){
			        	AreaName = dr["Name"].ToString();
			        	AreaAlias = dr["Alias"].ToString();
			        }
			        dr.Close();

			        sql = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)";
			        cmd.CommandText = sql;
			        SetParameters(cmd, uId);
			        cmd.Transaction = dmlTran;
			        object parentIds = cmd.ExecuteScalar();
			        if (parentIds != null && parentIds != DBNull.Value)
			        {
			        	ParentIdList = parentIds.ToString();
			        }
			     		sql = "UPDATE Puser Set Name=?,Address= ?,BranchId=?,Branch=?,BranchAlias=?,AreaId=?,Area=?,AreaAlias=?,IsActive='" + IsActive + "',ParentIdList=?, Type=?,LASTEDITDATE=getdate() where userid=?";
			        	cmd.CommandText = sql;
			        	SetParameters(cmd, Name.Trim(), Addrees.Trim(), BranchId.Trim(), BranchName.Trim(), BranchAlias.Trim(), AreaId.Trim(), AreaName.Trim(), AreaAlias.Trim(), ParentIdList.Trim(), Type.Trim(), uId);
			        	cmd.Transaction = dmlTran;
			        	cmd.ExecuteNonQuery();
			    }
			}
            // Reached only when every statement in the chosen branch has succeeded.
            dmlTran.Commit();
        }
        catch (OdbcException ex)
        {
            String Err = ex.Message;
            exp.WriteToLog("UserClass Class, Update Function", ex.ToString());
            if (dmlTran != null)
            {
                dmlTran.Rollback();
                // For a new user, the DistributorId session value is cleared after the rollback.
                if (Flag == '0')
                {
                    HttpContext.Current.Session["DistributorId"] = "";
                }
            }
            // ODBC failures are wrapped in a general Exception with a fixed message, keeping the
            // OdbcException as InnerException. Other exceptions, below, are rethrown unchanged.
            throw new Exception("Error while creating Distributor.", ex);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserClass Class, Update Function", ex.ToString());
            if (dmlTran != null)
            {
                dmlTran.Rollback();
                if (Flag == '0')
                {
                    HttpContext.Current.Session["DistributorId"] = "";
                }
            }
            throw;
        }
        finally
        {
            //-- Closing Connection
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    
    /// <summary>
    /// Runs the tableName argument as the adapter's SELECT command text. If Open fails, null is
    /// returned. If Fill fails, the new DataSet is returned empty or partly filled. Exceptions
    /// other than OdbcException reach the caller.
    /// </summary>
    public DataSet Search(string ConnectionString, string tableName)
    {

        HttpContext.Current.Session["ErrorLocation"] = "UserClass Class, Search Function";
        DataSet ds = null;
        OdbcConnection conn = new OdbcConnection(ConnectionString);
        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string realTable = "";
            realTable = tableName;
            ds = new DataSet();
            OdbcDataAdapter da = new OdbcDataAdapter(realTable, conn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            conn.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("UserClass Class, Search Function", ex.ToString());
        }
        finally
        {
            //-- Closing Connection
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    }    

}
