-- A month's plan against its achievement for a salesman (and the users below him): the month (1-12) of a financial
-- year ('2024-2025'). Plan: his customers' party targets of the month (CustomerTarget of TargetType 3, the weekly
-- plan's); achievement: their sales (Sales) on the month's days (PDate), in the divisions allocated to him
-- (fnGetCustomersOfUser). The area (it or any area under it, AreaParentList), the division (of the brand's items),
-- customer class and brand narrow it; empty: all. Three tables: state by state (AreaLevelMaster.State of the customer's
-- area; OTHERS without one) and brand by brand, each with plan, achievement, their difference (+/-) and % achieved and
-- a last TOTAL row; then the month's sales by sale type: PLANNED (of a customer's planned brand), UNPLANNED, TOTAL.
CREATE PROCEDURE prMonthlyPlanAchive
    @UserId varchar(15),
    @AreaId varchar(15) = '',
    @DivisionId varchar(15) = '',
    @Month int,
    @Year varchar(9),
    @CustomerClassId varchar(15) = '',
    @BrandId varchar(15) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SELECT @From = MIN(Date), @To = DATEADD(day, 1, MAX(Date)) FROM PDate WHERE FYear = @Year AND Month = @Month

    SELECT c.CustomerId, ISNULL(NULLIF(a.State, ''), 'OTHERS') AS State
    INTO #PlanCust
    FROM PCustomer c
    LEFT JOIN AreaLevelMaster a ON a.AreaId = c.AreaId
    WHERE c.CustomerId IN (SELECT CustomerId FROM fnGetCustomersOnly(@UserId))
      AND (ISNULL(@CustomerClassId, '') = '' OR c.CustomerClassId = @CustomerClassId)
      AND (ISNULL(@AreaId, '') = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'))

    SELECT u.State, t.CustomerId, t.BrandId, CAST(ISNULL(t.Quantity, 0) AS numeric(18, 3)) AS PlanQty, CAST(0 AS numeric(18, 3)) AS AchQty
    INTO #PlanRows
    FROM CustomerTarget t
    INNER JOIN #PlanCust u ON u.CustomerId = t.CustomerId
    WHERE t.TargetType = 3 AND t.Year = @Year AND t.Month = @Month
      AND (ISNULL(@BrandId, '') = '' OR t.BrandId = @BrandId)
      AND (ISNULL(@DivisionId, '') = '' OR t.BrandId IN (SELECT BrandId FROM PItem WHERE DivisionId = @DivisionId))

    INSERT INTO #PlanRows (State, CustomerId, BrandId, PlanQty, AchQty)
    SELECT u.State, s.CustomerId, i.BrandId, 0, ISNULL(s.SaleQuantity, 0)
    FROM Sales s
    INNER JOIN #PlanCust u ON u.CustomerId = s.CustomerId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND EXISTS (SELECT 1 FROM fnGetCustomersOfUser(@UserId) d WHERE d.CustomerId = s.CustomerId AND d.DivisionId = i.DivisionId)
      AND (ISNULL(@BrandId, '') = '' OR i.BrandId = @BrandId)
      AND (ISNULL(@DivisionId, '') = '' OR i.DivisionId = @DivisionId)

    SELECT Name AS STATE, CAST(PlanQty AS numeric(18, 2)) AS [PLAN], CAST(AchQty AS numeric(18, 2)) AS ACHIEVEMENT,
           CAST(AchQty - PlanQty AS numeric(18, 2)) AS [+/-],
           CAST(CASE WHEN PlanQty = 0 THEN 0 ELSE ROUND(100.0 * AchQty / PlanQty, 2) END AS numeric(18, 2)) AS [ACH %]
    FROM (SELECT 0 AS Seq, State AS Name, SUM(PlanQty) AS PlanQty, SUM(AchQty) AS AchQty FROM #PlanRows GROUP BY State
          UNION ALL
          SELECT 1, 'TOTAL', SUM(PlanQty), SUM(AchQty) FROM #PlanRows HAVING COUNT(*) > 0) r
    ORDER BY Seq, Name

    SELECT Name AS BRAND, CAST(PlanQty AS numeric(18, 2)) AS [PLAN], CAST(AchQty AS numeric(18, 2)) AS ACHIEVEMENT,
           CAST(AchQty - PlanQty AS numeric(18, 2)) AS [+/-],
           CAST(CASE WHEN PlanQty = 0 THEN 0 ELSE ROUND(100.0 * AchQty / PlanQty, 2) END AS numeric(18, 2)) AS [ACH %]
    FROM (SELECT 0 AS Seq, ISNULL(b.Brand, p.BrandId) AS Name, SUM(p.PlanQty) AS PlanQty, SUM(p.AchQty) AS AchQty
          FROM #PlanRows p
          LEFT JOIN (SELECT BrandId, MAX(Brand) AS Brand FROM PItem GROUP BY BrandId) b ON b.BrandId = p.BrandId
          GROUP BY p.BrandId, b.Brand
          UNION ALL
          SELECT 1, 'TOTAL', SUM(PlanQty), SUM(AchQty) FROM #PlanRows HAVING COUNT(*) > 0) r
    ORDER BY Seq, Name

    SELECT SaleType AS [SALE TYPE], CAST(SUM(AchQty) AS numeric(18, 2)) AS ACHIEVEMENT
    FROM (SELECT CASE WHEN EXISTS (SELECT 1 FROM #PlanRows t WHERE t.CustomerId = p.CustomerId AND t.BrandId = p.BrandId AND t.PlanQty <> 0)
                      THEN 'PLANNED' ELSE 'UNPLANNED' END AS SaleType, p.AchQty
          FROM #PlanRows p WHERE p.AchQty <> 0) s
    GROUP BY SaleType
    UNION ALL
    SELECT 'TOTAL', CAST(SUM(AchQty) AS numeric(18, 2)) FROM #PlanRows HAVING COUNT(*) > 0
END
