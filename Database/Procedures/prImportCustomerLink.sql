-- Links the approved pairs (CustomerLinkAndLogMappingAuto): each distributor's customer (CustomerLink, by
-- distributor and code) gets the company's customer (TargetId) of its suggested past link. Answers the pairs
-- linked.
CREATE PROCEDURE prImportCustomerLink
    @Data CustomerLinkApproveType READONLY,
    @UserId varchar(15)
AS
BEGIN
    UPDATE CustomerLink SET TargetId = d.TargetId, IsLinkUpdated = 1
    FROM CustomerLink INNER JOIN @Data d ON d.DistributorId = CustomerLink.DistributorId AND d.CustomerCode = CustomerLink.Code
    WHERE d.IsChecked = 1

    SELECT d.DistributorId, d.CustomerCode, d.TargetId FROM @Data d WHERE d.IsChecked = 1
END
