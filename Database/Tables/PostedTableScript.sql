-- The posted tables that Posted Table Creation can build again, each with the procedure that builds it (its Script:
-- the procedure's name, then its parameters; @FromDate,@ToDate for PDATE, whose dates the screen asks for).
CREATE TABLE PostedTableScript (
    TableName varchar(100) NOT NULL,
    Script varchar(500) NULL
)
