-- Who approves a step, by the outlet's place: an outlet whose <ControlId>ID (e.g. RegionId) is ControlValue
-- waits at step StepNo on ApproverId.
CREATE TABLE ProcessFlowApproval (
    ProcessFlowDetailsID int NOT NULL,
    StepNo int NULL,
    ControlId varchar(50) NULL,
    ControlValue varchar(15) NULL,
    ApproverId varchar(15) NULL
)
