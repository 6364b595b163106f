-- The items that 095's quality-check reports cover: those of the comma-separated @DivisionId and @BrandId ('' for
-- all), each with the units a quantity is divided by for the chosen UOM (@Conv, its ConvToBase: 'PITEM.BPC' counts
-- in the item's BPC, otherwise in the items' own units).
CREATE FUNCTION fnQualityCheckItems (@Conv varchar(50), @DivisionId varchar(8000), @BrandId varchar(8000))
RETURNS TABLE
AS
RETURN
    SELECT ItemId, Item, CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND BPC > 0 THEN BPC ELSE 1 END AS Units FROM PItem
    WHERE (@DivisionId = '' OR CHARINDEX(',' + CAST(CAST(DivisionId AS int) AS varchar(15)) + ',', ',' + @DivisionId + ',') > 0)
      AND (@BrandId = '' OR CHARINDEX(',' + CAST(CAST(BrandId AS int) AS varchar(15)) + ',', ',' + @BrandId + ',') > 0)
