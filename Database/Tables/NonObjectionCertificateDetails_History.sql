-- NonObjectionCertificateDetails' rows (the claims of a NOC) moved with their NOC into
-- NonObjectionCertificateMaster_History (prMoveNOCHistoryData), with the time they were moved (MovedDate).
CREATE TABLE NonObjectionCertificateDetails_History (
    Id int NULL,
    NOCMasterId int NULL,
    ERPCode varchar(50) NULL,
    Business varchar(100) NULL,
    ClaimStatus varchar(100) NULL,
    ClaimMonth varchar(20) NULL,
    ClaimYear varchar(10) NULL,
    ClaimType varchar(50) NULL,
    Party varchar(200) NULL,
    ClaimAmount float NULL,
    DistributorRemarks varchar(500) NULL,
    ClaimAging varchar(50) NULL,
    QualityOfNOC varchar(50) NULL,
    DateOfReply datetime NULL,
    CNNO varchar(50) NULL,
    CNDate datetime NULL,
    ApprovedClaimAmount float NULL,
    DeductionClaimAmount float NULL,
    PendingClaimAmount float NULL,
    ApproverRemarks varchar(500) NULL,
    MovedDate datetime NULL
)
