-- The brands that carry an alias, with it (078's ShipmentSummary lists them and reports on the alias).
CREATE VIEW vw_BrandAlias
AS
SELECT DISTINCT Brand AS BrandName, BrandAlias
FROM PItem
WHERE BrandAlias IS NOT NULL AND BrandAlias <> ''
