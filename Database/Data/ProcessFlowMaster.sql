-- The asset approval process: Asset Approval Tracking approves in process 1 (it reads its last step there).
INSERT INTO ProcessFlowMaster (ID, ProcessName) VALUES (1, 'Asset Approval')
