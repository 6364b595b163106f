-- Area New Salesman's update: the customers' division rows (CustomerDivisionSalesman) that the lists choose go to the
-- new salesman. Each list holds quoted ids ('id1','id2'), or a blank when nothing of its kind was ticked, which
-- then chooses nothing out. The rows are logged (CustomerDivisionSalesman_Log) as they were before the change.
CREATE PROCEDURE SP_NewSalesman
    @Customer varchar(max),
    @Area varchar(max),
    @Division varchar(max),
    @Branch varchar(max),
    @License varchar(max),
    @Salesman varchar(max),
    @Octroi varchar(max),
    @CustomerClass varchar(max),
    @NewSalesman varchar(15)
AS
BEGIN
    SELECT s.CustomerId, ISNULL(s.DivisionId, '') AS DivisionId INTO #Chosen
    FROM CustomerDivisionSalesman s INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE (LTRIM(@Customer) = '' OR @Customer LIKE '%''' + c.CustomerId + '''%')
      AND (LTRIM(@Area) = '' OR @Area LIKE '%''' + c.AreaId + '''%')
      AND (LTRIM(@Division) = '' OR @Division LIKE '%''' + s.DivisionId + '''%')
      AND (LTRIM(@Branch) = '' OR @Branch LIKE '%''' + c.BranchId + '''%')
      AND (LTRIM(@License) = '' OR @License LIKE '%''' + c.LicenceTypeId + '''%')
      AND (LTRIM(@Salesman) = '' OR @Salesman LIKE '%''' + s.UserId + '''%')
      AND (LTRIM(@Octroi) = '' OR @Octroi LIKE '%''' + c.OctroiZoneId + '''%')
      AND (LTRIM(@CustomerClass) = '' OR @CustomerClass LIKE '%''' + c.CustomerClassId + '''%')

    INSERT INTO CustomerDivisionSalesman_Log (CustomerId, DivisionId, UserId, Salesman, ParentIdList, FromDate, LogDate)
    SELECT s.CustomerId, s.DivisionId, s.UserId, s.Salesman, s.ParentIdList, s.FromDate, GETDATE()
    FROM CustomerDivisionSalesman s
    WHERE EXISTS (SELECT 1 FROM #Chosen h WHERE h.CustomerId = s.CustomerId AND h.DivisionId = ISNULL(s.DivisionId, ''))

    UPDATE CustomerDivisionSalesman
    SET UserId = @NewSalesman, Salesman = (SELECT Name FROM UserMaster WHERE Id = @NewSalesman)
    WHERE EXISTS (SELECT 1 FROM #Chosen h WHERE h.CustomerId = CustomerDivisionSalesman.CustomerId
                  AND h.DivisionId = ISNULL(CustomerDivisionSalesman.DivisionId, ''))
END
