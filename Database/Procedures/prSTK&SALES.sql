-- Distributors' stock position on @Date (the stock and sales report): for each distributor of @State among the user's,
-- region by region, the month's primary plan (DistributorPrimaryTarget of the financial year) and purchases from the company (CompanyPurchases),
-- its secondary plan (DistributorTarget of the financial year) and sales (Sales) from the month's first day to @Date,
-- the stock at the month's start and on @Date (purchases less sales), the stock norm in days (DistributorMaster), the
-- days of sales the stock covers, the achievement in per cent, the average daily sale and the stock the norm asks for.
-- A 'Total' row ends each region, a 'Grand Total' row the state. @Division limits the items to a division ('' all).
CREATE PROCEDURE [prSTK&SALES]
    @Date varchar(30),
    @UserId varchar(15),
    @Division varchar(15),
    @State varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime, @From datetime, @Days int, @First int, @FYStart int, @FY varchar(9)
    SET @To = CONVERT(datetime, @Date)
    SET @From = DATEADD(day, 1 - DAY(@To), @To)
    SET @Days = DAY(@To)
    SET @First = (SELECT CONVERT(int, Name) FROM Settings WHERE Id = 'FIRSTMONTH')
    SET @FYStart = CASE WHEN MONTH(@To) >= @First THEN YEAR(@To) ELSE YEAR(@To) - 1 END
    SET @FY = CONVERT(varchar(4), @FYStart) + '-' + CONVERT(varchar(4), @FYStart + 1)

    SELECT d.DistributorId, ISNULL(d.Region, '') AS Region, d.Distributor,
        ISNULL((SELECT SUM(t.Quantity) FROM DistributorPrimaryTarget t WHERE t.DistributorId = d.DistributorId AND t.Year = @FY AND t.Month = MONTH(@To)), 0) AS PPlan,
        ISNULL((SELECT SUM(c.PurchaseQuantity) FROM CompanyPurchases c INNER JOIN PItem i ON i.ItemId = c.ItemId WHERE c.DistributorId = d.DistributorId AND (@Division = '' OR i.DivisionId = @Division) AND c.VoucherDate >= @From AND c.VoucherDate < DATEADD(day, 1, @To)), 0) AS PAch,
        ISNULL((SELECT SUM(t.Quantity) FROM DistributorTarget t WHERE t.DistributorId = d.DistributorId AND t.Year = @FY AND t.Month = MONTH(@To)), 0) AS SPlan,
        ISNULL((SELECT SUM(s.SaleQuantity) FROM Sales s INNER JOIN PItem i ON i.ItemId = s.ItemId WHERE s.DistributorId = d.DistributorId AND (@Division = '' OR i.DivisionId = @Division) AND s.VoucherDate >= @From AND s.VoucherDate < DATEADD(day, 1, @To)), 0) AS SAch,
        ISNULL((SELECT SUM(c.PurchaseQuantity) FROM CompanyPurchases c INNER JOIN PItem i ON i.ItemId = c.ItemId WHERE c.DistributorId = d.DistributorId AND (@Division = '' OR i.DivisionId = @Division) AND c.VoucherDate < @From), 0)
        - ISNULL((SELECT SUM(s.SaleQuantity) FROM Sales s INNER JOIN PItem i ON i.ItemId = s.ItemId WHERE s.DistributorId = d.DistributorId AND (@Division = '' OR i.DivisionId = @Division) AND s.VoucherDate < @From), 0) AS Opening,
        ISNULL((SELECT TOP 1 CONVERT(int, m.StockNorm) FROM DistributorMaster m WHERE m.Id = d.DistributorId AND ISNUMERIC(m.StockNorm) = 1), 0) AS Norm
    INTO #Stk
    FROM PDistributor d
    WHERE d.StateId = @State AND d.DistributorId IN (SELECT DistributorId FROM fnGetDistributorsOfUser(@UserId))

    SELECT Region, Rnk, Distributor, PPlan, PAch, SPlan, SAch, Opening, Norm, NormStock INTO #Rows FROM (
        SELECT Region, 0 AS Rnk, Distributor, PPlan, PAch, SPlan, SAch, Opening, Norm, SAch * Norm / @Days AS NormStock FROM #Stk
        UNION ALL
        SELECT Region, 1, 'Total', SUM(PPlan), SUM(PAch), SUM(SPlan), SUM(SAch), SUM(Opening), NULL, SUM(SAch * Norm / @Days) FROM #Stk GROUP BY Region
        UNION ALL
        SELECT '', 2, 'Grand Total', SUM(PPlan), SUM(PAch), SUM(SPlan), SUM(SAch), SUM(Opening), NULL, SUM(SAch * Norm / @Days) FROM #Stk HAVING COUNT(*) > 0
    ) r

    SELECT Region AS REGION, Distributor AS DISTRIBUTOR,
        CONVERT(decimal(18,2), PPlan) AS [PRIMARY PLAN], CONVERT(decimal(18,2), PAch) AS [PRIMARY],
        CONVERT(decimal(18,2), SPlan) AS [SECONDARY PLAN], CONVERT(decimal(18,2), SAch) AS [SECONDARY],
        CONVERT(decimal(18,2), Opening) AS [OPENING STOCK], CONVERT(decimal(18,2), Opening + PAch - SAch) AS [CLOSING STOCK],
        Norm AS [STOCK NORMS],
        CONVERT(decimal(18,2), CASE WHEN SAch = 0 THEN 0 ELSE (Opening + PAch - SAch) * @Days / SAch END) AS [STOCK DAYS],
        CONVERT(decimal(18,2), CASE WHEN PPlan = 0 THEN 0 ELSE PAch * 100 / PPlan END) AS [ACH_PRIMARY],
        CONVERT(decimal(18,2), CASE WHEN SPlan = 0 THEN 0 ELSE SAch * 100 / SPlan END) AS [ACH_SECONDARY],
        CONVERT(decimal(18,2), SAch / @Days) AS [AVERAGE DAILY SALE],
        CONVERT(decimal(18,2), NormStock) AS [NORM STOCK]
    FROM #Rows
    ORDER BY CASE WHEN Rnk = 2 THEN 1 ELSE 0 END, Region, Rnk, Distributor
END
