-- 213's Dashboard Customer Analysis, its Top Customers (@Report '1') and Current vs Last Year (@Report '0') reports: the
-- sales (Sales.SaleQuantity) of each customer (PCustomer.Party) of the distributors chosen (@DistributorIds, ids as
-- numbers separated by commas; '' or ' ': every verified distributor the user may see, as the screen's list) and of the
-- product lines chosen (@ItemGroupIds; '' or ' ': all), counted in the unit whose UOMKey is @UOMKey (as
-- pr_DashboardCustomerSegmentAnalysis), from the start of the current financial year (PDate.FYear of today) to today,
-- and for '0' the same days a year before. '1': the @TopCount customers of most sales (customer, distributor, sales),
-- the count of their distributors, then every customer with its sales and share of the total (the export). '0': the
-- @TopCount customers of most sales this year, with last year's and the growth, then the count of their distributors.
CREATE PROCEDURE pr_DashboardCustomerAnalysis
    @UserId varchar(15),
    @DistributorIds varchar(4000),
    @TopCount varchar(10),
    @Report varchar(1),
    @UOMKey varchar(50),
    @ItemGroupIds varchar(4000)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Conv varchar(50) = '1', @UserType varchar(10) = '', @FYear varchar(9), @Start datetime, @Today datetime, @Top int, @Total numeric(18, 3)
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE UOMKey = @UOMKey
    SELECT @UserType = ISNULL(CAST(Type AS varchar(10)), '') FROM UserMaster WHERE Id = @UserId
    SET @Today = CONVERT(datetime, CONVERT(varchar(8), GETDATE(), 112))
    SELECT @FYear = FYear FROM PDate WHERE Date = @Today
    SELECT @Start = MIN(Date) FROM PDate WHERE FYear = @FYear
    SET @Top = CASE WHEN ISNUMERIC(LTRIM(RTRIM(ISNULL(@TopCount, '')))) = 1 THEN CAST(LTRIM(RTRIM(@TopCount)) AS int) ELSE 10 END
    DECLARE @Dists varchar(4000) = ',' + REPLACE(ISNULL(@DistributorIds, ''), ' ', '') + ','
    DECLARE @Groups varchar(4000) = ',' + REPLACE(ISNULL(@ItemGroupIds, ''), ' ', '') + ','

    SELECT DISTINCT d.DistributorId, d.Distributor
    INTO #Dist
    FROM PDistributor d INNER JOIN DistributorDivisionVerification v ON v.DistributorId = d.DistributorId
    WHERE (@Dists = ',,' OR CHARINDEX(',' + CAST(CAST(d.DistributorId AS int) AS varchar(15)) + ',', @Dists) > 0)
      AND (@UserType <> '3' OR d.UserId = @UserId)
      AND (@UserType NOT IN ('7', '8') OR d.DistributorId IN (SELECT DistributorId FROM DISTRIBUTORDIVISIONSALESMAN WHERE UserId = @UserId))

    SELECT s.CustomerId, MAX(ISNULL(c.Party, s.CustomerId)) AS Customer, MAX(x.Distributor) AS Distributor, COUNT(DISTINCT s.DistributorId) AS Dists,
           SUM(CASE WHEN s.VoucherDate >= @Start THEN ISNULL(s.SaleQuantity, 0) / CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND i.BPC > 0 THEN i.BPC ELSE 1 END ELSE 0 END) AS CY,
           SUM(CASE WHEN s.VoucherDate < DATEADD(year, -1, DATEADD(day, 1, @Today)) THEN ISNULL(s.SaleQuantity, 0) / CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND i.BPC > 0 THEN i.BPC ELSE 1 END ELSE 0 END) AS LY
    INTO #Rows
    FROM Sales s
    INNER JOIN #Dist x ON x.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE ((s.VoucherDate >= @Start AND s.VoucherDate < DATEADD(day, 1, @Today))
           OR (@Report = '0' AND s.VoucherDate >= DATEADD(year, -1, @Start) AND s.VoucherDate < DATEADD(year, -1, DATEADD(day, 1, @Today))))
      AND (@Groups = ',,' OR CHARINDEX(',' + CAST(CAST(i.ItemGroupId AS int) AS varchar(15)) + ',', @Groups) > 0)
    GROUP BY s.CustomerId

    SELECT TOP (@Top) CustomerId, Customer, Distributor, CY, LY INTO #Top FROM #Rows WHERE CY > 0 ORDER BY CY DESC, Customer

    IF @Report = '1'
    BEGIN
        SELECT Customer, Distributor, CAST(CY AS numeric(18, 2)) AS Sales FROM #Top ORDER BY CY DESC, Customer
        SELECT COUNT(DISTINCT s.DistributorId) AS Distributors FROM Sales s INNER JOIN #Dist x ON x.DistributorId = s.DistributorId
        WHERE s.CustomerId IN (SELECT CustomerId FROM #Top) AND s.VoucherDate >= @Start AND s.VoucherDate < DATEADD(day, 1, @Today)
        SELECT @Total = SUM(CY) FROM #Rows
        SELECT Customer, Distributor, CAST(CY AS numeric(18, 2)) AS Sales, CAST(CY * 100.0 / NULLIF(@Total, 0) AS numeric(18, 2)) AS [Share %]
        FROM #Rows WHERE CY > 0 ORDER BY CY DESC, Customer
    END
    ELSE
    BEGIN
        SELECT Customer, Distributor, CAST(LY AS numeric(18, 2)) AS [Last Year], CAST(CY AS numeric(18, 2)) AS [Current Year],
               CAST((CY - LY) * 100.0 / NULLIF(LY, 0) AS numeric(18, 2)) AS [Growth %]
        FROM #Top ORDER BY CY DESC, Customer
        SELECT COUNT(DISTINCT s.DistributorId) AS Distributors FROM Sales s INNER JOIN #Dist x ON x.DistributorId = s.DistributorId
        WHERE s.CustomerId IN (SELECT CustomerId FROM #Top) AND s.VoucherDate >= @Start AND s.VoucherDate < DATEADD(day, 1, @Today)
    END
END
