-- The upload status of the dealers allocated (DistributorDivisionSalesman) to the user or the users below it, one
-- row a dealer and franchise: the last upload (Sales.LastEditDate) and invoice (VoucherDate) up to @ToDate, the
-- days since that upload ('NA' for none), and the invoices dated between the two dates. Ids come comma-separated;
-- an empty list leaves its level open.
CREATE PROCEDURE prJALTELIOUploadStatus
    @UserId varchar(15),
    @FromDate varchar(30) = NULL,
    @ToDate varchar(30) = NULL,
    @DistributorId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @DivisionId varchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @DistributorId = REPLACE(REPLACE(ISNULL(@DistributorId, ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @DivisionId = REPLACE(REPLACE(ISNULL(@DivisionId, ''), '''', ''), ' ', '')
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, ISNULL(NULLIF(@FromDate, ''), '1900-01-01'))
    SET @To = DATEADD(DAY, 1, CONVERT(datetime, ISNULL(NULLIF(@ToDate, ''), CONVERT(varchar(10), GETDATE(), 120))))

    SELECT s.Name AS Franchise, a.Region, p.Distributor AS Dealer, p.ERPCode AS [ERP Code],
           (SELECT CONVERT(varchar(10), MAX(x.LastEditDate), 120) FROM Sales x WHERE x.DistributorId = p.DistributorId AND x.LastEditDate < @To) AS [Last Upload Date],
           (SELECT CONVERT(varchar(10), MAX(x.VoucherDate), 120) FROM Sales x WHERE x.DistributorId = p.DistributorId AND x.VoucherDate < @To) AS [Last Invoice Date],
           ISNULL((SELECT CONVERT(varchar(10), DATEDIFF(DAY, MAX(x.LastEditDate), GETDATE())) FROM Sales x WHERE x.DistributorId = p.DistributorId AND x.LastEditDate < @To), 'NA') AS [Days Since Last Upload],
           (SELECT COUNT(DISTINCT x.VoucherNumber) FROM Sales x WHERE x.DistributorId = p.DistributorId AND x.VoucherDate >= @From AND x.VoucherDate < @To) AS Invoices
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN SubGroupMaster s ON s.GroupId = 'DIVISION' AND s.Id = d.DivisionId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND ISNULL(p.IsActive, 1) = 1
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + d.DistributorId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + d.DivisionId + ',%')
    ORDER BY s.Name, a.Region, p.Distributor
END
