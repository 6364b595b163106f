-- The classification groups (SubGroupMaster GroupId) that apply to items, customers or distributors (Applicable).
CREATE TABLE GroupApplicability (
    GroupID varchar(50) NOT NULL,
    Applicable varchar(50) NOT NULL
)
