-- Past allocations: a row each time an asset moves to another user or is taken back (inserted by position).
CREATE TABLE AssetAllocationHistory (
    AssetId varchar(15) NOT NULL,
    AllocatedToId varchar(15) NULL,
    AllocatedFromId varchar(15) NULL,
    AllocatedFromDate datetime NULL,
    AllocatedToDate datetime NULL,
    HistoryDate datetime NULL,
    CreatedDate datetime NULL,
    CreatedById varchar(15) NULL,
    ModifiedDate datetime NULL,
    ModifiedById varchar(15) NULL,
    DeAllocatedDate datetime NULL,
    Remarks varchar(500) NULL,
    -- 197's AssetContractAllocationFlow names these when it takes an asset back
    AllocatedDate datetime NULL,
    InsertedDate datetime NULL,
    InsertedById varchar(15) NULL,
    ContractId int NULL,
    AssetApprovalId int NULL,
    InstalledDate datetime NULL,
    IsContractExpiry bit NULL
)
