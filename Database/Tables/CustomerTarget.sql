-- A customer's target of a brand (and its item) for a month (1-12) of a financial year ('2024-2025'), of a
-- target type (3: the weekly plan's party targets; 2 and 3 also SNOP and AOP, 271's AopNSnop); Date is the month's target day
-- (AopNSnop: the day it was entered). IsDelete is 1 on AopNSnop's current target and 0 on one it replaced; 042's, 047's and
-- 302's eight-value inserts leave it NULL (the stand-in fills a shorter positional VALUES list into the first columns).
CREATE TABLE CustomerTarget (
    CustomerId varchar(15) NOT NULL,
    BrandId varchar(15) NULL,
    Year varchar(9) NOT NULL,
    Month int NOT NULL,
    Quantity int NULL,  -- whole units, as SalesmanTarget's and DistributorTarget's: 169's CustomerTarget sums its months with Convert.ToInt32
    Date datetime NULL,
    ItemId varchar(15) NULL,
    TargetType int NULL,
    IsDelete bit NULL
)
