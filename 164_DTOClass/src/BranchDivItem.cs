/*
 * Runs caller-supplied SQL over ODBC and hands back a single value, a filled DataSet, a count, an
 * open reader, or a grid view built from three related queries. Each method opens a new
 * connection, usually into the shared conn field. It writes progress markers into the ASP.NET
 * session under ErrorLocation and ErrorPosition keys and sends failure messages to the Export
 * logger. Only Update rethrows. The other methods swallow the error and return what their result
 * variable holds at that point. The connection, command, reader, adapter and DataSet fields are
 * reassigned by every call, so results such as the reader or DataSet belong to the latest call on
 * this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services.Protocols;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;

public class BranchDivItem
{

    /// <summary>
    /// Shared by GetDetails, FillDropDown, Update, FindItem and GetCount; each call replaces these
    /// objects rather than reusing them.
    /// </summary>
    OdbcConnection conn;
    OdbcDataAdapter da;
    DataSet ds;
    OdbcCommand cmd;
    OdbcDataReader rdr;
    /// <summary>
    /// Logger used by every catch block in this class.
    /// </summary>
    Export exp = new Export();
    
    public BranchDivItem()
	{
	}

    /// <summary>
    /// Returns the first column of the first row as text, or an empty string when opening,
    /// executing or reading fails; failures are logged, never thrown.
    /// </summary>
    public String GetDetails(String connectionString, String query)
    {
        String ReturnValue = String.Empty;
        try
        {
            // The session values record the class and the last step reached, so after a failure
            // they show how far the method got.
            HttpContext.Current.Session["ErrorLocation"] = "BranchDivItem Class, GetDetails Function";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["Error Position"] = "After Connection Open";
            cmd = new OdbcCommand(query, conn);
            rdr = cmd.ExecuteReader();
            HttpContext.Current.Session["Error Position"] = "After Execute Reader";
            // With no rows, Read returns false and rdr[0] throws; the catch then leaves
            // ReturnValue as the empty string.
            rdr.Read();
            ReturnValue = rdr[0].ToString();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BranchDivItem Class, GetDetails ", ex.Message);
        }
        finally
        {
            //-- Closing Connection
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ReturnValue;
    }
       
    /// <summary>
    /// Loads the query's rows into a new DataSet as a table named TableName and returns that
    /// DataSet.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string query, string TableName)
    {
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "BranchDivItem Class, Filling Drop Down";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            da = new OdbcDataAdapter(query, conn);
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcDataAdapter Created";
            ds = new DataSet();
            // A CommandTimeout of zero lets the query run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, TableName);
            HttpContext.Current.Session["ErrorPosition"] = "After DataSet Fill";
            conn.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BranchDivItem Class, Filling Drop Down ", ex.Message);
        }
        finally
        {
            //-- Closing Connection
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        // Returns the ds field; if the failure came before ds was assigned, this is the DataSet
        // from an earlier call on this instance, or null.
        return ds;
    }

    /// <summary>
    /// Runs a statement that returns no rows. Unlike the other methods it logs and then rethrows,
    /// so callers see the failure.
    /// </summary>
    public void Update(string connectionString, string query)
    {

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "BranchDivItem Class, Update Function";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            cmd = new OdbcCommand(query, conn);
            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            conn.Close();
            cmd.Dispose();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BranchDivItem Class, Update ", ex.Message);
            // A bare throw keeps the original exception and stack trace.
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
    /// Returns an open, unread reader. CommandBehavior.CloseConnection closes the connection when
    /// the reader is closed, so the caller must close the reader to release it. There is no finally
    /// here, because closing the connection would invalidate the reader.
    /// </summary>
    public OdbcDataReader FindItem(string connectionString, string query)
    {

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "BranchDivItem Class, FindItem Function";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            cmd = new OdbcCommand(query, conn);
            rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";            
        }
        catch (Exception ex)
        {
            // After a failure the method still returns the rdr field, which then holds a reader
            // from an earlier call or null.
            exp.WriteToLog("BranchDivItem Class, Filling Drop Down ", ex.Message);
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }        
        return rdr;
    }

    /// <summary>
    /// Returns the query's scalar result as an int, or 0 when anything fails.
    /// </summary>
    public int GetCount(string connectionString, string query)
    {
        int RetVal = 0;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "BranchDivItem Class, Get Count Function";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            cmd = new OdbcCommand(query, conn);
            // This is an unboxing cast, so it succeeds only when the driver returns an Int32; a
            // DBNull or a wider type such as Int64 throws, and the catch leaves RetVal at 0.
            RetVal = (int)cmd.ExecuteScalar();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BranchDivItem Class, Filling Drop Down ", ex.Message);
        }
        finally
        {
            //-- Closing Connection
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return RetVal;
    }

    /// <summary>
    /// Builds a flat table of branch name, division name and item name, plus their ids. It loads
    /// all branches, then the divisions (optionally narrowed), then the item rows filtered by the
    /// arguments. Names are attached to each item row through DataRelations. Returns null if any
    /// step fails.
    /// </summary>
    public DataView FillGrid(string connectionString, string Branch, string Division, string Brand, string areaId, string SelDevision, Boolean flagOwnItems)
    {        
        HttpContext.Current.Session["ErrorLocation"] = "BranchDivItem Class, FillGrid Function";
        DataView dv = null;
        // This local conn hides the field, so FillGrid leaves the shared connection untouched.
        OdbcConnection conn = new OdbcConnection(connectionString);
        DataTable dt;
        string query;
        string strDivCondition = "";
        List<string> itemParams = new List<string>();
        
        try
        {
            dt = new DataTable();
            DataRow row;
            DataSet ds = new DataSet();

            HttpContext.Current.Session["ErrorPosition"] = "Before Adding Column To DataTable";
            // The loop below fills rows by index 0 to 5, so the order of these columns must stay
            // as added.
            dt.Columns.Add(new DataColumn("BranchName", typeof(string)));
            dt.Columns.Add(new DataColumn("DivisionName", typeof(string)));
            dt.Columns.Add(new DataColumn("ItemName", typeof(string)));
            dt.Columns.Add(new DataColumn("BranchId", typeof(string)));
            dt.Columns.Add(new DataColumn("DivisionId", typeof(string)));
            dt.Columns.Add(new DataColumn("ItemId", typeof(string)));
            HttpContext.Current.Session["ErrorPosition"] = "After Adding Column To DataTable";
            
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            
            query = "select id,name from subgroupmaster where groupid='BRANCH'";
            OdbcDataAdapter da = new OdbcDataAdapter(query, conn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, "Branch");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Branch";

            // With SelDevision set, only divisions that hold at least one item of that subgroup
            // are listed.
            if (SelDevision != "")
            {
                strDivCondition = " and id in (select DivisionId from branchdivisionitem where itemid in (select itemid from itemdetails where subgroupid=?))";
            }
            query = "select name,id from subgroupmaster where groupid='DIVISION' " + strDivCondition + " ORDER BY name";

            da = new OdbcDataAdapter(query, conn);
            if (SelDevision != "")
            {
                // ODBC parameters bind by position, not by name; each ? in the SQL takes the next
                // added parameter.
                da.SelectCommand.Parameters.AddWithValue("?", SelDevision ?? "");
            }
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, "Division");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Division";

            query = "select branchid,branchdivisionitem.DivisionId,branchdivisionitem.itemid,ITEM +'-' + itemalias as name from branchdivisionitem,VW_PItem where branchdivisionitem.ItemId = VW_PItem.itemid ";
            
            if (Branch != "")
            {
                query = query + " and branchid = ?";
                itemParams.Add(Branch);
            }
            else
            {
                // With no branch given, branches come from users whose area parent list matches
                // areaId through LIKE; for example areaId 12 becomes the pattern %12%.
                query = query + " and branchid in(select distinct branchid from usermaster,AreaParentList where USERMASTER.AreaId = AreaParentList.Areaid and AreaParentId like ?)";
                itemParams.Add("%" + areaId + "%");
            }
            
            // A brand filter takes the place of the division and SelDevision filters, which apply
            // only when Brand is empty.
            if (Brand != "")
            {
                query = query + " and Brandid = ?";
                itemParams.Add(Brand);
            }
            else
            {
                if (Division != "")
                {
                    query = query + " and branchdivisionitem.divisionid = ?";
                    itemParams.Add(Division);
                }
                if (SelDevision != "")
                {
                    query = query + " and itemtypeid = ?";
                    itemParams.Add(SelDevision);
                }
            }


            if (flagOwnItems)
            {
                query += " and VW_PItem.CompanyId in (select id from CompanyMaster where IsCompetitor = 0) ";
            }

            da = new OdbcDataAdapter(query, conn);
            // itemParams was filled in the same order as the ? placeholders were appended, which
            // positional binding needs.
            foreach (string itemParam in itemParams)
            {
                da.SelectCommand.Parameters.AddWithValue("?", itemParam ?? "");
            }
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, "BranchDivisionItem");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For BranchDivisionItem";
            
            // Passing false for createConstraints allows item rows whose branch or division id has
            // no parent row; such rows simply find no parent. Names like divisionid still match
            // DivisionId, because DataColumnCollection falls back to a case-insensitive lookup.
            DataRelation drel = ds.Relations.Add("BrandRelDesc", ds.Tables["Branch"].Columns["id"], ds.Tables["BranchDivisionItem"].Columns["branchid"], false);
            HttpContext.Current.Session["ErrorPosition"] = "After Adding Brand Relation";
            DataRelation drel1 = ds.Relations.Add("DivisionRelDesc", ds.Tables["Division"].Columns["id"], ds.Tables["BranchDivisionItem"].Columns["divisionid"], false);
            HttpContext.Current.Session["ErrorPosition"] = "After Adding Division Relation";

            // For each item row, the parent loops copy the branch and division names. With no
            // match the cell stays DBNull; with several matches the last one wins.
            foreach (DataRow bd in ds.Tables["BranchDivisionItem"].Rows)
            {
                row = dt.NewRow();
                foreach (DataRow br in bd.GetParentRows(drel))
                {
                    row[0] = br["name"].ToString();
                }
                foreach (DataRow dv1 in bd.GetParentRows(drel1))
                {
                    row[1] = dv1["name"].ToString();
                }
                // Name is the alias built in the query as ITEM, a hyphen, then itemalias.
                row[2] = bd["Name"];
                row[3] = bd["branchid"];
                row[4] = bd["divisionid"];
                row[5] = bd["itemid"];
                dt.Rows.Add(row);

            }
            dv = new DataView(dt);
            HttpContext.Current.Session["ErrorPosition"] = "After Creting Dataview Object";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BranchDivItem Class, Update ", ex.Message);
        }
        finally
        {
            //-- Closing Connection
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return dv;
    }

}
