-- The distributors' customers (CustomerLink) at the user's distributors (fnGetDistributorOfUser; @DistributorId '':
-- all of them) for the Retailer Link screen: @IsActive 1, the new ones (no TargetId); 0, the linked ones, with the
-- company customer (PCustomer's Party) each is linked to. @State: only distributors at that place of the state level
-- (@StateColumn names the level's Id column; PDistributor keeps the place as RegionId); @HasSale 1: only customers
-- the distributor has sold to; @Code: codes containing it; @CustomerCodes: that customer's code alone. @RetId and
-- @XmlLength tell how the chosen customer's id was given ('LOG' when from a customer log) and are not needed here.
CREATE PROCEDURE prCustomerLink
    @UserId varchar(15),
    @StateColumn varchar(100),
    @State varchar(15),
    @DistributorId varchar(15),
    @IsActive varchar(1),
    @HasSale varchar(1),
    @Code varchar(50),
    @CustomerCodes varchar(50),
    @RetId varchar(10),
    @XmlLength varchar(5)
AS
BEGIN
    SELECT l.Id, l.Code, d.Distributor, l.Name, ISNULL(c.Party, '') AS Party, ISNULL(l.LicenceType, '') AS LicenceType,
           ISNULL(l.LicenceNo, '') AS LicenceNo, ISNULL(l.TargetId, '') AS TargetId
    FROM CustomerLink l
    INNER JOIN PDistributor d ON d.DistributorId = l.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = l.TargetId
    WHERE l.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND (@DistributorId = '' OR l.DistributorId = @DistributorId)
      AND (@State = '' OR @StateColumn = '' OR d.RegionId = @State)
      AND ((@IsActive = '1' AND ISNULL(l.TargetId, '') = '') OR (@IsActive = '0' AND ISNULL(l.TargetId, '') <> ''))
      AND (@HasSale <> '1' OR EXISTS (SELECT 1 FROM Sales s WHERE s.DistributorId = l.DistributorId AND s.CustomerCode = l.Code))
      AND (@Code = '' OR l.Code LIKE '%' + @Code + '%')
      AND (@CustomerCodes = '' OR l.Code = @CustomerCodes)
    ORDER BY d.Distributor, l.Name
END
