-- A customer's target of a brand (and its item) for a month (1-12) of a financial year ('2024-2025'), of a
-- target type (3: the weekly plan's party targets); Date is the month's target day.
CREATE TABLE CustomerTarget (
    CustomerId varchar(15) NOT NULL,
    BrandId varchar(15) NULL,
    Year varchar(9) NOT NULL,
    Month int NOT NULL,
    Quantity int NULL,  -- whole units, as SalesmanTarget's and DistributorTarget's: 169's CustomerTarget sums its months with Convert.ToInt32
    Date datetime NULL,
    ItemId varchar(15) NULL,
    TargetType int NULL
)
