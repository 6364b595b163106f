-- 206's Customer Master search: the customers (PCustomer) in the areas of the user (UserAreaMapping, AreaParentList),
-- one row each: ID, UID (its user), Name, ContactPerson, Pin, Telephone (UserMaster), ERPCode, LastEditDate.
-- @WhereClause and @NameClause are the page's " and ..." fragments, on BranchId, AreaParentId, CustomerClassId,
-- CustomerClass2Id, CustomerGroupId, LicenceTypeId, OctroiZoneId, GroupFirmId, LicenceNo, CustomerId and Name
-- (the names Branch, CustomerClass, CustomerClass2, CustomerGroup, LicenceType and OctroiZone too).
CREATE PROCEDURE prFetchCustomerMaster
    @UserId varchar(15),
    @WhereClause varchar(max) = '',
    @NameClause varchar(max) = ''
AS
BEGIN
    DECLARE @Sql varchar(max)
    SET @Sql = 'SELECT ID, UID, Name, ContactPerson, Pin, Telephone, ERPCode, LastEditDate FROM ('
        + 'SELECT p.CustomerId AS ID, p.UserId AS UID, p.Party AS Name, p.ContactPerson, u.Pin, u.Telephone, p.ERPCode,'
        + ' p.LASTEDITDATE AS LastEditDate, p.CustomerId, p.BranchId, p.Branch, a.AreaParentId, p.CustomerClassId,'
        + ' p.CustomerClass, p.CustomerClass2Id, p.CustomerClass2, p.CustomerGroupId, p.CustomerGroup, p.LicenceTypeId,'
        + ' p.LICENCETYPE AS LicenceType, p.OctroiZoneId, p.OctroiZone, p.GroupFirmId, p.LICENCENO AS LicenceNo'
        + ' FROM PCustomer p LEFT JOIN UserMaster u ON u.Id = p.UserId LEFT JOIN AreaParentList a ON a.AreaId = p.AreaId'
        + ' WHERE p.AreaId IN (SELECT l.AreaId FROM AreaParentList l, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = '''
        + REPLACE(ISNULL(@UserId, ''), '''', '''''') + ''') AS m WHERE l.AreaParentId LIKE ''%'' + m.UserAreaId + ''%'')'
        + ') AS c WHERE 1 = 1 ' + ISNULL(@WhereClause, '') + ISNULL(@NameClause, '') + ' ORDER BY Name'
    EXEC (@Sql)
END
