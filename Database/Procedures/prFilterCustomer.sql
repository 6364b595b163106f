-- 136's Link Customer Brand: the distributor's customers (CustomerLink's TargetId) narrowed by what is ticked, as the
-- page's own btnAutoGetSelected_Click narrows them. @SubZone: sub-zone ids, comma-separated (a customer's area lies
-- under one: AreaParentList); @Area, @License, @Octroi, @CustomerClass, @CustomerGroup: quoted ids ('a','b'), '' for
-- any; @AllLists '1' (a sub-zone ticked): first the areas, licence types, octroi zones, customer classes and customer
-- groups of those customers, then the customers; otherwise the customers alone (id, name). @Unused: sent empty.
CREATE PROCEDURE prFilterCustomer
    @SubZone varchar(4000),
    @AllLists varchar(10),
    @Area varchar(4000),
    @Unused varchar(4000),
    @License varchar(4000),
    @Octroi varchar(4000),
    @CustomerClass varchar(4000),
    @CustomerGroup varchar(4000),
    @DistributorId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @SubZones TABLE (Id varchar(15))
    DECLARE @Rest varchar(4000), @Pos int
    SET @Rest = ISNULL(@SubZone, '')
    WHILE @Rest <> ''
    BEGIN
        SET @Pos = CHARINDEX(',', @Rest)
        IF @Pos = 0
        BEGIN
            INSERT INTO @SubZones (Id) VALUES (@Rest)
            SET @Rest = ''
        END
        ELSE
        BEGIN
            INSERT INTO @SubZones (Id) VALUES (SUBSTRING(@Rest, 1, @Pos - 1))
            SET @Rest = SUBSTRING(@Rest, @Pos + 1, 4000)
        END
    END
    DECLARE @Customers TABLE (CustomerId varchar(15), Party varchar(200), AreaId varchar(15), Area varchar(100),
        LicenceTypeId varchar(15), LicenceType varchar(100), OctroiZoneId varchar(15), OctroiZone varchar(100),
        CustomerClassId varchar(15), CustomerClass varchar(100), CustomerGroupId varchar(15), CustomerGroup varchar(100))
    INSERT INTO @Customers
    SELECT c.CustomerId, c.Party, c.AreaId, c.Area, c.LicenceTypeId, c.LicenceType, c.OctroiZoneId, c.OctroiZone,
        c.CustomerClassId, c.CustomerClass, c.CustomerGroupId, c.CustomerGroup
    FROM PCustomer c
    WHERE c.CustomerId IN (SELECT TargetId FROM CustomerLink WHERE DistributorId = @DistributorId)
      AND (ISNULL(@SubZone, '') = '' OR c.AreaId IN (SELECT p.AreaId FROM AreaParentList p, @SubZones s WHERE p.AreaParentId LIKE '%' + s.Id + '%'))
      AND (ISNULL(@Area, '') = '' OR CHARINDEX('''' + c.AreaId + '''', @Area) > 0)
      AND (ISNULL(@License, '') = '' OR CHARINDEX('''' + c.LicenceTypeId + '''', @License) > 0)
      AND (ISNULL(@Octroi, '') = '' OR CHARINDEX('''' + c.OctroiZoneId + '''', @Octroi) > 0)
      AND (ISNULL(@CustomerClass, '') = '' OR CHARINDEX('''' + c.CustomerClassId + '''', @CustomerClass) > 0)
      AND (ISNULL(@CustomerGroup, '') = '' OR CHARINDEX('''' + c.CustomerGroupId + '''', @CustomerGroup) > 0)
    IF @AllLists = '1'
    BEGIN
        SELECT DISTINCT AreaId AS Id, Area AS Name FROM @Customers ORDER BY Name
        SELECT DISTINCT LicenceTypeId AS Id, LicenceType AS Name FROM @Customers ORDER BY Name
        SELECT DISTINCT OctroiZoneId AS Id, OctroiZone AS Name FROM @Customers ORDER BY Name
        SELECT DISTINCT CustomerClassId AS Id, CustomerClass AS Name FROM @Customers ORDER BY Name
        SELECT DISTINCT CustomerGroupId AS Id, CustomerGroup AS Name FROM @Customers ORDER BY Name
    END
    SELECT DISTINCT CustomerId AS id, Party AS name FROM @Customers ORDER BY name
END
