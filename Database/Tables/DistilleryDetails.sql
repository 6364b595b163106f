-- A distillery's groups (GroupId 'AREA': its areas, SubGroupId the area's id); 170's Distillery Master finds
-- distilleries by area through it.
CREATE TABLE DistilleryDetails (
    DistilleryId varchar(15) NOT NULL,
    GroupId varchar(50) NULL,
    SubGroupId varchar(15) NULL
)
