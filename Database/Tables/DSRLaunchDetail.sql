-- The planned and actual volume of each item size of a launch entry (DSRLaunch).
CREATE TABLE DSRLaunchDetail (
    DSRLaunchId varchar(15) NOT NULL,
    ItemSizeId varchar(15) NOT NULL,
    PlannedQty decimal(18,2) NULL,
    ActualQty decimal(18,2) NULL
)
