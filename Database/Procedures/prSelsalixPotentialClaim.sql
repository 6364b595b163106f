-- Potential Claim report: what the distributors can claim for the schemes that end in the month (@FromDate to
-- @ToDate) and are not validated yet (ValidatedOn) nor group schemes, in the area @State (of the level that the
-- pdistributorstate setting names) or below it: the free quantity that their sales of a scheme's items (SchemeDetails
-- ITEM) carried from the scheme's FromDate to its ToDate, valued at the price to the stockist. The schemes: those
-- whose ids @Scheme lists quoted ('12','13'), or with @AllSchemes '1' every such scheme. The distributors: those of
-- the user (@LoginId, after a 'n:' prefix where one is given) and the users below it (fnGetDistributorOfUser), of
-- the scheme's area or below it (AreaParentList), and of the scheme's own list (SchemeDetails DISTRIBUTOR) where it
-- has one. @Summary '1': one row a scheme and distributor; '0': one row a bill's item.
CREATE PROCEDURE prSelsalixPotentialClaim
    @LoginId varchar(30),
    @State varchar(15),
    @Summary varchar(1),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @AllSchemes varchar(1),
    @Scheme varchar(max)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @UserId varchar(15) = SUBSTRING(@LoginId, CHARINDEX(':', @LoginId) + 1, 30)
    DECLARE @From datetime = CONVERT(datetime, @FromDate)
    DECLARE @To datetime = CONVERT(datetime, @ToDate)

    SELECT Id, Name, SchemeArea, FromDate, ToDate
    INTO #Schemes
    FROM SchemeMaster
    WHERE SchemeArea IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @State + '%')
      AND ToDate >= @From AND ToDate <= @To
      AND ValidatedOn IS NULL AND ISNULL(GroupScheme, 0) <> 1
      AND (@AllSchemes = '1' OR CHARINDEX('''' + CONVERT(varchar(15), Id) + '''', ISNULL(@Scheme, '')) > 0)

    SELECT s.Name AS Scheme, d.DistributorId, d.Distributor, sa.VoucherNumber, sa.VoucherDate, i.Item,
           ISNULL(sa.SaleQuantity, 0) AS SaleQuantity, ISNULL(sa.FreeQuantity, 0) AS FreeQuantity,
           ISNULL(sa.PriceToStockiest, 0) AS Rate, ISNULL(sa.FreeQuantity, 0) * ISNULL(sa.PriceToStockiest, 0) AS Claim
    INTO #Claim
    FROM #Schemes s
    INNER JOIN SchemeDetails si ON si.SchemeId = s.Id AND si.ControlId = 'ITEM'
    INNER JOIN Sales sa ON CHARINDEX('''' + sa.ItemId + '''', si.ControlValue) > 0
    INNER JOIN PDistributor d ON d.DistributorId = sa.DistributorId
    INNER JOIN PItem i ON i.ItemId = sa.ItemId
    WHERE (s.FromDate IS NULL OR sa.VoucherDate >= s.FromDate)
      AND sa.VoucherDate < DATEADD(day, 1, s.ToDate)
      AND d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + s.SchemeArea + '%')
      AND d.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND (NOT EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = s.Id AND sd.ControlId = 'DISTRIBUTOR')
        OR EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = s.Id AND sd.ControlId = 'DISTRIBUTOR'
            AND CHARINDEX('''' + d.DistributorId + '''', sd.ControlValue) > 0))

    IF @Summary = '1'
        SELECT Scheme AS SCHEME, DistributorId AS [DISTRIBUTOR ID], Distributor AS DISTRIBUTOR,
               CONVERT(decimal(18,3), SUM(SaleQuantity)) AS [SALE QUANTITY], CONVERT(decimal(18,3), SUM(FreeQuantity)) AS [FREE QUANTITY],
               CONVERT(decimal(18,2), SUM(Claim)) AS [CLAIM AMOUNT]
        FROM #Claim
        GROUP BY Scheme, DistributorId, Distributor
        ORDER BY Scheme, Distributor
    ELSE
        SELECT Scheme AS SCHEME, DistributorId AS [DISTRIBUTOR ID], Distributor AS DISTRIBUTOR, VoucherNumber AS [BILL NUMBER],
               CONVERT(varchar(11), VoucherDate, 106) AS [BILL DATE], Item AS ITEM,
               CONVERT(decimal(18,3), SaleQuantity) AS [SALE QUANTITY], CONVERT(decimal(18,3), FreeQuantity) AS [FREE QUANTITY],
               CONVERT(decimal(18,2), Rate) AS RATE, CONVERT(decimal(18,2), Claim) AS [CLAIM AMOUNT]
        FROM #Claim
        ORDER BY Scheme, Distributor, VoucherDate, VoucherNumber, Item
END
