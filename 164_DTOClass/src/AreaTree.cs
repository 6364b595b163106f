/*
 * Runs the SQL for an area hierarchy over ODBC. SUBGROUPMASTER holds each area's name and alias,
 * AREATREE links an area to its parent and level, and AreaParentList keeps a comma-joined list of
 * each area's ancestors that Search matches against. Customer, supplier and distributor detail
 * tables tie partners to areas. Each public method opens its own connection from the string it is
 * given, binds values to ? placeholders by position, and closes the connection in finally, except
 * getImmediateChildren, which hands back an open reader. An OdbcException is logged and swallowed,
 * so callers get an empty string, an empty or stale DataSet, or no effect instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;

/// <summary>
/// Keeps nothing between calls except the last connection, command, reader, data set, adapter and
/// query text. The next method that uses each one replaces it, so calls on one instance that
/// overlap would overwrite each other's objects.
/// </summary>
public class AreaTree
{
    /// <summary>
    /// Replaced in every method. getImmediateChildren leaves it open underneath the reader it
    /// returns.
    /// </summary>
    private OdbcConnection conn;
    private OdbcCommand cmd;
    /// <summary>
    /// Shared by getImmediateChildren, getImmediateParent and the CheckIn methods. Only
    /// getImmediateChildren returns it to the caller.
    /// </summary>
    private OdbcDataReader reader;
    /// <summary>
    /// Search and the get*Details methods return this field. If an ODBC error happens before a
    /// method assigns a new DataSet, the method returns whatever an earlier call left here, or null
    /// on a new instance.
    /// </summary>
    private DataSet ds;
    private OdbcDataAdapter adapter;
    private string query;
    /// <summary>
    /// Every catch block passes a "class, function" label and the full exception text to
    /// WriteToLog. This is the only place an ODBC failure is reported.
    /// </summary>
    private Export exp = new Export();

	public AreaTree()
	{
	}

    // Function to Delete From the Subgroupmaster table accepting the id and groupId of the record
    public void DeleteFromSubGroupMaster(string connectionString, string id, string groupId)
    {
        query = string.Empty;
        // ODBC binds ? placeholders in the order the parameters are added, and the names given to
        // AddWithValue play no part. The group value must therefore be added before the id.
        query = "DELETE FROM SUBGROUPMASTER WHERE GroupId = ? AND Id = ? ";
        // Only the id is trimmed, and groupId is sent unchanged. Trim runs outside the try, so a
        // null id throws before any connection is opened.
        string trimmedId = id.Trim();
        try
        {

            // The two session keys record which method is running and the last step it reached.
            // Each method overwrites them as it goes.
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, DeleteFromSubGroupMaster Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@GroupId", groupId);
            cmd.Parameters.AddWithValue("@Id", trimmedId);
            // Removes only the SUBGROUPMASTER row. The area's AREATREE link is removed separately
            // by DeleteFromAreaTree.
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, DeleteFromSubGroupMaster Function", odbcex.ToString());
        }
        finally
        {
            // Runs after success and after a logged ODBC error. The connection is closed only if
            // Open got as far as opening it.
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    // Function to Delete From the Areatree table accepting the areaId and the parentID of the record
    public void DeleteFromAreaTree(string connectionString, string areaId, string parentId)
    {
        query = string.Empty;
        // A row is deleted only when the area is still under this exact parent. A parentId that
        // does not match the stored value deletes nothing.
        query = "Delete From AREATREE WHERE areaId = ? AND parentId = ? ";
        string trimmedAreaId = areaId.Trim();
        string trimmedParentId = parentId.Trim();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, DeleteFromAreaTree Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@AreaId", trimmedAreaId);
            cmd.Parameters.AddWithValue("@ParentId", trimmedParentId);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, DeleteFromAreaTree Function", odbcex.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// Function to search for an entry in the treemap based on the criteria
    /// Accepting the conection string,the crietria for searching and the search strings given by the user
    /// Returns a Dataset with the result that are matching with the search value
    public DataSet Search(string connectionString, string Name, string Alias, string parentID, string levelID,string strAreaId)
    {
        // Builds a readable summary that is saved in the session as CriteriaAreaTree. Only the
        // Name and Alias filters add to it, each ending in a comma. For example, Name "Del" with
        // Alias empty gives "Name Like Del,".
        string strCriteria = "";
        // Collects the parameter values in the same order as the ? marks appended to the query.
        // The loop at the end binds them by position, so each filter must append its SQL and its
        // value together.
        List<string> values = new List<string>();
        HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, Search Function";
        // The self-join on SUBGROUPMASTER_1 supplies the parent's name and alias. Because every
        // join is INNER, an area appears only if it has a level row, a parent that exists in
        // SUBGROUPMASTER and an AreaParentList row.
        query = "SELECT SUBGROUPMASTER.Id,SUBGROUPMASTER.Name,SUBGROUPMASTER.Alias, AreaLevelSequence.LevelName , AREATREE.LevelId, AREATREE.ParentId, SUBGROUPMASTER_1.Name AS ParentName, SUBGROUPMASTER_1.Alias AS ParentAlias,SUBGROUPMASTER.ERPCode FROM AREATREE INNER JOIN AreaLevelSequence ON AREATREE.LevelId = AreaLevelSequence.LevelId INNER JOIN SUBGROUPMASTER ON AREATREE.AreaId = SUBGROUPMASTER.Id INNER JOIN SUBGROUPMASTER SUBGROUPMASTER_1 ON dbo.AREATREE.ParentId = SUBGROUPMASTER_1.Id  INNER JOIN AreaParentList on SUBGROUPMASTER.id= AreaParentList.Areaid";
        // Matches the area id anywhere in the stored ancestor list. For example, strAreaId
        // "0000000012" matches the list "0000000001,0000000012,". An empty strAreaId becomes "%%",
        // which matches every non-null list.
        query += " WHERE AreaParentId like ? ";
        values.Add("%" + strAreaId + "%");
        try
        {
            // Name and Alias are prefix matches, so "Del" becomes "Del%". An empty string adds no
            // filter.
            if (Name != "")
            {
                query += " and SUBGROUPMASTER.Name like ? ";
                values.Add(Name + "%");
                strCriteria += "Name Like " + Name + ",";
            }
            if (Alias != "")
            {
                query += " and SUBGROUPMASTER.Alias like ? ";
                values.Add(Alias + "%");
                strCriteria += "Alias Like " + Alias+ ",";
            }
            // The literal "Select Parent" means no parent filter, and likewise "Select Level" for
            // the level. Any other value, including an empty string, must match exactly.
            if (parentID != "Select Parent")
            {
                query += " AND AREATREE.ParentId = ? ";
                values.Add(parentID);
            }
            if (levelID != "Select Level")
            {
                query += " AND AREATREE.LevelId = ? ";
                values.Add(levelID);
            }

            query += " ORDER BY SUBGROUPMASTER.Name";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            ds = new DataSet();
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            adapter = new OdbcDataAdapter(query, conn);
            foreach (string value in values)
            {
                adapter.SelectCommand.Parameters.AddWithValue("?", value);
            }
            // A timeout of 0 lets the command wait with no time limit.
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            // The criteria summary is stored only after the fill succeeds. A failed search leaves
            // the previous summary in the session.
            HttpContext.Current.Session["CriteriaAreaTree"] = strCriteria;
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, Search Function", odbcex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        // On an ODBC error after the DataSet is created, the caller receives it empty.
        return ds;
    }

    // Function to Add a new Entry of the treemap detail in the Subgroupmaster table
    // Accepting the id, group, name, alias and ERP code of the clicked Node
    public void Add(string connectionString, string Id, string Group, string Name, string Alias,string ERPCode)
    {
        query = string.Empty;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AAreaTree Class, dd Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            // The insert has no column list, so it depends on SUBGROUPMASTER having exactly eight
            // columns in this order. The five bound values fill the first four columns and the
            // sixth, with the literal '0' in between. Both date columns are set to the server's
            // current time.
            query = "insert into subgroupmaster values(?,?,?,?,'0',?,getdate(),getdate())";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Id", Id);
            cmd.Parameters.AddWithValue("@Group", Group);
            // Name and Alias are trimmed before storing. Id, Group and ERPCode are stored as
            // given.
            cmd.Parameters.AddWithValue("@Name", Name.Trim());
            cmd.Parameters.AddWithValue("@Alias", Alias.Trim());
            cmd.Parameters.AddWithValue("@ERPCode", ERPCode);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, Add Function", odbcex.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    // Function to Add a new Entry of the treemap detail in the areatree table
    // Accepting the areaId,parnetId and levelId of the clicked node
    public void AddToAreaTree(string connectionString, string areaId, string parentId, string levelId)
    {
        query = string.Empty;
        // This local reader hides the reader field, so the shared field is not changed by this
        // method.
        OdbcCommand odcCmd=null;
        OdbcDataReader reader;
        OdbcTransaction myTrans = null;

        // The connection and transaction are opened before the try. A failure here reaches the
        // caller without being logged.
        conn = new OdbcConnection(connectionString);
        conn.Open();
        myTrans = conn.BeginTransaction();

        try
        {
            // Places the new area after the others at the same level. For example, if the highest
            // DISPLAYORDER at the level is 5, the new area gets 6.
            odcCmd = new OdbcCommand("SELECT MAX(DISPLAYORDER) FROM AREATREE where levelid = ?", conn);
            odcCmd.Parameters.AddWithValue("@LevelId", levelId);
            odcCmd.Transaction = myTrans;
            int DisplayOrder = 1;
            reader = odcCmd.ExecuteReader();

            // MAX always returns exactly one row. It holds DBNull when the level has no rows, in
            // which case the order stays 1.
            if (reader.Read())
            {
                if(reader[0] != System.DBNull.Value)
                {
                    DisplayOrder = Convert.ToInt32(reader[0].ToString());
                    DisplayOrder++;
                }
                else
                {
                    DisplayOrder = 1;
                }
            }
            odcCmd.Dispose();
            reader.Dispose();

            // The "Select Parent" choice marks a root area. It becomes null here and is then
            // stored as an empty string by the ?? at the parameter binding.
            if (parentId.Trim() == "Select Parent")
            {
                parentId = null;
            }            
            query = "insert into areatree(AreaId,ParentId,LevelId,DisplayOrder) values(?,?,?,?)";

            // The transaction covers only the SELECT. The insert and the statements after it run
            // on a new connection with no explicit transaction, so each one commits on its own,
            // and a later failure leaves the earlier rows in place.
            myTrans.Commit();
            conn.Close();
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, AddToAreaTree Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            odcCmd = new OdbcCommand(query, conn);
            odcCmd.Parameters.AddWithValue("@AreaId", areaId);
            // A root area is stored with ParentId set to "". getImmediateChildren("") therefore
            // lists the roots.
            odcCmd.Parameters.AddWithValue("@ParentId", parentId ?? "");
            odcCmd.Parameters.AddWithValue("@LevelId", levelId);
            odcCmd.Parameters.AddWithValue("@DisplayOrder", DisplayOrder);
            odcCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";

            // Creates the area's AreaParentList row from its SUBGROUPMASTER row. The ancestor
            // column joins the AREACODE values from dbo.fnGetUserAreaParent, each followed by a
            // comma, and SUBSTRING cuts the result. Nothing is inserted unless the SUBGROUPMASTER
            // row already exists with GroupId 'AREA', so Add must run before this method for a new
            // area.
            query = "insert into AreaParentList select ID,name,alias,SUBSTRING((SELECT AREACODE + ',' FROM	dbo.fnGetUserAreaParent(ID) FOR XML PATH('')),0,4000) from SUBGROUPMASTER where GroupId='AREA' and id=?";
            odcCmd = new OdbcCommand(query, conn);
            odcCmd.Parameters.AddWithValue("@AreaId", areaId);
            odcCmd.ExecuteNonQuery();

            // Only this one level id runs prAreaLevelMaster here, with flag 1. UpdateAreaTree runs
            // the same procedure with flag 0 for any level.
            if (levelId == "0000000007")
            {
                query = "exec prAreaLevelMaster ?,1";
                odcCmd = new OdbcCommand(query, conn);
                odcCmd.Parameters.AddWithValue("@AreaId", areaId);
                odcCmd.ExecuteNonQuery();
            }

        }
        catch (OdbcException odbcex)
        {
            // The AREATREE row may already have been inserted when a later step fails. Logging it
            // does not undo that insert.
            exp.WriteToLog("AreaTree Class, AddToAreaTree Function", odbcex.ToString());
        }
        finally
        {
            if (odcCmd != null)
            {
                odcCmd.Dispose();
            }
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    // Function to Add a Record to the AuditLog Table
    // Accepts the connectionstring,sessionId, useriD, string containing detail of the Changes logged and the time and date of log
    public void AddToAuditLog(string connectionString, string sessioId, string userId, string logChanges, string logTime)
    {
        query = string.Empty;
        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            // The time is taken from the database server, not from the caller. Convert style 120
            // stores it as text in the form yyyy-mm-dd hh:mi:ss.
            query = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
            // The session markers are set after the connection has opened, so a failed Open is not
            // recorded against this method.
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, AddToAuditLog Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@SessionId", sessioId);
            cmd.Parameters.AddWithValue("@UserId", userId);
            cmd.Parameters.AddWithValue("@LogOfChanges", logChanges);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, AddToAuditLog Function", odbcex.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }

    // Function to Update a Record in the subgroupmaster 
    // Accepting the connectionString,group,id,name,alias of the recrod to be updated.
    public void Update(string connectionString, string Group, string Id, string Name, string Alias, bool IsDiffImport,string ERPCode)
    {
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, Update Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            query = string.Empty;

            // Name and Alias are stored as given here, without the trimming that Add applies.
            query = "update subgroupmaster set Name=?, Alias=?,ERPCode =?,LASTEDITDATE=getdate() where GroupId=? and Id=?";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Name", Name);
            cmd.Parameters.AddWithValue("@Alias", Alias);
            cmd.Parameters.AddWithValue("@ERPCode", ERPCode);
            // Group is expected as a group id, an underscore, then a level column name. For
            // example, "AREA_Region" gives GroupId "AREA" and level column "Region". If there is
            // no underscore, Substring(0, -1) throws ArgumentOutOfRangeException, which is not
            // caught. The finally block still closes the connection.
            cmd.Parameters.AddWithValue("@GroupId", Group.Substring(0, Group.IndexOf("_")));
            cmd.Parameters.AddWithValue("@Id", Id);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";

            // Copies the new name into the other tables only for areas. Every other group updates
            // SUBGROUPMASTER alone.
            if (Group.Substring(0, Group.IndexOf("_")) == "AREA")
            {
                // Keeps the name and alias in the ancestor-list row in step. The list of ancestors
                // itself is left unchanged.
                query = "update AreaParentList set Area=?, AreaAlias=? where areaid=?";
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@Name", Name);
                cmd.Parameters.AddWithValue("@Alias", Alias);
                cmd.Parameters.AddWithValue("@Id", Id);
                cmd.ExecuteNonQuery();

                // Keep the customer, distributor and user tables in step with the new name
                query = "update PCUSTOMER set " + Group.Substring(0, Group.IndexOf("_")) + "=?, " + Group.Substring(0, Group.IndexOf("_")) + "Alias=? where " + Group.Substring(0, Group.IndexOf("_")) + "Id=?";
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@Name", Name);
                cmd.Parameters.AddWithValue("@Alias", Alias);
                cmd.Parameters.AddWithValue("@Id", Id);
                cmd.ExecuteNonQuery();

                query = "update PDISTRIBUTOR set " + Group.Substring(0, Group.IndexOf("_")) + "=?, " + Group.Substring(0, Group.IndexOf("_")) + "Alias=? where " + Group.Substring(0, Group.IndexOf("_")) + "Id=?";
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@Name", Name);
                cmd.Parameters.AddWithValue("@Alias", Alias);
                cmd.Parameters.AddWithValue("@Id", Id);
                cmd.ExecuteNonQuery();

                query = "update PUSER set " + Group.Substring(0, Group.IndexOf("_")) + "=?, " + Group.Substring(0, Group.IndexOf("_")) + "Alias=? where " + Group.Substring(0, Group.IndexOf("_")) + "Id=?";
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@Name", Name);
                cmd.Parameters.AddWithValue("@Alias", Alias);
                cmd.Parameters.AddWithValue("@Id", Id);
                cmd.ExecuteNonQuery();

                // Everything after the first underscore becomes a column name. For example,
                // "AREA_Region" updates [Region] where [RegionId] equals the id. This text comes
                // from the caller, so it is bracket-quoted rather than inserted as is.
                string levelColumn = Group.Substring(Group.IndexOf("_") + 1);
                query = "update AreaLevelMaster set " + QuoteIdentifier(levelColumn) + "=? where " + QuoteIdentifier(levelColumn + "Id") + "=?";
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@Name", Name);
                cmd.Parameters.AddWithValue("@Id", Id);
                cmd.ExecuteNonQuery();
            }


        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, Update Function", odbcex.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    // Wraps a column name in brackets so it is read as a single identifier
    private static string QuoteIdentifier(string name)
    {
        // Doubles each closing bracket so the name cannot end the quoted identifier early. For
        // example, "Region" becomes "[Region]" and "a]b" becomes "[a]]b]".
        return "[" + name.Replace("]", "]]") + "]";
    }

    // Function to Update a Record in the areatree 
    // Accepting the connectionString,areaId,newParentId,levelId of the recrod to be updated.
    public void UpdateAreaTree(string connectionString, string AreaId, string newParentId, string levelId)
    {
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, UpdateAreaTree Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            query = string.Empty;
            // Parent and level are replaced together. Every AREATREE row with this AreaId is
            // changed.
            query = "update AREATREE set parentId=?, LevelId=? where AreaId=?";
            string trimmedParentId = newParentId.Trim();
            string trimmedAreaId = AreaId.Trim();
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@ParentId", trimmedParentId);
            cmd.Parameters.AddWithValue("@LevelId", levelId);
            cmd.Parameters.AddWithValue("@AreaId", trimmedAreaId);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";

            // Runs after the AREATREE row already holds its new parent and level.
            query = "exec prAreaLevelMaster ?,0";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@AreaId", AreaId);
            cmd.ExecuteNonQuery();

            // The moved area's own ancestor list and the lists stored for all its descendants are
            // rebuilt here.
            query = "update AreaParentList set AreaParentId=SUBSTRING((SELECT AREACODE + ',' FROM	dbo.fnGetUserAreaParent(areaid) FOR XML PATH('')),0,4000) where areaid in (select AreaCode from dbo.fnGetAreaChildren(?))";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@AreaId", AreaId);
            cmd.ExecuteNonQuery();
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, UpdateAreaTree Function", odbcex.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    // Function to retrieve a set of records of immediate children passing parentId
    public OdbcDataReader getImmediateChildren(string ConnectionString, string parentId)
    {
        query = string.Empty;
        // Returns one row per direct child. Roots stored by AddToAreaTree have an empty ParentId,
        // so passing "" or only spaces lists them.
        query = "Select AREATREE.areaId,AREATREE.parentId FROM AREATREE WHERE AREATREE.parentId = ? ";
        string trimmedParentId = parentId.Trim();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, GetImmediateChildren Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@ParentId", trimmedParentId);
            // With CommandBehavior.CloseConnection, closing the reader also closes conn.
            reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, GetImmediateChildren Function", odbcex.ToString());
            // After an error the method returns whatever reader an earlier call left in the field,
            // or null on a new instance.
            conn.Close();
        }
        // The reader is returned open over a still-open connection. The caller must close the
        // reader, which closes the connection too; on an error the connection is closed here.
        return reader;
    }

    // Function to retrieve immediate parent for the specified child node
    public string getImmediateParent(string ConnectionString, string childId)
    {
        string val = string.Empty;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, GetImmediateParent Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            query = string.Empty;
            // Reads the first matching row only.
            query = "Select parentId From AREATREE WHERE AREATREE.areaId= ? ";
            string trimmedChildId = childId.Trim();
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@AreaId", trimmedChildId);
            reader = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            // If the area has no AREATREE row, Read returns false and GetValue throws
            // InvalidOperationException, which is not caught. A root area gives "" because its
            // stored ParentId is empty, and a DBNull value also converts to "".
            reader.Read();
            val = reader.GetValue(reader.GetOrdinal("parentId")).ToString();
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, GetImmediateParent Function", odbcex.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return val;
    }

    // Function to retrieve the Dataset containing details of Customers
    // for the corresponding area selected
    public DataSet getCustomerDetails(string connectionString, string AreaId)
    {
        // In this nested join, CUSTOMERDETAILS is joined to SUBGROUPMASTER by the inner ON, and
        // the pair is then joined to PCustomer by the outer ON. The result has one row per
        // customer link to the given area, with the user's name, the area name, the group, the
        // user id and the customer id.
        query = "SELECT USERMASTER.Name,SUBGROUPMASTER.Name AS AREANAME,SUBGROUPMASTER.GroupId,USERMASTER.Id,PCustomer.CustomerID FROM PCustomer INNER JOIN USERMASTER ON PCustomer.UserId = USERMASTER.Id INNER JOIN CUSTOMERDETAILS INNER JOIN SUBGROUPMASTER ON CUSTOMERDETAILS.SubGroupId = SUBGROUPMASTER.Id ON PCustomer.CustomerID = CUSTOMERDETAILS.CustomerId WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.Id = ? ";
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, GetCustomerDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            ds = new DataSet();
            adapter = new OdbcDataAdapter(query, conn);
            adapter.SelectCommand.Parameters.AddWithValue("@AreaId", AreaId);
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, GetCustomerDetails Function", odbcex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    }

    // function to check if any record is present
    // for the given Area entry in the Customer Details table
    public string CheckInCustomerDetails(string connectionString, string passId)
    {
        // Used as an existence test. It returns the first customer id linked to the area, or an
        // empty string if there is none or an ODBC error occurs.
        query = "Select CUSTOMERDETAILS.CustomerId FROM CUSTOMERDETAILS WHERE CUSTOMERDETAILS.SubGroupId = ? ";
        string trimmedPassId = passId.Trim();
        // The connection is built outside the try, so an invalid connection string throws to the
        // caller.
        conn = new OdbcConnection(connectionString);
        string custId = string.Empty;

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, CheckInCustomerDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@SubGroupId", trimmedPassId);
            reader = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            if (reader.HasRows)
            {
                reader.Read();
                custId = reader.GetValue(reader.GetOrdinal("CustomerId")).ToString();

            }
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, CheckInCustomerDetails Function", odbcex.ToString());
        }
        finally
        {
            // Closing the connection also ends the open reader. The command is disposed
            // afterwards.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            cmd.Dispose();
        }
        return custId;
    }

    // function to update a record in the customer details table
    // accepting the connectionString,customerId,groupId,subgroupId
    public void UpdateCustomerDetails(string connectionString, string customerId, string groupId, string subgroupId)
    {
        query = "";
        // Moves every CUSTOMERDETAILS row that has this customer and group to the new subgroup.
        query = "UPDATE CUSTOMERDETAILS SET subgroupId = ? WHERE groupId = ? AND CustomerId = ?";
        string trimmedSubgroupId = subgroupId.Trim();
        string trimmedCustomerId = customerId.Trim();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, UpdateCustomerDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@SubGroupId", trimmedSubgroupId);
            cmd.Parameters.AddWithValue("@GroupId", groupId);
            cmd.Parameters.AddWithValue("@CustomerId", trimmedCustomerId);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, UpdateCustomerDetails Function", odbcex.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    // function to delete a record from the customer details table
    // accepting the connectionString,customerId and subgroupId
    public void DeleteFromCustomerDetails(string ConnectionString, string customerId, string groupId, string subgroupId)
    {
        query = string.Empty;
        // The group is fixed as 'AREA' in the SQL. Only the customer and subgroup ids are bound,
        // in that order.
        query = "Delete From CUSTOMERDETAILS WHERE customerId = ? AND groupId ='AREA' AND subgroupId = ? ";
        string trimmedCustomerId = customerId.Trim();
        string trimmedSubgroupId = subgroupId.Trim();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, DeleteFromCustomerDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@CustomerId", trimmedCustomerId);
            cmd.Parameters.AddWithValue("@SubGroupId", trimmedSubgroupId);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, DeleteFromCustomerDetails Function", odbcex.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }


    // function to check if any record is present
    // for the given Area entry in the Supplier Details table
    public string CheckInSupplierDetails(string connectionString, string parentID)
    {
        // The supplier version of CheckInCustomerDetails, returning the first supplier id or "".
        query = "Select SUPPLIERDETAILS.SupplierId FROM SUPPLIERDETAILS WHERE SUPPLIERDETAILS.SubGroupId = ? ";
        string trimmedParentId = parentID.Trim();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, CheckInSupplierDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@SubGroupId", trimmedParentId);
            reader = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            if (reader.HasRows)
            {
                reader.Read();
                // The finally block runs before this value reaches the caller, closing the
                // connection and disposing the command.
                return reader.GetValue(reader.GetOrdinal("SupplierId")).ToString();
            }
            else
            {
                return "";
            }
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, CheckInSupplierDetails Function", odbcex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            cmd.Dispose();
        }
        // Reached only after a logged ODBC error.
        return "";
    }

    // function to retrieve from the Supplier Details table and also
    // subgroupmaster and usermaster tables
    // accepting the ConnectionString and the AreaId
    // returns a Dataset
    public DataSet getSupplierDetails(string connectionString, string AreaId)
    {
        // Uses the same nested join shape as getCustomerDetails. SUPPLIERMASTER.Id is returned
        // under the name SupplierID.
        query = "SELECT USERMASTER.Name,SUBGROUPMASTER.Name AS AREANAME,SUBGROUPMASTER.GroupId,USERMASTER.Id,SUPPLIERMASTER.Id AS SupplierID FROM SUPPLIERMASTER INNER JOIN USERMASTER ON SUPPLIERMASTER.UserId = USERMASTER.Id INNER JOIN SUPPLIERDETAILS INNER JOIN SUBGROUPMASTER ON SUPPLIERDETAILS.SubGroupId = SUBGROUPMASTER.Id ON SUPPLIERMASTER.Id = SUPPLIERDETAILS.SupplierId WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.Id = ? ";
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, GetSupplierDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            ds = new DataSet();
            adapter = new OdbcDataAdapter(query, conn);
            adapter.SelectCommand.Parameters.AddWithValue("@AreaId", AreaId);
            adapter.SelectCommand.CommandTimeout = 0;
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            adapter.Fill(ds);
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, GetSupplierDetails Function", odbcex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    }

    // function to update a record in the Supplier details table
    // accepting the connectionString, supplierId, groupId and subgroupId
    public void UpdateSupplierDetails(string connectionString, string supplierId, string groupId, string subgroupId)
    {
        query = "";
        // Moves every SUPPLIERDETAILS row that has this supplier and group to the new subgroup.
        query = "UPDATE SUPPLIERDETAILS SET subgroupId = ? WHERE groupId = ? AND SupplierId = ?";
        string trimmedSubgroupId = subgroupId.Trim();
        string trimmedSupplierId = supplierId.Trim();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, UpdateSupplierDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@SubGroupId", trimmedSubgroupId);
            cmd.Parameters.AddWithValue("@GroupId", groupId);
            cmd.Parameters.AddWithValue("@SupplierId", trimmedSupplierId);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            // The command and connection are released inside the try after success. The state
            // check in finally then finds the connection already closed.
            cmd.Dispose();
            conn.Close();
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, UpdateSupplierDetails Function", odbcex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    // function to update a record in the Distributor Details table
    // accepting the connectionString, distributorId, groupId and subgroupId
    // returns nothing
    public void UpdateDistributorDetails(string connectionString, string distributorId, string groupId, string subgroupId)
    {
        try
        {
            query = "";
            // Moves every DISTRIBUTORDETAILS row that has this distributor and group to the new
            // subgroup.
            query = "UPDATE DISTRIBUTORDETAILS SET subgroupId = ? WHERE groupId = ? AND DistributorId = ?";
            string trimmedSubgroupId = subgroupId.Trim();
            string trimmedDistributorId = distributorId.Trim();
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, UpdateDistributorDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@SubGroupId", trimmedSubgroupId);
            cmd.Parameters.AddWithValue("@GroupId", groupId);
            // The parameter name has no effect. The third value binds to DistributorId because of
            // its position.
            cmd.Parameters.AddWithValue("@SupplierId", trimmedDistributorId);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            cmd.Dispose();
            conn.Close();
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, UpdateDistributorDetails Function", odbcex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    // function to retireve the records from the Distributor Details table,
    // Subgroupmaster and Usermaster table
    // accepting the connectioString and the AreaId
    // returns a Dataset
    public DataSet getDistributorDetails(string connectionString, string AreaId)
    {
        // Uses the same nested join shape as getCustomerDetails, linking PDistributor through
        // DISTRIBUTORDETAILS to the area.
        query = "SELECT USERMASTER.Name,SUBGROUPMASTER.Name AS AREANAME,SUBGROUPMASTER.GroupId,USERMASTER.Id,PDistributor.DistributorID FROM PDistributor INNER JOIN USERMASTER ON PDistributor.UserId = USERMASTER.Id INNER JOIN DISTRIBUTORDETAILS INNER JOIN SUBGROUPMASTER ON DISTRIBUTORDETAILS.SubGroupId = SUBGROUPMASTER.Id ON PDistributor.DistributorID = DISTRIBUTORDETAILS.DistributorId WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.Id = ? ";
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, GetDistributorDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            ds = new DataSet();
            adapter = new OdbcDataAdapter(query, conn);
            adapter.SelectCommand.Parameters.AddWithValue("@AreaId", AreaId);
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, GetDistributorDetails Function", odbcex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    }

    // function to delete a record in the Supplier Details table
    // accepting the connectionString,supplierId and the subgroupId
    public void DeleteFromSupplierDetails(string ConnectionString, string supplierId, string groupId, string subgroupId)
    {
        query = string.Empty;
        // The group is fixed as 'AREA' in the SQL. Only the supplier and subgroup ids are bound,
        // in that order.
        query = "Delete From SUPPLIERDETAILS WHERE supplierId = ? AND groupId ='AREA' AND subgroupId = ? ";
        string trimmedSupplierId = supplierId.Trim();
        string trimmedSubgroupId = subgroupId.Trim();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, DeleteFromSupplierDetails Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@SupplierId", trimmedSupplierId);
            cmd.Parameters.AddWithValue("@SubGroupId", trimmedSubgroupId);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("AreaTree Class, DeleteFromSupplierDetails Function", odbcex.ToString());
        }
        finally
        {
            // The command is disposed before the connection is closed, the same order as the other
            // delete methods.
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
}
