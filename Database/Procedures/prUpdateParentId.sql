-- After customers are imported (135/171's ImportCustomerMasterCSV, 126's UnknownPartyListExcel with @Type '1'): each
-- customer's salesman row gets the salesman's chain of users above it (fnGetUserParent's UserCode, comma-terminated),
-- as the salesman pages write it.
CREATE PROCEDURE prUpdateParentId
    @Type varchar(10) = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @UserId varchar(15), @List varchar(4000)
    DECLARE Salesmen CURSOR FOR
        SELECT DISTINCT UserId FROM CustomerDivisionSalesman WHERE UserId IS NOT NULL AND UserId <> ''
    OPEN Salesmen
    FETCH NEXT FROM Salesmen INTO @UserId
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @List = SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(@UserId) FOR XML PATH('')), 0, 4000)
        UPDATE CustomerDivisionSalesman SET ParentIdList = @List WHERE UserId = @UserId
        FETCH NEXT FROM Salesmen INTO @UserId
    END
    CLOSE Salesmen
    DEALLOCATE Salesmen
END
