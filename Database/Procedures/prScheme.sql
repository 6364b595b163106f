-- Scheme Report (113's SchemeReport, Display): the scheme @SchemeId's sales by distributor (fnSchemeOutletSales).
-- Result 0, the regular scheme: a row a distributor, its outlets, those that reached a slab, the quantity they bought,
-- the free quantity and discount the scheme gives them. Result 1, the free issues: a row a distributor and free item,
-- the outlets due it, the quantity due and the free quantity the distributor gave those outlets. Result 2, the
-- exceptions: a row an excepted outlet, its quantity and the free quantity it was given. GRANDTOTAL closes 0 and 1.
-- 188's SchemeMulti passes only @SchemeId and @LoginId: all distributors and divisions.
CREATE PROCEDURE prScheme
    @SchemeId varchar(15),
    @LoginId varchar(15),
    @DistributorId varchar(15) = '',
    @Division varchar(15) = ''
AS
BEGIN
    SET NOCOUNT ON
    SELECT f.*, ISNULL(d.Distributor, f.DistributorId) AS Distributor, ISNULL(c.Party, f.CustomerId) AS Outlet
    INTO #Out
    FROM fnSchemeOutletSales(@SchemeId, @LoginId, @DistributorId, @Division) f
    LEFT JOIN PDistributor d ON d.DistributorId = f.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = f.CustomerId

    SELECT SL, DISTRIBUTOR, OUTLETS, [SCHEME OUTLETS], [SALE QUANTITY], [SCHEME FREE QUANTITY], DISCOUNT FROM (
        SELECT CONVERT(varchar(10), ROW_NUMBER() OVER (ORDER BY MAX(Distributor), DistributorId)) AS SL, MAX(Distributor) AS DISTRIBUTOR,
            COUNT(*) AS OUTLETS, SUM(CASE WHEN Slab > 0 THEN 1 ELSE 0 END) AS [SCHEME OUTLETS], CONVERT(decimal(18,2), SUM(Qty)) AS [SALE QUANTITY],
            CONVERT(decimal(18,2), SUM(SchemeFree)) AS [SCHEME FREE QUANTITY], CONVERT(decimal(18,2), SUM(Discount)) AS DISCOUNT, 0 AS Seq
        FROM #Out WHERE Excepted = 0 GROUP BY DistributorId
        UNION ALL
        SELECT '', 'GRANDTOTAL', COUNT(*), ISNULL(SUM(CASE WHEN Slab > 0 THEN 1 ELSE 0 END), 0), CONVERT(decimal(18,2), ISNULL(SUM(Qty), 0)),
            CONVERT(decimal(18,2), ISNULL(SUM(SchemeFree), 0)), CONVERT(decimal(18,2), ISNULL(SUM(Discount), 0)), 1
        FROM #Out WHERE Excepted = 0
    ) r ORDER BY Seq, CONVERT(int, CASE WHEN SL = '' THEN '0' ELSE SL END)

    SELECT SL, DISTRIBUTOR, [FREE ITEM], OUTLETS, [SCHEME FREE QUANTITY], [FREE QUANTITY GIVEN] FROM (
        SELECT CONVERT(varchar(10), ROW_NUMBER() OVER (ORDER BY MAX(o.Distributor), o.DistributorId, MAX(ISNULL(i.Item, o.FreeItemId)))) AS SL, MAX(o.Distributor) AS DISTRIBUTOR,
            MAX(ISNULL(i.Item, o.FreeItemId)) AS [FREE ITEM], COUNT(*) AS OUTLETS, CONVERT(decimal(18,2), SUM(o.SchemeFree)) AS [SCHEME FREE QUANTITY],
            CONVERT(decimal(18,2), SUM(o.Free)) AS [FREE QUANTITY GIVEN], 0 AS Seq
        FROM #Out o LEFT JOIN PItem i ON i.ItemId = o.FreeItemId
        WHERE o.Excepted = 0 AND o.Slab > 0 GROUP BY o.DistributorId, o.FreeItemId
        UNION ALL
        SELECT '', 'GRANDTOTAL', '', COUNT(*), CONVERT(decimal(18,2), ISNULL(SUM(SchemeFree), 0)), CONVERT(decimal(18,2), ISNULL(SUM(Free), 0)), 1
        FROM #Out WHERE Excepted = 0 AND Slab > 0
    ) r ORDER BY Seq, CONVERT(int, CASE WHEN SL = '' THEN '0' ELSE SL END)

    SELECT CONVERT(varchar(10), ROW_NUMBER() OVER (ORDER BY Distributor, Outlet)) AS SL, Distributor AS DISTRIBUTOR, Outlet AS OUTLET,
        CONVERT(decimal(18,2), Qty) AS [SALE QUANTITY], CONVERT(decimal(18,2), Free) AS [FREE QUANTITY GIVEN]
    FROM #Out WHERE Excepted = 1 ORDER BY Distributor, Outlet
    DROP TABLE #Out
END
