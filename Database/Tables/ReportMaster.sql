-- The reports whose columns ReportColumnDetails describes (141's Closing Stock Report reads ReportId 'ClosingStockReport').
CREATE TABLE ReportMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ReportId varchar(100) NULL
)
