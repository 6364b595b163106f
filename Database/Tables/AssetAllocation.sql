-- The asset each user holds now (AssetAllocation's allocate inserts by position).
CREATE TABLE AssetAllocation (
    AssetId varchar(15) NOT NULL,
    AllocatedToId varchar(15) NULL,
    AllocatedFromDate datetime NULL,
    CreatedDate datetime NULL,
    LastEditDate datetime NULL,
    CreatedById varchar(15) NULL
)
