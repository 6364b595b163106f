-- Visit frequency compliance of a month: for each executive (under @LoginUserId, or those in @UserId) and each outlet in
-- his journey plan of the month (MJPMasterDetails, EntityType 2), the visits planned, the days he booked an order
-- there (SelrarenOrderMaster) and the share of planned visits made. @CustomerSegmentId, @CustomerSubSegmentId and
-- @UserId are lists of quoted ids ('a','b'); @AreaCode is the page's condition on AreaParentList
-- ("AreaParentId like ('%id%') or ..."). An empty one takes all.
CREATE PROCEDURE prSelsalixMiniVisitFrequencyComplianceReport
    @LoginUserId varchar(15), @CustomerSegmentId varchar(4000), @UserId varchar(4000), @MonthNo varchar(2),
    @Year varchar(4), @AreaCode varchar(4000), @CustomerSubSegmentId varchar(4000)
AS
BEGIN
    SET NOCOUNT ON
    CREATE TABLE #Areas (AreaId varchar(15))
    IF @AreaCode <> '' EXEC ('INSERT INTO #Areas SELECT AreaId FROM AreaParentList WHERE ' + @AreaCode)

    SELECT u.Name AS Executive, c.Party AS Outlet, ISNULL(c.CustomerSegment, '') AS [Customer Segment],
           p.Planned AS [Planned Visits],
           (SELECT COUNT(DISTINCT CONVERT(date, om.CurrentDateTime)) FROM SelrarenOrderMaster om
            WHERE om.UserId = p.ExecutiveID AND om.EntityId = CAST(c.CustomerId AS int)
              AND MONTH(om.CurrentDateTime) = @MonthNo AND YEAR(om.CurrentDateTime) = @Year) AS [Actual Visits]
    INTO #Visits
    FROM (SELECT m.ExecutiveID, d.EntityTypeID, COUNT(DISTINCT CONVERT(date, d.PlannedDate)) AS Planned
          FROM MJPMaster m INNER JOIN MJPMasterDetails d ON d.MJPMasterID = m.ID
          WHERE d.EntityType = '2' AND MONTH(d.PlannedDate) = @MonthNo AND YEAR(d.PlannedDate) = @Year
          GROUP BY m.ExecutiveID, d.EntityTypeID) p
    INNER JOIN UserMaster u ON u.Id = p.ExecutiveID
    INNER JOIN PCustomer c ON c.CustomerId = p.EntityTypeID
    WHERE (@UserId = '' AND p.ExecutiveID IN (SELECT UserCode FROM fnGetUserChildren(@LoginUserId))
           OR @UserId <> '' AND CHARINDEX('''' + p.ExecutiveID + '''', @UserId) > 0)
      AND (@CustomerSegmentId = '' OR CHARINDEX('''' + c.CustomerSegmentId + '''', @CustomerSegmentId) > 0)
      AND (@CustomerSubSegmentId = '' OR CHARINDEX('''' + c.CustomerSubSegmentId + '''', @CustomerSubSegmentId) > 0)
      AND (@AreaCode = '' OR c.AreaId IN (SELECT AreaId FROM #Areas))

    SELECT Executive, Outlet, [Customer Segment], [Planned Visits], [Actual Visits],
           CAST(ROUND([Actual Visits] * 100.0 / [Planned Visits], 2) AS numeric(18, 2)) AS [Compliance %]
    FROM #Visits ORDER BY Executive, Outlet
END
