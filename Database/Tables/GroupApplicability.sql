-- Which groups (ReportControlMaster.ControlId) apply to items, customers, distributors or geography.
CREATE TABLE GroupApplicability (
    GroupId varchar(50) NOT NULL,
    Applicable varchar(50) NOT NULL
)
