-- Distributor-wise target against achievement: the distributors under the user's areas (@UserId: the executive chosen,
-- or the login; UserAreaMapping, AreaParentList) that have a figure in the distributor targets chosen (@TargetIds, ids
-- separated by commas; 0 is the Total of the others, or of every distributor target when it is chosen alone), counting
-- the figures between @FromDate and @ToDate (empty: all). For each distributor and target: TARGET, the sum of those
-- figures; ACHIEVED, the distributor's sales (Sales.SaleQuantity) from the first figure's FromDate to the last one's
-- ToDate; VARIANCE, ACHIEVED less TARGET; LYMTD, the sales of the same dates a year before; GROWTH%, ACHIEVED over
-- LYMTD. Each row starts with the distributor's CODE (its ERP code), DISTRIBUTOR, AREA and CHALAN (the latest chalan
-- number of its sales in those dates). @RowCol 0: a row a distributor, with the five figures of each target in columns
-- named '<target>:(-<figure>)'; 1: a row a distributor and target, the target named in TARGETNAME. The last row,
-- GRANDTOTAL, totals them all. @LoginId and @AreaId (the login's) are taken and not used.
CREATE PROCEDURE prDistributorWiseTargetVsAchievement
    @LoginId varchar(15),
    @AreaId varchar(15),
    @TargetIds varchar(4000),
    @RowCol varchar(5),
    @UserId varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @List varchar(4000) = ',' + REPLACE(ISNULL(@TargetIds, ''), ' ', '') + ','
    SELECT Id AS TargetId, Name INTO #Targets FROM TargetMaster
    WHERE TargetOf = 1 AND CHARINDEX(',' + CAST(Id AS varchar(10)) + ',', @List) > 0
    IF CHARINDEX(',0,', @List) > 0 AND NOT EXISTS (SELECT 1 FROM #Targets)
        INSERT INTO #Targets (TargetId, Name) SELECT Id, Name FROM TargetMaster WHERE TargetOf = 1

    SELECT d.DistributorId, t.TargetId, MAX(t.Name) AS Name, SUM(td.Target) AS Target,
           MIN(td.FromDate) AS FromDate, MAX(td.ToDate) AS ToDate
    INTO #Rows
    FROM #Targets t
    INNER JOIN TargetDetails td ON td.TargetMasterId = t.TargetId
    INNER JOIN PDistributor d ON d.DistributorId = td.EntityId
    WHERE (ISNULL(@FromDate, '') = '' OR td.FromDate >= CONVERT(datetime, @FromDate))
      AND (ISNULL(@ToDate, '') = '' OR td.ToDate <= CONVERT(datetime, @ToDate))
      AND d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping m
                       WHERE m.UserId = @UserId AND a.AreaParentId LIKE '%' + m.UserAreaId + '%')
    GROUP BY d.DistributorId, t.TargetId

    IF CHARINDEX(',0,', @List) > 0
        INSERT INTO #Rows (DistributorId, TargetId, Name, Target, FromDate, ToDate)
        SELECT DistributorId, 0, 'Total', SUM(Target), MIN(FromDate), MAX(ToDate) FROM #Rows GROUP BY DistributorId

    SELECT r.DistributorId, r.TargetId, r.Name, r.Target,
           (SELECT ISNULL(SUM(s.SaleQuantity), 0) FROM Sales s WHERE s.DistributorId = r.DistributorId
            AND s.VoucherDate >= r.FromDate AND s.VoucherDate < DATEADD(day, 1, r.ToDate)) AS Achieved,
           (SELECT ISNULL(SUM(s.SaleQuantity), 0) FROM Sales s WHERE s.DistributorId = r.DistributorId
            AND s.VoucherDate >= DATEADD(year, -1, r.FromDate) AND s.VoucherDate < DATEADD(year, -1, DATEADD(day, 1, r.ToDate))) AS Ly
    INTO #Figures
    FROM #Rows r

    SELECT d.DistributorId, ISNULL(d.ERPCode, '') AS CODE, d.Distributor AS DISTRIBUTOR, ISNULL(d.Area, '') AS AREA,
           ISNULL((SELECT TOP 1 s.ChalanNumber FROM Sales s WHERE s.DistributorId = d.DistributorId
                   AND s.VoucherDate >= (SELECT MIN(FromDate) FROM #Rows r WHERE r.DistributorId = d.DistributorId)
                   AND s.VoucherDate < DATEADD(day, 1, (SELECT MAX(ToDate) FROM #Rows r WHERE r.DistributorId = d.DistributorId))
                   AND ISNULL(s.ChalanNumber, '') <> ''
                   ORDER BY s.ChalanDate DESC, s.VoucherDate DESC), '') AS CHALAN
    INTO #Distributors
    FROM PDistributor d
    WHERE d.DistributorId IN (SELECT DistributorId FROM #Rows)

    IF @RowCol = '1'
    BEGIN
        SELECT CODE, DISTRIBUTOR, AREA, CHALAN, TARGETNAME, TARGET, ACHIEVED, VARIANCE, LYMTD, [GROWTH%] FROM (
            SELECT 0 AS Ord, d.CODE, d.DISTRIBUTOR, d.AREA, d.CHALAN, f.Name AS TARGETNAME, CASE WHEN f.TargetId = 0 THEN 1 ELSE 0 END AS TargetOrd,
                   CAST(f.Target AS numeric(18, 2)) AS TARGET, CAST(f.Achieved AS numeric(18, 2)) AS ACHIEVED,
                   CAST(f.Achieved - f.Target AS numeric(18, 2)) AS VARIANCE, CAST(f.Ly AS numeric(18, 2)) AS LYMTD,
                   CASE WHEN f.Ly <> 0 THEN CAST(ROUND(100.0 * (f.Achieved - f.Ly) / f.Ly, 2) AS numeric(18, 2)) END AS [GROWTH%]
            FROM #Figures f INNER JOIN #Distributors d ON d.DistributorId = f.DistributorId
            UNION ALL
            SELECT 1, 'TOTAL', 'GRANDTOTAL', '', '', '', 0,
                   CAST(SUM(Target) AS numeric(18, 2)), CAST(SUM(Achieved) AS numeric(18, 2)), CAST(SUM(Achieved - Target) AS numeric(18, 2)),
                   CAST(SUM(Ly) AS numeric(18, 2)),
                   CASE WHEN SUM(Ly) <> 0 THEN CAST(ROUND(100.0 * (SUM(Achieved) - SUM(Ly)) / SUM(Ly), 2) AS numeric(18, 2)) END
            FROM #Figures WHERE TargetId <> 0 HAVING COUNT(*) > 0
        ) x ORDER BY Ord, DISTRIBUTOR, CODE, TargetOrd, TARGETNAME
    END
    ELSE
    BEGIN
        DECLARE @Columns nvarchar(max) = '', @Names nvarchar(max) = '', @Totals nvarchar(max) = '', @Id int, @Name varchar(200), @Group varchar(300)
        DECLARE @Groups TABLE (Seq int IDENTITY(1,1), TargetId int, Name varchar(200))
        INSERT INTO @Groups (TargetId, Name) SELECT DISTINCT TargetId, Name FROM #Figures ORDER BY Name
        DECLARE @Seq int = 1, @Count int = (SELECT COUNT(*) FROM @Groups)
        WHILE @Seq <= @Count
        BEGIN
            SELECT @Id = TargetId, @Name = Name FROM @Groups WHERE Seq = @Seq
            SET @Group = REPLACE(@Name, ']', ']]') + ':(-'
            SET @Columns = @Columns
                + ', (SELECT CAST(Target AS numeric(18, 2)) FROM #Figures f WHERE f.DistributorId = d.DistributorId AND f.TargetId = ' + CAST(@Id AS varchar(10)) + ') AS [' + @Group + 'TARGET)]'
                + ', (SELECT CAST(Achieved AS numeric(18, 2)) FROM #Figures f WHERE f.DistributorId = d.DistributorId AND f.TargetId = ' + CAST(@Id AS varchar(10)) + ') AS [' + @Group + 'ACHIEVED)]'
                + ', (SELECT CAST(Achieved - Target AS numeric(18, 2)) FROM #Figures f WHERE f.DistributorId = d.DistributorId AND f.TargetId = ' + CAST(@Id AS varchar(10)) + ') AS [' + @Group + 'VARIANCE)]'
                + ', (SELECT CAST(Ly AS numeric(18, 2)) FROM #Figures f WHERE f.DistributorId = d.DistributorId AND f.TargetId = ' + CAST(@Id AS varchar(10)) + ') AS [' + @Group + 'LYMTD)]'
                + ', (SELECT CASE WHEN Ly <> 0 THEN CAST(ROUND(100.0 * (Achieved - Ly) / Ly, 2) AS numeric(18, 2)) END FROM #Figures f WHERE f.DistributorId = d.DistributorId AND f.TargetId = ' + CAST(@Id AS varchar(10)) + ') AS [' + @Group + 'GROWTH%)]'
            SET @Names = @Names + ', [' + @Group + 'TARGET)], [' + @Group + 'ACHIEVED)], [' + @Group + 'VARIANCE)], [' + @Group + 'LYMTD)], [' + @Group + 'GROWTH%)]'
            SET @Totals = @Totals
                + ', (SELECT CAST(SUM(Target) AS numeric(18, 2)) FROM #Figures f WHERE f.TargetId = ' + CAST(@Id AS varchar(10)) + ')'
                + ', (SELECT CAST(SUM(Achieved) AS numeric(18, 2)) FROM #Figures f WHERE f.TargetId = ' + CAST(@Id AS varchar(10)) + ')'
                + ', (SELECT CAST(SUM(Achieved - Target) AS numeric(18, 2)) FROM #Figures f WHERE f.TargetId = ' + CAST(@Id AS varchar(10)) + ')'
                + ', (SELECT CAST(SUM(Ly) AS numeric(18, 2)) FROM #Figures f WHERE f.TargetId = ' + CAST(@Id AS varchar(10)) + ')'
                + ', (SELECT CASE WHEN SUM(Ly) <> 0 THEN CAST(ROUND(100.0 * (SUM(Achieved) - SUM(Ly)) / SUM(Ly), 2) AS numeric(18, 2)) END FROM #Figures f WHERE f.TargetId = ' + CAST(@Id AS varchar(10)) + ')'
            SET @Seq = @Seq + 1
        END
        DECLARE @Sql nvarchar(max) = 'SELECT CODE, DISTRIBUTOR, AREA, CHALAN' + @Names + ' FROM (SELECT 0 AS Ord, d.CODE, d.DISTRIBUTOR, d.AREA, d.CHALAN' + @Columns + ' FROM #Distributors d'
            + CASE WHEN @Count > 0 THEN ' UNION ALL SELECT 1, ''TOTAL'', ''GRANDTOTAL'', '''', ''''' + @Totals ELSE '' END
            + ') x ORDER BY Ord, DISTRIBUTOR, CODE'
        EXEC sp_executesql @Sql
    END
END
