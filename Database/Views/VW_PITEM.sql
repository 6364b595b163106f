CREATE VIEW VW_PITEM AS
SELECT ItemId, Item, ItemAlias, BrandId, Brand, DivisionId, Division, CompanyId, ItemTypeId,
    -- 136's Item Master fills its flavour, size, type, class and group lists from these.
    FlavourId, Flavour, ItemSizeId, ItemSize, ItemType, ItemClassId, ItemClass, ItemGroupId, ItemGroup,
    -- 285's Sales and Competition Sales YTD Report fills its item sub-group list from these; 286's Executive Target Vs
    -- Achievement lists the own brands' items (Flag 1).
    ItemSubGroupId, ItemSubGroup, Flag,
    -- 181's New Link marks a closed item by it.
    IsActive FROM PItem
