-- The items of a promotion (ProductPromotionDetails): each target item's ratio and which of sales, purchases and
-- adjustments it is reversed from or added to. The order follows its positional INSERT ... VALUES.
CREATE TABLE PromotionDetails (
    PromotionId int NOT NULL,
    TargetID varchar(15) NULL,
    Ratio decimal(18,2) NULL,
    ReverseFromSale bit NULL,
    AddtoSales bit NULL,
    ReverseFromPurchase bit NULL,
    AddtoPurchase bit NULL,
    ReverseFromAdjustment bit NULL,
    AddtoAdjustment bit NULL
)
