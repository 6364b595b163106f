-- The company's financial years (170's Distributor Weekly Tracker offers the years from the first one's start).
CREATE TABLE FinancialYear (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FromDate datetime NULL,
    ToDate datetime NULL
)
