using JALTELIO.Helper;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace JALTELIO.Repository
{
    /// <summary>
    /// The transaction bank reports (retailing, stock and sales, purchase and sales, invoice enquiry) and
    /// their lookups, for the signed-in user's dealers.
    /// </summary>
    public class TransactionBankRepository
    {
        private static string constr = ConfigurationManager.ConnectionStrings["ConString"].ToString();

        private static DataTable fill(string procedure, params (string Name, object Value)[] parameters)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand(procedure, con))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 0;
                foreach (var p in parameters)
                    cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                new SqlDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }

        /// <summary>Runs a query and gives its rows.</summary>
        public DataTable getData(string query)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand(query, con))
            {
                cmd.CommandTimeout = 0;
                new SqlDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }

        /// <summary>The colour bands of the reports: the TransactionBankDashboardRange setting, entries "limit:name:#colour" split by '|'.</summary>
        public string GetTBankColourcodes()
        {
            return new DMLRepository().executeScalar("select Name from Settings where Id = 'TransactionBankDashboardRange'");
        }

        public List<Dictionary<string, object>> GetTransactionBankRetailing(string fromDate, string toDate, string franchiseIds, string regionIds, string dealerIds, string majorIds, string minorIds, string customerCode, bool isTransfer)
        {
            return DataClass.ReadDT(fill("prJALTELIOTransactionBankRetailing", ("@UserId", SessionManager.ID), ("@FromDate", fromDate), ("@ToDate", toDate),
                ("@DivisionId", franchiseIds), ("@RegionId", regionIds), ("@DistributorId", dealerIds), ("@MajorId", majorIds), ("@MinorId", minorIds),
                ("@CustomerCode", customerCode), ("@IncludeTransfer", isTransfer), ("@customersegmentid", "")));
        }

        public static List<Dictionary<string, object>> GetTransactionBankSns(string fromDate, string toDate, string franchiseIds, string regionIds, string dealerIds, string uomId, string majorIds, string minorIds)
        {
            return DataClass.ReadDT(fill("prJALTELIOTransactionBankSnS", ("@UserId", SessionManager.ID), ("@FromDate", fromDate), ("@ToDate", toDate),
                ("@DivisionId", franchiseIds), ("@RegionId", regionIds), ("@DistributorId", dealerIds), ("@UOMId", uomId),
                ("@MajorId", majorIds), ("@MinorId", minorIds)));
        }

        /// <summary>The controller hands the five filter levels over in order: franchise, region, dealer, product category, sub category.</summary>
        public List<Dictionary<string, object>> GetTransactionBankPurchaseAndSales(string fromDate, string toDate, string regionIds, string superStockistName, string dealerCode, string itemIds, string superStockist, string itemId, string uom, string colourValue)
        {
            return DataClass.ReadDT(fill("prJALTELIOTransactionBankPurchaseAndSales", ("@UserId", SessionManager.ID), ("@FromDate", fromDate), ("@ToDate", toDate),
                ("@DivisionId", regionIds), ("@RegionId", superStockistName), ("@DistributorId", dealerCode), ("@MajorId", itemIds),
                ("@MinorId", superStockist), ("@ItemId", itemId), ("@UOMId", uom), ("@ColourValue", colourValue)));
        }

        /// <summary>The invoices that match the filter (prInvoiceInquery with the given mode).</summary>
        public List<Dictionary<string, object>> getInvoiceEnquiry(string filter, string command)
        {
            return DataClass.ReadDT(fill("prInvoiceInquery", ("@UserId", SessionManager.ID), ("@Condition", filter), ("@Mode", command)));
        }

        /// <summary>The dealer, customer and invoice heading of one invoice; empty when none matches.</summary>
        public Dictionary<string, object> getDealerRelatedDetails(string dealerId, string invoiceNumber, string invoiceDate)
        {
            DataTable dt = fill("prJALTELIOInvoiceDetails", ("@DistributorId", dealerId), ("@VoucherNumber", invoiceNumber), ("@VoucherDate", invoiceDate));
            List<Dictionary<string, object>> rows = DataClass.ReadDT(dt);
            return rows.Count > 0 ? rows[0] : new Dictionary<string, object>();
        }

        /// <summary>The customers' account codes that begin with the prefix, for the auto-complete.</summary>
        public List<Dictionary<string, object>> getAccountCode(string prefix)
        {
            return DataClass.ReadDT(fill("prJALTELIOGetAccountCode", ("@UserId", SessionManager.ID), ("@Prefix", prefix)));
        }
    }
}
