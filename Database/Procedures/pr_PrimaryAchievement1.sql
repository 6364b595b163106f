-- pr_PrimaryAchievement's report in four result sets, one a view of it: 0 the plan, 1 the achievement,
-- 2 the achievement in per cent of the plan, 3 the last year's purchases; each for the month and up to it.
CREATE PROCEDURE pr_PrimaryAchievement1
    @Year varchar(4),
    @Month varchar(2)
AS
BEGIN
    SET NOCOUNT ON
    CREATE TABLE #r (Distributor varchar(200), Brand varchar(200), MonthPlan decimal(18,2), CumPlan decimal(18,2),
        MonthAch decimal(18,2), CumAch decimal(18,2), MonthPer decimal(18,2), CumPer decimal(18,2), MonthLY decimal(18,2), CumLY decimal(18,2))
    INSERT INTO #r EXEC pr_PrimaryAchievement @Year, @Month
    SELECT Distributor, Brand, MonthPlan AS [Plan For The Month], CumPlan AS [Plan Upto The Month] FROM #r ORDER BY Distributor, Brand
    SELECT Distributor, Brand, MonthAch AS [Achievement For The Month], CumAch AS [Achievement Upto The Month] FROM #r ORDER BY Distributor, Brand
    SELECT Distributor, Brand, MonthPer AS [% Achievement For The Month], CumPer AS [% Achievement Upto The Month] FROM #r ORDER BY Distributor, Brand
    SELECT Distributor, Brand, MonthLY AS [Last Year For The Month], CumLY AS [Last Year Upto The Month] FROM #r ORDER BY Distributor, Brand
    DROP TABLE #r
END
