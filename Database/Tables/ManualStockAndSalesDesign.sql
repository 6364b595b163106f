-- The layout of the distributors' manual stock and sales sheet (114's ManualStockSalesExcel, 280's ManualSalesStock):
-- row 1 names the items' source (Source, its id column BoundData and name column DisplayData; the source has
-- DistributorId and InsertDate); each row above 1 is a column of the sheet (Description its heading, Visible whether it
-- is shown), which the sheet fills by its Id: 2 the opening stock (ManualStockAndSales), 3 the month's purchases, 4 to 6
-- figures entered, 7 to 18 the totals worked out from them.
CREATE TABLE ManualStockAndSalesDesign (
    Id int NOT NULL PRIMARY KEY,
    Type varchar(50) NULL,
    [Key] varchar(50) NULL,
    Target varchar(100) NULL,
    Visible bit NULL,
    Description varchar(100) NULL,
    Size int NULL,
    DisplayData varchar(100) NULL,
    BoundData varchar(100) NULL,
    Source varchar(100) NULL
)
