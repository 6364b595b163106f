-- A report's columns: their alignment in the grid and the export (left, center, right) and their data type, which
-- the export writes numbers and dates by (141's Closing Stock Report).
CREATE TABLE ReportColumnDetails (
    ReportMasterId int NULL,
    ColumnName varchar(200) NULL,
    ColumnAlignment varchar(20) NULL,
    DataType varchar(50) NULL
)
