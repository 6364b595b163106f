using System.Data.Odbc;

// Update_ItemLink as NewItemLink's update (NewItemLink.LoadAndUpdate.cs) calls it, with the login last: no part holds this form.
// It is 046's ItemLinks.Update_ItemLink (the link re-pointed, its sales moved and priced again), after which the link
// row is marked as a user's change, as Delete_ItemLink marks it (IsLinkUpdated, UserId, LastEditDate).
public partial class NewItemLink
{
    string Update_ItemLink(string connectionString, string distId, string itemCode, string itemName, string itemBPC, string targetId, string tableName, string fromDate, string toDate, int openingStock, int uniqueItemId, string oldItemId, bool quantityInCase, bool unitFromVolume, double dealerEndConversion, string strLoginId)
    {
        string result = ItemLinks.Update_ItemLink(connectionString, distId, itemCode, itemName, itemBPC, targetId, tableName, fromDate, toDate, openingStock, uniqueItemId, oldItemId, quantityInCase, unitFromVolume, dealerEndConversion);
        if (result != "")
            return result;
        using (OdbcConnection connection = new OdbcConnection(connectionString))
        {
            connection.Open();
            OdbcCommand cmd = new OdbcCommand("UPDATE " + tableName + " SET IsLinkUpdated = 'true', UserId = ?, LastEditDate = GETDATE() WHERE ID = ?", connection);
            cmd.Parameters.AddWithValue("@UserId", strLoginId ?? "");
            cmd.Parameters.AddWithValue("@ID", uniqueItemId);
            cmd.ExecuteNonQuery();
        }
        return "";
    }
}
