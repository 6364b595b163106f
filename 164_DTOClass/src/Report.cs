/*
 * Builds and maintains the SQL tables behind the sales reports, runs report queries over ODBC,
 * reads table and column metadata over OLE DB, and supplies helpers for ListBox ordering and date
 * bucketing. Schema changes flow from refreshSalesDatabase through createTable, AddNewColumn and
 * AlterColumn, which check existence with searchTableInDatabase and searchColumn and then send SQL
 * through the one-parameter executeQuery. The query, connection and command fields are shared
 * scratch state that each call overwrites. Before each risky step the methods write breadcrumbs to
 * the session keys ErrorLocation and ErrorPosition, so they need a live HttpContext with session.
 * Database exceptions are written to the log through the Export instance and not rethrown.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Collections;
using System.Data.OleDb;
using System.Globalization;

/// <summary>
/// Holds no state between calls beyond the reused fields below; every database method opens and
/// closes its own connection.
/// </summary>
public class Report
{
    /// <summary>
    /// Scratch SQL text, rebuilt by each schema method just before it is passed to executeQuery.
    /// </summary>
    string query;
    DataTable table;
    /// <summary>
    /// ODBC connection replaced by each query method with a new one built from the ConnectionString
    /// app setting.
    /// </summary>
    OdbcConnection con;
    /// <summary>
    /// OLE DB connection used only for the schema lookups; each lookup replaces it with a new one.
    /// </summary>
    OleDbConnection oConn;
    OdbcDataAdapter adapter;
    OdbcCommand com;
    /// <summary>
    /// Result of the most recent assignToGrid call; it is also what assignToGrid returns when its
    /// query fails.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Logger that receives the text of every caught database exception.
    /// </summary>
    Export exp = new Export();

    public Report()
    {
    }
    /// <summary>
    /// Copies the Text of each list item, in list order, into a new ArrayList; Values are ignored
    /// and an empty list gives an empty ArrayList.
    /// </summary>
    public ArrayList getRows(ListBox lstRows)
    {
        ArrayList arlRows = new ArrayList();
        foreach (ListItem li in lstRows.Items)
        {
            if (lstRows.Items.IndexOf(li) >= 0 && lstRows.Items.IndexOf(li) <= lstRows.Items.Count)
            {
                arlRows.Add(li.Text);
            }
        }
        return arlRows;
    }
    /// <summary>
    /// Same as getRows but for the column list box: item Text in display order, empty input giving
    /// an empty result.
    /// </summary>
    public ArrayList getColumns(ListBox lstColumns)
    {
        ArrayList arlColumns = new ArrayList();
        foreach (ListItem li in lstColumns.Items)
        {
            if (lstColumns.Items.IndexOf(li) >= 0 && lstColumns.Items.IndexOf(li) <= lstColumns.Items.Count)
            {
               arlColumns.Add(li.Text);
            }
        }
        return arlColumns;
    }
    /// <summary>
    /// Adds a typed column to an in-memory DataTable, first creating the table in the DataSet if it
    /// is absent, and leaves the table field pointing at it.
    /// </summary>
    public void generateTable(DataSet dsTable, string tableName, string columnName, string dataType)
    {
        if (!getTable(dsTable, tableName))
            table = dsTable.Tables.Add(tableName);
        else
            table = dsTable.Tables[tableName];
        // The type name is matched exactly, so "INT" or "DateTime" fall to the default and become
        // String columns; adding a name the table already has makes DataColumnCollection throw.
        switch (dataType)
        {
            case "int":
                table.Columns.Add(columnName, typeof(System.Int32));
                break;
            case "datetime":
                table.Columns.Add(columnName, typeof(System.DateTime));
                break;
            default:
                table.Columns.Add(columnName, typeof(System.String));
                break;
        }
    }

    /// <summary>
    /// Checks only the in-memory DataSet, not the database; searchTableInDatabase is the database
    /// counterpart.
    /// </summary>
    public bool getTable(DataSet ds, string tableName)
    {
        if (ds.Tables.Contains(tableName))
            return true;
        else
            return false;
    }

    /// <summary>
    /// Prepares a work table in the database and returns -1 when a destination name was given, or 0
    /// when the destination name is empty. With only a destination, it makes an empty one-column
    /// table; with both names, it copies the source's column layout without its rows.
    /// </summary>
    public int createTable(string sourceTableName, string destinationTableName)
    {
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "Report Class, CreateTable Function";

        try
        {

            // Destination only: the table is recreated from scratch, dropping any existing copy so
            // earlier columns and rows do not survive.
            if (destinationTableName != "" && sourceTableName == "")
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "If DestinationTableName True Condition";

                if (searchTableInDatabase(destinationTableName))
                {
                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "If DestinationTableName True Condition, Drop Table Condition";
                    query = string.Empty;
                    query = "DROP TABLE " + destinationTableName;
                    executeQuery(query);
                    query = string.Empty;
                    // Every table made this way starts with a single Id varchar(15) column, which
                    // refreshSalesDatabase then reshapes.
                    query = "CREATE TABLE " + destinationTableName + "(Id varchar(15))";
                    executeQuery(query);
                }
                else
                {
                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "If DestinationTableName True Condition, Create Table Condition";
                    query = string.Empty;
                    query = "CREATE TABLE " + destinationTableName + "(Id varchar(15))";
                    executeQuery(query);
                }
                // Both branches return -1, so callers treat -1 as "table ready to receive
                // columns".
                return -1;
            }
            else if (sourceTableName != "" && destinationTableName != "")
            {
                // Source and destination given, e.g. ("SALES", "temp_sales"): the old temp_sales
                // is dropped, then SELECT INTO creates it with SALES' columns and the DELETE
                // empties it.
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "If SourceTableName True Condition";

                if (searchTableInDatabase(destinationTableName))
                {
                    query = string.Empty;
                    query = "DROP TABLE " + destinationTableName;
                    executeQuery(query);
                }
                // When the source table does not exist, nothing is created, yet the method still
                // reaches the -1 return below.
                if (searchTableInDatabase(sourceTableName))
                {

                    query = string.Empty;
                    query = "Select * into " + destinationTableName + " From " + sourceTableName;
                    executeQuery(query);
                    // SELECT INTO copies rows as well as structure, so this DELETE is what leaves
                    // the destination empty.
                    query = "Delete From " + destinationTableName;
                    executeQuery(query);
                }
            }
            else
                return 0;

            // Reached after the source-and-destination branch whether or not the source was found.
            return -1;
        }
        catch (OdbcException odbce)
        {
            exp.WriteToLog("Report Class, CreateTable Function", odbce.ToString());
        }
        // An OdbcException is logged and still reported as -1, the same value as success.
        return -1;
    }
    /// <summary>
    /// Adds a column only when the table exists and the column name is not already listed, so
    /// repeated calls with the same name do nothing. dataType is inserted verbatim as SQL, e.g.
    /// "Varchar(50)" or "numeric(18) identity".
    /// </summary>
    public void AddNewColumn(string tableName, string columnName, string dataType)
    {
        if (searchTableInDatabase(tableName) && !searchColumn(tableName,columnName))
        {
            query = string.Empty;
            query = "ALTER TABLE " + tableName + " ADD ";
            query = query + columnName + " " + dataType;
            executeQuery(query);
        }
    }
    /// <summary>
    /// Identical in behaviour to AddNewColumn, including the existence checks.
    /// </summary>
    public void AddNewColumn1(string tableName, string columnName, string dataType)
    {
        if (searchTableInDatabase(tableName) && !searchColumn(tableName, columnName))
        {
            query = string.Empty;
            query = "ALTER TABLE " + tableName + " ADD ";
            query = query + columnName + " " + dataType;
            executeQuery(query);
        }
    }
    /// <summary>
    /// Despite its name, this overload removes the column with DROP COLUMN and does no existence
    /// check first.
    /// </summary>
    public void AlterColumn(string tableName, string columnName)
    {
        query = string.Empty;
        query = "ALTER TABLE " + tableName + " DROP COLUMN " + columnName;
        executeQuery(query);
    }
     
    /// <summary>
    /// Changes an existing column's type in place; the type text is passed straight into the ALTER
    /// COLUMN statement.
    /// </summary>
    public void AlterColumn(string tableName, string columnName, string dataType)
    {
        query = string.Empty;
        query = "ALTER TABLE " + tableName + " ALTER COLUMN " + columnName + " " + dataType;
        executeQuery(query);
    }
//Function for generating:Report for any condition
    public DataSet assignToGrid(out int rowCount, out int columnCount, string query)
    {
        // The out counts are preset to zero so they are defined even when the query fails.
        rowCount = 0;
        columnCount = 0;
        try
        {
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Report Class, AssignToGrid Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            // Each call opens a fresh connection and closes it in the finally block, so the
            // returned DataSet is disconnected.
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

            con.Open();

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            adapter = new OdbcDataAdapter(query, con);
            // A timeout of zero makes the command wait without limit, so long report queries are
            // never cut off.
            adapter.SelectCommand.CommandTimeout = 0;
            ds = new DataSet();
            adapter.Fill(ds);
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            // Only the first result table is counted; a query returning several result sets still
            // reports the first one's size.
            columnCount = ds.Tables[0].Columns.Count;
            rowCount = ds.Tables[0].Rows.Count;


            return ds;
        }
        catch (OdbcException odbce)
        {
            exp.WriteToLog("Report Class, AssignToGrid Function", odbce.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        // Reached only after a logged OdbcException; the counts stay zero and the returned DataSet
        // is either partly filled or, when the failure came before the new DataSet was made, the
        // previous call's result.
        return ds;
    }

//Function to execute a query with return type as an Odbc Reader
    public void executeQuery(out OdbcDataReader reader1, string query)
    {
        // Starts null so the finally block can tell whether a reader was handed out.
        reader1 = null;
        try
        {
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Report Class, ExecuteQuery Two Parameter Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

            con.Open();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            com = new OdbcCommand(query, con);
            // CloseConnection ties the connection's life to the reader: the caller owns reader1
            // and must close it to release the connection.
            reader1=com.ExecuteReader(CommandBehavior.CloseConnection);

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
        }
        catch (OdbcException odbce)
        {
            exp.WriteToLog("Report Class, ExecuteQuery ExecuteQuery Two Parameter Function", odbce.ToString());
        }
        finally
        {
            // The reader closes the connection itself when it is closed
            if (reader1 == null && con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
//Function to execute a query (used to run Non-Select queries ie. Insert, Update, Delete,Create,Drop)
    public void executeQuery(string query)
    {
        // Runs a statement that returns no rows on its own connection, which is always closed
        // afterwards; an OdbcException is logged and swallowed, so callers continue as if it
        // succeeded.
        try
        {
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Report Class, ExecuteQuery One Parameter Function ";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            
            
            con.Open();


            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            com = new OdbcCommand(query,con);
            com.ExecuteNonQuery();

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQueryn";
        }
        catch (OdbcException odbce)
        {
            exp.WriteToLog("Report Class, ExecuteQuery One Parameter Function", odbce.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // The command field keeps the disposed object after this, and the next call replaces
            // it.
            if (com != null)
                com.Dispose();
        }
    }

    /// <summary>
    /// Maps 1 to 12 onto three-letter English month names, e.g. 3 gives "Mar".
    /// </summary>
    public string getMonthInWords(int month)
    {
        string strMonth="";

        switch (month)
        {
            case 1:
                strMonth = "Jan";
                break;
            case 2:
                strMonth = "Feb";
                break;
            case 3:
                strMonth = "Mar";
                break;
            case 4:
                strMonth = "Apr";
                break;
            case 5:
                strMonth = "May";
                break;
            case 6:
                strMonth = "Jun";
                break;
            case 7:
                strMonth = "Jul";
                break;
            case 8:
                strMonth = "Aug";
                break;
            case 9:
                strMonth = "Sep";
                break;
            case 10:
                strMonth = "Oct";
                break;
            case 11:
                strMonth = "Nov";
                break;
            case 12:
                strMonth = "Dec";
                break;
            // Any other value, such as 0 or 13, yields an empty string rather than an error.
            default:
                strMonth = "";
                break;
        }
        return strMonth;
    }

    /// <summary>
    /// Reports whether a base table with exactly this name exists, reading the database's table
    /// list through OLE DB rather than ODBC.
    /// </summary>
    public Boolean searchTableInDatabase(string tableName)
    {
        try
        {
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Report Class, SearchTableInDatabase Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            oConn = new OleDbConnection("Provider=SQLOLEDB;Server=dbserver.example;uid=<user>;pwd=<password>;Database=Zalbeno");
            oConn.Open();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            // The restriction array filters the schema rows to TABLE_TYPE "TABLE", so views and
            // system tables are not matched.
            DataTable dt = oConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After GetOleDbSchemaTable";
            foreach (DataRow d in dt.Rows)
            {
                // The comparison is ordinal and case-sensitive, so "sales" does not match a table
                // listed as "SALES".
                if (tableName == d["TABLE_NAME"].ToString())
                {
                    return true;
                }
            }

        }
        catch (OleDbException odbce)
        {
            exp.WriteToLog("Report Class, SearchTableInDatabase Function", odbce.ToString());
        }
        finally
        {
            if (oConn.State == ConnectionState.Open)
            {
                oConn.Close();
            }
        }
        // Returned both when no table matches and after a logged OleDbException; the finally block
        // still closes the connection when true is returned early.
        return false;
    }
    /// <summary>
    /// Returns the column names of one table as an ArrayList of the raw schema values, in the order
    /// the provider lists them.
    /// </summary>
    public ArrayList getColumnsFromDatabase(string tableName)
    {
        try
        {
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Report Class, GetColumnsFromDatabase Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            oConn = new OleDbConnection("Provider=SQLOLEDB;Server=dbserver.example;uid=<user>;pwd=<password>;Database=Zalbeno");
            oConn.Open();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";

            DataTable dt = oConn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tableName, null });
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After GetOleDbSchemaTable";
            ArrayList arl = new ArrayList();
            // A table with no listed columns, including one that does not exist, skips this block
            // and produces null rather than an empty list.
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow d in dt.Rows)
                {
                    arl.Add(d["COLUMN_NAME"]);
                }
                return arl;
            }

        }
        catch (OleDbException odbce)
        {
            exp.WriteToLog("Report Class, GetColumnsFromDatabase Function", odbce.ToString());
        }
        finally
        {
            if (oConn.State == ConnectionState.Open)
            {
                oConn.Close();
            }
        }
        // Callers must allow for null here, which covers both a missing table and a logged
        // OleDbException.
        return null;
    }
    /// <summary>
    /// Reports whether the named table has a column with this exact name, using the same OLE DB
    /// column schema as getColumnsFromDatabase.
    /// </summary>
    public Boolean searchColumn(string tableName,string columnName)
    {
        try
        {
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Report Class, SearchColumn Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            oConn = new OleDbConnection("Provider=SQLOLEDB;Server=dbserver.example;uid=<user>;pwd=<password>;Database=Zalbeno");
            oConn.Open();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            DataTable dt = oConn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tableName, null });
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After GetOleDbSchemaTable";
            foreach (DataRow d in dt.Rows)
            {
                // Case-sensitive ordinal match, so AddNewColumn treats "Id" and "ID" as different
                // columns.
                if (columnName == d["COLUMN_NAME"].ToString())
                {
                    return true;
                }
            }
            
        }
        catch (OleDbException odbce)
        {
            exp.WriteToLog("Report Class, SearchColumn Function", odbce.ToString());
        }
        finally
        {
            if (oConn.State == ConnectionState.Open)
            {
                oConn.Close();
            }
        }
        return false;
    }

    /// <summary>
    /// Recreates every work table used by the sales reports: a structural copy of SALES with extra
    /// dimension columns, a NAME-only table per dimension, and several identity-keyed staging
    /// tables. Each createTable call drops the previous copy first, so running this wipes earlier
    /// report data.
    /// </summary>
    public void refreshSalesDatabase()
    {
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "Report Class, RefreshSalesDatabase Function";

        try
        {
// Preparing Base Temporary Table
            //For Base Sales Table
           System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before SALES CreateTable";
            // createTable returns -1 for any non-empty destination, so this block runs whenever no
            // exception escapes.
            if (createTable("SALES", "temp_sales") == -1)
            {
                AddNewColumn("temp_sales", "DISTRIBUTOR", "Varchar(100)");
                AddNewColumn("temp_sales", "PARTY", "Varchar(50)");
                AddNewColumn("temp_sales", "AREA", "Varchar(50)");
                AddNewColumn("temp_sales", "SALESMAN", "Varchar(50)");
                AddNewColumn("temp_sales", "LICENSETYPE", "Varchar(50)");
                AddNewColumn("temp_sales", "CUSTOMERGROUP", "Varchar(50)");
                AddNewColumn("temp_sales", "CUSTOMERCLASS", "Varchar(50)");
                AddNewColumn("temp_sales", "BRANCH", "Varchar(50)");
                AddNewColumn("temp_sales", "DIVISION", "Varchar(50)");
                AddNewColumn("temp_sales", "BRAND", "Varchar(50)");
                AddNewColumn("temp_sales", "ITEM", "Varchar(50)");
                AddNewColumn("temp_sales", "ITEMSIZE", "Varchar(50)");
                AddNewColumn("temp_sales", "ITEMCLASS", "Varchar(50)");
                AddNewColumn("temp_sales", "FLAVOUR", "Varchar(50)");
                AddNewColumn("temp_sales", "ITEMTYPE", "Varchar(50)");
                AddNewColumn("temp_sales", "DATE", "datetime");
                AddNewColumn("temp_sales", "DAY", "Varchar(50)");
                AddNewColumn("temp_sales", "WEEK", "Varchar(50)");
                AddNewColumn("temp_sales", "MONTH", "Varchar(50)");
                AddNewColumn("temp_sales", "QUARTER", "Varchar(50)");
                AddNewColumn("temp_sales", "HALFYEAR", "Varchar(50)");
                AddNewColumn("temp_sales", "YEAR", "Varchar(50)");

            }

            // The ROWS and COLUMNS tables go through the same reshaping below: add test, drop ID,
            // add the SL identity, drop test, add GROUPID. test keeps the table from being left
            // with no columns while ID is dropped.
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_ROWS CreateTable";
            //For Temporary Row Table
            if (createTable("", "sales_ROWS") == -1)
            {
                // For Adding New Colum For Fixing Unique Identifier
                AddNewColumn("sales_ROWS", "test", "varchar(10)");
                // Alter Old ID Column
                AlterColumn("sales_ROWS", "ID");
                AddNewColumn("sales_ROWS", "SL", "numeric(18) identity");
                // Alter Test column
                AlterColumn("sales_ROWS", "test");
                AddNewColumn("sales_ROWS", "GROUPID", "varchar(15)");
            }

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_COLUMNS CreateTable";

            //For Temporary Column Table
            if (createTable("", "sales_COLUMNS") == -1)
            {
                // For Adding New Colum For Fixing Unique Identifier
                AddNewColumn("sales_COLUMNS", "test", "varchar(10)");
                // Alter Old ID Column
                AlterColumn("sales_COLUMNS", "ID");
                AddNewColumn("sales_COLUMNS", "SL", "numeric(18) identity");
                // Alter Test column
                AlterColumn("sales_COLUMNS", "test");
                AddNewColumn("sales_COLUMNS", "GROUPID", "varchar(15)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_DISTRIBUTOR CreateTable";
            // Each dimension table ends up with the starting Id varchar(15) column plus a NAME
            // column; the DATE table's NAME is datetime, the DISTRIBUTOR table's is varchar(100),
            // and the rest are varchar(50).
            if (createTable("", "sales_DISTRIBUTOR") == -1)
            {
                AddNewColumn("sales_DISTRIBUTOR", "NAME", "varchar(100)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_PARTY CreateTable";
            if (createTable("", "sales_PARTY") == -1)
            {
                AddNewColumn("sales_PARTY", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_AREA CreateTable";

            if (createTable("", "sales_AREA") == -1)
            {
                AddNewColumn("sales_AREA", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_SALESMAN CreateTable";

            if (createTable("", "sales_SALESMAN") == -1)
            {
                AddNewColumn("sales_SALESMAN", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_LICENSETYPE CreateTable";

            if (createTable("", "sales_LICENSETYPE") == -1)
            {
                AddNewColumn("sales_LICENSETYPE", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_CUSTOMERGROUP CreateTable";

            if (createTable("", "sales_CUSTOMERGROUP") == -1)
            {
                AddNewColumn("sales_CUSTOMERGROUP", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_CUSTOMERCLASS CreateTable";

            if (createTable("", "sales_CUSTOMERCLASS") == -1)
            {
                AddNewColumn("sales_CUSTOMERCLASS", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_BRANCH CreateTable";

            if (createTable("", "sales_BRANCH") == -1)
            {
                AddNewColumn("sales_BRANCH", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_BRAND CreateTable";

            if (createTable("", "sales_DIVISION") == -1)
            {
                AddNewColumn("sales_DIVISION", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_DISTRIBUTOR CreateTable";

            if (createTable("", "sales_BRAND") == -1)
            {
                AddNewColumn("sales_BRAND", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_ITEM CreateTable";

            if (createTable("", "sales_ITEM") == -1)
            {
                AddNewColumn("sales_ITEM", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_ITEMSIZE CreateTable";

            if (createTable("", "sales_ITEMSIZE") == -1)
            {
                AddNewColumn("sales_ITEMSIZE", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_ITEMCLASS CreateTable";

            if (createTable("", "sales_ITEMCLASS") == -1)
            {
                AddNewColumn("sales_ITEMCLASS", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_FLAVOUR CreateTable";

            if (createTable("", "sales_FLAVOUR") == -1)
            {
                AddNewColumn("sales_FLAVOUR", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_ITEMTYPE CreateTable";

            if (createTable("", "sales_ITEMTYPE") == -1)
            {
                AddNewColumn("sales_ITEMTYPE", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_WEEK CreateTable";

            if (createTable("", "sales_WEEK") == -1)
            {
                AddNewColumn("sales_WEEK", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_MONTH CreateTable";

            if (createTable("", "sales_MONTH") == -1)
            {
                AddNewColumn("sales_MONTH", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_QUARTER CreateTable";

            if (createTable("", "sales_QUARTER") == -1)
            {
                AddNewColumn("sales_QUARTER", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_HALFYEAR CreateTable";

            if (createTable("", "sales_HALFYEAR") == -1)
            {
                AddNewColumn("sales_HALFYEAR", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_YEAR CreateTable";

            if (createTable("", "sales_YEAR") == -1)
            {
                AddNewColumn("sales_YEAR", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_VOUCHER CreateTable";

            if (createTable("", "sales_VOUCHER") == -1)
            {
                AddNewColumn("sales_VOUCHER", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_CHALAN CreateTable";

            if (createTable("", "sales_CHALAN") == -1)
            {
                AddNewColumn("sales_CHALAN", "NAME", "Varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_DATE CreateTable";

            if (createTable("", "sales_DATE") == -1)
            {
                AddNewColumn("sales_DATE", "NAME", "datetime");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_DAY CreateTable";

            if (createTable("", "sales_DAY") == -1)
            {
                AddNewColumn("sales_DAY", "NAME", "varchar(50)");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_Sls CreateTable";
            // Same test-column sequence as the ROWS table, except the identity column is named Id
            // and no GROUPID is added, so the table ends with that identity column only.
            if (createTable("", "sales_Sls") == -1)
            {
                AddNewColumn("sales_Sls", "test", "varchar(10)");
                AlterColumn("sales_Sls", "ID");
                AddNewColumn("sales_Sls", "Id", "numeric(18) identity");
                AlterColumn("sales_Sls", "test");

            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_SlsFinal CreateTable";

            // No test column is needed here because SL is added before ID is dropped, leaving the
            // table with SL alone.
            if (createTable("", "sales_SlsFinal") == -1)
            {
                AddNewColumn("sales_SlsFinal", "SL", "numeric(18) identity ");
                AlterColumn("sales_SlsFinal", "ID");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_COLGROUP CreateTable";

            // COLUMNNAME is added before ID is dropped for the same reason, so the table always
            // keeps at least one column.
            if (createTable("", "sales_COLGROUP") == -1)
            {
                AddNewColumn("sales_COLGROUP", "COLUMNNAME", "varchar(100)");
                AlterColumn("sales_COLGROUP", "ID");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_ColGroupFinal CreateTable";
            if (createTable("", "sales_ColGroupFinal") == -1)
            {
                AddNewColumn("sales_ColGroupFinal", "ColumnName", "varchar(100)");
                AlterColumn("sales_ColgroupFinal", "ID");
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before sales_ROWCOL CreateTable";
            // Ends with the same SL identity plus GroupId shape as the ROWS and COLUMNS tables.
            if (createTable("", "sales_ROWCOL") == -1)
            {
                AddNewColumn("sales_ROWCOL", "test", "varchar(10)");
                AlterColumn("sales_ROWCOL", "ID");
                AddNewColumn("sales_ROWCOL", "SL", "numeric(18) identity");
                AlterColumn("sales_ROWCOL", "test");
                AddNewColumn("sales_ROWCOL", "GroupId", "varchar(15)");
            }
        }
        catch (OdbcException odbce)
        {
            exp.WriteToLog("Report Class, RefreshSalesDatabase Function", odbce.ToString());
        }
    }
    /// <summary>
    /// Counts weeks from the whole-day difference and the start's DayOfWeek, where Sunday is 0 and
    /// Saturday is 6.
    /// </summary>
    public int getNumberOfWeeks(DateTime startDate, DateTime endDate)
    {
        TimeSpan ts = endDate - startDate;
        int day = 0,dayTotal,week=0;
        // For spans under seven days the result is 1 only when the end falls on an earlier weekday
        // than the start, e.g. Friday (5) to the following Monday (1); otherwise 0.
        if (ts.Days < 7)
        {
            if (startDate.DayOfWeek > endDate.DayOfWeek)
                return 1;
            else 
                return 0;
        }
        // Example: start on a Wednesday (3), end 20 days later: dayTotal = 20 - 7 + 3 = 16.
        dayTotal = ts.Days -7 + (int)startDate.DayOfWeek;
        week = 1;
        // Continuing the example, day steps 0 to 7 to 14 to 21 while week goes 1 to 4, so 4 is
        // returned; a Sunday-to-Sunday span of exactly 7 days gives dayTotal 0 and returns 1.
        while (day < dayTotal)
        {
            day = day + 7;
            week++;
        }

        return week ;
    }

    /// <summary>
    /// Buckets the month distance between two dates into 1 to 4; years and days are ignored.
    /// </summary>
    public int getQuarter(DateTime startDate, DateTime endDate)
    {
        int quarter;

        // The +1 counts both end months, e.g. January to March gives 3, which falls in bucket 1.
        quarter = endDate.Month - startDate.Month + 1;
        // A negative or zero distance is taken as crossing a year end, e.g. November (11) to
        // February (2): 2 - 11 + 1 = -8, plus 12 gives 4, so bucket 2.
        if (quarter <=0)
            quarter = quarter + 12;

        if (quarter <=3)
            return 1;
        else if (quarter <=6)
            return 2;
        else if (quarter <=9)
            return 3;
        else if(quarter <= 12)
            return 4;

        return -1;
    }
    /// <summary>
    /// Compares raw month numbers only: January to August gives 7 and returns 2, while October to
    /// March gives -7 and returns 1, since a negative difference passes the first test.
    /// </summary>
    public int getHalfYear(DateTime startDate, DateTime endDate)
    {
        if ((endDate.Month - startDate.Month) <= 6)
            return 1;
        else if ((endDate.Month - startDate.Month) <=12)
            return 2;

        return -1;
    }
    /// <summary>
    /// Drops all the named tables in one statement, e.g. {"a", "b"} produces "DROP TABLE a,b".
    /// </summary>
    public void DropTable(string[] tableNames)
    {
        string query = "DROP TABLE ";
        foreach (string selectedTableName in tableNames)
            query = query + selectedTableName + ",";
        // Removes the trailing comma; with an empty array it removes the space after TABLE
        // instead.
        query = query.Substring(0, query.Length - 1);
        executeQuery(query);
    }
    /// <summary>
    /// Moves the selected item one place up when direction is true, or down when false, by swapping
    /// Text and Value with its neighbour and then moving the selection with it.
    /// </summary>
    public void reorderList(ListBox lstBox, bool direction)
    {
        string strText, strValue;

        if (direction)
        {
            strValue = "";
            strText = "";
            // Nothing happens when no item is selected (-1) or the first item is already selected.
            if (lstBox.SelectedIndex != 0 && lstBox.SelectedIndex != -1)
            {

                strText = lstBox.Items[lstBox.SelectedIndex - 1].Text;
                strValue = lstBox.Items[lstBox.SelectedIndex - 1].Value;
                lstBox.Items[lstBox.SelectedIndex - 1].Text = lstBox.Items[lstBox.SelectedIndex].Text;
                lstBox.Items[lstBox.SelectedIndex - 1].Value = lstBox.Items[lstBox.SelectedIndex].Value;
                lstBox.Items[lstBox.SelectedIndex].Text = strText;
                lstBox.Items[lstBox.SelectedIndex].Value = strValue;
                lstBox.SelectedIndex = lstBox.SelectedIndex - 1;
                
            }
        }
        else
        {
            // The downward move likewise stops at the last item or when nothing is selected.
            if (lstBox.SelectedIndex != ((lstBox.Items.Count) - 1) && lstBox.SelectedIndex != -1)
            {
                strText = "";
                strValue = "";
                strText = lstBox.Items[lstBox.SelectedIndex + 1].Text;
                strValue = lstBox.Items[lstBox.SelectedIndex + 1].Value;
                lstBox.Items[lstBox.SelectedIndex + 1].Text = lstBox.Items[lstBox.SelectedIndex].Text;
                lstBox.Items[lstBox.SelectedIndex + 1].Value = lstBox.Items[lstBox.SelectedIndex].Value;
                lstBox.Items[lstBox.SelectedIndex].Text = strText;
                lstBox.Items[lstBox.SelectedIndex].Value = strValue;
                lstBox.SelectedIndex = lstBox.SelectedIndex + 1;
            }
        }
    }
    /// <summary>
    /// Moves the selected item's text to the end of the destination list; only Text is copied, so
    /// the new item's Value equals that text.
    /// </summary>
    public void moveListData(ListBox source, ListBox destination)
    {
        if (source.SelectedIndex != -1)
        {
            destination.Items.Add(source.Items[source.SelectedIndex].Text);
            source.Items.RemoveAt(source.SelectedIndex);
            // After removal, SelectedIndex is -1 unless another item is still selected, in which
            // case the selection steps one past that item.
            if (source.SelectedIndex != -1)
                source.SelectedIndex = source.SelectedIndex + 1;
        }
    }

    /// <summary>
    /// Returns true only when date parses exactly as the short-date pattern given in format; any
    /// exception, including a null argument, gives false.
    /// </summary>
    public Boolean ValidateDate(string date, string format)
    {
        try
        {
            DateTimeFormatInfo dateFormat = new DateTimeFormatInfo();
            dateFormat.ShortDatePattern = format;
            // The standard "d" specifier resolves to ShortDatePattern, so the string must match
            // format exactly; with "dd/MM/yyyy", a value of 13 in the month position fails.
            DateTime.ParseExact(date, "d", dateFormat);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }
}
