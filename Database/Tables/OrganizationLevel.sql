-- The organisation's divisions (levels' groups): OrganizationLevelMaster's OLID and OrganizationTree's OrgId.
CREATE TABLE OrganizationLevel (
    Id varchar(15) NOT NULL PRIMARY KEY,
    Name varchar(100) NULL
)
