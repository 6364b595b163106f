-- 170's Dashboard Stock And Sales: a financial year's (@Year, PDate's FYear) sales of the distributors the user sees
-- (DistributorDivisionVerification's), grouped by @GroupBy: Distributor, Brand, ItemGroup or CustomerSegment.
-- @ItemGroups and @DistributorIds are lists of ids ('1,2'; NULL: all), @DistributorType a distributor type id ('': all),
-- @Filter 'BRANDID=<id>' keeps one brand (no id: all). @UOM names the unit chosen (quantities are the items' own).
-- Three answers: each group's sales quantity (with @IncludeStock its distributors' latest closing stock in the year
-- as well); each group's share of the sales as name and y (the pie graph); the count of distributors that sold.
CREATE PROCEDURE pr_DashboardSnS
    @UserId varchar(15),
    @Year varchar(9),
    @UOM varchar(15) = NULL,
    @ItemGroups varchar(4000) = NULL,
    @GroupBy varchar(50),
    @Filter varchar(200) = '',
    @DistributorIds varchar(4000) = NULL,
    @DistributorType varchar(15) = '',
    @IncludeStock int = 1
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime = (SELECT MIN(Date) FROM PDate WHERE FYear = @Year)
    DECLARE @To datetime = (SELECT DATEADD(day, 1, MAX(Date)) FROM PDate WHERE FYear = @Year)
    DECLARE @BrandId varchar(15) = CASE WHEN ISNULL(@Filter, '') LIKE 'BRANDID=%' THEN SUBSTRING(@Filter, 9, 15) ELSE '' END

    SELECT d.DistributorId, d.Distributor INTO #Dist
    FROM PDistributor d
    WHERE d.DistributorId IN (SELECT DistributorId FROM DistributorDivisionVerification)
      AND (@DistributorIds IS NULL OR ',' + @DistributorIds + ',' LIKE '%,' + CAST(CAST(d.DistributorId AS int) AS varchar(15)) + ',%')
      AND (ISNULL(@DistributorType, '') = '' OR d.DistributorTypeId = @DistributorType)

    SELECT i.ItemId, i.Brand, i.ItemGroup INTO #Item
    FROM PItem i
    WHERE (@ItemGroups IS NULL OR ',' + @ItemGroups + ',' LIKE '%,' + CAST(CAST(i.ItemGroupId AS int) AS varchar(15)) + ',%')
      AND (@BrandId = '' OR i.BrandId = @BrandId)

    SELECT CASE @GroupBy WHEN 'Distributor' THEN d.Distributor WHEN 'Brand' THEN i.Brand WHEN 'ItemGroup' THEN i.ItemGroup
                ELSE ISNULL(c.CustomerSegment, '') END AS Name,
           s.DistributorId, s.ItemId, ISNULL(s.SaleQuantity, 0) AS Quantity
    INTO #Sold
    FROM Sales s
    INNER JOIN #Dist d ON d.DistributorId = s.DistributorId
    INNER JOIN #Item i ON i.ItemId = s.ItemId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To

    SELECT CASE @GroupBy WHEN 'Distributor' THEN d.Distributor WHEN 'Brand' THEN i.Brand ELSE i.ItemGroup END AS Name,
           ISNULL(cs.ClosingStock, 0) AS Stock
    INTO #Stock
    FROM ClosingStock cs
    INNER JOIN #Dist d ON d.DistributorId = cs.DistributorId
    INNER JOIN #Item i ON i.ItemId = cs.ItemId
    WHERE @IncludeStock = 1 AND cs.ClosingAsOnDate >= @From AND cs.ClosingAsOnDate < @To
      AND cs.ClosingAsOnDate = (SELECT MAX(c2.ClosingAsOnDate) FROM ClosingStock c2 WHERE c2.DistributorId = cs.DistributorId
                                AND c2.ItemId = cs.ItemId AND c2.ClosingAsOnDate >= @From AND c2.ClosingAsOnDate < @To)

    IF @IncludeStock = 1
        SELECT n.Name AS [Name], ISNULL((SELECT SUM(Quantity) FROM #Sold s WHERE s.Name = n.Name), 0) AS Sales,
               ISNULL((SELECT SUM(Stock) FROM #Stock k WHERE k.Name = n.Name), 0) AS Stock
        FROM (SELECT Name FROM #Sold UNION SELECT Name FROM #Stock) n
        ORDER BY n.Name
    ELSE
        SELECT Name, SUM(Quantity) AS Sales FROM #Sold GROUP BY Name ORDER BY Name

    SELECT Name AS name, SUM(Quantity) AS y FROM #Sold GROUP BY Name ORDER BY Name

    SELECT COUNT(DISTINCT DistributorId) AS Distributors FROM #Sold
END
