-- A distributor's item code linked to the company's item (TargetId) batch by batch; 163's NewItemLink moves a
-- deleted dated link's batch rows to the distributor's unknown item.
CREATE TABLE BatchItemLink (
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    TargetId varchar(15) NULL
)
