-- NOC summary report (098's NOCSummaryReport), written from its page. @Mode 1 (the page's first load): the regions
-- and business units of the distributors' tracker (Tracker_10), the Tracker_10 column that the page's lists filter by
-- the login (empty: every user sees all) and the commercial owners (the approvers, RCM_ID, of the NOCs).
-- @Mode 2: the NOCs of the quarter @Period ('MAR-2024': the quarter's end month and year, as NOC_Qtr holds it) by
-- region and business unit: how many were sent, answered by the distributor, pending the distributor's reply,
-- answered by the claim coordinator and by the approver, and their amounts. @Region, @Business and @RCM are comma
-- separated lists, empty for all.
CREATE PROCEDURE prNOCSummaryReport
    @LoginId varchar(15),
    @Region varchar(max),
    @Business varchar(max),
    @RCM varchar(max),
    @Period varchar(20),
    @Mode int
AS
BEGIN
    IF @Mode = 1
    BEGIN
        SELECT DISTINCT Region AS Id, Region AS Name FROM Tracker_10 WHERE ISNULL(IsDelete, 0) = 0 AND Region <> '' ORDER BY Region
        SELECT DISTINCT [Business unit] AS Id, [Business unit] AS Name FROM Tracker_10 WHERE ISNULL(IsDelete, 0) = 0 AND [Business unit] <> '' ORDER BY [Business unit]
        SELECT '' AS ColumnName
        SELECT DISTINCT m.RCM_ID AS Id, u.Name AS Name FROM NonObjectionCertificateMaster m INNER JOIN UserMaster u ON u.Id = m.RCM_ID ORDER BY u.Name
    END
    ELSE
    BEGIN
        SELECT ISNULL(t.Region, '') AS Region, m.Business AS [Business unit], COUNT(*) AS [NOC SENT],
            SUM(CASE WHEN ISNULL(m.IsDistributorReplyNOC, 0) = 1 THEN 1 ELSE 0 END) AS [REPLIED BY BD],
            SUM(CASE WHEN ISNULL(m.IsDistributorReplyNOC, 0) = 1 THEN 0 ELSE 1 END) AS [PENDING REPLY BY BD],
            SUM(CASE WHEN ISNULL(m.IsClaimCoordinatorReplyNOC, 0) = 1 THEN 1 ELSE 0 END) AS [REPLIED BY CLAIM COORDINATOR],
            SUM(CASE WHEN ISNULL(m.IsApproverReplyNOC, 0) = 1 THEN 1 ELSE 0 END) AS [APPROVED],
            SUM(ISNULL(m.Amount, 0)) AS [CLAIM AMOUNT], SUM(ISNULL(m.ApprovedAmount, 0)) AS [APPROVED AMOUNT],
            SUM(ISNULL(m.DeductionAmount, 0)) AS [DEDUCTION AMOUNT], SUM(ISNULL(m.PendingAmount, 0)) AS [PENDING AMOUNT]
        FROM NonObjectionCertificateMaster m
        LEFT JOIN (SELECT [ECC code] AS ERPCode, MAX(Region) AS Region FROM Tracker_10 WHERE ISNULL(IsDelete, 0) = 0 GROUP BY [ECC code]) t ON t.ERPCode = m.ERPCode
        WHERE UPPER(m.NOC_Qtr) = UPPER(@Period)
          AND (@Region = '' OR CHARINDEX(',' + t.Region + ',', ',' + @Region + ',') > 0)
          AND (@Business = '' OR CHARINDEX(',' + m.Business + ',', ',' + @Business + ',') > 0)
          AND (@RCM = '' OR CHARINDEX(',' + m.RCM_ID + ',', ',' + @RCM + ',') > 0)
        GROUP BY ISNULL(t.Region, ''), m.Business
        ORDER BY ISNULL(t.Region, ''), m.Business
    END
END
