-- 148's Beat Compliance Report: for each executive (under @LoginUserId, or those in @UserId) with a journey plan between
-- @FromDate and @ToDate, the beats planned (the days of his plan with retailers to visit, MJPMasterDetails EntityType 2),
-- the beats covered (those days he booked an order, SelrarenOrderMaster, at one of the day's planned outlets), the
-- beats uncovered and the share covered. The first column (the executive's id) is the page's key, not shown.
-- @UserId is a list of quoted ids ('a','b'); @AreaCode is the page's condition on AreaParentList, quoted once more for
-- a string ("AreaParentId like (''%id%'') or ..."), keeping the executives of those areas. An empty one takes all.
CREATE PROCEDURE prSelsalixMiniBeatComplianceReport
    @LoginUserId varchar(15), @UserId varchar(4000), @FromDate varchar(30), @ToDate varchar(30), @AreaCode varchar(4000)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime = CONVERT(datetime, @FromDate)
    DECLARE @To datetime = DATEADD(day, 1, CONVERT(datetime, CASE WHEN ISNULL(@ToDate, '') = '' THEN @FromDate ELSE @ToDate END))
    CREATE TABLE #Areas (AreaId varchar(15))
    DECLARE @AreaCondition varchar(4000) = REPLACE(ISNULL(@AreaCode, ''), '''''', '''')
    IF @AreaCondition <> '' EXEC ('INSERT INTO #Areas SELECT AreaId FROM AreaParentList WHERE ' + @AreaCondition)

    SELECT DISTINCT m.ExecutiveID, CONVERT(date, d.PlannedDate) AS BeatDate, d.EntityTypeID AS OutletId
    INTO #Plan
    FROM MJPMaster m INNER JOIN MJPMasterDetails d ON d.MJPMasterID = m.ID
    INNER JOIN UserMaster u ON u.Id = m.ExecutiveID
    WHERE d.EntityType = '2' AND d.PlannedDate >= @From AND d.PlannedDate < @To
      AND (ISNULL(@UserId, '') = '' AND m.ExecutiveID IN (SELECT UserCode FROM fnGetUserChildren(@LoginUserId))
           OR ISNULL(@UserId, '') <> '' AND CHARINDEX('''' + m.ExecutiveID + '''', @UserId) > 0)
      AND (ISNULL(@AreaCode, '') = '' OR u.AreaId IN (SELECT AreaId FROM #Areas))

    SELECT p.ExecutiveID, p.BeatDate,
           MAX(CASE WHEN EXISTS (SELECT 1 FROM SelrarenOrderMaster om WHERE om.UserId = p.ExecutiveID
                                 AND om.EntityId = CAST(p.OutletId AS int) AND CONVERT(date, om.CurrentDateTime) = p.BeatDate)
                    THEN 1 ELSE 0 END) AS Covered
    INTO #Beats
    FROM #Plan p
    GROUP BY p.ExecutiveID, p.BeatDate

    SELECT b.ExecutiveID AS Id, u.Name AS Executive, COUNT(*) AS [Planned Beats], SUM(b.Covered) AS Covered,
           COUNT(*) - SUM(b.Covered) AS Uncovered,
           CAST(ROUND(SUM(b.Covered) * 100.0 / COUNT(*), 2) AS numeric(18, 2)) AS [Compliance %]
    FROM #Beats b INNER JOIN UserMaster u ON u.Id = b.ExecutiveID
    GROUP BY b.ExecutiveID, u.Name
    ORDER BY u.Name
END
