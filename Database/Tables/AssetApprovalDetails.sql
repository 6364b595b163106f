-- Each step taken on an asset proposal after it was proposed (SerialNo 2, 3 …): ApprovalStatus 1 approved,
-- 2 rejected, 3 on hold; Attachment the files kept for the step, comma separated.
CREATE TABLE AssetApprovalDetails (
    AssetApprovalId int NOT NULL,
    SerialNo int NULL,
    UserId varchar(15) NULL,
    ApprovalDate datetime NULL,
    ApprovalStatus int NULL,
    Remarks varchar(500) NULL,
    Attachment varchar(1000) NULL,
    ProcessFlowDetailsID int NULL,
    IsDelete bit NULL
)
