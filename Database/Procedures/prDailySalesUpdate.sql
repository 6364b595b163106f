-- Daily sales update (DailySalesUpdateReport): for each distributor under the areas of the user @LoginId
-- (UserAreaMapping), how its sales were updated from @FromDate to @ToDate: the days with sales, the invoices
-- (distinct voucher numbers) and the quantity sold. Distributors with no sales in the period are listed with zeros.
CREATE PROCEDURE prDailySalesUpdate
    @LoginId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT d.Distributor AS DISTRIBUTOR,
           COUNT(DISTINCT CONVERT(date, s.VoucherDate)) AS [DAYS UPDATED],
           COUNT(DISTINCT s.VoucherNumber) AS INVOICES,
           CAST(SUM(ISNULL(s.SaleQuantity, 0)) AS numeric(18, 2)) AS QUANTITY
    FROM PDistributor d
    LEFT JOIN Sales s ON s.DistributorId = d.DistributorId AND s.VoucherDate >= @From AND s.VoucherDate < @To
    WHERE d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping u
                       WHERE u.UserId = @LoginId AND a.AreaParentId LIKE '%' + u.UserAreaId + '%')
    GROUP BY d.DistributorId, d.Distributor
    ORDER BY d.Distributor
END
