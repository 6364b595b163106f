-- The Scheme Report's (113's SchemeReport) sales of the scheme @SchemeId, an outlet (Sales.CustomerId) of a
-- distributor a row: its purchases of the scheme's items (SchemeDetails ITEM; none: any) from the scheme's FromDate to
-- its ToDate, by the distributors of @LoginId (fnGetDistributorOfUser) that the scheme names (SchemeDetails DISTRIBUTOR;
-- none: any), of @DistributorId ('' all), of items of the division @Division ('' all). Excepted: the outlet is left out
-- of the scheme (SchemeExecptionCustomer CUSTOMER, of this scheme or of every scheme). Otherwise the highest slab whose
-- LiftingQuantity its quantity reaches gives it the slab's free item and quantity and its discount (DiscountType 'P':
-- DiscountRate per cent of the value, otherwise DiscountRate as an amount).
CREATE FUNCTION fnSchemeOutletSales (@SchemeId varchar(15), @LoginId varchar(15), @DistributorId varchar(15), @Division varchar(15))
RETURNS TABLE
AS
RETURN
    SELECT o.DistributorId, o.CustomerId, o.Excepted, o.Qty, o.Free, o.Value, ISNULL(sl.Slab, 0) AS Slab,
        ISNULL(sl.FreeItemId, '') AS FreeItemId, ISNULL(sl.FreeItemQuantity, 0) AS SchemeFree,
        CASE WHEN sl.Slab IS NULL THEN 0 WHEN sl.DiscountType = 'P' THEN o.Value * ISNULL(sl.DiscountRate, 0) / 100 ELSE ISNULL(sl.DiscountRate, 0) END AS Discount
    FROM (
        SELECT s.DistributorId, s.CustomerId,
            CASE WHEN EXISTS (SELECT 1 FROM SchemeExecptionCustomer e WHERE e.SchemeId IN (@SchemeId, '') AND e.ControlId = 'CUSTOMER' AND e.ControlValue = s.CustomerId) THEN 1 ELSE 0 END AS Excepted,
            s.Qty, s.Free, s.Value
        FROM (
            SELECT sa.DistributorId, sa.CustomerId, SUM(ISNULL(sa.SaleQuantity, 0)) AS Qty, SUM(ISNULL(sa.FreeQuantity, 0)) AS Free,
                SUM(ISNULL(sa.SaleQuantity, 0) * ISNULL(sa.PriceToStockiest, 0)) AS Value
            FROM SchemeMaster m
            INNER JOIN Sales sa ON (m.FromDate IS NULL OR sa.VoucherDate >= m.FromDate) AND (m.ToDate IS NULL OR sa.VoucherDate < DATEADD(day, 1, m.ToDate))
            INNER JOIN PItem i ON i.ItemId = sa.ItemId
            WHERE m.Id = CONVERT(int, @SchemeId)
              AND sa.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@LoginId))
              AND (ISNULL(@DistributorId, '') = '' OR sa.DistributorId = @DistributorId)
              AND (ISNULL(@Division, '') = '' OR i.DivisionId = @Division)
              AND (NOT EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = m.Id AND sd.ControlId = 'ITEM')
                OR EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = m.Id AND sd.ControlId = 'ITEM' AND CHARINDEX('''' + sa.ItemId + '''', sd.ControlValue) > 0))
              AND (NOT EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = m.Id AND sd.ControlId = 'DISTRIBUTOR')
                OR EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = m.Id AND sd.ControlId = 'DISTRIBUTOR' AND CHARINDEX('''' + sa.DistributorId + '''', sd.ControlValue) > 0))
            GROUP BY sa.DistributorId, sa.CustomerId
        ) s
    ) o
    LEFT JOIN SchemeSlabs sl ON o.Excepted = 0 AND sl.SchemeId = CONVERT(int, @SchemeId)
        AND sl.Slab = (SELECT MAX(x.Slab) FROM SchemeSlabs x WHERE x.SchemeId = CONVERT(int, @SchemeId) AND ISNULL(x.LiftingQuantity, 0) > 0 AND x.LiftingQuantity <= o.Qty)
