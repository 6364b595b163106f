CREATE TABLE UOMMaster (
    Id int NOT NULL PRIMARY KEY,
    UOMDescription varchar(100) NULL,
    IsQuantity bit NULL,
    Formula varchar(100) NULL
)
