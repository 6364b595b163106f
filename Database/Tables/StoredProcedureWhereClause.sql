CREATE TABLE StoredProcedureWhereClause (
    Id varchar(50) NOT NULL,
    WhereClause varchar(max) NULL
)
