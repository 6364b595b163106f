-- Purchase and sales index: for each dealer allocated to the user or the users below it, its purchases
-- (Purchases) and sales (Sales) between @FromDate and @ToDate, their monthly averages over the 12 months up to
-- @ToDate, and the index avg purchase / avg sales as "band_index": the band is the first entry of the setting
-- TransactionBankDashboardRange ("limit:name:#colour|...") whose limit is not below the index. @ColourValue
-- keeps one band. Id lists come comma-separated (quoted or not): franchises (@DivisionId, the items'
-- divisions), regions, dealers, product categories and sub categories; an empty list leaves its level open;
-- @ItemId one item. @UOMId: quantities stay in the items' own units.
CREATE PROCEDURE prJALTELIOTransactionBankPurchaseAndSales
    @UserId varchar(15),
    @FromDate datetime = NULL,
    @ToDate datetime = NULL,
    @DivisionId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @DistributorId varchar(max) = NULL,
    @MajorId varchar(max) = NULL,
    @MinorId varchar(max) = NULL,
    @ItemId varchar(15) = NULL,
    @UOMId varchar(15) = NULL,
    @ColourValue varchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @DivisionId = REPLACE(REPLACE(ISNULL(@DivisionId, ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @DistributorId = REPLACE(REPLACE(ISNULL(@DistributorId, ''), '''', ''), ' ', '')
    SET @MajorId = REPLACE(REPLACE(ISNULL(@MajorId, ''), '''', ''), ' ', '')
    SET @MinorId = REPLACE(REPLACE(ISNULL(@MinorId, ''), '''', ''), ' ', '')
    SET @ItemId = ISNULL(@ItemId, '')
    SET @ColourValue = ISNULL(@ColourValue, '')
    SET @FromDate = ISNULL(@FromDate, '19000101')
    SET @ToDate = DATEADD(day, 1, ISNULL(@ToDate, GETDATE()))
    DECLARE @YearBefore datetime = DATEADD(month, -12, @ToDate)

    CREATE TABLE #Bands (Seq int, Limit float, Code varchar(50))
    DECLARE @Ranges varchar(max) = (SELECT Name FROM Settings WHERE Id = 'TransactionBankDashboardRange')
    DECLARE @Entry varchar(200), @Seq int = 0
    WHILE ISNULL(@Ranges, '') <> ''
    BEGIN
        SET @Entry = CASE WHEN CHARINDEX('|', @Ranges) > 0 THEN LEFT(@Ranges, CHARINDEX('|', @Ranges) - 1) ELSE @Ranges END
        SET @Ranges = CASE WHEN CHARINDEX('|', @Ranges) > 0 THEN SUBSTRING(@Ranges, CHARINDEX('|', @Ranges) + 1, 8000) ELSE '' END
        SET @Seq = @Seq + 1
        INSERT INTO #Bands (Seq, Limit, Code) VALUES (@Seq, CAST(LEFT(@Entry, CHARINDEX(':', @Entry) - 1) AS float), LEFT(@Entry, CHARINDEX(':', @Entry) - 1))
    END

    SELECT m.DistributorId,
           SUM(CASE WHEN m.VoucherDate >= @FromDate THEN m.Purchased ELSE 0 END) AS Purchased,
           SUM(CASE WHEN m.VoucherDate >= @FromDate THEN m.Sold ELSE 0 END) AS Sold,
           SUM(CASE WHEN m.VoucherDate >= @YearBefore THEN m.Purchased ELSE 0 END) / 12.0 AS AvgPurchase,
           SUM(CASE WHEN m.VoucherDate >= @YearBefore THEN m.Sold ELSE 0 END) / 12.0 AS AvgSale
    INTO #Dealers
    FROM (SELECT DistributorId, ItemId, VoucherDate, ISNULL(PurchaseQuantity, 0) AS Purchased, 0 AS Sold FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, 0, ISNULL(SaleQuantity, 0) FROM Sales) m
    INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    LEFT JOIN PItem i ON i.ItemId = m.ItemId
    WHERE m.VoucherDate < @ToDate AND (m.VoucherDate >= @FromDate OR m.VoucherDate >= @YearBefore)
      AND m.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + i.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + m.DistributorId + ',%')
      AND (@MajorId = '' OR ',' + @MajorId + ',' LIKE '%,' + i.MajorId + ',%')
      AND (@MinorId = '' OR ',' + @MinorId + ',' LIKE '%,' + i.MinorId + ',%')
      AND (@ItemId = '' OR m.ItemId = @ItemId)
    GROUP BY m.DistributorId

    SELECT d.DistributorId, ROUND(d.AvgPurchase / NULLIF(d.AvgSale, 0), 2) AS PurchaseIndex,
           (SELECT TOP 1 b.Code FROM #Bands b WHERE b.Limit >= d.AvgPurchase / NULLIF(d.AvgSale, 0) ORDER BY b.Seq) AS Band
    INTO #Index
    FROM #Dealers d

    SELECT p.ERPCode AS [Dealer Code], p.Distributor AS Dealer, d.Purchased AS Period_Purchase, d.Sold AS Period_Sales,
           ROUND(d.AvgPurchase, 2) AS [12 Months_Avg Purchase], ROUND(d.AvgSale, 2) AS [12 Months_Avg Sales],
           ISNULL(x.Band + '_', '') + ISNULL(CAST(x.PurchaseIndex AS varchar(20)), '') AS [12 Months Purchase Index Avg Purchase/ Avg Sales]
    FROM #Dealers d
    INNER JOIN #Index x ON x.DistributorId = d.DistributorId
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    WHERE @ColourValue = '' OR x.Band = @ColourValue
    ORDER BY p.Distributor

    DROP TABLE #Bands
    DROP TABLE #Dealers
    DROP TABLE #Index
END
