CREATE TABLE ReportControlMaster (
    ControlName varchar(200) NULL,
    ControlId varchar(200) NULL,
    IsApplicable bit NULL,
    IsAreaLevel bit NULL,
    Parameter varchar(200) NULL,
    IsCriteria bit NULL,
    ReferenceColumn varchar(200) NULL,
    IsInvCount bit NULL,
    IsDateControl bit NULL,
    IsSelrarenOrder bit NULL
)
