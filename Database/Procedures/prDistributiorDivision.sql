-- 270's Distributor Division (pridaTia.DistributorDivision): the distributors of the areas under the user's mapped areas
-- (UserAreaMapping, AreaParentList: the page's own distributor list), the one chosen (@DistributorId; '': all).
-- @Option '1' (Linked): each distributor's division and salesman (DistributorDivisionSalesman) of the division
-- (@DivisionId) and salesman (@ExecutiveId) chosen ('': all), with the salesman's user type and mail and the mailers
-- the link sends; @ItemTypeId, the session's chosen division (SelDevision; '' or none: all), limits the divisions too.
-- @Option '0' (Unlinked): the distributors with no salesman in the division chosen (any division when none is chosen);
-- the page adds the linked rows' other columns to them, empty, in the linked rows' order.
CREATE PROCEDURE prDistributiorDivision
    @UserId varchar(15),
    @DistributorId varchar(15),
    @ExecutiveId varchar(15),
    @DivisionId varchar(15),
    @ItemTypeId varchar(15),
    @Option varchar(1)
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT d.DistributorId, d.Distributor, d.ERPCode, d.Area, d.Branch
    INTO #Dist
    FROM PDistributor d
    WHERE d.AreaId IN (SELECT p.AreaId FROM AreaParentList p, UserAreaMapping m
                       WHERE m.UserId = @UserId AND p.AreaParentId LIKE '%' + m.UserAreaId + '%')
      AND (ISNULL(@DistributorId, '') = '' OR d.DistributorId = @DistributorId)

    IF @Option = '1'
        SELECT x.Distributor AS DistributorName, x.ERPCode, x.Area, x.Branch, t.UserName AS UserType, u.EmailId,
               u.Name AS UserName, v.Division AS DivisionName, l.AutoDumpMailer, l.AutoNewPartyMailer,
               x.DistributorId, l.DivisionId, l.UserId AS SalesmanId
        FROM #Dist x
        INNER JOIN DistributorDivisionSalesman l ON l.DistributorId = x.DistributorId
        LEFT JOIN (SELECT DivisionId, MAX(Division) AS Division FROM PItem GROUP BY DivisionId) v ON v.DivisionId = l.DivisionId
        LEFT JOIN UserMaster u ON u.Id = l.UserId
        LEFT JOIN UserType t ON t.Id = u.Type
        WHERE (ISNULL(@DivisionId, '') = '' OR l.DivisionId = @DivisionId)
          AND (ISNULL(@ItemTypeId, '') = '' OR l.DivisionId = @ItemTypeId)
          AND (ISNULL(@ExecutiveId, '') = '' OR l.UserId = @ExecutiveId)
        ORDER BY x.Distributor, v.Division, u.Name
    ELSE
        SELECT x.Distributor AS DistributorName, x.ERPCode, x.Area, x.Branch, x.DistributorId
        FROM #Dist x
        WHERE NOT EXISTS (SELECT 1 FROM DistributorDivisionSalesman l WHERE l.DistributorId = x.DistributorId
                          AND (ISNULL(@DivisionId, '') = '' OR l.DivisionId = @DivisionId))
        ORDER BY x.Distributor
END
