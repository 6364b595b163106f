-- NOC details report (106's NOCDetailsReport), written from its page. @Mode 1 (the page's first load): the regions,
-- business units and distributors (ECC code, name) of the distributors' tracker (Tracker_10), the Tracker_10 column
-- that the page's lists filter by the login (empty: every user sees all) and the commercial owners (the approvers,
-- RCM_ID, of the NOCs).
-- @Mode 2: the NOCs of the quarter @Period ('MAR-2024': the quarter's end month and year, as NOC_Qtr holds it), one
-- row a claim the distributor listed (a NOC without claims: one row), with the distributor's, the claim
-- coordinator's and the commercial owner's (approver's) replies and the credit note, deduction and pending amount of
-- each claim; then a total row, last. @Region, @Business, @RCM and @RDS (ECC codes) are comma separated lists,
-- empty for all; @ClaimAgeing and @ClaimStatus the claim's ageing and status as the distributor gave them, empty for
-- all. SrNo comes first (the page's export drops it); ECC codes carry the page's text marker 'ZZZZZ:'.
CREATE PROCEDURE prNOCDetailsReport
    @LoginId varchar(15),
    @Region varchar(max),
    @Business varchar(max),
    @RCM varchar(max),
    @Period varchar(20),
    @RDS varchar(max),
    @ClaimAgeing varchar(50),
    @ClaimStatus varchar(100),
    @Mode int
AS
BEGIN
    SET NOCOUNT ON
    IF @Mode = 1
    BEGIN
        SELECT DISTINCT Region AS Id, Region AS Name FROM Tracker_10 WHERE ISNULL(IsDelete, 0) = 0 AND Region <> '' ORDER BY Region
        SELECT DISTINCT [Business unit] AS Id, [Business unit] AS Name FROM Tracker_10 WHERE ISNULL(IsDelete, 0) = 0 AND [Business unit] <> '' ORDER BY [Business unit]
        SELECT DISTINCT [ECC code] AS Id, [Name of the RDS] AS Name FROM Tracker_10 WHERE ISNULL(IsDelete, 0) = 0 AND [ECC code] <> '' ORDER BY [Name of the RDS]
        SELECT '' AS ColumnName
        SELECT DISTINCT m.RCM_ID AS Id, u.Name AS Name FROM NonObjectionCertificateMaster m INNER JOIN UserMaster u ON u.Id = m.RCM_ID ORDER BY u.Name
    END
    ELSE
    BEGIN
        CREATE TABLE #NOCDetails (SrNo int IDENTITY(1,1), Region varchar(50), Business varchar(100), ERPCode varchar(60),
            Distributor varchar(200), CommercialOwner varchar(200), SentOn varchar(20), ReplyByDistributor varchar(3),
            ClaimStatus varchar(100), ClaimMonth varchar(20), ClaimYear varchar(10), ClaimType varchar(50), Party varchar(200),
            ClaimAmount float, ClaimAging varchar(50), ReplyByClaimCoordinator varchar(3), ReplyByCommercialOwner varchar(3),
            CNNO varchar(50), CNAmount float, DeductionAmount float, PendingAmount float)

        INSERT INTO #NOCDetails (Region, Business, ERPCode, Distributor, CommercialOwner, SentOn, ReplyByDistributor,
            ClaimStatus, ClaimMonth, ClaimYear, ClaimType, Party, ClaimAmount, ClaimAging, ReplyByClaimCoordinator,
            ReplyByCommercialOwner, CNNO, CNAmount, DeductionAmount, PendingAmount)
        SELECT ISNULL(t.Region, ''), m.Business, 'ZZZZZ:' + m.ERPCode, m.Distributor, ISNULL(u.Name, ''),
            FORMAT(m.NOC_SendDatetime, 'dd-MMM-yyyy'),
            CASE WHEN ISNULL(m.IsDistributorReplyNOC, 0) = 1 THEN 'Yes' ELSE 'No' END,
            d.ClaimStatus, d.ClaimMonth, d.ClaimYear, d.ClaimType, d.Party, d.ClaimAmount, d.ClaimAging,
            CASE WHEN ISNULL(m.IsClaimCoordinatorReplyNOC, 0) = 1 THEN 'Yes' ELSE 'No' END,
            CASE WHEN ISNULL(m.IsApproverReplyNOC, 0) = 1 THEN 'Yes' ELSE 'No' END,
            d.CNNO, d.ApprovedClaimAmount, d.DeductionClaimAmount, d.PendingClaimAmount
        FROM NonObjectionCertificateMaster m
        LEFT JOIN (SELECT [ECC code] AS ERPCode, MAX(Region) AS Region FROM Tracker_10 WHERE ISNULL(IsDelete, 0) = 0 GROUP BY [ECC code]) t ON t.ERPCode = m.ERPCode
        LEFT JOIN UserMaster u ON u.Id = m.RCM_ID
        LEFT JOIN NonObjectionCertificateDetails d ON d.NOCMasterId = m.Id AND d.Business = m.Business
        WHERE UPPER(m.NOC_Qtr) = UPPER(@Period)
          AND (@Region = '' OR CHARINDEX(',' + t.Region + ',', ',' + @Region + ',') > 0)
          AND (@Business = '' OR CHARINDEX(',' + m.Business + ',', ',' + @Business + ',') > 0)
          AND (@RCM = '' OR CHARINDEX(',' + m.RCM_ID + ',', ',' + @RCM + ',') > 0)
          AND (@RDS = '' OR CHARINDEX(',' + m.ERPCode + ',', ',' + @RDS + ',') > 0)
          AND (@ClaimAgeing = '' OR d.ClaimAging = @ClaimAgeing)
          AND (@ClaimStatus = '' OR d.ClaimStatus = @ClaimStatus)
        ORDER BY ISNULL(t.Region, ''), m.Business, m.Distributor, d.Id

        SELECT SrNo, Region, Business AS [Business unit], ERPCode AS [ECC code], Distributor, CommercialOwner AS [Commercial Owner],
            SentOn AS [NOC Sent On], ReplyByDistributor AS [Reply by Distributor], ClaimStatus AS [Claim Status],
            ClaimMonth AS [Claim Month], ClaimYear AS [Claim Year], ClaimType AS [Claim Type], Party AS [Name of the end customer],
            ClaimAmount AS [Claim Amount], ClaimAging AS [Claim Ageing], ReplyByClaimCoordinator AS [Reply by Claim Coordinator],
            ReplyByCommercialOwner AS [Reply by Commercial Owner], CNNO AS [CN NO], CNAmount AS [CN Amount],
            DeductionAmount AS [Deduction Amount], PendingAmount AS [Pending Amount]
        FROM (
            SELECT SrNo, Region, Business, ERPCode, Distributor, CommercialOwner, SentOn, ReplyByDistributor, ClaimStatus,
                ClaimMonth, ClaimYear, ClaimType, Party, ClaimAmount, ClaimAging, ReplyByClaimCoordinator,
                ReplyByCommercialOwner, CNNO, CNAmount, DeductionAmount, PendingAmount, 0 AS TotalRow
            FROM #NOCDetails
            UNION ALL
            SELECT NULL, 'Total', '', '', '', '', '', '', '', '', '', '', '', SUM(ISNULL(ClaimAmount, 0)), '', '', '', '',
                SUM(ISNULL(CNAmount, 0)), SUM(ISNULL(DeductionAmount, 0)), SUM(ISNULL(PendingAmount, 0)), 1
            FROM #NOCDetails
            HAVING COUNT(*) > 0
        ) r
        ORDER BY TotalRow, SrNo
        DROP TABLE #NOCDetails
    END
END
