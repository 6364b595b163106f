using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Web;

/// <summary>
/// Targets of distributors, customers, outlets and salesmen: the first month of the financial year,
/// the lists the target screens choose from, the month-by-month grid of a target query, and the
/// reads and writes of the target entry screens.
/// </summary>
public class Target
{
    Export exp = new Export();

    public Target()
    {
    }

    // The financial year's first month (1 to 12), the FIRSTMONTH setting.
    public int GetFirstMonth(string connectionString)
    {
        OdbcConnection con = new OdbcConnection(connectionString);
        try
        {
            con.Open();
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            return int.Parse(cmd.ExecuteScalar().ToString());
        }
        finally
        {
            con.Close();
        }
    }

    // The list of a master (its Id and ContactPerson) in a table named after it.
    public DataSet FillDropDown(string connectionString, string TableName)
    {
        return FillDropDown(connectionString, TableName, "select Id, ContactPerson from " + TableName + " order by ContactPerson");
    }

    // The rows of the given query in a table named TableName.
    public DataSet FillDropDown(string connectionString, string TableName, string sqlQuery)
    {
        DataSet ds = new DataSet();
        OdbcConnection con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Target Class, FillDropDown Function";
            con.Open();
            OdbcDataAdapter da = new OdbcDataAdapter(sqlQuery, con);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, TableName);
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Target Class, FillDropDown Function", ex.ToString());
        }
        finally
        {
            con.Close();
        }
        return ds;
    }

    public DataView LoadFromDB(string query, string connectionString, string setting)
    {
        return LoadFromDB(query, connectionString, setting, 12);
    }

    // A query's rows (Name, Id, owner, Quantity, Year, Month) turned into one row an Id: Name, Total,
    // Month01..MonthNN from the first month (setting) on, BrandId. Rows of month 0 carry only the name.
    public DataView LoadFromDB(string query, string connectionString, string setting, int monthLength)
    {
        int firstMonth = Convert.ToInt32(setting, 10);
        DataTable dataTable = new DataTable();
        dataTable.Columns.Add(new DataColumn("Name", typeof(string)));
        dataTable.Columns.Add(new DataColumn("Total", typeof(string)));
        for (int m = 1; m <= monthLength; m++)
        {
            dataTable.Columns.Add(new DataColumn("Month" + m.ToString().PadLeft(2, '0'), typeof(string)));
        }
        dataTable.Columns.Add(new DataColumn("BrandId", typeof(string)));

        Dictionary<string, DataRow> rows = new Dictionary<string, DataRow>();
        Dictionary<string, decimal> totals = new Dictionary<string, decimal>();
        OdbcConnection con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Target Class, LoadFromDB Function";
            con.Open();
            OdbcDataReader rs = new OdbcCommand(query, con).ExecuteReader();
            while (rs.Read())
            {
                string id = rs[1].ToString();
                DataRow row;
                if (!rows.TryGetValue(id, out row))
                {
                    row = dataTable.NewRow();
                    row[0] = rs[0].ToString();
                    row["BrandId"] = id;
                    dataTable.Rows.Add(row);
                    rows.Add(id, row);
                    totals.Add(id, 0);
                }
                int month = Convert.ToInt32(rs[5].ToString() == "" ? "0" : rs[5].ToString());
                if (month >= 1 && month <= 12)
                {
                    row[2 + (month - firstMonth + 12) % 12] = rs[3].ToString();
                    totals[id] += Convert.ToDecimal(rs[3].ToString() == "" ? "0" : rs[3].ToString());
                }
            }
            rs.Close();
            foreach (KeyValuePair<string, DataRow> entry in rows)
            {
                entry.Value[1] = totals[entry.Key].ToString();
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Target Class, LoadFromDB Function", ex.ToString());
        }
        finally
        {
            con.Close();
        }
        return new DataView(dataTable);
    }

    // A reader on the query's rows; closing it closes its connection.
    public OdbcDataReader GetTarget(string connectionString, string query)
    {
        OdbcConnection con = new OdbcConnection(connectionString);
        con.Open();
        OdbcCommand cmd = new OdbcCommand(query, con);
        return cmd.ExecuteReader(CommandBehavior.CloseConnection);
    }

    // Runs an insert, update or delete of the target entry screens.
    public void SetTarget(string connectionString, string query)
    {
        OdbcConnection con = new OdbcConnection(connectionString);
        try
        {
            con.Open();
            new OdbcCommand(query, con).ExecuteNonQuery();
        }
        finally
        {
            con.Close();
        }
    }

    // 280's CustomerTarget_Wal: a query's rows (Code, Name, CustomerId, Brand, BrandId, Month, Quantity) turned
    // into one row a customer and brand: Code, Name, CustomerId, Brand, BrandId, Month01..Month12 from the first
    // month (setting) on, Total.
    public DataView LoadFromDBCustTarget(string query, string connectionString, string setting)
    {
        int firstMonth = Convert.ToInt32(setting, 10);
        DataTable dataTable = new DataTable();
        foreach (string c in new string[] { "Code", "Name", "CustomerId", "Brand", "BrandId" })
        {
            dataTable.Columns.Add(new DataColumn(c, typeof(string)));
        }
        for (int m = 1; m <= 12; m++)
        {
            dataTable.Columns.Add(new DataColumn("Month" + m.ToString().PadLeft(2, '0'), typeof(string)));
        }
        dataTable.Columns.Add(new DataColumn("Total", typeof(decimal)));
        Dictionary<string, DataRow> rows = new Dictionary<string, DataRow>();
        OdbcConnection con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Target Class, LoadFromDBCustTarget Function";
            con.Open();
            OdbcDataReader rs = new OdbcCommand(query, con).ExecuteReader();
            while (rs.Read())
            {
                string key = rs["CustomerId"].ToString() + "|" + rs["BrandId"].ToString();
                DataRow row;
                if (!rows.TryGetValue(key, out row))
                {
                    row = dataTable.NewRow();
                    for (int c = 0; c < 5; c++) row[c] = rs[dataTable.Columns[c].ColumnName].ToString();
                    row["Total"] = 0m;
                    dataTable.Rows.Add(row);
                    rows.Add(key, row);
                }
                int month = Convert.ToInt32(rs["Month"]);
                decimal qty = rs["Quantity"] == DBNull.Value ? 0 : Convert.ToDecimal(rs["Quantity"]);
                row[5 + (month - firstMonth + 12) % 12] = qty.ToString();
                row["Total"] = (decimal)row["Total"] + qty;
            }
            rs.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Target Class, LoadFromDBCustTarget Function", ex.ToString());
        }
        finally
        {
            con.Close();
        }
        return new DataView(dataTable);
    }
}
