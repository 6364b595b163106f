-- The controls the sales analysis (ReportCriterias_Trans) offers: as rows or columns (IsApplicable; Parameter is
-- the name the report procedure takes) and as filters (IsCriteria; ControlId the filter's list).
CREATE TABLE ReportControlMaster_Inter (
    ControlName varchar(200) NULL,
    ControlId varchar(200) NULL,
    Parameter varchar(200) NULL,
    IsApplicable bit NULL,
    IsCriteria bit NULL
)
