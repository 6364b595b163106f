-- The executive time sheet of a salesman from @FromDate to @ToDate: each day and outlet of his customers
-- (CustomerDivisionSalesman) billed that day (Sales), with the outlet's area, the times of the first and the last
-- bill (datetime's default text, 'Mar  4 2024  9:30AM', which the page's export keeps whole by its colon at 14), the
-- minutes between them and the bills. "{n}" before a column name orders it; the page drops it. The last
-- column (AllActivity, the day's activities at the outlet) is not shown: the Activity cell opens it.
-- @LoginId (the user asking) is not read.
CREATE PROCEDURE prSelsalixMiniSalesmanTimeSheet
    @LoginId varchar(15),
    @SalesmanId varchar(15),
    @FromDate datetime,
    @ToDate datetime
AS
BEGIN
    SET NOCOUNT ON

    SELECT CONVERT(varchar(11), d.VisitDate, 106) AS [{1}Date], DATENAME(weekday, d.VisitDate) AS [{2}Day],
           ISNULL(c.Party, '') AS [{3}Outlet], ISNULL(a.Area, ISNULL(c.Area, '')) AS [{4}Area],
           CONVERT(varchar(20), d.FirstBill) AS [{5}First Bill], CONVERT(varchar(20), d.LastBill) AS [{6}Last Bill],
           DATEDIFF(minute, d.FirstBill, d.LastBill) AS [{7}Minutes], d.Bills AS [{8}Bills],
           'Billed' AS Activity, 'Billed' AS AllActivity
    FROM (SELECT b.CustomerId, CONVERT(date, b.VoucherDate) AS VisitDate, MIN(b.VoucherDate) AS FirstBill,
                 MAX(b.VoucherDate) AS LastBill, COUNT(DISTINCT b.VoucherNumber) AS Bills
          FROM Sales b
          WHERE b.CustomerId IN (SELECT CustomerId FROM CustomerDivisionSalesman WHERE UserId = @SalesmanId)
            AND b.VoucherDate >= @FromDate AND b.VoucherDate < DATEADD(day, 1, @ToDate)
          GROUP BY b.CustomerId, CONVERT(date, b.VoucherDate)) d
    INNER JOIN PCustomer c ON c.CustomerId = d.CustomerId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = c.AreaId
    ORDER BY d.VisitDate, d.FirstBill
END
