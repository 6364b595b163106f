-- The targets that 285's Target Vs Achievement Report offers (its Fetch Target), written from its page: Id and Name of
-- the TargetMaster rows of the choices made ('0' where none is chosen: the distribution level, whom the target is of,
-- the unit, the item classification and the target type) that have figures (TargetDetails) between @FromDate and
-- @ToDate ('' leaves that end open) and, when an executive is chosen (@TargetNames), figures of that executive.
-- @ExecutiveFilter, the page's executive filter, is accepted as it passes it.
CREATE PROCEDURE prTargetVsAchievementTargetLoad
    @LoginId varchar(15),
    @FromDate varchar(30) = '',
    @ToDate varchar(30) = '',
    @DistributionLevel varchar(10) = '0',
    @TargetOf varchar(10) = '0',
    @UOM varchar(10) = '0',
    @Classification varchar(50) = '0',
    @TargetType varchar(15) = '0',
    @TargetNames varchar(15) = '',
    @ExecutiveFilter varchar(50) = ''
AS
BEGIN
    SET NOCOUNT ON
    SELECT t.Id AS id, t.Name AS Name
    FROM TargetMaster t
    WHERE (@DistributionLevel = '0' OR t.DistributionLevel = @DistributionLevel)
      AND (@TargetOf = '0' OR t.TargetOf = @TargetOf)
      AND (@UOM = '0' OR t.UOM = @UOM)
      AND (@Classification = '0' OR t.Classification = @Classification)
      AND (@TargetType = '0' OR t.TargetType = @TargetType)
      AND EXISTS (SELECT 1 FROM TargetDetails d
                  WHERE d.TargetMasterId = t.Id
                    AND (ISNULL(@FromDate, '') = '' OR d.ToDate >= CONVERT(datetime, @FromDate))
                    AND (ISNULL(@ToDate, '') = '' OR d.FromDate <= CONVERT(datetime, @ToDate))
                    AND (ISNULL(@TargetNames, '') = '' OR d.EntityId = @TargetNames))
    ORDER BY t.Name
END
