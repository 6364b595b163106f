-- Year-to-date availability of brands at an executive's outlets: the outlets allocated to the executive or to the users
-- below it (CustomerDivisionSalesman.ParentIdList holds the user), narrowed by division (@Division, empty = all) and
-- customer class (@CustomerClass, PCustomer.CustomerClassId, empty = all). One row a brand (PItem.BrandId, @Brand, empty =
-- all brands of those divisions): SL, BRAND, then for each month of the financial year (from the FIRSTMONTH setting) up
-- to today's month the number of those outlets that bought the brand (Sales.SaleQuantity > 0), named 'Mon yyyy', the
-- outlets that bought it in the year so far (YTD) and that as a percentage of all the outlets (YTD %); a last row
-- GRANDTOTAL counts the outlets that bought any of the brands. @PreviousYear 'True' gives the same months a year before.
CREATE PROCEDURE prYTDAvailability
    @UserId varchar(15),
    @Division varchar(15) = '',
    @Brand varchar(15) = '',
    @CustomerClass varchar(15) = '',
    @PreviousYear varchar(5) = 'False'
AS
BEGIN
    SET NOCOUNT ON
    SET @Division = ISNULL(@Division, '')
    SET @Brand = ISNULL(@Brand, '')
    SET @CustomerClass = ISNULL(@CustomerClass, '')
    DECLARE @FirstMonth int = (SELECT CAST(Name AS int) FROM Settings WHERE Id = 'FIRSTMONTH')
    DECLARE @Today datetime = CAST(CONVERT(varchar(10), GETDATE(), 120) AS datetime)
    DECLARE @Year int = YEAR(@Today) - CASE WHEN MONTH(@Today) < @FirstMonth THEN 1 ELSE 0 END
    DECLARE @From datetime = CAST(CAST(@Year AS varchar(4)) + '-' + RIGHT('0' + CAST(@FirstMonth AS varchar(2)), 2) + '-01' AS datetime)
    DECLARE @To datetime = @Today
    IF @PreviousYear = 'True'
    BEGIN
        SET @From = DATEADD(year, -1, @From)
        SET @To = DATEADD(year, -1, @To)
    END

    SELECT DISTINCT c.CustomerId, c.DivisionId
    INTO #Outlets
    FROM CustomerDivisionSalesman c
    LEFT JOIN PCustomer p ON p.CustomerId = c.CustomerId
    WHERE CHARINDEX(@UserId, c.ParentIdList) > 0
      AND (@Division = '' OR c.DivisionId = @Division)
      AND (@CustomerClass = '' OR p.CustomerClassId = @CustomerClass)
    DECLARE @OutletCount int = (SELECT COUNT(DISTINCT CustomerId) FROM #Outlets)

    SELECT DISTINCT i.BrandId, i.Brand
    INTO #Brands
    FROM PItem i
    WHERE i.DivisionId IN (SELECT DivisionId FROM #Outlets)
      AND i.BrandId IS NOT NULL
      AND (@Brand = '' OR i.BrandId = @Brand)

    SELECT DISTINCT i.BrandId, s.CustomerId, CONVERT(varchar(6), s.VoucherDate, 112) AS Period
    INTO #Bought
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.SaleQuantity > 0
      AND s.VoucherDate >= @From AND s.VoucherDate < DATEADD(day, 1, @To)
      AND s.CustomerId IN (SELECT CustomerId FROM #Outlets)
      AND i.BrandId IN (SELECT BrandId FROM #Brands)

    DECLARE @Columns varchar(max) = '', @Names varchar(max) = '', @Totals varchar(max) = '', @Month datetime = @From, @Name varchar(20), @Period varchar(6)
    WHILE @Month <= @To
    BEGIN
        SET @Name = SUBSTRING(CONVERT(varchar(11), @Month, 106), 4, 8)
        SET @Period = CONVERT(varchar(6), @Month, 112)
        SET @Columns = @Columns + ', (SELECT COUNT(DISTINCT o.CustomerId) FROM #Bought o WHERE o.BrandId = b.BrandId AND o.Period = ''' + @Period + ''') AS [' + @Name + ']'
        SET @Names = @Names + ', [' + @Name + ']'
        SET @Totals = @Totals + ', (SELECT COUNT(DISTINCT o.CustomerId) FROM #Bought o WHERE o.Period = ''' + @Period + ''')'
        SET @Month = DATEADD(month, 1, @Month)
    END

    DECLARE @Sql nvarchar(max) = 'SELECT SL, BRAND' + @Names + ', YTD, [YTD %] FROM (
        SELECT 0 AS Ord, CAST(ROW_NUMBER() OVER (ORDER BY b.Brand) AS varchar(10)) AS SL, b.Brand AS BRAND' + @Columns + ',
            (SELECT COUNT(DISTINCT o.CustomerId) FROM #Bought o WHERE o.BrandId = b.BrandId) AS YTD,
            CASE WHEN @OutletCount = 0 THEN 0 ELSE CAST((SELECT COUNT(DISTINCT o.CustomerId) FROM #Bought o WHERE o.BrandId = b.BrandId) * 100.0 / @OutletCount AS decimal(18,2)) END AS [YTD %]
        FROM #Brands b
        UNION ALL
        SELECT 1, '''', ''GRANDTOTAL''' + @Totals + ',
            (SELECT COUNT(DISTINCT o.CustomerId) FROM #Bought o),
            CASE WHEN @OutletCount = 0 THEN 0 ELSE CAST((SELECT COUNT(DISTINCT o.CustomerId) FROM #Bought o) * 100.0 / @OutletCount AS decimal(18,2)) END
        ) r ORDER BY Ord, BRAND'
    EXEC sp_executesql @Sql, N'@OutletCount int', @OutletCount = @OutletCount

    DROP TABLE #Bought
    DROP TABLE #Brands
    DROP TABLE #Outlets
END
