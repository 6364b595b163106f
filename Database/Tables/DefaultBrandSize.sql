-- The item whose size a brand's reports pick first (316's TSM Summary selects its size when the brand is chosen).
CREATE TABLE DefaultBrandSize (
    BrandId varchar(15) NOT NULL,
    ItemId varchar(15) NULL
)
