-- 213's Dashboard Customer Analysis, its Customer Segment Analysis (@GroupBy 'CUSTOMERSEGMENT': the customer's
-- PCustomer.CustomerSegment) and Product Line Analysis (@GroupBy 'ITEMGROUP': the item's PItem.ItemGroup; blank: OTHERS):
-- the sales (Sales.SaleQuantity) in the financial year @Year (PDate.FYear, '2024-2025') of the distributors chosen
-- (@DistributorIds, ids as numbers separated by commas; '' or ' ': every verified distributor (DistributorDivisionVerification)
-- the user may see, as the screen's list: its own for user type 3, those of DISTRIBUTORDIVISIONSALESMAN for 7 and 8), of the
-- brands (@BrandIds) and product lines (@ItemGroupIds) chosen ('': all), counted in the unit whose UOMKey is @UOMKey
-- (UOMMaster.ConvToBase 'PITEM.BPC': the item's BPC; otherwise the items' own units). @SubFilter: the callers pass ''.
-- Results: a row a segment (or product line) with its sales and share of the total, for the export; the same rows as
-- the pie's slices (name, y); the count of distributors whose sales they hold.
CREATE PROCEDURE pr_DashboardCustomerSegmentAnalysis
    @UserId varchar(15),
    @DistributorIds varchar(4000),
    @BrandIds varchar(4000),
    @GroupBy varchar(50),
    @SubFilter varchar(500),
    @Year varchar(10),
    @UOMKey varchar(50),
    @ItemGroupIds varchar(4000)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Conv varchar(50) = '1', @UserType varchar(10) = '', @Start datetime, @End datetime, @Total numeric(18, 3)
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE UOMKey = @UOMKey
    SELECT @UserType = ISNULL(CAST(Type AS varchar(10)), '') FROM UserMaster WHERE Id = @UserId
    SELECT @Start = MIN(Date), @End = MAX(Date) FROM PDate WHERE FYear = @Year
    DECLARE @Dists varchar(4000) = ',' + REPLACE(ISNULL(@DistributorIds, ''), ' ', '') + ','
    DECLARE @Brands varchar(4000) = ',' + REPLACE(ISNULL(@BrandIds, ''), ' ', '') + ','
    DECLARE @Groups varchar(4000) = ',' + REPLACE(ISNULL(@ItemGroupIds, ''), ' ', '') + ','

    SELECT DISTINCT d.DistributorId
    INTO #Dist
    FROM PDistributor d INNER JOIN DistributorDivisionVerification v ON v.DistributorId = d.DistributorId
    WHERE (@Dists = ',,' OR CHARINDEX(',' + CAST(CAST(d.DistributorId AS int) AS varchar(15)) + ',', @Dists) > 0)
      AND (@UserType <> '3' OR d.UserId = @UserId)
      AND (@UserType NOT IN ('7', '8') OR d.DistributorId IN (SELECT DistributorId FROM DISTRIBUTORDIVISIONSALESMAN WHERE UserId = @UserId))

    SELECT CASE WHEN UPPER(@GroupBy) = 'ITEMGROUP' THEN ISNULL(NULLIF(i.ItemGroup, ''), 'OTHERS')
                ELSE ISNULL(NULLIF(c.CustomerSegment, ''), 'OTHERS') END AS Name,
           s.DistributorId,
           ISNULL(s.SaleQuantity, 0) / CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND i.BPC > 0 THEN i.BPC ELSE 1 END AS Qty
    INTO #Rows
    FROM Sales s
    INNER JOIN #Dist x ON x.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.VoucherDate >= @Start AND s.VoucherDate < DATEADD(day, 1, @End)
      AND (@Brands = ',,' OR CHARINDEX(',' + CAST(CAST(i.BrandId AS int) AS varchar(15)) + ',', @Brands) > 0)
      AND (@Groups = ',,' OR CHARINDEX(',' + CAST(CAST(i.ItemGroupId AS int) AS varchar(15)) + ',', @Groups) > 0)

    SELECT @Total = SUM(Qty) FROM #Rows

    IF UPPER(@GroupBy) = 'ITEMGROUP'
        SELECT Name AS [Product Line], CAST(SUM(Qty) AS numeric(18, 2)) AS Sales,
               CAST(SUM(Qty) * 100.0 / NULLIF(@Total, 0) AS numeric(18, 2)) AS [Share %]
        FROM #Rows GROUP BY Name ORDER BY Name
    ELSE
        SELECT Name AS [Customer Segment], CAST(SUM(Qty) AS numeric(18, 2)) AS Sales,
               CAST(SUM(Qty) * 100.0 / NULLIF(@Total, 0) AS numeric(18, 2)) AS [Share %]
        FROM #Rows GROUP BY Name ORDER BY Name

    SELECT Name, CAST(SUM(Qty) AS numeric(18, 2)) AS y FROM #Rows GROUP BY Name ORDER BY Name

    SELECT COUNT(DISTINCT DistributorId) AS Distributors FROM #Rows
END
