-- Installed Outlet Sales Growth (DashboardInstalledOutletSalesGrowth.aspx): the outlets with a wall bay installed
-- (PWallBay, installed before the month ends) and their sales (Sales.SaleQuantity) in the month @Month ('Dec',
-- PDate.MonthName) of @Year, one row a wall bay description (@WallbayDesc one of them; '' for all). @Tab 1 Effective
-- Coverage: the installed outlets, those billed in the month, their bills and the billed share; 2 Premium
-- Contribution: the quantity, that of premium items (PItem.Major 'Premium') and their share; 3 Volume Growth: the
-- quantity of the month @MonthOrder months before (1: the month before, 12: the same month a year before), the
-- month's and the growth. The KPIs are those that 019's wall bay report shows for one outlet. @LoginId: the user.
CREATE PROCEDURE prDashboardInstalledOutletSalesGrowth
    @LoginId varchar(50),
    @Tab varchar(1),
    @Month varchar(3),
    @Year varchar(4),
    @MonthOrder varchar(5) = '',
    @WallbayDesc varchar(1000) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @Back int, @PrevFrom datetime, @PrevTo datetime
    SELECT @From = MIN(Date) FROM PDate WHERE MonthName = @Month AND Year = CAST(@Year AS int)
    SET @To = DATEADD(month, 1, @From)
    SET @Back = CASE WHEN ISNULL(@MonthOrder, '') = '' THEN 12 ELSE CAST(@MonthOrder AS int) END
    SET @PrevFrom = DATEADD(month, -@Back, @From)
    SET @PrevTo = DATEADD(month, 1, @PrevFrom)

    SELECT w.CustomerId, MAX(ISNULL(w.WallBayDescription, '')) AS WallBayDescription
    INTO #Installed
    FROM PWallBay w
    WHERE w.AssetAllocatedFromDate < @To AND w.CustomerId IS NOT NULL
      AND (@WallbayDesc = '' OR w.WallBayDescription = @WallbayDesc)
    GROUP BY w.CustomerId

    SELECT n.WallBayDescription, n.CustomerId, s.VoucherNumber, s.VoucherDate, ISNULL(s.SaleQuantity, 0) AS SaleQuantity, p.Major
    INTO #Sales
    FROM #Installed n
    JOIN Sales s ON s.CustomerId = n.CustomerId
    LEFT JOIN PItem p ON p.ItemId = s.ItemId
    WHERE (s.VoucherDate >= @From AND s.VoucherDate < @To) OR (s.VoucherDate >= @PrevFrom AND s.VoucherDate < @PrevTo)

    IF @Tab = '1'
        SELECT n.WallBayDescription AS [Wall Bay Description], COUNT(DISTINCT n.CustomerId) AS [Installed Outlets],
               COUNT(DISTINCT s.CustomerId) AS [Billed Outlets], COUNT(DISTINCT s.VoucherNumber) AS [Bills],
               CAST(ROUND(COUNT(DISTINCT s.CustomerId) * 100.0 / COUNT(DISTINCT n.CustomerId), 2) AS numeric(18, 2)) AS [Effective Coverage %]
        FROM #Installed n
        LEFT JOIN #Sales s ON s.CustomerId = n.CustomerId AND s.VoucherDate >= @From AND s.VoucherDate < @To
        GROUP BY n.WallBayDescription ORDER BY n.WallBayDescription
    ELSE IF @Tab = '2'
        SELECT r.WallBayDescription AS [Wall Bay Description], r.Volume AS [Volume], r.Premium AS [Premium Volume],
               CASE WHEN r.Volume = 0 THEN 0 ELSE CAST(ROUND(r.Premium * 100.0 / r.Volume, 2) AS numeric(18, 2)) END AS [Contribution %]
        FROM (SELECT WallBayDescription, CAST(SUM(SaleQuantity) AS numeric(18, 3)) AS Volume,
                     CAST(SUM(CASE WHEN Major = 'Premium' THEN SaleQuantity ELSE 0 END) AS numeric(18, 3)) AS Premium
              FROM #Sales WHERE VoucherDate >= @From AND VoucherDate < @To
              GROUP BY WallBayDescription) r
        ORDER BY r.WallBayDescription
    ELSE
        SELECT r.WallBayDescription AS [Wall Bay Description], r.Prev AS [Previous Volume], r.Curr AS [Current Volume],
               CASE WHEN r.Prev = 0 THEN 0 ELSE CAST(ROUND((r.Curr - r.Prev) * 100.0 / r.Prev, 2) AS numeric(18, 2)) END AS [Growth %]
        FROM (SELECT WallBayDescription,
                     CAST(SUM(CASE WHEN VoucherDate >= @PrevFrom AND VoucherDate < @PrevTo THEN SaleQuantity ELSE 0 END) AS numeric(18, 3)) AS Prev,
                     CAST(SUM(CASE WHEN VoucherDate >= @From AND VoucherDate < @To THEN SaleQuantity ELSE 0 END) AS numeric(18, 3)) AS Curr
              FROM #Sales GROUP BY WallBayDescription) r
        ORDER BY r.WallBayDescription
    DROP TABLE #Installed
    DROP TABLE #Sales
END
