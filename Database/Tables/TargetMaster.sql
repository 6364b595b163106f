-- A target: its name, the level it is set at (DistributionLevel 1 distributor, 2 salesman, 3 party) and whom it is
-- of (TargetOf, as the level's list numbers them: 1 distributor, 2 salesman, 3 party), the item classification it is
-- set on (an item group, or Total), its unit (UOMMaster), its type (SubGroupMaster TARGETTYPE), whether an item filter
-- applies, its period type (DatePeriodType 1: one figure for the whole period, 0: month by month) and the report
-- controls it is shown by (OutputColumns, ReportControlMaster ids, each followed by a comma).
CREATE TABLE TargetMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name varchar(200) NULL,
    DistributionLevel int NULL,
    TargetOf int NULL,
    Classification varchar(50) NULL,
    UOM int NULL,
    TargetType varchar(15) NULL,
    ItemFilterApplicable bit NULL,
    DatePeriodType bit NULL,
    OutputColumns varchar(1000) NULL,
    InsertDate datetime NULL,
    LastEditDate datetime NULL
)
