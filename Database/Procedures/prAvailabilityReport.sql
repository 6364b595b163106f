-- 221's Availability Report: the active outlets of the user @LoginId (fnGetCustomersOnly) in the area @AreaId (any
-- AreaParentList row of the outlet's area whose AreaParentId holds it, as the page counts them) of the licence types in
-- @LicenseType (a list of quoted ids, 'L1','L2'; empty = all). One row an item those outlets bought (Sales.SaleQuantity > 0)
-- in the financial year so far (from the FIRSTMONTH setting), ITEM, then for each month up to today's, named MON_yyyy:
-- AVAL_ the outlets that bought it that month, AVG_SALE_ their average quantity, YTM_AVAILABLE_ the outlets that bought
-- it from the year's start to that month's end and YTM_AVG_SALE_ their average quantity; the names the page's export
-- (Export_Master_ExcelAvailability) heads in groups of four.
CREATE PROCEDURE prAvailabilityReport
    @LoginId varchar(15),
    @AreaId varchar(15),
    @LicenseType varchar(max)
AS
BEGIN
    SET NOCOUNT ON
    SET @LicenseType = ISNULL(@LicenseType, '')
    DECLARE @FirstMonth int = (SELECT CAST(Name AS int) FROM Settings WHERE Id = 'FIRSTMONTH')
    DECLARE @Today datetime = CAST(CONVERT(varchar(10), GETDATE(), 120) AS datetime)
    DECLARE @Year int = YEAR(@Today) - CASE WHEN MONTH(@Today) < @FirstMonth THEN 1 ELSE 0 END
    DECLARE @From datetime = CAST(CAST(@Year AS varchar(4)) + '-' + RIGHT('0' + CAST(@FirstMonth AS varchar(2)), 2) + '-01' AS datetime)

    SELECT DISTINCT p.CustomerId
    INTO #Outlets
    FROM PCustomer p
    INNER JOIN AreaParentList a ON a.AreaId = p.AreaId
    WHERE p.CustomerId IN (SELECT CustomerId FROM fnGetCustomersOnly(@LoginId))
      AND p.IsActive = 1
      AND a.AreaParentId LIKE '%' + @AreaId + '%'
      AND (@LicenseType = '' OR CHARINDEX('''' + p.LicenceTypeId + '''', @LicenseType) > 0)

    SELECT s.ItemId, s.CustomerId, CONVERT(varchar(6), s.VoucherDate, 112) AS Period, s.SaleQuantity
    INTO #Bought
    FROM Sales s
    WHERE s.SaleQuantity > 0
      AND s.VoucherDate >= @From AND s.VoucherDate < DATEADD(day, 1, @Today)
      AND s.CustomerId IN (SELECT CustomerId FROM #Outlets)

    DECLARE @Columns varchar(max) = '', @Month datetime = @From, @Name varchar(20), @Period varchar(6)
    WHILE @Month <= @Today
    BEGIN
        SET @Name = UPPER(LEFT(DATENAME(month, @Month), 3)) + '_' + CAST(YEAR(@Month) AS varchar(4))
        SET @Period = CONVERT(varchar(6), @Month, 112)
        SET @Columns = @Columns
            + ', (SELECT COUNT(DISTINCT o.CustomerId) FROM #Bought o WHERE o.ItemId = i.ItemId AND o.Period = ''' + @Period + ''') AS [AVAL_' + @Name + ']'
            + ', (SELECT CAST(SUM(o.SaleQuantity) / COUNT(DISTINCT o.CustomerId) AS decimal(18,2)) FROM #Bought o WHERE o.ItemId = i.ItemId AND o.Period = ''' + @Period + ''') AS [AVG_SALE_' + @Name + ']'
            + ', (SELECT COUNT(DISTINCT o.CustomerId) FROM #Bought o WHERE o.ItemId = i.ItemId AND o.Period <= ''' + @Period + ''') AS [YTM_AVAILABLE_' + @Name + ']'
            + ', (SELECT CAST(SUM(o.SaleQuantity) / COUNT(DISTINCT o.CustomerId) AS decimal(18,2)) FROM #Bought o WHERE o.ItemId = i.ItemId AND o.Period <= ''' + @Period + ''') AS [YTM_AVG_SALE_' + @Name + ']'
        SET @Month = DATEADD(month, 1, @Month)
    END

    DECLARE @Sql nvarchar(max) = 'SELECT i.Item AS ITEM' + @Columns + ' FROM PItem i WHERE i.ItemId IN (SELECT ItemId FROM #Bought) ORDER BY i.Item'
    EXEC sp_executesql @Sql

    DROP TABLE #Bought
    DROP TABLE #Outlets
END
