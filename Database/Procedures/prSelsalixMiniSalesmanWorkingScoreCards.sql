-- The executive working score card of a salesman from @FromDate to @ToDate, on his customers (CustomerDivisionSalesman)
-- in the region (@StateId, AreaLevelMaster's RegionId), area (@CityId) and customer class (@CustomerClassId) chosen
-- (empty: all), and their bills (Sales). Three results: the attendance (each day he billed: outlets, bills,
-- quantity), the beat details (each area of his customers: outlets, outlets billed, bills) and the score card (working days
-- of the days, outlets billed of his outlets: achieved, out of, percentage). "{n}" before a column name orders it; the page drops it.
CREATE PROCEDURE prSelsalixMiniSalesmanWorkingScoreCards
    @SalesmanId varchar(15),
    @StateId varchar(15) = '',
    @CityId varchar(15) = '',
    @CustomerClassId varchar(15) = '',
    @FromDate datetime,
    @ToDate datetime
AS
BEGIN
    SET NOCOUNT ON

    SELECT DISTINCT c.CustomerId, ISNULL(a.Area, '') AS Area
    INTO #WscCustomers
    FROM CustomerDivisionSalesman s
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = c.AreaId
    WHERE s.UserId = @SalesmanId
      AND (ISNULL(@StateId, '') = '' OR a.RegionId = @StateId)
      AND (ISNULL(@CityId, '') = '' OR a.AreaId = @CityId)
      AND (ISNULL(@CustomerClassId, '') = '' OR c.CustomerClassId = @CustomerClassId)

    SELECT b.CustomerId, b.VoucherNumber, CONVERT(varchar(10), b.VoucherDate, 120) AS BillDate, ISNULL(b.SaleQuantity, 0) AS Quantity
    INTO #WscBills
    FROM Sales b
    INNER JOIN #WscCustomers c ON c.CustomerId = b.CustomerId
    WHERE b.VoucherDate >= @FromDate AND b.VoucherDate < DATEADD(day, 1, @ToDate)

    SELECT BillDate AS [{1}Date], DATENAME(weekday, BillDate) AS [{2}Day], COUNT(DISTINCT CustomerId) AS [{3}Outlets Billed],
           COUNT(DISTINCT VoucherNumber) AS [{4}Bills], SUM(Quantity) AS [{5}Quantity]
    FROM #WscBills
    GROUP BY BillDate
    ORDER BY BillDate

    SELECT c.Area AS [{1}Beat], COUNT(DISTINCT c.CustomerId) AS [{2}Outlets], COUNT(DISTINCT b.CustomerId) AS [{3}Outlets Billed],
           COUNT(DISTINCT b.VoucherNumber) AS [{4}Bills]
    FROM #WscCustomers c
    LEFT JOIN #WscBills b ON b.CustomerId = c.CustomerId
    GROUP BY c.Area
    ORDER BY c.Area

    DECLARE @Days int, @Worked int, @Universe int, @Billed int
    SET @Days = DATEDIFF(day, @FromDate, @ToDate) + 1
    SELECT @Worked = COUNT(DISTINCT BillDate), @Billed = COUNT(DISTINCT CustomerId) FROM #WscBills
    SELECT @Universe = COUNT(*) FROM #WscCustomers

    SELECT [{1}Parameter], [{2}Achieved], [{3}Out Of],
           CASE WHEN [{3}Out Of] > 0 THEN CAST(ROUND(100.0 * [{2}Achieved] / [{3}Out Of], 2) AS numeric(18, 2)) END AS [{4}Percentage]
    FROM (SELECT 1 AS Seq, 'Working Days' AS [{1}Parameter], @Worked AS [{2}Achieved], @Days AS [{3}Out Of]
          UNION ALL SELECT 2, 'Outlets Billed', @Billed, @Universe) p
    ORDER BY Seq

    DROP TABLE #WscBills
    DROP TABLE #WscCustomers
END
