-- A target's filters (TargetDetails' criteria): for each report control (ApplicableFor, ReportControlMaster.ControlId)
-- the entities it includes or, when Include is false, excludes (EntityId: their ids, quoted, each followed by ", ").
CREATE TABLE TargetFilterApplicability (
    TargetMasterId int NOT NULL,
    ApplicableFor varchar(50) NULL,
    EntityId varchar(4000) NULL,
    Include bit NULL
)
