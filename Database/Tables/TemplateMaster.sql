CREATE TABLE TemplateMaster (
    Id int NOT NULL PRIMARY KEY,
    TemplateName varchar(100) NOT NULL,
    IsActive bit NULL,
    WhereClause varchar(1000) NULL
)
