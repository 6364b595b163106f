-- Asset Approval Tracking's search: the asset proposals that the user made, waits on or acted on, of an outlet,
-- a proposer, a state, a city (AreaLevelMaster's names), proposed between two dates ('dd-MMM-yyyy') and of a type
-- (1 New Installation, 2 Deallocation, 3 Contract Expired); NULL: any. @ContractExpire is taken and not used: no
-- allocation here names its contract. First one row a proposal with the step it stands at (MaxSerialNo), then each
-- proposal's steps (the proposal, then each approval, rejection or hold) that the progress bar and its pop-up read.
CREATE PROCEDURE prSearchAssetApprovalStage
    @UserId varchar(15),
    @OutletId varchar(15) = NULL,
    @ProposerId varchar(15) = NULL,
    @StateId varchar(100) = NULL,
    @CityId varchar(100) = NULL,
    @FromDate varchar(20) = NULL,
    @ToDate varchar(20) = NULL,
    @ContractExpire varchar(10) = NULL,
    @Type varchar(5) = NULL
AS
BEGIN
    SELECT m.ID INTO #Found
    FROM AssetApprovalMaster m
    LEFT JOIN PCustomer c ON c.CustomerId = m.OutletId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = c.AreaId
    WHERE (m.ProposerUserID = @UserId OR m.NextApproverId = @UserId
           OR EXISTS (SELECT 1 FROM AssetApprovalDetails d WHERE d.AssetApprovalId = m.ID AND d.UserId = @UserId))
      AND (@OutletId IS NULL OR m.OutletId = @OutletId)
      AND (@ProposerId IS NULL OR m.ProposerUserID = @ProposerId)
      AND (@StateId IS NULL OR a.State = @StateId)
      AND (@CityId IS NULL OR a.City = @CityId)
      AND (@FromDate IS NULL OR m.ProposedDate >= CONVERT(datetime, @FromDate))
      AND (@ToDate IS NULL OR m.ProposedDate < DATEADD(dd, 1, CONVERT(datetime, @ToDate)))
      AND (@Type IS NULL OR m.Type = @Type)

    SELECT m.ID, m.OutletId, c.Party AS OutletName, m.Subject, u.Name AS ProposerName,
           REPLACE(CONVERT(CHAR(15), m.ProposedDate, 106), ' ', '-') AS ProposedDate,
           CASE m.Type WHEN 1 THEN 'New Installation' WHEN 2 THEN 'Deallocation' WHEN 3 THEN 'Contract Expired' END AS TypeDescription,
           CASE m.IsApproved WHEN 1 THEN 'Approved' WHEN 2 THEN 'Rejected' WHEN 3 THEN 'On Hold' ELSE 'Pending' END AS Status,
           ISNULL((SELECT MAX(d.SerialNo) FROM AssetApprovalDetails d WHERE d.AssetApprovalId = m.ID), 1) AS MaxSerialNo
    FROM AssetApprovalMaster m
    JOIN #Found f ON f.ID = m.ID
    LEFT JOIN PCustomer c ON c.CustomerId = m.OutletId
    LEFT JOIN PUSER u ON u.UserId = m.ProposerUserID
    ORDER BY m.ID

    SELECT s.ID, s.ProcessFlowDetailsID, s.SerialNo, s.StepRemark, c.Party AS OutletName, m.Subject, s.Remarks, s.ApprovalRemark
    FROM (
        SELECT ID, ProcessFlowDetailsID, 1 AS SerialNo, ProposerRemarks AS Remarks, 'Proposed' AS ApprovalRemark,
               'Proposed on ' + REPLACE(CONVERT(CHAR(15), ProposedDate, 106), ' ', '-') AS StepRemark
        FROM AssetApprovalMaster
        UNION ALL
        SELECT AssetApprovalId, ProcessFlowDetailsID, SerialNo, Remarks,
               CASE ApprovalStatus WHEN 1 THEN 'Approved' WHEN 2 THEN 'Rejected' WHEN 3 THEN 'On Hold' END,
               CASE ApprovalStatus WHEN 1 THEN 'Approved' WHEN 2 THEN 'Rejected' WHEN 3 THEN 'On Hold' END
                   + ' on ' + REPLACE(CONVERT(CHAR(15), ApprovalDate, 106), ' ', '-')
        FROM AssetApprovalDetails
    ) s
    JOIN #Found f ON f.ID = s.ID
    JOIN AssetApprovalMaster m ON m.ID = s.ID
    LEFT JOIN PCustomer c ON c.CustomerId = m.OutletId
    ORDER BY s.ID, s.SerialNo
END
