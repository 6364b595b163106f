-- Closing Stock Report (141's ClosingStockReport.aspx): each distributor's closing stock of each item as on each date from
-- @FromDate to @ToDate (the page's dd-MMM-yyyy text), in cases (the stock over the item's BPC), with that day's stock in
-- transit, trucks waiting and inter depot transfers, by item. @IsOwnClosingStock 1 reads ClosingStock and PItem, 0
-- CompetitionClosingStock and PItemCompetition (no BPC: as counted). @DistributorId is '' (all) or the chosen ids quoted,
-- comma separated ('a','b'); @BranchId '' is every branch. @IsIncludeItemCodeColumn adds the distributor's item code.
-- @LoginUserId is the page's Session["UserId"]: its distributor lists already keep to the user's areas.
CREATE PROCEDURE PrDistributorClosingStockReport
    @LoginUserId varchar(15),
    @DistributorId varchar(8000),
    @BranchId varchar(15),
    @IsOwnClosingStock bit,
    @IsIncludeItemCodeColumn bit,
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(DAY, 1, CONVERT(datetime, @ToDate))

    CREATE TABLE #Cs (DistributorId varchar(15), ItemId varchar(15), Item varchar(200), ItemAlias varchar(200), ItemCode varchar(50),
        ClosingAsOnDate datetime, ClosingStock numeric(18, 3), StockInTransit numeric(18, 3), TruckWaiting numeric(18, 3), InterDepotTranfer numeric(18, 3))
    IF @IsOwnClosingStock = 1
        INSERT INTO #Cs SELECT c.DistributorId, c.ItemId, i.Item, i.ItemAlias, c.ItemCode, c.ClosingAsOnDate,
               ISNULL(c.ClosingStock, 0) / ISNULL(NULLIF(i.BPC, 0), 1), c.StockInTransit, c.TruckWaiting, c.InterDepotTranfer
        FROM ClosingStock c INNER JOIN PItem i ON i.ItemId = c.ItemId
        WHERE c.ClosingAsOnDate >= @From AND c.ClosingAsOnDate < @To
    ELSE
        INSERT INTO #Cs SELECT c.DistributorId, c.ItemId, i.Item, i.Item, c.ItemCode, c.ClosingAsOnDate,
               ISNULL(c.ClosingStock, 0), c.StockInTransit, c.TruckWaiting, c.InterDepotTranfer
        FROM CompetitionClosingStock c INNER JOIN PItemCompetition i ON i.ItemId = c.ItemId
        WHERE c.ClosingAsOnDate >= @From AND c.ClosingAsOnDate < @To

    SELECT d.Branch, d.Distributor, s.Item, s.ItemAlias, s.ItemCode, CONVERT(varchar(11), s.ClosingAsOnDate, 106) AS ClosingAsOnDate,
           SUM(s.ClosingStock) AS ClosingStock, s.StockInTransit, s.TruckWaiting, s.InterDepotTranfer
    INTO #Report
    FROM #Cs s INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE (ISNULL(@DistributorId, '') = '' OR CHARINDEX('''' + s.DistributorId + '''', @DistributorId) > 0)
      AND (ISNULL(@BranchId, '') = '' OR d.BranchId = @BranchId)
    GROUP BY d.Branch, d.Distributor, s.DistributorId, s.ItemId, s.Item, s.ItemAlias, s.ItemCode, s.ClosingAsOnDate, s.StockInTransit, s.TruckWaiting, s.InterDepotTranfer

    IF @IsIncludeItemCodeColumn = 1
        SELECT Branch, Distributor, Item, ItemAlias AS [Item Alias], ItemCode AS [Item Code], ClosingAsOnDate AS [Closing As On Date],
               CAST(ClosingStock AS numeric(18, 2)) AS [Closing Stock], CAST(StockInTransit AS numeric(18, 2)) AS [Stock In Transit],
               CAST(TruckWaiting AS numeric(18, 2)) AS [Truck Waiting], CAST(InterDepotTranfer AS numeric(18, 2)) AS [Inter Depot Tranfer]
        FROM #Report ORDER BY Item, Distributor, ClosingAsOnDate
    ELSE
        SELECT Branch, Distributor, Item, ItemAlias AS [Item Alias], ClosingAsOnDate AS [Closing As On Date],
               CAST(SUM(ClosingStock) AS numeric(18, 2)) AS [Closing Stock], CAST(StockInTransit AS numeric(18, 2)) AS [Stock In Transit],
               CAST(TruckWaiting AS numeric(18, 2)) AS [Truck Waiting], CAST(InterDepotTranfer AS numeric(18, 2)) AS [Inter Depot Tranfer]
        FROM #Report GROUP BY Branch, Distributor, Item, ItemAlias, ClosingAsOnDate, StockInTransit, TruckWaiting, InterDepotTranfer
        ORDER BY Item, Distributor, ClosingAsOnDate
    DROP TABLE #Report
    DROP TABLE #Cs
END
