-- The NOC mails of 204's NonObjectionCertificate, one row a mail, for this NOC quarter (NOC_Qtr: the quarter before this
-- one, 'Sep-2026'). @ERPCode: the distributors' ECC codes, comma separated ('' for all, type 1 only); @LoginId: the
-- user who answered (not needed to find the mails). Each row gives the NOC quarter (Quarter), the distributor, the
-- mail's sender (the MAILFROM setting), the folder of the mail bodies (the NOCMailBodyFormatPath setting, ending with
-- its separator) and the day the NOC was sent (NOCSentDatetime, ddMMMyyyy, as 077's NOC screen reads it from the link).
-- @ResponseType 1 (SendPendingNOCMailToDistributor, 195's Resend NOC Link): the NOC link to the distributor. A
--   distributor of the tracker (Tracker_10) without a NOC this quarter gets one, sent now, one row a business unit,
--   with its claim coordinator (CC_ID) and approver (RCM_ID); then one row a distributor whose NOC is not answered:
--   ERPCode, its mail (DistributorMailId), its claim coordinator's in copy (CCMails), and ReplyBeforeDate (the day sent
--   plus the days of the NOCExpireLinkAge setting, 'Days,n').
-- @ResponseType 2 (the distributor answered, SendMailOnNOCSubmission): to the claim coordinator (MailTo, the sales
--   coordinator in copy, MailCC), the NOCs answered by the distributor and not by him (UniqueId: their Ids).
-- @ResponseType 3 (the claim coordinator answered): to the approver (RCM), the NOCs answered by the claim coordinator
--   and not by the approver.
-- @ResponseType 4 (the approver answered): to the distributor, the NOCs answered by the approver (UniqueId) and their
--   business units (BusinessUnits).
CREATE PROCEDURE prGetNOCDistributorsList
    @ResponseType int,
    @ERPCode varchar(max),
    @LoginId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Qtr varchar(20), @MailFrom varchar(500), @Path varchar(500), @LinkAge varchar(50), @Days int
    SET @Qtr = CASE DATEPART(QUARTER, GETDATE()) WHEN 1 THEN 'Dec-' + CAST(DATEPART(year, GETDATE()) - 1 AS varchar)
        WHEN 2 THEN 'Mar-' + CAST(DATEPART(year, GETDATE()) AS varchar) WHEN 3 THEN 'Jun-' + CAST(DATEPART(year, GETDATE()) AS varchar)
        ELSE 'Sep-' + CAST(DATEPART(year, GETDATE()) AS varchar) END
    SET @MailFrom = ISNULL((SELECT Name FROM Settings WHERE Id = 'MAILFROM'), '')
    SET @Path = ISNULL((SELECT Name FROM Settings WHERE Id = 'NOCMailBodyFormatPath'), '')
    SET @LinkAge = ISNULL((SELECT Name FROM Settings WHERE Id = 'NOCExpireLinkAge'), '')
    SET @Days = CASE WHEN @LinkAge LIKE 'Days,%' THEN CAST(SUBSTRING(@LinkAge, 6, 10) AS int) ELSE 0 END

    IF @ResponseType = 1
        INSERT INTO NonObjectionCertificateMaster (ERPCode, Distributor, Business, NOC_Qtr, NOC_SendDatetime, RCM_ID, CC_ID,
            IsDistributorReplyNOC, IsClaimCoordinatorReplyNOC, IsApproverReplyNOC)
        SELECT t.[ECC code], MAX(t.[Name of the RDS]), t.[Business unit], @Qtr, GETDATE(), MAX(t.[RCM ID]), MAX(t.[CC ID]), 0, 0, 0
        FROM Tracker_10 t
        WHERE ISNULL(t.IsDelete, 0) = 0 AND (@ERPCode = '' OR CHARINDEX(',' + t.[ECC code] + ',', ',' + @ERPCode + ',') > 0)
          AND NOT EXISTS (SELECT 1 FROM NonObjectionCertificateMaster m WHERE m.ERPCode = t.[ECC code] AND m.NOC_Qtr = @Qtr)
        GROUP BY t.[ECC code], t.[Business unit]

    SELECT m.ERPCode, MAX(m.Distributor) AS Distributor, @Qtr AS Quarter, @MailFrom AS MailFrom, @Path AS MailBodyFormatPath,
        FORMAT(MIN(m.NOC_SendDatetime), 'ddMMMyyyy') AS NOCSentDatetime,
        FORMAT(DATEADD(day, @Days, MIN(m.NOC_SendDatetime)), 'dd-MMM-yyyy') AS ReplyBeforeDate,
        MAX(t.DistributorMailId) AS DistributorMailId, MAX(t.CCMail) AS CCMails,
        CASE @ResponseType WHEN 2 THEN MAX(t.CCMail) WHEN 3 THEN MAX(t.RCMMail) ELSE MAX(t.DistributorMailId) END AS MailTo,
        CASE @ResponseType WHEN 2 THEN MAX(t.SalesCoordinatorMail) ELSE '' END AS MailCC,
        STRING_AGG(CAST(m.Id AS varchar(20)), ',') AS UniqueId, STRING_AGG(m.Business, ',') AS BusinessUnits
    FROM NonObjectionCertificateMaster m
    LEFT JOIN (SELECT [ECC code] AS ERPCode, MAX([Registered email id of CP]) AS DistributorMailId,
            MAX([Claim Coordinator email ID]) AS CCMail, MAX([sales coordinator email id]) AS SalesCoordinatorMail,
            MAX([RCM email ID]) AS RCMMail
        FROM Tracker_10 WHERE ISNULL(IsDelete, 0) = 0 GROUP BY [ECC code]) t ON t.ERPCode = m.ERPCode
    WHERE m.NOC_Qtr = @Qtr
      AND (@ERPCode = '' AND @ResponseType = 1 OR CHARINDEX(',' + m.ERPCode + ',', ',' + @ERPCode + ',') > 0)
      AND (@ResponseType = 1 AND ISNULL(m.IsDistributorReplyNOC, 0) = 0
        OR @ResponseType = 2 AND ISNULL(m.IsDistributorReplyNOC, 0) = 1 AND ISNULL(m.IsClaimCoordinatorReplyNOC, 0) = 0
        OR @ResponseType = 3 AND ISNULL(m.IsClaimCoordinatorReplyNOC, 0) = 1 AND ISNULL(m.IsApproverReplyNOC, 0) = 0
        OR @ResponseType = 4 AND ISNULL(m.IsApproverReplyNOC, 0) = 1)
    GROUP BY m.ERPCode
    ORDER BY m.ERPCode
END
