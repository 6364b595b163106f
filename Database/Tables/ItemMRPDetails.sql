-- The octroi reimbursement amount of an item in each octroi zone (CostCard's save; positional insert: ItemMRPID, ZoneID, Amount).
CREATE TABLE ItemMRPDetails (
    ItemMRPID varchar(15) NOT NULL,
    ZoneID varchar(15) NOT NULL,
    Amount decimal(18,2) NULL
)
