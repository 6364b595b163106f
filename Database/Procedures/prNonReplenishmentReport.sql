-- Outlets not replenished between the dates: the outlets allocated (CustomerDivisionSalesman) to the login's
-- users, or to the one executive asked for, in the area asked for (or below it), that have no sale in the
-- period. @OutletOption 'Previous' keeps only those billed before the period (outlets that stopped buying).
CREATE PROCEDURE prNonReplenishmentReport
    @LoginId varchar(15),
    @ExecutiveId varchar(15),
    @AreaId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @OutletOption varchar(20)
AS
BEGIN
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT u.Name AS Executive, c.CustomerId AS [Outlet Code], c.Party AS Outlet, c.Area,
           CONVERT(varchar(11), MAX(s.VoucherDate), 106) AS [Last Bill Date],
           DATEDIFF(day, MAX(s.VoucherDate), CONVERT(datetime, @ToDate)) AS [Days Since Last Bill]
    FROM CustomerDivisionSalesman cds
    INNER JOIN fnGetUserChildren(@LoginId) au ON au.UserCode = cds.UserId
    INNER JOIN PCustomer c ON c.CustomerId = cds.CustomerId
    LEFT JOIN PUSER u ON u.UserId = cds.UserId
    LEFT JOIN Sales s ON s.CustomerId = c.CustomerId AND s.VoucherDate < @From
    WHERE (@ExecutiveId = '' OR cds.UserId = @ExecutiveId)
      AND (@AreaId = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'))
      AND NOT EXISTS (SELECT 1 FROM Sales r WHERE r.CustomerId = c.CustomerId AND r.VoucherDate >= @From AND r.VoucherDate < @To)
    GROUP BY u.Name, c.CustomerId, c.Party, c.Area
    HAVING @OutletOption <> 'Previous' OR MAX(s.VoucherDate) IS NOT NULL
    ORDER BY u.Name, c.Party
END
