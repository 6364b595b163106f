-- After DistributorReOrderLevel.aspx saves a month's stock norms (@Date, the month's first day), the remaining months of
-- that financial year (PDate.FYear) take the same norms: rows there are updated, missing ones inserted. @Type 'DP'
-- (or 'D'): @Id is a distributor, its items' norms are carried; 'P': @Id is an item, its norm at every distributor.
CREATE PROCEDURE prUpdateDistReOrderLevel
    @Id varchar(15),
    @Date datetime,
    @Type varchar(5)
AS
BEGIN
    SET NOCOUNT ON
    SELECT Date INTO #Months FROM PDate
    WHERE DAY(Date) = 1 AND Date > @Date AND FYear = (SELECT FYear FROM PDate WHERE Date = @Date)

    SELECT DistributorId, ItemId, StockNorm INTO #Norms FROM DistributorReOrderLevel
    WHERE Date = @Date AND ((@Type = 'P' AND ItemId = @Id) OR (@Type <> 'P' AND DistributorId = @Id))

    UPDATE DistributorReOrderLevel
    SET StockNorm = (SELECT n.StockNorm FROM #Norms n WHERE n.DistributorId = DistributorReOrderLevel.DistributorId AND n.ItemId = DistributorReOrderLevel.ItemId)
    WHERE Date IN (SELECT Date FROM #Months)
      AND EXISTS (SELECT 1 FROM #Norms n WHERE n.DistributorId = DistributorReOrderLevel.DistributorId AND n.ItemId = DistributorReOrderLevel.ItemId)

    INSERT INTO DistributorReOrderLevel (DistributorId, ItemId, Date, StockNorm)
    SELECT n.DistributorId, n.ItemId, m.Date, n.StockNorm FROM #Norms n, #Months m
    WHERE NOT EXISTS (SELECT 1 FROM DistributorReOrderLevel r WHERE r.DistributorId = n.DistributorId AND r.ItemId = n.ItemId AND r.Date = m.Date)

    DROP TABLE #Norms
    DROP TABLE #Months
END
