-- NonObjectionCertificateMaster's rows as they were when 195's ResendNOCLink sent a distributor's NOC link again
-- (prMoveNOCHistoryData), with the time they were moved (MovedDate).
CREATE TABLE NonObjectionCertificateMaster_History (
    Id int NULL,
    ERPCode varchar(50) NULL,
    Distributor varchar(200) NULL,
    Business varchar(100) NULL,
    NOC_Qtr varchar(20) NULL,
    NOC_SendDatetime datetime NULL,
    RCM_ID varchar(15) NULL,
    CC_ID varchar(15) NULL,
    IsDistributorReplyNOC bit NULL,
    NOC_SendDateTimeByDistributor datetime NULL,
    IsClaimCoordinatorReplyNOC bit NULL,
    NOC_ReplyDateTimeByClaimCoordinator datetime NULL,
    IsApproverReplyNOC bit NULL,
    ApproverReplyDatetime datetime NULL,
    Amount float NULL,
    ApprovedAmount float NULL,
    DeductionAmount float NULL,
    PendingAmount float NULL,
    MovedDate datetime NULL
)
