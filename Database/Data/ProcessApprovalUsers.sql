-- Who takes each step of process 1 (the asset approval) in 278's Asset Approval System: any salesman proposes, the
-- proposer's parent approves step 2, and the administrator (user 1) step 3.
INSERT INTO ProcessApprovalUsers (ID, ProcessFlowDetailsId, ApprovalGroupType, ApprovalGroupTYpeByID, WhereClause) VALUES (1, 1, 'SALESMAN', NULL, NULL)
INSERT INTO ProcessApprovalUsers (ID, ProcessFlowDetailsId, ApprovalGroupType, ApprovalGroupTYpeByID, WhereClause) VALUES (2, 2, 'PARENT', NULL, NULL)
INSERT INTO ProcessApprovalUsers (ID, ProcessFlowDetailsId, ApprovalGroupType, ApprovalGroupTYpeByID, WhereClause) VALUES (3, 3, 'USER', '1', NULL)
