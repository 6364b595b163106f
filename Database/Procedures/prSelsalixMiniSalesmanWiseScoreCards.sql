-- The executive WOD (width of distribution) score card of salesman @UserId from @PassFromDate to @PassToDate, on his
-- customers (CustomerDivisionSalesman) in the region (@AreaAtLevel2Id, AreaLevelMaster's RegionId), area
-- (@AreaAtLevel4Id) and customer class (@CustomerClassId) chosen (empty: all), and their bills (Sales). Two results:
-- each brand (PItem.Brand) his outlets bought, with its outlets billed, bills, quantity and weightage (outlets billed of
-- his outlets, %); and one row: the total weightage (outlets billed for any brand of his outlets, %) and the universe
-- (his outlets). "{n}" before a column name orders it; the page drops it.
CREATE PROCEDURE prSelsalixMiniSalesmanWiseScoreCards
    @UserId varchar(15),
    @AreaAtLevel2Id varchar(15) = '',
    @AreaAtLevel4Id varchar(15) = '',
    @CustomerClassId varchar(15) = '',
    @PassFromDate datetime,
    @PassToDate datetime
AS
BEGIN
    SET NOCOUNT ON

    SELECT DISTINCT c.CustomerId
    INTO #WodCustomers
    FROM CustomerDivisionSalesman s
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = c.AreaId
    WHERE s.UserId = @UserId
      AND (ISNULL(@AreaAtLevel2Id, '') = '' OR a.RegionId = @AreaAtLevel2Id)
      AND (ISNULL(@AreaAtLevel4Id, '') = '' OR a.AreaId = @AreaAtLevel4Id)
      AND (ISNULL(@CustomerClassId, '') = '' OR c.CustomerClassId = @CustomerClassId)

    SELECT b.CustomerId, b.VoucherNumber, ISNULL(b.SaleQuantity, 0) AS Quantity, ISNULL(i.Brand, '') AS Brand
    INTO #WodBills
    FROM Sales b
    INNER JOIN #WodCustomers c ON c.CustomerId = b.CustomerId
    LEFT JOIN PItem i ON i.ItemId = b.ItemId
    WHERE b.VoucherDate >= @PassFromDate AND b.VoucherDate < DATEADD(day, 1, @PassToDate)

    DECLARE @Universe int, @Billed int
    SELECT @Universe = COUNT(*) FROM #WodCustomers
    SELECT @Billed = COUNT(DISTINCT CustomerId) FROM #WodBills

    SELECT Brand AS [{1}Brand], COUNT(DISTINCT CustomerId) AS [{2}Outlets Billed], COUNT(DISTINCT VoucherNumber) AS [{3}Bills],
           SUM(Quantity) AS [{4}Quantity], CAST(ROUND(100.0 * COUNT(DISTINCT CustomerId) / @Universe, 2) AS numeric(18, 2)) AS [{5}Weightage %]
    FROM #WodBills
    GROUP BY Brand
    ORDER BY Brand

    SELECT CASE WHEN @Universe > 0 THEN CAST(ROUND(100.0 * @Billed / @Universe, 2) AS numeric(18, 2)) ELSE 0 END AS TotalWeightage,
           @Universe AS Universe

    DROP TABLE #WodBills
    DROP TABLE #WodCustomers
END
