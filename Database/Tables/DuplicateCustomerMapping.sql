-- 126's DuplicateCustomerMapping: the tables and columns that hold a customer's id, where an uploaded duplicate code
-- is replaced by the code it maps to.
CREATE TABLE DuplicateCustomerMapping (
    TableName varchar(128) NOT NULL,
    ColumnName varchar(128) NOT NULL
)
