CREATE TABLE OrganizationTree (
    UserId varchar(15) NOT NULL,
    ParentId varchar(15) NULL,
    -- the division (OrganizationLevel's Id) and the user's level in its tree (editChildParentOrgn lists a level's parents)
    OrgId int NULL,
    DisplayOrder int NULL,
    -- the user's level (OrganizationLevelMaster's Id), which 181's OrganizationLevel shows
    OLMID varchar(15) NULL
)
