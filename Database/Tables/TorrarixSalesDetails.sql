-- The lines of the sales to send to the order service (TorrarixSalesMaster's ID in SalesMasterID): the service's
-- SKU id, the company's item and the distributor's code.
CREATE TABLE TorrarixSalesDetails (
    SalesMasterID int NULL,
    SkuID varchar(50) NULL,
    SelsalixSKUID varchar(15) NULL,
    DistSKUCode varchar(50) NULL,
    Cases decimal(18, 2) NULL,
    Units decimal(18, 2) NULL,
    Rate decimal(18, 2) NULL
)
