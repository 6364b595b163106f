-- 188's PointsDefination: the points of an item classification value (POINTCATEGORY's, by its id) over a period.
CREATE TABLE PointsDefination (
    ClassificationId varchar(15) NULL,
    Points float NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    InsertBy varchar(15) NULL,
    InsertDate datetime NULL,
    EditedBy varchar(15) NULL,
    EditedDate datetime NULL
)
