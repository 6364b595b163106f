-- The portal's Dealer Info: each dealer allocated to the user or the users below it (DistributorDivisionSalesman),
-- in the franchises (divisions) @DivisionId, regions @RegionId and dealers @DistributorId (comma-separated,
-- quoted or not; empty: all), with its franchises, whether it is validated for them, and its sales: the
-- invoices, the latest invoice date and the latest upload. @SaleDistDiv (the session's dealer-division pairs,
-- which the portal never fills) is not read.
CREATE PROCEDURE prJALTELIOPortalDealerInfo
    @UserId varchar(15),
    @DivisionId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @DistributorId varchar(max) = NULL,
    @SaleDistDiv varchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @DivisionId = REPLACE(REPLACE(ISNULL(@DivisionId, ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @DistributorId = REPLACE(REPLACE(ISNULL(@DistributorId, ''), '''', ''), ' ', '')

    SELECT DISTINCT d.DistributorId, d.DivisionId
    INTO #Dealers
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + d.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + d.DistributorId + ',%')

    SELECT p.Distributor AS Dealer, p.ERPCode AS [ERP Code], a.Region, s.Name AS Franchise,
           CASE WHEN v.IsValidated = 1 THEN 'Yes' ELSE 'No' END AS Validated,
           CONVERT(varchar(11), v.ValidatedFromDate, 106) AS [Validated From],
           (SELECT COUNT(DISTINCT sa.VoucherNumber) FROM Sales sa WHERE sa.DistributorId = x.DistributorId) AS Invoices,
           (SELECT CONVERT(varchar(11), MAX(sa.VoucherDate), 106) FROM Sales sa WHERE sa.DistributorId = x.DistributorId) AS [Last Invoice Date],
           (SELECT CONVERT(varchar(11), MAX(sa.LastEditDate), 106) FROM Sales sa WHERE sa.DistributorId = x.DistributorId) AS [Last Upload Date]
    FROM #Dealers x
    INNER JOIN PDistributor p ON p.DistributorId = x.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    LEFT JOIN SubGroupMaster s ON s.GroupId = 'DIVISION' AND s.Id = x.DivisionId
    LEFT JOIN DistributorDivisionVerification v ON v.DistributorId = x.DistributorId AND v.DivisionId = x.DivisionId
    ORDER BY p.Distributor, s.Name

    DROP TABLE #Dealers
END
