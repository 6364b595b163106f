-- 286's Executive Target Vs Achievement, its Distributor Performance tab: for the month chosen (@MonthYear, 'Mar-2026':
-- PDate's MonthYear after its '}'), each distributor of the area chosen (@AreaId and the areas under it; @DistributorId
-- empty takes every one): its target (TargetDetails of distributor-level targets in the month) against its sales in
-- the month, of the brand chosen, or of the own brands (PItem's Flag) when @OwnedBrands is 'True'.
CREATE PROCEDURE prDistributorPerformance
    @LoginId varchar(15),
    @MonthYear varchar(20),
    @OwnedBrands varchar(5),
    @BrandId varchar(15),
    @AreaId varchar(15),
    @DistributorId varchar(15)
AS
BEGIN
    DECLARE @From datetime, @To datetime
    SELECT @From = MIN(Date), @To = MAX(Date) FROM PDate WHERE SUBSTRING(MonthYear, CHARINDEX('}', MonthYear) + 1, 20) = @MonthYear
    SELECT d.Distributor,
           ISNULL((SELECT SUM(td.Target) FROM TargetDetails td INNER JOIN TargetMaster tm ON tm.Id = td.TargetMasterId
                   WHERE tm.DistributionLevel = 1 AND td.EntityId = d.DistributorId AND td.FromDate <= @To AND td.ToDate >= @From), 0) AS Target,
           ISNULL((SELECT SUM(s.SaleQuantity) FROM Sales s INNER JOIN PItem i ON i.ItemId = s.ItemId
                   WHERE s.DistributorId = d.DistributorId AND s.VoucherDate BETWEEN @From AND @To
                     AND (@BrandId = '' OR i.BrandId = @BrandId) AND (@OwnedBrands <> 'True' OR i.Flag = 1)), 0) AS Achievement
    FROM PDistributor d
    WHERE d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%')
      AND (@DistributorId = '' OR d.DistributorId = @DistributorId)
    ORDER BY d.Distributor
END
