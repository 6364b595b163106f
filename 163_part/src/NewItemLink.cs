/*
 * Re-points one distributor item link to the item held in the distributor's UnkItemId column and
 * rewrites every dependent transaction and stock row inside a single ODBC transaction.
 * Delete_ItemLink first reads the distributor switches, the link's own flags and the IsCompetitor
 * value of both items. It then picks a conversion formula and a table family (plain or
 * Competition-prefixed) and runs a fixed series of UPDATE ... FROM statements over rows matched by
 * distributor, item code and date. After that it writes a history row, re-targets the link row,
 * may run a posting procedure, commits, and only then refreshes price-list data outside the
 * transaction. QuoteSqlValue doubles single quotes in each string value spliced into SQL text, and
 * session keys record how far the method got.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class NewItemLink : System.Web.UI.Page
{
	/// <summary>
	/// Returns an empty string when the link was re-pointed and the price-list refresh did not
	/// report failure; otherwise it returns a short user-facing message. TableName must be ITEMLINK
	/// or DATEITEMLINK, compared case-insensitively after trimming, and it must not be null.
	/// FromDate and ToDate are spliced as quoted text and compared by the database against date
	/// columns. UniqueItemID is the id of the link row that gets the history entry and the new
	/// target. strLoginId is stamped into that row's UserId.
	/// </summary>
	public string Delete_ItemLink(string connectionString, string distId, string itemcode, string TableName, string itemID, String FromDate, String ToDate, Int32 UniqueItemID, string strLoginId)
	{
		string strSQLQuery;
		// Receives the quoted UnkItemId of the distributor. If PDISTRIBUTOR yields no value, it
		// keeps its initial value and every later query that splices it still runs.
		string UnkItemId = "";
		// Holds the return value. It stays as initialised on success and is only replaced by the
		// price-list failure message or by the ODBC error handler's message.
		string Delete_ItemLink = "";

		DataSet dscom;
		OdbcCommand cmd;
		OdbcConnection conn;
		// bolstat mirrors PDISTRIBUTOR.UPCFROMTEXTFILE and bolstatunk mirrors
		// PDISTRIBUTOR.UNITFROMVOLUME. bolstat is checked first, so when both are true only the
		// BPC branch runs and the volume-ratio branch is skipped.
		bool bolstat = false;
		bool bolstatunk = false;
		OdbcTransaction transaction;
		// Flags of the ITEMLINK row for this distributor, target and code. They are only consulted
		// when both distributor switches are false, and each one then adds its own scaling pass.
		bool bolLinkQtyInCase = false;
		bool bolLinkUnitFromVolume = false;
		// IsComp1 is the IsCompetitor value of itemID's company and selects the table family for
		// every update. IsComp2 is the same value for UnkItemId's company and is only compared
		// with IsComp1 just before the commit.
		bool IsComp1 = false;
		bool IsComp2 = false;

		// Quoting is done once, up front, because each value is spliced into many statements
		// below. A second pass would double quotes again, turning ' into ''''. UnkItemId is quoted
		// separately when it is read from the database. UniqueItemID is an Int32 and needs no
		// quoting. TableName is never spliced, only compared.
		distId = QuoteSqlValue(distId);
		itemcode = QuoteSqlValue(itemcode);
		itemID = QuoteSqlValue(itemID);
		FromDate = QuoteSqlValue(FromDate);
		ToDate = QuoteSqlValue(ToDate);
		strLoginId = QuoteSqlValue(strLoginId);

		// The connection is opened and the transaction is begun before the try block. An exception
		// from Open or BeginTransaction therefore leaves the method directly, without passing
		// through the catch or finally blocks below.
		conn = new OdbcConnection(connectionString);
		conn.Open();
		// Every command below, the reads included, is given this transaction. An OdbcCommand
		// executed on a connection with a pending local transaction must carry that transaction,
		// which is why each new command has Transaction assigned before it runs.
		transaction = conn.BeginTransaction();
		try
		{
			// Session keys act as breadcrumbs for error reporting. Each later assignment
			// overwrites ErrorPosition, so after a failure it shows the last checkpoint reached,
			// not the statement that failed.
			HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Delete_ItemLink Function";
			HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

			HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

			cmd = new OdbcCommand();
			cmd.Transaction = transaction;
			cmd.Connection = conn;
			HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteNonQuery For Update";

			// This is the first distributor switch. When it reads true, the BPC branch below runs:
			// it rescales quantities by pack size and keeps rows on itemID. ExecuteScalar returns
			// the first column of the first row, or null when no distributor row matches.
			cmd = new OdbcCommand("SELECT UPCFROMTEXTFILE FROM PDISTRIBUTOR WHERE DISTRIBUTORID = '" + distId + "'", conn);
			cmd.Transaction = transaction;
			object tempobj = cmd.ExecuteScalar();
			// A null result (no row) and DBNull (a NULL column) both leave the flag at false.
			// Every scalar read in this method repeats the same guard.
			if (tempobj != null && tempobj != System.DBNull.Value)
			{
				// bool.Parse accepts only True or False, ignoring case and surrounding whitespace.
				// Any other text throws FormatException. That exception is not an OdbcException,
				// so the catch block below does not handle it and it propagates to the caller
				// after the finally block has run.
				bolstat = bool.Parse(tempobj.ToString());
			}

			// This is the second distributor switch. It is only consulted when UPCFROMTEXTFILE is
			// false, and it selects the volume-ratio branch that moves rows to UnkItemId.
			cmd = new OdbcCommand("SELECT UNITFROMVOLUME FROM PDISTRIBUTOR WHERE DISTRIBUTORID = '" + distId + "'", conn);
			cmd.Transaction = transaction;
			tempobj = cmd.ExecuteScalar();
			if (tempobj != null && tempobj != System.DBNull.Value)
			{
				bolstatunk = bool.Parse(tempobj.ToString());
			}

			// QuantityInCase of the link row, looked up by distributor, TargetId and code. These
			// link flags are read from ITEMLINK even when TableName is DATEITEMLINK. They matter
			// only in the fallback branch, where both distributor switches are false.
			cmd = new OdbcCommand("SELECT QuantityInCase FROM ITEMLINK WHERE DISTRIBUTORID = '" + distId + "' and TargetId='" + itemID + "' and code='" + itemcode + "'", conn);
			cmd.Transaction = transaction;
			tempobj = cmd.ExecuteScalar();
			if (tempobj != null && tempobj != System.DBNull.Value)
			{
				bolLinkQtyInCase = bool.Parse(tempobj.ToString());
			}

			// UnitFromVolume of the same link row. It is independent of QuantityInCase, and the
			// fallback branch can apply both flags one after the other.
			cmd = new OdbcCommand("SELECT UnitFromVolume FROM ITEMLINK WHERE DISTRIBUTORID = '" + distId + "' and TargetId='" + itemID + "' and code='" + itemcode + "'", conn);
			cmd.Transaction = transaction;
			tempobj = cmd.ExecuteScalar();
			if (tempobj != null && tempobj != System.DBNull.Value)
			{
				bolLinkUnitFromVolume = bool.Parse(tempobj.ToString());
			}

			// The item that rewritten rows are moved to by every branch except the BPC one. The
			// value is quoted as soon as it is read, because it is spliced into nearly every
			// statement that follows.
			cmd = new OdbcCommand("SELECT UnkItemId FROM Pdistributor WHERE DISTRIBUTORID = '" + distId + "'", conn);
			cmd.Transaction = transaction;
			tempobj = cmd.ExecuteScalar();
			if (tempobj != null && tempobj != System.DBNull.Value)
			{
				UnkItemId = QuoteSqlValue(tempobj.ToString());
			}

			

			// Finds the company of itemID through VW_PITEM and reads its IsCompetitor value. If
			// the IN subquery matches several companies, ExecuteScalar still sees only the first
			// row the database returns.
			cmd = new OdbcCommand("Select IsCompetitor from companyMaster where id in (SELECT CompanyId FROM VW_PITEM WHERE itemid='" + itemID + "')", conn);
			cmd.Transaction = transaction;
			tempobj = cmd.ExecuteScalar();
			if (tempobj != null && tempobj != System.DBNull.Value)
			{
				IsComp1 = bool.Parse(tempobj.ToString());
			}

			// The same lookup for UnkItemId. Its only use is the IsComp1 != IsComp2 test before
			// the commit, not the choice of tables.
			cmd = new OdbcCommand("Select IsCompetitor from companyMaster where id in (SELECT CompanyId FROM VW_PITEM WHERE itemid='" + UnkItemId + "')", conn);
			cmd.Transaction = transaction;
			tempobj = cmd.ExecuteScalar();
			if (tempobj != null && tempobj != System.DBNull.Value)
			{
				IsComp2 = bool.Parse(tempobj.ToString());
			}
			// TableName fixes the date window. ITEMLINK touches every row dated on or after
			// FromDate, with no upper bound. DATEITEMLINK, further below, bounds rows to FromDate
			// inclusive and ToDate exclusive. For any other value, no transaction rows or link
			// rows are changed, yet the transaction is still committed and the later procedure
			// calls still run.
			if (TableName.ToUpper().Trim() == "ITEMLINK")
			{
				// BPC branch. Each quantity becomes quantity / OLD.bpc * txtBPC, where OLD is
				// itemID's BPC from VW_PITEM and txtBPC is read unqualified from the updated
				// table. Rows keep itemID as their ItemId. Example: SALEQUANTITY 24, OLD.bpc 12,
				// txtBPC 6 gives 24 / 12 * 6 = 12. A zero OLD.bpc raises a database divide-by-zero
				// error, which rolls back everything done so far through the catch block.
				if (bolstat)
				{
					// IsComp1 picks the table family. Non-competitor items use the plain tables;
					// competitor items use the Competition-prefixed tables. Each family is updated
					// in the same order: sales, purchases, other transactions, closing stock, then
					// the three _EXCEPTION tables.
					if (IsComp1 == false)
					{
						// UPDATE ... FROM cross-joins SALES with the one-row derived table OLD. If
						// VW_PITEM has no row for itemID, the join is empty and no SALES row
						// changes. Rows are matched by ItemCode, not ItemId, so this pass and any
						// later pass find the same rows even after ItemId has been rewritten. On
						// the main tables, PriceListId, rate and value are set to 0.
						strSQLQuery = "UPDATE SALES SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM SALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						// PURCHASES holds its quantity in PurchaseQuantity rather than
						// SALEQUANTITY. Otherwise the formula, the join, the price reset and the
						// date filter are the same as for SALES.
						strSQLQuery = "UPDATE PURCHASES SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM PURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						// OTHERTRANSACTION uses the SALEQUANTITY and FREEQUANTITY columns like
						// SALES and also has its price columns reset to 0.
						strSQLQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						
                        // ClosingStock has a single quantity column and is filtered by
                        // ClosingAsOnDate instead of voucherdate. Only the stock figure and ItemId
                        // change; there are no price columns to reset here.
                        strSQLQuery = "update ClosingStock set ClosingStock = (ClosingStock/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + " FROM ClosingStock, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and ClosingAsOnDate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						// The _EXCEPTION tables get the same quantity rescaling and ItemId as
						// their main tables. PriceListId, rate and value are left as they are.
						strSQLQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM SALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity =  (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY =  (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM PURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
					}
					else
					{
						// Competitor variant of the BPC branch. It uses the same formulas and
						// filters on the seven Competition-prefixed tables, and none of these
						// statements resets price columns.
						strSQLQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionSALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						// CompetitionPURCHASES rescales PurchaseQuantity and FREEQUANTITY with the
						// same BPC formula and keeps rows on itemID.
						strSQLQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						// CompetitionClosingStock is filtered by ClosingAsOnDate like the plain
						// closing-stock table.
						strSQLQuery = "update CompetitionClosingStock set ClosingStock = (ClosingStock/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + " FROM CompetitionClosingStock, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and ClosingAsOnDate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity =  (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY =  (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
					}
				}
				else if (bolstatunk)
				{
					// Volume-ratio branch, reached when UPCFROMTEXTFILE is false and
					// UNITFROMVOLUME is true. Rows move to UnkItemId and each quantity becomes
					// quantity * OLD.Volume / NEW.Volume. Example: 10 units of an item with Volume
					// 0.5, moved onto an item with Volume 1, become 10 * 0.5 / 1 = 5. A NEW.Volume
					// of 0 fails the statement and rolls everything back.
					if (IsComp1 == false)
					{
						// Both derived tables are part of the join. Rows change only when VW_PITEM
						// has a row for itemID (OLD) and for UnkItemId (NEW); otherwise SALES is
						// left untouched. The parentheses make the multiplication run before the
						// division. Price columns are reset to 0 on this main table.
						strSQLQuery = "UPDATE SALES SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM SALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						// Same ratio for PurchaseQuantity and FREEQUANTITY. ItemId moves to
						// UnkItemId and the price columns are reset.
						strSQLQuery = "UPDATE PURCHASES SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM PURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
                        // Closing stock is scaled by the same volume ratio and moved to UnkItemId,
                        // using the ClosingAsOnDate filter.
                        strSQLQuery = "update ClosingStock set ClosingStock = ((ClosingStock*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + " FROM ClosingStock, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and ClosingAsOnDate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						// Exception tables get the ratio and the new ItemId but keep their price
						// columns.
						strSQLQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM SALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM PURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
					}
					else
					{
						// Competitor variant of the volume-ratio branch. It runs the same seven
						// passes on Competition-prefixed tables, without price resets.
						strSQLQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionSALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
                        // CompetitionClosingStock follows the same volume ratio and
                        // ClosingAsOnDate filter as the plain closing-stock table.
                        strSQLQuery = "update CompetitionClosingStock set ClosingStock = ((ClosingStock*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + " FROM CompetitionClosingStock, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and ClosingAsOnDate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
					}
					
				}
				else
				{
					// Fallback when neither distributor switch is set; the link's own flags
					// decide. The QuantityInCase check and the UnitFromVolume check are two
					// separate if statements, not an if/else chain, so both passes can run on the
					// same rows one after the other inside the transaction.
					if (bolLinkQtyInCase)
					{
						// Table family chosen by itemID's company, as in the other branches.
						if (IsComp1 == false)
						{
							// Case-to-unit pass. Each quantity is divided by itemID's BPC and the
							// row moves to UnkItemId. Example: 36 with OLD.bpc 12 becomes 3. NEW
							// is part of the join, so rows change only when VW_PITEM also has a
							// row for UnkItemId.
							strSQLQuery = "UPDATE SALES SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM SALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE PURCHASES SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							// Closing stock is divided by OLD.bpc the same way, using
							// ClosingAsOnDate.
							strSQLQuery = "update ClosingStock set ClosingStock = ClosingStock/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM ClosingStock, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and ClosingAsOnDate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							// Exception tables are divided and re-pointed without touching their
							// price columns.
							strSQLQuery = "UPDATE SALES_EXCEPTION SET  SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM SALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET  SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						else
						{
							// Competitor variant of the case-to-unit pass on the
							// Competition-prefixed tables, again without price resets.
							strSQLQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "update CompetitionClosingStock set ClosingStock = ClosingStock/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM CompetitionClosingStock, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and ClosingAsOnDate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE CompetitionSALES_EXCEPTION SET  SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET  SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}

					}
					// Volume pass. Quantities are multiplied by itemID's Volume and rows move to
					// UnkItemId. Example: 4 with OLD.Volume 0.75 gives 3. If QuantityInCase was
					// also true, this pass works on the already divided values: 24 with bpc 12 and
					// Volume 0.5 ends as 24 / 12 * 0.5 = 1.
					if (bolLinkUnitFromVolume)
					{
						if (IsComp1 == false)
						{
							// The join again requires VW_PITEM rows for both itemID and UnkItemId
							// before SALES rows are changed. Price columns are reset on this main
							// table.
							strSQLQuery = "UPDATE SALES SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM SALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE PURCHASES SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							// Closing stock is multiplied by OLD.Volume and moved to UnkItemId,
							// using the ClosingAsOnDate filter.
							strSQLQuery = "update ClosingStock set ClosingStock = ClosingStock*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM ClosingStock, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and ClosingAsOnDate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							// Exception tables get the multiplied quantities and new ItemId; their
							// price columns are kept.
							strSQLQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM SALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						else
						{
							// Competitor variant of the volume pass on the seven
							// Competition-prefixed tables.
							strSQLQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "update CompetitionClosingStock set ClosingStock = ClosingStock*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM CompetitionClosingStock, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and ClosingAsOnDate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						
					}
					else
					{
						// Reached whenever UnitFromVolume is false, whether or not the
						// case-to-unit pass already ran. Quantities are left as they are and only
						// ItemId changes, plus the price columns on the main tables. After a
						// case-to-unit pass, this repeats the ItemId change and price reset on the
						// same rows, because they are still matched by ItemCode.
						if (IsComp1 == false)
						{
							// There is no derived table here, so every SALES row of this
							// distributor and code on or after FromDate is re-pointed, even when
							// VW_PITEM has no row for either item.
							strSQLQuery = "UPDATE SALES SET ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM SALES ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE PURCHASES SET ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE OTHERTRANSACTION SET ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							// Closing stock only gets the new ItemId; its quantity is unchanged.
							strSQLQuery = "update ClosingStock set ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM ClosingStock ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and ClosingAsOnDate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							// Exception tables only get the new ItemId.
							strSQLQuery = "UPDATE SALES_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM SALES_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE PURCHASES_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						else
						{
							// Competitor variant. Only ItemId changes on the Competition-prefixed
							// tables; quantities and price columns stay as they are.
							strSQLQuery = "UPDATE CompetitionSALES SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE CompetitionPURCHASES SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' ";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' ";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();


							strSQLQuery = "update CompetitionClosingStock set ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM CompetitionClosingStock ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and ClosingAsOnDate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE CompetitionSALES_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						
					}
				}
			}
			else if (TableName.ToUpper().Trim() == "DATEITEMLINK")
			{
				// DATEITEMLINK mirrors the ITEMLINK branches formula for formula. The difference
				// is that every filter is bounded to the half-open window voucherdate >= FromDate
				// and < ToDate (ClosingAsOnDate for closing stock). A row dated exactly ToDate is
				// therefore not touched. The bounds are quoted text, so the database's conversion
				// of those strings to dates decides where the window starts and ends.
				if (bolstat)
				{
					if (IsComp1 == false)
					{
						// BPC formula as in the ITEMLINK branch: quantity / OLD.bpc * txtBPC, with
						// rows kept on itemID and price columns reset. The only change is the
						// bounded date window.
						strSQLQuery = "UPDATE SALES SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM SALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE PURCHASES SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM PURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						// Closing stock is rescaled within the ClosingAsOnDate window.
						strSQLQuery = "update ClosingStock set ClosingStock = (ClosingStock/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + " FROM ClosingStock, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemCode + "' and ClosingAsOnDate >='" + FromDate + "' AND ClosingAsOnDate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						// Exception tables are rescaled within the window and keep their price
						// columns.
						strSQLQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM SALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM PURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
					}
					else
					{
						// Competitor variant of the bounded BPC branch on the Competition-prefixed
						// tables.
						strSQLQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionSALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "update CompetitionClosingStock set ClosingStock = (ClosingStock/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + " FROM CompetitionClosingStock, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemCode + "' and ClosingAsOnDate >='" + FromDate + "' AND ClosingAsOnDate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
					}
				}
				else if (bolstatunk)
				{
					// Bounded volume-ratio branch: quantity * OLD.Volume / NEW.Volume, with rows
					// moved to UnkItemId. It needs VW_PITEM rows for both items, and a zero
					// NEW.Volume fails the statement.
					if (IsComp1 == false)
					{
						// SALES within the window gets the ratio, the new ItemId and zeroed price
						// columns.
						strSQLQuery = "UPDATE SALES SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM SALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE PURCHASES SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM PURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
						strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						// Closing stock is scaled by the volume ratio within the ClosingAsOnDate
						// window.
						strSQLQuery = "update ClosingStock set ClosingStock = ((ClosingStock*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + " FROM ClosingStock, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemCode + "' and ClosingAsOnDate >='" + FromDate + "' AND ClosingAsOnDate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM SALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM PURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY =((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
					}
					else
					{
						// Competitor variant of the bounded volume-ratio branch.
						strSQLQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionSALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "update CompetitionClosingStock set ClosingStock = ((ClosingStock*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + " FROM CompetitionClosingStock, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemCode + "' and ClosingAsOnDate >='" + FromDate + "' AND ClosingAsOnDate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();

						strSQLQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
						strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY =((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + UnkItemId + "' ";
						strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
						strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
						cmd = new OdbcCommand(strSQLQuery, conn);
						cmd.Transaction = transaction;
						cmd.CommandTimeout = 0;
						cmd.ExecuteNonQuery();
					}
				}
				else
				{
					// Bounded fallback. The QuantityInCase and UnitFromVolume flags still come
					// from the ITEMLINK lookup at the top, and the two checks are again
					// independent, so both passes can run.
					if (bolLinkQtyInCase)
					{
						if (IsComp1 == false)
						{
							// Bounded case-to-unit pass: each quantity is divided by itemID's BPC
							// and moved to UnkItemId. Example: 36 / 12 = 3.
							strSQLQuery = "UPDATE SALES SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM SALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE PURCHASES SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							// Unlike its ITEMLINK counterpart, this closing-stock pass joins only
							// OLD. It therefore changes rows even when VW_PITEM has no row for
							// UnkItemId.
							strSQLQuery = "update ClosingStock set ClosingStock = ClosingStock/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM ClosingStock, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemCode + "' and ClosingAsOnDate >='" + FromDate + "' AND ClosingAsOnDate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM SALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY =  SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						else
						{
							// Competitor variant of the bounded case-to-unit pass. Here
							// CompetitionClosingStock does join both OLD and NEW.
							strSQLQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "update CompetitionClosingStock set ClosingStock =ClosingStock/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM CompetitionClosingStock, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemCode + "' and ClosingAsOnDate >='" + FromDate + "' AND ClosingAsOnDate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY =  SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						
					}
					// Bounded volume pass: quantities are multiplied by OLD.Volume. After a
					// case-to-unit pass, it works on the divided values.
					if (bolLinkUnitFromVolume)
					{
						if (IsComp1 == false)
						{
							// SALES within the window is multiplied, re-pointed and has its price
							// columns zeroed.
							strSQLQuery = "UPDATE SALES SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM SALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE PURCHASES SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "update ClosingStock set ClosingStock = ClosingStock*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM ClosingStock, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemCode + "' and ClosingAsOnDate >='" + FromDate + "' AND ClosingAsOnDate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM SALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						else
						{
							// Competitor variant of the bounded volume pass.
							strSQLQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "update CompetitionClosingStock set ClosingStock = ClosingStock*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM CompetitionClosingStock, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemCode + "' and ClosingAsOnDate >='" + FromDate + "' AND ClosingAsOnDate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + UnkItemId + "') AS NEW ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						
					}
					else
					{
						// Bounded ItemId-only pass. It runs whenever UnitFromVolume is false,
						// including after a case-to-unit pass on the same rows.
						if (IsComp1 == false)
						{
							// No derived tables are joined, so every matching row in the window is
							// re-pointed regardless of VW_PITEM contents.
							strSQLQuery = "UPDATE SALES SET ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM SALES ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE PURCHASES SET ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE OTHERTRANSACTION SET ItemId='" + UnkItemId + "',PriceListId= 0,rate=0,value=0 ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "update ClosingStock set ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM ClosingStock ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemCode + "' and ClosingAsOnDate >='" + FromDate + "' AND ClosingAsOnDate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE SALES_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM SALES_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE PURCHASES_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM PURCHASES_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM OTHERTRANSACTION_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						else
						{

							// Competitor variant. Only ItemId changes within the window.
							strSQLQuery = "UPDATE CompetitionSALES SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionPURCHASES SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "update CompetitionClosingStock set ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + " FROM CompetitionClosingStock ";
							strSQLQuery = strSQLQuery + " where DistributorId='" + distId + "' AND ItemCode='" + itemCode + "' and ClosingAsOnDate >='" + FromDate + "' AND ClosingAsOnDate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();

							strSQLQuery = "UPDATE CompetitionSALES_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionSALES_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionPURCHASES_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
							strSQLQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET ItemId='" + UnkItemId + "' ";
							strSQLQuery = strSQLQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION ";
							strSQLQuery = strSQLQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
							cmd = new OdbcCommand(strSQLQuery, conn);
							cmd.Transaction = transaction;
							cmd.CommandTimeout = 0;
							cmd.ExecuteNonQuery();
						}
						
					}
				}
			}
			// Link-row bookkeeping runs after all transaction rows have been rewritten and inside
			// the same transaction. A database error here also undoes every update above.
			if (TableName.ToUpper().Trim() == "ITEMLINK")
			{
				// The history row is inserted before the link row is updated, so it records the
				// old targetid, UserId and lasteditdate. For ItemLink, the row's InsertDate is
				// stored as the history FromDate and ToDate is left null.
				strSQLQuery = "insert into ItemLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'ItemLink',InsertDate,null,getdate() from ItemLink where id= " + UniqueItemID + "";
				cmd.Transaction = transaction;
				cmd.CommandTimeout = 0;
				cmd = new OdbcCommand(strSQLQuery, conn, transaction);
				cmd.ExecuteNonQuery();

				// The new targetid comes from pdistributor.unkitemid through the join on
				// distributorid, not from the C# variable. The targetid = itemID condition means
				// nothing changes if the row no longer points at itemID. OpeningStock is reset to
				// 0, both link flags are set to false, and the login id and current time are
				// stamped.
				strSQLQuery = "update itemlink set targetid = unkitemid, OpeningStock=0, QuantityInCase='false', UnitFromVolume='false',IsLinkUpdated='true',UserId='" + strLoginId + "',LastEditDate=getdate()   from pdistributor,ITEMLink where pdistributor.distributorid = itemlink.distributorid and itemlink.ID=" + UniqueItemID + " and targetid='" + itemID + "'";
				cmd.CommandText = strSQLQuery;
				cmd.Transaction = transaction;
				cmd.CommandTimeout = 0;
				cmd.ExecuteNonQuery();

				HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For Update itemlink";
			}
			else if (TableName.ToUpper().Trim() == "DATEITEMLINK")
			{
				// DateItemLink history keeps the row's own FromDate and ToDate, so the re-pointed
				// window can be traced.
				strSQLQuery = "insert into ItemLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'DateItemLink',FromDate,ToDate,getdate() from dateitemlink where id= " + UniqueItemID + "";
				cmd.Transaction = transaction;
				cmd.CommandTimeout = 0;
				cmd = new OdbcCommand(strSQLQuery, conn, transaction);
				cmd.ExecuteNonQuery();

				// The same re-targeting as for ItemLink, through pdistributor.unkitemid, but
				// OpeningStock is not touched on dateitemlink.
				strSQLQuery = "update dateitemlink set targetid=unkitemid, QuantityInCase='false', UnitFromVolume='false',IsLinkUpdated='true',UserId='" + strLoginId + "',LastEditDate=getdate()  from pdistributor,dateitemlink where pdistributor.distributorid = dateitemlink.distributorid and dateitemlink.ID=" + UniqueItemID + " and targetid='" + itemID + "'";
				cmd.CommandText = strSQLQuery;
				cmd.Transaction = transaction;
				cmd.CommandTimeout = 0;
				cmd.ExecuteNonQuery();
				HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For Update dateitemlink";

				// batchitemlink rows are matched by distributor, code and old target rather than
				// by UniqueItemID, so every such row for this code is re-pointed. This step runs
				// only for DATEITEMLINK.
				strSQLQuery = "update batchitemlink set targetid=unkitemid from pdistributor,batchitemlink where pdistributor.distributorid = batchitemlink.distributorid and batchitemlink.distributorid='" + distId + "' and code='" + itemcode + "' and targetid='" + itemID + "'";
				cmd.CommandText = strSQLQuery;
				cmd.Transaction = transaction;
				cmd.CommandTimeout = 0;
				cmd.ExecuteNonQuery();

				HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For Update batchitemlink";
			}

			// The rows rewritten above stayed in the table family picked by IsComp1, while now
			// carrying UnkItemId, whose company has the other IsCompetitor value when the two
			// flags differ. In that case prPostTransactions is run for UnkItemId before the
			// commit, so its work is part of the same transaction.
			if (IsComp1 != IsComp2)
			{
				strSQLQuery = "exec prPostTransactions '" + UnkItemId + "'";
				cmd = new OdbcCommand(strSQLQuery, conn);
				cmd.CommandTimeout = 0;
				cmd.Transaction = transaction;
				cmd.ExecuteNonQuery();
			}


			// The commit happens before the price-list procedure. Everything above is durable even
			// if the next step reports failure; the method then returns a message, but nothing is
			// undone.
			transaction.Commit();
			// This runs through genObj.FillCombo with the connection string, not with conn, so it
			// executes outside the committed transaction. The first cell of its first result table
			// is the only thing inspected.
			strSQLQuery = "exec prUpdateTransactionTableForPriceList '2','0','" + UnkItemId + "'";
			dscom = genObj.FillCombo(connectionString, "", strSQLQuery);
			// A text value of 0 in that cell is treated as failure. A null DataSet falls through
			// to the else branch and is handled like success.
			if (dscom != null && dscom.Tables[0].Rows[0][0].ToString() == "0")
			{
				// On failure, the query text is logged and the return message is set; no audit
				// entry is written in this case.
				exp.WriteToLog("AddLink.cs:In Update_ItemLink Function ", "Error in procedure prUpdateTransactionTableForPriceList while itemlink,transaction aborted.Query :" + strSQLQuery + ".Please check ERRORLOG table for more details.");
				Delete_ItemLink = "Error While Updating Transaction table for Price List.";
			}
			else
			{
				// On success, an audit entry is written with the session id, Userids and the
				// current time formatted as MM/dd/yyyy HH:mm:ss, naming UnkItemId.
				areaObj.AddToAuditLog(connectionString, HttpContext.Current.Session.SessionID, Userids, "Delete Link - Updated transaction table for itemid " + UnkItemId + ".", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
			}
		}
		catch (OdbcException er)
		{
			// Only OdbcException is caught. That covers database errors from any statement in the
			// try block, including divide-by-zero from the conversion formulas. transaction is
			// assigned before the try block, so it is set whenever this handler runs.
			if (transaction != null)
			{
				transaction.Rollback();
			}
			// The full exception text goes to the log; the caller only receives the generic
			// message.
			exp.WriteToLog("AddLink Class, Delete_ItemLink Function", er.ToString());
			Delete_ItemLink = "Error While Updating Data";
		}
		finally
		{
			// Closes the connection on every path out of the try block: after a commit, after a
			// rollback, or when a non-ODBC exception is propagating.
			if (conn.State == System.Data.ConnectionState.Open)
			{
				conn.Close();
			}
		}
		// Empty unless the price-list check or the ODBC handler replaced it.
		return Delete_ItemLink;
	}

	/// <summary>
	/// Doubles each single quote so a value can sit inside a '...' literal in SQL text; for
	/// example, ab'c becomes ab''c. Null is returned unchanged. Apply it exactly once per value,
	/// because each pass doubles the quotes again.
	/// </summary>
	private static string QuoteSqlValue(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}
}
