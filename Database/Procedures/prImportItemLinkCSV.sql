-- Links the approved items (ItemLinkAndLogMappingAuto's Update): each distributor's item (ItemLink, by its Id,
-- distributor and code) gets the company's item (TargetId) of its suggested past link and the conversion settings
-- chosen ('TRUE'/'FALSE' for QuantityInCase and UnitFromVolume). Answers the items linked.
CREATE PROCEDURE prImportItemLinkCSV
    @Data ItemLinkUpdateType READONLY,
    @UserId varchar(15),
    @IpAddress varchar(50),
    @SessionId varchar(100)
AS
BEGIN
    UPDATE ItemLink SET TargetId = d.TargetId,
           QuantityInCase = CASE WHEN d.QuantityInCase = 'TRUE' THEN 1 ELSE 0 END,
           UnitFromVolume = CASE WHEN d.UnitFromVolume = 'TRUE' THEN 1 ELSE 0 END,
           DealerEndConversion = d.DealerEndConversion
    FROM ItemLink INNER JOIN @Data d ON d.UniqueId = ItemLink.ID AND d.DistributorId = ItemLink.DistributorId AND d.Code = ItemLink.Code

    SELECT d.DistributorId, d.Code, d.TargetId FROM @Data d
END
