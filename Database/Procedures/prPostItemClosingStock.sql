-- After AltaTec's import of the received closing stock files (286's ImportOneDistributorClosingStock): posts the lines
-- of UnlinkedClosingStock to ClosingStock, each distributor's item code linked to the company's item through ItemLink
-- (no link: no ItemId yet), replacing the stock the distributor gave before for that item and day; the posted lines
-- leave UnlinkedClosingStock. The file's dates are dd/MMM/yyyy (05/Jan/2025).
CREATE PROCEDURE prPostItemClosingStock
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM ClosingStock
    WHERE EXISTS (SELECT 1 FROM UnlinkedClosingStock u
                  WHERE u.DistributorId = ClosingStock.DistributorId AND u.Code = ClosingStock.ItemCode
                    AND CONVERT(datetime, REPLACE(u.ClosingAsOnDate, '/', ' '), 106) = ClosingStock.ClosingAsOnDate)
    INSERT INTO ClosingStock (DistributorId, ItemId, ItemCode, ClosingAsOnDate, ClosingStock, StockInTransit, TruckWaiting, InterDepotTranfer)
    SELECT u.DistributorId, (SELECT MAX(l.TargetId) FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.Code),
           u.Code, CONVERT(datetime, REPLACE(u.ClosingAsOnDate, '/', ' '), 106), SUM(u.ClosingStock), SUM(u.StockInTransit),
           SUM(u.TrucksWaiting), SUM(u.InterDepotTransfer)
    FROM UnlinkedClosingStock u
    GROUP BY u.DistributorId, u.Code, u.ClosingAsOnDate
    DELETE FROM UnlinkedClosingStock
END
