-- 258's Target Vs Achievement KPI Report: the target @TargetId (TargetMaster, its figures in TargetDetails) against
-- the sales of each entity it is of (TargetOf 1: a distributor, Sales.DistributorId; 2: a salesman, the sales to his
-- customers in CustomerDivisionSalesman; 3: a party, Sales.CustomerId), period by period (a TargetDetails row's FromDate
-- to ToDate), with the entity's retail KPIs over the target's whole period. Rows: the entity's code (ERPCode, else its
-- id), its name (a column named by its report control, DISTRIBUTOR, SALESMAN or PARTY, that the page renames to the
-- control's name) and the target's unit (UOM). @RowCol 0: for each period (named by its first month, 'Mon-yyyy') three
-- columns "Mon-yyyy: (TARGET)", "(ACHIEVEMENT)" and "(ACH%)" (achievement over target, in per cent), then the KPIs, three
-- columns each: Active Outlets (the entity's outlets, those billed, and their share), Bill Productivity (the bills, a
-- bill being a Sales.VoucherNumber, the outlets billed, the bills an outlet) and LPPC (TLSD) (the lines, a line being
-- an item on a bill, the bills, and the lines a bill). @RowCol 1: a row a figure (DETAILS: TARGET, ACHIEVEMENT, ACH%),
-- a column a period. @LoginId and @AreaId are taken as the page sends them: the target is chosen by its id.
CREATE PROCEDURE prTargetVsAchivement_RetailKPI
    @LoginId varchar(15),
    @AreaId varchar(15),
    @TargetId varchar(15),
    @RowCol varchar(5)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Of int, @Ctl varchar(20), @Uom varchar(100), @From datetime, @To datetime, @Cols nvarchar(max), @sql nvarchar(max)
    SELECT @Of = m.TargetOf, @Uom = ISNULL(u.UOMDescription, '') FROM TargetMaster m LEFT JOIN UOMMaster u ON u.Id = m.UOM WHERE m.Id = @TargetId
    SET @Ctl = CASE @Of WHEN 1 THEN 'DISTRIBUTOR' WHEN 2 THEN 'SALESMAN' ELSE 'PARTY' END
    SELECT @From = MIN(FromDate), @To = MAX(ToDate) FROM TargetDetails WHERE TargetMasterId = @TargetId

    -- Each sale of an entity of the target: its entity, day, customer, bill, item and quantity.
    CREATE TABLE #S (EntityId varchar(15), Day datetime, CustomerId varchar(15), VoucherNumber varchar(50), ItemId varchar(15), Qty numeric(18, 3))
    INSERT INTO #S
    SELECT e.EntityId, s.VoucherDate, s.CustomerId, s.VoucherNumber, s.ItemId, ISNULL(s.SaleQuantity, 0)
    FROM (SELECT DISTINCT EntityId FROM TargetDetails WHERE TargetMasterId = @TargetId) e
    JOIN Sales s ON (@Of = 1 AND s.DistributorId = e.EntityId) OR (@Of = 3 AND s.CustomerId = e.EntityId)
        OR (@Of = 2 AND s.CustomerId IN (SELECT c.CustomerId FROM CustomerDivisionSalesman c WHERE c.UserId = e.EntityId))
    WHERE s.VoucherDate >= @From AND s.VoucherDate < DATEADD(day, 1, @To)

    -- Each period's target and achievement (K its key, L its label).
    CREATE TABLE #P (EntityId varchar(15), K varchar(20), L varchar(20), Target numeric(18, 3), Achieved numeric(18, 3))
    INSERT INTO #P
    SELECT d.EntityId, CONVERT(varchar(8), d.FromDate, 112),
        SUBSTRING('JanFebMarAprMayJunJulAugSepOctNovDec', (MONTH(d.FromDate) - 1) * 3 + 1, 3) + '-' + CONVERT(varchar(4), YEAR(d.FromDate)),
        ISNULL(d.Target, 0),
        ISNULL((SELECT SUM(s.Qty) FROM #S s WHERE s.EntityId = d.EntityId AND s.Day >= d.FromDate AND s.Day < DATEADD(day, 1, d.ToDate)), 0)
    FROM TargetDetails d WHERE d.TargetMasterId = @TargetId

    -- The entities: code, name, and their KPIs over the whole period.
    CREATE TABLE #E (EntityId varchar(15), Code varchar(50), Name varchar(200), Outlets int, Active int, Bills int, Lines int)
    INSERT INTO #E (EntityId) SELECT DISTINCT EntityId FROM TargetDetails WHERE TargetMasterId = @TargetId
    UPDATE #E SET
        Code = CASE @Of WHEN 1 THEN (SELECT NULLIF(ERPCode, '') FROM PDistributor WHERE DistributorId = #E.EntityId)
            WHEN 3 THEN (SELECT NULLIF(ERPCode, '') FROM PCustomer WHERE CustomerId = #E.EntityId) ELSE NULL END,
        Name = CASE @Of WHEN 1 THEN (SELECT Distributor FROM PDistributor WHERE DistributorId = #E.EntityId)
            WHEN 2 THEN (SELECT Name FROM UserMaster WHERE Id = #E.EntityId) ELSE (SELECT Party FROM PCustomer WHERE CustomerId = #E.EntityId) END,
        Outlets = CASE @Of WHEN 1 THEN (SELECT COUNT(*) FROM PCustomer WHERE DefaultDistributorId = #E.EntityId)
            WHEN 2 THEN (SELECT COUNT(DISTINCT CustomerId) FROM CustomerDivisionSalesman WHERE UserId = #E.EntityId) ELSE 1 END,
        Active = (SELECT COUNT(DISTINCT CustomerId) FROM #S WHERE #S.EntityId = #E.EntityId),
        Bills = (SELECT COUNT(DISTINCT VoucherNumber) FROM #S WHERE #S.EntityId = #E.EntityId AND ISNULL(VoucherNumber, '') <> ''),
        Lines = (SELECT COUNT(*) FROM (SELECT DISTINCT VoucherNumber, ItemId FROM #S WHERE #S.EntityId = #E.EntityId AND ISNULL(VoucherNumber, '') <> '') l)
    UPDATE #E SET Code = ISNULL(Code, EntityId), Name = ISNULL(Name, '')

    SET @Cols = N''
    IF @RowCol = '1'
    BEGIN
        SELECT @Cols = @Cols + N', SUM(CASE WHEN p.K = ''' + K + N''' THEN CASE f.Fig WHEN 0 THEN p.Target WHEN 1 THEN p.Achieved
            ELSE CASE WHEN p.Target = 0 THEN 0 ELSE ROUND(p.Achieved * 100.0 / p.Target, 2) END END END) AS [' + L + N']'
        FROM (SELECT K, MIN(L) AS L FROM #P GROUP BY K) k ORDER BY K
        SET @sql = N'SELECT e.Code AS CODE, e.Name AS [' + @Ctl + N'], f.Name AS DETAILS' + @Cols + N'
            FROM #E e JOIN #P p ON p.EntityId = e.EntityId, (SELECT 0 AS Fig, ''TARGET'' AS Name UNION ALL SELECT 1, ''ACHIEVEMENT'' UNION ALL SELECT 2, ''ACH%'') f
            GROUP BY e.Code, e.Name, f.Fig, f.Name ORDER BY e.Name, e.Code, f.Fig'
    END
    ELSE
    BEGIN
        SELECT @Cols = @Cols + N', SUM(CASE WHEN p.K = ''' + K + N''' THEN p.Target ELSE 0 END) AS [' + L + N': (TARGET)]'
            + N', SUM(CASE WHEN p.K = ''' + K + N''' THEN p.Achieved ELSE 0 END) AS [' + L + N': (ACHIEVEMENT)]'
            + N', CASE WHEN SUM(CASE WHEN p.K = ''' + K + N''' THEN p.Target ELSE 0 END) = 0 THEN 0 ELSE ROUND(SUM(CASE WHEN p.K = ''' + K
            + N''' THEN p.Achieved ELSE 0 END) * 100.0 / SUM(CASE WHEN p.K = ''' + K + N''' THEN p.Target ELSE 0 END), 2) END AS [' + L + N': (ACH%)]'
        FROM (SELECT K, MIN(L) AS L FROM #P GROUP BY K) k ORDER BY K
        SET @sql = N'SELECT e.Code AS CODE, e.Name AS [' + @Ctl + N'], @Uom AS UOM' + @Cols + N',
            e.Outlets AS [Outlets-Total], e.Active AS [Outlets-Active], CASE WHEN e.Outlets = 0 THEN 0 ELSE ROUND(e.Active * 100.0 / e.Outlets, 2) END AS [Outlets-Active%],
            e.Bills AS [Bills-Nos], e.Active AS [Bills-Outlets], CASE WHEN e.Active = 0 THEN 0 ELSE ROUND(e.Bills * 1.0 / e.Active, 2) END AS [Bills-PerOutlet],
            e.Lines AS [Lines-TLSD], e.Bills AS [Lines-Bills], CASE WHEN e.Bills = 0 THEN 0 ELSE ROUND(e.Lines * 1.0 / e.Bills, 2) END AS [Lines-LPPC]
            FROM #E e JOIN #P p ON p.EntityId = e.EntityId
            GROUP BY e.EntityId, e.Code, e.Name, e.Outlets, e.Active, e.Bills, e.Lines ORDER BY e.Name, e.Code'
    END
    EXEC sp_executesql @sql, N'@Uom varchar(100)', @Uom
    DROP TABLE #E
    DROP TABLE #P
    DROP TABLE #S
END
