-- DSR vs dealer purchases: for each dealer allocated to the user or the users below it (dealers @DistributorId,
-- regions @RegionId) and product category of the items (franchises @DivisionId, categories @MajorId, sub
-- categories @MinorId; comma-separated, quoted or not; empty: all), the quantity the dealer's sales report (DSR,
-- Sales) shows against the quantity it purchased (Purchases) from @fromDate to @toDate, and their difference.
-- @SaleDistDiv (the session's dealer-division pairs, which the portal never fills) is not read.
CREATE PROCEDURE pr_DealerPurchase_Vs_DSR
    @LoginUserId varchar(15),
    @DivisionId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @DistributorId varchar(max) = NULL,
    @MajorId varchar(max) = NULL,
    @MinorId varchar(max) = NULL,
    @fromDate datetime = NULL,
    @toDate datetime = NULL,
    @SaleDistDiv varchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @DivisionId = REPLACE(REPLACE(ISNULL(@DivisionId, ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @DistributorId = REPLACE(REPLACE(ISNULL(@DistributorId, ''), '''', ''), ' ', '')
    SET @MajorId = REPLACE(REPLACE(ISNULL(@MajorId, ''), '''', ''), ' ', '')
    SET @MinorId = REPLACE(REPLACE(ISNULL(@MinorId, ''), '''', ''), ' ', '')
    SET @toDate = DATEADD(day, 1, @toDate)

    SELECT DISTINCT d.DistributorId, d.DivisionId
    INTO #DsrDealers
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@LoginUserId))
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + d.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + d.DistributorId + ',%')

    SELECT x.DistributorId, i.Major, SUM(t.Dsr) AS Dsr, SUM(t.Purchase) AS Purchase
    INTO #DsrRows
    FROM (SELECT DistributorId, ItemId, SaleQuantity AS Dsr, 0 AS Purchase FROM Sales WHERE VoucherDate >= @fromDate AND VoucherDate < @toDate
          UNION ALL
          SELECT DistributorId, ItemId, 0, PurchaseQuantity FROM Purchases WHERE VoucherDate >= @fromDate AND VoucherDate < @toDate) t
    INNER JOIN PItem i ON i.ItemId = t.ItemId
    INNER JOIN #DsrDealers x ON x.DistributorId = t.DistributorId AND x.DivisionId = i.DivisionId
    WHERE (@MajorId = '' OR ',' + @MajorId + ',' LIKE '%,' + i.MajorId + ',%')
      AND (@MinorId = '' OR ',' + @MinorId + ',' LIKE '%,' + i.MinorId + ',%')
    GROUP BY x.DistributorId, i.Major

    SELECT p.Distributor AS Dealer, p.ERPCode AS [ERP Code], a.Region, r.Major AS [Product Category],
           r.Dsr AS [DSR Quantity], r.Purchase AS [Purchase Quantity], r.Dsr - r.Purchase AS Difference
    FROM #DsrRows r
    INNER JOIN PDistributor p ON p.DistributorId = r.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    ORDER BY p.Distributor, r.Major

    DROP TABLE #DsrRows
    DROP TABLE #DsrDealers
END
