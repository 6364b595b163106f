-- A distributor's target for a month (1-12) of a financial year ('2024-2025'), of a target type: of a brand
-- (BrandId) when the TARGETTYPE setting is '0', else of an item (ItemId). Quantities are whole numbers: the
-- target screen adds them up as integers.
CREATE TABLE DistributorTarget (
    DistributorId varchar(15) NOT NULL,
    BrandId varchar(15) NULL,
    Year varchar(9) NOT NULL,
    Month int NOT NULL,
    Quantity int NULL,
    Date datetime NULL,
    TargetType int NULL,
    ItemId varchar(15) NULL
)
