-- Past links of distributors' items (Code at DistributorId) to the company's items (TargetId: PItem's ItemId), each
-- for FromDate to ToDate, with the link's conversion settings (QuantityInCase, UnitFromVolume, DealerEndConversion).
CREATE TABLE ItemLog (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    Name varchar(200) NULL,
    TargetId varchar(15) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    QuantityInCase bit NULL,
    UnitFromVolume bit NULL,
    DealerEndConversion numeric(18,2) NULL
)
