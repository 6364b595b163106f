-- An asset proposal (a new installation, a deallocation, an expired contract) for an outlet, and where its
-- approval stands: IsApproved 0 pending, 1 approved, 2 rejected, 3 on hold; NextApproverId the user it waits on.
CREATE TABLE AssetApprovalMaster (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OutletId varchar(15) NULL,
    ProcessFlowDetailsID int NULL,
    ProposerUserID varchar(15) NULL,
    ProposedDate datetime NULL,
    ProposerRemarks nvarchar(500) NULL,
    IsApproved int NULL,
    ApproverRemarks varchar(500) NULL,
    Type int NULL,
    Subject varchar(200) NULL,
    AssetId varchar(15) NULL,
    NextApproverId varchar(15) NULL
)
