-- Which classification groups (SubGroupMaster.GroupId) apply to customers and which to items.
CREATE TABLE GroupApplicability (
    GroupId varchar(50) NOT NULL,
    Applicable varchar(20) NOT NULL
)
