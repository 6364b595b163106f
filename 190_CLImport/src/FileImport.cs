using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;

namespace CLImport
{
    /// <summary>
    /// Links what the distributors' files brought in: their customer and item codes get links
    /// (CustomerLink, ItemLink; new ones with an empty TargetId until someone links them to the
    /// company's customer or item), the unlinked documents whose codes are linked are posted
    /// (IN sales, DN purchases, OT other transactions), and the customer log keeps which company
    /// customer each distributor's code was sold under, and from when to when.
    /// </summary>
    public class FileImport
    {
        string ConString = ConfigurationSettings.AppSettings["ConnectionString"];

        // Customer codes of unlinked sales dated up to dtDate that have no link yet get one, in one statement.
        public void getDistributorLinkBulkInsert(DateTime dtDate)
        {
            Execute(ConString, "INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) SELECT DISTINCT u.DistributorId, u.CustomerCode, '', '' FROM UnlinkedSales u"
                + " WHERE u.VoucherDate < ? AND NOT EXISTS (SELECT 1 FROM CustomerLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.CustomerCode)", dtDate.Date.AddDays(1));
        }

        // Item codes of unlinked sales, purchases and other transactions dated up to dtDate that have no link yet get one.
        public void getItemLinkBulkInsert(DateTime dtDate)
        {
            Execute(ConString, "INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) SELECT DISTINCT u.DistributorId, u.ItemCode, '', '' FROM ("
                + " SELECT DistributorId, ItemCode, VoucherDate FROM UnlinkedSales UNION SELECT DistributorId, ItemCode, VoucherDate FROM UnlinkedPurchases"
                + " UNION SELECT DistributorId, ItemCode, VoucherDate FROM UnlinkedOtherTransaction) u"
                + " WHERE u.VoucherDate < ? AND NOT EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode)", dtDate.Date.AddDays(1));
        }

        // Row by row: each customer code of the unlinked sales that still has no link gets one.
        public void getDistributorLink()
        {
            DataTable dt = Fill("SELECT DISTINCT DistributorId, CustomerCode FROM UnlinkedSales u WHERE NOT EXISTS (SELECT 1 FROM CustomerLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.CustomerCode)");
            foreach (DataRow dr in dt.Rows)
                Execute(ConString, "INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (?, ?, '', '')", dr[0], dr[1]);
        }

        // Row by row: each item code of the unlinked documents that still has no link gets one.
        public void getItemLink()
        {
            DataTable dt = Fill("SELECT DISTINCT DistributorId, ItemCode FROM (SELECT DistributorId, ItemCode FROM UnlinkedSales UNION SELECT DistributorId, ItemCode FROM UnlinkedPurchases"
                + " UNION SELECT DistributorId, ItemCode FROM UnlinkedOtherTransaction) u WHERE NOT EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode)");
            foreach (DataRow dr in dt.Rows)
                Execute(ConString, "INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (?, ?, '', '')", dr[0], dr[1]);
        }

        /// <summary>
        /// Posts the unlinked documents of one type whose codes are linked (TargetId set): IN sales
        /// (customer and item), DN purchases (supplier and item), OT other transactions (item), with
        /// the company's ids, and takes them out of the unlinked table. user: who posts (not kept).
        /// </summary>
        public void LinkCustomer(string connectionstring, string Selection, string user)
        {
            string table, party, columns, values;
            if (Selection == "IN")
            {
                table = "UnlinkedSales";
                party = " AND EXISTS (SELECT 1 FROM CustomerLink c WHERE c.DistributorId = u.DistributorId AND c.Code = u.CustomerCode AND c.TargetId <> '')";
                columns = "Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, CustomerCode, ItemCode, LastEditDate)";
                values = "u.DistributorId, u.VoucherNumber, u.VoucherDate, (SELECT MAX(c.TargetId) FROM CustomerLink c WHERE c.DistributorId = u.DistributorId AND c.Code = u.CustomerCode), {0}, u.SaleQuantity, u.FreeQuantity, u.CustomerCode, u.ItemCode, ?";
            }
            else if (Selection == "DN")
            {
                table = "UnlinkedPurchases";
                party = " AND EXISTS (SELECT 1 FROM SupplierLink s WHERE s.DistributorId = u.DistributorId AND s.Code = u.SupplierCode AND s.TargetId <> '')";
                columns = "Purchases (DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId, PurchaseQuantity, FreeQuantity, BillNumber, BillDate, SupplierCode, ItemCode, PriceToStockiest, LastEditDate, Rate, Value)";
                values = "u.DistributorId, u.VoucherNumber, u.VoucherDate, (SELECT MAX(s.TargetId) FROM SupplierLink s WHERE s.DistributorId = u.DistributorId AND s.Code = u.SupplierCode), {0}, u.PurchaseQuantity, u.FreeQuantity, u.BillNumber, u.BillDate, u.SupplierCode, u.ItemCode, u.PriceToStockiest, ?, u.Rate, u.Value";
            }
            else if (Selection == "OT")
            {
                table = "UnlinkedOtherTransaction";
                party = "";
                columns = "OtherTransaction (DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, Quantity, LastEditDate)";
                values = "u.DistributorId, u.VoucherNumber, u.VoucherDate, {0}, u.ItemCode, u.Quantity, ?";
            }
            else
                return;
            string linked = " WHERE EXISTS (SELECT 1 FROM ItemLink i WHERE i.DistributorId = u.DistributorId AND i.Code = u.ItemCode AND i.TargetId <> '')" + party;
            string itemId = "(SELECT MAX(i.TargetId) FROM ItemLink i WHERE i.DistributorId = u.DistributorId AND i.Code = u.ItemCode)";
            Execute(connectionstring, "INSERT INTO " + columns + " SELECT " + string.Format(values, itemId) + " FROM " + table + " u" + linked, DateTime.Now);
            Execute(connectionstring, "DELETE FROM " + table + linked.Replace("u.", table + "."));
        }

