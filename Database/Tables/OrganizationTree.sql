CREATE TABLE OrganizationTree (
    UserId varchar(15) NOT NULL,
    ParentId varchar(15) NULL
)
