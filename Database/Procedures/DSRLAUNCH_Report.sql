-- DSR launch report (DSRLaunchReport): the launch entries of a brand between two dates ('dd-MMM-yyyy') of the
-- chosen TSMs (@TSM: their ids quoted, comma separated; empty: all). First the outlets planned and reached by
-- each TSM (UserId, Name, BrandId, OutletPlan, OutletActual), then each TSM's volume by item size (UserId,
-- ItemSize, PlannedQty, ActualQty).
CREATE PROCEDURE DSRLAUNCH_Report
    @FromDate varchar(20),
    @ToDate varchar(20),
    @Brand varchar(15),
    @TSM varchar(max)
AS
BEGIN
    SELECT l.UserId, u.Name, l.BrandId, SUM(l.OutletPlan) AS OutletPlan, SUM(l.OutletActual) AS OutletActual
    FROM DSRLaunch l INNER JOIN UserMaster u ON u.Id = l.UserId
    WHERE l.BrandId = @Brand AND l.Date BETWEEN CONVERT(datetime, @FromDate) AND CONVERT(datetime, @ToDate)
      AND (@TSM = '' OR CHARINDEX('''' + l.UserId + '''', @TSM) > 0)
    GROUP BY l.UserId, u.Name, l.BrandId
    ORDER BY u.Name

    SELECT l.UserId, s.ItemSize, SUM(d.PlannedQty) AS PlannedQty, SUM(d.ActualQty) AS ActualQty
    FROM DSRLaunch l
    INNER JOIN DSRLaunchDetail d ON d.DSRLaunchId = l.Id
    INNER JOIN (SELECT DISTINCT ItemSizeId, ItemSize FROM PItem) s ON s.ItemSizeId = d.ItemSizeId
    WHERE l.BrandId = @Brand AND l.Date BETWEEN CONVERT(datetime, @FromDate) AND CONVERT(datetime, @ToDate)
      AND (@TSM = '' OR CHARINDEX('''' + l.UserId + '''', @TSM) > 0)
    GROUP BY l.UserId, s.ItemSize
    ORDER BY s.ItemSize
END
