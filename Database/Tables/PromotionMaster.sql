-- A distributor's product (DistProductCode, the code of its ItemLink row) on promotion from FromDate to ToDate.
-- The order follows a positional INSERT ... VALUES (ID, DistributorId, DistProductCode, FromDate, ToDate).
CREATE TABLE PromotionMaster (
    ID int NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    DistProductCode varchar(50) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    -- ProductPromotionDetails: 0 for the promotions it saves.
    IsDistributorPromotion bit NULL
)
