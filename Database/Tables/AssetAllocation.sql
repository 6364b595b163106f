-- The asset each user holds now (AssetAllocation's allocate inserts by position).
CREATE TABLE AssetAllocation (
    AssetId varchar(15) NOT NULL,
    AllocatedToId int NULL,
    AllocatedFromDate datetime NULL,
    CreatedDate datetime NULL,
    LastEditDate datetime NULL,
    CreatedById varchar(15) NULL,
    -- 197's AssetContractAllocationFlow: the contract and the approved proposal the asset is allocated under, the day it was installed
    ContractId int NULL,
    AssetApprovalId int NULL,
    InstalledDate datetime NULL,
    Id int IDENTITY(1,1) NOT NULL
)
