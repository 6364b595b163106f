-- The dashboard's graph tabs (a URL makes a tab a page of its own).
CREATE TABLE DashboardGraphTabs (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TabName varchar(100) NULL,
    TabSequence int NULL,
    DisplayOnLoad bit NULL,
    Filter varchar(500) NULL,
    IsDefault bit NULL,
    IsDisplay bit NULL,
    URL varchar(500) NULL,
    IsUOMApplicable bit NULL
)
