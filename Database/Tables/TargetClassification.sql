-- The report controls (REPORTCONTROLMASTER.ControlId) that a target can be classified by.
CREATE TABLE TargetClassification (
    ControlId varchar(50) NOT NULL PRIMARY KEY
)
