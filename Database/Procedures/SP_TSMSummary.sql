-- TSM Summary (316's TSMSummary): a row a TSM (TSMHIERARCHY) of @UserId's tree (fnGetUserChildren; the chosen TSM
-- when @UserId is one), with the outlets of the TSM's universe (TSMHIERARCHY.Universe, which 316's TSM Universe Target
-- imports), the outlets he surveyed (TSMSurvey) from @FromDate to @ToDate about items of the size @ItemSizeId (and of
-- the brand @BrandId; '' all), their share of the universe, and the calls (surveys). Outlets of @OutletType
-- (PCustomer.OutletType; '' all), @OnOff ('ON' or 'OFF'; '' both), the CDOS class @CDOS (CustomerClass2Id; '' all),
-- @Contract 1: contracted ones alone, and with @Promotion (a Promotion's name; '' none) the outlets whose survey found
-- it running. The first four columns are plain; "<n>_<label>" columns fall under the category n of
-- Export_Excel_TSMSummary (2 DISTRIBUTION, 3 VOLUME).
CREATE PROCEDURE SP_TSMSummary
    @FromDate varchar(30),
    @ToDate varchar(30),
    @ItemSizeId varchar(15),
    @UserId varchar(15),
    @BrandId varchar(15),
    @OutletType varchar(15),
    @OnOff varchar(3),
    @CDOS varchar(15),
    @Contract int,
    @Promotion varchar(100)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT h.TSMId, h.Universe
    INTO #Tsm
    FROM TSMHIERARCHY h
    WHERE h.TSMId = @UserId OR h.TSMId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))

    SELECT s.ID, s.TSMID, s.OutletId
    INTO #Visits
    FROM TSMSurvey s
    INNER JOIN PCustomer c ON c.CustomerId = s.OutletId
    WHERE s.VisitDate >= @From AND s.VisitDate < @To
      AND s.TSMID IN (SELECT TSMId FROM #Tsm)
      AND (ISNULL(@OutletType, '') = '' OR c.OutletType = CONVERT(int, @OutletType))
      AND (ISNULL(@OnOff, '') = '' OR c.OnOff = @OnOff)
      AND (ISNULL(@CDOS, '') = '' OR c.CustomerClass2Id = @CDOS)
      AND (ISNULL(@Contract, 0) = 0 OR c.Contracted = 1)
      AND EXISTS (SELECT 1 FROM TSMSurveyAnswers a INNER JOIN PItem i ON i.ItemId = a.ItemId
                  WHERE a.TSMSurveyId = s.ID AND (ISNULL(@ItemSizeId, '') = '' OR i.ItemSizeId = @ItemSizeId)
                    AND (ISNULL(@BrandId, '') = '' OR i.BrandId = @BrandId))
      AND (ISNULL(@Promotion, '') = '' OR EXISTS (SELECT 1 FROM TsmSurveyPromotion p
                  INNER JOIN TsmSurveyPromotionDetails pd ON pd.PromotionId = p.Id
                  INNER JOIN Promotion m ON m.Id = pd.PromotionMasterId
                  WHERE p.TSMSurveyID = s.ID AND p.PromotionExist = 1 AND m.Name = @Promotion
                    AND (ISNULL(@BrandId, '') = '' OR p.BrandID = @BrandId)))

    SELECT ROW_NUMBER() OVER (ORDER BY ISNULL(u.Name, t.TSMId), t.TSMId) AS SL, ISNULL(u.Name, t.TSMId) AS [TSM],
           ISNULL(t.Universe, 0) AS [Universe],
           (SELECT COUNT(DISTINCT v.OutletId) FROM #Visits v WHERE v.TSMID = t.TSMId) AS [Outlets Covered],
           CAST(ISNULL((SELECT COUNT(DISTINCT v.OutletId) FROM #Visits v WHERE v.TSMID = t.TSMId) * 100.0 / NULLIF(t.Universe, 0), 0) AS numeric(18, 2)) AS [2_Coverage %],
           (SELECT COUNT(*) FROM #Visits v WHERE v.TSMID = t.TSMId) AS [3_Calls]
    FROM #Tsm t
    LEFT JOIN UserMaster u ON u.Id = t.TSMId
    ORDER BY ISNULL(u.Name, t.TSMId), t.TSMId

    DROP TABLE #Visits
    DROP TABLE #Tsm
END
