-- The KPI tables of one outlet (@Customerid) that the wall bay report shows, from its sales (Sales) in the year
-- before this one and in this one, January to this month: 1) Effective Coverage: each year's months billed
-- and bills; 2) Volume Growth: both years' quantity and the growth; 3) Premium Contribution: this year's
-- quantity, that of premium items (PItem.Major 'Premium') and their share. The page prints the tables as
-- they come. @UserId: the user logged in.
CREATE PROCEDURE prOutletWiseKPIReport
    @UserId varchar(15),
    @Customerid varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Cur int, @UpTo int, @PrevQty numeric(18,3), @CurQty numeric(18,3), @PremQty numeric(18,3)
    SET @Cur = YEAR(GETDATE())
    SET @UpTo = MONTH(GETDATE())
    SELECT Sales.VoucherNumber, Sales.VoucherDate, Sales.SaleQuantity, PItem.Major
    INTO #OutletSales
    FROM Sales LEFT JOIN PItem ON PItem.ItemId = Sales.ItemId
    WHERE Sales.CustomerId = @Customerid AND YEAR(Sales.VoucherDate) IN (@Cur - 1, @Cur) AND MONTH(Sales.VoucherDate) <= @UpTo

    SELECT y.[Year], COUNT(DISTINCT MONTH(s.VoucherDate)) AS [Months Billed], COUNT(DISTINCT s.VoucherNumber) AS [Bills]
    FROM (SELECT @Cur - 1 AS [Year] UNION ALL SELECT @Cur) y
    LEFT JOIN #OutletSales s ON YEAR(s.VoucherDate) = y.[Year]
    GROUP BY y.[Year] ORDER BY y.[Year]

    SELECT @PrevQty = ISNULL(SUM(CASE WHEN YEAR(VoucherDate) = @Cur - 1 THEN SaleQuantity ELSE 0 END), 0),
        @CurQty = ISNULL(SUM(CASE WHEN YEAR(VoucherDate) = @Cur THEN SaleQuantity ELSE 0 END), 0),
        @PremQty = ISNULL(SUM(CASE WHEN YEAR(VoucherDate) = @Cur AND Major = 'Premium' THEN SaleQuantity ELSE 0 END), 0)
    FROM #OutletSales
    SELECT @PrevQty AS [Previous Year], @CurQty AS [Current Year],
        CASE WHEN @PrevQty = 0 THEN 0 ELSE ROUND((@CurQty - @PrevQty) * 100.0 / @PrevQty, 2) END AS [Growth %]

    SELECT @CurQty AS [Volume], @PremQty AS [Premium Volume],
        CASE WHEN @CurQty = 0 THEN 0 ELSE ROUND(@PremQty * 100.0 / @CurQty, 2) END AS [Contribution %]
    DROP TABLE #OutletSales
END