        /// <summary>
        /// The customer log: for each distributor's customer code and the company customer its posted
        /// sales went to, the first and last sale date (FromDate, ToDate); new pairs get a row.
        /// </summary>
        public void getCustomerHistoryLog()
        {
            string sales = " FROM Sales s WHERE s.DistributorId = CustomerLog.DistributorId AND s.CustomerCode = CustomerLog.Code AND s.CustomerId = CustomerLog.TargetId";
            Execute(ConString, "UPDATE CustomerLog SET FromDate = (SELECT MIN(s.VoucherDate)" + sales + "), ToDate = (SELECT MAX(s.VoucherDate)" + sales + "), HasSales = 1, LastEditDate = ?"
                + " WHERE EXISTS (SELECT 1" + sales + ")", DateTime.Now);
            Execute(ConString, "INSERT INTO CustomerLog (DistributorId, Code, Name, LicenceType, LicenceNumber, TargetId, Pincode, Address, FromDate, ToDate, HasSales, IsLinkUpdated, LastEditDate)"
                + " SELECT s.DistributorId, s.CustomerCode, MAX(l.Name), MAX(l.LicenceType), MAX(l.LicenceNo), s.CustomerId, MAX(l.PinCode), MAX(l.Address), MIN(s.VoucherDate), MAX(s.VoucherDate), 1, 0, ?"
                + " FROM Sales s LEFT JOIN CustomerLink l ON l.DistributorId = s.DistributorId AND l.Code = s.CustomerCode"
                + " WHERE ISNULL(s.CustomerCode, '') <> '' AND NOT EXISTS (SELECT 1 FROM CustomerLog g WHERE g.DistributorId = s.DistributorId AND g.Code = s.CustomerCode AND g.TargetId = s.CustomerId)"
                + " GROUP BY s.DistributorId, s.CustomerCode, s.CustomerId", DateTime.Now);
        }

        // The distributors' files of one type (Selection: a file-name pattern such as "IN*" or "AD*") are read in by
        // AltaTec's import, the same import under the client's name; ImportADFile takes the master files (AD, PR) the same way.
        public void ImportINFile(string connectionstring, string Selection, string user)
        {
            new AltaTec.AltaTecClass(DateTime.Today).ImportINFile(connectionstring, Selection.TrimEnd('*'), user);
        }

        public void ImportADFile(string connectionstring, string Selection, string user)
        {
            ImportINFile(connectionstring, Selection, user);
        }

        // The date formats the callers set: the server's (Settings' DateFormat) and the distributor's (DistributorFileTypeSettings').
        public string strServerdateFormat = "";
        public string strDistDateFormat = "";

        // One distributor's files (COMPANYALIAS_<ERPCode>_<type>.*) are imported line by line by AltaTec's import;
        // the rows that failed come back (FileName, Error). The bulk-insert variant imports as of the date given.
        public DataTable ImportADFile_NewBulkInsert(string connectionstring, string DistributorId, string ERPCode, DateTime dtTodayDate)
        {
            return new AltaTec.AltaTecClass(dtTodayDate).ImportADFile_New(connectionstring, DistributorId, ERPCode, dtTodayDate);
        }

        public DataTable ImportADFile_New_OldImport(string connectionstring, string DistributorId, string ERPCode)
        {
            return ImportADFile_NewBulkInsert(connectionstring, DistributorId, ERPCode, DateTime.Today);
        }

        // "Linking All Transactions": the linked documents of every type (IN, DN, OT) are posted.
        public void TorrarixUpdateSales(string connectionstring, string Selection, string user)
        {
            foreach (string type in new[] { "IN", "DN", "OT" })
                LinkCustomer(connectionstring, type, user);
        }

        DataTable Fill(string query)
        {
            DataTable dt = new DataTable();
            using (OdbcConnection conn = new OdbcConnection(ConString))
            {
                new OdbcDataAdapter(query, conn).Fill(dt);
            }
            return dt;
        }

        static void Execute(string connectionstring, string query, params object[] values)
        {
            using (OdbcConnection conn = new OdbcConnection(connectionstring))
            {
                conn.Open();
                OdbcCommand cmd = new OdbcCommand(query, conn);
                cmd.CommandTimeout = 0;
                foreach (object value in values)
                    cmd.Parameters.AddWithValue("?", value);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
