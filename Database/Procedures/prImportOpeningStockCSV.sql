-- Opening stock from 142's ImportOpeningStockCSV: each row of @Data (distributor, item, unit name, quantity, checked by
-- the page) becomes the distributor's opening stock of the item on @Date, in the items' own units (the quantity times
-- the unit's ConvToBase: 'PITEM.BPC' the item's BPC, else its number). @InvTP is the index of the ConsiderReportDate
-- option chosen: 0 (invoice date) writes OpeningStock, 1 (challan date) OpeningStockTPWise; a row already there for the
-- distributor, item and date is replaced. Answers 1 when the rows are saved (the page reads the first cell).
CREATE PROCEDURE prImportOpeningStockCSV
    @Data ImportOpeningStockType READONLY,
    @Date varchar(30),
    @InvTP int,
    @LoginUserId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @On datetime
    SET @On = CONVERT(datetime, @Date)
    SELECT d.DistributorId, d.ItemId,
           CAST(d.Quantity AS numeric(18, 3)) * CASE WHEN u.ConvToBase = 'PITEM.BPC' THEN ISNULL(NULLIF(i.BPC, 0), 1)
                                                     ELSE CAST(ISNULL(NULLIF(u.ConvToBase, ''), '1') AS numeric(18, 3)) END AS Stock
    INTO #Rows
    FROM @Data d
    INNER JOIN UOMMaster u ON u.UOMDescription = d.UOM
    LEFT JOIN PItem i ON i.ItemId = d.ItemId

    IF @InvTP = 1
    BEGIN
        DELETE FROM OpeningStockTPWise WHERE Date = @On AND EXISTS (SELECT * FROM #Rows r WHERE r.DistributorId = OpeningStockTPWise.DistributorId AND r.ItemId = OpeningStockTPWise.ItemId)
        INSERT INTO OpeningStockTPWise (DistributorId, ItemId, Date, Stock, EntryDate) SELECT DistributorId, ItemId, @On, Stock, GETDATE() FROM #Rows
    END
    ELSE
    BEGIN
        DELETE FROM OpeningStock WHERE Date = @On AND EXISTS (SELECT * FROM #Rows r WHERE r.DistributorId = OpeningStock.DistributorId AND r.ItemId = OpeningStock.ItemId)
        INSERT INTO OpeningStock (DistributorId, ItemId, Date, Stock, EntryDate) SELECT DistributorId, ItemId, @On, Stock, GETDATE() FROM #Rows
    END
    DROP TABLE #Rows
    SELECT 1
END
