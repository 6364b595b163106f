-- The rows of CustomerDivisionSalesman as they were before a change (SELECT *, GETDATE()), with the time they were logged.
CREATE TABLE CustomerDivisionSalesman_Log (
    CustomerId varchar(15) NOT NULL,
    DivisionId varchar(15) NULL,
    UserId varchar(15) NULL,
    -- ParentIdList before Salesman: 211's CustomerDetails adds a new customer's rows by position in this order
    -- (customer, division, salesman's id, parent list, salesman's name, from date), as 126's and 255's inserts do.
    ParentIdList varchar(1000) NULL,
    Salesman varchar(100) NULL,
    FromDate datetime NULL,
    LogDate datetime NULL
)
