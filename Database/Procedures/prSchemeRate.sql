-- Scheme Rate report (SchemeRate.aspx): the cash discount scheme @SchemeId's rates, for each of its items
-- (SchemeDetails ITEM) of the division @Division ('' any) and each of its cash discount slabs (DiscountType 'c'):
-- the quantity to lift and the discount rate the slab gives. @LoginId is passed by the page and not read.
CREATE PROCEDURE prSchemeRate
    @SchemeId varchar(15),
    @LoginId varchar(15),
    @Division varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SELECT s.Name AS SCHEME, CONVERT(varchar(11), s.FromDate, 106) AS [FROM DATE], CONVERT(varchar(11), s.ToDate, 106) AS [TO DATE],
        i.Item AS ITEM, sl.Slab AS SLAB, sl.SlabName AS [SLAB NAME], sl.LiftingQuantity AS [LIFTING QUANTITY], sl.DiscountRate AS [DISCOUNT RATE]
    FROM SchemeMaster s
    INNER JOIN SchemeSlabs sl ON sl.SchemeId = s.Id AND sl.DiscountType = 'c'
    INNER JOIN SchemeDetails si ON si.SchemeId = s.Id AND si.ControlId = 'ITEM'
    INNER JOIN PItem i ON CHARINDEX('''' + i.ItemId + '''', si.ControlValue) > 0
    WHERE s.Id = CONVERT(int, @SchemeId)
      AND (ISNULL(@Division, '') = '' OR i.DivisionId = @Division)
    ORDER BY i.Item, sl.Slab
END
