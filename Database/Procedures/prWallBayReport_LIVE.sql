-- Wall bay report of one outlet (@CustomerId) and its wall bay (@AssetId, PWallBay): the outlet's and the wall
-- bay's details, then its sales (Sales.SaleQuantity) month by month in the year before @FYear and in @FYear:
-- [Jan - 2023] .. [Dec - 2023], [Beam Sales - 2023] (the year's total), [Cum Sales(Month) - 2023] (January to
-- the month of today, or December for a past year), the same for @FYear, then [CUM Period] (that span),
-- [CUM 2023] and [CUM 2024] (its sales in each year), and month by month the running totals
-- [Jan CUM Sales 2023], [Jan CUM Sales 2024] .. [Dec ..], [Total CUM Sales ..], [Period CUM Sales ..].
-- [Gr%] is the growth of @FYear's span over the year before's. The page reads the years out of the CUM
-- columns' names, so their order stays as it is. @StateId, @UOMId and @BrandId: the page passes '', 25, ''.
CREATE PROCEDURE prWallBayReport_LIVE
    @UserId varchar(15),
    @StateId varchar(15),
    @FYear varchar(10),
    @UOMId int,
    @BrandId varchar(1000),
    @CustomerId varchar(15),
    @AssetId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Cur int, @Prev int, @UpTo int, @m int, @Mon varchar(3), @y varchar(4), @p varchar(4), @sql nvarchar(max)
    SET @Cur = CONVERT(int, @FYear)
    SET @Prev = @Cur - 1
    SET @UpTo = CASE WHEN YEAR(GETDATE()) = @Cur THEN MONTH(GETDATE()) ELSE 12 END
    SET @y = CONVERT(varchar(4), @Cur)
    SET @p = CONVERT(varchar(4), @Prev)
    SELECT YEAR(VoucherDate) AS SaleYear, MONTH(VoucherDate) AS SaleMonth, SUM(SaleQuantity) AS Qty
    INTO #WallBaySales
    FROM Sales WHERE CustomerId = @CustomerId AND YEAR(VoucherDate) IN (@Prev, @Cur)
    GROUP BY YEAR(VoucherDate), MONTH(VoucherDate)

    SET @sql = N'SELECT PCustomer.Party AS [Outlet Name], ISNULL(UserMaster.Address, '''') AS [Address],
        ISNULL(AreaLevelMaster.City, '''') AS [City], ISNULL(AreaLevelMaster.State, '''') AS [State],
        ISNULL(PCustomer.CustomerClass, '''') AS [Category],
        ISNULL((SELECT MAX(sr.Name) FROM CustomerDivisionSalesman cds, UserMaster sr WHERE cds.CustomerId = PCustomer.CustomerId AND sr.Id = cds.UserId), '''') AS [S R Name],
        PWallBay.ExistingWOWConverted AS [Existing WOW Converted to Wall Bay], PWallBay.DiscontinuedWOWConverted AS [Discontinued WOW Converted to Wall Bay],
        PWallBay.NewWallBayOutlet AS [New Wall Bay OL], PWallBay.WallBayDescription AS [Wall Bay Description], PWallBay.WallBaySize AS [Wall Bay Size -Sq Feet],
        AssetMaster.AssetNo AS [Asset Code], CONVERT(varchar(10), PWallBay.AssetAllocatedFromDate, 105) AS [Month Of Installation],
        PWallBay.MonthlyPayout AS [Total Monthly Payout(Incl.GST)], PWallBay.ReasonVolume AS [Reasons For Wall Bay Installation_Volume],
        PWallBay.ReasonMarketShare AS [Reasons For Wall Bay Installation_M.S], PWallBay.ReasonImage AS [Reasons For Wall Bay Installation_Image],
        (SELECT CASE WHEN SUM(CASE WHEN SaleYear = @Prev THEN Qty ELSE 0 END) = 0 THEN 0
            ELSE ROUND((SUM(CASE WHEN SaleYear = @Cur THEN Qty ELSE 0 END) - SUM(CASE WHEN SaleYear = @Prev THEN Qty ELSE 0 END)) * 100.0 / SUM(CASE WHEN SaleYear = @Prev THEN Qty ELSE 0 END), 2) END
            FROM #WallBaySales WHERE SaleMonth <= @UpTo) AS [Gr%]'
    SET @m = 1
    WHILE @m <= 12
    BEGIN
        SET @Mon = SUBSTRING('JanFebMarAprMayJunJulAugSepOctNovDec', (@m - 1) * 3 + 1, 3)
        SET @sql = @sql + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Prev AND SaleMonth = ' + CONVERT(varchar(2), @m) + N') AS [' + @Mon + N' - ' + @p + N']'
        SET @m = @m + 1
    END
    SET @sql = @sql + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Prev) AS [Beam Sales - ' + @p + N']'
        + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Prev AND SaleMonth <= @UpTo) AS [Cum Sales(Month) - ' + @p + N']'
    SET @m = 1
    WHILE @m <= 12
    BEGIN
        SET @Mon = SUBSTRING('JanFebMarAprMayJunJulAugSepOctNovDec', (@m - 1) * 3 + 1, 3)
        SET @sql = @sql + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Cur AND SaleMonth = ' + CONVERT(varchar(2), @m) + N') AS [' + @Mon + N' - ' + @y + N']'
        SET @m = @m + 1
    END
    SET @sql = @sql + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Cur) AS [Beam Sales - ' + @y + N']'
        + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Cur AND SaleMonth <= @UpTo) AS [Cum Sales(Month) - ' + @y + N']'
        + N', ''Jan-'' + SUBSTRING(''JanFebMarAprMayJunJulAugSepOctNovDec'', (@UpTo - 1) * 3 + 1, 3) AS [CUM Period]'
        + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Prev AND SaleMonth <= @UpTo) AS [CUM ' + @p + N']'
        + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Cur AND SaleMonth <= @UpTo) AS [CUM ' + @y + N']'
    SET @m = 1
    WHILE @m <= 12
    BEGIN
        SET @Mon = SUBSTRING('JanFebMarAprMayJunJulAugSepOctNovDec', (@m - 1) * 3 + 1, 3)
        SET @sql = @sql + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Prev AND SaleMonth <= ' + CONVERT(varchar(2), @m) + N') AS [' + @Mon + N' CUM Sales ' + @p + N']'
            + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Cur AND SaleMonth <= ' + CONVERT(varchar(2), @m) + N') AS [' + @Mon + N' CUM Sales ' + @y + N']'
        SET @m = @m + 1
    END
    SET @sql = @sql + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Prev) AS [Total CUM Sales ' + @p + N']'
        + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Cur) AS [Total CUM Sales ' + @y + N']'
        + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Prev AND SaleMonth <= @UpTo) AS [Period CUM Sales ' + @p + N']'
        + N', (SELECT ISNULL(SUM(Qty), 0) FROM #WallBaySales WHERE SaleYear = @Cur AND SaleMonth <= @UpTo) AS [Period CUM Sales ' + @y + N']'
        + N' FROM PWallBay
        JOIN PCustomer ON PCustomer.CustomerId = PWallBay.CustomerId
        LEFT JOIN AssetMaster ON AssetMaster.Id = PWallBay.AssetId
        LEFT JOIN UserMaster ON UserMaster.Id = PCustomer.UserId
        LEFT JOIN AreaLevelMaster ON AreaLevelMaster.AreaId = PCustomer.AreaId
        WHERE PWallBay.CustomerId = @CustomerId AND PWallBay.AssetId = @AssetId'
    EXEC sp_executesql @sql, N'@Prev int, @Cur int, @UpTo int, @CustomerId varchar(15), @AssetId varchar(15)',
        @Prev, @Cur, @UpTo, @CustomerId, @AssetId
    DROP TABLE #WallBaySales
END
