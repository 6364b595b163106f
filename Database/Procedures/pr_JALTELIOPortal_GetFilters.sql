-- The portal's report filters for a user, one level a call: the franchises (divisions, SubGroupMaster 'DIVISION')
-- of the dealers allocated to the user or the users below it (DistributorDivisionSalesman); the regions
-- (AreaLevelMaster) of those dealers in the franchises @FIds; the dealers in the franchises @FIds and regions
-- @RIds. Ids come comma-separated (quoted or not); an empty list leaves its level open. @Validated 1 keeps the
-- dealers validated for the franchise (DistributorDivisionVerification).
CREATE PROCEDURE pr_JALTELIOPortal_GetFilters
    @UserId varchar(15),
    @IsFranchise bit = 0,
    @IsRegion bit = 0,
    @IsDealer bit = 0,
    @FIds varchar(max) = NULL,
    @RIds varchar(max) = NULL,
    @Validated bit = 0
AS
BEGIN
    SET NOCOUNT ON
    SET @FIds = REPLACE(REPLACE(ISNULL(@FIds, ''), '''', ''), ' ', '')
    SET @RIds = REPLACE(REPLACE(ISNULL(@RIds, ''), '''', ''), ' ', '')

    SELECT d.DistributorId, d.DivisionId, p.Distributor, p.ERPCode, a.RegionId, a.Region
    INTO #Allowed
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND ISNULL(p.IsActive, 1) = 1
      AND (@Validated = 0 OR EXISTS (SELECT 1 FROM DistributorDivisionVerification v
                                     WHERE v.DistributorId = d.DistributorId AND v.DivisionId = d.DivisionId AND v.IsValidated = 1))
      AND (@FIds = '' OR ',' + @FIds + ',' LIKE '%,' + d.DivisionId + ',%')
      AND (@RIds = '' OR ',' + @RIds + ',' LIKE '%,' + a.RegionId + ',%')

    IF @IsFranchise = 1
        SELECT DISTINCT s.Id, s.Name FROM #Allowed x INNER JOIN SubGroupMaster s ON s.GroupId = 'DIVISION' AND s.Id = x.DivisionId ORDER BY s.Name
    ELSE IF @IsRegion = 1
        SELECT DISTINCT RegionId AS Id, Region AS Name FROM #Allowed WHERE RegionId IS NOT NULL ORDER BY Region
    ELSE IF @IsDealer = 1
        SELECT DISTINCT DistributorId AS Id, Distributor + '(' + ERPCode + ')' AS Name FROM #Allowed ORDER BY Name

    DROP TABLE #Allowed
END
