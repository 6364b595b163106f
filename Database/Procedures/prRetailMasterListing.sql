-- Retail Master Listing: the customers with their groups, classes, default distributor and creation date.
-- @UserId: the salesman chosen (or the user logged in): his customers and those of the users below him;
-- @ParentUser = 1 (super user): every customer. '' in @DistributorId (default distributor), @AreaId (the area
-- or any area below it), @GroupFirmId, @CreationDate (that day), @FromDate / @ToDate (creation dates from, to)
-- sets no limit. @Active: '1' active, '0' inactive, anything else both. @Custfilter: the page's conditions on
-- PCustomer (" and PCustomer.BRANCHID in ("id", ...)"), appended with their double quotes made single. Columns are named by control id.
CREATE PROCEDURE prRetailMasterListing
    @UserId varchar(15),
    @DistributorId varchar(15),
    @AreaId varchar(15),
    @GroupFirmId varchar(15),
    @CreationDate varchar(50),
    @FromDate varchar(50),
    @ToDate varchar(50),
    @ParentUser bit = 0,
    @Active varchar(10) = '',
    @Custfilter nvarchar(max) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @sql nvarchar(max)
    SET @sql = N'SELECT PCustomer.ERPCode AS ERPCODE, PCustomer.Party AS PARTY, GroupFirmMaster.Name AS FIRMNAME, PCustomer.Area AS AREA,
        PCustomer.Branch AS BRANCH, PCustomer.CustomerGroup AS CUSTOMERGROUP, PCustomer.CustomerClass AS CUSTOMERCLASS,
        PCustomer.CustomerClass2 AS CUSTOMERCLASS2, PCustomer.CustomerSegment AS CUSTOMERSEGMENT, PCustomer.CustomerSubSegment AS CUSTOMERSUBSEGMENT,
        PCustomer.LicenceType AS LICENCETYPE, PCustomer.LicenceNo AS LICENCENO, PCustomer.OctroiZone AS OCTROIZONE,
        PDistributor.Distributor AS DEFAULTDISTRIBUTOR, CONVERT(varchar(11), PCustomer.CreationDate, 106) AS CREATIONDATE,
        CASE WHEN PCustomer.IsActive = 1 THEN ''Active'' ELSE ''Inactive'' END AS STATUS
    FROM PCustomer
    LEFT JOIN GroupFirmMaster ON GroupFirmMaster.Id = PCustomer.GroupFirmId
    LEFT JOIN PDistributor ON PDistributor.DistributorId = PCustomer.DefaultDistributorId
    WHERE 1 = 1'
    IF ISNULL(@ParentUser, 0) = 0
        SET @sql = @sql + N' AND PCustomer.CustomerId IN (SELECT CustomerId FROM fnGetCustomersOnly(@UserId))'
    IF ISNULL(@DistributorId, '') <> ''
        SET @sql = @sql + N' AND PCustomer.DefaultDistributorId = @DistributorId'
    IF ISNULL(@AreaId, '') <> ''
        SET @sql = @sql + N' AND PCustomer.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE ''%'' + @AreaId + ''%'')'
    IF ISNULL(@GroupFirmId, '') <> ''
        SET @sql = @sql + N' AND PCustomer.GroupFirmId = @GroupFirmId'
    IF ISNULL(@CreationDate, '') <> ''
        SET @sql = @sql + N' AND CONVERT(date, PCustomer.CreationDate) = CONVERT(date, CONVERT(datetime, @CreationDate))'
    IF ISNULL(@FromDate, '') <> ''
        SET @sql = @sql + N' AND PCustomer.CreationDate >= CONVERT(datetime, @FromDate)'
    IF ISNULL(@ToDate, '') <> ''
        SET @sql = @sql + N' AND PCustomer.CreationDate < DATEADD(day, 1, CONVERT(datetime, @ToDate))'
    IF @Active = '1'
        SET @sql = @sql + N' AND PCustomer.IsActive = 1'
    IF @Active = '0'
        SET @sql = @sql + N' AND ISNULL(PCustomer.IsActive, 0) = 0'
    SET @sql = @sql + ISNULL(REPLACE(@Custfilter, '"', ''''), N'') + N' ORDER BY PCustomer.Party'
    EXEC sp_executesql @sql,
        N'@UserId varchar(15), @DistributorId varchar(15), @AreaId varchar(15), @GroupFirmId varchar(15), @CreationDate varchar(50), @FromDate varchar(50), @ToDate varchar(50)',
        @UserId, @DistributorId, @AreaId, @GroupFirmId, @CreationDate, @FromDate, @ToDate
END
