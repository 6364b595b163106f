-- Scheme Distributor report. The scheme @SchemeId and, with @SubScheme, the schemes whose ParentScheme it is;
-- the sales of their items (SchemeDetails ITEM) from FromDate to ToDate, by the distributors of @LoginId and
-- the users below (fnGetDistributorOfUser) that the scheme names (SchemeDetails DISTRIBUTOR; none: any), of
-- items of the division @Division ('' any).
-- Result set 0: the schemes' details, slab by slab. Then one result set a scheme, or one for them all when
-- @Consolidated: SL (or, with @MonthWise, MONTH: a row a month), SCHEME, and for each distributor and pack
-- (PItem.ItemSize) [Dist~PackSale] (the quantity sold) and [Dist~PackAvgScheme] (the free quantity, as a
-- percentage of it), then [DistAvgScheme] (the same over the distributor's packs). With @MonthWise a TOTAL
-- row closes each scheme's months; a GRANDTOTAL row closes every result set (the export reads both there).
CREATE PROCEDURE prSchemeDistributor
    @SchemeId varchar(15),
    @LoginId varchar(15),
    @Division varchar(15),
    @SubScheme bit,
    @Consolidated bit,
    @MonthWise bit
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Id int, @t int, @Tables int, @c int, @DistNo int, @Dist varchar(15), @Prev varchar(15),
        @Name nvarchar(250), @PrevName nvarchar(250), @Pack nvarchar(100), @Cols nvarchar(max), @sql nvarchar(max)
    SET @Id = CONVERT(int, @SchemeId)

    SELECT Id AS SchemeId, Name, FromDate, ToDate, ParentScheme,
        ROW_NUMBER() OVER (ORDER BY CASE WHEN Id = @Id THEN 0 ELSE 1 END, Name, Id) AS Seq, 0 AS TableNo
    INTO #Schemes
    FROM SchemeMaster
    WHERE Id = @Id OR (@SubScheme = 1 AND CONVERT(int, ParentScheme) = @Id)
    UPDATE #Schemes SET TableNo = CASE WHEN @Consolidated = 1 THEN 1 ELSE Seq END

    SELECT s.Name AS SCHEME, ISNULL(p.Name, '') AS [PARENT SCHEME],
        CONVERT(varchar(11), s.FromDate, 106) AS [FROM DATE], CONVERT(varchar(11), s.ToDate, 106) AS [TO DATE],
        sl.Slab AS SLAB, sl.SlabName AS [SLAB NAME], sl.LiftingQuantity AS [LIFTING QUANTITY],
        sl.FreeItemQuantity AS [FREE QUANTITY], sl.DiscountType AS [DISCOUNT TYPE], sl.DiscountRate AS [DISCOUNT RATE]
    FROM #Schemes s
    LEFT JOIN SchemeMaster p ON p.Id = CONVERT(int, s.ParentScheme)
    LEFT JOIN SchemeSlabs sl ON sl.SchemeId = s.SchemeId
    ORDER BY s.Seq, sl.Slab

    SELECT s.TableNo, s.SchemeId, YEAR(sa.VoucherDate) * 100 + MONTH(sa.VoucherDate) AS MonthKey, sa.DistributorId,
        ISNULL(i.ItemSize, '') AS Pack, ISNULL(sa.SaleQuantity, 0) AS Qty, ISNULL(sa.FreeQuantity, 0) AS Free, 0 AS ColNo, 0 AS DistNo
    INTO #Sale
    FROM #Schemes s
    INNER JOIN SchemeDetails si ON si.SchemeId = s.SchemeId AND si.ControlId = 'ITEM'
    INNER JOIN Sales sa ON CHARINDEX('''' + sa.ItemId + '''', si.ControlValue) > 0
    INNER JOIN PItem i ON i.ItemId = sa.ItemId
    WHERE (s.FromDate IS NULL OR sa.VoucherDate >= s.FromDate)
      AND (s.ToDate IS NULL OR sa.VoucherDate < DATEADD(day, 1, s.ToDate))
      AND (ISNULL(@Division, '') = '' OR i.DivisionId = @Division)
      AND sa.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@LoginId))
      AND (NOT EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = s.SchemeId AND sd.ControlId = 'DISTRIBUTOR')
        OR EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = s.SchemeId AND sd.ControlId = 'DISTRIBUTOR'
            AND CHARINDEX('''' + sa.DistributorId + '''', sd.ControlValue) > 0))

    -- A column a distributor and pack in each result set, numbered in the order they are shown.
    SELECT x.TableNo, x.DistributorId, ISNULL(d.Distributor, x.DistributorId) AS Distributor, x.Pack,
        ROW_NUMBER() OVER (ORDER BY x.TableNo, ISNULL(d.Distributor, x.DistributorId), x.DistributorId, x.Pack) AS ColNo
    INTO #Cols
    FROM (SELECT DISTINCT TableNo, DistributorId, Pack FROM #Sale) x
    LEFT JOIN PDistributor d ON d.DistributorId = x.DistributorId
    UPDATE #Sale SET ColNo = (SELECT c.ColNo FROM #Cols c WHERE c.TableNo = #Sale.TableNo AND c.DistributorId = #Sale.DistributorId AND c.Pack = #Sale.Pack)
    UPDATE #Sale SET DistNo = (SELECT MIN(c.ColNo) FROM #Cols c WHERE c.TableNo = #Sale.TableNo AND c.DistributorId = #Sale.DistributorId)

    -- The rows of each result set, in order (Seq, Ord): a scheme, or a scheme's months and its TOTAL; GRANDTOTAL last.
    CREATE TABLE #Rows (TableNo int, Seq int, Ord int, SchemeId int NULL, MonthKey int NULL, C0 varchar(20), C1 varchar(200))
    IF @MonthWise = 1
    BEGIN
        INSERT INTO #Rows (TableNo, Seq, Ord, SchemeId, MonthKey, C0, C1)
        SELECT DISTINCT s.TableNo, s.Seq, x.MonthKey, s.SchemeId, x.MonthKey,
            SUBSTRING('JanFebMarAprMayJunJulAugSepOctNovDec', (x.MonthKey % 100 - 1) * 3 + 1, 3) + '-' + CONVERT(varchar(4), x.MonthKey / 100), s.Name
        FROM #Schemes s INNER JOIN #Sale x ON x.SchemeId = s.SchemeId
        INSERT INTO #Rows (TableNo, Seq, Ord, SchemeId, MonthKey, C0, C1)
        SELECT TableNo, Seq, 999999, SchemeId, NULL, '', 'TOTAL' FROM #Schemes
    END
    ELSE
        INSERT INTO #Rows (TableNo, Seq, Ord, SchemeId, MonthKey, C0, C1)
        SELECT TableNo, Seq, 0, SchemeId, NULL, CONVERT(varchar(20), CASE WHEN @Consolidated = 1 THEN Seq ELSE 1 END), Name FROM #Schemes
    INSERT INTO #Rows (TableNo, Seq, Ord, SchemeId, MonthKey, C0, C1)
    SELECT DISTINCT TableNo, 999999, 0, NULL, NULL, '', 'GRANDTOTAL' FROM #Schemes

    SELECT @Tables = MAX(TableNo) FROM #Schemes
    SET @t = 1
    WHILE @t <= @Tables
    BEGIN
        SET @Cols = N''
        SET @Prev = NULL
        SELECT @c = MIN(ColNo) FROM #Cols WHERE TableNo = @t
        WHILE @c IS NOT NULL
        BEGIN
            SELECT @Dist = DistributorId, @Name = REPLACE(Distributor, ']', ']]'), @Pack = REPLACE(Pack, ']', ']]') FROM #Cols WHERE ColNo = @c
            IF @Prev IS NULL OR @Prev <> @Dist
            BEGIN
                IF @Prev IS NOT NULL
                    SET @Cols = @Cols + N', CONVERT(decimal(18,2), ISNULL(SUM(CASE WHEN x.DistNo = ' + CONVERT(nvarchar(10), @DistNo) + N' THEN x.Free END) * 100.0 / NULLIF(SUM(CASE WHEN x.DistNo = ' + CONVERT(nvarchar(10), @DistNo) + N' THEN x.Qty END), 0), 0)) AS [' + @PrevName + N'AvgScheme]'
                SET @DistNo = @c
                SET @Prev = @Dist
                SET @PrevName = @Name
            END
            SET @Cols = @Cols + N', ISNULL(SUM(CASE WHEN x.ColNo = ' + CONVERT(nvarchar(10), @c) + N' THEN x.Qty END), 0) AS [' + @Name + N'~' + @Pack + N'Sale]'
                + N', CONVERT(decimal(18,2), ISNULL(SUM(CASE WHEN x.ColNo = ' + CONVERT(nvarchar(10), @c) + N' THEN x.Free END) * 100.0 / NULLIF(SUM(CASE WHEN x.ColNo = ' + CONVERT(nvarchar(10), @c) + N' THEN x.Qty END), 0), 0)) AS [' + @Name + N'~' + @Pack + N'AvgScheme]'
            SELECT @c = MIN(ColNo) FROM #Cols WHERE TableNo = @t AND ColNo > @c
        END
        IF @Prev IS NOT NULL
            SET @Cols = @Cols + N', CONVERT(decimal(18,2), ISNULL(SUM(CASE WHEN x.DistNo = ' + CONVERT(nvarchar(10), @DistNo) + N' THEN x.Free END) * 100.0 / NULLIF(SUM(CASE WHEN x.DistNo = ' + CONVERT(nvarchar(10), @DistNo) + N' THEN x.Qty END), 0), 0)) AS [' + @PrevName + N'AvgScheme]'
        SET @sql = N'SELECT r.C0 AS ' + CASE WHEN @MonthWise = 1 THEN N'[MONTH]' ELSE N'SL' END + N', r.C1 AS SCHEME' + @Cols
            + N' FROM #Rows r LEFT JOIN #Sale x ON x.TableNo = r.TableNo AND (r.SchemeId IS NULL OR x.SchemeId = r.SchemeId) AND (r.MonthKey IS NULL OR x.MonthKey = r.MonthKey)
            WHERE r.TableNo = @t GROUP BY r.Seq, r.Ord, r.C0, r.C1 ORDER BY r.Seq, r.Ord'
        EXEC sp_executesql @sql, N'@t int', @t
        SET @t = @t + 1
    END
    DROP TABLE #Rows
    DROP TABLE #Cols
    DROP TABLE #Sale
    DROP TABLE #Schemes
END
