-- CustomerLinkCSV's bulk update (when the CustomerLink_BulkUpdate setting is true): each validated row of the file
-- links its CustomerLink or CustomerLog row (by Id; a row with no GroupId) to the company's customer it names, marking
-- the link changed (IsLinkUpdated) by the user; a row with a GroupId re-points, or adds from the code's CustomerLink
-- row, the code's CustomerLinkException for that group and sub group: as the page's row-by-row import does. Answers
-- the rows it could not link with their ErrorMessage (none when all were linked). The page holds BlockImportingProcess while the batch runs
-- and frees it after.
CREATE PROCEDURE PrIMP_BulkUpdate_CustomerLink
    @Data CustomerLinkBulkUpdateType READONLY,
    @UserId varchar(15),
    @UpdatedThrough varchar(30),
    @SystemIP varchar(50)
AS
BEGIN
    UPDATE CustomerLink SET TargetId = d.TargetId, IsLinkUpdated = 1, UserId = @UserId, LastEditDate = GETDATE()
    FROM CustomerLink INNER JOIN @Data d ON CAST(CustomerLink.Id AS varchar(20)) = d.UniqueId
    WHERE UPPER(d.TableName) = 'CUSTOMERLINK' AND ISNULL(d.GroupId, '') = '' AND ISNULL(d.IsDelete, '0') = '0'
      AND EXISTS (SELECT 1 FROM PCustomer WHERE CustomerId = d.TargetId)

    UPDATE CustomerLog SET TargetId = d.TargetId, IsLinkUpdated = 1, UserId = @UserId, LastEditDate = GETDATE()
    FROM CustomerLog INNER JOIN @Data d ON CAST(CustomerLog.Id AS varchar(20)) = d.UniqueId
    WHERE UPPER(d.TableName) = 'CUSTOMERLOG' AND ISNULL(d.GroupId, '') = '' AND ISNULL(d.IsDelete, '0') = '0'
      AND EXISTS (SELECT 1 FROM PCustomer WHERE CustomerId = d.TargetId)

    UPDATE CustomerLinkException SET TargetId = d.TargetId, IsLinkUpdated = 1
    FROM CustomerLinkException INNER JOIN @Data d ON d.DistributorId = CustomerLinkException.DistributorId AND d.Code = CustomerLinkException.Code
         AND d.GroupId = CustomerLinkException.GroupId AND RIGHT('000000000000000' + d.SubGroupId, 15) = CustomerLinkException.SubGroupId
    WHERE ISNULL(d.GroupId, '') <> '' AND ISNULL(d.IsDelete, '0') = '0' AND EXISTS (SELECT 1 FROM PCustomer WHERE CustomerId = d.TargetId)

    INSERT INTO CustomerLinkException (DistributorId, Code, Name, LicenceType, LicenceNumber, PinCode, Address, TargetId, HasSales, FromDate, ToDate, IsLinkUpdated, GroupId, SubGroupId)
    SELECT l.DistributorId, l.Code, l.Name, l.LicenceType, l.LicenceNo, l.PinCode, l.Address, d.TargetId, l.HasSales, l.InsertDate, GETDATE(), 1, d.GroupId, RIGHT('000000000000000' + d.SubGroupId, 15)
    FROM @Data d INNER JOIN CustomerLink l ON l.DistributorId = d.DistributorId AND l.Code = d.Code
    WHERE ISNULL(d.GroupId, '') <> '' AND ISNULL(d.SubGroupId, '') <> '' AND ISNULL(d.IsDelete, '0') = '0'
      AND EXISTS (SELECT 1 FROM PCustomer WHERE CustomerId = d.TargetId)
      AND NOT EXISTS (SELECT 1 FROM CustomerLinkException e WHERE e.DistributorId = d.DistributorId AND e.Code = d.Code AND e.GroupId = d.GroupId AND e.SubGroupId = RIGHT('000000000000000' + d.SubGroupId, 15))

    SELECT d.DistributorId, d.Code, d.TargetId, d.UniqueId, d.TableName,
           CASE WHEN NOT EXISTS (SELECT 1 FROM PCustomer WHERE CustomerId = d.TargetId) THEN 'TargetId not exists in Selsalix Master'
                ELSE 'Entry not exists in Link Table' END AS ErrorMessage
    FROM @Data d
    WHERE NOT EXISTS (SELECT 1 FROM CustomerLink l WHERE ISNULL(d.GroupId, '') = '' AND UPPER(d.TableName) = 'CUSTOMERLINK' AND CAST(l.Id AS varchar(20)) = d.UniqueId AND l.TargetId = d.TargetId)
      AND NOT EXISTS (SELECT 1 FROM CustomerLog l WHERE ISNULL(d.GroupId, '') = '' AND UPPER(d.TableName) = 'CUSTOMERLOG' AND CAST(l.Id AS varchar(20)) = d.UniqueId AND l.TargetId = d.TargetId)
      AND NOT EXISTS (SELECT 1 FROM CustomerLinkException e WHERE ISNULL(d.GroupId, '') <> '' AND e.DistributorId = d.DistributorId AND e.Code = d.Code AND e.GroupId = d.GroupId AND e.SubGroupId = RIGHT('000000000000000' + d.SubGroupId, 15) AND e.TargetId = d.TargetId)
END
