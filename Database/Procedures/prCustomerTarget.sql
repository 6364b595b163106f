-- 280's CustomerTarget_Wal (exec prCustomerTarget 'salesman','division','licence type','customer class','area',
-- 'brand','2024-2025'): the customers' brand targets of the financial year (CustomerTarget), one row a month: the
-- customer's code and name (PCustomer), its id, the brand's name and id, the month and its quantity. An empty choice
-- selects all; the division selects the brands of its items (BranchDivisionItem, ItemDetails), the salesman the
-- customers allocated to him (CustomerDivisionSalesman, in that division when one is chosen).
CREATE PROCEDURE prCustomerTarget
    @SalesmanId varchar(15),
    @DivisionId varchar(15),
    @LicenceTypeId varchar(15),
    @CustomerClassId varchar(15),
    @AreaId varchar(15),
    @BrandId varchar(15),
    @Year varchar(9)
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.ERPCode AS Code, c.Party AS Name, t.CustomerId, b.Name AS Brand, t.BrandId, t.Month, t.Quantity
    FROM CustomerTarget t
    INNER JOIN PCustomer c ON c.CustomerId = t.CustomerId
    INNER JOIN SubGroupMaster b ON b.Id = t.BrandId
    WHERE t.Year = @Year
      AND (@BrandId = '' OR t.BrandId = @BrandId)
      AND (@DivisionId = '' OR t.BrandId IN (SELECT d.SubGroupId FROM ItemDetails d WHERE d.GroupId = 'BRAND'
            AND d.ItemId IN (SELECT x.ItemId FROM BranchDivisionItem x WHERE x.DivisionId = @DivisionId)))
      AND (@SalesmanId = '' OR t.CustomerId IN (SELECT s.CustomerId FROM CustomerDivisionSalesman s
            WHERE s.UserId = @SalesmanId AND (@DivisionId = '' OR s.DivisionId = @DivisionId)))
      AND (@LicenceTypeId = '' OR c.LicenceTypeId = @LicenceTypeId)
      AND (@CustomerClassId = '' OR c.CustomerClassId = @CustomerClassId)
      AND (@AreaId = '' OR c.AreaId = @AreaId)
    ORDER BY c.Party, b.Name, t.Month
END
