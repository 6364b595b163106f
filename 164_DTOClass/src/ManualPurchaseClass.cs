/*
 * Saves and reads manual purchase entries through ODBC, using connection strings the caller passes
 * in. Update inserts a new ManualPurchaseEntry row or rewrites one by id inside a transaction,
 * rolling back and rethrowing on ODBC errors. AssignToDropDown and Search run caller-supplied SQL
 * text to fetch a single value or whole result sets; they log any exception through Export and
 * return an empty string or DataSet.
 */
using System;
using System.Data;
using System.Data.Odbc;
public class ManualPurchaseClass
{
    /// <summary>
    /// Logger used by the read methods.
    /// </summary>
    Export exp = new Export();
	public ManualPurchaseClass()
	{
		
	}

    /// <summary>
    /// Flag '0' inserts; any other character updates the row whose id is mId. Each text argument is
    /// trimmed before binding, so all except mId must be non-null, and lastEditDate may be null
    /// only on insert; a null one throws before the statement runs.
    /// </summary>
    public void Update(string ConnectionString, string mId, string DistributorId, string VoucherNumber, string VoucherDate, string SupplierId, string ItemId, string PurchaseQuantity, string FreeQuantity, string BillNumber, string BillDate, string SupplierCode, string ItemCode, string PriceToStockiest,string ExpiryDate,string lastEditDate,char Flag)
    {
        OdbcConnection Con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction Trans = null;
        try
        {
            Con.ConnectionString = ConnectionString;
            Con.Open();
            // The command below is given this transaction because ADO.NET rejects a command on a
            // connection with a pending transaction unless it carries it.
            Trans = Con.BeginTransaction();
            cmd.Connection = Con;
            cmd.Transaction = Trans;
            string strsql;
            if (Flag == '0')
            {
                // With no column list, the fourteen markers plus getdate() must match the table's
                // columns in their declared order; getdate() fills the last one on the server.
                strsql = "Insert Into ManualPurchaseEntry Values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,getdate())";
                cmd.CommandText = strsql;
                // ODBC binds ? markers by the order parameters are added, not by these names, so
                // the Add order must follow the markers in the SQL.
                cmd.Parameters.AddWithValue("DistributorId", DistributorId.Trim());
                cmd.Parameters.AddWithValue("VoucherNumber", VoucherNumber.Trim());
                cmd.Parameters.AddWithValue("VoucherDate", VoucherDate.Trim());
                cmd.Parameters.AddWithValue("SupplierId", SupplierId.Trim());
                cmd.Parameters.AddWithValue("ItemId", ItemId.Trim());
                cmd.Parameters.AddWithValue("PurchaseQuantity", PurchaseQuantity.Trim());
                cmd.Parameters.AddWithValue("FreeQuantity", FreeQuantity.Trim());
                cmd.Parameters.AddWithValue("BillNumber", BillNumber.Trim());
                cmd.Parameters.AddWithValue("BillDate", BillDate.Trim());
                cmd.Parameters.AddWithValue("SupplierCode", SupplierCode.Trim());
                cmd.Parameters.AddWithValue("ItemCode", ItemCode.Trim());
                cmd.Parameters.AddWithValue("PriceToStockiest", PriceToStockiest.Trim());
                cmd.Parameters.AddWithValue("ExpiryDate", ExpiryDate.Trim());
                // A null lastEditDate becomes an empty string on insert; this value is not
                // trimmed.
                cmd.Parameters.AddWithValue("lastEditDate", lastEditDate ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
            else
            {
                // Rewrites every editable column at once; the final marker is the row id.
                strsql = "UPDATE ManualPurchaseEntry Set DistributorId=?,VoucherNumber = ?,VoucherDate = ?,SupplierId = ?,ItemId = ?,PurchaseQuantity = ?,FreeQuantity = ?,BillNumber = ?,BillDate = ?,SupplierCode = ?,ItemCode = ?,PriceToStockiest = ?,ExpiryDate = ?,lastEditDate = ? where id=?";
                cmd.CommandText = strsql;
                cmd.Parameters.AddWithValue("DistributorId", DistributorId.Trim());
                cmd.Parameters.AddWithValue("VoucherNumber", VoucherNumber.Trim());
                cmd.Parameters.AddWithValue("VoucherDate", VoucherDate.Trim());
                cmd.Parameters.AddWithValue("SupplierId", SupplierId.Trim());
                cmd.Parameters.AddWithValue("ItemId", ItemId.Trim());
                cmd.Parameters.AddWithValue("PurchaseQuantity", PurchaseQuantity.Trim());
                cmd.Parameters.AddWithValue("FreeQuantity", FreeQuantity.Trim());
                cmd.Parameters.AddWithValue("BillNumber", BillNumber.Trim());
                cmd.Parameters.AddWithValue("BillDate", BillDate.Trim());
                cmd.Parameters.AddWithValue("SupplierCode", SupplierCode.Trim());
                cmd.Parameters.AddWithValue("ItemCode", ItemCode.Trim());
                cmd.Parameters.AddWithValue("PriceToStockiest", PriceToStockiest.Trim());
                cmd.Parameters.AddWithValue("ExpiryDate", ExpiryDate.Trim());
                cmd.Parameters.AddWithValue("lastEditDate", lastEditDate.Trim());
                // Added last to match the id=? marker; a null mId becomes an empty string.
                cmd.Parameters.AddWithValue("id", mId ?? string.Empty);
                cmd.ExecuteNonQuery();
                

            }
            // Committed only after the statement succeeds, so a failed statement leaves the table
            // unchanged through the rollback below.
            Trans.Commit();
        }
        catch (OdbcException err)
        {
            // Trans is null when Open or BeginTransaction failed, leaving nothing to roll back.
            if (Trans != null)
            {
                Trans.Rollback();
            }
            Console.WriteLine(err.Message.ToString());
            throw;
        }
        finally
        {
            if ((Con.State == ConnectionState.Open))
            {
                Con.Close();

            }
        }

    }
    /// <summary>
    /// Runs TableName as the SQL text of the command and returns the first column of the first row
    /// as text; it returns an empty string when there are no rows or any exception is logged.
    /// </summary>
    public string AssignToDropDown(string connectionString, string TableName)
    {
        string strValue = string.Empty;
        OdbcConnection Con = new OdbcConnection(connectionString);
        try
        {
            Con.Open();
           
            // A null argument becomes empty command text.
            string strSql = TableName ?? "";
            OdbcCommand cmd = new OdbcCommand();
            cmd.Connection = Con;
            cmd.CommandText = strSql;
            OdbcDataReader dr;
            dr = cmd.ExecuteReader();
            // A DBNull in the first column becomes an empty string through ToString.
            if (dr.HasRows && dr.Read())
            {
                strValue = dr.GetValue(0).ToString();
            }
            Con.Close();
        }
        catch (Exception err)
        {
            exp.WriteToLog("ManualPurchaseClass.cs :AssignToDropDown Operation ", err.ToString());
        }
        finally
        {
            if ((Con.State == ConnectionState.Open))
            {
                Con.Close();
            }
        }
        return strValue;
    }
    /// <summary>
    /// Runs tableName as the SELECT text and returns every result set; any exception is logged and
    /// the DataSet is returned as filled so far.
    /// </summary>
    public DataSet Search(string ConnectionString, string tableName)
    {
        DataSet ds = new DataSet();
        OdbcConnection Con = new OdbcConnection(ConnectionString);

        try
        {
            Con.Open();
            string query = "";
            query = tableName;
            OdbcDataAdapter da = new OdbcDataAdapter(query, Con);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            Con.Close();
        }
        catch (Exception err)
        {
            exp.WriteToLog("ManualPurchaseClass.cs :Search Operation ", err.ToString());
        }
        finally
        {
            if ((Con.State == ConnectionState.Open))
            {
                Con.Close();
            }
        }
        return ds;
    }
}
