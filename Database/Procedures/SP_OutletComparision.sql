-- 324's Growth Compare: each outlet's (customer's) sales (Sales.SaleQuantity) in a quarter of this year (@CFromDate to
-- @CToDate) against the same quarter a year before (@LFromDate to @LToDate), the dates as the page gives them
-- ('01-Apr-2026'); of the item @Item and the customer @Party, each 'All' for every one. A row an outlet (its user's
-- name), with its growth in percent (NULL where it sold nothing the year before).
CREATE PROCEDURE SP_OutletComparision
    @CFromDate varchar(20),
    @CToDate varchar(20),
    @LFromDate varchar(20),
    @LToDate varchar(20),
    @Item varchar(15),
    @Party varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @CFrom datetime = CONVERT(datetime, @CFromDate), @CTo datetime = DATEADD(day, 1, CONVERT(datetime, @CToDate))
    DECLARE @LFrom datetime = CONVERT(datetime, @LFromDate), @LTo datetime = DATEADD(day, 1, CONVERT(datetime, @LToDate))

    SELECT u.Name AS Outlet,
        SUM(CASE WHEN s.VoucherDate >= @LFrom AND s.VoucherDate < @LTo THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END) AS LastYear,
        SUM(CASE WHEN s.VoucherDate >= @CFrom AND s.VoucherDate < @CTo THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END) AS CurrentYear
    INTO #Cmp
    FROM Sales s
    INNER JOIN CustomerMaster c ON c.Id = s.CustomerId
    INNER JOIN UserMaster u ON u.Id = c.UserId
    WHERE (@Item = 'All' OR s.ItemId = @Item)
      AND (@Party = 'All' OR s.CustomerId = @Party)
      AND ((s.VoucherDate >= @LFrom AND s.VoucherDate < @LTo) OR (s.VoucherDate >= @CFrom AND s.VoucherDate < @CTo))
    GROUP BY u.Name

    SELECT Outlet, CAST(LastYear AS numeric(18, 2)) AS [Last Year], CAST(CurrentYear AS numeric(18, 2)) AS [Current Year],
        CASE WHEN LastYear = 0 THEN NULL ELSE CAST((CurrentYear - LastYear) * 100 / LastYear AS numeric(18, 2)) END AS [Growth %]
    FROM #Cmp
    ORDER BY Outlet
    DROP TABLE #Cmp
END
