-- Distributor file upload status: one row a distributor in the user's areas (UserAreaMapping), its branch, id, name,
-- ERP code and latest import, then a column a day of the @NDays days up to @FromDate (named dd/Mon/yyyy, oldest
-- first), 1 on the days a file of its was imported (FileWiseHashCode.LastImportDate), NULL on the others.
-- @StateIdList is the page's condition on the chosen states (AreaParentList.AreaParentId like ('%id%') or …);
-- an empty id or condition leaves its filter open.
CREATE PROCEDURE prDistributorFileUploadStatus
    @UserId varchar(15),
    @FromDate varchar(30),
    @NDays varchar(10),
    @StateIdList varchar(max) = '',
    @BranchId varchar(15) = '',
    @DistributorTypeId varchar(15) = '',
    @DistributorGroupId varchar(15) = '',
    @DistributorId varchar(15) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime = CONVERT(datetime, @FromDate)
    DECLARE @Days int = CONVERT(int, ISNULL(NULLIF(@NDays, ''), '0'))
    DECLARE @Day datetime = DATEADD(day, 1 - @Days, @To), @Columns nvarchar(max) = ''
    WHILE @Day <= @To
    BEGIN
        SET @Columns = @Columns + ', (SELECT MAX(1) FROM FileWiseHashCode f WHERE f.DistributorId = p.DistributorId AND f.LastImportDate >= ''' + CONVERT(varchar(10), @Day, 120)
            + ''' AND f.LastImportDate < ''' + CONVERT(varchar(10), DATEADD(day, 1, @Day), 120) + ''') AS [' + REPLACE(CONVERT(varchar(11), @Day, 106), ' ', '/') + ']'
        SET @Day = DATEADD(day, 1, @Day)
    END

    DECLARE @Sql nvarchar(max) = 'SELECT p.Branch, p.DistributorId AS [Distributor Id], p.Distributor, p.ERPCode AS [ERP Code],
            (SELECT CONVERT(varchar(20), MAX(f.LastImportDate), 113) FROM FileWiseHashCode f WHERE f.DistributorId = p.DistributorId) AS [Last Import]' + @Columns + '
        FROM PDistributor p
        WHERE p.AreaId IN (SELECT AreaId FROM AreaParentList, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @UserId) AS usermultiarea
                           WHERE AreaParentId LIKE ''%'' + usermultiarea.UserAreaId + ''%''' + CASE WHEN ISNULL(@StateIdList, '') = '' THEN '' ELSE ' AND (' + @StateIdList + ')' END + ')
          AND (@BranchId = '''' OR p.BranchId = @BranchId)
          AND (@DistributorTypeId = '''' OR p.DistributorTypeId = @DistributorTypeId)
          AND (@DistributorGroupId = '''' OR p.DistributorGroupId = @DistributorGroupId)
          AND (@DistributorId = '''' OR p.DistributorId = @DistributorId)
        ORDER BY p.Branch, p.Distributor'
    EXEC sp_executesql @Sql, N'@UserId varchar(15), @BranchId varchar(15), @DistributorTypeId varchar(15), @DistributorGroupId varchar(15), @DistributorId varchar(15)',
        @UserId = @UserId, @BranchId = @BranchId, @DistributorTypeId = @DistributorTypeId, @DistributorGroupId = @DistributorGroupId, @DistributorId = @DistributorId
END
