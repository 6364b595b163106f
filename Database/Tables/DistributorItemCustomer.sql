-- The customers of the distributors' imports under differential import (the IsDifferentialImport setting): 127's
-- AddGroupFirmMaster renames a group firm's customers here too (FirmName by GroupFirmId).
CREATE TABLE DistributorItemCustomer (
    CustomerId varchar(15) NULL,
    FirmName varchar(100) NULL,
    GroupFirmId varchar(15) NULL
)
