-- 208's Salesman Division (164's CustomerDivSalesman.FillGrid and FillGridUnlinked). @Linked '1': the customers'
-- divisions linked to a salesman (CustomerDivisionSalesman) under the user (fnGetUserChildren), with the customer's,
-- division's and salesman's names and ids; @Linked '0': the customers in the user's areas (UserAreaMapping,
-- AreaParentList) with no link (to the division or salesman given), name and id. An empty filter takes all.
CREATE PROCEDURE prSalesmanDivision
    @UserId varchar(15),
    @Customer varchar(15) = '',
    @Salesman varchar(15) = '',
    @Division varchar(15) = '',
    @SelDevision varchar(15) = '',
    @Linked varchar(1) = '1'
AS
BEGIN
    SET NOCOUNT ON
    SET @Customer = ISNULL(@Customer, '')
    SET @Salesman = ISNULL(@Salesman, '')
    SET @Division = ISNULL(@Division, '')
    SET @SelDevision = ISNULL(@SelDevision, '')
    IF @Linked = '1'
        SELECT p.Party AS CustomerName, d.Division AS DivisionName, u.Name AS SalesmanName,
            s.CustomerId, s.DivisionId, s.UserId AS SalesmanId
        FROM CustomerDivisionSalesman s
        INNER JOIN PCustomer p ON p.CustomerId = s.CustomerId
        LEFT JOIN (SELECT DISTINCT DivisionId, Division FROM PItem) d ON d.DivisionId = s.DivisionId
        LEFT JOIN UserMaster u ON u.Id = s.UserId
        WHERE s.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
          AND (@Customer = '' OR s.CustomerId = @Customer)
          AND (@Salesman = '' OR s.UserId = @Salesman)
          AND (@Division = '' OR s.DivisionId = @Division)
          AND (@SelDevision = '' OR s.DivisionId = @SelDevision)
        ORDER BY p.Party, d.Division
    ELSE
        SELECT p.Party AS CustomerName, p.CustomerId
        FROM PCustomer p
        WHERE p.AreaId IN (SELECT l.AreaId FROM AreaParentList l, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @UserId) AS m
                           WHERE l.AreaParentId LIKE '%' + m.UserAreaId + '%')
          AND (@Customer = '' OR p.CustomerId = @Customer)
          AND NOT EXISTS (SELECT 1 FROM CustomerDivisionSalesman s WHERE s.CustomerId = p.CustomerId
                          AND (@Division = '' OR s.DivisionId = @Division) AND (@Salesman = '' OR s.UserId = @Salesman))
        ORDER BY p.Party
END
