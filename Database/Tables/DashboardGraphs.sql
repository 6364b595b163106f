-- The dashboard's graphs (203's DashBoardGraph): GraphExeStmt is the web address that the graph's JSON rows are fetched
-- from (@UserId, @Filters, @Region, @FromDate and @ToDate replaced); DisplayType 'graph' or 'other' (GraphType
-- 'tabular', 'leveltabular', 'content').
CREATE TABLE DashboardGraphs (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    GraphName varchar(100) NULL,
    GraphExeStmt varchar(2000) NULL,
    GraphType varchar(50) NULL,
    Filter varchar(500) NULL,
    DisplayType varchar(50) NULL,
    IsMonthInclude bit NULL,
    ApplicableUOM varchar(500) NULL
)
