using System;
using System.Data.Odbc;

// Update_ItemLink: the link imports (046's NewPartyUpdateTargetId, 151's ItemLinkCSV) call it on the page, through
// `using static ItemLinks;`, and no part holds it; written from its callers. It
// re-points the link row UniqueItemID of TableName to the new item with its case/volume flags and conversion,
// moves that distributor code's sales from the link's date on to the new item and prices them again
// (prUpdateTransactionTableForPriceList). Answers "" when done, else the error, and then changes nothing.
public static class ItemLinks
{
    public static string Update_ItemLink(string connectionString, string distId, string itemCode, string itemName, string itemBPC, string targetId, string tableName, string fromDate, string toDate, int openingStock, int uniqueItemId, string oldItemId, bool quantityInCase, bool unitFromVolume, double dealerEndConversion)
    {
        using (OdbcConnection connection = new OdbcConnection(connectionString))
        {
            connection.Open();
            OdbcTransaction transaction = connection.BeginTransaction();
            try
            {
                OdbcCommand cmd = new OdbcCommand("UPDATE " + tableName + " SET TargetId = ?, QuantityInCase = ?, UnitFromVolume = ?, DealerEndConversion = ? WHERE ID = ?", connection, transaction);
                cmd.Parameters.AddWithValue("@TargetId", targetId);
                cmd.Parameters.AddWithValue("@QuantityInCase", quantityInCase);
                cmd.Parameters.AddWithValue("@UnitFromVolume", unitFromVolume);
                cmd.Parameters.AddWithValue("@DealerEndConversion", dealerEndConversion);
                cmd.Parameters.AddWithValue("@ID", uniqueItemId);
                cmd.ExecuteNonQuery();
                cmd = new OdbcCommand("UPDATE Sales SET ItemId = ? WHERE DistributorId = ? AND ItemCode = ? AND VoucherDate >= ?", connection, transaction);
                cmd.Parameters.AddWithValue("@ItemId", targetId);
                cmd.Parameters.AddWithValue("@DistributorId", distId);
                cmd.Parameters.AddWithValue("@ItemCode", itemCode);
                cmd.Parameters.AddWithValue("@VoucherDate", fromDate == "" ? new DateTime(1900, 1, 1) : DateTime.Parse(fromDate));
                cmd.ExecuteNonQuery();
                cmd = new OdbcCommand("exec prUpdateTransactionTableForPriceList '2', '', ?", connection, transaction);
                cmd.Parameters.AddWithValue("@ItemID", targetId);
                cmd.ExecuteNonQuery();
                transaction.Commit();
                return "";
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                return ex.Message;
            }
        }
    }
}
