-- The JALTELIO accounts (PCustomer) whose account code (CustomerId, as the retailing reports filter it) begins with
-- @Prefix, among those the dealers allocated to the user or the users below it link their customers to (CustomerLink's
-- TargetId): the code first, as Name (TBank1 takes a match's Name, the pickers the first column), then the account.
CREATE PROCEDURE prJALTELIOGetAccountCode
    @UserId varchar(15),
    @Prefix varchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT c.CustomerId AS Name, c.Party AS Account
    FROM CustomerLink l
    INNER JOIN PCustomer c ON c.CustomerId = l.TargetId
    WHERE l.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND c.CustomerId LIKE ISNULL(@Prefix, '') + '%'
    ORDER BY Name
END
