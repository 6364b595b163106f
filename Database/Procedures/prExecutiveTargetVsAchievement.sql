-- 286's Executive Target Vs Achievement, its first tab: for the month chosen (@MonthYear, 'Mar-2026': PDate's MonthYear
-- after its '}'), each executive's target (TargetDetails of salesman-level targets, EntityId the user, in the month)
-- against the sales of the distributors he is linked to (DistributorDivisionSalesman) in that month, of the brand
-- chosen, or of the own brands (PItem's Flag) when @OwnedBrands is 'True'. @ExecutiveId empty takes every executive.
CREATE PROCEDURE prExecutiveTargetVsAchievement
    @LoginId varchar(15),
    @MonthYear varchar(20),
    @OwnedBrands varchar(5),
    @BrandId varchar(15),
    @ExecutiveId varchar(15)
AS
BEGIN
    DECLARE @From datetime, @To datetime
    SELECT @From = MIN(Date), @To = MAX(Date) FROM PDate WHERE SUBSTRING(MonthYear, CHARINDEX('}', MonthYear) + 1, 20) = @MonthYear
    SELECT u.Name AS Executive,
           ISNULL((SELECT SUM(td.Target) FROM TargetDetails td INNER JOIN TargetMaster tm ON tm.Id = td.TargetMasterId
                   WHERE tm.DistributionLevel = 2 AND td.EntityId = u.Id AND td.FromDate <= @To AND td.ToDate >= @From), 0) AS Target,
           ISNULL((SELECT SUM(s.SaleQuantity) FROM Sales s INNER JOIN PItem i ON i.ItemId = s.ItemId
                   WHERE s.DistributorId IN (SELECT DistributorId FROM DistributorDivisionSalesman WHERE UserId = u.Id)
                     AND s.VoucherDate BETWEEN @From AND @To
                     AND (@BrandId = '' OR i.BrandId = @BrandId) AND (@OwnedBrands <> 'True' OR i.Flag = 1)), 0) AS Achievement
    FROM UserMaster u
    WHERE (@ExecutiveId = '' OR u.Id = @ExecutiveId)
      AND (u.Id IN (SELECT UserId FROM DistributorDivisionSalesman)
           OR u.Id IN (SELECT td.EntityId FROM TargetDetails td INNER JOIN TargetMaster tm ON tm.Id = td.TargetMasterId WHERE tm.DistributionLevel = 2 AND td.FromDate <= @To AND td.ToDate >= @From))
    ORDER BY u.Name
END
