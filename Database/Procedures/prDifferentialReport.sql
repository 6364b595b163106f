-- 136's Differential Report (DifferentialReport.aspx), written from the page: the links of the distributors' codes
-- that were changed, each with the link it had (Old Link) and the one it has now (New Link), under the login's areas.
-- @Category: a DifferentialCategory ('Customer Link': the customer links as they were before 079's NewLink changed
-- them, CustomerLinkHistory; 'Item Link': the item links that ended, ItemLog), 'All Category' for both.
-- @StateId: the distributor's region (the 'pdistributorstate' level, Region) or, under the LinkFilter setting
-- Branch, its branch; @DistributorId; @FromDate, @ToDate ('' for no bound). The page sends every filter as a
-- string, '' when unused. @DateOption: which date the period applies to, 'C' the change (the old link's end) or
-- 'L' the old link's start.
CREATE PROCEDURE prDifferentialReport
    @UserId varchar(15),
    @Category varchar(50),
    @StateId varchar(15),
    @DistributorId varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @DateOption varchar(10)
AS
BEGIN
    DECLARE @LinkFilter varchar(50)
    SELECT @LinkFilter = ISNULL(Name, '') FROM Settings WHERE Id = 'LinkFilter'
    SET @LinkFilter = ISNULL(@LinkFilter, '')

    SELECT c.Category, d.Distributor, c.Code, c.Name, c.OldLink AS [Old Link], c.NewLink AS [New Link],
        CONVERT(varchar(11), c.LinkedOn, 106) AS [Linked On], CONVERT(varchar(11), c.ChangedOn, 106) AS [Changed On]
    FROM (
        SELECT 'Customer Link' AS Category, ISNULL(cl.DistributorId, cg.DistributorId) AS DistributorId,
            ISNULL(cl.Code, cg.Code) AS Code, ISNULL(cl.Name, cg.Name) AS Name,
            o.Party AS OldLink, n.Party AS NewLink, h.FromDate AS LinkedOn, h.InsertDate AS ChangedOn
        FROM CustomerLinkHistory h
        LEFT JOIN CustomerLink cl ON h.TableName = 'CustomerLink' AND cl.Id = h.LinkTableId
        LEFT JOIN CustomerLog cg ON h.TableName = 'CustomerLog' AND cg.Id = h.LinkTableId
        LEFT JOIN PCustomer o ON o.CustomerId = h.TargetId
        LEFT JOIN PCustomer n ON n.CustomerId = ISNULL(cl.TargetId, cg.TargetId)
        WHERE @Category IN ('All Category', 'Customer Link')
        UNION ALL
        SELECT 'Item Link', g.DistributorId, g.Code, g.Name, o.Item, n.Item, g.FromDate, g.ToDate
        FROM ItemLog g
        LEFT JOIN ItemLink il ON il.DistributorId = g.DistributorId AND il.Code = g.Code
        LEFT JOIN PItem o ON o.ItemId = g.TargetId
        LEFT JOIN PItem n ON n.ItemId = il.TargetId
        WHERE @Category IN ('All Category', 'Item Link')
    ) c
    INNER JOIN PDistributor d ON d.DistributorId = c.DistributorId
    WHERE d.AreaId IN (SELECT AreaId FROM AreaParentList, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @UserId) AS usermultiarea
                       WHERE AreaParentId LIKE '%' + usermultiarea.UserAreaId + '%')
      AND (@DistributorId = '' OR d.DistributorId = @DistributorId)
      AND (@StateId = '' OR (@LinkFilter IN ('', 'STATE') AND d.RegionId = @StateId) OR (@LinkFilter NOT IN ('', 'STATE') AND d.BranchId = @StateId))
      AND (@FromDate = '' OR (CASE WHEN @DateOption = 'L' THEN c.LinkedOn ELSE c.ChangedOn END) >= CONVERT(datetime, @FromDate))
      AND (@ToDate = '' OR (CASE WHEN @DateOption = 'L' THEN c.LinkedOn ELSE c.ChangedOn END) < DATEADD(day, 1, CONVERT(datetime, @ToDate)))
    ORDER BY c.Category, d.Distributor, c.Code, c.ChangedOn
END
