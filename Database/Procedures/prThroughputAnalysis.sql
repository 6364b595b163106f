-- 286's Executive Target Vs Achievement, its Throughput Analysis tab: for the month chosen (@MonthYear, 'Mar-2026':
-- PDate's MonthYear after its '}'), the sales of each distributor of the area chosen (@AreaId and the areas under
-- it) by the executive linked to it (DistributorDivisionSalesman; @ExecutiveId empty takes every one): the quantity,
-- the value, and the parties billed, of the brand chosen, or of the own brands (PItem's Flag) when @OwnedBrands is 'True'.
CREATE PROCEDURE prThroughputAnalysis
    @LoginId varchar(15),
    @MonthYear varchar(20),
    @OwnedBrands varchar(5),
    @BrandId varchar(15),
    @ExecutiveId varchar(15),
    @AreaId varchar(15)
AS
BEGIN
    DECLARE @From datetime, @To datetime
    SELECT @From = MIN(Date), @To = MAX(Date) FROM PDate WHERE SUBSTRING(MonthYear, CHARINDEX('}', MonthYear) + 1, 20) = @MonthYear
    SELECT u.Name AS Executive, d.Distributor,
           ISNULL(SUM(t.SaleQuantity), 0) AS Quantity, ISNULL(SUM(t.SaleQuantity * t.PriceToStockiest), 0) AS Value,
           COUNT(DISTINCT t.CustomerId) AS Parties
    FROM PDistributor d
    INNER JOIN (SELECT DISTINCT DistributorId, UserId FROM DistributorDivisionSalesman) dds ON dds.DistributorId = d.DistributorId
    INNER JOIN UserMaster u ON u.Id = dds.UserId
    LEFT JOIN (SELECT s.DistributorId, s.CustomerId, s.SaleQuantity, s.PriceToStockiest FROM Sales s INNER JOIN PItem i ON i.ItemId = s.ItemId
               WHERE s.VoucherDate BETWEEN @From AND @To AND (@BrandId = '' OR i.BrandId = @BrandId) AND (@OwnedBrands <> 'True' OR i.Flag = 1)) t
        ON t.DistributorId = d.DistributorId
    WHERE d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%')
      AND (@ExecutiveId = '' OR u.Id = @ExecutiveId)
    GROUP BY u.Name, d.Distributor
    ORDER BY u.Name, d.Distributor
END
