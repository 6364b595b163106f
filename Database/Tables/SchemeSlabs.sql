-- Quantities and rates are float: a field left blank on the slab form is saved as '' (0).
CREATE TABLE SchemeSlabs (
    SchemeId int NOT NULL,
    Slab int NOT NULL,
    LiftingQuantity float NULL,
    FreeItemId varchar(15) NULL,
    FreeItemQuantity float NULL,
    DiscountType varchar(10) NULL,
    DiscountRate float NULL,
    SlabName varchar(100) NULL,
    CashDiscountType int NULL,
    GiftId int NULL,
    GiftQuantity float NULL,
    ContributionPercentage float NULL,
    AdditionalBenefit float NULL,
    PRIMARY KEY (SchemeId, Slab)
)
