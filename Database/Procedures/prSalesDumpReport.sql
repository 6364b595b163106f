-- Sales Dump Comparison (156's SalesDumpComparison), written from its page: for each distributor allocated to @UserId or
-- to a user below it (fnGetDistributorOfUser), in the area @AreaId or below it, @DistributorId if given, its sales (of the
-- brand @BrandId's items if given) of this financial year to date beside last year's to the same day and last year's
-- whole. Four columns of the distributor (the fourth its last sale's date, which names the years in the export), six
-- of this year, eight of last year (the same six and the whole year's quantity and value).
CREATE PROCEDURE prSalesDumpReport
    @UserId varchar(15),
    @AreaId varchar(15),
    @BrandId varchar(15),
    @DistributorId varchar(15)
AS
BEGIN
    DECLARE @Today datetime, @YearStart datetime, @LyToday datetime, @LyStart datetime
    SET @Today = CONVERT(varchar(10), GETDATE(), 120)
    SELECT @YearStart = MIN(Date) FROM PDate WHERE FYear = (SELECT FYear FROM PDate WHERE Date = @Today)
    SET @LyToday = DATEADD(year, -1, @Today)
    SET @LyStart = DATEADD(year, -1, @YearStart)

    SELECT d.DistributorId AS [Distributor Code], d.Distributor, d.Area,
        CONVERT(varchar(10), ISNULL(MAX(s.VoucherDate), @Today), 120) AS [Last Sale Date],
        ISNULL(SUM(CASE WHEN s.VoucherDate >= @YearStart THEN s.SaleQuantity END), 0) AS Quantity,
        ISNULL(SUM(CASE WHEN s.VoucherDate >= @YearStart THEN s.SaleQuantity * s.PriceToStockiest END), 0) AS Value,
        COUNT(DISTINCT CASE WHEN s.VoucherDate >= @YearStart THEN s.VoucherNumber END) AS Bills,
        COUNT(DISTINCT CASE WHEN s.VoucherDate >= @YearStart THEN s.CustomerId END) AS Outlets,
        COUNT(DISTINCT CASE WHEN s.VoucherDate >= @YearStart THEN s.ItemId END) AS Items,
        COUNT(DISTINCT CASE WHEN s.VoucherDate >= @YearStart THEN CONVERT(varchar(10), s.VoucherDate, 120) END) AS Days,
        ISNULL(SUM(CASE WHEN s.VoucherDate >= @LyStart AND s.VoucherDate < DATEADD(day, 1, @LyToday) THEN s.SaleQuantity END), 0) AS [LY Quantity],
        ISNULL(SUM(CASE WHEN s.VoucherDate >= @LyStart AND s.VoucherDate < DATEADD(day, 1, @LyToday) THEN s.SaleQuantity * s.PriceToStockiest END), 0) AS [LY Value],
        COUNT(DISTINCT CASE WHEN s.VoucherDate >= @LyStart AND s.VoucherDate < DATEADD(day, 1, @LyToday) THEN s.VoucherNumber END) AS [LY Bills],
        COUNT(DISTINCT CASE WHEN s.VoucherDate >= @LyStart AND s.VoucherDate < DATEADD(day, 1, @LyToday) THEN s.CustomerId END) AS [LY Outlets],
        COUNT(DISTINCT CASE WHEN s.VoucherDate >= @LyStart AND s.VoucherDate < DATEADD(day, 1, @LyToday) THEN s.ItemId END) AS [LY Items],
        COUNT(DISTINCT CASE WHEN s.VoucherDate >= @LyStart AND s.VoucherDate < DATEADD(day, 1, @LyToday) THEN CONVERT(varchar(10), s.VoucherDate, 120) END) AS [LY Days],
        ISNULL(SUM(CASE WHEN s.VoucherDate >= @LyStart AND s.VoucherDate < @YearStart THEN s.SaleQuantity END), 0) AS [LY Year Quantity],
        ISNULL(SUM(CASE WHEN s.VoucherDate >= @LyStart AND s.VoucherDate < @YearStart THEN s.SaleQuantity * s.PriceToStockiest END), 0) AS [LY Year Value]
    FROM PDistributor d
    LEFT JOIN Sales s ON s.DistributorId = d.DistributorId AND s.VoucherDate >= @LyStart
        AND (@BrandId = '' OR s.ItemId IN (SELECT ItemId FROM PItem WHERE BrandId = @BrandId))
    WHERE d.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
        AND d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%')
        AND (@DistributorId = '' OR d.DistributorId = @DistributorId)
    GROUP BY d.DistributorId, d.Distributor, d.Area
    ORDER BY d.Distributor
END
