-- A salesman's target of an item for a month (1-12) of a financial year ('2024-2025'), of a target type: whole units
-- (SalesmanTarget.aspx sums its months as integers).
CREATE TABLE SalesmanTarget (
    UserId varchar(15) NOT NULL,
    ItemId varchar(15) NOT NULL,
    Year varchar(9) NOT NULL,
    Month int NOT NULL,
    Quantity int NULL,
    TargetType int NULL
)
