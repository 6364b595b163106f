-- The dealers (Id, Name) whose name or ERP code holds @SearchString, among those the user's report filters list
-- in the franchises @FranchiseId and regions @RegionId (comma-separated, quoted or not; empty: all).
CREATE PROCEDURE pr_JALTELIOPortal_GetAutoCompleteDealers
    @UserId varchar(15),
    @SearchString varchar(100) = NULL,
    @RegionId varchar(max) = NULL,
    @FranchiseId varchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @FranchiseId = REPLACE(REPLACE(ISNULL(@FranchiseId, ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SELECT DISTINCT p.DistributorId AS Id, p.Distributor + '(' + p.ERPCode + ')' AS Name
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND p.Distributor + '(' + p.ERPCode + ')' LIKE '%' + ISNULL(@SearchString, '') + '%'
      AND (@FranchiseId = '' OR ',' + @FranchiseId + ',' LIKE '%,' + d.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
    ORDER BY Name
END
