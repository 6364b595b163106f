-- Dashboard Summary (113's DashboardSummary, the RBM's QDVP dashboard): for each TSM below @LoginId (fnGetUserChildren)
-- that surveyed outlets (TSMSurvey) from @FromDate to @ToDate about items of the brand @BrandId and the size
-- @ItemSizeId (TSMSurveyAnswers), a column "<TSM>_<n>", and TOTAL_0 over them all; a row a measure: Universe (the
-- TSM's outlets, fnGetCustomersOfUser), the outlets covered (surveyed about the brand and size) and the coverage %,
-- and the calls (surveys of those outlets). Outlets of @OutletType (PCustomer.OutletType; '' all), @OnOff ('ON' or
-- 'OFF'; '' both), the CDOS class @CDOS (CustomerClass2Id; '' all), @Contract 1: contracted ones alone, and with
-- @Promotion (a Promotion's Id; 0 none) the outlets whose survey found it running for the brand. RowHeader1 and
-- RowHeader2 name the measure; the last column is the row's colour, as Export_DashBoardSummary reads them.
CREATE PROCEDURE SP_TSMProductivitySummary
    @FromDate varchar(30),
    @ToDate varchar(30),
    @LoginId varchar(15),
    @BrandId varchar(15),
    @ItemSizeId varchar(15),
    @OutletType varchar(15),
    @OnOff varchar(3),
    @CDOS varchar(15),
    @Contract int,
    @Promotion int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @n int, @Tsm varchar(15), @Name nvarchar(200), @Cols nvarchar(max), @sql nvarchar(max)
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT c.CustomerId
    INTO #Outlets
    FROM PCustomer c
    WHERE (ISNULL(@OutletType, '') = '' OR c.OutletType = CONVERT(int, @OutletType))
      AND (ISNULL(@OnOff, '') = '' OR c.OnOff = @OnOff)
      AND (ISNULL(@CDOS, '') = '' OR c.CustomerClass2Id = @CDOS)
      AND (ISNULL(@Contract, 0) = 0 OR c.Contracted = 1)

    SELECT s.ID, s.TSMID, s.OutletId
    INTO #Visits
    FROM TSMSurvey s
    WHERE s.VisitDate >= @From AND s.VisitDate < @To
      AND s.TSMID IN (SELECT UserCode FROM fnGetUserChildren(@LoginId))
      AND s.OutletId IN (SELECT CustomerId FROM #Outlets)
      AND EXISTS (SELECT 1 FROM TSMSurveyAnswers a INNER JOIN PItem i ON i.ItemId = a.ItemId
                  WHERE a.TSMSurveyId = s.ID AND i.BrandId = @BrandId AND (ISNULL(@ItemSizeId, '') = '' OR i.ItemSizeId = @ItemSizeId))
      AND (ISNULL(@Promotion, 0) = 0 OR EXISTS (SELECT 1 FROM TsmSurveyPromotion p INNER JOIN TsmSurveyPromotionDetails pd ON pd.PromotionId = p.Id
                  WHERE p.TSMSurveyID = s.ID AND p.BrandID = @BrandId AND p.PromotionExist = 1 AND pd.PromotionMasterId = @Promotion))

    SELECT x.TSMID, ISNULL(u.Name, x.TSMID) AS Name, ROW_NUMBER() OVER (ORDER BY ISNULL(u.Name, x.TSMID), x.TSMID) AS ColNo,
        (SELECT COUNT(*) FROM fnGetCustomersOfUser(x.TSMID) g WHERE g.CustomerId IN (SELECT CustomerId FROM #Outlets)) AS Universe,
        (SELECT COUNT(DISTINCT v.OutletId) FROM #Visits v WHERE v.TSMID = x.TSMID) AS Covered,
        (SELECT COUNT(*) FROM #Visits v WHERE v.TSMID = x.TSMID) AS Calls
    INTO #Tsm
    FROM (SELECT DISTINCT TSMID FROM #Visits) x
    LEFT JOIN UserMaster u ON u.Id = x.TSMID

    CREATE TABLE #Rows (Seq int, RowHeader1 varchar(100), RowHeader2 varchar(20), Color varchar(10))
    INSERT INTO #Rows VALUES (1, 'Universe', 'Outlets', '#FFFFFF')
    INSERT INTO #Rows VALUES (2, 'TOTAL Number of outlets covered for the month', 'Outlets', '#FFFFFF')
    INSERT INTO #Rows VALUES (3, 'Coverage %', '%', '#C6EFCE')
    INSERT INTO #Rows VALUES (4, 'Calls', 'Visits', '#FFFFFF')

    SET @Cols = N''
    SELECT @n = MIN(ColNo) FROM #Tsm
    WHILE @n IS NOT NULL
    BEGIN
        SELECT @Tsm = TSMID, @Name = REPLACE(Name, ']', ']]') FROM #Tsm WHERE ColNo = @n
        SET @Cols = @Cols + N', (SELECT CASE r.Seq WHEN 1 THEN CONVERT(decimal(18,2), t.Universe) WHEN 2 THEN CONVERT(decimal(18,2), t.Covered)'
            + N' WHEN 3 THEN CONVERT(decimal(18,2), ISNULL(t.Covered * 100.0 / NULLIF(t.Universe, 0), 0)) ELSE CONVERT(decimal(18,2), t.Calls) END'
            + N' FROM #Tsm t WHERE t.ColNo = ' + CONVERT(nvarchar(10), @n) + N') AS [' + @Name + N'_' + CONVERT(nvarchar(10), @n) + N']'
        SELECT @n = MIN(ColNo) FROM #Tsm WHERE ColNo > @n
    END
    SET @sql = N'SELECT r.RowHeader1, r.RowHeader2' + @Cols
        + N', (SELECT CASE r.Seq WHEN 1 THEN CONVERT(decimal(18,2), ISNULL(SUM(t.Universe), 0)) WHEN 2 THEN CONVERT(decimal(18,2), ISNULL(SUM(t.Covered), 0))'
        + N' WHEN 3 THEN CONVERT(decimal(18,2), ISNULL(SUM(t.Covered) * 100.0 / NULLIF(SUM(t.Universe), 0), 0)) ELSE CONVERT(decimal(18,2), ISNULL(SUM(t.Calls), 0)) END FROM #Tsm t) AS [TOTAL_0]'
        + N', r.Color FROM #Rows r ORDER BY r.Seq'
    EXEC sp_executesql @sql

    DROP TABLE #Rows
    DROP TABLE #Tsm
    DROP TABLE #Visits
    DROP TABLE #Outlets
END
