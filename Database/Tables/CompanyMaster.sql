-- The companies items belong to; IsCompetitor marks a competitor's (BranchDivisionItem's own items leave those out).
CREATE TABLE CompanyMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    Name varchar(200) NULL,
    Alias varchar(200) NULL,
    IsCompetitor bit NULL
)
