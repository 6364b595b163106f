-- Scheme Report (113's SchemeReport, Distributor Summary): the scheme @SchemeId's sales a distributor a row
-- (fnSchemeOutletSales, the excepted outlets left out): its outlets, those that reached a slab, the quantity bought,
-- the free quantity given, the free quantity and discount the scheme gives and the free quantity given beyond it;
-- GRANDTOTAL last.
CREATE PROCEDURE prScheme_DistSummary
    @SchemeId varchar(15),
    @LoginId varchar(15),
    @DistributorId varchar(15),
    @Division varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SELECT f.*, ISNULL(d.Distributor, f.DistributorId) AS Distributor
    INTO #Out
    FROM fnSchemeOutletSales(@SchemeId, @LoginId, @DistributorId, @Division) f
    LEFT JOIN PDistributor d ON d.DistributorId = f.DistributorId
    WHERE f.Excepted = 0

    SELECT SL, DISTRIBUTOR, OUTLETS, [SCHEME OUTLETS], [SALE QUANTITY], [FREE QUANTITY GIVEN], [SCHEME FREE QUANTITY], DISCOUNT, [EXCESS FREE QUANTITY] FROM (
        SELECT CONVERT(varchar(10), ROW_NUMBER() OVER (ORDER BY MAX(Distributor), DistributorId)) AS SL, MAX(Distributor) AS DISTRIBUTOR, COUNT(*) AS OUTLETS,
            SUM(CASE WHEN Slab > 0 THEN 1 ELSE 0 END) AS [SCHEME OUTLETS], CONVERT(decimal(18,2), SUM(Qty)) AS [SALE QUANTITY],
            CONVERT(decimal(18,2), SUM(Free)) AS [FREE QUANTITY GIVEN], CONVERT(decimal(18,2), SUM(SchemeFree)) AS [SCHEME FREE QUANTITY],
            CONVERT(decimal(18,2), SUM(Discount)) AS DISCOUNT, CONVERT(decimal(18,2), SUM(Free) - SUM(SchemeFree)) AS [EXCESS FREE QUANTITY], 0 AS Seq
        FROM #Out GROUP BY DistributorId
        UNION ALL
        SELECT '', 'GRANDTOTAL', COUNT(*), ISNULL(SUM(CASE WHEN Slab > 0 THEN 1 ELSE 0 END), 0), CONVERT(decimal(18,2), ISNULL(SUM(Qty), 0)),
            CONVERT(decimal(18,2), ISNULL(SUM(Free), 0)), CONVERT(decimal(18,2), ISNULL(SUM(SchemeFree), 0)), CONVERT(decimal(18,2), ISNULL(SUM(Discount), 0)),
            CONVERT(decimal(18,2), ISNULL(SUM(Free), 0) - ISNULL(SUM(SchemeFree), 0)), 1
        FROM #Out
    ) r ORDER BY Seq, CONVERT(int, CASE WHEN SL = '' THEN '0' ELSE SL END)
    DROP TABLE #Out
END
