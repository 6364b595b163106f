-- The claims a distributor lists on a NOC (NOCMasterId), one row a claim, with the claim coordinator's and the
-- approver's reply: the credit note (CNNO, CNDate, ApprovedClaimAmount), the deduction and the amount still pending.
CREATE TABLE NonObjectionCertificateDetails (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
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
    ApproverRemarks varchar(500) NULL
)
