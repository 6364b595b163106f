CREATE VIEW VW_PITEM AS
SELECT ItemId, Item, ItemAlias, BrandId, Brand, DivisionId, Division, CompanyId, ItemTypeId,
    -- 136's Item Master fills its flavour, size, type, class and group lists from these.
    FlavourId, Flavour, ItemSizeId, ItemSize, ItemType, ItemClassId, ItemClass, ItemGroupId, ItemGroup,
    -- 286's Executive Target Vs Achievement: the own brands' items (Flag 1).
    Flag FROM PItem
