-- 235's Company Details posts a company's change: its posted items (PItem's CompanyId) are listed with the
-- competitors' items (PItemMasterCompetition) when @IsCompetitor is set, with the company's own (PItemMaster) when not.
CREATE PROCEDURE prPostTransactionsCompany
    @CompanyId varchar(15),
    @IsCompetitor bit
AS
BEGIN
    IF @IsCompetitor = 1
    BEGIN
        INSERT INTO PItemMasterCompetition (ItemId, Item, ItemAlias, IsActive, Volume, BPC, DivisionId, BrandId, FlavourId, ItemTypeId, ItemSizeId, ItemClassId, ItemGroupId)
        SELECT ItemId, Item, ItemAlias, IsActive, Volume, BPC, DivisionId, BrandId, FlavourId, ItemTypeId, ItemSizeId, ItemClassId, ItemGroupId FROM PItemMaster
        WHERE ItemId IN (SELECT ItemId FROM PItem WHERE CompanyId = @CompanyId) AND ItemId NOT IN (SELECT ItemId FROM PItemMasterCompetition)
        DELETE FROM PItemMaster WHERE ItemId IN (SELECT ItemId FROM PItem WHERE CompanyId = @CompanyId)
    END
    ELSE
    BEGIN
        INSERT INTO PItemMaster (ItemId, Item, ItemAlias, IsActive, Volume, BPC, DivisionId, BrandId, FlavourId, ItemTypeId, ItemSizeId, ItemClassId, ItemGroupId)
        SELECT ItemId, Item, ItemAlias, IsActive, Volume, BPC, DivisionId, BrandId, FlavourId, ItemTypeId, ItemSizeId, ItemClassId, ItemGroupId FROM PItemMasterCompetition
        WHERE ItemId IN (SELECT ItemId FROM PItem WHERE CompanyId = @CompanyId) AND ItemId NOT IN (SELECT ItemId FROM PItemMaster)
        DELETE FROM PItemMasterCompetition WHERE ItemId IN (SELECT ItemId FROM PItem WHERE CompanyId = @CompanyId)
    END
END
