-- Whether a customer may be deleted: 1 while other tables still name it (a distributor's customer linked to it, or
-- its sales), 0 when none do. 149's SelsalixTemplateDetails (its Reset), 211's and 324's CustomerDetails ask it
-- before they delete the PCustomer row.
CREATE FUNCTION DELETECUSTOMERRECORD (@Id varchar(15))
RETURNS int
AS
BEGIN
    IF EXISTS (SELECT 1 FROM CustomerLink WHERE TargetId = @Id) OR EXISTS (SELECT 1 FROM Sales WHERE CustomerId = @Id)
        RETURN 1
    RETURN 0
END
