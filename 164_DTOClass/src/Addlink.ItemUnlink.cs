/*
 * Unlinks a distributor's item code from its current target item inside one ODBC transaction,
 * rewriting the code's recorded transactions and then pointing the link row at the distributor's
 * unknown item. Delete_ItemLink first reads distributor settings, link settings and two competitor
 * flags, then uses them to pick one conversion rule for quantities and one family of tables, main
 * or Competition. After the transaction tables it writes a history row, resets the ITEMLINK or
 * DATEITEMLINK row, moves closing stock and may run prPostTransactions before committing. A
 * price-list procedure and an audit entry follow the commit, and the method returns an empty
 * string on success or a short error message.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using Excel = Microsoft.Office.Interop.Excel;

public partial class Addlink
{
    /// <summary>
    /// Function to Delete_ItemLink -> handling the Delte Link and its corresonding Update in Transactions
    /// </summary>
    /// <param name="strLoginId">Login User Id</param>

    public string Delete_ItemLink(string connectionString, string distId, string itemcode, string TableName, string itemID, string FromDate, string ToDate, int UniqueItemID, string strLoginId)
    {
        // Reused for every statement: each SQL text is rebuilt from scratch by concatenation just
        // before a new command runs it, so no text carries over from one statement to the next.
        string sqlQuery;
        // Receives the distributor's UnkItemId. It is the item id written into transactions,
        // closing stock and prPostTransactions in every branch except the blnQty ones, and it
        // keeps this empty start value when PDISTRIBUTOR returns no row or NULL.
        string strItemId = "";
        // The method's result. It stays empty on full success and is set only by the price-list
        // check after the commit or by the ODBC catch, so callers can treat any non-empty value as
        // a failure message.
        string strErrMsg = string.Empty;

        // Each text argument has its single quotes doubled so it can be placed inside a quoted SQL
        // literal in the concatenated statements below; a'b becomes a''b. A null argument stays
        // null and concatenates into the SQL as nothing between the quotes. UniqueItemID is an int
        // and is concatenated as a bare number, so it needs no such step.
        distId = distId == null ? null : distId.Replace("'", "''");
        itemcode = itemcode == null ? null : itemcode.Replace("'", "''");
        itemID = itemID == null ? null : itemID.Replace("'", "''");
        FromDate = FromDate == null ? null : FromDate.Replace("'", "''");
        ToDate = ToDate == null ? null : ToDate.Replace("'", "''");
        // The login id ends up in the UserId column of the reset link row, so it is doubled like
        // the other values even though it is not used in any WHERE clause.
        strLoginId = strLoginId == null ? null : strLoginId.Replace("'", "''");

        //Adding Transaction
        DataSet dsItemLink = new DataSet();
        // One command variable is reassigned to a fresh OdbcCommand for most statements; each new
        // command gets the transaction before it executes, because ADO.NET refuses to run a
        // command on a connection that has a pending local transaction unless the command is
        // enlisted in it.
        System.Data.Odbc.OdbcCommand cmd;
        System.Data.Odbc.OdbcConnection connection;
        // Flags that choose the quantity rule: blnQty and blnVol come from the distributor's
        // UPCFROMTEXTFILE and UNITFROMVOLUME columns, blnLinkBPC and blnLinkVol from the
        // QuantityInCase and UnitFromVolume columns of the matching ITEMLINK row. Each stays false
        // when its query returns no row or NULL.
        bool blnQty = false;
        bool blnVol = false;
        bool blnLinkUnitFromVol = false;
        bool blnLinkBPC = false;
        bool blnLinkVol = false;
        // blnCompetitor is the company competitor flag of the item currently linked,
        // blnOldItemCompetitor that of the distributor's unknown item. The first selects the
        // Competition tables in the branch tree; a difference between the two triggers
        // prPostTransactions just before the commit.
        bool blnCompetitor=false;
        bool blnOldItemCompetitor = false;


        // Declared and begun before the try so the catch block can reach it for the rollback.
        System.Data.Odbc.OdbcTransaction transaction;
        // Opening the connection and starting the transaction sit outside the try, so an error
        // here goes straight to the caller without the log entry, the error message or the finally
        // block below.
        connection = new OdbcConnection(connectionString);
        connection.Open();
        // From here on every statement, the settings reads included, runs in this one local
        // transaction until the Commit after the link-row updates.
        transaction = connection.BeginTransaction();
        try
        {
            // ErrorLocation and ErrorPosition in the session act as breadcrumbs: each later
            // assignment overwrites ErrorPosition, so after a failure the session shows the last
            // step that was reached.
            HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Delete_ItemLink Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            cmd = new OdbcCommand();
            cmd.Transaction = transaction;
            cmd.Connection = connection;
            HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteNonQuery For Update";
            // All settings are read before anything is changed. The order matters: the link-row
            // update further down sets QuantityInCase and UnitFromVolume to false and moves
            // targetid away from itemID, so reading these values afterwards would find false or no
            // row and choose the wrong rule.
            cmd = new OdbcCommand("SELECT UPCFROMTEXTFILE FROM PDISTRIBUTOR WHERE DISTRIBUTORID = '" + distId + "'", connection);
            cmd.Transaction = transaction;
            // ExecuteScalar returns null when no row matches and DBNull.Value when the column is
            // NULL; both cases leave the flag at false.
            object Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                // bool.Parse accepts only the words True or False, in any letter case, with
                // surrounding spaces. Any other text, such as a 1 or 0 read as a string, throws
                // FormatException, which is not an OdbcException and so leaves the method without
                // the catch below.
                blnQty = bool.Parse(Result.ToString());
            }

            // UNITFROMVOLUME is read every time, but it only matters when UPCFROMTEXTFILE is
            // false, because the blnQty test comes first in the branch tree.
            cmd = new OdbcCommand("SELECT UNITFROMVOLUME FROM PDISTRIBUTOR WHERE DISTRIBUTORID = '" + distId + "'", connection);
            cmd.Transaction = transaction;
            Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                blnVol = bool.Parse(Result.ToString());
            }

            // The link settings are read from ITEMLINK, matched on distributor, current target and
            // code, whatever TableName was passed; a DATEITEMLINK call therefore also takes
            // blnLinkBPC and blnLinkVol from ITEMLINK.
            cmd = new OdbcCommand("SELECT QuantityInCase FROM ITEMLINK WHERE DISTRIBUTORID = '" + distId + "' and TargetId='" + itemID + "' and code='" + itemcode + "'", connection);
            cmd.Transaction = transaction;
            Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                // QuantityInCase on the link row becomes blnLinkBPC; it affects the result only
                // when both distributor flags are false.
                blnLinkBPC = bool.Parse(Result.ToString());
            }

            // UnitFromVolume on the link row can be true together with QuantityInCase; in that
            // case the code runs the BPC block and then the volume block over the same rows.
            cmd = new OdbcCommand("SELECT UnitFromVolume FROM ITEMLINK WHERE DISTRIBUTORID = '" + distId + "' and TargetId='" + itemID + "' and code='" + itemcode + "'", connection);
            cmd.Transaction = transaction;
            Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                blnLinkVol = bool.Parse(Result.ToString());
            }

            // UnkItemId is the distributor's unknown item, the id most updates move the code's
            // rows to and the value the link row's targetid receives through its join with
            // pdistributor.
            cmd = new OdbcCommand("SELECT UnkItemId FROM Pdistributor WHERE DISTRIBUTORID = '" + distId + "'", connection);
            cmd.Transaction = transaction;
            Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                // The value is quote-doubled here because strItemId is never a parameter and is
                // pasted directly into later SQL text.
                strItemId = Result.ToString().Replace("'", "''");
            }

            // The competitor flag is looked up through the item's company in VW_PITEM and
            // companyMaster. If several companies match, ExecuteScalar returns the first column of
            // the first row the server sends back.
            cmd = new OdbcCommand("Select IsCompetitor from companyMaster where id in (SELECT CompanyId FROM VW_PITEM WHERE itemid='" + itemID + "')", connection);
            cmd.Transaction = transaction;
            Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                blnCompetitor = bool.Parse(Result.ToString());
            }
            // Same lookup for the unknown item; comparing this flag with blnCompetitor decides
            // whether prPostTransactions runs before the commit.
            cmd = new OdbcCommand("Select IsCompetitor from companyMaster where id in (SELECT CompanyId FROM VW_PITEM WHERE itemid='" + strItemId + "')", connection);
            cmd.Transaction = transaction;
            Result = cmd.ExecuteScalar();
            if (Result != null && Result != DBNull.Value)
            {
                blnOldItemCompetitor = bool.Parse(Result.ToString());
            }

            // The table name is upper-cased and trimmed, so itemlink or " ItemLink " also match.
            // The branches form a tree: blnQty first, else blnVol, else the link-level BPC and
            // volume rules, with blnCompetitor inside each choosing main or Competition tables.
            // Any other name updates no transaction or link table but still reaches the competitor
            // check, the commit and the price-list step.
            if (TableName.ToUpper().Trim() == "ITEMLINK")
            {
                // blnQty rule: quantities are rescaled with each row's own txtBPC column against
                // the current item's BPC, and ItemId is set to itemID itself, not to the unknown
                // item. A sale of 24 with OLD.bpc 12 and txtBPC 6 becomes (24/12)*6 = 12.
                if (blnQty)
                {
                    // Non-competitor rows live in SALES, PURCHASES, OTHERTRANSACTION and their
                    // _EXCEPTION tables; competitor rows use the same six tables with a
                    // Competition prefix, handled in the else block.
                    if (!blnCompetitor)
                    {                       

                        //TARGET
                        sqlQuery = "UPDATE SALES SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "',PriceListId= 0,rate=0,value=0 ";
                        // OLD is a one-row derived table cross-joined with SALES in the T-SQL
                        // UPDATE ... FROM form. If VW_PITEM has no row for itemID the join
                        // produces no rows, and no sales row changes.
                        sqlQuery = sqlQuery + "FROM SALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        // Only rows of this distributor and item code dated on or after FromDate
                        // are touched; earlier vouchers keep their item, quantities and prices.
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        // A CommandTimeout of 0 removes the time limit, so an update over many
                        // transaction rows is not cut off part way.
                        cmd.CommandTimeout = 0;
                        // Because this statement runs inside the shared transaction, a failure in
                        // any later statement makes the catch roll this update back as well.
                        cmd.ExecuteNonQuery();

                        //Purchase
                        sqlQuery = "UPDATE PURCHASES SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "',PriceListId= 0,rate=0,value=0 ";
                        // PURCHASES keeps its quantity in PurchaseQuantity rather than
                        // SALEQUANTITY; FREEQUANTITY is rescaled the same way, and PriceListId,
                        // rate and value are reset to 0 as for sales.
                        sqlQuery = sqlQuery + "FROM PURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others
                        sqlQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "',PriceListId= 0,rate=0,value=0 ";
                        // OTHERTRANSACTION keeps its quantity in SALEQUANTITY like SALES and gets
                        // the same price reset.
                        sqlQuery = sqlQuery + "FROM OTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Sales Exception
                        sqlQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        // The _EXCEPTION tables get the same quantity and ItemId change but keep
                        // their PriceListId, rate and value; only the three main tables are reset
                        // to 0.
                        sqlQuery = sqlQuery + "FROM SALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase Exception
                        sqlQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity =  (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY =  (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        // Each of the six statements builds its own OLD subquery, so VW_PITEM is
                        // read once per table. The statements touch different tables, so their
                        // order among themselves does not change the result.
                        sqlQuery = sqlQuery + "FROM PURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others Exception
                        sqlQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        // After this sixth table the non-competitor side of the blnQty rule is
                        // complete, and control passes to the history and link-row step after the
                        // whole tree.
                        sqlQuery = sqlQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                       //TARGET
                        sqlQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        // Competition tables get the same quantity and ItemId change as their main
                        // counterparts, but no Competition statement in this method touches
                        // PriceListId, rate or value.
                        sqlQuery = sqlQuery + "FROM CompetitionSALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase
                        sqlQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        // CompetitionPURCHASES also uses PurchaseQuantity. A purchase of 36 with
                        // OLD.bpc 12 and txtBPC 24 becomes (36/12)*24 = 72.
                        sqlQuery = sqlQuery + "FROM CompetitionPURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others
                        sqlQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Sales Exception
                        sqlQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        // Competition exception tables follow the same pattern, filtered by
                        // distributor, code and FromDate only.
                        sqlQuery = sqlQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase Exception
                        sqlQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity =  (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY =  (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others Exception
                        sqlQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                   
                    }
                    
                   
                }
                else
                {
                    // blnVol rule: quantities are converted by volume from the current item to the
                    // unknown item as qty*OLD.Volume/NEW.Volume, and ItemId becomes strItemId. For
                    // example 10 units with OLD.Volume 0.5 and NEW.Volume 1 become 10*0.5/1 = 5.
                    if (blnVol)
                    {
                        if (!blnCompetitor)
                    {
                        //TARGET
                        sqlQuery = "UPDATE SALES SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                        // NEW is the unknown item's VW_PITEM row. A missing row on either side
                        // empties the join, so the table is left unchanged rather than failing.
                        sqlQuery = sqlQuery + "FROM SALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase
                        sqlQuery = "UPDATE PURCHASES SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                        // With equal volumes the quantities stay as they are and only ItemId and
                        // the price fields change; with OLD.Volume 2 and NEW.Volume 1 a purchase
                        // of 3 becomes 6.
                        sqlQuery = sqlQuery + "FROM PURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others
                        sqlQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                        sqlQuery = sqlQuery + "FROM OTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Sales Exception
                        sqlQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        // The exception tables in this rule are also moved to strItemId and
                        // rescaled, but keep their price fields.
                        sqlQuery = sqlQuery + "FROM SALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase Exception
                        sqlQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM PURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others Exception
                        sqlQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        //TARGET
                        sqlQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        // The Competition volume rule uses the same formula and the same VW_PITEM
                        // lookups; only the target tables and the missing price reset differ.
                        sqlQuery = sqlQuery + "FROM CompetitionSALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase
                        sqlQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionPURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others
                        sqlQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Sales Exception
                        sqlQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase Exception
                        sqlQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others Exception
                        sqlQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                    }
                    }
                    else
                    {
                        // Link-level rules apply when neither distributor flag is set. With
                        // QuantityInCase on the link, quantities are divided by the current item's
                        // BPC and moved to the unknown item; 24 with OLD.bpc 12 becomes 2.
                        if (blnLinkBPC)
                        {
                            if (!blnCompetitor)
                            {
                                //TARGET
                                sqlQuery = "UPDATE SALES SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                // NEW is not part of the formula but is still joined, so a unknown
                                // item missing from VW_PITEM also leaves the table unchanged here.
                                sqlQuery = sqlQuery + "FROM SALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE PURCHASES SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM PURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others
                                sqlQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE SALES_EXCEPTION SET  SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                // Free quantities follow the same division: 36 free units with
                                // OLD.bpc 12 become 3.
                                sqlQuery = sqlQuery + "FROM SALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM PURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET  SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                               //TARGET
                                sqlQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                // The competitor side of the link-BPC rule divides by the same
                                // OLD.bpc and moves rows to strItemId without price changes.
                                sqlQuery = sqlQuery + "FROM CompetitionSALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE CompetitionSALES_EXCEPTION SET  SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET  SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                            
                        }
                        // This is a separate if, not an else-if of blnLinkBPC, so after the BPC
                        // block control still enters here or the else below. With blnLinkBPC true
                        // and blnLinkVol false, the id-only updates in that else also run over the
                        // rows just rescaled; their WHERE matches code and date, not ItemId.
                        if (blnLinkVol)
                        {
                            if (!blnCompetitor)
                            {
                                //TARGET
                                sqlQuery = "UPDATE SALES SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                // With UnitFromVolume on the link, quantities are multiplied by
                                // the current item's volume and moved to the unknown item; 4 units
                                // with OLD.Volume 0.25 become 1.
                                sqlQuery = sqlQuery + "FROM SALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE PURCHASES SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM PURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others
                                sqlQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM SALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM PURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                //TARGET
                                sqlQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionSALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // When no conversion flag applies, rows only have their ItemId moved
                            // to the unknown item with quantities unchanged; the three main tables
                            // also get PriceListId, rate and value set to 0.
                            if (!blnCompetitor)
                            {
                                 //TARGET
                                sqlQuery = "UPDATE SALES SET ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                // With no OLD or NEW join this statement does not depend on
                                // VW_PITEM, so every matching row is moved even when the items
                                // have no view rows.
                                sqlQuery = sqlQuery + "FROM SALES ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE PURCHASES SET ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM PURCHASES ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others
                                sqlQuery = "UPDATE OTHERTRANSACTION SET ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE SALES_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM SALES_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE PURCHASES_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM PURCHASES_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                               //TARGET
                                sqlQuery = "UPDATE CompetitionSALES SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionSALES ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE CompetitionPURCHASES SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' ";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' ";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE CompetitionSALES_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionSALES_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
            else if (TableName.ToUpper().Trim() == "DATEITEMLINK")
            {
                // The DATEITEMLINK branches mirror the ITEMLINK ones, with the same flags and
                // formulas, but in every rule the three main tables are also limited by ToDate.
                if (blnQty)
                {
                    if (!blnCompetitor)
                    {
                        //TARGET
                        sqlQuery = "UPDATE SALES SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "'";
                        sqlQuery = sqlQuery + ",PriceListId= 0,rate=0,value=0 ";
                        sqlQuery = sqlQuery + "FROM SALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        // The range is half-open: a voucher dated exactly FromDate is included and
                        // one dated exactly ToDate is not, so adjacent date links sharing a
                        // boundary do not both claim the same voucher.
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase
                        sqlQuery = "UPDATE PURCHASES SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "'";
                        sqlQuery = sqlQuery + ",PriceListId= 0,rate=0,value=0 ";
                        sqlQuery = sqlQuery + "FROM PURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Other
                        sqlQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "'";
                        sqlQuery = sqlQuery + ",PriceListId= 0,rate=0,value=0 ";
                        sqlQuery = sqlQuery + "FROM OTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Sales Expcetion
                        sqlQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM SALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase Exception
                        sqlQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM PURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others Expcetion
                        sqlQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                       //TARGET
                        sqlQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        // Competitor rows in the date-link blnQty rule use the same txtBPC formula
                        // and also keep ItemId at itemID.
                        sqlQuery = sqlQuery + "FROM CompetitionSALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase
                        sqlQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionPURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Other
                        sqlQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + " WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Sales Expcetion
                        sqlQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase Exception
                        sqlQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = (PurchaseQuantity/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others Expcetion
                        sqlQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/OLD.bpc)*txtBPC, FREEQUANTITY = (FREEQUANTITY/OLD.bpc)*txtBPC, ItemId='" + itemID + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    // Date-link volume rule: the same qty*OLD.Volume/NEW.Volume conversion,
                    // bounded by FromDate and ToDate on every table in this block.
                    if (blnVol)
                    {
                        if (!blnCompetitor)
                    {
                        //TARGET
                        sqlQuery = "UPDATE SALES SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                        sqlQuery = sqlQuery + "FROM SALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase
                        sqlQuery = "UPDATE PURCHASES SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                        sqlQuery = sqlQuery + "FROM PURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Other
                        sqlQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                        sqlQuery = sqlQuery + "FROM OTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Sales Exception
                        sqlQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        // Here the exception tables read Volume from PItem rather than VW_PITEM;
                        // the formula and the empty-join behaviour stay the same.
                        sqlQuery = sqlQuery + "FROM SALES_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase Exception
                        sqlQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM PURCHASES_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others Exception
                        sqlQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY =((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        //TARGET
                        sqlQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        // Competition main tables in this rule still read volumes from VW_PITEM,
                        // while their exception tables below use PItem.
                        sqlQuery = sqlQuery + "FROM CompetitionSALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase
                        sqlQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionPURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Other
                        sqlQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Sales Exception
                        sqlQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = ((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Purchase Exception
                        sqlQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = ((PurchaseQuantity*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'  and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        //Others Exception
                        sqlQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY =((SALEQUANTITY*OLD.Volume)/NEW.Volume), FREEQUANTITY = ((FREEQUANTITY*OLD.Volume)/NEW.Volume), ItemId='" + strItemId + "' ";
                        sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                        sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                        cmd = new OdbcCommand(sqlQuery, connection);
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                    }
                    }
                    else
                    {
                        // Date-link BPC rule: divide by the current item's BPC, move to strItemId,
                        // and keep to the FromDate to ToDate range.
                        if (blnLinkBPC)
                        {
                            if (!blnCompetitor)
                            {
                                //TARGET
                                sqlQuery = "UPDATE SALES SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM SALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE PURCHASES SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM PURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Other
                                sqlQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE SALES_EXCEPTION SET  SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                // The exception tables of this rule take BPC from PItem; a missing
                                // PItem row for either id leaves them unchanged.
                                sqlQuery = sqlQuery + "FROM SALES_EXCEPTION, (SELECT BPC FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM PURCHASES_EXCEPTION, (SELECT BPC FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY =  SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                //TARGET
                                sqlQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                // Competitor rows follow the same division and date range, with no
                                // price reset.
                                sqlQuery = sqlQuery + "FROM CompetitionSALES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Other
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE CompetitionSALES_EXCEPTION SET  SALEQUANTITY = SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT BPC FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT BPC FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY =  SALEQUANTITY/OLD.bpc, FREEQUANTITY = FREEQUANTITY/OLD.bpc, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT BPC FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT BPC FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                           
                        }
                        // As in the ITEMLINK branch, this test follows the BPC block without an
                        // else, and both blocks select rows by code and date, so when both link
                        // flags are true the same rows are divided by BPC and then multiplied by
                        // volume.
                        if (blnLinkVol)
                        {
                            if (!blnCompetitor)
                            {
                                //TARGET
                                sqlQuery = "UPDATE SALES SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                // 8 units with OLD.Volume 0.5 become 4 and move to the unknown
                                // item, within the date range only.
                                sqlQuery = sqlQuery + "FROM SALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE PURCHASES SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM PURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Other
                                sqlQuery = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                // The exception tables here multiply by Volume from PItem instead
                                // of VW_PITEM.
                                sqlQuery = sqlQuery + "FROM SALES_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM PURCHASES_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                //TARGET
                                sqlQuery = "UPDATE CompetitionSALES SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                // Competitor rows of the link-volume rule change quantity and
                                // ItemId only.
                                sqlQuery = sqlQuery + "FROM CompetitionSALES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE CompetitionPURCHASES SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Other
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM VW_PITEM WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'   and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE CompetitionSALES_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionSALES_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET PurchaseQuantity = PurchaseQuantity*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = SALEQUANTITY*OLD.Volume, FREEQUANTITY = FREEQUANTITY*OLD.Volume, ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION, (SELECT Volume FROM PItem WHERE ItemId='" + itemID + "') AS OLD, (SELECT Volume FROM PItem WHERE ItemId='" + strItemId + "') AS NEW ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // Date link with no conversion flag: rows in the range only move to
                            // the unknown item, and the main tables lose their price list, rate
                            // and value.
                            if (!blnCompetitor)
                            {
                                //TARGET
                                sqlQuery = "UPDATE SALES SET ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                // No item view is joined, so these updates run whether or not
                                // either item has a VW_PITEM or PItem row.
                                sqlQuery = sqlQuery + "FROM SALES ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE PURCHASES SET ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM PURCHASES ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Other
                                sqlQuery = "UPDATE OTHERTRANSACTION SET ItemId='" + strItemId + "',PriceListId= 0,rate=0,value=0 ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE SALES_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM SALES_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE PURCHASES_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM PURCHASES_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE OTHERTRANSACTION_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM OTHERTRANSACTION_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                //TARGET
                                sqlQuery = "UPDATE CompetitionSALES SET ItemId='" + strItemId + "' ";
                                // Competitor rows in the date range only get their ItemId changed.
                                sqlQuery = sqlQuery + "FROM CompetitionSALES ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase
                                sqlQuery = "UPDATE CompetitionPURCHASES SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Other
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Sales Exception
                                sqlQuery = "UPDATE CompetitionSALES_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionSALES_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Purchase Exception
                                sqlQuery = "UPDATE CompetitionPURCHASES_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionPURCHASES_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                //Others Exception
                                sqlQuery = "UPDATE CompetitionOTHERTRANSACTION_EXCEPTION SET ItemId='" + strItemId + "' ";
                                sqlQuery = sqlQuery + "FROM CompetitionOTHERTRANSACTION_EXCEPTION ";
                                sqlQuery = sqlQuery + "WHERE DistributorId='" + distId + "' AND ItemCode='" + itemcode + "' and voucherdate >='" + FromDate + "' AND voucherdate <'" + ToDate + "'";
                                cmd = new OdbcCommand(sqlQuery, connection);
                                cmd.Transaction = transaction;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }


            // The history insert, link-row reset and closing-stock updates come after all
            // transaction tables and still inside the same transaction, so a failure here also
            // rolls back the rescaling above.
            if (TableName.ToUpper().Trim() == "ITEMLINK")
            {
                //Inserting Into Item link History
                sqlQuery = "insert into ItemLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'ItemLink',InsertDate,null,getdate() from ItemLink where id= " + UniqueItemID;
                // History is written before the reset below so that it copies the old targetid; in
                // the other order it would record the unknown item. The ITEMLINK history row
                // stores the link's InsertDate as FromDate and null as ToDate.
                cmd.Transaction = transaction;
                cmd.CommandTimeout = 0;
                // The three-argument constructor enlists this new command in the transaction; the
                // same command object is then reused for the link update.
                cmd = new OdbcCommand(sqlQuery, connection, transaction);
                cmd.ExecuteNonQuery();

                // targetid takes the distributor's unkitemid through the join with pdistributor,
                // and OpeningStock, QuantityInCase and UnitFromVolume are cleared. The extra test
                // targetid = itemID means a row already pointing elsewhere is left alone, and a
                // second call finds no row to reset.
                sqlQuery = "update itemlink set targetid = unkitemid, OpeningStock=0, QuantityInCase='false', UnitFromVolume='false',IsLinkUpdated='true',UserId='"+ strLoginId + "',LastEditDate=getdate()   from pdistributor,ITEMLink where pdistributor.distributorid = itemlink.distributorid and itemlink.ID=" + UniqueItemID + " and targetid='" + itemID + "'";
                // Changing only CommandText keeps the command's connection and transaction, so the
                // update runs in the same unit of work as the history insert.
                cmd.CommandText = sqlQuery;
                cmd.Transaction = transaction;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                // ClosingStock rows for this distributor and code are moved to the unknown item
                // regardless of date, unlike the transaction tables, which start at FromDate.
                sqlQuery = "update ClosingStock set ItemId='" + strItemId + "' where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'";
                cmd = new OdbcCommand(sqlQuery, connection);
                cmd.Transaction = transaction;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                // Both ClosingStock and CompetitionClosingStock are updated whatever blnCompetitor
                // is; a table with no matching rows is simply left unchanged.
                sqlQuery = "update CompetitionClosingStock set ItemId='" + strItemId + "' where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'";
                cmd = new OdbcCommand(sqlQuery, connection);
                cmd.Transaction = transaction;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For Update itemlink";
            }
            else if (TableName.ToUpper().Trim() == "DATEITEMLINK")
            {
                //Inserting Into Item link History
                sqlQuery = "insert into ItemLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'DateItemLink',FromDate,ToDate,getdate() from dateitemlink where id= " + UniqueItemID;
                // For a date link the history keeps the row's own FromDate and ToDate and is
                // tagged DateItemLink.
                cmd.Transaction = transaction;
                cmd.CommandTimeout = 0;
                cmd = new OdbcCommand(sqlQuery, connection, transaction);
                cmd.ExecuteNonQuery();

                // The date link row loses its target and its two flags like the ITEMLINK row, but
                // has no OpeningStock to clear.
                sqlQuery = "update dateitemlink set targetid=unkitemid, QuantityInCase='false', UnitFromVolume='false',IsLinkUpdated='true',UserId='" + strLoginId + "',LastEditDate=getdate()  from pdistributor,dateitemlink where pdistributor.distributorid = dateitemlink.distributorid and dateitemlink.ID=" + UniqueItemID + " and targetid='" + itemID + "'";
                cmd.CommandText = sqlQuery;
                cmd.Transaction = transaction;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For Update dateitemlink";

                // Batch links for the same distributor and code that still point at itemID are
                // moved to the unknown item as well, with no date or id filter; this happens only
                // for DATEITEMLINK.
                sqlQuery = "update batchitemlink set targetid=unkitemid from pdistributor,batchitemlink where pdistributor.distributorid = batchitemlink.distributorid and batchitemlink.distributorid='" + distId + "' and code='" + itemcode + "' and targetid='" + itemID + "'";
                cmd.CommandText = sqlQuery;
                cmd.Transaction = transaction;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                // The date link moves closing stock for the whole code, although its transaction
                // updates stop at ToDate.
                sqlQuery = "update ClosingStock set ItemId='" + strItemId + "' where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'";
                cmd = new OdbcCommand(sqlQuery, connection);
                cmd.Transaction = transaction;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                sqlQuery = "update CompetitionClosingStock set ItemId='" + strItemId + "' where DistributorId='" + distId + "' AND ItemCode='" + itemcode + "'";
                cmd = new OdbcCommand(sqlQuery, connection);
                cmd.Transaction = transaction;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For Update batchitemlink";
            }
            // prPostTransactions runs inside the transaction with the unknown item's id only when
            // the current item's competitor flag differs from the unknown item's; with equal flags
            // it is skipped.
            if (blnOldItemCompetitor != blnCompetitor)
            {
                // strItemId was quote-doubled when it was read, so it can go straight into the
                // procedure's quoted argument.
                sqlQuery = "exec prPostTransactions '" + strItemId + "'";
                cmd = new OdbcCommand(sqlQuery, connection);
                cmd.CommandTimeout = 0;
                cmd.Transaction = transaction;
                cmd.ExecuteNonQuery();
            }
            //Commit
            transaction.Commit();

            // This runs after the commit and receives only the connection string, so its outcome
            // cannot undo the relinking; a failure only sets strErrMsg. The procedure's first
            // result cell is read, and the text 0 is treated as failure.
            sqlQuery = "exec prUpdateTransactionTableForPriceList '2','0','" + strItemId + "'";
            DataSet dt = genObj.FillCombo(connectionString, "", sqlQuery);
            // A null DataSet skips the error branch and goes on to write the audit entry.
            if (dt != null && dt.Tables[0].Rows[0][0].ToString() == "0")
            {
                // The log names the procedure and the exact query text so the failing call can be
                // repeated by hand.
                exp.WriteToLog("AddLink.cs:In Update_ItemLink Function ", "Error in procedure prUpdateTransactionTableForPriceList while itemlink,transaction aborted.Query :" + sqlQuery + ".Please check ERRORLOG table for more details.");
                strErrMsg = "Error While Updating Transaction table for Price List.";
            }
            else
            {
                // The audit entry is added only when the procedure did not report 0; its timestamp
                // is formatted month first with a 24-hour clock.
                areaObj.AddToAuditLog(connectionString, HttpContext.Current.Session.SessionID,
                    (string)HttpContext.Current.Session["UserId"], "Delete Link" +
                    " - Updated transaction table for itemid " + strItemId + ".",
                    DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }

        }
        catch (OdbcException ex)
        {
            // Rollback undoes every statement run so far, including the history insert and link
            // reset. Only OdbcException reaches this block; other exception types pass to the
            // caller, while the finally still closes the connection.
            if (transaction != null)
                transaction.Rollback();
            // ex.ToString() logs the exception type and stack trace along with the message.
            exp.WriteToLog("AddLink Class, Delete_ItemLink Function", ex.ToString());
            // The caller gets a fixed text rather than the ODBC message, which stays in the log.
            strErrMsg = "Error While Updating Data";
        }
        finally
        {
            // Runs on success and failure alike; the state check avoids closing a connection that
            // is not open.
            if (connection.State == System.Data.ConnectionState.Open)
            {
                connection.Close();
            }
        }
        // Empty after a full success, otherwise the price-list message or the general update
        // message.
        return strErrMsg;
    }
}
