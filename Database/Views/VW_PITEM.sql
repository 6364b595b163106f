CREATE VIEW VW_PITEM AS
SELECT ItemId, Item, ItemAlias, BrandId, Brand, DivisionId, Division, CompanyId, ItemTypeId FROM PItem
