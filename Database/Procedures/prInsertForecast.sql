-- 230's Distributor Item Contribution: a branch's planned quantity of a brand for a month (@MonthYear 'Mar-2026') spread
-- as plan rows (Forecast, PlanType 1) over the branch's distributors' items of that brand, each in proportion to its
-- sales over the twelve months before that month; evenly over the branch's distributors and the brand's items when
-- none sold. The brand's earlier plan of the branch for that month is replaced.
CREATE PROCEDURE prInsertForecast
    @BrandId varchar(15),
    @BranchId varchar(15),
    @MonthYear varchar(20),
    @Qty int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Month int, @Year int, @Start datetime, @Total decimal(18,3), @Count int
    SET @Month = (CHARINDEX(LEFT(@MonthYear, 3), 'JanFebMarAprMayJunJulAugSepOctNovDec') + 2) / 3
    SET @Year = CAST(RIGHT(@MonthYear, 4) AS int)
    SET @Start = CAST(CAST(@Year AS varchar(4)) + '-' + RIGHT('0' + CAST(@Month AS varchar(2)), 2) + '-01' AS datetime)

    DELETE FROM Forecast WHERE PlanType = 1 AND BrandId = @BrandId AND Month = @Month AND Year = @Year
        AND TargetId IN (SELECT DistributorId FROM PDistributor WHERE BranchId = @BranchId)

    SELECT s.DistributorId, s.ItemId, SUM(s.SaleQuantity) AS Qty
    INTO #Contribution
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE d.BranchId = @BranchId AND i.BrandId = @BrandId
      AND s.VoucherDate >= DATEADD(month, -12, @Start) AND s.VoucherDate < @Start
    GROUP BY s.DistributorId, s.ItemId
    HAVING SUM(s.SaleQuantity) > 0

    SELECT @Total = SUM(Qty) FROM #Contribution
    IF @Total IS NULL
    BEGIN
        INSERT INTO #Contribution (DistributorId, ItemId, Qty)
        SELECT d.DistributorId, i.ItemId, 1
        FROM PDistributor d, PItem i
        WHERE d.BranchId = @BranchId AND i.BrandId = @BrandId
        SELECT @Total = SUM(Qty) FROM #Contribution
    END

    INSERT INTO Forecast (PlanType, TargetId, BrandId, ItemId, Month, Year, Qty)
    SELECT 1, DistributorId, @BrandId, ItemId, @Month, @Year, ROUND(@Qty * Qty / @Total, 2)
    FROM #Contribution

    DROP TABLE #Contribution
END
