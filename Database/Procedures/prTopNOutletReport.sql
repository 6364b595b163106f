-- 201's Top N Outlet Report: the @Top outlets (customers) with the most sales from @FromDate to @ToDate (both days,
-- 'dd-MMM-yyyy'), by value (quantity at PriceToStockiest) or by volume (@Selection 'VALUE' or 'VOLUME'), among the
-- outlets under the login's areas (UserAreaMapping, AreaParentList) and, where given ('' for all), of the region
-- (AreaLevelMaster.StateId), state (DistrictId) and TSM (in the outlet's salesmen's ParentIdList), counting the items
-- of the division, category (ItemSubGroupId) and brand. Columns as the page's Export_to_Excel_TopNOutlet reads them: the
-- first and last are not shown; the rank (GRANDTOTAL on the total row), the outlet's code and name and its distributor
-- (TOTAL on the total row), then the quantity and value.
CREATE PROCEDURE prTopNOutletReport
    @LoginId varchar(15),
    @DivisionId varchar(15),
    @Selection varchar(20),
    @RegionId varchar(15),
    @StateId varchar(15),
    @TsmId varchar(15),
    @CategoryId varchar(15),
    @BrandId varchar(15),
    @Top varchar(10),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @N int
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SET @N = CAST(@Top AS int)

    SELECT s.CustomerId, MAX(s.DistributorId) AS DistributorId,
           SUM(ISNULL(s.SaleQuantity, 0)) AS Quantity,
           CAST(SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS numeric(18, 2)) AS SaleValue
    INTO #Outlets
    FROM Sales s
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    LEFT JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = c.AreaId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND c.AreaId IN (SELECT p.AreaId FROM AreaParentList p INNER JOIN UserAreaMapping u ON p.AreaParentId LIKE '%' + u.UserAreaId + '%' WHERE u.UserId = @LoginId)
      AND (ISNULL(@DivisionId, '') = '' OR i.ItemTypeId = @DivisionId)
      AND (ISNULL(@RegionId, '') = '' OR a.StateId = @RegionId)
      AND (ISNULL(@StateId, '') = '' OR a.DistrictId = @StateId)
      AND (ISNULL(@TsmId, '') = '' OR EXISTS (SELECT 1 FROM CustomerDivisionSalesman cd WHERE cd.CustomerId = s.CustomerId AND CHARINDEX(@TsmId, cd.ParentIdList) > 0))
      AND (ISNULL(@CategoryId, '') = '' OR i.ItemSubGroupId = @CategoryId)
      AND (ISNULL(@BrandId, '') = '' OR i.BrandId = @BrandId)
    GROUP BY s.CustomerId

    SELECT TOP (@N) o.CustomerId, o.DistributorId, o.Quantity, o.SaleValue,
           ROW_NUMBER() OVER (ORDER BY CASE WHEN @Selection = 'VOLUME' THEN o.Quantity ELSE o.SaleValue END DESC, o.CustomerId) AS Rank
    INTO #Top
    FROM #Outlets o
    ORDER BY CASE WHEN @Selection = 'VOLUME' THEN o.Quantity ELSE o.SaleValue END DESC, o.CustomerId

    SELECT 1 AS RowType, CAST(t.Rank AS varchar(20)) AS [Rank], c.ERPCode AS [Outlet Code], c.Party AS [Outlet],
           d.Distributor AS [Distributor], t.Quantity AS [Quantity], t.SaleValue AS [Value], t.Rank AS SortOrder
    FROM #Top t
    INNER JOIN PCustomer c ON c.CustomerId = t.CustomerId
    LEFT JOIN PDistributor d ON d.DistributorId = t.DistributorId
    UNION ALL
    SELECT 2, 'GRANDTOTAL', '', '', 'TOTAL', ISNULL(SUM(Quantity), 0), ISNULL(SUM(SaleValue), 0), 999999
    FROM #Top
    ORDER BY SortOrder
END
