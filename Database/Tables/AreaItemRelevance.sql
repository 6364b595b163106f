-- The items sold in an area (with the ids of the areas above it, and its own, in AreaParentId, as AreaParentList's):
-- 116's OnlineEntry offers a distributor the items relevant to its area, above it or below it.
CREATE TABLE AreaItemRelevance (
    AreaId varchar(15) NOT NULL,
    ItemId varchar(15) NOT NULL,
    AreaParentId varchar(4000) NULL
)
