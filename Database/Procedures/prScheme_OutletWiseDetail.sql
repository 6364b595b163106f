-- Scheme Report (113's SchemeReport, Outlet Wise Details): the scheme @SchemeId's sales outlet by outlet
-- (fnSchemeOutletSales). Result 0: a row an outlet of a distributor, its quantity, the slab it reached, the free
-- quantity and discount due. Result 1: a row an outlet that reached a slab, the free item, the quantity due and the
-- free quantity it was given. Result 2: the excepted outlets, their quantity and free quantity. GRANDTOTAL closes 0 and 1.
CREATE PROCEDURE prScheme_OutletWiseDetail
    @SchemeId varchar(15),
    @LoginId varchar(15),
    @DistributorId varchar(15),
    @Division varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SELECT f.*, ISNULL(d.Distributor, f.DistributorId) AS Distributor, ISNULL(c.Party, f.CustomerId) AS Outlet
    INTO #Out
    FROM fnSchemeOutletSales(@SchemeId, @LoginId, @DistributorId, @Division) f
    LEFT JOIN PDistributor d ON d.DistributorId = f.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = f.CustomerId

    SELECT SL, DISTRIBUTOR, OUTLET, [SALE QUANTITY], SLAB, [SCHEME FREE QUANTITY], DISCOUNT FROM (
        SELECT CONVERT(varchar(10), ROW_NUMBER() OVER (ORDER BY Distributor, Outlet)) AS SL, Distributor AS DISTRIBUTOR, Outlet AS OUTLET,
            CONVERT(decimal(18,2), Qty) AS [SALE QUANTITY], CASE WHEN Slab > 0 THEN CONVERT(varchar(10), Slab) ELSE '' END AS SLAB,
            CONVERT(decimal(18,2), SchemeFree) AS [SCHEME FREE QUANTITY], CONVERT(decimal(18,2), Discount) AS DISCOUNT, 0 AS Seq
        FROM #Out WHERE Excepted = 0
        UNION ALL
        SELECT '', 'GRANDTOTAL', '', CONVERT(decimal(18,2), ISNULL(SUM(Qty), 0)), '', CONVERT(decimal(18,2), ISNULL(SUM(SchemeFree), 0)),
            CONVERT(decimal(18,2), ISNULL(SUM(Discount), 0)), 1
        FROM #Out WHERE Excepted = 0
    ) r ORDER BY Seq, CONVERT(int, CASE WHEN SL = '' THEN '0' ELSE SL END)

    SELECT SL, DISTRIBUTOR, OUTLET, [FREE ITEM], [SCHEME FREE QUANTITY], [FREE QUANTITY GIVEN] FROM (
        SELECT CONVERT(varchar(10), ROW_NUMBER() OVER (ORDER BY o.Distributor, o.Outlet)) AS SL, o.Distributor AS DISTRIBUTOR, o.Outlet AS OUTLET,
            ISNULL(i.Item, o.FreeItemId) AS [FREE ITEM], CONVERT(decimal(18,2), o.SchemeFree) AS [SCHEME FREE QUANTITY],
            CONVERT(decimal(18,2), o.Free) AS [FREE QUANTITY GIVEN], 0 AS Seq
        FROM #Out o LEFT JOIN PItem i ON i.ItemId = o.FreeItemId
        WHERE o.Excepted = 0 AND o.Slab > 0
        UNION ALL
        SELECT '', 'GRANDTOTAL', '', '', CONVERT(decimal(18,2), ISNULL(SUM(SchemeFree), 0)), CONVERT(decimal(18,2), ISNULL(SUM(Free), 0)), 1
        FROM #Out WHERE Excepted = 0 AND Slab > 0
    ) r ORDER BY Seq, CONVERT(int, CASE WHEN SL = '' THEN '0' ELSE SL END)

    SELECT CONVERT(varchar(10), ROW_NUMBER() OVER (ORDER BY Distributor, Outlet)) AS SL, Distributor AS DISTRIBUTOR, Outlet AS OUTLET,
        CONVERT(decimal(18,2), Qty) AS [SALE QUANTITY], CONVERT(decimal(18,2), Free) AS [FREE QUANTITY GIVEN]
    FROM #Out WHERE Excepted = 1 ORDER BY Distributor, Outlet
    DROP TABLE #Out
END
