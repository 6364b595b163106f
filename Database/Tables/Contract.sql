-- An approved asset proposal's contract (197's AssetContractAllocationFlow): the outlet, the asset type, the contract's
-- dates, the names of its uploaded images (comma-separated), the proposal (AssetApprovalMaster) and who made it, when.
CREATE TABLE Contract (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CustomerId varchar(15) NULL,
    AssetTypeId varchar(15) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    Images varchar(4000) NULL,
    AssetApprovalId int NULL,
    CreatedById varchar(15) NULL,
    CreatedDate datetime NULL
)
