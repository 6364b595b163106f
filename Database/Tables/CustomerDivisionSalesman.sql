CREATE TABLE CustomerDivisionSalesman (
    CustomerId varchar(15) NOT NULL,
    DivisionId varchar(15) NULL,
    UserId varchar(15) NULL,
    Salesman varchar(100) NULL,
    ParentIdList varchar(1000) NULL,
    FromDate datetime NULL
)
