-- Secondary sale comparison (SecondarySaleComparision): for each distributor under the areas of the user @LoginId
-- (UserAreaMapping), what it bought from the company (CompanyPurchases: primary) and what it sold to its outlets
-- (Sales: secondary) in the @NoOfDays days (the stock norm) up to @ToDate, and the difference. A row a state
-- (AreaLevelMaster.State of the distributor's area: 'STATE : ' and its name, with its distributors' totals) and under
-- it its distributors ('- ' and the name), which the page shows when the state is opened.
CREATE PROCEDURE prPrimaryVsSecondaryCompare
    @LoginId varchar(15),
    @ToDate varchar(30),
    @NoOfDays varchar(10)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SET @From = DATEADD(day, -CONVERT(int, @NoOfDays), @To)

    SELECT ISNULL(NULLIF(a.State, ''), 'OTHERS') AS State, d.Distributor,
           ISNULL((SELECT SUM(c.PurchaseQuantity) FROM CompanyPurchases c WHERE c.DistributorId = d.DistributorId AND c.VoucherDate >= @From AND c.VoucherDate < @To), 0) AS Pri,
           ISNULL((SELECT SUM(s.SaleQuantity) FROM Sales s WHERE s.DistributorId = d.DistributorId AND s.VoucherDate >= @From AND s.VoucherDate < @To), 0) AS Sec
    INTO #Cmp
    FROM PDistributor d
    LEFT JOIN AreaLevelMaster a ON a.AreaId = d.AreaId
    WHERE d.AreaId IN (SELECT p.AreaId FROM AreaParentList p, UserAreaMapping u
                       WHERE u.UserId = @LoginId AND p.AreaParentId LIKE '%' + u.UserAreaId + '%')

    SELECT State, 0 AS Lvl, 'STATE : ' + State AS Name, SUM(Pri) AS Pri, SUM(Sec) AS Sec INTO #Rows FROM #Cmp GROUP BY State
    INSERT INTO #Rows (State, Lvl, Name, Pri, Sec) SELECT State, 1, '- ' + Distributor, Pri, Sec FROM #Cmp

    SELECT ROW_NUMBER() OVER (ORDER BY State, Lvl, Name) AS SRNO, Name AS NAME,
           CAST(Pri AS numeric(18, 2)) AS [PRIMARY], CAST(Sec AS numeric(18, 2)) AS SECONDARY,
           CAST(Pri - Sec AS numeric(18, 2)) AS DIFFERENCE
    FROM #Rows
    ORDER BY State, Lvl, Name
    DROP TABLE #Rows
    DROP TABLE #Cmp
END
