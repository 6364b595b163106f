-- A distributor's no objection certificate (NOC) for a quarter, one row a business unit: sent to the distributor
-- (NOC_SendDatetime), answered by the distributor, the claim coordinator (CC_ID) and the approver (RCM_ID), with the
-- amounts claimed, approved (credit notes), deducted and pending.
CREATE TABLE NonObjectionCertificateMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ERPCode varchar(50) NULL,
    Distributor varchar(200) NULL,
    Business varchar(100) NULL,
    NOC_Qtr varchar(20) NULL,
    NOC_SendDatetime datetime NULL,
    RCM_ID varchar(15) NULL,
    CC_ID varchar(15) NULL,
    IsDistributorReplyNOC bit NULL DEFAULT 0,
    NOC_SendDateTimeByDistributor datetime NULL,
    IsClaimCoordinatorReplyNOC bit NULL DEFAULT 0,
    NOC_ReplyDateTimeByClaimCoordinator datetime NULL,
    IsApproverReplyNOC bit NULL DEFAULT 0,
    ApproverReplyDatetime datetime NULL,
    Amount float NULL,
    ApprovedAmount float NULL,
    DeductionAmount float NULL,
    PendingAmount float NULL
)
