-- Target against achievement of salesmen (285's Target Vs Achievement Report, targets of a salesman), written from its
-- page: for each salesman below the user (@LoginId, fnGetUserChildren) that the chosen targets (@TargetIds, TargetMaster
-- ids, comma separated) hold figures for (TargetDetails' EntityId), or only @Executive when one is chosen: his target
-- (the figures' sum) and his achievement, the quantity his customers (CustomerDivisionSalesman, in the item's division)
-- bought (Sales) within each figure's dates, with the variance and the achievement in per cent. With @CummulativeTarget
-- '1' a salesman's figures and sales take in those of the users below him. @State (quoted state ids, comma separated,
-- AreaLevelMaster's StateId of the customer's area) and @DistributorStatus ('1' active, '0' inactive distributors; ''
-- all) narrow the sales. @LoginAreaId, @RowCol and @MainFilter are accepted as the page passes them.
CREATE PROCEDURE prTargetVsAchievementReportExecutiveWise
    @LoginId varchar(15),
    @LoginAreaId varchar(15) = '',
    @TargetIds varchar(1000),
    @RowCol int = 0,
    @Executive varchar(15) = '',
    @State varchar(max) = '',
    @DistributorStatus varchar(5) = '',
    @CummulativeTarget varchar(1) = '0',
    @MainFilter varchar(50) = ''
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT d.EntityId AS UserId
    INTO #Salesmen
    FROM TargetDetails d
    WHERE CHARINDEX(',' + CAST(d.TargetMasterId AS varchar(20)) + ',', ',' + REPLACE(@TargetIds, ' ', '') + ',') > 0
      AND d.EntityId IN (SELECT UserCode FROM fnGetUserChildren(@LoginId))
      AND (ISNULL(@Executive, '') = '' OR d.EntityId = @Executive)

    -- each salesman with the users whose figures and sales count as his
    SELECT s.UserId, s.UserId AS MemberId INTO #Members FROM #Salesmen s
    IF @CummulativeTarget = '1'
    BEGIN
        ;WITH Below (UserId, MemberId) AS (
            SELECT o.ParentId, o.UserId FROM OrganizationTree o INNER JOIN #Salesmen s ON s.UserId = o.ParentId
            UNION ALL
            SELECT b.UserId, o.UserId FROM OrganizationTree o INNER JOIN Below b ON o.ParentId = b.MemberId
        )
        INSERT INTO #Members (UserId, MemberId) SELECT UserId, MemberId FROM Below
    END

    SELECT m.UserId, d.FromDate, d.ToDate, ISNULL(d.Target, 0) AS Target, d.EntityId, CAST(0 AS numeric(18, 3)) AS Achieved
    INTO #Figures
    FROM #Members m
    INNER JOIN TargetDetails d ON d.EntityId = m.MemberId
    WHERE CHARINDEX(',' + CAST(d.TargetMasterId AS varchar(20)) + ',', ',' + REPLACE(@TargetIds, ' ', '') + ',') > 0

    UPDATE #Figures SET Achieved = ISNULL((SELECT SUM(ISNULL(sl.SaleQuantity, 0))
                       FROM Sales sl
                       INNER JOIN PItem i ON i.ItemId = sl.ItemId
                       INNER JOIN CustomerDivisionSalesman cds ON cds.CustomerId = sl.CustomerId AND cds.DivisionId = i.DivisionId
                       INNER JOIN PCustomer c ON c.CustomerId = sl.CustomerId
                       INNER JOIN PDistributor p ON p.DistributorId = sl.DistributorId
                       WHERE cds.UserId = #Figures.EntityId
                         AND sl.VoucherDate >= #Figures.FromDate AND sl.VoucherDate < DATEADD(day, 1, #Figures.ToDate)
                         AND (ISNULL(@DistributorStatus, '') = '' OR p.IsActive = @DistributorStatus)
                         AND (ISNULL(@State, '') = '' OR EXISTS (SELECT 1 FROM AreaLevelMaster a WHERE a.AreaId = c.AreaId
                                                                 AND CHARINDEX(CHAR(39) + a.StateId + CHAR(39), @State) > 0))), 0)

    SELECT UserId, SUM(Target) AS Target, SUM(Achieved) AS Achieved
    INTO #Totals
    FROM #Figures
    GROUP BY UserId

    SELECT u.Name AS SALESMAN, CAST(t.Target AS numeric(18, 2)) AS TARGET, CAST(t.Achieved AS numeric(18, 2)) AS ACHIEVED,
           CAST(t.Achieved - t.Target AS numeric(18, 2)) AS VARIANCE,
           CASE WHEN t.Target <> 0 THEN CAST(ROUND(100.0 * t.Achieved / t.Target, 2) AS numeric(18, 2)) END AS [ACH%]
    FROM #Totals t
    INNER JOIN UserMaster u ON u.Id = t.UserId
    ORDER BY u.Name
END
