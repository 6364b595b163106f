-- Before 195's ResendNOCLink sends the NOC link again (link type 1, to the distributor), the NOCs of the distributors
-- @ERPCodes (comma separated ECC codes) for this NOC quarter (NOC_Qtr: the quarter before this one, 'Sep-2026') and
-- their claims are moved into NonObjectionCertificateMaster_History and NonObjectionCertificateDetails_History, so that
-- the mail job (204's SendPendingNOCMailToDistributor, prGetNOCDistributorsList) opens a fresh NOC for each.
CREATE PROCEDURE prMoveNOCHistoryData
    @ERPCodes varchar(max)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Qtr varchar(20)
    SET @Qtr = CASE DATEPART(QUARTER, GETDATE()) WHEN 1 THEN 'Dec-' + CAST(DATEPART(year, GETDATE()) - 1 AS varchar)
        WHEN 2 THEN 'Mar-' + CAST(DATEPART(year, GETDATE()) AS varchar) WHEN 3 THEN 'Jun-' + CAST(DATEPART(year, GETDATE()) AS varchar)
        ELSE 'Sep-' + CAST(DATEPART(year, GETDATE()) AS varchar) END

    INSERT INTO NonObjectionCertificateDetails_History (Id, NOCMasterId, ERPCode, Business, ClaimStatus, ClaimMonth, ClaimYear,
        ClaimType, Party, ClaimAmount, DistributorRemarks, ClaimAging, QualityOfNOC, DateOfReply, CNNO, CNDate,
        ApprovedClaimAmount, DeductionClaimAmount, PendingClaimAmount, ApproverRemarks, MovedDate)
    SELECT d.Id, d.NOCMasterId, d.ERPCode, d.Business, d.ClaimStatus, d.ClaimMonth, d.ClaimYear, d.ClaimType, d.Party,
        d.ClaimAmount, d.DistributorRemarks, d.ClaimAging, d.QualityOfNOC, d.DateOfReply, d.CNNO, d.CNDate,
        d.ApprovedClaimAmount, d.DeductionClaimAmount, d.PendingClaimAmount, d.ApproverRemarks, GETDATE()
    FROM NonObjectionCertificateDetails d
    WHERE d.NOCMasterId IN (SELECT m.Id FROM NonObjectionCertificateMaster m
        WHERE m.NOC_Qtr = @Qtr AND CHARINDEX(',' + m.ERPCode + ',', ',' + @ERPCodes + ',') > 0)

    DELETE FROM NonObjectionCertificateDetails
    WHERE NOCMasterId IN (SELECT m.Id FROM NonObjectionCertificateMaster m
        WHERE m.NOC_Qtr = @Qtr AND CHARINDEX(',' + m.ERPCode + ',', ',' + @ERPCodes + ',') > 0)

    INSERT INTO NonObjectionCertificateMaster_History (Id, ERPCode, Distributor, Business, NOC_Qtr, NOC_SendDatetime, RCM_ID,
        CC_ID, IsDistributorReplyNOC, NOC_SendDateTimeByDistributor, IsClaimCoordinatorReplyNOC,
        NOC_ReplyDateTimeByClaimCoordinator, IsApproverReplyNOC, ApproverReplyDatetime, Amount, ApprovedAmount,
        DeductionAmount, PendingAmount, MovedDate)
    SELECT Id, ERPCode, Distributor, Business, NOC_Qtr, NOC_SendDatetime, RCM_ID, CC_ID, IsDistributorReplyNOC,
        NOC_SendDateTimeByDistributor, IsClaimCoordinatorReplyNOC, NOC_ReplyDateTimeByClaimCoordinator, IsApproverReplyNOC,
        ApproverReplyDatetime, Amount, ApprovedAmount, DeductionAmount, PendingAmount, GETDATE()
    FROM NonObjectionCertificateMaster
    WHERE NOC_Qtr = @Qtr AND CHARINDEX(',' + ERPCode + ',', ',' + @ERPCodes + ',') > 0

    DELETE FROM NonObjectionCertificateMaster
    WHERE NOC_Qtr = @Qtr AND CHARINDEX(',' + ERPCode + ',', ',' + @ERPCodes + ',') > 0
END
