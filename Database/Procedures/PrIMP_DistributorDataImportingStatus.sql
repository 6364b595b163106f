-- Distributor data importing status: one row a file (LogId) that the file inspection (IFI) tool read into IMP00_Sales
-- between @FromDate and @ToDate (LogDate), for the distributors in the user's areas (UserAreaMapping): its distributor,
-- when it was read, its lines and invoice dates, when the importing flow imported it, and its lines whose customer or
-- item code the distributor has not linked (CustomerLink, ItemLink), IsAnyDiscrepancy 1 when there are any. @Status
-- '1' the files waiting for the importing flow, '4' those it imported. An empty id leaves its filter open; @StateId
-- keeps the distributors of that area or below it.
CREATE PROCEDURE PrIMP_DistributorDataImportingStatus
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @StateId varchar(15) = '',
    @BranchId varchar(15) = '',
    @DistributorTypeId varchar(15) = '',
    @DistributorGroupId varchar(15) = '',
    @Distributor varchar(15) = '',
    @Status varchar(5) = '1'
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT s.LogId, s.LogDate, s.VoucherDate, s.ImportedOn, p.DistributorId, p.Distributor, p.ERPCode, p.Branch, p.DistributorType, p.DistributorGroup,
           CASE WHEN (SELECT NULLIF(MAX(c.TargetId), '') FROM CustomerLink c WHERE c.DistributorId = s.DistributorId AND c.Code = s.CustomerCode) IS NULL
                  OR (SELECT NULLIF(MAX(i.TargetId), '') FROM ItemLink i WHERE i.DistributorId = s.DistributorId AND i.Code = s.ItemCode) IS NULL
                THEN 1 ELSE 0 END AS Unlinked
    INTO #Lines
    FROM IMP00_Sales s
    INNER JOIN PDistributor p ON p.DistributorId = s.DistributorId
    WHERE s.Status = @Status AND s.LogDate >= @From AND s.LogDate < @To
      AND p.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping u WHERE u.UserId = @UserId AND a.AreaParentId LIKE '%' + u.UserAreaId + '%')
      AND (ISNULL(@StateId, '') = '' OR p.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @StateId + '%'))
      AND (ISNULL(@BranchId, '') = '' OR p.BranchId = @BranchId)
      AND (ISNULL(@DistributorTypeId, '') = '' OR p.DistributorTypeId = @DistributorTypeId)
      AND (ISNULL(@DistributorGroupId, '') = '' OR p.DistributorGroupId = @DistributorGroupId)
      AND (ISNULL(@Distributor, '') = '' OR p.DistributorId = @Distributor)

    SELECT LogId AS [Log Id], Distributor, ERPCode AS [ERP Code], Branch, DistributorType AS [Distributor Type],
           DistributorGroup AS [Distributor Group], CONVERT(varchar(20), MIN(LogDate), 113) AS [Read On], COUNT(*) AS Lines,
           CONVERT(varchar(11), MIN(VoucherDate), 106) AS [From Invoice Date], CONVERT(varchar(11), MAX(VoucherDate), 106) AS [To Invoice Date],
           CONVERT(varchar(20), MAX(ImportedOn), 113) AS [Imported On], SUM(Unlinked) AS [Unlinked Lines],
           CASE WHEN SUM(Unlinked) > 0 THEN 1 ELSE 0 END AS IsAnyDiscrepancy
    FROM #Lines
    GROUP BY LogId, DistributorId, Distributor, ERPCode, Branch, DistributorType, DistributorGroup
    ORDER BY MIN(LogDate), LogId

    DROP TABLE #Lines
END
