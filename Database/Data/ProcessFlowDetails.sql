-- Process 1's steps: the proposal, then two approvals (the progress bar's first three steps).
INSERT INTO ProcessFlowDetails (ID, ProcessId, SrNo, StepAlias) VALUES (1, 1, 1, 'Proposed')
INSERT INTO ProcessFlowDetails (ID, ProcessId, SrNo, StepAlias) VALUES (2, 1, 2, 'Approval 1')
INSERT INTO ProcessFlowDetails (ID, ProcessId, SrNo, StepAlias) VALUES (3, 1, 3, 'Approval 2')
