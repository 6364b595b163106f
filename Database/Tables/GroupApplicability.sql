-- Which groups (ReportControlMaster.ControlId) apply to items, customers, distributors or geography.
CREATE TABLE GroupApplicability (
    Applicable varchar(50) NOT NULL,
    GroupId varchar(50) NOT NULL
)
