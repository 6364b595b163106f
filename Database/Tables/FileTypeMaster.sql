-- The choices of the distributors' sales entry settings, one group a kind (GroupId: ModuleType, FileType, Period,
-- QtyEntered, Unit, Granularity, Display, DisplayScreen); Id is unique over all groups.
-- DistributorId and SubGroupId: DistributorSalesSettingsDetails looks a distributor's file type up with GenClass.AssignToDropDown.
CREATE TABLE FileTypeMaster (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(100) NULL,
    GroupId varchar(50) NULL,
    DistributorId varchar(15) NULL,
    SubGroupId varchar(15) NULL,
    -- A file type's code: DisplayDistributorFileNew reads a distributor's files as TXT (fixed width) or CSV by it.
    ControlId varchar(10) NULL
)
