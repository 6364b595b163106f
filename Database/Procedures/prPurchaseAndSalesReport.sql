-- Purchase and sales index of a month (258's JALTELIOPurchaseSalesReport): two rows a dealer, its purchases (Type
-- Purchase) and then its sales (Type Sales) of the month @Month ('Jan') of @Year, under a column named 'Mon-YYYY';
-- and, on the first row (the page spans them over both), the monthly averages over the 12 months that end with that
-- month and the index avg purchase / avg sales as "band_index": the band is the text of the first entry of the
-- setting TransactionBankDashboardRange ("limit:text:#colour|...") whose limit is not below the index. The dealers are
-- @DistributorId, or when it is '' those allocated to @UserId or the users below it; @Status keeps one band (its
-- text); @DivisionId, @MajorId, @MinorId, @ItemId (the items') and @RegionId (the dealer's area's) narrow it, '' being
-- any. @UOMId: quantities stay in the items' own units.
CREATE PROCEDURE prPurchaseAndSalesReport
    @UserId varchar(15),
    @DistributorId varchar(15),
    @DivisionId varchar(15),
    @MajorId varchar(15),
    @MinorId varchar(15),
    @ItemId varchar(15),
    @UOMId varchar(15),
    @Month varchar(3),
    @Year varchar(4),
    @RegionId varchar(15),
    @Status varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Start datetime = CONVERT(datetime, '01-' + @Month + '-' + @Year)
    DECLARE @End datetime = DATEADD(month, 1, @Start)
    DECLARE @YearBefore datetime = DATEADD(month, -11, @Start)

    CREATE TABLE #Bands (Seq int, Limit float, Band varchar(50))
    DECLARE @Ranges varchar(max) = (SELECT Name FROM Settings WHERE Id = 'TransactionBankDashboardRange')
    DECLARE @Entry varchar(200), @Seq int = 0, @Rest varchar(200)
    WHILE ISNULL(@Ranges, '') <> ''
    BEGIN
        SET @Entry = CASE WHEN CHARINDEX('|', @Ranges) > 0 THEN LEFT(@Ranges, CHARINDEX('|', @Ranges) - 1) ELSE @Ranges END
        SET @Ranges = CASE WHEN CHARINDEX('|', @Ranges) > 0 THEN SUBSTRING(@Ranges, CHARINDEX('|', @Ranges) + 1, 8000) ELSE '' END
        SET @Seq = @Seq + 1
        SET @Rest = SUBSTRING(@Entry, CHARINDEX(':', @Entry) + 1, 200)
        INSERT INTO #Bands (Seq, Limit, Band) VALUES (@Seq, CAST(LEFT(@Entry, CHARINDEX(':', @Entry) - 1) AS float), LEFT(@Rest, CHARINDEX(':', @Rest) - 1))
    END

    SELECT m.DistributorId,
           SUM(CASE WHEN m.VoucherDate >= @Start THEN m.Purchased ELSE 0 END) AS MonthPurchase,
           SUM(CASE WHEN m.VoucherDate >= @Start THEN m.Sold ELSE 0 END) AS MonthSale,
           SUM(m.Purchased) / 12.0 AS AvgPurchase,
           SUM(m.Sold) / 12.0 AS AvgSale
    INTO #Dealers
    FROM (SELECT DistributorId, ItemId, VoucherDate, ISNULL(PurchaseQuantity, 0) AS Purchased, 0 AS Sold FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, 0, ISNULL(SaleQuantity, 0) FROM Sales) m
    INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    LEFT JOIN PItem i ON i.ItemId = m.ItemId
    WHERE m.VoucherDate >= @YearBefore AND m.VoucherDate < @End
      AND ((ISNULL(@DistributorId, '') = '' AND m.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId)))
           OR m.DistributorId = @DistributorId)
      AND (ISNULL(@DivisionId, '') = '' OR i.DivisionId = @DivisionId)
      AND (ISNULL(@MajorId, '') = '' OR i.MajorId = @MajorId)
      AND (ISNULL(@MinorId, '') = '' OR i.MinorId = @MinorId)
      AND (ISNULL(@ItemId, '') = '' OR m.ItemId = @ItemId)
      AND (ISNULL(@RegionId, '') = '' OR a.RegionId = @RegionId)
    GROUP BY m.DistributorId

    SELECT d.DistributorId, ROUND(d.AvgPurchase / NULLIF(d.AvgSale, 0), 2) AS PurchaseIndex,
           (SELECT TOP 1 b.Band FROM #Bands b WHERE b.Limit >= d.AvgPurchase / NULLIF(d.AvgSale, 0) ORDER BY b.Seq) AS Band
    INTO #Index
    FROM #Dealers d

    SELECT d.DistributorId, p.ERPCode AS DealerCode, p.Distributor AS Dealer, 1 AS Seq, 'Purchase' AS Type, d.MonthPurchase AS Qty,
           ROUND(d.AvgPurchase, 2) AS AvgPurchase, ROUND(d.AvgSale, 2) AS AvgSale,
           x.Band + '_' + CAST(x.PurchaseIndex AS varchar(20)) AS PurchaseIndex
    INTO #Rows
    FROM #Dealers d
    INNER JOIN #Index x ON x.DistributorId = d.DistributorId
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    WHERE ISNULL(@Status, '') = '' OR x.Band = @Status
    INSERT INTO #Rows (DistributorId, DealerCode, Dealer, Seq, Type, Qty)
    SELECT r.DistributorId, r.DealerCode, r.Dealer, 2, 'Sales', d.MonthSale
    FROM #Rows r INNER JOIN #Dealers d ON d.DistributorId = r.DistributorId

    DECLARE @Sql nvarchar(max) = N'SELECT DealerCode AS [Dealer Code], Dealer, Type, Qty AS [' + LEFT(DATENAME(month, @Start), 3) + '-' + @Year
        + N'], AvgPurchase AS [Avg Purchase_12 Months], AvgSale AS [Avg Sales_12 Months], PurchaseIndex AS [Purchase Index] FROM #Rows ORDER BY Dealer, DistributorId, Seq'
    EXEC sp_executesql @Sql
END
