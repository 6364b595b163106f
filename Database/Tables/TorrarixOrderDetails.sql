-- The lines of the downloaded orders (TorrarixOrderMaster's ID in MasterId); the INSERT is positional.
CREATE TABLE TorrarixOrderDetails (
    MasterId int NULL,
    OrderId bigint NULL,
    SkuId varchar(50) NULL,
    SelsalixSKUID varchar(15) NULL,
    DistSKUCode varchar(50) NULL,
    Quantity decimal(18, 2) NULL,
    UnitPrice decimal(18, 2) NULL,
    Amount decimal(18, 2) NULL
)
